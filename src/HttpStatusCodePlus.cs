namespace Saga
{
	/// <summary>
	/// Packet ids of the arena notices and the account-id link, named as status codes; they are
	/// constants because they stand in attributes.
	/// </summary>
	public static class HttpStatusCodePlus
	{
		public const int ARENA_GET_NOTICE = 1811;
		public const int ARENA_DAILY_REWARD_RANK = 1813;
		public const int ATEAMID_GET_TOKEN = 2101;
		public const int ATEAMID_CHECK_TOKEN = 2102;
		public const int ATEAMID_REGIST_USER = 2103;
		public const int ATEAMID_SYNC_USER = 2104;
	}
}
