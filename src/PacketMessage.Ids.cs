namespace Saga
{
	/// <summary>
	/// The packet ids that callers name through PacketMessage, and the common state codes.
	/// </summary>
	public partial class PacketMessage
	{
		public static class Api
		{
			public const int GET_SERVER_TIME = 9;
			public const int GET_PLAYER_INFO = 201;
			public const int RECOVER_STAMINA_FOR_FREE_VIDEO_END = 210;
			public const int GET_INFO_LATEST = 211;
			public const int SET_INFO_LATEST = 212;
			public const int SCOUT_GET_GACHA_INFO = 702;
			public const int GET_RENTAL_REWARD_NOTICE = 1307;
			public const int INBOX_LIST = 1501;
			public const int GET_ACHIEVEMENT_LIST = 2602;
			public const int GAME_ADVERTISEMENT_INFO = 2701;
		}

		public static class TYPE
		{
			public const int CHARACTER_LIST = 301;
			public const int GAME_ITEM_ITEM_LIST = 501;
			public const int GAME_ITEM_ITEM = 504;
			public const int GAME_ITEM_ORB_DETAIL = 506;
			public const int EQUIPMENT_LIST = 1702;
		}

		public static class RequestType
		{
			public const int SUPER_USER_PLAYER_MODIFY = 100011;
		}

		/// <summary>
		/// State codes of a reply: SUCCESS is the OK state; TUTORIAL answers a request for a
		/// feature that the tutorial has not opened yet.
		/// </summary>
		public enum Common
		{
			SUCCESS = 1,
			TUTORIAL = 30,
		}
	}
}
