using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// Row of the chat partner list in an infinite scroll: shows the list's partner at the index
	/// the scroll asks for, framed when that partner is the one picked.
	/// </summary>
	[RequireComponent(typeof(ChatPartnerItem))]
	public class ItemChatPartner : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private ChatPartnerItem item;
		[SerializeField] private ChatPartnerListUIView view;

		public void UpdateItem(int count)
		{
			OtherPlayer other = this.view.GetFriend(count);
			if (other == null)
			{
				return;
			}
			this.item.Initialize(GameManager.GetFriendRequester(), other);
			this.item.UpdateSelectedFrame();
		}
	}
}
