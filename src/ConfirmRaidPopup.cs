/*
 * Asks for confirmation before using tickets and stamina. Show creates an empty 600 by 400 popup,
 * and the caller then calls SetContents. SetContents loads the prefab and hands its
 * ConfirmRaidUIView the amounts, this popup's Hide as the close action and the caller's action for
 * OK.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class ConfirmRaidPopup : Popup
	{
		/// <summary>
		/// ポップアップ作成
		/// </summary>
		/// <returns>ポップアップインスタンス</returns>
		public static ConfirmRaidPopup Show()
		{
			ConfirmRaidPopup popup = Create(600, 400, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConfirmRaidPopup>();
			})
				as ConfirmRaidPopup;

			return popup;

		}

		/// <summary>
		/// ポップアップの中身に値を設定
		/// </summary>
		/// <param name="_ticketAmount">チケットを使用する数</param>
		/// <param name="_stamina">使用するスタミナ</param>
		/// <param name="_action">OKボタンを押した時に呼ばれる</param>
		public void SetContents(int _ticketAmount, int _stamina, Action _action)
		{
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ConfirmRaid"));
			load.transform.SetParent(contents.transform, false);

			ConfirmRaidUIView view = load.GetComponent<ConfirmRaidUIView>();
			view.Initialize(_ticketAmount, _stamina);
			view.SetHideAction(Hide);
			view.SetOkAction(_action);
		}

		public void Hide()
		{
			base.Hide();
		}
	}

}
