/*
 * Text component that shows a translated string with {placeholder} values substituted. The lookup
 * waits until the resource manager has finished updating and the named language file is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Frog.AssetBundles;

namespace Saga
{
    public class I18nText : StyledText
    {
        public string key = string.Empty;
        public string file = string.Empty;
        private Dictionary<string, string> replaceDictionary = new Dictionary<string, string>();

        protected override void Awake()
        {
            base.Awake();
            
            SetText(key, file);
        }

        public void SetText(string _key, string _file, Dictionary<string, string> _replaceDictionary = null)
        {
            key = _key;
            file = _file;
            // A null dictionary keeps the replacements from the previous call.
            if (_replaceDictionary != null)
            {
                replaceDictionary = _replaceDictionary;
            }
            // The coroutine is started by its name string, so the method below must keep this
            // exact name.
            StartCoroutine("SetTextCoroutine");
        }

        public IEnumerator SetTextCoroutine()
        {
            while (!ResourceManager.ready || Singleton<ResourceManager>.Instance.GetUpdateState().state != AssetBundleManager.UpdateState.UPDATED)
            {
                yield return null;
            }
            // An empty file selects the main file. Load returns at once if the file is already
            // cached.
            I18n.Instance.Load(file);
            while (!I18n.Instance.IsLoaded(file))
            {
                yield return null;
            }
            // this.key is the field holding the translation key; the loop below has its own key
            // variable for placeholders.
            string result = I18n.Instance.t(this.key, file);
            foreach (string key in replaceDictionary.Keys)
            {
                // Each "{key}" is matched literally and each value is used as a replacement
                // pattern, so '$' in a value is interpreted by Regex.
                // Example: {"n":"3"} turns "x{n}" into "x3".
                result = Regex.Replace(result, Regex.Escape("{" + key + "}"), replaceDictionary[key]);
            }
            text = result;
        }
    }
}
