/*
 * Builds the popup shown after items are received, using one of three layouts. A plain message is
 * used for the six limit or achievement state codes and for an empty item list, a single card for
 * one item, and a scrolling list for several. Initialize is the entry point: it tests the state
 * code before it looks at the items, switches the layout through ShowSingle, ShowMulti or
 * ShowMessage, fills the texts, and sets the two link buttons last. GetConvertedText adds a note
 * naming any auto-converted reward kinds to the title of both item layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga {
public class ItemReceivedPopupUIView : MonoBehaviour {
// 実績報酬取得、交換時メッセージ読み込み先
private const string TEXT_FILE_NAME_ACHIEVEMENT = "achievement";
/**
 * 交換対象アイテム
 * その受取先メッセージの表示に利用する.
 */
private const int CONVERT_TYPE_MANA         = 1;
private const int CONVERT_TYPE_SOUL_CRYSTAL = 2;
private const int CONVERT_TYPE_SOUL_MEDAL   = 3;

// 受け取り時の状態
private const int STATE_LIMIT_STAMINA                     = 204;
private const int STATE_LIMIT_GEM                         = 209;
private const int STATE_LIMIT_EQUIPMENT                   = 219;
private const int STATE_ACHIEVEMENT_OUT_OF_SERVICE        = 2601;
private const int STATE_ACHIEVEMENT_LESS_TARGET_VALUE     = 2602;
private const int STATE_ACHIEVEMENT_ALREADY_GET_REWARD    = 2603;
// ---------------------------------------------------------------
// UI
// 枠中央の項目表示場所
[SerializeField] private InfiniteScroll infiniteScroll;

// 単数の場合
[SerializeField] private GameObject sigle;

// 複数の場合
[SerializeField] private GameObject multi;
/// <summary>
/// ShowMessage shows this message text and both item layouts hide it.
/// </summary>
[SerializeField] private Text textMessage;

// エミッター
[SerializeField] private GameObject iconEmitter;

// タイトル（受け取りました）
[SerializeField] private Text textTitle;

// 名前
[SerializeField] private Text textName;

// 量
[SerializeField] private Text textAmount;

// ---------------------------------------------------------------
// 初期設定
public void Initialize(List<ReceivedItem> _items, int _state, bool _isStash, List<int> _converted = null) {

	// Both flags start false and are applied to the buttons at the end of every branch, so only
	// the stamina branch shows the quest button and only the equipment branch shows the blacksmith
	// button.
	bool isQuestButtonActive     = false; // スタミナ上限の場合、クエストへ飛ぶボタンを表示するか.
	bool isBlacksmithButtonActive = false; // 装備上限の場合、「鍛冶」へのリンクを表示するか.

	// スタミナ回復アイテム上限到達.
	if (STATE_LIMIT_STAMINA == _state) {
		// The state code is checked before the item list, so any of the six codes replaces the
		// item display with a message even when items were received.
		ShowMessage();

		// リソースから
		textTitle.text   = I18n.Instance.t("popup_limit_item_header");
		// The limit comes from common master data and is inserted into the localized body by
		// string.Format.
		textMessage.text = string.Format(I18n.Instance.t("popup_limit_stamina_body"), GameManager.Instance.master.CommonMaster.Data.STAMINA_LIMIT);

		isQuestButtonActive = true;

	// ジェム上限到達
	}else if (STATE_LIMIT_GEM == _state) {
		ShowMessage();
		textTitle.text   = I18n.Instance.t("popup_limit_item_header");
		textMessage.text = string.Format(I18n.Instance.t("popup_limit_gem_body"), GameManager.Instance.master.CommonMaster.Data.GEM_LIMIT);

	// 装備上限到達
	}else if (STATE_LIMIT_EQUIPMENT == _state) {
		ShowMessage();
		textTitle.text   = I18n.Instance.t("popup_limit_item_header");
		// Unlike the stamina and gem limits, the equipment limit is read from the player rather
		// than from master data.
		textMessage.text = string.Format(I18n.Instance.t("message_limit_equipment"), GameManager.GetPlayer().equipmentMax);

		isBlacksmithButtonActive = true;

	// 実績報酬の受け取りエラー.
	}else if (STATE_ACHIEVEMENT_OUT_OF_SERVICE == _state) {
		// The achievement text file is loaded before each lookup that names it as the source, in
		// all three achievement branches.
		I18n.Instance.Load(TEXT_FILE_NAME_ACHIEVEMENT);

		ShowMessage();
		textTitle.text   = I18n.Instance.t("error_header", TEXT_FILE_NAME_ACHIEVEMENT);
		textMessage.text = I18n.Instance.t("error_out_of_service", TEXT_FILE_NAME_ACHIEVEMENT);
	}else if (STATE_ACHIEVEMENT_LESS_TARGET_VALUE == _state) {
		I18n.Instance.Load(TEXT_FILE_NAME_ACHIEVEMENT);

		ShowMessage();
		textTitle.text   = I18n.Instance.t("error_header", TEXT_FILE_NAME_ACHIEVEMENT);
		textMessage.text = I18n.Instance.t("error_less_target_value", TEXT_FILE_NAME_ACHIEVEMENT);
	
	// 既に受け取りずみ.
	} else if (STATE_ACHIEVEMENT_ALREADY_GET_REWARD == _state) {
		I18n.Instance.Load(TEXT_FILE_NAME_ACHIEVEMENT);

		ShowMessage();
		textTitle.text   = I18n.Instance.t("error_header", TEXT_FILE_NAME_ACHIEVEMENT);
		textMessage.text = I18n.Instance.t("error_already_get_reward", TEXT_FILE_NAME_ACHIEVEMENT);
	}else if (_items.Count == 0) { // エラー
		ShowMessage();

		textTitle.text   = string.Empty;
		textMessage.text = I18n.Instance.t("cannot_receive_item");
	}
	// 単体の場合
	else if (_items.Count == 1) {
		// The content type decides both the icon and the name. A type outside these cases adds no
		// icon and leaves the name text as it was, but the amount and title below are still
		// filled.
		ShowSingle();
		ReceivedItem _item = _items[0];
		ItemIcon icon = null;

		switch (_item.ContentType) {
		case ReceivedItem.CONTENT_TYPE_CHARA:{
			Character item = Character.Create(
				new Dictionary<string, object>{
					{"character_id", _item.ContentId},
					{"star", _item.ContentStar},
				}
			);

			// Characters are built from only their id and star and shown with the simple star
			// icon.
			CharacterRawIcon characterIcon = CharacterHelper.CreateIcon(item, CharacterRawIcon.DefineParts.SIMPLE_STAR_ICON );
			characterIcon.transform.SetParent(iconEmitter.transform, false);

			textName.text = item.characterName;
		}
			break;

		case ReceivedItem.CONTENT_TYPE_EQUIPMENT:{
			Equipment item = Equipment.Create(
				new Dictionary<string, object>{
					{"equipment_id", _item.ContentId},
					{"equipment_type", _item.EquipmentType},
					{"star", _item.ContentStar},
				}

			);
			// 枠ありのアイコン
			EquipmentIcon equipmentIcon = EquipmentHelper.CreateIcon(item, EquipmentIcon.DefineParts.SIMPLE_ICON, true );
			equipmentIcon.transform.SetParent(iconEmitter.transform, false);
			// The equipment icon is resized to 100 by 100, and its name is taken from the icon's
			// data rather than from the created equipment.
			equipmentIcon.ChangeSize(new Vector2(100, 100));

			textName.text = equipmentIcon.data.itemName;
		}
			break;

		// アイテム
		case ReceivedItem.CONTENT_TYPE_ITEM:{
			Item item = Item.Create(_item.ContentId, _item.ContentAmount);

			// 枠と個数表示付きのアイコン
			icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.AMOUNT_FRAME );
			icon.transform.SetParent(iconEmitter.transform, false);

			textName.text = item.itemName;
		}
			break;

		// 経験値交換アイテム
		case ReceivedItem.CONTENT_TYPE_TOKEN: {
			// Tokens, gems, mana and stamina build icons from a type, an id and an amount; gems,
			// mana and stamina pass id 0.
			icon = ItemHelper.CreateIcon(ItemConst.TYPE.TOKEN, _item.ContentId, _item.ContentAmount, ItemIcon.DefineParts.FRAME);
			icon.transform.SetParent(iconEmitter.transform, false);
			
			textName.text = Token.GetTokenName(_item.ContentId);
		} break;
			
		// ジェム
		case ReceivedItem.CONTENT_TYPE_SOUL:{
			// 枠付きのアイコン
			icon = ItemHelper.CreateIcon(ItemConst.TYPE.GEM, 0, _item.ContentAmount, ItemIcon.DefineParts.FRAME);
			icon.transform.SetParent(iconEmitter.transform, false);
			
			textName.text = I18n.Instance.t("gem");
		}
			break;

		// マナ値
		case ReceivedItem.CONTENT_TYPE_SOUL_CRYSTAL:{
			// 枠付きのアイコン
			icon = ItemHelper.CreateIcon(ItemConst.TYPE.MANA, 0, _item.ContentAmount, ItemIcon.DefineParts.FRAME);
			icon.transform.SetParent(iconEmitter.transform, false);
			
			textName.text = I18n.Instance.t("mana");
		}
			break;
			
		// スタミナ
		case ReceivedItem.CONTENT_TYPE_STAMINA: {
			// 枠付きのアイコン
			icon = ItemHelper.CreateIcon(ItemConst.TYPE.STAMINA, 0, _item.ContentAmount, ItemIcon.DefineParts.FRAME);
			icon.transform.SetParent(iconEmitter.transform, false);
			
			textName.text = I18n.Instance.t("stamina");
		}
			break;

		case ReceivedItem.CONTENT_TYPE_USER_EXP: {
			// The experience icon comes from a resource prefab and is initialized and parented
			// only when the prefab carries an AchievementExpIcon.
			GameObject prefabIcon = Resources.Load<GameObject>("UI/Common/ExpIcon");
			GameObject obj = UnityEngine.Object.Instantiate<GameObject>(prefabIcon);
			AchievementExpIcon exp = obj.GetComponent<AchievementExpIcon>();
			if(exp != null) {
				// 枠付きのアイコン
				exp.Initialize(_item.ContentAmount, AchievementExpIcon.DefineParts.FRAME);
				exp.transform.SetParent(iconEmitter.transform, false);
			}
			textName.text = I18n.Instance.t("player_exp");
		} break;
			
		}
		// An amount of 5 gives "x 5".
		textAmount.text = "x " + _item.ContentAmount;

		// _isStash has no effect in the single layout; only the conversion note is appended.
		textTitle.text = I18n.Instance.t("received_the_following") + this.GetConvertedText(_converted);
	}else {// 複数
		ShowMulti();
		// The rows are generated first and every row receives the whole item list, not a slice;
		// the scroll is then initialized with the item count, so each row holds the list before it
		// is laid out.
		infiniteScroll.GenerateItemList();
		List<RectTransform> items = infiniteScroll.GetItemList();
		for (int i = 0; i < items.Count; ++i ) {
			ItemItemReceived item = items[i].GetComponent<ItemItemReceived>();
			if (item != null) {
				item.SetData(_items);
			}
		}

		// 登録して
		infiniteScroll.Initialize(_items.Count);
		
		// When _isStash is true, a line about the receive limit goes between the header and the
		// conversion note.
		textTitle.text = I18n.Instance.t("received_the_following")
			+ (_isStash? "\n"+I18n.Instance.t("receive_item_max_num"): string.Empty)
			+ this.GetConvertedText(_converted);
	}

	// Both buttons are found by path under this object, so the prefab must contain
	// Buttons/ButtonQuest and Buttons/ButtonBlacksmith.
	this.transform.Find("Buttons/ButtonQuest").gameObject.SetActive(isQuestButtonActive);
	
	this.transform.Find("Buttons/ButtonBlacksmith").gameObject.SetActive(isBlacksmithButtonActive);
}
// ---------------------------------------------------------------
/**
 * 単体カット
 */
private void ShowSingle() {
		// Each of the three Show methods turns on exactly one of the single area, the multi area
		// and the message text, so calling one undoes the one called before it.
		sigle.SetActive(true);
		multi.SetActive(false);
		textMessage.gameObject.SetActive(false);
}
// ---------------------------------------------------------------
/**
 * 複数カット
 */
private void ShowMulti() {
		sigle.SetActive(false);
		multi.SetActive(true);
		textMessage.gameObject.SetActive(false);
}
// ---------------------------------------------------------------
/**
 * メッセージ
 */
private void ShowMessage() {
		sigle.SetActive(false);
		multi.SetActive(false);
		textMessage.gameObject.SetActive(true);
}
// ---------------------------------------------------------------
/**
 * 交換メッセージを生成する.
 */
private string GetConvertedText(List<int> _converted) {

	// A null or empty list returns an empty string, so the title gets no extra line.
	if(_converted == null || _converted.Count <= 0) {
		return string.Empty;
	}
	// The bracket order is set by the checks below, not by the list: a list of 3 and 1 gives the
	// mana bracket and then the token bracket. Duplicates add nothing more, and codes other than 1
	// to 3 add nothing.
	string result = string.Empty;
	// 自動交換されたアイテムの種別を出力.
	if(_converted.Contains(CONVERT_TYPE_MANA)) {
		result += "[" + I18n.Instance.t("mana") +"]";
	}

	if(_converted.Contains(CONVERT_TYPE_SOUL_CRYSTAL)) {
		result += "[" + I18n.Instance.t("soul_crystal") +"]";
	}

	if(_converted.Contains(CONVERT_TYPE_SOUL_MEDAL)) {
		result += "[" + I18n.Instance.t("token_5001","item") +"]";
	}

	// The brackets replace the literal "{0}" in the localized note, and a leading newline puts the
	// note on its own line; a non-empty list holding only unknown codes still yields the note with
	// an empty placeholder.
	return "\n" + I18n.Instance.t("received_item_converted").Replace("{0}",result);
}
// ---------------------------------------------------------------
} // クラスの終了
} // 名前空間の終わり
