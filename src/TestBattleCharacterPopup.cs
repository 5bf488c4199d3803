/*
 * Fills a popup with one entry per character named in the localisation table "characters", each
 * made by cloning a template child. A click reports the chosen character ID through
 * onClickCallback, then hides the popup and plays a confirm sound.
 */
using Saga;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Saga.Extensions;

namespace Saga
{
    internal class TestBattleCharacterPopup : MonoBehaviour
    {
        [SerializeField]
        private Transform charactersTransform;

        public System.Action<int> onClickCallback;

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        void Awake()
        {
            var character = charactersTransform.Find("Character");
            // Only keys containing name_ are used, and the ID is the key with name_ removed. For
            // example, name_1001 gives ID 1001.
            foreach (var key in I18n.Instance.Keys("characters"))
            {
                if (key.IndexOf("name_") == -1)
                {
                    continue;
                }

                var characterId = key.Replace("name_", string.Empty).ToInt();
                // Clones the child named Character. The template itself is never activated or
                // changed here.
                var item = Transform.Instantiate(character);
                item.SetParent(charactersTransform, false);
                item.gameObject.SetActive(true);
                item.Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.FetchCharacterIcon(characterId, 1);
                item.Find("Text").GetComponent<Text>().text = I18n.Instance.t(key, "characters") + "\n" + characterId;
                item.Find("Image").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // With no callback set, a click neither hides the popup nor plays a sound.
                    if (onClickCallback != null)
                    {
                        onClickCallback(characterId);
                        Hide();
                        SoundPlayer.Instance.PlayButtonOK();
                    }
                });
            }
        }

        /// <summary>
        /// Closes the popup with the cancel sound and without reporting a character.
        /// </summary>
        public void OnCloneButton()
        {
            Hide();
            SoundPlayer.Instance.PlayButtonCancel();
        }
    }
}
