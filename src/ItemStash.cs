/*
 * Fills one present-box row by index from the stash that HomeMain.GetStash returns, then rebinds
 * the row's receive button so a reused row calls back with the id it shows now. SetReceiveAction
 * should come first; until it does, clicks do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// Row of the present box list: shows the present at its index on the current page and wires
	/// its receive button.
	/// </summary>
	[RequireComponent(typeof(StashListItemView))]
	public class ItemStash : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private StashListItemView stashListItemView;

		private UnityAction<long> receiveAction = null;
		private long stashId = 0;

		public void SetReceiveAction(UnityAction<long> _action)
		{
			this.receiveAction = _action;
		}

		public void UpdateItem(int count)
		{
			Stash stash = HomeMain.GetStash == null ? null : HomeMain.GetStash();
			if (stash == null || count < 0 || stash.GetStashIds().Count <= count)
			{
				return;
			}
			// Kept in a field because OnReceive reads it at click time, so the id is the one last
			// shown, not the one shown when the listener was added.
			this.stashId = stash.GetStashIds()[count];
			StashData data = stash.GetWithId(this.stashId);
			if (data == null)
			{
				return;
			}

			if (this.stashListItemView == null)
			{
				this.stashListItemView = this.GetComponent<StashListItemView>();
			}
			this.stashListItemView.Initialize(data);
			if (this.stashListItemView.receiveButton != null)
			{
				// Cleared first so that each rebind of a reused row leaves one listener rather
				// than one per past bind.
				this.stashListItemView.receiveButton.onClick.RemoveAllListeners();
				this.stashListItemView.receiveButton.onClick.AddListener(this.OnReceive);
			}
		}

		private void OnReceive()
		{
			if (this.receiveAction != null)
			{
				this.receiveAction(this.stashId);
			}
		}
	}
}
