/*
 * Builds the support menu dialog: localized labels, the player ID, a tap target for developer mode
 * and four actions. Show finds the dialog's Mask before SetContents, because SetContents moves the
 * developer button into it. The news, terms and contact buttons each open a 980 by 660
 * InformationPopup with a different request and close this dialog with OK. Cache clear only closes
 * with CACHE_CLEAR, leaving the clearing to whoever handles that result.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VoxelBusters.NativePlugins;

namespace Saga
{
	public class SupportDialog : ModalDialog
	{
		/// <summary>テキストファイル名</summary>
		private const string TEXT_FILE_NAME = "start";

		/// <summary>
		/// デベロッパーモードを開始するための左上よりのタップボタンを連打する回数の初期化
		/// </summary>
		private int developerModeCounter = 0;
		/// <summary>
		/// デベロッパーモードを開始するための左上よりのタップボタンを配置するためのマスク
		/// </summary>
		private Transform mask;

		/// <summary>
		/// ダイアログを表示し開きます。
		/// </summary>
		/// <returns>作成したダイアログ。</returns>
		/// <param name="_resultCallback">Result callback.</param>
		public static SupportDialog Show(System.Action<object, MessageBoxConst.MsgBoxResult> _resultCallback = null)
		{
			SupportDialog dialog = Create(null, _resultCallback, 600, 600, MessageBoxConst.MsgBoxButton.OK,
				_gameObject => { return _gameObject.AddComponent<SupportDialog>(); }) as SupportDialog;
			dialog.mask = dialog.gameObject.transform.Find("Mask");
			dialog.SetContents ();

			// 返す
			return dialog;
		}

		private void SetContents()
		{
			// コンテンツを生成する
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject> ("UI/Dialogs/SupportMenu"));
			content.transform.SetParent (contents.transform, false);
			I18n.Instance.LoadFromResourcesFolder (TEXT_FILE_NAME);

			// 各項目に文字列を割り当てる
			content.transform.Find ("Tile/TextTitle").GetComponent <Text> ().text = I18n.Instance.t ("support_menu", TEXT_FILE_NAME);
			content.transform.Find ("LabelPlayerId").GetComponent <Text> ().text = I18n.Instance.t ("support_player_id", TEXT_FILE_NAME);
			content.transform.Find ("NewsButton/TexNews").GetComponent <Text> ().text = I18n.Instance.t ("news", TEXT_FILE_NAME);
			content.transform.Find ("TermsOfUseButton/TextTermsOfUse").GetComponent <Text> ().text = I18n.Instance.t ("trems_of_use", TEXT_FILE_NAME);
			content.transform.Find ("ContactButton/TexContact").GetComponent <Text> ().text = I18n.Instance.t ("contact", TEXT_FILE_NAME);
			content.transform.Find ("CacheClearButton/TexCacheClear").GetComponent <Text> ().text = I18n.Instance.t ("cache_clear", TEXT_FILE_NAME);

			// プレイヤーIDが取得できていれば表示
			Account account = Account.LoadFromVolatileStorage ();
			// An ID of 0 leaves the prefab's own text in place.
			if (account.playerId != 0) {
				content.transform.Find ("PlayerId/TextPlayerId").GetComponent <Text> ().text = account.playerId.ToString ();
			}

			// デベロッパーモードを無効にしている場合はデベロッパーモードを開始するための左上よりのタップボタンを表示
			if (!Authentication.IsDeveloperMode) {
				// マスク（メインパネルの見える範囲外に配置（メインパネルを超えたものは表示されない））にデベロッパーボタンを配置する
				if (mask != null) {
					Transform button = content.transform.Find ("DeveloperButton");
					// If either the Mask or the button is absent, no listener is added and
					// developer mode cannot be reached from this dialog.
					if (button != null) {
						button.SetParent (mask, false);
						Button buttonComponent = button.GetComponent <Button> ();
						if (buttonComponent) {
							buttonComponent.onClick.AddListener (() => {
								developerModeCounter++;
								// The 50th tap turns developer mode on and recolours the ID; any
								// later tap only repeats that assignment.
								if (developerModeCounter >= 50) {
									Authentication.IsDeveloperMode = true;
									content.transform.Find ("PlayerId/TextPlayerId").GetComponent <StyledText> ().SetColor (StyledText.COLORS.DEVELOPER);
								}
							});
						}
					}
				}
				// デベロッパーモードが有効の場合
			} else {
				// With developer mode already on, the tap target is hidden and the ID is shown in
				// the developer colour at once.
				content.transform.Find ("DeveloperButton").gameObject.SetActive (false);
				content.transform.Find ("PlayerId/TextPlayerId").GetComponent <StyledText> ().SetColor (StyledText.COLORS.DEVELOPER);
			}

			// 項目の押下
			Button newsButtonComponent = content.transform.Find ("NewsButton").GetComponent <Button> ();
			if (newsButtonComponent) {
				newsButtonComponent.onClick.AddListener (() => {
					// SE再生
					SoundPlayer.Instance.PlayButtonOK ();

					// お知らせ
					InformationPopup informationPopup = InformationPopup.Show (980f, 660f);
					informationPopup.LoadRequestInfo ();

					Close (MessageBoxConst.MsgBoxResult.OK);
				});
			}

			Button termsOfUseButtonComponent = content.transform.Find ("TermsOfUseButton").GetComponent <Button> ();
			if (termsOfUseButtonComponent) {
				termsOfUseButtonComponent.onClick.AddListener (() => {
					// SE再生
					SoundPlayer.Instance.PlayButtonOK ();

					// 利用規約
					InformationPopup informationPopup = InformationPopup.Show (980f, 660f);
					// Same flow as the news button; only the request method differs.
					informationPopup.LoadRequestTerms ();

					Close (MessageBoxConst.MsgBoxResult.OK);
				});
			}

			Button contactButtonComponent = content.transform.Find ("ContactButton").GetComponent <Button> ();
			if (contactButtonComponent) {
				contactButtonComponent.onClick.AddListener (() => {
					// SE再生
					SoundPlayer.Instance.PlayButtonOK ();

					// お問い合わせポップアップを表示
					InformationPopup informationPopup = InformationPopup.Show (980f, 660f);
					// Same flow again, with the support request.
					informationPopup.LoadRequestSupport ();

					Close (MessageBoxConst.MsgBoxResult.OK);
				});
			}

			Button cacheClearButtonComponent = content.transform.Find ("CacheClearButton").GetComponent <Button> ();
			if (cacheClearButtonComponent) {
				cacheClearButtonComponent.onClick.AddListener (() => {
					SoundPlayer.Instance.PlayButtonOK ();
					// キャッシュクリアを実行
					Close (MessageBoxConst.MsgBoxResult.CACHE_CLEAR);
				});
			}
		}
	}
}
