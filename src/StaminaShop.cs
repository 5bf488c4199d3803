using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Stamina recovery for gems. Creating it asks the server for the price and the amount
	/// recovered (210); ChargeStamina buys one recovery (209). The player's new stamina and gems
	/// come with the reply and are applied by the game manager.
	/// </summary>
	public class StaminaShop
	{
		private SessionBase.EventHandler packetDispatchHandler;

		/// <summary>True once the price and amount have arrived.</summary>
		public bool initilized { get; private set; }

		/// <summary>True while a purchase is waiting for its reply.</summary>
		public bool waiting { get; private set; }

		/// <summary>State code of the last reply.</summary>
		public int state { get; private set; }

		/// <summary>Gems one recovery costs.</summary>
		public int price { get; private set; }

		/// <summary>Stamina one recovery gives.</summary>
		public int recoverStaminaNum { get; private set; }

		public StaminaShop()
		{
			this.Register();
			Network.Instance.GameServer.Send2(PacketMessage.Create(210, new Dictionary<string, object>(), 30));
		}

		/// <summary>
		/// Buys one recovery; waiting stays true until the reply.
		/// </summary>
		public void ChargeStamina()
		{
			this.waiting = true;
			this.Register();
			Network.Instance.GameServer.Send2(PacketMessage.Create(209, new Dictionary<string, object>(), 30));
		}

		[PacketDispatch(210)]
		public PacketResult ReceivedRecoveryStaminaInfo(IMessage _msg)
		{
			this.Unregister();
			this.state = _msg.StateCode;
			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}
			Dictionary<string, object> data = _msg.MessageData;
			if (data.ContainsKey("price"))
			{
				this.price = data["price"].ToInt();
			}
			if (data.ContainsKey("recover_stamina_num"))
			{
				this.recoverStaminaNum = data["recover_stamina_num"].ToInt();
			}
			this.initilized = true;
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(209)]
		public PacketResult ReceivedRecoveryStamina(IMessage _msg)
		{
			this.Unregister();
			this.state = _msg.StateCode;
			this.waiting = false;
			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}
			return PacketResult.SUCCESS;
		}

		private void Register()
		{
			if (this.packetDispatchHandler != null)
			{
				return;
			}
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
		}

		private void Unregister()
		{
			if (this.packetDispatchHandler == null)
			{
				return;
			}
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			this.packetDispatchHandler = null;
		}
	}
}
