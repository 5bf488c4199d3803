namespace Saga
{
	/// <summary>
	/// Possession limits checked before something is received or bought: gems, mana and stamina
	/// against the common master's caps, equipment against the player's capacity, items against
	/// their maximum amount.
	/// </summary>
	public static class LimitChecker
	{
		/// <summary>True when the equipment box is full.</summary>
		public static bool IsEquipmentLimit()
		{
			return GameManager.Instance.equipmentHolder.Gets().Count >= GameManager.GetPlayer().equipmentMax;
		}

		/// <summary>True when the player's stamina is already at its cap.</summary>
		public static bool IsStaminaLimit()
		{
			return GameManager.GetPlayer().stamina >= GameManager.Instance.master.CommonMaster.Data.STAMINA_LIMIT;
		}

		/// <summary>True when receiving that many gems would go over the cap.</summary>
		public static bool WillGemLimit(int _amount)
		{
			return GameManager.GetPlayer().gem + _amount > GameManager.Instance.master.CommonMaster.Data.GEM_LIMIT;
		}

		/// <summary>True when buying the item would go over the cap of what it gives.</summary>
		public static bool IsShopItemLimit(ShopItem _item)
		{
			Player player = GameManager.GetPlayer();
			CommonMaster.MasterData limits = GameManager.Instance.master.CommonMaster.Data;
			switch (_item.contentType)
			{
				case CommonConst.CONTENT_TYPE_MANA:
					return player.mana + _item.contentAmount > limits.MANA_LIMIT;
				case CommonConst.CONTENT_TYPE_GEM:
					return WillGemLimit(_item.contentAmount);
				case CommonConst.CONTENT_TYPE_STAMINA:
					return player.stamina + _item.contentAmount > limits.STAMINA_LIMIT;
				case CommonConst.CONTENT_TYPE_EQUIPMENT:
					return IsEquipmentLimit();
				case CommonConst.CONTENT_TYPE_ITEM:
					// An item never held has no maximum yet: ItemHolder.Get makes it with 0.
					Item item = GameManager.Instance.itemHolder.Get(_item.contentId);
					return item.maxAmount > 0 && item.amount + _item.contentAmount > item.maxAmount;
			}
			return false;
		}
	}
}
