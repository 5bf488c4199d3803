/*
 * Lets the player choose among three graphics quality levels (low, middle and high), each marked
 * by a check mark indexed 0 to 2. Selecting a level only moves the mark. The chosen level is
 * written through PerformanceSetting when the popup closes, and only if it differs from the level
 * read on opening.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GraphicsSettingPopup : Popup
    {
        /// <summary>
        /// The index matches the quality value: 0 low, 1 middle, 2 high.
        /// </summary>
        private GameObject[] checkMark = new GameObject[3];
        /// <summary>
        /// Level read when the popup was built; Hide compares against it to decide whether to save.
        /// </summary>
        private int currentQuality;
        private int selectQuality;

        public static GraphicsSettingPopup Show(float _width = 800, float _height = 500)
        {
            var popup = Create(_width, _height, _gameObject => {
                return _gameObject.AddComponent<GraphicsSettingPopup>();
            }) as GraphicsSettingPopup;
            popup.SetContents();
            return popup;
        }

        public void SetContents()
        {
			var prefab = UnityEngine.Resources.Load<GameObject>("UI/Popup/GraphicsSetting");
            var instantiate = Instantiate(prefab) as GameObject;
            instantiate.transform.SetParent(contents.transform, false);

            instantiate.transform.Find("LowQuality/Button").GetComponent<Button>().onClick.AddListener(() => ChangeQuality(0));
            instantiate.transform.Find("MiddleQuality/Button").GetComponent<Button>().onClick.AddListener(() => ChangeQuality(1));
            instantiate.transform.Find("HighQuality/Button").GetComponent<Button>().onClick.AddListener(() => ChangeQuality(2));

            checkMark[0] = instantiate.transform.Find("LowQuality/CheckMark").gameObject;
            checkMark[1] = instantiate.transform.Find("MiddleQuality/CheckMark").gameObject;
            checkMark[2] = instantiate.transform.Find("HighQuality/CheckMark").gameObject;

            currentQuality = PerformanceSetting.GetQuality();

            // Values above 2 are clamped so they index the high mark; a stored 3, for example,
            // shows as high, and Hide saves a new value only if the player then picks a different
            // level.
            if (currentQuality > 2) 
            {
                currentQuality = 2;
            }

            selectQuality = currentQuality;
            
            // Only the marks of the other levels are hidden; the current level's mark keeps the
            // active state it has in the prefab.
            for (int i = 0; i < checkMark.Length; i++)
            {
                if (currentQuality != i)
                {
                    checkMark[i].SetActive(false);
                }
            }
        }
        
        private void ChangeQuality(int _quality)
        {
            // Reselecting the level that is already marked does nothing.
            if (selectQuality != _quality)
            {
                checkMark[selectQuality].SetActive(false);
                selectQuality = _quality;
                checkMark[selectQuality].SetActive(true);
            }
        }
        
        /// <summary>
        /// The setting is applied only here, when the popup closes.
        /// </summary>
        protected override void Hide()
        {
            if (selectQuality != currentQuality)
            {
                PerformanceSetting.SetQuality(selectQuality);
            }
            
            base.Hide();
        }
    }
}
