using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// One row of the co-op battle history list in an infinite scroll. Every row holds the whole
	/// list and shows the entry the scroll asks for.
	/// </summary>
	[RequireComponent(typeof(ConnectBattleHistoryUIView))]
	public class ItemConnectBattleHistory : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private ConnectBattleHistoryUIView view;

		private List<object> histories;

		private GameObject popup;

		/// <summary>
		/// Keeps the history entries and the popup that the row's detail button hides while the
		/// detail is open.
		/// </summary>
		public void SetConnectBattleHistories(List<object> _histories, GameObject _popup)
		{
			this.histories = _histories;
			this.popup = _popup;
		}

		/// <summary>
		/// count is the list position; a row with no entry there keeps what it showed.
		/// </summary>
		public void UpdateItem(int count)
		{
			if (this.histories == null || count < 0 || count >= this.histories.Count)
			{
				return;
			}
			Dictionary<string, object> history = this.histories[count] as Dictionary<string, object>;
			if (history == null)
			{
				return;
			}
			if (this.view == null)
			{
				this.view = this.GetComponent<ConnectBattleHistoryUIView>();
			}
			this.view.SetUp(history, this.popup);
		}
	}
}
