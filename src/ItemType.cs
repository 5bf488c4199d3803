namespace Saga
{
	/// <summary>
	/// Content types of icons, as ItemHelper.CreateIcon takes them.
	/// </summary>
	public static class ItemType
	{
		/// <summary>An exchange token; the content id is its token id.</summary>
		public const int EXCHANGE_TOKEN = CommonConst.CONTENT_TYPE_TOKEN;
	}
}
