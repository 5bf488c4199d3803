/*
 * Holds a view for writing an invite message to the named player. Cancel closes the popup, and the
 * OK handler receives the message string.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class InviteMessagePopup : Popup
	{
		private InviteMessageUIView view;
		
		public static InviteMessagePopup Show(float _width = 800, float _height = 500)
		{
			InviteMessagePopup popup = Popup.Create(_width, _height, _gameObject => _gameObject.AddComponent<InviteMessagePopup>()) as InviteMessagePopup;
			
			return popup;
		}
		
		public void SetContents(string _name)
		{
			// Detail画面作成
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/InviteMessage"));
			
			// 親をセット
			obj.transform.SetParent(contents.transform, false);
			
			view = obj.GetComponent<InviteMessageUIView>();
			
			view.Initialize(_name);
			
			view.SetOnCancelAction(() =>
			{
				Hide();
			});
		}

		/// <summary>
		/// SetContents must run first, because view is only assigned there.
		/// </summary>
		public void SetOnOKAction(Action<string> _action)
		{
			view.SetOnOKAction(_action);
		}

		/// <summary>
		/// Public wrapper around the base close.
		/// </summary>
		public void Hide()
		{
			base.Hide();
		}
	}
}
