namespace Saga
{
	/// <summary>
	/// Values the server sends as plain numbers.
	/// </summary>
	public class DefineData
	{
		/// <summary>content_type of a present (the content types of every reward).</summary>
		public enum STASH_CONTENT_TYPE
		{
			MANA = 1,
			GEM = 2,
			ITEM = 3,
			CHARACTER = 4,
			TOKEN = 5,
			STAMINA = 6,
			ACHIEVEMENT_EXP = 7,
			EQUIPMOENT = 8,
		}
	}
}
