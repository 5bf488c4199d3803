/*
 * Registers a packet handler when created and asks the game server for the arena reward notice.
 * The arena reward badge is turned on only when the reply carries a positive notice. IsCompleted
 * becomes true on every reply path, so callers can poll it.
 */
using System;

namespace Saga
{
	public class GameArenaRewardChecker : IDisposable
	{
		SessionBase.EventHandler packetDispatchHandler;
		public bool IsCompleted { get; private set; }

		public GameArenaRewardChecker()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler<GameArenaRewardChecker>(this);
			Network.Instance.RegisterPacketHandler (packetDispatchHandler);
			IsCompleted = false;
		}

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		}

		public void CheckStart()
		{
			IsCompleted = false;
			RequestGetArenaRewardNotice();

			// The badge is cleared as the request goes out, so it comes back only if this reply
			// sets it again.
			GameManager.GetGameAnnounce().EnableOperationArenaReward = false;
		}

		void RequestGetArenaRewardNotice()
		{
			Network.Instance.GameServer.Send2( PacketMessage.Create((ushort)HttpStatusCodePlus.ARENA_GET_NOTICE));
		}

		[PacketDispatch(HttpStatusCodePlus.ARENA_GET_NOTICE)]
		public PacketResult ResponseGetArenaRewardNotice(IMessage _msg)
		{
			// No content, an error state or a missing notice all end complete with the badge left
			// off.
			if (_msg.StateCode == (int)HttpStatusCode.NO_CONTENT)
			{
				IsCompleted = true;
				return PacketResult.SUCCESS;
			}
			
			if (!_msg.IsStateOK)
			{
				IsCompleted = true;
				return PacketResult.SUCCESS;
			}

			if (_msg.MessageData.ContainsKey("notice"))
			{
				int notice = _msg.MessageData["notice"].ToInt();
				// Only a positive count turns the badge on; zero or a negative value leaves it
				// off.
				if (0 < notice)
				{
					GameManager.GetGameAnnounce().EnableOperationArenaReward = true;
				}
			}

            IsCompleted = true;
			return PacketResult.SUCCESS;
		}
	}
}
