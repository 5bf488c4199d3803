/*
 * Fills a scroll list with one button for each key of the "official" text group that has an image,
 * and opens that key's text as a URL when its button is tapped. Awake starts Initialize.
 * Initialize loads the button prefab, waits for the text group, maps each sorted key to an image
 * path, and requests all the images in one asset bundle call before it creates the buttons. Each
 * button is named after its key, and the click handler reads the key back from that name.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class OfficialInformationUIView : MonoBehaviour
    {
        /// <summary>
        /// Name of the text group. Its keys choose the image paths, and its values are the
        /// addresses that are opened.
        /// </summary>
        const string OFFICIAL_FILE = "official";
        [SerializeField] Transform informationContent;
        private GameObject prefab;

        void Awake()
        {
            StartCoroutine("Initialize");
        }

        private System.Collections.IEnumerator Initialize()
        {
            yield return StartCoroutine(LoadAsyncAsset("UI/Option/OfficialInfoButton", (_asset) =>
            {
                prefab = _asset as GameObject;
            }
            ));
            // Nothing is built if the prefab was not found.
            if (prefab == null) yield break;
            I18n.Instance.Load(OFFICIAL_FILE);
            while (!I18n.Instance.IsLoaded(OFFICIAL_FILE))
            {
                yield return null;
            }

            int count = I18n.Instance.Count(OFFICIAL_FILE);
            string[] keys = new string[count];
            I18n.Instance.Keys(OFFICIAL_FILE).CopyTo(keys, 0);
            // Keys sort as strings, so "10" comes before "9". The buttons are created in this
            // order.
            System.Array.Sort(keys);
            Dictionary<string, AssetType> imagePaths = new Dictionary<string, AssetType>();
            List<string> pathList = new List<string>();
            List<string> pathKeys = new List<string>();
            for (int i = 0; i < count; i++)
            {
                // The key is padded to four digits, so key "12" becomes
                // Additional/Official/official_0012.
                string path = "Additional/Official/official_" + string.Format("{0:D4}", keys[i].ToInt());
                // A key with no existing resource gets no button.
                if (!Singleton<ResourceManager>.Instance.IsExist(path)) continue;
                pathList.Add(path);
                pathKeys.Add(keys[i]);
                // If two keys give the same path, the path goes into imagePaths once, but pathList
                // and pathKeys still keep an entry for each key.
                if (!imagePaths.ContainsKey(path))
                {
                    imagePaths.Add(path, AssetType.SPRITE);
                }
            }
            var assetPaths = pathList.ToArray();
            Singleton<ResourceManager>.Instance.GetAssetBundle(imagePaths, true, (_paths) =>
             {
                 // assetPaths holds only the paths that passed the checks above, and pathKeys holds
                 // the key for each of them at the same index.
                 for (int i = 0; i < assetPaths.Length; i++)
                 {
                     GameObject linkButton = Instantiate(prefab);
                     if (linkButton == null) continue;
                     Sprite image = Singleton<ResourceManager>.Instance.Fetch<Sprite>(assetPaths[i]);
                     if (image == null) continue; 
                     linkButton.GetComponent<Image>().sprite = image;
                     linkButton.transform.SetParent(informationContent.transform, false);
                     // The key string becomes the button name. The click handler parses this name
                     // back into the index that it looks up.
                     linkButton.name = pathKeys[i].ToString();
                     linkButton.GetComponent<Button>().onClick.AddListener(() =>
                     {
                         OnClickLinkButton(linkButton.name.ToInt());
                     });
                 }
             });
        }

        private System.Collections.IEnumerator LoadAsyncAsset(string _path, System.Action<object> _callback)
        {
            ResourceRequest request = Resources.LoadAsync(_path);
            // Polls once per frame until the load is done. The callback then gets request.asset,
            // which is null when nothing exists at the path.
            while (!request.isDone)
                yield return 0;

            if (_callback != null)
                _callback(request.asset);
        }

        private void OnClickLinkButton(int _index)
        {
            SoundPlayer.Instance.PlayButtonOK();
            string linkText = I18n.Instance.t(_index.ToString(), OFFICIAL_FILE);
            // Nothing is opened when the text for the key is empty or missing.
            if (!string.IsNullOrEmpty(linkText))
            {
                Application.OpenURL(linkText);
            }
        }
    }
}
