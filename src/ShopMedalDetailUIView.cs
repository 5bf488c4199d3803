/*
 * Fills the medal detail panel for one token with its name, icon and description, then adds one
 * button per scene listed for that medal in the shop master data. Each button loads its scene. The
 * MedalData is found by a linear scan, and if several entries share the id, the last one wins.
 * Each button label comes from an i18n key built from the scene name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class ShopMedalDetailUIView : MonoBehaviour
    {
        [SerializeField]
        private Text medalName = null;
        [SerializeField]
        private GameObject iconEmitter = null;
        [SerializeField]
        private Text medalDescription = null;
        [SerializeField]
        private GameObject transitionButtonRoot = null;
        [SerializeField]
        private GameObject transitionButtonObject = null;

        public void Initialize(int _tokenId)
        {
            medalName.text = Token.GetTokenName(_tokenId);

            GameObject iconPrefab = Resources.Load<GameObject>("UI/Common/ItemIcon");
            GameObject iconObject = Instantiate(iconPrefab) as GameObject;
            ItemIcon icon = iconObject.GetComponent<ItemIcon>();
            // BackGroudのアセットバンドル名が同名だけど形の違うメダルが存在するため直接指定
            icon.Initialize(5, _tokenId, 0, ItemIcon.DefineParts.FRAME, false);
            iconObject.transform.SetParent(iconEmitter.transform, false);

            medalDescription.text = Token.GetTokenDetail(_tokenId);

            List<SceneManager.SceneId> sceneIds = null;
            foreach (MedalData medalData in GameManager.Instance.master.ShopMaster.Data.medalData)
            {
                if (medalData.medalId == _tokenId)
                {
                    sceneIds = medalData.sceneIdList;
                }
            }

            // With no matching medal entry, no transition buttons are added.
            if (sceneIds != null)
            {
                foreach (SceneManager.SceneId sceneId in sceneIds)
                {
                    // NONE entries in the scene list are skipped.
                    if (sceneId != SceneManager.SceneId.NONE)
                    {
                        // Each copy of the template is activated explicitly, so the template's own
                        // active state doesn't matter.
                        GameObject transitionButton = Instantiate(transitionButtonObject);
                        transitionButton.SetActive(true);
                        transitionButton.transform.SetParent(transitionButtonRoot.transform, false);
                        Text transitionButtonText = transitionButton.transform.GetChild(0).GetComponent<Text>();
                        string sceneName = SceneManager.Instance.GetSceneName(sceneId);
                        // Builds the key suffix by lowering each upper-case letter and putting an
                        // underscore before it. For example, "ShopMain" becomes "_shop_main",
                        // giving "btn_shop_main". After an Insert, the next pass reaches the
                        // lowered letter, which is no longer upper case.
                        List<char> dest = new List<char>();
                        dest.AddRange(sceneName.ToCharArray());
                        for (int i = 0; i < dest.Count; i++)
                        {
                            if (char.IsUpper(dest[i]))
                            {
                                dest[i] = char.ToLower(dest[i]);
                                dest.Insert(i, '_');
                            }
                        }

                        transitionButtonText.text = I18n.Instance.t("btn" + new string(dest.ToArray()));
                        Button button = transitionButton.GetComponent<Button>();
                        // A local copy gives each button's handler its own scene id.
                        SceneManager.SceneId bindSceneId = sceneId;
                        button.onClick.AddListener(() =>
                        {
                            SceneManager.Instance.LoadScene(bindSceneId);
                            SoundPlayer.Instance.PlayButtonOK();
                        });
                    }
                }
            }
        }
    }
}
