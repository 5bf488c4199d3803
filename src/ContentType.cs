namespace Saga
{
	/// <summary>
	/// Content types of rewards and costs, with the wire values of CommonConst.CONTENT_TYPE_*.
	/// </summary>
	public enum ContentType
	{
		Mana = CommonConst.CONTENT_TYPE_MANA,
		Gem = CommonConst.CONTENT_TYPE_GEM,
		Item = CommonConst.CONTENT_TYPE_ITEM,
		ITEM = CommonConst.CONTENT_TYPE_ITEM,
		CHARACTER = CommonConst.CONTENT_TYPE_CHARACTER,
		EQUIPMENT = CommonConst.CONTENT_TYPE_EQUIPMENT,
	}
}
