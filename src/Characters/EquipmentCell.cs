/*
 * Drives one equipment slot on a character screen, showing it as equipped, empty or locked.
 * Initialize is called first to fix the slot's part type, unlock grade and color, and to wire its
 * click and long-press callbacks. SetUp is then called on each refresh: it resets every visual,
 * chooses a state from the character's grade and the equipped item, and builds the matching
 * contents. The state's integer value also selects the frame image through ImageChanger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

using Saga.Characters;

namespace Saga.Characters
{
// 装備セル
public class EquipmentCell : MonoBehaviour
{
  #region Enum
  /// <summary>
  /// セルの表示状態
  /// </summary>
  private enum ViewState
  {
    /// <summary>
    /// These values are passed as ImageChanger indexes in ChangeView, so their order must match the
    /// image list. HideAllObject resets to index 0.
    /// </summary>
    EQUIPPED = 0,
    NOT_EQUIP = 1,
    LOCK = 2,
    NOR_EQUIP_OTHER = 3,
  }
  #endregion

  #region Serialize Fields
  // 装備済みオブジェクト
  [SerializeField] private GameObject equippedObject;
  // 未装備オブジェクト
  [SerializeField] private GameObject notEquipObject;
  // 鍵アイコンオブジェクト
  [SerializeField] private GameObject lockObject;
  // オブジェクトアイコン
  [SerializeField] private Image iconObject;
  [SerializeField] private GameObject iconLock;
  // オブジェクトアイコンのイメージチェンジャー
  private ImageChanger imageChanger;
  // 装備済み時のテキスト
  [SerializeField] private Text equipmentName;
  [SerializeField] private Transform equipmentParameters;
  [SerializeField] private Image equipmentSkillIcon;
  [SerializeField] private Text equipmentSkillName;

  // 鍵アイコンの座標オブジェクト
  [SerializeField] private RectTransform lockIconEmitter;
  // 鍵アイコンのテキスト
  [SerializeField] private Text lockText;
  #endregion

  #region Private Fields
  // ビューステータス情報
  private ViewState currentViewState;
  //  クリックした時のロジック
  private UnityAction clickAction;
  // クリック長押しの時のロジック
  private System.Action<EquipmentIcon, Equipment> longPressAction;
  // 解放ダイアログ表示用テキストキー
  private string releaseTexti18nKey = string.Empty;
  /// <summary>
  /// キャラクターが保持しているセル番号.
  /// </summary>
  private int equipIndex = CharacterConst.EQUIP_INDEX_NONE;
  #endregion

  #region Public Properties
  /// <summary>
  /// セルのタイプ(装備部位).
  /// </summary>
  public int type { get; private set; }
  /// <summary>
  /// Minimum character grade at which this slot opens; below it, SetUp shows the lock.
  /// </summary>
  public int releaseGrade { get; private set; }
  // 有効になる装備の色
  public CharacterConst.GradeBorderColor borderColor { get; private set;}
  #endregion

  #region Public Methods
  // タイプ(装備部位), 解放されるグレード, 有効になる装備の色, クリック時ロジック, 長押し時ロジック
  public void Initialize(int _type, int _releaseGrade, CharacterConst.GradeBorderColor _borderColor, System.Action<int, int> _onClick, System.Action<EquipmentIcon, Equipment> _onLongPress = null)
  {
    this.type = _type;
    this.releaseGrade = _releaseGrade;
    this.borderColor = _borderColor;
    // For example, a border color whose value is 2 gives the key release_border_color_2, looked up
    // in the character_list table.
    this.releaseTexti18nKey = string.Format("release_border_color_{0}", (int)_borderColor);
    this.equipIndex = Character.GetEquipIndex(_borderColor);
    this.longPressAction = _onLongPress;

    if(this.imageChanger == null)
    {
      this.imageChanger = this.iconObject.GetComponent<ImageChanger>();
    }

    // クリック時ロジックの登録
    Button btn = iconObject.GetComponent<Button>();
    if(_onClick == null)
    {
      this.clickAction = null;
    }
    else
    {
      // Clicks are dropped while the slot is locked. Otherwise the slot type and equip index are
      // passed on.
      this.clickAction = () =>
      {
        if(this.currentViewState == ViewState.LOCK)
        {
          return;
        }
        _onClick(_type ,this.equipIndex);
        SoundPlayer.Instance.PlayButtonOK();
      };
      btn.onClick.AddListener(this.clickAction);
    }
  }

  // 所持装備, キャラクター情報, コールバック
  public void SetUp(Equipment _equipment, Character _chara, System.Action _callback, bool _isOtherPlayer = false)
  {
    // Every refresh starts from a fully hidden cell, so contents from a previous state never
    // linger.
    HideAllObject();
    this.currentViewState = GetViewState(_equipment, _chara);

    switch(this.currentViewState)
    {
      // 装備済み
      case ViewState.EQUIPPED:
      {
        ShowEquipped(_equipment);
      }break;
      // 未装備
      case ViewState.NOT_EQUIP:
      {
        if (_isOtherPlayer)
        {
          // On another player's screen an empty slot turns into a blank, non-clickable cell.
          currentViewState = ViewState.NOR_EQUIP_OTHER; // 空欄表示
        }

        ShowNotEquip();
      }break;
      // 装備できない
      case ViewState.LOCK:
      {
        ShowLock(_chara);
      }break;
    }
    // The callback runs synchronously once the cell is built.
    _callback();
  }

  private ViewState GetViewState(Equipment _equipment, Character _chara)
  {
    // The grade check comes first, so a locked slot shows the lock even if an item is passed in.
    if(_chara.grade < this.releaseGrade)
    {
      return ViewState.LOCK;
    }
    return (_equipment == null) ? ViewState.NOT_EQUIP : ViewState.EQUIPPED;
  }
  #endregion

  #region Private Methods
  // 全て非表示
  private void HideAllObject()
  {
    imageChanger.Change(0, true);
    this.GetComponent<Image>().color = Color.white;
    iconLock.SetActive(false);
    equippedObject.SetActive(false);
    notEquipObject.SetActive(false);
    lockObject.SetActive(false);
    DestroyEquipIcon();
  }

  // アイコンのデリート
  private void DestroyEquipIcon()
  {
   // Destroy is deferred until the end of the frame, so the old icons still exist while the new
   // one is added.
   foreach(Transform n in iconObject.transform)
       Destroy(n.gameObject);
  }

  // 装備済みアイコン表示
  private void ShowEquipped(Equipment _equipment)
  {
    ChangeView(this.currentViewState);

    // レベルも表示
    EquipmentIcon icon = EquipmentHelper.CreateIcon(_equipment, EquipmentIcon.DefineParts.SIMPLE_LEVEL_ICON);
    icon.gameObject.transform.SetParent(iconObject.transform, false);
    // Tapping the item icon acts the same as tapping the cell button.
    icon.SetClickAction((_icon, _equipmentItem) => {
      if (this.clickAction != null) {
        this.clickAction();
      }
    });

    // アイコン長押し時の処理
    icon.SetLongPressAction((_icon, _equipmentItem) =>
    {
      if(this.longPressAction != null)
      {
        this.longPressAction(_icon, _equipmentItem);
        SoundPlayer.Instance.PlayButtonOK();
      }
    });

    this.equipmentName.text = _equipment.itemName;

    List<string> keys = _equipment.displayParameterKeys;
    List<Transform> parameters = new List<Transform>();
    foreach(Transform _transform in equipmentParameters)
    {
      parameters.Add(_transform);
    }

    // Parameter rows are matched to display keys by index. With 2 keys and 4 rows, rows 0 and 1
    // are filled and rows 2 and 3 are hidden; keys beyond the row count are not shown.
    for(int i=0; i < this.equipmentParameters.childCount; i++)
    {
      if(i < keys.Count)
      {
        parameters[i].gameObject.SetActive(true);

        this.SetParameter(parameters[i], "Label", I18n.Instance.t(keys[i]));
        this.SetParameter(parameters[i], "Value", _equipment.GetDisplayParameter(i).ToString());
      }
      else
      {
        parameters[i].gameObject.SetActive(false);
      }
    }

    Skill.GetSkillIconSprite(this.equipmentSkillIcon, _equipment.skill.skillId);

    this.equipmentSkillName.text = _equipment.skill.skillName;
    this.equippedObject.SetActive(true);
  }

  /// <summary>
  /// Sets the text of a named child; a row without that child is skipped.
  /// </summary>
  private void SetParameter(Transform _labelValue, string _childName, string _setText)
  {
    Transform child = _labelValue.transform.Find(_childName);
    if (child == null)
    {
      return;
    }
    Text text = child.GetComponent<Text>();
    text.text = _setText;
  }

  // 未装備アイコン表示
  private void ShowNotEquip()
  {
    ChangeView(this.currentViewState);
    if(this.currentViewState == ViewState.NOR_EQUIP_OTHER)
    {
      iconObject.GetComponent<Button>().enabled = false;
    }
  }

  // ロックアイコンを表示する
  private void ShowLock(Character _chara)
  {
    ChangeView(currentViewState);

    foreach(Transform n in lockIconEmitter.transform)
    {
      Object.Destroy(n.gameObject);
    }

    // A temporary character at the unlock grade lets the lock icon show how this character will
    // look once the slot opens.
    Character characterForDialog = Character.Create(new Dictionary<string, object>
    {
      { "character_id", _chara.characterId },
      { "grade", this.releaseGrade },
    });

    // キャラクターのアイコン表示
    CharacterRawIcon playerCharaIcon = CharacterHelper.CreateIcon(characterForDialog, CharacterRawIcon.DefineParts.SIMPLE_ICON);
    playerCharaIcon.transform.SetParent(this.lockIconEmitter.transform, false);
    playerCharaIcon.transform.localPosition = Vector3.zero;

    this.lockText.text = I18n.Instance.t(this.releaseTexti18nKey, "character_list");
    this.lockObject.SetActive(true);
  }

  ////////////////////////////////////////////////////////////////////////
  // ビュー情報の変更
  ////////////////////////////////////////////////////////////////////////
  private void ChangeView(ViewState _viewState)
  {
    // The LOCK state also greys the cell and shows the small lock mark. The equipped contents are
    // switched on by ShowEquipped, not here.
    imageChanger.Change((int)_viewState, true);
    switch(_viewState)
    {
      case ViewState.NOT_EQUIP:
      case ViewState.NOR_EQUIP_OTHER:
        this.notEquipObject.SetActive(true);
        break;
      case ViewState.LOCK:
        this.GetComponent<Image>().color = Color.gray;
        this.iconLock.SetActive(true);
        break;
    }
  }
  #endregion
}
}
