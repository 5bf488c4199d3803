namespace Saga
{
	public class EquipmentConst
	{
		/// <summary>
		/// Name of the text resource that holds equipment strings.
		/// </summary>
		public const string	RESOURCE_TEXT	= "equipment";

		/// <summary>
		/// Keys for persisting the equipment list sort field and direction between sessions.
		/// </summary>
		public const string PREFS_EQUIP_SORT_ORDERFIELD_KEY = "prefs_equip_sort_orderfield_key";
		public const string PREFS_EQUIP_SORT_ORDER_KEY      = "prefs_equip_sort_order_key";

		/// <summary>
		/// Equipment types (Equipment.equipmentType).
		/// </summary>
		public const int EQUIPMENT_CATEGORY_GEAR		= 1;
		public const int EQUIPMENT_CATEGORY_ACCESSORY	= 2;

		/// <summary>
		/// Material types (Equipment.materialType): equipment that is only worth its exp, only
		/// used to evolve, or only used to raise the skill level.
		/// </summary>
		public const int MATERIAL_TYPE_ENHANCE		= 1;
		public const int MATERIAL_TYPE_EVOLUTION	= 2;
		public const int MATERIAL_TYPE_SKILL_UP		= 3;

		/// <summary>
		/// Most equipment that one sell or one enhancement takes at once.
		/// </summary>
		public const int MAX_COUNT_MASS_SELL		= 20;
		public const int MAX_COUNT_MASS_ENHANCE		= 10;
	}
}
