using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// One row of the co-op rescue request list in an infinite scroll. Every row holds the whole
	/// room list and shows the room the scroll asks for.
	/// </summary>
	[RequireComponent(typeof(ConnectBattleRequestUIView))]
	public class ItemConnectBattleRequest : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private ConnectBattleRequestUIView view;

		private List<object> requests;

		/// <summary>
		/// Keeps the rooms of the request list reply ("rooms").
		/// </summary>
		public void SetRequestList(List<object> _requests)
		{
			this.requests = _requests;
		}

		/// <summary>
		/// count is the list position; a row with no room there keeps what it showed.
		/// </summary>
		public void UpdateItem(int count)
		{
			if (this.requests == null || count < 0 || count >= this.requests.Count)
			{
				return;
			}
			Dictionary<string, object> request = this.requests[count] as Dictionary<string, object>;
			if (request == null)
			{
				return;
			}
			if (this.view == null)
			{
				this.view = this.GetComponent<ConnectBattleRequestUIView>();
			}
			this.view.SetUp(request);
		}
	}
}
