namespace Constants
{
	/// <summary>
	/// Content types of what a shop refresh costs; the values are the server's content type ids.
	/// </summary>
	public enum ITEM_CATEGORY
	{
		MANA = Saga.CommonConst.CONTENT_TYPE_MANA,
		GEM = Saga.CommonConst.CONTENT_TYPE_GEM,
		TOKEN = Saga.CommonConst.CONTENT_TYPE_TOKEN,
		STAMINA = Saga.CommonConst.CONTENT_TYPE_STAMINA,
	}
}
