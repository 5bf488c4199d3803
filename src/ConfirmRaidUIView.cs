/*
 * Fills the raid confirmation texts and runs the stored actions when its OK or Cancel entry point
 * is called; OK runs the confirm action and then closes, Cancel only closes, and either action may
 * be unset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class ConfirmRaidUIView : MonoBehaviour
	{
		[SerializeField]
		private Text textMessage;
		[SerializeField]
		private Text textStamina;

		Action hideAction;
		Action okAction;

		public void Initialize(int _ticketAmount, int _stamina)
		{
			// The localized message from the quest table receives the ticket count as its first
			// format argument.
			textMessage.text = string.Format(I18n.Instance.t("confirm_use_speed_tickets", "quest"), _ticketAmount);
			textStamina.text = _stamina.ToString();
		}

		public void SetHideAction(Action _action)
		{
			hideAction = _action;
		}

		public void SetOkAction(Action _action)
		{
			okAction = _action;
		}

		/// <summary>
		/// OKボタンを押した時の処理
		/// </summary>
		public void OnOk()
		{
			if (okAction != null) {
				okAction();
			}
			if (hideAction != null) {
				hideAction();
			}
		}

		/// <summary>
		/// キャンセルボタンを押した時の処理
		/// </summary>
		public void OnCancel()
		{
			if (hideAction != null) {
				hideAction();
			}
		}
	}
}
