/*
 * Shows a dialog whose title and body both live in one prefab inside the scroll view, so the
 * heading scrolls with the text. Show passes null as the title to Create, which removes the shared
 * title text, and SetContents then fills TextTitle and TextBody. The inherited one-shot LateUpdate
 * finds no stored content and changes no layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class MessageWithTitleBox : MessageBox
	{
		/// <summary>
		/// タイトル付きメッセージボックスを表示
		/// </summary>
		/// <param name="_message">メッセージ本文</param>
		/// <param name="_title">タイトルの文字列</param>
		/// <param name="_onResult">結果通知</param>
		/// <param name="_anchor">ラベルの表示位置</param>
		/// <param name="_buttons">ボタンの種類</param>
		/// <param name="_windowSize">ウィンドウの種類</param>
		public static MessageWithTitleBox Show( string _message, string _title = null, Action<System.Object, MessageBoxConst.MsgBoxResult> _onResult = null, TextAnchor _anchor = TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton _buttons = MessageBoxConst.MsgBoxButton.OK, WindowSize _windowSize = WindowSize.DEFAULT )
		{
			MessageWithTitleBox dialog = ModalDialog.Create( null, _onResult, (int)MessageBox.SizeList[(int)_windowSize].x, (int)MessageBox.SizeList[(int)_windowSize].y, _buttons, ( _gameObject ) =>
			{
				return _gameObject.AddComponent<MessageWithTitleBox>();
			} ) as MessageWithTitleBox;

			dialog.SetContents( _title, _message, _anchor );

			return dialog;
		}

		private void SetContents( string _title, string _message, TextAnchor _anchor )
		{
			GameObject go = GameObject.Instantiate( Resources.Load<GameObject>( "UI/Dialogs/MessageWithTitleBox" ) ) as GameObject;
			go.transform.SetParent( contents.transform, false );

			Text text = go.transform.Find( "TextTitle" ).gameObject.GetComponent<Text>();
			text.text = _title;

			text = go.transform.Find( "TextBody" ).gameObject.GetComponent<Text>();
			text.text = _message;
			text.alignment = _anchor;

			// Assigning the prefab as the ScrollRect content lets the combined title and body
			// scroll together inside the fixed window.
			contents.GetComponent<ScrollRect>().content = go.GetComponent<RectTransform>();
		}
	}
}
