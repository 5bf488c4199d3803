/*
 * Hosts the avatar editor prefab in a popup and hands closing over to its view. Show only creates
 * the popup, so SetContents must follow before Hide, which forwards to the view; BaseHide exposes
 * the base removal that the override skips.
 */
using UnityEngine;

namespace Saga
{
	public class AvatarEditorPopup : Popup
	{
		private AvatarEditorUIView avatarEditor;

		/// <summary>
		/// 表示するメソッド
		/// </summary>
		/// <returns>作成したポップアップ</returns>
		/// <param name="_width">ポップアップの幅</param>
		/// <param name="_height">ポップアップの高さ</param>
		public static AvatarEditorPopup Show(float _width = 800, float _height = 500)
		{
			AvatarEditorPopup popup = Create (_width, _height,
				_gameObject => { return _gameObject.AddComponent<AvatarEditorPopup> (); }) as AvatarEditorPopup;
			return popup;
		}

		public void SetContents(AvatarIcon _avatarIcon)
		{
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject>("UI/Popup/AvatarEditor"));
			content.transform.SetParent (contents.transform, false);
			avatarEditor = content.GetComponent <AvatarEditorUIView> ();
			// The view receives this popup as well as the icon to edit.
			avatarEditor.Show (this, _avatarIcon);
		}

		/// <summary>
		/// 閉じてポップアップを削除するメソッド
		/// </summary>
		protected override void Hide()
		{
			avatarEditor.Hide ();
		}

		public void BaseHide()
		{
			base.Hide ();
		}
	}
}
