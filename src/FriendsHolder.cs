/*
 * Keeps the player's follow counts and the map of followed players, filled from two separate
 * server requests. Initialize clears everything and asks for the counts, and callers poll
 * IsInitialized. Callers fetch the list with GetFollowAllFromServer and poll IsInitializedFollows.
 * ChangeFollow lets FriendRequester keep the count and the map current between list reloads, and
 * Kill unregisters the handler and clears the state.
 */
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Follow counts and the list of followed players.
	/// Packets: 1208 FRIEND_GET_FOLLOW_COUNT {} -> {follow_count, follower_count, follow_limit};
	/// 1201 FRIEND_FOLLOW_LIST {} -> {follows: JSON array of other players (see OtherPlayer)}.
	/// </summary>
	public class FriendsHolder : GameManager.IStateChange
	{
		public const int PACKET_FOLLOW_LIST = 1201;
		public const int PACKET_FOLLOW_COUNT = 1208;

		private SessionBase.EventHandler packetDispatchHandler;
		/// <summary>
		/// Keyed by player id, so a player appears at most once.
		/// </summary>
		private Dictionary<int, OtherPlayer> follows = new Dictionary<int, OtherPlayer>();
		private bool isInitialized = false;
		private bool isInitializedFollows = false;

		public FriendsHolder()
		{
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
		}

		public int countFollow { get; private set; }
		public int countFollower { get; private set; }
		public int limitFollow { get; private set; }

		public void Initialize()
		{
			this.isInitialized = false;
			this.isInitializedFollows = false;
			this.follows.Clear();
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_FOLLOW_COUNT, new Dictionary<string, object>(), 30));
		}

		public bool IsInitialized()
		{
			return this.isInitialized;
		}

		public bool IsInitializedFollows()
		{
			return this.isInitializedFollows;
		}

		public void Kill()
		{
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			this.follows.Clear();
			this.isInitialized = false;
			this.isInitializedFollows = false;
		}

		public void GetFollowAllFromServer()
		{
			this.isInitializedFollows = false;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_FOLLOW_LIST, new Dictionary<string, object>(), 30));
		}

		/// <summary>Followed players by player id, as of the last GetFollowAllFromServer.</summary>
		public Dictionary<int, OtherPlayer> GetFollows()
		{
			return this.follows;
		}

		/// <summary>Keeps the counts and the list in step with a follow change made here.</summary>
		public void ChangeFollow(OtherPlayer _otherPlayer, bool _follow)
		{
			if (_follow)
			{
				this.countFollow++;
				// Indexer assignment rather than Add, so following a player already listed
				// replaces the entry instead of throwing; the count still rises.
				this.follows[_otherPlayer.playerId] = _otherPlayer;
			}
			else
			{
				// Clamped so the count never drops below zero: 0 stays 0.
				this.countFollow = System.Math.Max(0, this.countFollow - 1);
				this.follows.Remove(_otherPlayer.playerId);
			}
		}

		[PacketDispatch(PACKET_FOLLOW_COUNT)]
		public PacketResult ReceiveFollowCount(IMessage _msg)
		{
			if (_msg.IsStateOK)
			{
				Dictionary<string, object> data = _msg.MessageData;
				// Each count changes only when its key is present; a missing key keeps the old
				// value.
				if (data.ContainsKey("follow_count")) { this.countFollow = data["follow_count"].ToInt(); }
				if (data.ContainsKey("follower_count")) { this.countFollower = data["follower_count"].ToInt(); }
				if (data.ContainsKey("follow_limit")) { this.limitFollow = data["follow_limit"].ToInt(); }
			}
			// Set on every reply so start-up goes on even when the counts could not be read.
			this.isInitialized = true;
			return _msg.IsStateOK ? PacketResult.SUCCESS : PacketResult.POPUP_FAILURE;
		}

		[PacketDispatch(PACKET_FOLLOW_LIST)]
		public PacketResult ReceiveFollowList(IMessage _msg)
		{
			// A new map replaces the old one, so a failed reply leaves the list empty, while maps
			// handed out earlier by GetFollows keep the old entries.
			this.follows = new Dictionary<int, OtherPlayer>();
			if (_msg.IsStateOK && _msg.MessageData.ContainsKey("follows"))
			{
				// The follows value is turned back into a string and parsed with SimpleJSON, and
				// each element becomes one OtherPlayer.
				SimpleJSON.JSONNode list = SimpleJSON.JSON.Parse(_msg.MessageData["follows"].ToString());
				for (int i = 0; list != null && i < list.Count; i++)
				{
					OtherPlayer player = new OtherPlayer(list[i]);
					this.follows[player.playerId] = player;
				}
				// The count follows the parsed list and overrides the value from the count reply.
				this.countFollow = this.follows.Count;
			}
			// Set on failure too, so a waiting caller goes on with an empty list.
			this.isInitializedFollows = true;
			return _msg.IsStateOK ? PacketResult.SUCCESS : PacketResult.POPUP_FAILURE;
		}
	}
}
