/*
 * Builds a scrollable debug list with one button per character from the game's character holder.
 * When opened in enemy mode, it also adds a fixed set of enemy IDs that the holder lacks. Clicks
 * go to clickCallback with an owned flag and the character ID. Open stores the enemy flag and
 * activates the object, but the list is built in Awake, which runs once on first activation, so
 * only the flag set before that first activation is used. OnEnable recolours the existing entries
 * from the current owned state, and OnClose deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{

    public class DebugCharacterList : MonoBehaviour
    {
        [SerializeField]
        private GameObject panel;

        //コールバック
        public System.Action<bool, int> clickCallback;

        [SerializeField]
        private GameObject baseImage;

        private ScrollRect scrollRect;

        /// <summary>
        /// Maps a character ID to its instantiated entry. Awake fills it, and OnEnable looks up
        /// each held character in it by key.
        /// </summary>
        private Dictionary<int, GameObject> contents = new Dictionary<int, GameObject>();
        private bool isEnemy;

        /// <summary>
        /// The flag is stored before SetActive(true). If the object was inactive, the Awake
        /// triggered by this activation already sees the new value.
        /// </summary>
        public void Open(bool _isEnemy = false)
        {
            isEnemy = _isEnemy;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Extra IDs added in enemy mode when the holder has no entry for them. Clicks on these IDs
        /// always report the character as obtained.
        /// </summary>
        private List<int> enemyCharacterId = new List<int> {
            106901,
            106902,
            107900,
            107901,
            107902,
            107903,
            203901,
            207900,
            207901,
            207902,
            303901,
            307900,
            307901,
            307902,
        };
        void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();

            // Counts finished entries. The click handlers compare it against the list size.
            int initialize = 0;
            // Copies the holder's result into a new dictionary, so the enemy entries added below
            // land only in this local collection.
            Dictionary<int, Character> characters = new Dictionary<int, Character>(GameManager.Instance.charactersHolder.Gets(false));

            if (isEnemy)
            {
                for (int i = 0; i < enemyCharacterId.Count; i++)
                {
                    if (characters.ContainsKey(enemyCharacterId[i]))
                    {
                        continue;
                    }
                    Character character = new Character();
                    // For an ID the holder does not provide, a character is built from only its ID
                    // and an empty set of equipped sequence IDs.
                    character.Initialize(new Dictionary<string, object> { { "character_id", enemyCharacterId[i] }, { "equipped_sequence_ids", new Dictionary<string, object>() } }, new CharacterEquipmentDisposable());
                    characters.Add(enemyCharacterId[i], character);
                }
            }

            List<KeyValuePair<int, Character>> list = new List<KeyValuePair<int, Character>>(characters);
            // Sorts ascending by characterId, using subtraction as the comparison. For example,
            // 107900 sorts before 203901.
            list.Sort((KeyValuePair<int, Character> a, KeyValuePair<int, Character> b) => { return a.Value.characterId - b.Value.characterId; });
            foreach (KeyValuePair<int, Character> noCharacter in list)
            {
                Character chara = noCharacter.Value;

                GameObject obj = GameObject.Instantiate(baseImage);
                Image image = obj.transform.FindChild("Image").GetComponent<Image>();
                Button button = obj.GetComponent<Button>();
                string path = Character.GetIconPath(chara.characterId, 1);
                // The icon is assigned only in the callback, after the sprite sheet bundle has
                // loaded, so an entry can show without its icon for a while.
                Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, true, _ab =>
                {
                    image.sprite = Singleton<ResourceManager>.Instance.FetchCharacterIcon(chara.characterId, 1);
                });
                button.onClick.AddListener(() =>
                {
                    // Ignores a click until every entry in the list has been built and counted.
                    if (initialize < list.Count)
                    {
                        return;
                    }

                    if (clickCallback != null)
                    {
                        // IDs in the enemy list always report as obtained; all other characters
                        // report their Has flag.
                        bool isGet = enemyCharacterId.Contains(chara.characterId) ? true : chara.Has;
                        clickCallback(isGet, chara.characterId);
                    }

                });
                Text text = obj.transform.FindChild("Text").GetComponent<Text>();
                text.text = chara.characterName + "\n" + chara.characterId.ToString();
                Image button_image = obj.GetComponent<Image>();
                // Unowned characters are tinted half grey and half transparent on the button's own
                // Image.
                button_image.color = chara.Has ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.5f);

                obj.transform.SetParent(panel.transform, false);
                obj.gameObject.SetActive(true);

                contents.Add(chara.characterId, obj);

                initialize++;
            }

            // Resets the scroll to the top after a short delay, so the new entries are laid out
            // first.
            StartCoroutine(SetScrollPosition());
        }

        private IEnumerator SetScrollPosition()
        {
            yield return new WaitForSeconds(0.1f);
            // A value of 1 is the top of the vertical scroll range.
            scrollRect.verticalNormalizedPosition = 1;
        }


        public void OnEnable()
        {
            //モーダルの裏はキャラ所持状態が変化するので再描画する
            var characters = GameManager.Instance.charactersHolder.Gets(false);
            foreach (var noCharacter in characters)
            {
                var chara = noCharacter.Value;

                // The indexer throws if a held character has no entry, so contents must hold every
                // ID the holder returns.
                GameObject obj = contents[noCharacter.Key];
                if (obj == null)
                {
                    continue;
                }

                Image button_image = obj.transform.FindChild("Image").GetComponent<Image>();
                // Recolours the child Image, white when owned and gray otherwise. Awake tinted the
                // button's own Image instead.
                button_image.color = chara.Has ? Color.white : Color.gray;
            }
        }

        public void OnClose()
        {
            gameObject.SetActive(false);
        }
    }
}
