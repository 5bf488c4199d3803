namespace Saga
{
	/// <summary>
	/// Content types of the co-op battle reward items ("content_type" of "reward_items"). Other
	/// content types are shown as token icons.
	/// </summary>
	public enum REWARD_TYPE
	{
		/// <summary>
		/// An item ("item_id" is the item id), the content type CommonConst.CONTENT_TYPE_ITEM.
		/// </summary>
		ITEM = 3,

		/// <summary>
		/// An equipment ("item_id" is the equipment id, with an optional "star"), the content type
		/// CommonConst.CONTENT_TYPE_EQUIPMENT.
		/// </summary>
		EQUIPMENT = 8,
	}
}
