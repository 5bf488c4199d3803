/*
 * Registers its own packet handler when created and asks for the daily arena reward rank on
 * CheckStart. IsCompleted is set on any reply, whatever its content, so callers can poll it, and
 * Dispose unregisters the handler.
 */
using System;

namespace Saga
{
	public class GameArenaDailyChecker : IDisposable
	{
		SessionBase.EventHandler packetDispatchHandler;
		public bool IsCompleted { get; private set; }

		public GameArenaDailyChecker()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler<GameArenaDailyChecker>(this);
			Network.Instance.RegisterPacketHandler (packetDispatchHandler);
			IsCompleted = false;
		}

		public void Dispose()
		{
			// Clearing the handler makes a second Dispose do nothing.
			if (packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
				packetDispatchHandler = null;
			}
		}

		public void CheckStart()
		{
			IsCompleted = false;
			RequestArenaDailyRewards();
		}

		void RequestArenaDailyRewards()
		{
			Network.Instance.GameServer.Send2( PacketMessage.Create((ushort)HttpStatusCodePlus.ARENA_DAILY_REWARD_RANK));
		}

		[PacketDispatch(HttpStatusCodePlus.ARENA_DAILY_REWARD_RANK)]
		public PacketResult ReceiveArenaDailyRewards(IMessage _msg)
		{
			IsCompleted = true;
			return PacketResult.SUCCESS;
		}
	}
}
