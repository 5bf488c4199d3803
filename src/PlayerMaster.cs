using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Player level table (bundle Additional/Masters/player, see Master). The level cap is
	/// levels.Count.
	/// </summary>
	public class PlayerMaster
	{
		public PlayerMaster()
		{
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "levels"))
			{
				data.levels.Add(new Level(Master.GetInt(row, "level"), Master.GetInt(row, "exp")));
			}
			this.Data = data;
		}

		public class MasterData
		{
			/// <summary>levels[n]: level n + 1.</summary>
			public List<Level> levels = new List<Level>();
		}
		/// <summary>One player level: the exp needed to reach the next level (0 at the cap).</summary>
		public class Level
		{
			public Level(int _level, int _exp)
			{
				this.level = _level;
				this.exp = _exp;
			}
			public int level;
			public int exp;
		}
	}
}
