using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Equipment level table (bundle Additional/Masters/equipment, see Master).
	/// </summary>
	public class EquipmentMaster
	{
		public EquipmentMaster()
		{
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "levels"))
			{
				data.levels.Add(new Level(Master.GetInt(row, "level"), Master.GetInt(row, "exp_accumulated"), Master.GetInt(row, "mana")));
			}
			this.Data = data;
		}

		public class MasterData
		{
			/// <summary>levels[n]: total exp needed to leave level n, and the mana an enhancement costs.</summary>
			public List<Level> levels = new List<Level>();
		}

		public class Level
		{
			public Level(int _level, int _expAccumulated, int _mana)
			{
				this.level = _level;
				this.expAccumulated = _expAccumulated;
				this.mana = _mana;
			}
			public int level;
			public int expAccumulated;
			public int mana;
		}
	}
}
