/*
 * Runs an administrator scene that edits player data by sending numbered packets to the game
 * server and reporting the replies. Start launches the Init coroutine, which hooks the character
 * picker, waits for the equipment and item localization tables, fills the dropdowns and item list
 * from them, and records which page is active. Input components such as AdminSocketButton call
 * OnSendPacket. Replies for every packet number listed on ReceivedSuperUserPlayerModify go to that
 * one handler, which updates the game models and shows the outcome in a message box. The item list
 * keeps a sorted master copy and a filtered copy that the infinite scroll reads through
 * GetItemWithNum.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// Super user main.
    /// </summary>
    public class SuperUser : SceneMainBase
    {
        [SerializeField]
        private List<GameObject> pages;
        /// <summary>
        /// Index into pages of the page being shown; set in Init and changed only by ChangePage.
        /// </summary>
        private int pageIndex;

        /// <summary>
        /// itemsMaster holds every item entry as "id@name", sorted; items is the filtered view the
        /// scroll shows.
        /// </summary>
        private List<string> itemsMaster = new List<string>();
        private List<string> items = new List<string>();
        [SerializeField]
        private DebugCharacterList debugCharacterList;
        [SerializeField]
        private Image selectedCharacterIdImage;
        [SerializeField]
        private InputField	selectedCharacterIdText;
        [SerializeField]
        private Dropdown	equipmentDropdown;
        [SerializeField]
        private InputField	selectedEquipmentIdText;
        [SerializeField]
        private Dropdown	equipmentSequenceDropdown;
        [SerializeField]
        private InputField	selectedEquipmentSequenceIdText;
        [SerializeField]
        private Dropdown	contentTypeDropdown;
        [SerializeField]
        private InputField	selectedContentTypeText;
        [SerializeField]
        private InputField	selectedItemIdText;
        [SerializeField]
        private InfiniteScroll infiniteScollItemIds = null;
        [SerializeField]
        private Text selectedItemText;
        [SerializeField]
        private InputField	inputSearchWord;
        [SerializeField]
        private Dropdown	contentCategoryDropdown;
        [SerializeField]
        private InputField	selectedContentCategoryText;
        [SerializeField]
        private Button		maxManaButton;
        [SerializeField]
        private Button		maxGemButton;

        public override string GetTutorialName()
        {
            return "none";
        }

        /// <summary>
        /// Called per scroll row; an index past the end of the filtered list gives an empty string
        /// instead of throwing.
        /// </summary>
        public string GetItemWithNum(int _num)
        {
            return items.Count > _num ? items[_num] : string.Empty;
        }

        /// <summary>
        /// Virtual Start method.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // 開始同期処理
            StartCoroutine("Init");
        }

        /// <summary>
        /// Index of the page that hosts the item scroll; the scroll is only initialized when that
        /// page is active.
        /// </summary>
        private const int PRESENT_BOX_INDEX = 3;

        /// <summary>
        /// Init this instance.
        /// </summary>
        private IEnumerator Init()
        {
            LoadingManager.Instance.FadeIn();

            // 選択画面のキャラクター一覧初期化.
            if (debugCharacterList != null)
            {
                // When a character is picked, its id fills the input field, and if hasChara is
                // false packet 100011 is sent with that id. The picker then closes and the icon is
                // loaded.
                debugCharacterList.clickCallback = (bool hasChara, int characterId) =>
                    {
                        selectedCharacterIdText.text = characterId.ToString();

                        if (!hasChara)
                        {
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("id", selectedCharacterIdText.text.ToInt());
                            OnSendPacket(100011, dic);
                        }
                        debugCharacterList.OnClose();

                        string path = Character.GetIconPath(characterId, 1);
                        Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, true, (UnityEngine.Object _ab) =>
                        {
                            // The sprite is fetched only inside the load callback, after the
                            // sprite sheet bundle for the icon path is available.
                            selectedCharacterIdImage.sprite = Singleton<ResourceManager>.Instance.FetchCharacterIcon(characterId, 1);
                        });
                    };
            }

            I18n.Instance.Load("equipment");
            I18n.Instance.Load("item");
            // The dropdown and item list fills below read keys from both tables, so the coroutine
            // yields one frame per check until both are loaded.
            while (!I18n.Instance.IsLoaded("equipment") || !I18n.Instance.IsLoaded("item"))
            {
                yield return null;
            }

            // 各プルダウン系のオプションリスト作成
            EquipmentDropdownInit();
            EquipmentSequenceDropdownInit();
            // This only copies the content type dropdown's current caption into its text field;
            // that dropdown's options are not rebuilt here.
            OnContentTypeSelectID();
            ItemDropdownInit();

            // Scanning from the end picks the last active page if several are active, and leaves
            // pageIndex at 0 if none is.
            for (int i = pages.Count - 1; i >= 0; i--)
            {
                if (pages[i].activeSelf)
                {
                    pageIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        public void OnDestroy()
        {
        }


        /// <summary>
        /// Equipments the dropdown init.
        /// </summary>
        public void EquipmentDropdownInit()
        {
            equipmentDropdown.options.Clear();
            var keys = I18n.Instance.Keys("equipment");
            foreach (var key in keys)
            {
                // Any key containing name is listed, and removing name_ leaves the id, so key
                // name_101 with text X becomes the option 101@X.
                if (key.IndexOf("name") != -1)
                {
                    equipmentDropdown.options.Add(new Dropdown.OptionData(key.Replace("name_", "") + "@" + I18n.Instance.t(key, "equipment")));
                }
            }
            equipmentDropdown.value = 0;
        }

        /// <summary>
        /// Equipments the sequence dropdown init.
        /// </summary>
        public void EquipmentSequenceDropdownInit()
        {
            equipmentSequenceDropdown.options.Clear();
            // Options use the holder's key as the part before @, followed by the equipment's item
            // name.
            foreach (var item in GameManager.Instance.equipmentHolder.Gets())
            {
                var equipment = item.Value;
                equipmentSequenceDropdown.options.Add(new Dropdown.OptionData(item.Key + "@" + equipment.itemName));
            }
            equipmentSequenceDropdown.value = 0;
        }

        public void ItemDropdownInit()
        {
            itemsMaster.Clear();
            var keys = I18n.Instance.Keys("item");
            foreach (var key in keys)
            {
                if (key.IndexOf("name") != -1)
                {
                    itemsMaster.Add(key.Replace("name_", "") + "@" + I18n.Instance.t(key, "item"));
                }
            }

            // Entries sort as strings, so 10@... comes before 9@...
            itemsMaster.Sort();
            items = new List<string>(itemsMaster);
            // items[0] throws if the item table has no name keys.
            OnItemSelectID(items[0]);

            if (pages[PRESENT_BOX_INDEX].activeSelf)
            {
                infiniteScollItemIds.Initialize(items.Count);
            }
        }

        public void OnSelectCharacterId()
        {
            debugCharacterList.Open(false);
        }

        public void OnMaxMana()
        {
            // The target field is the sibling named num under the button's parent; the same layout
            // is used for gems.
            var manaInputField = maxManaButton.transform.parent.Find("num").GetComponent<InputField>();
            manaInputField.text = (GameManager.Instance.master.CommonMaster.Data.MANA_LIMIT).ToString();
        }

        public void OnMaxGem()
        {
            var gemInputField = maxGemButton.transform.parent.Find("num").GetComponent<InputField>();
            // Gems are filled with the remaining room, GEM_LIMIT minus the player's free gems,
            // e.g. limit 1000 with 300 free gives 700, while mana uses the full MANA_LIMIT.
            gemInputField.text = (GameManager.Instance.master.CommonMaster.Data.GEM_LIMIT - GameManager.GetPlayer().gemFree).ToString();
        }

        public void OnEquipmentSelectID()
        {
            // The caption is split at @ and the part before it is taken as the id; a caption
            // without @ is copied whole.
            var str = equipmentDropdown.captionText.text.Split('@');
            selectedEquipmentIdText.text = str[0];
        }

        public void OnEquipmentSequenceSelectID()
        {
            var str = equipmentSequenceDropdown.captionText.text.Split('@');
            selectedEquipmentSequenceIdText.text = str[0];
        }

        public void OnContentTypeSelectID()
        {
            var str = contentTypeDropdown.captionText.text.Split('@');
            selectedContentTypeText.text = str[0];
        }

        public void OnItemSelectID(string _param)
        {
            // Scroll rows pass their own text here, so the label shows the full id@name while the
            // id field gets only the id.
            var str = _param.Split('@');
            selectedItemIdText.text = str[0];
            selectedItemText.text =  _param;
        }

        public void NarrowDownItem()
        {
            string searchWord = inputSearchWord.text;
            items.Clear();
            // A non-empty search word is used as a regular expression over each id@name entry, so
            // it can match either part, e.g. ^12@ matches only id 12; an invalid pattern makes
            // Regex.IsMatch throw ArgumentException.
            if (searchWord != string.Empty) {
                for (int i = 0; i < itemsMaster.Count; i++) {
                    var str = itemsMaster[i];
                    if (Regex.IsMatch(str, searchWord)) {
                        items.Add(itemsMaster[i]);
                    }
                }
            }else {
                // An empty word restores a copy of the master list, so the Clear above never
                // empties itemsMaster.
                items = new List<string>(itemsMaster);
            }

            // The scroll is rebuilt here whatever page is active, unlike ChangePage and
            // ItemDropdownInit, which check the present box page first.
            infiniteScollItemIds.ResetData();
            infiniteScollItemIds.Initialize(items.Count);
        }

        public void OnContentCategorySelectID()
        {
            var str = contentCategoryDropdown.captionText.text.Split('@');
            selectedContentCategoryText.text = str[0];
        }

        public void ChangePage(int _page)
        {
            // The old page is hidden before pageIndex changes, so passing the current index hides
            // and reshows the same page.
            pages[pageIndex].SetActive(false);
            pageIndex = _page;
            pages[pageIndex].SetActive(true);

            if (pages[PRESENT_BOX_INDEX].activeSelf)
            {
                infiniteScollItemIds.Initialize(items.Count);
            }
        }

        public void OnSendPacket(int _packet, Dictionary<string, object> _dic)
        {
            // The packet number and parameters, which may be null, are wrapped in a PacketMessage
            // and sent.
            Network.Instance.GameServer.Send2(PacketMessage.Create(_packet, _dic));
        }

        /// <summary>
        /// Every packet number listed here shares this handler, and every path through it returns
        /// SUCCESS, including a failed state.
        /// </summary>
        [PacketDispatch(100010)]
        [PacketDispatch(100009)]
        [PacketDispatch(100008)]
        [PacketDispatch(100007)]
        [PacketDispatch(100026)]
        [PacketDispatch(100025)]
        [PacketDispatch(100024)]
        [PacketDispatch(100027)]
        [PacketDispatch(100028)]
        [PacketDispatch(100030)]
        [PacketDispatch(100034)]
        [PacketDispatch(100023)]
        [PacketDispatch(100022)]
        [PacketDispatch(100021)]
        [PacketDispatch(100020)]
        [PacketDispatch(100019)]
        [PacketDispatch(100018)]
        [PacketDispatch(100017)]
        [PacketDispatch(100016)]
        [PacketDispatch(100015)]
        [PacketDispatch(100014)]
        [PacketDispatch(100013)]
        [PacketDispatch(100012)]
        [PacketDispatch(100011)]
        [PacketDispatch(100006)]
        [PacketDispatch(100005)]
        [PacketDispatch(100004)]
        [PacketDispatch(100003)]
        [PacketDispatch(100002)]
        [PacketDispatch(100001)]
        public PacketResult ReceivedSuperUserPlayerModify(IMessage _msg)
        {
            string result = "\n[Socket] Received PacketType : " + _msg.PacketType + "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<[JsonParameters]\n";
            result += Utility.FormatJson(_msg.JsonMessage);

            // エラーチェック＆レスポンス処理.
            if (!_msg.IsStateOK) {
                // A DENIED state gets a permission message and any other failure a generic one;
                // both show the state code and return before the models are touched.
                if (_msg.StateCode == (int)PacketConst.Responseerror.DENIED) {
                    MessageBox.Show("アクセス権がありません\n"
                        + "State Code : " + _msg.StateCode, "エラー", (object sender, MessageBoxConst.MsgBoxResult resultOK) => {
                            /* 後処理*/
                        });
                } else {
                    MessageBox.Show("更新失敗しました\n"
                        + "State Code : " + _msg.StateCode, "エラー", (object sender, MessageBoxConst.MsgBoxResult resultOK) => {
                            /* 後処理*/
                        });
                }
                return PacketResult.SUCCESS;
            }


            // プレイヤー情報.
            GameManager.Instance.UpdateGameModels(_msg);

            if (_msg.MessageData.ContainsKey("player")) {
            }

            // The models are updated first, so when the reply carries equipments the sequence
            // dropdown is rebuilt from the updated holder.
            if (_msg.MessageData.ContainsKey("equipments")) {
                EquipmentSequenceDropdownInit();
            }

            if (_msg.MessageData.ContainsKey("characters")) {
            }

            if (_msg.MessageData.ContainsKey("items")) {
            }

            string packetTypeText = null;
            Type packetConstType = typeof(PacketConst);
            // The shown name is found by reflection over PacketConst's public int fields; if
            // several share the number the last one wins, and if none match the number itself is
            // shown.
            FieldInfo[] fieldInfoArr = packetConstType.GetFields();
            foreach (FieldInfo fieldInfo in fieldInfoArr) {
                if (fieldInfo.FieldType == typeof(int)) {
                    int packetType = (int)fieldInfo.GetValue(fieldInfo.Name);
                    if (packetType == _msg.PacketType) {
                        packetTypeText = fieldInfo.Name;
                    }
                }
            }

            if (packetTypeText == null) {
                packetTypeText = _msg.PacketType.ToString();
            }
            // Packet 100030 gets no completion dialog, and 100003 also runs CheckUnlockFeature.
            if (_msg.PacketType != 100030) {
                MessageBox.Show("更新完了\nPacketType:" + packetTypeText, string.Empty, (object sender, MessageBoxConst.MsgBoxResult resultOK) => {
                    /* 後処理*/
                });
            }
            if (_msg.PacketType == 100003) {
                CheckUnlockFeature();
            }
            return PacketResult.SUCCESS;
        }
    } // class SuperUser.
} // namespace Saga.
