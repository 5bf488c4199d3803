/*
 * Keeps the latest arena, total power, guild and rookie power boards as RankingData objects that
 * screens read through the getters. The handler registered in the constructor routes each reply by
 * its PacketDispatch number to the matching Receive method, which fills whichever board object the
 * field holds when the reply arrives. A request replaces the field with a new object, so a caller
 * holding a board from before the request keeps that old object and should call the getter again.
 * Reset runs on construction, Initialize and Kill, so the getters never return null.
 */
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// The four ranking boards. Each GetXxxFromServer starts a fresh board (IsInitialized false)
	/// and sends its request; the reply fills it through RankingData.SetData.
	/// Packets (no payload): 2001 RANKING_GET_ARENA, 2002 RANKING_GET_TOTAL_POWER,
	/// 2003 RANKING_GET_GUILD, 2004 RANKING_GET_ROOKIE_POWER. Reply keys: see RankingData
	/// (ranking, my_ranking, my_total_power, arena_group_no, next_updatetime).
	/// </summary>
	public class RankingHolder : GameManager.IStateChange
	{
		/// <summary>
		/// Each constant is both the type of the request sent and the PacketDispatch key of its
		/// reply handler, which keeps request and reply paired.
		/// </summary>
		public const int PACKET_ARENA = 2001;
		public const int PACKET_TOTAL_POWER = 2002;
		public const int PACKET_GUILD = 2003;
		public const int PACKET_ROOKIE_POWER = 2004;

		private SessionBase.EventHandler packetDispatchHandler;
		private RankingData<OtherPlayerRanking> arena;
		private RankingData<OtherPlayerRanking> totalPower;
		private RankingData<GuildRanking> guild;
		private RankingData<OtherPlayerRanking> rookiePower;

		public RankingHolder()
		{
			// Stored in a field because Kill must unregister the same handler object that was
			// registered here.
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			this.Reset();
		}

		public void Initialize()
		{
			this.Reset();
		}

		public void Kill()
		{
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			this.Reset();
		}

		private void Reset()
		{
			this.arena = new RankingData<OtherPlayerRanking>();
			this.totalPower = new RankingData<OtherPlayerRanking>();
			this.guild = new RankingData<GuildRanking>();
			this.rookiePower = new RankingData<OtherPlayerRanking>();
		}

		public RankingData<OtherPlayerRanking> GetArena() { return this.arena; }
		public RankingData<OtherPlayerRanking> GetTotalPower() { return this.totalPower; }
		public RankingData<GuildRanking> GetGuild() { return this.guild; }
		public RankingData<OtherPlayerRanking> GetRookiePower() { return this.rookiePower; }

		/// <summary>
		/// There is one board object per kind, and a reply always fills the one current when it
		/// arrives.
		/// </summary>
		public void GetArenaFromServer()
		{
			this.arena = new RankingData<OtherPlayerRanking>();
			this.Send(PACKET_ARENA);
		}

		public void GetTotalPowerFromServer()
		{
			this.totalPower = new RankingData<OtherPlayerRanking>();
			this.Send(PACKET_TOTAL_POWER);
		}

		public void GetGuildFromServer()
		{
			this.guild = new RankingData<GuildRanking>();
			this.Send(PACKET_GUILD);
		}

		public void GetRookiePowerFromServer()
		{
			this.rookiePower = new RankingData<OtherPlayerRanking>();
			this.Send(PACKET_ROOKIE_POWER);
		}

		private void Send(int _packetType)
		{
			// The request carries an empty dictionary as its payload.
			Network.Instance.GameServer.Send2(PacketMessage.Create(_packetType, new Dictionary<string, object>(), 30));
		}

		// Every reply marks its board as loaded (RankingData.SetData), so a failed request does
		// not leave the ranking screen waiting.
		[PacketDispatch(PACKET_ARENA)]
		public PacketResult ReceiveArena(IMessage _msg)
		{
			this.arena.SetData(_msg.MessageData, _msg.StateCode);
			// SUCCESS is returned whatever the StateCode, which SetData receives to judge the
			// reply itself.
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(PACKET_TOTAL_POWER)]
		public PacketResult ReceiveTotalPower(IMessage _msg)
		{
			this.totalPower.SetData(_msg.MessageData, _msg.StateCode);
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(PACKET_GUILD)]
		public PacketResult ReceiveGuild(IMessage _msg)
		{
			this.guild.SetData(_msg.MessageData, _msg.StateCode);
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(PACKET_ROOKIE_POWER)]
		public PacketResult ReceiveRookiePower(IMessage _msg)
		{
			this.rookiePower.SetData(_msg.MessageData, _msg.StateCode);
			return PacketResult.SUCCESS;
		}
	}
}
