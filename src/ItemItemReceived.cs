/*
 * Fills one scroll row from a received-items list that SetData shares in. UpdateItem must come
 * after SetData, and an index outside the list leaves the row unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// Row of the received-items list: shows the received item at its index.
	/// </summary>
	[RequireComponent(typeof(ItemReceivedListItemView))]
	public class ItemItemReceived : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private ItemReceivedListItemView itemReceivedListItemView;

		private List<ReceivedItem> items = null;

		public void SetData(List<ReceivedItem> _items)
		{
			this.items = _items;
		}

		public void UpdateItem(int count)
		{
			if (this.items == null || count < 0 || this.items.Count <= count)
			{
				return;
			}
			if (this.itemReceivedListItemView == null)
			{
				// RequireComponent guarantees this lookup finds a view when the serialized field
				// was left empty.
				this.itemReceivedListItemView = this.GetComponent<ItemReceivedListItemView>();
			}
			this.itemReceivedListItemView.Initialize(this.items[count]);
		}
	}
}
