/*
 * Popup hosting a cheer message view. Show only creates the empty popup, so SetContents must then
 * be called to instantiate the prefab, pass the player name and remaining count to the view, and
 * give the view Hide as its close action.
 */
namespace Saga
{
	using UnityEngine;
	using UnityEngine.UI;

	using System;

	/**
	 * メッセージ応援ポップアップ.
	 */
	public class MessageCheerPopup : Popup
	{
		public static MessageCheerPopup Show(float _width = 800, float _height = 500)
		{
			MessageCheerPopup popup = Popup.Create(_width, _height, (gameObject) =>
			{
				return gameObject.AddComponent<MessageCheerPopup>();

			}) as MessageCheerPopup;
			
			return popup;
		}

		public void SetContents(string _playerName, int _remainNum)
		{
			var messageCheerHolder = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/Popup/MessageCheer"));
			messageCheerHolder.transform.SetParent(this.contents.transform, false);

			var messageCheerUIView = messageCheerHolder.GetComponent<MessageCheerUIView>();
			messageCheerUIView.Initialize(_playerName, _remainNum);
			messageCheerUIView.hideAction = new UnityEngine.Events.UnityAction(Hide);
		}

		/// <summary>
		/// The new keyword exposes a public Hide for the view's action; a call made through a Popup
		/// reference still reaches the base method, because this hides it rather than overriding
		/// it.
		/// </summary>
		public new void Hide() {
			base.Hide();
		}
	}
}
