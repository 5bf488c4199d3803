using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// One row of the co-op battle participant ranking in an infinite scroll. Every row holds the
	/// whole list and shows the player the scroll asks for.
	/// </summary>
	[RequireComponent(typeof(ConnectBattlePlayerUIView))]
	public class ItemConnectBattlePlayer : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private ConnectBattlePlayerUIView view;

		private List<OtherPlayer> players;

		/// <summary>
		/// Keeps the participants, in ranking order.
		/// </summary>
		public void SetConnectBattlePlayers(List<OtherPlayer> _players)
		{
			this.players = _players;
		}

		/// <summary>
		/// count is the list position; a row with no player there keeps what it showed.
		/// </summary>
		public void UpdateItem(int count)
		{
			if (this.players == null || count < 0 || count >= this.players.Count)
			{
				return;
			}
			OtherPlayer player = this.players[count];
			if (player == null)
			{
				return;
			}
			if (this.view == null)
			{
				this.view = this.GetComponent<ConnectBattlePlayerUIView>();
			}
			this.view.Initialize(GameManager.GetFriendRequester(), player);
		}
	}
}
