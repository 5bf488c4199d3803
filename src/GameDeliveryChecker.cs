/*
 * Requests the advertisement info once during game-data setup and reports readiness. The reply's
 * content is ignored: its arrival alone sets the flag that the setup loop polls.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// ゲーム内の外部配信情報をまとめる
	/// </summary>
	public class GameDeliveryChecker : GameManager.IStateChange
	{
		private bool isChecked;

		private SessionBase.EventHandler packetDispatchHandler;

		public GameDeliveryChecker()
		{
		}

		public void Initialize()
		{
			isChecked = false;
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			// The request goes out only after the handler is registered, so the reply has a
			// handler to reach.
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.GAME_ADVERTISEMENT_INFO, new Dictionary<string, object>()));
		}

		public bool IsInitialized()
		{
			return isChecked;
		}

		[PacketDispatch(PacketMessage.Api.GAME_ADVERTISEMENT_INFO)]
		public PacketResult ReceiveDelivery(IMessage _msg)
		{
			isChecked = true;
			// Unregistering here makes the handler one-shot, and Initialize registers it again for
			// another round.
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			return PacketResult.SUCCESS;
		}

		public void Kill()
		{
		}
	}
}
