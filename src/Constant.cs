namespace Saga.Constant
{
	/// <summary>
	/// Keys of the packet data that the sessions write and read.
	/// </summary>
	public static class DataKey
	{
		public const string PACKET_TYPE = "packet_type";
		public const string STATE_CODE = "state_code";
		public const string ACCOUNT_ID = "account_id";
		public const string PLATFORM_ID = "platform_id";
		public const string VERSION = "version";
		public const string DEBUG_USE_ADMIN_ASSETS = "debug_use_admin_assets";
		public const string SERVER_TYPE = "server_type";
		public const string ERROR_CODE = "error_code";
		public const string MESSAGE = "message";
		public const string EXCEPTION = "exception";
		public const string CLIENT_ERROR = "client_error";
	}

	/// <summary>
	/// Names of the text tables (I18n files).
	/// </summary>
	public static class TableName
	{
		public const string ERROR = "error";
	}

	/// <summary>
	/// Keys of the saved settings (EncryptedPlayerPrefs).
	/// </summary>
	public static class PlayerPrefsKeyName
	{
		public const string ENC_ACCOUNT_ID = EncryptedPlayerPrefs.KEY_ENC_ACCOUNT_ID;
	}

	/// <summary>
	/// Packet ids of the shop requests.
	/// </summary>
	public enum PacketType
	{
		ITEM_SELL_BY_IDS = 505,
		SHOP_TAB = 801,
		SHOP_INFO = 802,
		SHOP_RESET = 803,
		SHOP_BUY = 804,
	}

	/// <summary>
	/// Kinds of quest on the exploration map (the "type" of a quest).
	/// </summary>
	public enum ExploreQuestType
	{
		BATTLE = 1,
		BOSS = 2,
	}
}
