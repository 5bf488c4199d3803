namespace Saga
{
	/// <summary>
	/// State codes of the name (202) and comment (203) change replies. They are compared with
	/// IMessage.StateCode, so they are int constants.
	/// </summary>
	public static class MessageState
	{
		public const int OK = 1;
		public const int NG_CHARACTER_LIMIT_NAME = 2021;
		public const int NG_CONTAIN_NGWORDS = 2022;
		public const int ERROR_ALERADY_USING_NAME = 2023;
		public const int INVALID_CHAR = 2024;
		public const int SPACE_ONLY = 2025;
		public const int NG_CHARACTER_LIMIT_COMMENT = 2031;
		public const int NG_CONTAIN_NGWORDS_COMMENT = 2032;
		public const int ERROR_ALERADY_USING_COMMENT = 2033;
		public const int INVALID_CHAR_COMMENT = 2034;
	}
}
