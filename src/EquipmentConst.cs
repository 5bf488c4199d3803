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
	}
}
