using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Crusade data.
	/// </summary>
	public class CrusadeModel
	{
		/// <summary>
		/// One crusade opponent: the opposing player, the characters to beat and whether the
		/// battle against them is lost.
		/// </summary>
		public class CrusadeBattle
		{
			public OtherPlayer player;
			public List<Character> enemys = new List<Character>();
			public bool isDefeat;
		}
	}
}
