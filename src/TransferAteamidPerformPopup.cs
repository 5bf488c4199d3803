using System;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Asks whether to take over an account with the account id (YES) or to start as this device's
	/// player (NO).
	/// </summary>
	public class TransferAteamidPerformPopup : ModalDialog
	{
		/// <summary>テキストファイル名</summary>
		private const string TEXT_FILE_NAME = "start";

		public static TransferAteamidPerformPopup Show(Action<MessageBoxConst.MsgBoxResult> _resultCallback)
		{
			TransferAteamidPerformPopup dialog = Create(null, (_sender, _result) => {
					if (_resultCallback != null)
					{
						_resultCallback(_result);
					}
				}, 545, 400, MessageBoxConst.MsgBoxButton.YES_NO,
				_gameObject => { return _gameObject.AddComponent<TransferAteamidPerformPopup>(); }) as TransferAteamidPerformPopup;

			dialog.SetContents();

			return dialog;
		}

		private void SetContents()
		{
			GameObject content = GameObject.Instantiate(Resources.Load<GameObject>("UI/Dialogs/TransferAteamidPerform"));
			content.transform.SetParent(contents.transform, false);
			I18n.Instance.LoadFromResourcesFolder(TEXT_FILE_NAME);
			content.transform.Find("Text").GetComponent<StyledText>().text = I18n.Instance.t("transfer_perform_confirm", TEXT_FILE_NAME);
		}
	}
}
