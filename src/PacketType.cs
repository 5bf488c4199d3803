namespace Saga
{
	/// <summary>
	/// Packet ids of the requests sent with these names. A request and its reply share the id, so
	/// each value is also the one its [PacketDispatch] handler listens on.
	/// </summary>
	public static class PacketType
	{
		/// <summary>Quest map of a chapter; the reply carries "map".</summary>
		public const int GET_MAP = 601;
		/// <summary>Detail of one quest; the reply carries "quest".</summary>
		public const int GET_QUEST_INFO = 602;

		/// <summary>Characters that have their own quests; the reply carries "character_quest_list".</summary>
		public const int GET_CHARACTER_QUEST_INFO_LIST = 2501;
		/// <summary>Quest map of one character; the reply carries "map".</summary>
		public const int GET_CHARACTER_QUEST_MAPS = 2502;

		/// <summary>Enhances equipment with materials; the reply may carry "success_type" and "success_rate".</summary>
		public const int ENHANCE_EQUIPMENT = 1703;
		/// <summary>Evolves equipment with materials.</summary>
		public const int EVOLUTION_EQUIPMENT = 1704;
		/// <summary>Preview of an enhancement; the reply carries "enhanced_equipment" and "skill_level_up_rate".</summary>
		public const int GET_EQUIPMENT_ENHANCEMENT_INFO = 1705;
		/// <summary>Sells equipment by sequence ids.</summary>
		public const int SELL_EQUIPMENTS = 1706;
		/// <summary>Toggles the favourite flag of equipment.</summary>
		public const int FAVORITE_EQUIPMENT = 1707;
		/// <summary>Preview of an evolution; the reply carries "evolved_equipment" and "evolution_cost".</summary>
		public const int GET_EQUIPMENT_EVOLUTION_INFO = 1708;
		/// <summary>Cost of the next capacity extension; the reply carries "num" and "cost".</summary>
		public const int GET_CAPACITY_EXTEND_INFO = 1709;
		/// <summary>Extends the equipment capacity.</summary>
		public const int CAPACITY_EXTEND = 1710;

		/// <summary>Cancels a co-op battle reservation on the co-op battle server.</summary>
		public const int RESERVE_CANCEL = 5004;
		/// <summary>Fixes the party of a co-op battle reservation on the co-op battle server.</summary>
		public const int CONNECT_BATTLE_FIXED = 5005;
	}
}
