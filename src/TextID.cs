namespace Saga
{
	/// <summary>
	/// Ids of texts looked up by timing.
	/// </summary>
	public static class TextID
	{
		/// <summary>
		/// Timings of a character's battle lines (the keys of its battleSerif data) that the
		/// character model raises itself. The wave lines use 1 to 8, a full skill gauge 13, a full
		/// ultimate gauge 15 and a defeated enemy 18.
		/// </summary>
		public enum CharaSerifType
		{
			/// <summary>ピンチ</summary>
			Danger = 9,
			/// <summary>回復された</summary>
			Healed = 10,
			/// <summary>撃破された</summary>
			Defeat = 11,
		}
	}
}
