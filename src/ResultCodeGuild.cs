namespace Saga
{
	/// <summary>
	/// State codes of the guild replies that the guild screen tells apart. 1 is success, as in
	/// every guild handler; 1904 is the full-guild code that the approval reply also uses.
	/// </summary>
	public static class ResultCodeGuild
	{
		/// <summary>The request went through.</summary>
		public const int ALL_KINDS_OF_SUCCESS = 1;

		/// <summary>The guild no longer exists (broken up).</summary>
		public const int ALREADY_DELETED = 1901;

		/// <summary>The player still belongs to a guild and has to leave it first.</summary>
		public const int LEFT = 1902;

		/// <summary>A join request of the player is already pending.</summary>
		public const int ALREADY_ENROLLED = 1903;

		/// <summary>The guild has no free place.</summary>
		public const int MAX_MEMBERS = 1904;

		/// <summary>The player has reached the number of pending join requests.</summary>
		public const int MAX_JOINED = 1905;
	}
}
