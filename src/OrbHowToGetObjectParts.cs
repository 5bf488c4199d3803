/*
 * Displays one row that leads to an orb source, with chapter and quest names and an optional quest
 * icon loaded from a sprite sheet. OrbHowToGetObject only carries the quest, chapter and icon ids.
 * Initialize sets up the row; when touch is enabled, a click loads the quest map scene for the
 * row's chapter and quest ids. Start reapplies the names that Initialize stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class OrbHowToGetObject
    {
        #region Variables Properties
        public int questId { get; protected set; }
        public int chapterId { get; protected set; }
        public int questIconId { get; protected set; }
        #endregion

        #region Constractor
        public OrbHowToGetObject(int _questId, int _chapterId, int _questIconId)
        {
            this.questId = _questId;
            this.chapterId = _chapterId;
            this.questIconId = _questIconId;
        }
        #endregion
    }

    public class OrbHowToGetObjectParts : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Sprites inside this sheet are named "icon_quest_" followed by the icon id.
        /// </summary>
        private const string MAP_SYMBOL_PATH = "Additional/Images/icon_quest_001";
        private const float GRAY_COLOR = 100f;
        #endregion

        #region variables Properties

        [SerializeField] private I18nText chapterText;

        [SerializeField] private I18nText questText;

        [SerializeField] private Image tartget;

        [SerializeField] private Image arrowButton;

        public int questId { get; set; }
        public int chapterId { get; set; }


        public I18nText chapterNameText
        {
            get { return chapterText; }
        }

        public I18nText questNameText
        {
            get { return questText; }
        }

        /// <summary>
        /// Ensures that repeated Initialize calls add the click listener only once. The listener
        /// reads questId and chapterId at click time, so re-initializing with new ids redirects the
        /// existing listener.
        /// </summary>
        protected bool initializeFlag = false;
        protected Button button;
        protected Image bg;

        /// <summary>
        /// Kept so that Start can reapply the names to the text components.
        /// </summary>
        protected string chapterString;
        protected string questString;
		#endregion

		#region MonoBehaviour

    	private void Awake() {}

        private void Start() 
        {
        	if (chapterText != null) chapterText.text = chapterString;
        	if (questText != null) questText.text = questString;
        }
		#endregion

		#region Functions

		/// <summary>
		/// Initialize
		/// </summary>
		public void Initialize(bool _touchEnable = false,
            int _questId = 0,
            int _chapterId = 0,
            int _questIconId = 0,
            string _chapterNameText = "",
            string _questNameText = "")
        {
            // Looked up lazily on this GameObject. SetTouchEnable uses both, so Initialize must
            // run before SetTouchEnable is called on its own.
            if (bg == null)
            {
                bg = this.gameObject.GetComponent<Image>();
            }

            if (button == null)
            {
                button = this.gameObject.GetComponent<Button>();
            }

            // Stays hidden unless setTargetIcon finds a matching sprite.
            tartget.enabled = false;

            SetTouchEnable(_touchEnable);

            chapterText.text = chapterString = _chapterNameText;
            questText.text = questString = _questNameText;
            questId = _questId;
            chapterId = _chapterId;

            // An icon id of 0 means no icon is loaded, so the target image stays hidden.
            if (_questIconId != 0)
            {
                setTargetIcon(_questIconId, _touchEnable);
            }

            // With touch disabled, no listener is added. A listener added by an earlier call
            // remains, but the disabled button blocks clicks.
            if (!_touchEnable)
            {
                return;
            }

            if (!initializeFlag)
            {
                // With chapterId 3 and questId 12, a click loads QUEST_MAP with those two ids and
                // questType 1.
                button.onClick.AddListener(() =>
                {
                    Dictionary<string, object> options = new Dictionary<string, object>
                    {
                        {"chapterId", chapterId},
                        {"questType", 1},
                        {"questId", questId}
                    };

                    SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_MAP, options);
                    SoundPlayer.Instance.PlayButtonOK();
                });

                initializeFlag = true;
            }
        }

        /// <summary>
        /// Loads the sprite sheet asynchronously and picks the sub-sprite named "icon_quest_" plus
        /// iconId, so iconId 5 looks for "icon_quest_5". If no sprite matches, the target is
        /// hidden. When flag is false, the sprite is tinted half gray.
        /// </summary>
        public void setTargetIcon(int iconId, bool flag)
        {
            Singleton<ResourceManager>.Instance.GetAssetBundle(MAP_SYMBOL_PATH, AssetType.SPRITESHEET, false,
            _res =>
            {
                Object[] spriteAsset = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>(
                    MAP_SYMBOL_PATH,
                    "icon_quest_001");

                Sprite sprite = System.Array.Find (spriteAsset, item => item.name == "icon_quest_" + iconId) as Sprite;

                if (sprite != null)
                {
                    tartget.enabled = true;
                    tartget.sprite = sprite;

                    if ( !flag )
                    {
                        tartget.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f);
                    }

                }else{
                    tartget.enabled = false;
                }
            });
        }

		/// <summary>
		///     タッチ可否を設定する.
		/// </summary>
		/// <param name="flag"></param>
		public void SetTouchEnable(bool flag)
        {
            // Enabled rows show a white arrow and background; disabled rows turn them grey and
            // disable the button so clicks are ignored.
            if (flag)
            {
                arrowButton.color = Color.white;
                bg.color = Color.white;
                button.enabled = true;
            }
            else
            {
                arrowButton.color = Color.grey;
                bg.color = Color.grey;
                button.enabled = false;
            }
        }

		#endregion
	}
}
