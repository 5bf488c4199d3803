/*
 * Shows a 1050 by 650 OK dialog holding one localized image. SetContents points the I18nImage on
 * the prefab's first child at the given path and starts its load, then a coroutine waits for the
 * load to finish before applying the colour.
 */
using UnityEngine;
using System.Collections;

namespace Saga
{
	public class TipsDialog : ModalDialog
	{
		private I18nImage image;

		/// <summary>
		/// ダイアログを表示し開きます。
		/// </summary>
		/// <returns>作成したダイアログ。</returns>
		/// <param name="_imgPath">Data.</param>
		/// <param name="_resultCallback">Result callback.</param>
		public static TipsDialog Show(string _imgPath, System.Action<object, MessageBoxConst.MsgBoxResult> _resultCallback = null)
		{
			TipsDialog dialog = Create(null, _resultCallback, 1050, 650, MessageBoxConst.MsgBoxButton.OK,
				_gameObject => { return _gameObject.AddComponent<TipsDialog>(); }) as TipsDialog;
			dialog.SetContents (_imgPath);

			// 返す
			return dialog;
		}

		/// <summary>
		/// データ作成
		/// </summary>
		private void SetContents(string _imgPath)
		{
			// コンテンツを生成する
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject> ("UI/Dialogs/Tips"));
			content.transform.SetParent (contents.transform, false);
			image = content.transform.GetChild (0).GetComponent <I18nImage>();
			image.filePath = _imgPath;
			image.SetSprite ();
			StartCoroutine (SetTipsImageColor ());
		}

		private IEnumerator SetTipsImageColor()
		{
			// Polls once per frame until isLoaded is true; if it never is, the coroutine runs
			// until the dialog is destroyed and the colour is never set.
			while (!image.isLoaded) {
				yield return null;
			}
			image.color = new Color (255f, 255f, 255f, 255f);
			yield return null;
		}

	}
}
