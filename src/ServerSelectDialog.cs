/*
 * Lists one selectable entry per key of the given dictionary in a scroll view. Choosing an entry
 * stores the string the item passes back in serverKey and closes the dialog with OK. The result
 * callback gets the dialog as sender, so it reads serverKey there. The body's minimum layout
 * height is then set to the scroll view's height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// サーバ選択ダイアログ 各環境用
	/// </summary>
	public class ServerSelectDialog : ModalDialog
	{
		/// <summary>スクロールビュー</summary>
		private ScrollViewPanel scrollView = null;
		/// <summary>
		/// Stays null unless an entry was chosen; the OK button from Create closes without setting
		/// it.
		/// </summary>
		public String serverKey = null;//選択したサーバのキー

		/// <summary>
		/// 表示する
		/// </summary>
		/// <param name="_contents">表示コンテンツ</param>
		/// <param name="_title">タイトル</param>
		/// <param name="_onResult">結果通知</param>
		/// <param name="_anchor">ラベルの表示位置</param>
		/// <param name="_buttons">ボタンの種類</param>
		/// <returns></returns>

		public static ServerSelectDialog Show(
				Dictionary<string, string> _contents,
				string _title = null, Action<System.Object, MessageBoxConst.MsgBoxResult> _onResult = null,
				TextAnchor _anchor = TextAnchor.UpperLeft, MessageBoxConst.MsgBoxButton _buttons = MessageBoxConst.MsgBoxButton.OK
		)
		{
			ServerSelectDialog dialog = ModalDialog.Create( _title, _onResult, 500, 400, _buttons, ( _gameObject ) =>
			{
				return _gameObject.AddComponent<ServerSelectDialog>();
			}
					) as ServerSelectDialog;
			dialog.SetBody( _contents );
			return dialog;
		}

		/// <summary>
		/// ボディ要素にスクロールビューをセットする
		/// </summary>
		/// <param name="_contents">表示コンテンツ</param>
		public void SetBody(  Dictionary<string, string> _contents )
		{
			this.scrollView = ScrollViewPanel.Create( contents.transform );

			foreach ( KeyValuePair<String, String> pair in _contents )
			{
				this.scrollView.GetContent().AddContent( ScrollItemServer.Create( pair.Key, (String hostName)=> {
					this.serverKey=hostName;
					this.Close(MessageBoxConst.MsgBoxResult.OK);
				} ) );
			}

			this.scrollView.Show();

			// bodyの高さを上書き
			LayoutElement element = contents.GetComponent<LayoutElement>();
			// minHeight is set after Show, so the contents area reserves the scroll view's current
			// height.
			element.minHeight = ( this.scrollView.GetComponent<RectTransform>().sizeDelta.y );

			return;
		}
	}
}
