/*
 * Sends equipment requests to the game server and handles the replies in methods marked with
 * PacketDispatch. Each send sets waiting, and each reply clears it, stores the state code and, on
 * success, fills the result fields or updates GameManager's equipment holder. Callers poll waiting
 * and then read state and those fields. processingIds holds the ids from the last sell, enhance or
 * evolve request, and the matching reply removes them from the holder. The constructor registers
 * the handler with Network and the instance with SceneManager, and Dispose unregisters the
 * handler.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	public class EquipmentRequester : IDisposable
	{
		public EquipmentRequester()
		{
			// The handler is kept so Dispose can unregister the same one that was registered.
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);

			SceneManager.Instance.SetDisposable(this);
			processingIds = new List<long>();
			waiting = false;
		}

		/// <summary>
		/// State code of the last reply; it keeps its old value while a request is pending.
		/// </summary>
		public int state { get; private set; }
		public bool waiting { get; private set; }

		/// <summary>
		/// The caller's list itself is stored, so changes the caller makes before the reply alter
		/// which ids are removed.
		/// </summary>
		protected List<long> processingIds = new List<long>();

		public void SellEquipments(List<long> _sequenceIds)
		{
			processingIds = new List<long>();
			processingIds = _sequenceIds;
			waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.SELL_EQUIPMENTS, new Dictionary<string, object>() { { "sequence_ids", _sequenceIds } }));
		}

		[PacketDispatch(PacketType.SELL_EQUIPMENTS)]
		public PacketResult ReceivedSellEquipments(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				GameManager.Instance.equipmentHolder.Remove(processingIds);
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Preview of the equipment after enhancement or evolution; null while a preview request is
		/// pending or after a failed one.
		/// </summary>
		public Equipment tempEquipment;
		public int evolutionCost;
		public int skillLevelUpRate;
		public void GetEnhancementInfo(long _sequenceId, List<long> _materialSequenceIds)
		{
			processingIds = new List<long>();
			processingIds = _materialSequenceIds;
			waiting = true;
			tempEquipment = null;
			skillLevelUpRate = 0;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.GET_EQUIPMENT_ENHANCEMENT_INFO, new Dictionary<string, object>() { { "sequence_id", _sequenceId }, { "material_sequence_ids", _materialSequenceIds } }));
		}

		[PacketDispatch(PacketType.GET_EQUIPMENT_ENHANCEMENT_INFO)]
		public PacketResult ReceivedEnhancementInfo(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				// The nested object is turned back into JSON text and parsed into a dictionary for
				// Equipment.Create; only a preview is built, and the holder is not changed.
				Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_msg.MessageData["enhanced_equipment"].ToString());
				tempEquipment = Equipment.Create(dict);
				skillLevelUpRate = ((object)_msg.MessageData["skill_level_up_rate"]).ToInt();
			}
			return PacketResult.SUCCESS;
		}

		public void GetEvolutionInfo(long _sequenceId)
		{
			waiting = true;
			tempEquipment = null;
			evolutionCost = 0;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.GET_EQUIPMENT_EVOLUTION_INFO, new Dictionary<string, object>() { { "sequence_id", _sequenceId } }));
		}

		[PacketDispatch(PacketType.GET_EQUIPMENT_EVOLUTION_INFO)]
		public PacketResult ReceivedEvolutionInfo(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_msg.MessageData["evolved_equipment"].ToString());
				tempEquipment = Equipment.Create(dict);
				evolutionCost = ((object)_msg.MessageData["evolution_cost"]).ToInt();
			}
			return PacketResult.SUCCESS;
		}

		public BlacksmithConst.BonusRate bonusResult = BlacksmithConst.BonusRate.NORMAL;
		public int successRate = 100;
		public void EnhanceEquipment(long _sequenceId, List<long> _materialSequenceIds)
		{
			processingIds = new List<long>();
			processingIds = _materialSequenceIds;
			// Defaults are restored first, so a reply without success_type or success_rate leaves
			// NORMAL and 100.
			bonusResult = BlacksmithConst.BonusRate.NORMAL;
			successRate = 100;
			waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.ENHANCE_EQUIPMENT, new Dictionary<string, object>() { { "sequence_id", _sequenceId }, { "material_sequence_ids", _materialSequenceIds } }));
		}

		[PacketDispatch(PacketType.ENHANCE_EQUIPMENT)]
		public PacketResult ReceivedEnhanceEquipment(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				// The holder takes the updated equipment from the reply before the material ids
				// are removed.
				GameManager.Instance.equipmentHolder.ReceiveEquipmentList(_msg);
				if (_msg.MessageData.ContainsKey("success_type"))
				{
					bonusResult = (BlacksmithConst.BonusRate)(_msg.MessageData["success_type"]).ToInt();
				}
				if (_msg.MessageData.ContainsKey("success_rate"))
				{
					successRate = (_msg.MessageData["success_rate"]).ToInt();
				}
				GameManager.Instance.equipmentHolder.Remove(processingIds);
			}
			return PacketResult.SUCCESS;
		}

		public void EvolutionEquipment(long _sequenceId, List<long> _materialSequenceIds)
		{
			processingIds = new List<long>();
			processingIds = _materialSequenceIds;
			waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.EVOLUTION_EQUIPMENT, new Dictionary<string, object>() { { "sequence_id", _sequenceId }, { "material_sequence_ids", _materialSequenceIds } }));
		}

		[PacketDispatch(PacketType.EVOLUTION_EQUIPMENT)]
		public PacketResult ReceivedEvolutioneEquipment(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				GameManager.Instance.equipmentHolder.ReceiveEquipmentList(_msg);
				GameManager.Instance.equipmentHolder.Remove(processingIds);
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Called only after a successful favourite reply, once the holder is updated.
		/// </summary>
		public Action favoriteCallback;
		public void FavoriteEquipment(Equipment _equipment)
		{
			waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.FAVORITE_EQUIPMENT, new Dictionary<string, object>() { { "sequence_id", _equipment.id }, { "equipment_id", _equipment.equipmentId } }));
		}

		[PacketDispatch(PacketType.FAVORITE_EQUIPMENT)]
		public PacketResult ReceivedFavoriteEquipment(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				GameManager.Instance.equipmentHolder.ReceiveEquipmentList(_msg);

				if (favoriteCallback != null)
					favoriteCallback();
			}
			return PacketResult.SUCCESS;
		}

		public Dictionary<string, int> capacityExtendInfo { get; private set; }
		public void GetCapacityExtendInfo()
		{
			waiting = true;
			// Stays null until an OK reply arrives, so it is still null after a failed one.
			capacityExtendInfo = null;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.GET_CAPACITY_EXTEND_INFO, null));
		}

		[PacketDispatch(PacketType.GET_CAPACITY_EXTEND_INFO)]
		public PacketResult ReceivedGetCapacityExtendInfoInfo(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
				capacityExtendInfo = new Dictionary<string, int>() {
					{ "num", (_msg.MessageData["num"]).ToInt() },
					{ "cost", (_msg.MessageData["cost"]).ToInt() },
				};
			}
			return PacketResult.SUCCESS;
		}

		public void CapacityExtend()
		{
			LoadingManager.Instance.ShowLoading(1.0f);
			waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.CAPACITY_EXTEND, null));
		}

		[PacketDispatch(PacketType.CAPACITY_EXTEND)]
		public PacketResult ReceivedCapacityExtend(IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			if (_msg.IsStateOK == true)
			{
			}
			// The loading overlay shown by CapacityExtend is hidden whatever the state code.
			LoadingManager.Instance.HideLoading();
			return PacketResult.SUCCESS;
		}

		private SessionBase.EventHandler packetDispatchHandler;

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			packetDispatchHandler = null;
		}
	}
}
