/*
 * Runs a character's equipment screen, which has two views: a grid of gear and accessory slot
 * cells, and a list of candidate equipment to choose from. Open stores the character id, shows the
 * slot view and starts the Initialize coroutine; Initialize builds the cells once, and
 * SetCharactersEquip then fills them slot by slot. Tapping a slot cell calls ChangeEquipment,
 * which fills the list for that slot's type and switches to the list view. Tapping a list item
 * previews the parameter change and sets changingEquipment, and OnEquip then sends one of four
 * server requests: equip, unequip, replace or change. Each Receive handler runs the icon refresh
 * stored in equippedAction, redraws the slots and returns to the slot view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Saga.Characters {

/**
 * キャラクターの装備に関する画面.
 */
public class EquipmentsUIView : MonoBehaviour, System.IDisposable {

    /** 装備変更リストの列数 */
    private const int EQUIPMENT_LIST_COLUMN_COUNT = 7;
    /** 装備の種類: 防具 */
    private const int EQUIPMENT_TYPE_GEAR = 1;
    /** 装備の種類: アクセサリー */
    private const int EQUIPMENT_TYPE_ACCESSORY = 2;
    /** 装備リクエストのタグ */
    private const int TAG_EQUIP_EQUIPMENT = 302;
    /** 装備解除リクエストのタグ */
    private const int TAG_UNEQUIP_EQUIPMENT = 307;
    /** 装備入れ替えリクエストのタグ */
    private const int TAG_REPLACE_EQUIPMENT = 308;
    /** 他キャラクターとの装備変更リクエストのタグ */
    private const int TAG_CHANGE_EQUIPMENT = 309;
    /** リクエストのタイムアウト秒数 */
    private const int REQUEST_TIMEOUT_SEC = 30;

    // 子コンポーネント
    /** アウト・ゲームの戻るステートと接続するためのコンポーネント. */
    [SerializeField] private CharactersMain mainScriptForBackButton;
    /** 子アイテムを詰めるコンポーネント. */
    [SerializeField] private RectTransform scrollContent;
    /** スクロールリストの原型となるコンポーネント. */
    [SerializeField] private GameObject scrollContentPrefab;
    /** 装備選択セルの原型. */
    [SerializeField] private GameObject equipmentSelectedPrefab;
    /** キャラクター装備のビュー. */
    [SerializeField] private GameObject CharacterEquipmentsUIView;
    /** 装備リストのビュー. */
    [SerializeField] private GameObject EquipmentListUIView;
    /** ビューのタイトル. */
    [SerializeField] private Text EquipViewTitle;
    /** 現在選択しているキャラクターのアイコン. */
    [SerializeField] private RectTransform currentCharacterIcon;
    /** 現在選択しているキャラクターの装備によるパラメータ状態. */
    [SerializeField] private RectTransform currentCharacterParameters;
    /** アセットへの参照. */
    [SerializeField] private GameObject parameterLabelValuePrefab;
    /** 装備ボタン. */
    [SerializeField] private ToggleDisableButton tdEquipmentListInEquipButton;

    // スクリプトオブジェクト
    /** 装備選択リストのジェネレータ. */
    [SerializeField] private EquipmentsListGenerator listGenerator;
    /** キャラクターアイコン横スクロール機構. */
    [SerializeField] private HorizonScrollCharacters horizonScroll;
    /** ソートポップアップのテキスト */
    [SerializeField] private Text SortPopupText;
    /** ソートアイコン昇順 */
    [SerializeField] private GameObject goSortAsc;
    /** ソートアイコン降順 */
    [SerializeField] private GameObject goSortDesc;
    /** 装備ボタンのGameObject */
    [SerializeField] private GameObject goEquipButton;
    /** 装備解除ボタンのGameObject */
    [SerializeField] private GameObject goRemoveButton;

    // 外部取得スクリプトオブジェクト
    /** グローバルビューモデルオブジェクト. */
    [SerializeField] private CharactersUIViewModel viewModel;
        
    /** 初期化処理を行ったかどうか */
    private bool isInitialized = false;
    /** 現在選択しているキャラクターID. */
    private int currentCharacterId = 0;
    /** 現在変更している装備の種類. */
    private int currentEquipmentType;
    /** 装備のスロット値 */
    private int currentEquipmentIndex = CharacterConst.EQUIP_INDEX_NONE;
    /** パケット受信用ハンドラ */
    private SessionBase.EventHandler packetDispatchHandler;
    /** 装備候補となっているEquipment.装備されていない（リストから外された）場合はnullが入る */
    private Equipment changingEquipment = null;
    /** Sortされたかどうか */
    private bool isSorted;
    /** 装備詳細.装備に関するリクエストをキャラクターシーン上へ振り分ける */
    private EquipmentRequester equipmentRequester;
    /**装備が終わったあとに呼び出されるアクション*/
    private System.Action equippedAction = null;
    /** 防具のセル */
    private List<EquipmentCell> equipmentCells = new List<EquipmentCell>();
    /** アクセサリーのセル */
    private List<EquipmentCell> accessoryCells = new List<EquipmentCell>();
    /** 装備選択セルのマーク */
    private GameObject equipmentSelectedMark;

    /// <summary>
    /// The two view states ChangeView switches between. CHARACTER_EQUIPMENT shows the slot cells
    /// and the character scroller; EQUIPMENT_LIST shows the candidate list and hides the scroller.
    /// </summary>
    private enum EquipmentViewState
    {
        CHARACTER_EQUIPMENT,//リストビューを表示していないとき
        EQUIPMENT_LIST,//リストビューを表示しているとき
    };
    /***********************************************************
     * MonoBehaviourメソッド
     **********************************************************/

    private void Awake() {
        // The handler is created for this instance and kept in a field because Dispose must
        // unregister the same object.
        packetDispatchHandler = Network.Instance.GetPacketHandler(this);
        Network.Instance.RegisterPacketHandler(packetDispatchHandler);
        // Passes this object to the scene manager through SetDisposable; Dispose removes the
        // packet handler registered above.
        SceneManager.Instance.SetDisposable(this);
    }
    
    /***********************************************************
     * 外部呼び出しメソッド
     **********************************************************/
    public void Dispose() {
        Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
    }

    /// <summary>
    /// The id is stored before ChangeView and Initialize run, because both read currentCharacterId
    /// to look up the character.
    /// </summary>
    public void Open(int _characterId) {
        currentCharacterId = _characterId;
        gameObject.SetActive(true);
        // Every open starts in the slot view, which also clears any leftover selection cursor and
        // shows the equip button instead of the remove button.
        ChangeView(EquipmentViewState.CHARACTER_EQUIPMENT);
        // Initialization runs as a coroutine because cell creation yields a frame per grade and
        // slot setup waits for image loading to finish.
        StartCoroutine(Initialize());
    }

    public void Close() {
        // Resets the id to 0, the same value the code treats as "worn by nobody" when it checks
        // equippedCharacterId.
        currentCharacterId = 0;
        gameObject.SetActive(false);
    }

    /***********************************************************
     * プライベートメソッド
     **********************************************************/
    /// <summary>
    /// _stateによって画面の表示を変える
    /// </summary>
    /// <param name="_state">EquipmentViewState</param>
    private void ChangeView(EquipmentViewState _state)
    {
        // Only one of the two panels is active at a time, and the horizontal character scroller is
        // visible only with the slot view.
        switch (_state)
        {
            case EquipmentViewState.CHARACTER_EQUIPMENT:
                CharacterEquipmentsUIView.SetActive(true);
                EquipmentListUIView.SetActive(false);
                horizonScroll.gameObject.SetActive(true);
                break;
            case EquipmentViewState.EQUIPMENT_LIST:
                EquipmentListUIView.SetActive(true);
                CharacterEquipmentsUIView.SetActive(false);
                horizonScroll.gameObject.SetActive(false);
                // Entering the list view pushes a back-button handler that returns to the slot
                // view. The Receive handlers pop this handler before switching back themselves,
                // and every switch into EQUIPMENT_LIST pushes another one.
                mainScriptForBackButton.PushBackButtonEvent(() => {
                    ChangeView(EquipmentViewState.CHARACTER_EQUIPMENT);
                });
                break;
            default:
                break;
        }
        // Both states clear the selection cursor and show the equip button rather than the remove
        // button, so a selection never carries over into the other view.
        RemoveEquipmentSelectCursor();
        ShowRemoveButton(false);
        // The view model is told the current character id after every view switch.
        viewModel.OnEquip(currentCharacterId);
    }

     /// <summary>
     /// 画面を初期化し、装備状態を反映する
     /// </summary>
    private IEnumerator Initialize() {
        // The loading overlay shown here is hidden by the callback that is passed to
        // SetCharactersEquip at the end of this method.
        LoadingManager.Instance.ShowLoading(1f);
        ShowRemoveButton(false);
        Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);

        // Cells and parameter rows are created only once per component. Later opens just hide the
        // existing cells, so the previous character's slots are not visible while
        // SetCharactersEquip refills them.
        if (isInitialized)
        {
            // 初期化前の表示を隠す
            foreach (var cell in equipmentCells)
            {
                cell.gameObject.SetActive(false);
            }
            foreach (var cell in accessoryCells)
            {
                cell.gameObject.SetActive(false);
            }
        }
        else
        {
            
            // Creates one gear cell and one accessory cell for each entry in
            // GRADE_TO_BORDER_COLOR, in the order the dictionary enumerates. SetCharactersEquip
            // indexes both lists by slot number, so there must be at least maxSkillCycle entries.
            foreach( KeyValuePair<int, CharacterConst.GradeBorderColor> kv in CharacterConst.GRADE_TO_BORDER_COLOR ) {
                int grade = kv.Key;
                InstantiateEquipment(EQUIPMENT_TYPE_GEAR, grade, kv.Value);
                InstantiateEquipment(EQUIPMENT_TYPE_ACCESSORY, grade, kv.Value);
                // Yields one frame after each pair of cells so the instantiation is spread over
                // several frames.
                yield return null;
            }

            // The list callbacks are attached only during the first initialization, so each
            // handler is subscribed once.
            listGenerator.onClick += OnListItemClick;
            listGenerator.onLongPress += OnListItemLongPress;
            listGenerator.onPostUpdateItem += OnListItemPostUpdate;
            listGenerator.SetFitParent(false);

            // 装備変更後の状態表示の準備
            int maxDisplayParameter = 8;
            // Eight hidden label/value rows are pooled under currentCharacterParameters.
            // DisplayCalculateParameter reuses them, so at most this many parameters can be shown.
            for(int i = 0; i < maxDisplayParameter; i++)
            {
                GameObject paramLabelValue = Instantiate(parameterLabelValuePrefab) as GameObject;
                paramLabelValue.transform.SetParent(currentCharacterParameters, false);
                paramLabelValue.SetActive(false);
            }

            isInitialized = true;
        }

        StartCoroutine(SetCharactersEquip(chara, delegate {
            LoadingManager.Instance.HideLoading();
        }));
    }

    /// <summary>
    /// 装備の生成
    /// </summary>
    /// <param name="_type"> 装備の種類(1:防具,2:アクセサリー) </param>
    /// <param name="_releaseGrade"> 解放グレード </param>
    /// <param name="_border"> 枠の色 </param>
    private void InstantiateEquipment(int _type, int _releaseGrade, CharacterConst.GradeBorderColor _border) {
        
        // Each cell is instantiated from scrollContentPrefab and parented to scrollContent with
        // its local layout kept.
        GameObject scrollPrefab = Instantiate(scrollContentPrefab) as GameObject;
        scrollPrefab.transform.SetParent(scrollContent, false);
        EquipmentCell equipment = scrollPrefab.GetComponent<EquipmentCell>();

        // セルの初期化
        equipment.Initialize(_type, _releaseGrade, _border, ChangeEquipment, OnListItemLongPress);

        // The cell is put into a list according to the type it reports after Initialize; a type
        // other than 1 or 2 goes into neither list.
        if (equipment.type == EQUIPMENT_TYPE_GEAR) equipmentCells.Add(equipment);
        else if (equipment.type == EQUIPMENT_TYPE_ACCESSORY) accessoryCells.Add(equipment);
    }

    /// <summary>
    /// 装備を選んだときの動作
    /// </summary>
    /// <param name="_type">装備の種類</param>
    /// <param name="_equipIndex">装備スロットのインデックス値、0～2</param>
    private void ChangeEquipment(int _type, int _equipIndex) {

        // The list generator is reset with a null first argument on every slot tap, and is then
        // filtered by type below.
        listGenerator.Initialize(null, SortPopupText, goSortAsc, goSortDesc);

        // The type and index stored here are read later by DisplayCalculateParameter,
        // ChangeEquipButtonState, OnEquip and the Send methods to find the slot being changed. The
        // index is 0-based, and the Send methods add 1 to it.
        currentEquipmentType = _type;
        currentEquipmentIndex = _equipIndex;
        Character currentChara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
        // 装備リストの変更
        if (_type == EQUIPMENT_TYPE_GEAR) {
            EquipViewTitle.text = I18n.Instance.t("equipment_list_title_gear", "character_list");
            listGenerator.SelectGear();
        }
        else if (_type == EQUIPMENT_TYPE_ACCESSORY) {
            EquipViewTitle.text = I18n.Instance.t("equipment_list_title_accessory", "character_list");
            listGenerator.SelectAccessory();
        }
        // Passing null clears changingEquipment and hides the parameter preview, so the equip
        // button stays disabled until an item is picked.
        DisplayCalculateParameter(null);
        ChangeEquipButtonState();
        ShowEquipmentsListView();
    }

    /// <summary>
    /// 装備状態を反映する
    /// </summary>
    private IEnumerator SetCharactersEquip(Character _chara, System.Action _callback) {

        // 隣接して同時に装備できる場合のある装備品の状態を把握するために、
        // どちらも画像表示処理が終わってから、次のセルの画像表示を始める。
        for (int i = 0; i < _chara.maxSkillCycle; i++) {
            // For each of the character's maxSkillCycle slots, the gear setup and the accessory
            // setup are both started, and the coroutine then polls every frame until both
            // completion callbacks have set their flags. Only after that does it move to the next
            // slot.
            bool equipReady = false;
            equipmentCells[i].SetUp(_chara.GetGear(i), _chara, () => { equipReady = true; });

            bool acceReady = false;
            accessoryCells[i].SetUp(_chara.GetAccessory(i), _chara, () => { acceReady = true; });

            while (!equipReady || !acceReady) {
                yield return null;
            }

            // Cells become visible only after their setup has finished; cells past maxSkillCycle
            // stay hidden as Initialize left them.
            equipmentCells[i].gameObject.SetActive(true);
            accessoryCells[i].gameObject.SetActive(true);
        }

        // Initialize passes a callback that hides the loading overlay, while the Receive handlers
        // pass null.
        if (_callback != null) _callback();
    }
    /// <summary>
    /// 装備リストを更新して表示する
    /// </summary>
    private void ShowEquipmentsListView() {
        // The previous character icon is destroyed before a new one is built for the current
        // character.
        foreach (Transform child in currentCharacterIcon) Destroy(child.gameObject);

        CharacterRawIcon icon = CharacterHelper.CreateIcon(
            GameManager.Instance.charactersHolder.Get(currentCharacterId), 
            CharacterRawIcon.DefineParts.BASIC_ICON);
        icon.transform.SetParent(currentCharacterIcon, false);

        // The view is switched before the list is generated; this switch also pushes the
        // back-button handler.
        ChangeView(EquipmentViewState.EQUIPMENT_LIST);
        // Once any sort has been applied, isSorted stays true for the rest of the component's
        // life, so every later list is generated sorted.
        if (isSorted) {
            listGenerator.SortWithGenerate(EQUIPMENT_LIST_COLUMN_COUNT);
        }
        else {
            listGenerator.Generate(EQUIPMENT_LIST_COLUMN_COUNT);
        }
    }

    /// <summary>
    /// リストでボタンを押した時の動作
    /// </summary>
    /// <param name="_equipment">押されたリストにあるgameobjectにあるEquipmentクラス</param>
    public void OnListItemClick(EquipmentIcon _icon, Equipment _equipment) {
        // Equipability is checked against the current character on every tap; only EQUIPABLE items
        // become the candidate.
        Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
        Equipment.EquipableState state = Equipment.ValidEquipableStatus(_equipment, chara);
        // 装備可能であれば装備をchangingEquipmentに。
        // 装備不可であればメッセージを表示。
        if (state == Equipment.EquipableState.EQUIPABLE) {
            // The order matters: DisplayCalculateParameter sets changingEquipment, and
            // ChangeEquipButtonState reads that field right after.
            MoveEquipmentSelectCursor(_icon);
            DisplayCalculateParameter(_equipment);
            ChangeEquipButtonState();
            SoundPlayer.Instance.PlayButtonOK();
        }
        else {
            // The text returned by GetRestrictions for the failing state is inserted into the
            // localized message. The previous candidate and cursor are left unchanged.
            MessageBox.Show(
                string.Format(I18n.Instance.t("equipment_restrict_message", "character_list"), _equipment.GetRestrictions(state)));
        }
    }

    /// <summary>
    /// ソート後のコールバック
    /// </summary>
    private void SortedCallback(EquipmentsListGenerator.OrderField _field, EquipmentsListGenerator.Order _order) {
        // Sorting moves the icons, so the cursor is removed, the candidate is cleared and the
        // equip button is reset.
        isSorted = true;
        RemoveEquipmentSelectCursor();
        DisplayCalculateParameter(null);
        ChangeEquipButtonState();
    }

    public void OnListItemLongPress(EquipmentIcon _icon, Equipment _equipment) {
        // Long presses on empty list items are ignored.
        if (_equipment == null) {
            return;
        }
        EquipmentDetailPopup popup = EquipmentDetailPopup.Show();
        // A single requester is created the first time it is needed and reused for every detail
        // popup. Its favoriteCallback is replaced on each long press so it targets the icon that
        // was just pressed.
        if (equipmentRequester == null) {
            equipmentRequester = new EquipmentRequester();
        }
        popup.SetContents(_equipment, equipmentRequester);
        equipmentRequester.favoriteCallback = delegate () {
            // お気に入り登録後にウインドウを表示し直す
            _icon.Initialize(_equipment, EquipmentIcon.DefineParts.BASIC_ICON, true);
            OnListItemPostUpdate(_icon, _equipment);
        };

        // The popup is moved under the scene object found by the name "UIRoot".
        popup.gameObject.transform.SetParent(GameObject.Find("UIRoot").transform, false);
    }

    public void OnListItemPostUpdate(EquipmentIcon _icon, Equipment _equipment) {
        // Called by the list generator after it updates an item, and by the icon refresh closures
        // here, so the mask always matches the current character.
        ChangeIconState(_icon, _equipment);
    }
    /// <summary>
    /// 装備を変更したときに必要なパラメータの表示を行う
    /// </summary>
    /// <param name="_changingEquipment">変更後の装備</param>
    private void DisplayCalculateParameter(Equipment _changingEquipment) {
        // Stores the candidate in changingEquipment; null hides the preview and returns before any
        // rows are touched.
        Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
        changingEquipment = _changingEquipment;
        if (changingEquipment == null) {
            currentCharacterParameters.gameObject.SetActive(false);
            return;
        }

        currentCharacterParameters.gameObject.SetActive(true);

        // Parameter names come first from the equipment currently in the slot, then any new names
        // from the candidate, so each name appears once and the current equipment's names come
        // first.
        List<string> displayParamList = new List<string>();
        Equipment currentEquipment = chara.GetEquipment(currentEquipmentType, currentEquipmentIndex);
        if (currentEquipment != null) {
            var previousParams = currentEquipment.GetDisplayParameters();
            displayParamList.AddRange(previousParams.Keys);
        }

        var currentParams = changingEquipment.GetDisplayParameters();
        foreach (var key in currentParams.Keys) {
            if (displayParamList.IndexOf(key) != -1) {
                continue;
            }
            displayParamList.Add(key);
        }

        // Rows past the number of names are hidden, and names past the eight pooled rows are not
        // shown.
        for(int i = 0; i < currentCharacterParameters.childCount; ++i)
        {
            Transform trans = currentCharacterParameters.GetChild(i);
            if(displayParamList.Count <= i)
            {
                trans.gameObject.SetActive(false);
                continue;
            }
            trans.gameObject.SetActive(true);

            string paramName = displayParamList[i];
            SetChildText(trans, "Label", I18n.Instance.t(paramName), StyledText.COLORS.NONE );

            // current is 0 when the slot is empty; both lookups index the parameter tables by
            // name.
            int current = currentEquipment == null ? 0 : currentEquipment.parameter[paramName];
            int changing = changingEquipment.parameter[paramName];
            // from is the character's present total, shown unchanged in the "From" column.
            int from = chara.totalParameter[paramName];

            SetChildText(trans, "From", string.Format("{0}", from.ToString("#,0")),StyledText.COLORS.NONE);

            // origin is the amount subtracted from the present total to give the total after the
            // change.
            int origin = 0;
            // Slot empty and the candidate already worn by this character: origin stays 0, so the
            // "To" total equals the "From" total.
            if (currentEquipment == null && currentCharacterId == changingEquipment.equippedCharacterId) {
                // nop
            }
            else if (currentEquipment != null && currentCharacterId == changingEquipment.equippedCharacterId) {
                // 装備中の装備を試着していればその装備のパラメーターだけを改めて足すことになる
                if (currentEquipment.id == changingEquipment.id) {
                    // The candidate is the item in this slot, so its own value is removed; this
                    // previews unequipping. For example, a total of 500 with the item giving 40
                    // shows 460. If the candidate is in another slot of this character, origin
                    // stays 0.
                    origin = current;
                }
            }
            else {
                // In every other case the candidate replaces the current item. For example, with a
                // total of 500, current 40 and candidate 70, origin is -30 and the result shows
                // 530; with an empty slot it shows 570.
                origin = current - changing;
            }
            int changedTotal = chara.totalParameter[paramName] - origin;

            StyledText.COLORS highlight = StyledText.COLORS.NONE;
            // An equal total gets STYLE_A, a gain gets STYLE_UP and a loss gets STYLE_DOWN.
            if (from == changedTotal) {
                highlight = StyledText.COLORS.STYLE_A;
            }
            else if (from < changedTotal) {
                highlight = StyledText.COLORS.STYLE_UP;
            }
            else {
                highlight = StyledText.COLORS.STYLE_DOWN;
            }
            SetChildText(trans, "To", changedTotal.ToString("#,0"), highlight);
        }

        // The grid cell height divides the remaining height over rows of two parameters each.
        GridLayoutGroup grid = currentCharacterParameters.GetComponent<GridLayoutGroup>();
        float parentHeight = currentCharacterParameters.sizeDelta.y;
        const int PARAM_LINE_THRESHOLD = 6;
        // 表示するパラメータ数が多いときは隙間を狭める。
        parentHeight -= displayParamList.Count > PARAM_LINE_THRESHOLD ? 10 : 30; 
        // For example, a height of 200 with 7 names becomes 190, split over ceil(3.5) = 4 rows,
        // giving cells 47.5 high. With 4 names it becomes 170 over 2 rows, giving 85.
        grid.cellSize = new Vector2(grid.cellSize.x, parentHeight / Mathf.CeilToInt(displayParamList.Count / 2f) );
    }
    
    /// <summary>
    /// 装備アイコンのマスクの状態を変更する 通常/装備中/装備不可
    /// </summary>
    /// <param name="_icon">状態を変更する装備のアイコン</param>
    /// <param name="_equipment">マークを変更する装備</param>
    private void ChangeIconState(EquipmentIcon _icon, Equipment _equipment) {
        // Items worn by the current character always show the equipped mask.
        if (_equipment.equippedCharacterId == currentCharacterId) {
            _icon.ShowMaskTop(I18n.Instance.t("equipment_state_equipped"), true);
        }
        else {
            Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
            Equipment.EquipableState state = Equipment.ValidEquipableStatus(_equipment, chara);
            if (state == Equipment.EquipableState.EQUIPABLE) {
                // 他のキャラに装備されている装備の場合にも表示したい
                if (_equipment.equippedCharacterId != 0) {
                    _icon.ShowMaskTop(I18n.Instance.t("equipment_state_equipped"), true);
                }
            }
            else {
                // Items that fail the equipability check for this character show the restricted
                // label.
                _icon.ShowMaskTop(I18n.Instance.t("equipment_state_restrict", "character_list"), true);
            }
        }
    }

    /// <summary>
    /// 装備/装備解除ボタンの状態を変更する
    /// </summary>
    private void ChangeEquipButtonState() {
        // The slot's current item is looked up to decide between equip and remove.
        Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
        Equipment currentEquipment = chara.GetEquipment(currentEquipmentType, currentEquipmentIndex);
        // 装備可能な装備がえらばれていないとき、あるいは装備画面に戻ったとき
        if (changingEquipment == null) {
            SetChildText(tdEquipmentListInEquipButton.transform, "Text", I18n.Instance.t("equip"));
            // With no candidate, the label is reset to equip and the button is disabled.
            tdEquipmentListInEquipButton.SetActive(false);
            ShowRemoveButton(false);
            return;
        }
        tdEquipmentListInEquipButton.SetActive(true);

        // If the candidate is the same item as the one in the slot, the button becomes a remove
        // button.
        if (EqualsEquipment(currentEquipment, changingEquipment)) {
            SetChildText(tdEquipmentListInEquipButton.transform, "Text", I18n.Instance.t("remove_equipment", "character_list"));
            ShowRemoveButton(true);
        }
        else {
            SetChildText(tdEquipmentListInEquipButton.transform, "Text", I18n.Instance.t("equip"));
            ShowRemoveButton(false);
        }
    }

    /// <summary>
    /// 装備ボタンを押したときの挙動 モーダルダイアログが出てYes/Noで挙動を決める
    /// </summary>
    public void OnEquip() {
        // Does nothing until a list item has been chosen.
        if (changingEquipment == null) {
            return;
        }
        Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
        Equipment currentEquipment = chara.GetEquipment(currentEquipmentType, currentEquipmentIndex);
        bool UnEquipAction = false;
        
        // 装備候補が誰にも装備されておらず、スロットが空いていれば装備
        if (changingEquipment.equippedCharacterId == 0 && currentEquipment == null) {
            // A free item going into an empty slot is sent straight away, without a confirmation
            // dialog.
            SendEquipEquipment(currentEquipment);
        }
        // 装備していて装備候補が装備と同じであれば装備解除
        else if (EqualsEquipment(currentEquipment, changingEquipment)) {
            // Choosing the item already in the slot unequips it.
            SendUnEquipEquipment(currentEquipment);
            UnEquipAction = true;
        }
        else {
            // Every other case goes through ShowChangeEquipMessage, which either sends directly or
            // asks for confirmation first.
            ShowChangeEquipMessage(currentEquipment);
        }
        
        // The cancel sound plays for an unequip and the OK sound otherwise, including when only a
        // dialog has been shown.
        if (UnEquipAction) {
            SoundPlayer.Instance.PlayButtonCancel();
        }
        else {
            SoundPlayer.Instance.PlayButtonOK();
        }
    }
    
    /// <summary>
    /// 変更を行う装備がリストにある場合、そのアイコンを更新する
    /// 装備を装備した場所の情報を書き換える状態になるので、
    /// 通信後に行うと更新漏れが起こるため、
    /// 送信前にこのメソッドを使ってアクションを作る
    /// </summary>
    private System.Action UpdateListIcon(Equipment _equipment) {
        // Returns null when there is no equipment or the item has no icon in the current list.
        // Otherwise the returned closure captures that icon, so the caller can run it after the
        // response arrives.
        if (_equipment == null) {
            return null;
        }

        EquipmentIcon icon = listGenerator.GetListItemByEquipment(_equipment);
        if (icon == null) {
            return null;
        }

        return () => {
            icon.Initialize(_equipment, EquipmentIcon.DefineParts.BASIC_ICON, true);
            OnListItemPostUpdate(icon, _equipment);
        };
    }
    
    /// <summary>
    /// 未装備の装備の装備を行うようにサーバーにリクエストを送信する
    /// </summary>
    /// <param name="_currentEquipment">現在装備している装備</param>
    private void SendEquipEquipment(Equipment _currentEquipment) {
        // sort is the 1-based slot number; slot index 0 is sent as 1.
        LoadingManager.Instance.ShowLoading(1f);
        Network.Instance.GameServer.Send2(PacketMessage.Create(TAG_EQUIP_EQUIPMENT, new Dictionary<string, object>() {
                    { "character_id", currentCharacterId},
                    { "sequence_id", changingEquipment.id},
                    { "equipment_id", changingEquipment.equipmentId},
                    { "sort", currentEquipmentIndex+1},
                    { "type", changingEquipment.equipmentType}
                }, REQUEST_TIMEOUT_SEC));
        // The refresh for the item being replaced is stored for ReceiveEquipEquipment; every Send
        // method overwrites equippedAction.
        equippedAction = UpdateListIcon(_currentEquipment);
    }

    /// <summary>
    /// 装備する未装備の装備を、装備するというレスポンスをサーバーから受け取る
    /// </summary>
    [PacketDispatch(TAG_EQUIP_EQUIPMENT)]
    public PacketResult ReceiveEquipEquipment(IMessage _msg) {
        // On failure, only the loading overlay is hidden; the list view stays open and the stored
        // refresh is not run.
        if (!_msg.IsStateOK) {
            LoadingManager.Instance.HideLoading();
            return PacketResult.POPUP_FAILURE;
        }
        // The replaced item's icon is refreshed first, then the candidate's icon.
        if (equippedAction != null) {
            equippedAction();
        }
        System.Action reloadIconAction = UpdateListIcon(changingEquipment);
        if (reloadIconAction != null) {
            reloadIconAction();
        }

        {

            // The slot cells are redrawn from the character holder, the back-button handler pushed
            // when the list opened is popped, and the view returns to the slots.
            StartCoroutine(SetCharactersEquip(GameManager.Instance.charactersHolder.Get(currentCharacterId), null));
            LoadingManager.Instance.HideLoading();
            mainScriptForBackButton.PopBackButtonEvent();
            ChangeView( EquipmentViewState.CHARACTER_EQUIPMENT );
        }
       
        return PacketResult.SUCCESS;
    }

    /// <summary>
    /// 装備済みの装備を装備解除する
    /// </summary>
    /// <param name="_currentEquipment">現在装備している装備</param>
    public void SendUnEquipEquipment(Equipment _currentEquipment) {
        // Reads the id and equipmentId of _currentEquipment, so it needs a non-null item; OnEquip
        // calls it only after EqualsEquipment has matched.
        LoadingManager.Instance.ShowLoading(1f);
        Network.Instance.GameServer.Send2(PacketMessage.Create(TAG_UNEQUIP_EQUIPMENT, new Dictionary<string, object>() {
            { "character_id", currentCharacterId},
            { "sequence_id", _currentEquipment.id},
            { "equipment_id", _currentEquipment.equipmentId},
        }, REQUEST_TIMEOUT_SEC));

        // Stored so ReceiveUnEquipEquipment can refresh the removed item's icon.
        equippedAction = UpdateListIcon(_currentEquipment);
    }
    
    /// <summary>
    /// サーバーから装備していた装備を外すというレスポンスを受け取る
    /// </summary>
    [PacketDispatch(TAG_UNEQUIP_EQUIPMENT)]
    public PacketResult ReceiveUnEquipEquipment(IMessage _msg) {
        // The success path matches the equip response but has no candidate refresh, because the
        // candidate is the removed item itself.
        if (!_msg.IsStateOK) {
            LoadingManager.Instance.HideLoading();
            return PacketResult.POPUP_FAILURE;
        }
        if (equippedAction != null) {
            equippedAction();
        }

        StartCoroutine(SetCharactersEquip(GameManager.Instance.charactersHolder.Get(currentCharacterId), null));
        LoadingManager.Instance.HideLoading();
        mainScriptForBackButton.PopBackButtonEvent();
        ChangeView(EquipmentViewState.CHARACTER_EQUIPMENT);
        return PacketResult.SUCCESS;
    }

    /// <summary>
    /// ユーザーの意思で装備を変更するときに装備関係の流れを作るメソッド
    /// </summary>
    /// <param name="_currentEquipment">現在装備している装備</param>
    private void ShowChangeEquipMessage(Equipment _currentEquipment) {
        // A candidate worn by nobody is sent as a plain equip. Reaching this point means the slot
        // is occupied, because OnEquip handles the empty-slot case.
        if (changingEquipment.equippedCharacterId == 0) {
            SendEquipEquipment(_currentEquipment);
            return;
        }
        // Otherwise the candidate is worn by someone, possibly this character, and the
        // confirmation names that wearer.
        Character preChara = GameManager.Instance.charactersHolder.Get(changingEquipment.equippedCharacterId);
        string message = string.Format(I18n.Instance.t("change_character_equipment_confirm", "character_list"), preChara.characterName);
        // On OK, if the slot's item and the candidate have the same wearer, or the slot is empty
        // and this character wears the candidate, a replace request is sent. Otherwise the flow
        // falls through to the other branches. Cancel does nothing.
        MessageBox.Show(message, delegate (object obj, MessageBoxConst.MsgBoxResult result) {
            if (result == MessageBoxConst.MsgBoxResult.OK) {
                if (((_currentEquipment != null && _currentEquipment.equippedCharacterId == changingEquipment.equippedCharacterId) || 
                    (_currentEquipment == null &&
                        currentCharacterId == changingEquipment.equippedCharacterId))) {
                        // OKボタン押下後、candidateの場所に対してcurrentの装備をすればよい。
                        SendReplaceEquipment(_currentEquipment);
                }
                else if (_currentEquipment != null && changingEquipment.equippedCharacterId == 0) {
                    // OKボタン押下後、もし現在も装備していない場合は装備する処理
                    SendEquipEquipment(_currentEquipment);
                }
                else {
                    // OKボタン押下後、試着してるキャラの装備が入れ替わる場合
                    SendChangeEquipment(_currentEquipment);
                }
            }
            else if (result == MessageBoxConst.MsgBoxResult.CANCEL) {
                // キャンセル
            }
        }, MessageBoxConst.MsgBoxButton.OK_CANCEL);
    }
    
    /// <summary>
    /// 特定の装備をすでに装備しているキャラクターの装備を変更したいときに送信するメソッド
    /// </summary>
    /// <param name="_currentEquipment">現在装備している装備</param>
    private void SendChangeEquipment(Equipment _currentEquipment) {
        // other_character_id is the candidate's wearer, and falls back to the current character
        // when that id is 0.
        LoadingManager.Instance.ShowLoading(1f);
        int preCharacterId = changingEquipment.equippedCharacterId;
        if (preCharacterId == 0) {
            preCharacterId = currentCharacterId;
        }
        // The candidate is identified by its sequence id on the other character; sort is the
        // 1-based slot number on this character.
        Network.Instance.GameServer.Send2(PacketMessage.Create(TAG_CHANGE_EQUIPMENT, new Dictionary<string, object>() {
                    { "character_id", currentCharacterId},
                    { "sort", currentEquipmentIndex+1},
                    { "other_character_id", preCharacterId},
                    { "other_sequence_id", changingEquipment.id},
                }, REQUEST_TIMEOUT_SEC));
       // Stored so ReceiveChangeEquipment can refresh the outgoing item's icon.
       equippedAction = UpdateListIcon(_currentEquipment);
    }

    /// <summary>
    /// ソートポップアップを表示する
    /// </summary>
    public void ShowSortPopup() {
        // The sort popup is placed under UIRoot, and SortedCallback runs after a sort is chosen.
        listGenerator.ShowSortPopup(GameObject.Find("UIRoot").transform, SortPopupText, SortedCallback);
        SoundPlayer.Instance.PlayButtonOK();
    }

    /// <summary>
    /// 昇順に並び替える
    /// </summary>
    public void PressChangeAsc() {
        // Sorts ascending and shows only the ascending icon.
        listGenerator.SortAsc();
        goSortAsc.gameObject.SetActive(true);
        goSortDesc.gameObject.SetActive(false);
    }

    /// <summary>
    /// 降順に並び替える
    /// </summary>
    public void PressChangeDesc() {
        // Sorts descending and shows only the descending icon.
        listGenerator.SortDesc();
        goSortAsc.gameObject.SetActive(false);
        goSortDesc.gameObject.SetActive(true);
    }

    /// <summary>
    /// 特定の装備をすでに装備しているキャラクターの装備を変更するというレスポンスを受け取る
    /// </summary>
    [PacketDispatch(TAG_CHANGE_EQUIPMENT)]
    public PacketResult ReceiveChangeEquipment(IMessage _msg) {
        // Follows the same order as the other Receive handlers: refresh the old item, refresh the
        // candidate, redraw the slots, pop the back handler, switch views.
        if (!_msg.IsStateOK) {
            LoadingManager.Instance.HideLoading();
            return PacketResult.POPUP_FAILURE;
        }
        if (equippedAction != null) {
            equippedAction();
        }
        System.Action reloadIconAction = UpdateListIcon(changingEquipment);
        if (reloadIconAction != null) {
            reloadIconAction();
        }

        StartCoroutine(SetCharactersEquip(GameManager.Instance.charactersHolder.Get(currentCharacterId), null));
        LoadingManager.Instance.HideLoading();
        mainScriptForBackButton.PopBackButtonEvent();
        ChangeView(EquipmentViewState.CHARACTER_EQUIPMENT);
        return PacketResult.SUCCESS;
    }
    
    /// <summary>
    /// 装備を入れ替える処理をサーバーに送信するメソッド
    /// </summary>
    /// <param name="_currentEquipment">現在装備している装備</param>
    private void SendReplaceEquipment(Equipment _currentEquipment) {
        // The loading overlay is shown before the character lookup.
        LoadingManager.Instance.ShowLoading(1f);
        Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
        if (chara == null) {
            return;
        }
        // candidateIndex is the slot the candidate already occupies on this character. Both slots
        // are sent 1-based; for example, slot 0 with the candidate in slot 2 sends [1, 3]. For a
        // type other than 1 or 2 it stays 0.
        int candidateIndex = 0;
        if (currentEquipmentType == EQUIPMENT_TYPE_GEAR) {
            candidateIndex = chara.GetGearIndexOf(changingEquipment);
        }
        else if (currentEquipmentType == EQUIPMENT_TYPE_ACCESSORY) {
            candidateIndex = chara.GetAccessoryIndexOf(changingEquipment);
        }
        Network.Instance.GameServer.Send2(PacketMessage.Create(TAG_REPLACE_EQUIPMENT, new Dictionary<string, object>() {
            { "character_id", currentCharacterId},
            { "type", currentEquipmentType},
            { "sorts", new[]{currentEquipmentIndex+1, candidateIndex+1}}
        }, REQUEST_TIMEOUT_SEC));
        equippedAction = UpdateListIcon(_currentEquipment);
    }

    /// <summary>
    /// 装備を入れ替えるというレスポンスをサーバーから受け取る
    /// </summary>
    [PacketDispatch(TAG_REPLACE_EQUIPMENT)]
    public PacketResult ReceiveReplaceEquipment(IMessage _msg) {
        // Failure handling and the success sequence match the other Receive handlers.
        if (!_msg.IsStateOK) {
            LoadingManager.Instance.HideLoading();
            return PacketResult.POPUP_FAILURE;
        }
        if (equippedAction != null) {
            equippedAction();
        }
        System.Action reloadIconAction = UpdateListIcon(changingEquipment);
        if (reloadIconAction != null) {
            reloadIconAction();
        }

        StartCoroutine(SetCharactersEquip(GameManager.Instance.charactersHolder.Get(currentCharacterId), null));
        LoadingManager.Instance.HideLoading();
        mainScriptForBackButton.PopBackButtonEvent();
        ChangeView(EquipmentViewState.CHARACTER_EQUIPMENT);
        return PacketResult.SUCCESS;
    }

    /// <summary>
    /// 装備候補と現在の装備を比べてそれが同じであるかを判定する
    /// </summary>
    /// <param name="_currentEquipment">現在装備している装備</param>
    /// <param name="_changingEquipment">リストから変更しようとしている装備</param>
    private bool EqualsEquipment(Equipment _currentEquipment, Equipment _changingEquipment) {
        // Items are compared by id, and null on either side gives false, so an empty slot never
        // matches a candidate.
        return _currentEquipment != null && _changingEquipment != null && _currentEquipment.id == _changingEquipment.id;
    }
        
    /// <summary>
    /// 装備選択セルを表す画像を子オブジェクトに足す
    /// </summary>
    /// <param name="_icon">装備選択セルの子階層に移動するオブジェクト</param>
    private void MoveEquipmentSelectCursor(EquipmentIcon _icon) {
        // One cursor mark is created when first needed, parented to the list's scroll content, and
        // then moved to the world position of each tapped icon.
        if (equipmentSelectedMark == null) {
            equipmentSelectedMark = Instantiate(equipmentSelectedPrefab) as GameObject;
            equipmentSelectedMark.transform
                .SetParent(listGenerator.GetScrollContens(), false);
        }
        equipmentSelectedMark.transform.position = _icon.transform.position;
    }

    /// <summary>
    /// この装備選択セルを表す画像を削除する
    /// </summary>
    private void RemoveEquipmentSelectCursor() {
        // The mark is destroyed and its reference cleared, so the next MoveEquipmentSelectCursor
        // creates a fresh one.
        if (equipmentSelectedMark == null) {
            return;
        }
        Destroy(equipmentSelectedMark.gameObject);
        equipmentSelectedMark = null;
    }
        
    /// <summary>
    /// テキストを変更する
    /// </summary>
    /// <param name="_parent">親の名前</param>
    /// <param name="_childName">子の名前</param>
    /// <param name="_text">テキスト</param>
    /// <param name="_color">色</param>
    private void SetChildText(Transform _parent, string _childName, string _text, StyledText.COLORS _color = StyledText.COLORS.NONE) {
        // A missing child or a missing StyledText component is skipped without an error.
        Transform childTransform = _parent.transform.Find(_childName);
        if (childTransform == null) {
            return;
        }

        StyledText childText = childTransform.GetComponent<StyledText>();
        if (childText == null) {
            return;
        }

        childText.text = _text;

        // NONE leaves the existing color as it is rather than resetting it, so the Label and From
        // columns keep their prefab color.
        if (_color != StyledText.COLORS.NONE) {
            childText.SetColor(_color);
        }
    }
        
    /// <summary>
    /// 装備解除ボタンを表示するか
    /// </summary>
    /// <param name="_bool">true=装備解除ボタンを表示</param>
    private void ShowRemoveButton(bool _bool) {
        // 装備解除ボタンを非表示にする時 = 装備ボタンを表示する時
        goRemoveButton.SetActive(_bool);
        // The equip and remove buttons are always shown in opposite states.
        goEquipButton.SetActive(!_bool);
    }
}
}
