/*
 * Reads the game-wide constants from a JSON object into a MasterData. Input that is not a
 * dictionary leaves the current values untouched. Otherwise a new MasterData is filled and swapped
 * in whole, so a reader sees either all the old values or all the new ones.
 */
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Game-wide constants (bundle Additional/Masters/common, see Master).
	/// </summary>
	public class CommonMaster
	{
		public CommonMaster()
		{
			// Zeroed values until a Load succeeds.
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			Dictionary<string, object> dict = _json as Dictionary<string, object>;
			// A root that is not an object is ignored rather than replacing the loaded constants.
			if (dict == null)
			{
				return;
			}
			MasterData data = new MasterData();
			data.QUEST_RAID_CHANCES_LEFT_DEFAULT = Master.GetInt(dict, "QUEST_RAID_CHANCES_LEFT_DEFAULT");
			data.QUEST_RAID_CHANCES_LEFT_MAX = Master.GetInt(dict, "QUEST_RAID_CHANCES_LEFT_MAX");
			data.QUEST_CHANCES_LEFT_MAX = Master.GetInt(dict, "QUEST_CHANCES_LEFT_MAX");
			data.TUTORIAL_QUEST_ID = Master.GetInt(dict, "TUTORIAL_QUEST_ID");
			// The tutorial point bonuses and LIMIT_MAX_SEC are read as floats; the other constants
			// are whole numbers.
			data.TUTORIAL_ADD_SKILL_POINT = Master.GetFloat(dict, "TUTORIAL_ADD_SKILL_POINT");
			data.TUTORIAL_ADD_BURST_POINT = Master.GetFloat(dict, "TUTORIAL_ADD_BURST_POINT");
			data.LIMIT_MAX_SEC = Master.GetFloat(dict, "LIMIT_MAX_SEC");
			data.STAMINA_LIMIT = Master.GetInt(dict, "STAMINA_LIMIT");
			data.GEM_LIMIT = Master.GetInt(dict, "GEM_LIMIT");
			data.MANA_LIMIT = Master.GetInt(dict, "MANA_LIMIT");
			this.Data = data;
		}

		public class MasterData
		{
			/// <summary>Raid runs offered by default on a three-star quest.</summary>
			public int QUEST_RAID_CHANCES_LEFT_DEFAULT;
			public int QUEST_RAID_CHANCES_LEFT_MAX;
			/// <summary>Daily runs of a character quest.</summary>
			public int QUEST_CHANCES_LEFT_MAX;
			public int TUTORIAL_QUEST_ID;
			public float TUTORIAL_ADD_SKILL_POINT;
			public float TUTORIAL_ADD_BURST_POINT;
			/// <summary>Seconds the ultimate burst gauge takes to charge.</summary>
			public float LIMIT_MAX_SEC;
			public int STAMINA_LIMIT;
			public int GEM_LIMIT;
			public int MANA_LIMIT;
		}
	}
}
