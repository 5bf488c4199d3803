/*
 * Shows a titled message with one OK button. Show only creates the empty popup, so the caller must
 * then call SetContents. SetContents fills the title and body text, stores the close action and
 * makes the OK button call Hide, which runs that action before the base class closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class CommonPopup : Popup
	{
		private Action onCloseAction;

		/// <summary>
		/// ポップアップ作成
		/// </summary>
		/// <returns>ポップアップインスタンス</returns>
		/// <param name="_width">ポップアップ幅</param>
		/// <param name ="_height">ポップアップ高さ</param>
		public static CommonPopup Show( float _width = 800, float _height = 500 ) {
			CommonPopup popup = Create(_width, _height, (GameObject _gameObject) => {
				return _gameObject.AddComponent<CommonPopup>();
			})
				as CommonPopup;

			return popup;

		}

		public void SetContents( string _title, string _body, Action _action ) {
			GameObject load = (GameObject)Instantiate( Resources.Load<GameObject>("UI/Popup/CommonPopup"));
			load.transform.SetParent(contents.transform,false);

			Transform title = load.transform.FindChild("Title/Text");
			Text titleText = title.GetComponent<Text>();
			titleText.text = _title;

			Transform body = load.transform.FindChild("TextBody");
			Text bodyText = body.GetComponent<Text>();
			bodyText.text = _body;

			Transform ok = load.transform.FindChild("OkButton");
			Button okButton = ok.GetComponent<Button>();
			okButton.onClick.AddListener(()=>{
				Hide();
			});

			// Read only when Hide runs, so setting it after the listener above is added still
			// takes effect.
			onCloseAction = _action;
		}

		public void Hide() {
			if( onCloseAction != null ) {
				onCloseAction();
			}
			base.Hide();
		}
	}

}
