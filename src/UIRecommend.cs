/*
 * Sets up and runs a recommendation or confirmation popup. Initilize picks the texts and a one- or
 * two-button layout from the popup type and its parameter dictionary. Some bodies arrive later
 * through a coroutine that waits for a translation file to load. It then shows only the text parts
 * that ended up non-empty. The stored type and the actions set through SetOnOKAction and
 * SetHideAction decide what OK and close do: OK runs its action and hides unless the type keeps
 * the popup open, while close always hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Object = UnityEngine.Object;

namespace Saga
{
	public class UIRecommend : MonoBehaviour
	{
		[SerializeField]
		private Text textTitle;

		[SerializeField]
		private Text textUnlockBody;

		[SerializeField]
		private Text textBody;

		[SerializeField]
		private Text textSingleOKButton;

		[SerializeField]
		private Text textOKButton;

		[SerializeField]
		private Text textCancelButton;

		[SerializeField]
		private StyledText stTitle;

		[SerializeField]
		private GameObject unlockMessage;

		[SerializeField]
		private GameObject buttonSingle;

		[SerializeField]
		private GameObject buttonDouble;

		/// <summary>
		/// Defaults to GEM until Initilize stores the real type, and OnOk reads it to decide
		/// whether to hide.
		/// </summary>
		private RecommendPopup.Type type = RecommendPopup.Type.GEM;
		/// <summary>
		/// Invoked by Hide. While it is unset, Hide, OnOk and OnClose leave the popup exactly as it
		/// is.
		/// </summary>
		private UnityAction hideAction;
		/// <summary>
		/// Initilize never clears this, so an action set earlier, for example by the
		/// LIMIT_EQUIPMENT case, stays in effect if the same component is initialized again with
		/// another type.
		/// </summary>
		private UnityAction onOKAction;

		public UIRecommend()
		{
		}

		/// <summary>
		/// _params must be non-null whenever the chosen case reads it. The name and guild_name
		/// cases index it directly, so a missing key throws KeyNotFoundException, while a key that
		/// is present but holds null gives an empty name.
		/// </summary>
		public void Initilize(RecommendPopup.Type _type, Dictionary<string, object> _params)
		{
			// The default button labels are set first so that cases below can overwrite them, as
			// MANA, GEM, STAMINA_NOT_ENOUGH and the two join-request-with cases do.
			textOKButton.text = I18n.Instance.t("ok");
			textCancelButton.text = I18n.Instance.t("cancel");

			type = _type;

			RectTransform rectTrans = null;

			// A case that calls neither EnableButtonSingle nor EnableButtonDouble leaves both
			// button groups in whatever active state they already have.
			switch (type)
			{
				case RecommendPopup.Type.PLAYER_LEVEL:
					// The title value is appended to shop_name_ to form the key, so a title of 3
					// looks up shop_name_3 in the shop file.
					if (_params.ContainsKey("title"))
					{
						// If the "shop" file is already loaded, the coroutine sets the body before
						// StartCoroutine returns. Otherwise the text arrives on a later frame, and the
						// coroutine then shows the body itself.
						StartCoroutine(SetTextBodyByKey("shop_name_" + _params["title"], "shop"));
					}
					// ToInt turns a number or numeric string into the level shown, and a string
					// that is not numeric shows 0.
					if (_params.ContainsKey("player_level"))
					{
						textUnlockBody.text = string.Format(I18n.Instance.t("unlock_with_player_level", string.Empty), (_params["player_level"]).ToInt());
					}
					EnableButtonSingle();
					break;
				case RecommendPopup.Type.MANA:
					textBody.text = I18n.Instance.t("confirm_not_enough_mana");
					textOKButton.text = I18n.Instance.t("btn_shop");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GEM:
					textBody.text = I18n.Instance.t("confirm_purchase_gem");
					textOKButton.text = I18n.Instance.t("buy");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.SHOP_CLOSE:
					// The body is filled through the coroutine, so the empty-text check at the end
					// of this method may hide it until the text arrives.
					StartCoroutine(SetTextBodyByKey("close_shop_message", "shop"));
					break;
				case RecommendPopup.Type.LIMIT_ITEM:
					textBody.text = I18n.Instance.t("message_limit_item");
					break;
				case RecommendPopup.Type.LIMIT_GEM:
					textBody.text = I18n.Instance.t("message_limit_gem");
					break;
				case RecommendPopup.Type.LIMIT_STAMINA:
					textBody.text = I18n.Instance.t("message_limit_stamina");
					break;
				case RecommendPopup.Type.LIMIT_EQUIPMENT:
					textBody.text = I18n.Instance.t("message_limit_equipment");
					EnableButtonDouble();
					// The OK action loads the blacksmith scene, and OnOk runs it before playing
					// the sound and hiding.
					SetOnOKAction(() =>
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.BLACKSMITH);
					});
					break;
				case RecommendPopup.Type.STAMINA_NOT_ENOUGH:
					textBody.text = I18n.Instance.t("message_stamina_not_enough");
					EnableButtonDouble();
					// OK is relabelled as buy, and OnOk keeps this popup open after OK. No OK
					// action is set here, so any action has to come from SetOnOKAction.
					textOKButton.text = I18n.Instance.t("buy");
					break;
				case RecommendPopup.Type.TOKEN:
					textBody.text = I18n.Instance.t("message_token_not_enough");
					EnableButtonSingle();
					break;
				case RecommendPopup.Type.AMOUNT:
					textBody.text = I18n.Instance.t("message_limit_item_cannot_buy");
					EnableButtonSingle();
					break;
				case RecommendPopup.Type.CANCEL_EDIT_AVATAR:
					textBody.text = I18n.Instance.t("cancel_edit_avatar");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_JOIN_REQUEST:
					textBody.text = I18n.Instance.t("confirm_join_request", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CANCEL_JOIN_REQUEST:
					textBody.text = I18n.Instance.t("confirm_cancel_join_request", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CANNOT_JOIN_WITH_MAX:
					textBody.text = I18n.Instance.t("message_cannot_join_request_with_member_max", "guild");
					break;
				case RecommendPopup.Type.GUILD_CANNOT_APPROVE_WITH_MAX:
					textBody.text = I18n.Instance.t("message_cannot_approve_with_member_max", "guild");
					break;
				case RecommendPopup.Type.GUILD_INVITE_ONLY:
					textBody.text = I18n.Instance.t("message_cannot_join_request_with_invitation_only", "guild");
					break;
				case RecommendPopup.Type.GUILD_CANNOT_JOIN_WITH_MASTER:
					textBody.text = I18n.Instance.t("message_cannot_join_request_with_master", "guild");
					break;
				case RecommendPopup.Type.GUILD_JOINED:
					// A guild_name that is present but null formats as an empty name instead of
					// throwing.
					textBody.text = string.Format(I18n.Instance.t("message_joined_with_name", "guild"), _params["guild_name"] != null ? _params["guild_name"].ToString() : string.Empty);
					break;
				case RecommendPopup.Type.GUILD_JOIN_REQUESTED:
					textBody.text = string.Format(I18n.Instance.t("message_join_requested_with_name", "guild"), _params["guild_name"] != null ? _params["guild_name"].ToString() : string.Empty);
					break;
				case RecommendPopup.Type.GUILD_LEFT_DONE:
					textBody.text = I18n.Instance.t("message_left_done", "guild");
					break;
				case RecommendPopup.Type.GUILD_LEFT_FOR_MASTER:
					textBody.text = I18n.Instance.t("message_left_for_master", "guild");
					break;
				case RecommendPopup.Type.GUILD_LEFT:
					textBody.text = I18n.Instance.t("confirm_left_guild", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CREATE:
					textBody.text = I18n.Instance.t("message_create_guild", "guild");
					break;
				case RecommendPopup.Type.GUILD_BREAK_UP_ONLY_MASTER:
					textBody.text = I18n.Instance.t("message_break_up_only_master", "guild");
					break;
				case RecommendPopup.Type.GUILD_CHANGE_ONLY_MASTER:
					textBody.text = I18n.Instance.t("message_change_only_master", "guild");
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_BREAK_UP:
					textBody.text = I18n.Instance.t("confirm_break_up", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_BREAK_UP_AGAIN:
					textBody.text = I18n.Instance.t("confirm_break_up_again", "guild");
					EnableButtonDouble();
					// Swaps the OK and cancel button positions for this confirmation. Each swap
					// reverses the last one, so initializing one instance twice with this type
					// puts the buttons back where they started.
					ReplaceEachPosition();
					break;
				case RecommendPopup.Type.GUILD_BREAK_UP:
					textBody.text = I18n.Instance.t("message_break_up", "guild");
					break;
				case RecommendPopup.Type.GUILD_CANCEL_ENROLL_PLAYER:
					textBody.text = string.Format(I18n.Instance.t("confirm_cancel_enroll_player", "guild"), _params["name"] != null ? _params["name"].ToString() : string.Empty);
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_APPROVE_ENROLL:
					textBody.text = string.Format(I18n.Instance.t("confirm_approve_enroll", "guild"), _params["name"] != null ? _params["name"].ToString() : string.Empty);
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_APPROVED_ENROLL:
					textBody.text = I18n.Instance.t("message_approved", "guild");
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_REMOVE_ROLE:
					textBody.text = string.Format(I18n.Instance.t("confirm_remove_role", "guild"), _params["name"] != null ? _params["name"].ToString() : string.Empty);
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_REMOVE_ROLE:
					textBody.text = I18n.Instance.t("message_remove_role", "guild");
					break;
				case RecommendPopup.Type.GUILD_APPOINTMENT_ROLE:
					textBody.text = I18n.Instance.t("message_appointment_role", "guild");
					break;
				case RecommendPopup.Type.GUILD_CHANGE_ROLE:
					textBody.text = I18n.Instance.t("message_changed_role", "guild");
					break;
				case RecommendPopup.Type.ARE_YOU_SURE:
					textBody.text = I18n.Instance.t("confirm_are_you_sure", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_REMOVE_MEMBER:
					textBody.text = I18n.Instance.t("confirm_remove_member", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_REMOVE_MEMBER:
					textBody.text = I18n.Instance.t("message_remove_member", "guild");
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_JOIN_REQUEST_WITH_CANCEL:
					textBody.text = string.Format(I18n.Instance.t("confirm_join_request_with_cancel_request", "guild"), _params["guild_name"] != null ? _params["guild_name"].ToString() : string.Empty);
					// Both button labels come from guild keys here, replacing the ok and cancel
					// defaults set at the top of the method.
					textOKButton.text = I18n.Instance.t("join_request_with_cancel", "guild");
					textCancelButton.text = I18n.Instance.t("dont_join_request", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_JOIN_REQUEST_WITH_LEFT:
					textBody.text = I18n.Instance.t("confirm_join_request_with_secession", "guild");
					textOKButton.text = I18n.Instance.t("join_request_with_secession", "guild");
					textCancelButton.text = I18n.Instance.t("dont_join_request", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_CREATE_GUILD_WITH_CANCEL:
					textBody.text = I18n.Instance.t("confirm_create_guild_with_cancel_request", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_JOIN_GUILD_WITH_CANCEL:
					textBody.text = I18n.Instance.t("confirm_join_guild_with_cancel_request", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_LEFT_GUILD_AGAIN:
					textBody.text = I18n.Instance.t("confirm_left_guild_again", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.GUILD_CHANGE_MASTER_TO_YOU:
					textBody.text = I18n.Instance.t("message_change_guild_master_to_you", "guild");
					break;
				case RecommendPopup.Type.GUILD_CHANGE_MASTER_TO_OTHER:
					textBody.text = I18n.Instance.t("message_change_guild_master_to_other", "guild");
					break;
				case RecommendPopup.Type.GUILD_CHANGE_MASTER:
					textBody.text = I18n.Instance.t("message_change_guild_master", "guild");
					break;
				case RecommendPopup.Type.GUILD_CHANGE_MASTER_FAILED:
					textBody.text = I18n.Instance.t("message_change_guild_master_failed", "guild");
					break;
				case RecommendPopup.Type.GUILD_CONFIRM_DELETE_WAITING_PLAYER:
					textBody.text = I18n.Instance.t("confirm_delete_waiting_player", "guild");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.SHOP_LOCKED:
					// Without lock_message_key the body is left as it was, and no coroutine
					// starts.
					if (_params.ContainsKey("lock_message_key"))
					{
						object[] textParams = null;
						if (_params.ContainsKey("textParams"))
						{
							// textParams must be a List<object>, and any other type throws
							// InvalidCastException. The array made from it becomes the format
							// arguments, so [5] fills {0} with 5.
							var list = (List<object>)_params["textParams"];
							textParams = list.ToArray();
						}
						StartCoroutine(SetTextBodyByKey(_params["lock_message_key"].ToString(), "shop", textParams));
					}
					break;
				case RecommendPopup.Type.SEND_MESSAGE:
					textBody.text = I18n.Instance.t("message_send");
					break;
				case RecommendPopup.Type.INVENTORY_NEED_5STAR:
					textBody.text = I18n.Instance.t("message_need_5star", "inventory");
					break;
				case RecommendPopup.Type.SOLD:
					textBody.text = I18n.Instance.t("message_sold", "inventory");
					break;
				case RecommendPopup.Type.SOLD_BLACKSMITH:
					textBody.text = I18n.Instance.t("message_sold", "blacksmith");
					break;
				case RecommendPopup.Type.CHARA_GO_TO_CHARACTER_QUEST:
				// Both variants share this setup, but only the non-plus one sets a title. The plus
				// variant therefore shows a title only if textTitle already had text.
				case RecommendPopup.Type.CHARA_GO_TO_CHARACTER_QUEST_PLUS:
					stTitle.SetColor(StyledText.COLORS.STYLE_F);
					if (type == RecommendPopup.Type.CHARA_GO_TO_CHARACTER_QUEST) {
						textTitle.text = I18n.Instance.t("alert_not_enough_soul_crystals", "character_list");
					}
					textBody.text = I18n.Instance.t("message_go_to_character_quest", "character_list");
					textSingleOKButton.text = I18n.Instance.t("button_go_to_character_quest", "character_list");
					rectTrans = textSingleOKButton.transform.parent.GetComponent<RectTransform>();
					// Sets the width of the single OK button's parent to 230 units and keeps its
					// current height.
					rectTrans.sizeDelta = new Vector2(230.0f, rectTrans.sizeDelta.y);
					break;
				case RecommendPopup.Type.CHARA_GO_TO_SHOP:
					stTitle.SetColor(StyledText.COLORS.STYLE_F);
					textTitle.text = I18n.Instance.t("alert_not_enough_soul_crystals", "character_list");
					textBody.text = I18n.Instance.t("message_go_to_shop", "character_list");
					break;
				case RecommendPopup.Type.CHARA_DONT_OPEN_CHARACTER_QUEST:
					textBody.text = I18n.Instance.t("message_dont_open_character_quest", "character_list");
					break;
				case RecommendPopup.Type.CHARA_EVOLUTION:
					textBody.text = I18n.Instance.t("release_confirm_message", "character_list");
					EnableButtonDouble();
					break;
				case RecommendPopup.Type.ARENA_INCREASES_OVER_TIME:
					textBody.text = I18n.Instance.t("message_increases_over_time", "arena");
					break;
				default:
					break;
			}

			// Visibility is decided from the texts as they are at this point, so a body still
			// waiting on the coroutine counts as empty. Only the PLAYER_LEVEL case writes
			// textUnlockBody in this method.
			textTitle.gameObject.SetActive(textTitle.text != string.Empty);
			unlockMessage.gameObject.SetActive(textUnlockBody.text != string.Empty);
			textBody.gameObject.SetActive(textBody.text != string.Empty);

			// With neither a title nor an unlock message showing, the top edge of the body's
			// parent is set 25 units below its top anchors, and its horizontal offset is kept.
			if (textTitle.gameObject.activeSelf == false && unlockMessage.gameObject.activeSelf == false) {
				rectTrans = textBody.transform.parent.GetComponent<RectTransform>();
				rectTrans.offsetMax = new Vector2(rectTrans.offsetMax.x, -25f);
			}
		}

		/// <summary>
		/// After either helper runs, exactly one of the two button groups is active.
		/// </summary>
		private void EnableButtonSingle()
		{
			buttonSingle.SetActive(true);
			buttonDouble.SetActive(false);
		}

		private void EnableButtonDouble()
		{
			buttonSingle.SetActive(false);
			buttonDouble.SetActive(true);
		}

		private void ReplaceEachPosition()
		{
			Vector3 positionOK = textOKButton.transform.parent.localPosition;
			textOKButton.transform.parent.localPosition = textCancelButton.transform.parent.localPosition;
			textCancelButton.transform.parent.localPosition = positionOK;
		}

		/// <summary>
		/// Runs the OK action first, then plays the OK sound, then hides unless the type is
		/// STAMINA_NOT_ENOUGH.
		/// </summary>
		public void OnOk()
		{
			if (onOKAction != null)
			{
				onOKAction();
			}

			SoundPlayer.Instance.PlayButtonOK();

			switch (type)
			{
				case RecommendPopup.Type.STAMINA_NOT_ENOUGH:
					break;
				default:
					Hide();
					break;
			}
		}

		/// <summary>
		/// Hides first and plays the cancel sound afterwards. The OK action is never run from this
		/// handler.
		/// </summary>
		public void OnClose()
		{
			Hide();

			SoundPlayer.Instance.PlayButtonCancel();
		}

		/// <summary>
		/// The popup does nothing itself to close, and all of the closing work is left to the
		/// action set through SetHideAction.
		/// </summary>
		public void Hide()
		{
			if (hideAction != null)
			{
				hideAction();
			}
		}

		/// <summary>
		/// Replaces any earlier action rather than adding to it, and passing null turns hiding off.
		/// </summary>
		public void SetHideAction(UnityAction _action)
		{
			hideAction = _action;
		}

		/// <summary>
		/// Replaces any earlier OK action, and passing null means OK only plays the sound and
		/// hides.
		/// </summary>
		public void SetOnOKAction(UnityAction _action)
		{
			onOKAction = _action;
		}

		/// <summary>
		/// Starts loading _fileName and polls once per frame until it reports loaded. It then
		/// writes the translated body, formatted with _params when they are given, and shows or
		/// hides the body by whether the result is empty. If loading never finishes, it keeps
		/// waiting until the GameObject is deactivated or destroyed.
		/// </summary>
		private IEnumerator SetTextBodyByKey(string _key, string _fileName, object[] _params = null)
		{
			I18n.Instance.Load(_fileName);
			while (!I18n.Instance.IsLoaded(_fileName))
			{
				yield return null;
			}
			if (_params != null)
			{
				textBody.text = string.Format(I18n.Instance.t(_key, _fileName), _params);
			}
			else
			{
				textBody.text = I18n.Instance.t(_key, _fileName);
			}
			textBody.gameObject.SetActive(textBody.text != string.Empty);

			// This last yield only delays the end of the coroutine by one frame, because the text
			// is already set.
			yield return null;
		}
	}
}
