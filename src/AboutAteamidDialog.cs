/*
 * Builds a fixed-size information dialog whose body is a prefab filled with localized texts from
 * the "start" table. Show asks ModalDialog.Create for an 800×700 dialog with one OK button and no
 * title text. SetContents then places the body prefab under the shared contents object, loads the
 * text table and writes each label by its hierarchy path. The button label set during Create is
 * overwritten at the end with this table's own close text, so SetContents must run after Create.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Saga
{
	/// <summary>
	/// ネクストフォン引き継ぎ情報 モーダルダイアログ
	/// </summary>
	public class AboutAteamidDialog : ModalDialog
	{
		/// <summary>使用する情報ファイル名</summary>
		private const string TEXT_FILE_NAME = "start";

		/// <summary>
		/// 表示する
		/// </summary>
		/// <param name="_resultCallback">結果通知</param>
		/// <returns></returns>
		public static AboutAteamidDialog Show( Action<System.Object, MessageBoxConst.MsgBoxResult> _resultCallback = null )
		{
			// Passing null as the title makes SetTitle destroy the shared title text, so the
			// heading comes from the body prefab's own TextTitle instead.
			AboutAteamidDialog dialog = ModalDialog.Create( null, _resultCallback, 800, 700, MessageBoxConst.MsgBoxButton.OK, ( _gameObject ) =>
			{
				return _gameObject.AddComponent<AboutAteamidDialog>();
			} ) as AboutAteamidDialog;

			dialog.SetContents();

			return dialog;
		}

		/// <summary>
		/// コンテンツ設定
		/// </summary>
		private void SetContents()
		{
			GameObject go = GameObject.Instantiate( Resources.Load<GameObject>( "UI/Dialogs/AboutAteamid" ) ) as GameObject;
			// Parenting with worldPositionStays false keeps the prefab's local layout inside the
			// contents object, and the table is loaded before the first lookup that reads it.
			go.transform.SetParent( contents.transform, false );

			// Textデータロード
			I18n.Instance.LoadFromResourcesFolder( TEXT_FILE_NAME );

			// タイトル
			go.transform.Find( "Tile/TextTitle" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_menu", TEXT_FILE_NAME );

			// 引き継ぎ機能について
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextAboutTitle" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_about_title", TEXT_FILE_NAME );
			// Each Find path must exist in the AboutAteamid prefab; a missing path returns null
			// and the GetComponent call on it throws.
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextAboutText" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_about_text", TEXT_FILE_NAME );

			// 機種変更前の端末情報
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextOldDeviceTitle" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_old_device_title", TEXT_FILE_NAME );
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextOldDeviceText" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_old_device_text", TEXT_FILE_NAME );
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextOldDeviceTitleRegistered" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_old_device_title_registered", TEXT_FILE_NAME );
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextOldDeviceTextRegistered" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_old_device_text_registered", TEXT_FILE_NAME );
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextOldDeviceTitleUnregistered" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_old_device_title_unregistered", TEXT_FILE_NAME );
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextOldDeviceTextUnregistered" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_old_device_text_unregistered", TEXT_FILE_NAME );

			// 機種変更後の端末情報
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextNewDeviceTitle" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_new_device_title", TEXT_FILE_NAME );
			go.transform.Find( "ItemList/ScrollArea/ScrollObject/TextNewDeviceText" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_new_device_text", TEXT_FILE_NAME );

			// 閉じるボタン
			button.transform.Find( "Text" ).GetComponent<Text>().text = I18n.Instance.t( "transfer_close", TEXT_FILE_NAME );
		}
	}
}
