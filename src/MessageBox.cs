/*
 * Shows a plain-text message dialog and, on its first LateUpdate, chooses between top-anchored
 * scrolling text and fixed, non-scrolling text by comparing the text's height with the contents
 * area. Show creates the base dialog at a preset size and SetText puts the message prefab into the
 * scroll view. SetPositionInitialize then records both RectTransforms and rearms the one-shot
 * layout check.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class MessageBox : ModalDialog
	{
		public enum WindowSize
		{
			SMALL,
			DEFAULT,
			LARGE
		}

		/// <summary>
		/// Indexed by the WindowSize ordinal, so its order must match the enum: SMALL 400×300,
		/// DEFAULT 520×390, LARGE 800×600.
		/// </summary>
		protected static readonly Vector2[] SizeList = {
			new Vector2(400, 300),
			new Vector2(520, 390),
			new Vector2(800, 600),
		};

		/// <summary>
		/// 本文のみのメッセージボックスを表示する
		/// </summary>
		/// <param name="_message">メッセージ本文</param>
		/// <param name="_onResult">結果通知</param>
		/// <param name="_buttons">ボタンの種類</param>
		/// <param name="_windowSize">ウィンドウの種類</param>
		public static MessageBox Show( string _message, Action<System.Object, MessageBoxConst.MsgBoxResult> _onResult, MessageBoxConst.MsgBoxButton _buttons = MessageBoxConst.MsgBoxButton.OK, WindowSize _windowSize = WindowSize.DEFAULT )
		{
			return Show( _message, null, _onResult, TextAnchor.MiddleCenter, _buttons, _windowSize );
		}

		/// <summary>
		/// 本文のみのメッセージボックスを表示する(ラベルの表示位置設定付き)
		/// </summary>
		/// <param name="_message">メッセージ本文</param>
		/// <param name="_title">タイトルの文字列</param>
		/// <param name="_onResult">結果通知</param>
		/// <param name="_anchor">ラベルの表示位置</param>
		/// <param name="_buttons">ボタンの種類</param>
		/// <param name="_windowSize">ウィンドウの種類</param>
		public static MessageBox Show( string _message, string _title = null, Action<System.Object, MessageBoxConst.MsgBoxResult> _onResult = null, TextAnchor _anchor = TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton _buttons = MessageBoxConst.MsgBoxButton.OK, WindowSize _windowSize = WindowSize.DEFAULT )
		{
			MessageBox dialog = ModalDialog.Create( _title, _onResult, (int)SizeList[(int)_windowSize].x, (int)SizeList[(int)_windowSize].y, _buttons, ( _gameObject ) =>
			{
				return _gameObject.AddComponent<MessageBox>();
			} ) as MessageBox;

			RectTransform t = dialog.SetText( _message, _anchor );
			// The text is 60 units narrower than the window and keeps its height; for example
			// DEFAULT gives 520 − 60 = 460.
			t.sizeDelta = new Vector2( SizeList[(int)_windowSize].x - 60.0f, t.sizeDelta.y );

			dialog.SetPositionInitialize( t, dialog.contents.GetComponent<RectTransform>() );

			return dialog;
		}

		private RectTransform m_rectTransform;
		private RectTransform content;
		private bool isPositionInitialized;

		/// <summary>
		/// 更新
		/// </summary>
		private void LateUpdate()
		{
			// The check runs once. When no content was stored, as in MessageWithTitleBox, which
			// never calls SetPositionInitialize, the first LateUpdate only sets the flag.
			if( isPositionInitialized )
			{
				return;
			}

			// ScrollViewが生成される “前” にPositionの制御処理が入ってしまうと一瞬正しくない表示になる為、LateUpdateでpositionを制御
			if( content != null )
			{
				// サイズで条件を分岐
				if( m_rectTransform.sizeDelta.y > content.sizeDelta.y )
				{
					// サイズが大きい場合は縦の中央に寄せない
					m_rectTransform.anchorMax = new Vector2( 0.5f, 1.0f );
					m_rectTransform.anchorMin = new Vector2( 0.5f, 1.0f );
					m_rectTransform.pivot = new Vector2( 0.5f, 1.0f );
					// Anchoring and pivoting to the top centre with zero offset puts the first
					// line at the top of the viewport when the text is taller than the contents
					// area.
					m_rectTransform.anchoredPosition = Vector2.zero;
				}
				else
				{
					// Text that fits keeps the prefab's layout and only loses vertical scrolling;
					// this step needs a ScrollRect on the contents object.
					ScrollRect scroll = content.GetComponent<ScrollRect>();
					scroll.vertical = false;
				}
			}
			isPositionInitialized = true;
		}

		/// <summary>
		/// テキスト設定
		/// </summary>
		/// <param name="_message"></param>
		/// <param name="_ancher"></param>
		/// <returns></returns>
		protected RectTransform SetText( string _message, TextAnchor _ancher = TextAnchor.UpperLeft )
		{
			GameObject go = GameObject.Instantiate( Resources.Load<GameObject>( "UI/Dialogs/MessageBox" ) ) as GameObject;
			go.transform.SetParent( contents.transform, false );

			Text text = go.transform.Find( "Text" ).gameObject.GetComponent<Text>();
			text.alignment = _ancher;
			text.text = _message;

			// Making the message the ScrollRect's content is what lets long text scroll inside the
			// fixed-size window.
			contents.GetComponent<ScrollRect>().content = go.GetComponent<RectTransform>();

			return go.GetComponent<RectTransform>();
		}

		/// <summary>
		/// 位置調整用のパラメータを設定
		/// </summary>
		/// <param name="_rt"></param>
		/// <param name="_content"></param>
		protected void SetPositionInitialize( RectTransform _rt, RectTransform _content )
		{
			m_rectTransform = _rt;
			content = _content;
			isPositionInitialized = false;
		}

	}
}
