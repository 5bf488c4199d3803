/*
 * General message box. Show creates the popup, stores the result callback and builds the content
 * from a prefab, sizing the scroll area and making buttons for the chosen style. Each button
 * writes its result into a field and calls Hide, which reports that result to the callback before
 * closing, so a close without any button press reports CANCEL.
 */
namespace Saga
{
	using UnityEngine;
	using UnityEngine.UI;

	using System;

	/**
	 * 汎用メッセージボックス.
	 */
	public class MessagePopup : Popup
	{
		private System.Action<object, MessageBoxConst.MsgBoxResult> onResult;
        /// <summary>
        /// Reported when the popup closes through Hide without a button having set a result.
        /// </summary>
        private MessageBoxConst.MsgBoxResult result = MessageBoxConst.MsgBoxResult.CANCEL;

		public static MessagePopup Show(string _message, System.Action<object, MessageBoxConst.MsgBoxResult> _resultCallback = null, int _width = 800, int _height = 500, MessageBoxConst.MsgBoxButton _style = MessageBoxConst.MsgBoxButton.OK)
		{
			// This overload shows no title and centres the text, whereas the full overload aligns
			// it to the upper left by default.
			return Show(_message, null, _resultCallback, _width, _height, TextAnchor.MiddleCenter, _style);
		}

		public static MessagePopup Show(string _message, string _title = null, System.Action<object, MessageBoxConst.MsgBoxResult> _resultCallback = null, int _width = 800, int _height = 500, TextAnchor _anchor = TextAnchor.UpperLeft, MessageBoxConst.MsgBoxButton _style = MessageBoxConst.MsgBoxButton.OK)
		{
			MessagePopup popup = Popup.Create(_width, _height, (gameObject) =>
			{
				return gameObject.AddComponent<MessagePopup>();

			}) as MessagePopup;
			popup.onResult = _resultCallback;

			popup.SetContents(_message, _title, _anchor, _style);

			return popup;
		}

		private void SetText(GameObject _content, string _message, TextAnchor _anchor)
		{
			if(_content == null) {
				return;
			}
			Text messageText = _content.transform.Find("ScrollView/ScrollContents/Message").GetComponent<Text>();
			messageText.alignment = _anchor;
			messageText.text = _message;
		}

		private void SetButtons(GameObject _buttonObject, MessageBoxConst.MsgBoxButton _style)
		{
			// The prefab's single button becomes the cancel or negative button, and CreateButton
			// clones any further buttons from it.
			GameObject closeButton = _buttonObject;

			switch (_style) {
				case MessageBoxConst.MsgBoxButton.OK:
					closeButton.GetComponentInChildren<Text>().text = I18n.Instance.t("ok");
					closeButton.GetComponent<Button>().onClick.AddListener(() => {
						result = MessageBoxConst.MsgBoxResult.OK;
						Hide();
					});
					break;
				case MessageBoxConst.MsgBoxButton.OK_CANCEL:
					closeButton.GetComponentInChildren<Text>().text = I18n.Instance.t("cancel");
					closeButton.GetComponent<Button>().onClick.AddListener(() => {
						result = MessageBoxConst.MsgBoxResult.CANCEL;
						Hide();
					});
					
					CreateButton(closeButton, I18n.Instance.t("ok"), () => {
						result = MessageBoxConst.MsgBoxResult.OK;
						Hide();
					});

					// ToggleDisableButton is applied only to the original cancel button here,
					// after the OK clone has already been made.
					ToggleDisableButton buttonToggle = closeButton.GetComponent<ToggleDisableButton>();
					if(buttonToggle != null) {
						buttonToggle.SetActive(false);
					}
					break;
				case MessageBoxConst.MsgBoxButton.YES_NO:
					closeButton.GetComponentInChildren<Text>().text = I18n.Instance.t("no");
					closeButton.GetComponent<Button>().onClick.AddListener(() => {
						result = MessageBoxConst.MsgBoxResult.NO;
						Hide();
					});
					
					CreateButton(closeButton, I18n.Instance.t("yes"), () => {
						result = MessageBoxConst.MsgBoxResult.YES;
						Hide();
					});
					break;
				case MessageBoxConst.MsgBoxButton.YES_NO_CANCEL:
					// The buttons end up in the order cancel, no, yes, because each clone is
					// attached to the same parent after the buttons already there.
					closeButton.GetComponentInChildren<Text>().text = I18n.Instance.t("cancel");
					closeButton.GetComponent<Button>().onClick.AddListener(() => {
						result = MessageBoxConst.MsgBoxResult.CANCEL;
						Hide();
					});
					
					CreateButton(closeButton, I18n.Instance.t("no"), () => {
						result = MessageBoxConst.MsgBoxResult.NO;
						Hide();
					});
					
					CreateButton(closeButton, I18n.Instance.t("yes"), () => {
						result = MessageBoxConst.MsgBoxResult.YES;
						Hide();
					});
					
					break;
			}
		}
		
		private GameObject CreateButton(GameObject _closeButton, string _label, UnityEngine.Events.UnityAction _target) {
			GameObject created = UnityEngine.Object.Instantiate<GameObject>(_closeButton);
			// The clone goes under the original's parent so the layout places it with the others;
			// the caller supplies its label and listener.
			created.transform.SetParent(_closeButton.transform.parent, false);
			created.GetComponentInChildren<Text>().text = _label;
			created.GetComponent<Button>().onClick.AddListener(_target);
			
			return created;
		}

		private void SetContents(string _message, string _title, TextAnchor _anchor, MessageBoxConst.MsgBoxButton _style)
		{
			var message = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/Popup/MessagePopup"));
			message.transform.SetParent(this.contents.transform, false);

			// The scroll view gets the height left over after the fixed parts: 20, plus the title
			// and button minimum heights, the contents padding and one spacing. For contents 500
			// high with a 60 title, 100 buttons, padding of 20 and 20 and spacing of 10, that is
			// 20+60+100+40+10 = 230, leaving 270. The result is not clamped.
			var messageHeight = 20f;
			var titleLayout = message.transform.Find("Title").GetComponent<LayoutElement>();
			messageHeight += titleLayout.minHeight;
			
			var buttonLayout = message.transform.Find("Buttons").GetComponent<LayoutElement>();
			messageHeight += buttonLayout.minHeight;

			var vertLayout = this.contents.GetComponent<VerticalLayoutGroup>();
			messageHeight += vertLayout.padding.top + vertLayout.padding.bottom;
			messageHeight += vertLayout.spacing;
			var remainHeight = this.contents.GetComponent<RectTransform>().sizeDelta.y - messageHeight;

			var scrollLayout = message.transform.Find("ScrollView").GetComponent<LayoutElement>();
			scrollLayout.minHeight = remainHeight;

			// A null title keeps the prefab's title text.
			if(_title != null) {
				message.transform.Find("Title/Text").GetComponent<Text>().text = _title;
			}
			
			this.SetText(message, _message, _anchor);
			this.SetButtons(message.transform.Find("Buttons/Button").gameObject, _style);
		}

		protected override void Hide()
		{
			// The callback receives this popup as the sender and the last result that was set.
			if (this.onResult != null) {
				this.onResult(this, this.result);
			}

			base.Hide();
		}
	}
}
