// Stands in for the game server's state of each player's arena and crusade battles: the
// arena ranking and the battle in progress (Handlers/ArenaBattleHandlers.cs), the crusade progress
// and its clear key (Handlers/CrusadeBattleHandlers.cs).
namespace GameServer
{
	/// <summary>A player's arena standing (the arena board of Social lists the seeded players).</summary>
	public sealed partial class Player
	{
		/// <summary>The player's arena ranking; 0 before a first win.</summary>
		public int ArenaRanking { get; set; }

		/// <summary>The best arena ranking so far; 0 before a first win.</summary>
		public int ArenaBestRanking { get; set; }

		public int ArenaWinningCount { get; set; }

		/// <summary>The local date (yyyy-MM-dd) of the last daily arena reward; null: never.</summary>
		public string ArenaRewardDate { get; set; }

		/// <summary>The arena battle started and not ended yet, or null.</summary>
		public ArenaRun CurrentArena { get; set; }
	}

	/// <summary>An arena battle between its start (1803) and its end (1804).</summary>
	public sealed class ArenaRun
	{
		public int RivalId { get; set; }

		public int RivalRanking { get; set; }

		/// <summary>The clear key the client must send back in 1804.</summary>
		public string Key { get; set; }
	}

	/// <summary>A player's crusade progress (the crusade battles).</summary>
	public sealed partial class Player
	{
		/// <summary>The crusade stage to fight next, from 1.</summary>
		public int CrusadeProgress { get; set; } = 1;

		/// <summary>The clear key of the crusade battle started and not ended yet, or null.</summary>
		public string CrusadeClearKey { get; set; }
	}
}
