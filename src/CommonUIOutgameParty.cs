namespace Saga
{
	/// <summary>
	/// Party ids of the parties kept outside battle.
	/// </summary>
	public static class CommonUIOutgameParty
	{
		public enum PartyType
		{
			/// <summary>アリーナ</summary>
			ARENA = CommonConst.PARTY_ID_ARENA,
		}
	}
}
