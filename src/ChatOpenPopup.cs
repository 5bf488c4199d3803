/*
 * Opens a popup, 700 by 640 unless the caller gives other sizes, and fills it with the chat
 * partner list prefab loaded from Resources; nothing else is wired here.
 */
using UnityEngine;

namespace Saga
{
	public class ChatOpenPopup : Popup
	{

		public static ChatOpenPopup Show(float _width = 700, float _height = 640)
		{
			ChatOpenPopup popup = Create(_width, _height, (GameObject _gameObject) =>
				{
					return _gameObject.AddComponent<ChatOpenPopup>();
				})
				as ChatOpenPopup;

			popup.SetContents();

			return popup;
		}

		public void SetContents()
		{
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ChatPartnerList"));
			load.transform.SetParent(contents.transform, false);
		}
	}
}
