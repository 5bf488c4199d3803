/*
 * Confirmation before retiring from a quest battle, 600 wide and 450 high, or 400 for the two
 * arena types. Show fills it at once: arena types hide the stamina box and experience note and
 * show an arena comment, while other types show the retire stamina and may add a connect-failure
 * description or a guild-move comment. The OK button runs the caller's callback with a sound and
 * does not close the popup. Every close path (mask, close button, back key, cancel button) goes
 * through Hide, which runs the optional cancel callback first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	/// <summary>
	/// クエストバトルをリタイヤする前の確認ポップアップ
	/// </summary>
	public class QuestBattleRetirePopup : Popup 
	{
		public enum TYPE
		{
			NONE = 0,
			CONNECT_BATTLE_RESERVE_JOIN,
			CONNECT_BATTLE_RESERVE_JOIN_ARENA,//アリーナ向けの文言
			INVITED_GUILD,
			INVITED_GUILD_ARENA//アリーナ向けの文言
		}

		// キャンセルボタンが押されたときの処理
		private UnityAction retireCancelCallback;

		// ポップアップを表示する
		static public QuestBattleRetirePopup Show(int retireStumina, UnityAction okCallback, TYPE type = TYPE.NONE, UnityAction cancelCallback = null)
		{
			int height = 450;
			if(type == TYPE.CONNECT_BATTLE_RESERVE_JOIN_ARENA || type == TYPE.INVITED_GUILD_ARENA)
			{
				height = 400;
			}
			var popup = Popup.Create( 600, height, (_gameObject) => {
				return _gameObject.AddComponent<QuestBattleRetirePopup>();
			}) as QuestBattleRetirePopup;

			popup.SetContents(retireStumina, okCallback, type, cancelCallback);

			return popup;
		}

		// 表示内容をセットする
		void SetContents(int retireStumina, UnityAction okCallback, TYPE type, UnityAction cancelCallback)
		{
			var obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/QuestBattleRetire"));
			obj.transform.SetParent(contents.transform, false);

			// Arena types put Comment at y 50, the other types at y 130; only y changes and x is
			// kept.
			if (type == TYPE.CONNECT_BATTLE_RESERVE_JOIN_ARENA || type == TYPE.INVITED_GUILD_ARENA)
			{
				obj.transform.Find("bg").gameObject.SetActive(false);
				obj.transform.Find("ExpDescription").gameObject.SetActive(false);

				GameObject commentObj = obj.transform.Find("Comment").gameObject;
				if (commentObj != null)
				{
					if (type == TYPE.CONNECT_BATTLE_RESERVE_JOIN_ARENA)
					{
						commentObj.GetComponent<StyledText>().text = I18n.Instance.t("retire_arena_and_move_connect", "quest");
					}
					else
					{
						commentObj.GetComponent<StyledText>().text = I18n.Instance.t("retire_arena_and_move_guild", "quest");
					}
					RectTransform rt = commentObj.GetComponent<RectTransform>();
					if (rt != null)
					{
						rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 50.0f);
					}
				}
			}
			else
			{
				obj.transform.Find("bg").gameObject.SetActive(true);
				obj.transform.Find("ExpDescription").gameObject.SetActive(true);

				obj.transform.Find("bg/Text").GetComponent<Text>().text = retireStumina.ToString();
				GameObject commentObj = obj.transform.Find("Comment").gameObject;
				// NONE changes no text here; only CONNECT_BATTLE_RESERVE_JOIN fills and activates
				// Description, and only INVITED_GUILD replaces the comment text.
				if (type == TYPE.CONNECT_BATTLE_RESERVE_JOIN)
				{
					GameObject descriptionObj = obj.transform.Find("Description").gameObject;
					if (descriptionObj != null)
					{
						descriptionObj.GetComponent<StyledText>().text = I18n.Instance.t("retire_connect_failure_description");
						descriptionObj.SetActive(true);
					}
				}
				else if (type == TYPE.INVITED_GUILD)
				{
					if (commentObj != null)
					{
						commentObj.GetComponent<StyledText>().text = I18n.Instance.t("retire_and_move_guild", "quest");
					}
				}
				if (commentObj != null)
				{
					RectTransform rt = commentObj.GetComponent<RectTransform>();
					if (rt != null)
					{
						rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 130.0f);
					}
				}
			}

			// ボタン追加
			var okButton = obj.transform.Find("OkButton").GetComponent<UnityEngine.UI.Button>();
			okButton.onClick.AddListener(() =>
			{
				// Hide is not called here, so pressing OK neither closes the popup nor runs the
				// cancel callback by itself.
				okCallback();
				SoundPlayer.Instance.PlayButtonOK();
			});

			retireCancelCallback = cancelCallback;

			var cancelButton = obj.transform.Find("CancelButton").GetComponent<UnityEngine.UI.Button>();
			cancelButton.onClick.AddListener(() =>
					{
					Hide();
					SoundPlayer.Instance.PlayButtonCancel();
					});

		}

		// ポップアップ内容を閉じる
		protected override void Hide()
		{
			// Because the mask, close button, back key and CancelButton all reach this override,
			// the cancel callback fires on each of those closes.
			if(retireCancelCallback != null)
			{
				retireCancelCallback();
			}
			base.Hide();
		}
	}
}
