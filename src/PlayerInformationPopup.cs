/*
 * Shows an 850 by 645 player information popup. Show only builds the frame, so the caller must
 * then call SetContents, which places the PlayerInformation prefab under contents and hands it the
 * current player and the passed data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// プレイヤー情報
	/// </summary>
	public class PlayerInformationPopup : Popup
	{
		PlayerInformationUIView uiPopupPlayerInformation;

		// ポップアップを表示する
		static public PlayerInformationPopup Show()
		{
			var popup = Popup.Create( 850f, 645f, (_gameObject) => {
				return _gameObject.AddComponent<PlayerInformationPopup>();
			}) as PlayerInformationPopup;
			return popup;
		}

		new public void SetContents(Dictionary<string, object> _data, Transform _transform)
		{
			var obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/PlayerInformation"));
			obj.transform.SetParent(contents.transform, false);

			uiPopupPlayerInformation = obj.GetComponent<PlayerInformationUIView>();
			uiPopupPlayerInformation.SetUIRoot(_transform);
			uiPopupPlayerInformation.Show(GameManager.GetPlayer(),_data);
	     }

		// メニューのリセット
		protected override void Hide()
		{
			// SetContents must have run first, since it assigns this view; the view is disposed
			// before base Hide destroys the popup.
			uiPopupPlayerInformation.Dispose();
			base.Hide();
		}
	}
}
