/*
 * Shows a 545 by 400 OK dialog that reports the result of an account transfer, choosing the body
 * text from the start text file by the integer state. Each branch sets the same return label on
 * the dialog's button.
 */
using UnityEngine;

namespace Saga
{
	public class TransferAteamidEndDialog : ModalDialog
	{
		/// <summary>テキストファイル名</summary>
		private const string TEXT_FILE_NAME = "start";

		/// <summary>
		/// ダイアログを表示し開きます。
		/// </summary>
		/// <returns>作成したダイアログ。</returns>
		/// <param name="_state">State.</param>
		/// <param name="_resultCallback">Result callback.</param>
		public static TransferAteamidEndDialog Show(int _state, System.Action<object, MessageBoxConst.MsgBoxResult> _resultCallback = null)
		{
			// 表示する
			TransferAteamidEndDialog dialog = Create(null, _resultCallback, 545, 400, MessageBoxConst.MsgBoxButton.OK,
				_gameObject => { return _gameObject.AddComponent<TransferAteamidEndDialog>(); }) as TransferAteamidEndDialog;

			// コンテンツを生成し、テキストの設定
			dialog.SetContents (_state);

			return dialog;
		}

		/// <summary>
		/// データ作成
		/// </summary>
		private void SetContents(int _state)
		{
			// コンテンツを生成する
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject> ("UI/Dialogs/TransferAteamidEnd"));
			content.transform.SetParent (contents.transform, false);
			I18n.Instance.LoadFromResourcesFolder (TEXT_FILE_NAME);

			// Stateの値で分岐し、それに表示されるテキストを設定する
			switch (_state) {
			case 2104:
				// 引き継ぎのエラー処理が実行
				content.transform.Find ("Text").GetComponent <StyledText> ().text = I18n.Instance.t ("transfer_no_account", TEXT_FILE_NAME);
				// button is a member inherited through ModalDialog, so Create must have built it
				// before SetContents runs.
				button.transform.Find ("Text").GetComponent <StyledText> ().text = I18n.Instance.t ("transfer_return", TEXT_FILE_NAME);
				break;
			//引き継ぎ完了
			case 1:
				content.transform.Find ("Text").GetComponent <StyledText> ().text = I18n.Instance.t ("transfer_success", TEXT_FILE_NAME);
				button.transform.Find ("Text").GetComponent <StyledText> ().text = I18n.Instance.t ("transfer_return", TEXT_FILE_NAME);
				break;
			//引き継ぎ失敗
			default:
				// Any state without its own case falls here, so a new result code shows the
				// failure message until a case is added for it.
				content.transform.Find ("Text").GetComponent <StyledText> ().text = I18n.Instance.t ("transfer_failed", TEXT_FILE_NAME);
				button.transform.Find ("Text").GetComponent <StyledText> ().text = I18n.Instance.t ("transfer_return", TEXT_FILE_NAME);
				break;
			}
		}
	}
}
