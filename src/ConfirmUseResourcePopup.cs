/*
 * Asks the player to confirm spending a resource. Show builds a 600 by 450 popup, loads the prefab
 * and gives its ConfirmUseResourceUIView the content type, amount and message. It also passes an
 * OK callback and this class's Hide as the cancel callback, then reparents the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ConfirmUseResourcePopup : Popup
	{
		/// <summary>
		/// Resource content type of a token cost, for the first argument of Show.
		/// </summary>
		public const int CATEGORY_TOKEN = CommonConst.CONTENT_TYPE_TOKEN;

		private ConfirmUseResourceUIView view;

		/// <summary>
		/// ポップアップ作成
		/// </summary>
		/// <returns>ポップアップインスタンス</returns>
		/// <param name="_resourceContentType">表示する資源の種類</param>
		/// <param name="_value">表示する資源の量</param>
		/// <param name="_confirmText">確認メッセージ</param>
		/// <param name="_parent">親トランスフォーム</param>
		/// <param name="_action">使用するボタンを押した時呼ばれる</param>
		public static ConfirmUseResourcePopup Show( int _resourceContentType, int _value, string _confirmText, Transform _parent, Action _action )
		{
			ConfirmUseResourcePopup popup = Create(600, 450, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConfirmUseResourcePopup>();
			})
				as ConfirmUseResourcePopup;

			popup.SetContents( _resourceContentType, _value, _confirmText, _action );

			popup.transform.SetParent(_parent, false);
			return popup;
		}

		protected void SetContents(int _resourceContentType, int _value, string _confirmText, Action _action, bool _noHide = false)
		{
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ConfirmUseResource"));
			load.transform.SetParent(contents.transform, false);

			view = load.GetComponent<ConfirmUseResourceUIView>();
			// The OK path runs the caller's action, closes through base.Hide unless _noHide is
			// set, and plays the OK sound; base.Hide skips the override's cancel sound, and Show
			// always leaves _noHide false.
			view.Initialize(_resourceContentType, _value, _confirmText, () => {
				if ( _action != null ) {
					_action();
				}
				if ( !_noHide ) {
					base.Hide();
				}
				SoundPlayer.Instance.PlayButtonOK();
			}, this.Hide);
		}

		/// <summary>
		/// Used for cancel: closes the popup, then plays the cancel sound.
		/// </summary>
		protected override void Hide()
		{
			base.Hide();
			SoundPlayer.Instance.PlayButtonCancel();
		}


	}
}
