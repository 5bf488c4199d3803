namespace Saga
{
	/// <summary>
	/// Party ids as the server numbers them (PartyHolder.InitializeWithType, OtherPlayer.parties).
	/// </summary>
	public class HeroConst
	{
		public enum PartyCategory
		{
			/// <summary>The main party (quests), also shown on the home screen.</summary>
			HOME = 1,
			ARENA = 5,
		}
	}
}
