namespace Saga
{
	/// <summary>
	/// Limits of the player's own texts.
	/// </summary>
	public static class PlayerConst
	{
		public const int CHARACTER_NAME_MAX = 10;
		public const int COMMENT_MAX = 40;
	}
}
