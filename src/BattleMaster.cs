using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Battle tables (bundle Additional/Masters/battle, see Master).
	/// </summary>
	public class BattleMaster
	{
		public BattleMaster()
		{
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "limit_start"))
			{
				data.limitStart.Add(new LimitStart(Master.GetInt(row, "battle_id"), Master.GetInt(row, "limit_start")));
			}
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "grade_wave_heal_rate"))
			{
				data.gradeWaveHealRate.Add(new GradeWaveHealRate(Master.GetInt(row, "grade"), Master.GetFloat(row, "hp"), Master.GetFloat(row, "skill_gauge")));
			}
			this.Data = data;
		}

		public class MasterData
		{
			/// <summary>Ultimate burst points each battle starts with.</summary>
			public List<LimitStart> limitStart = new List<LimitStart>();
			/// <summary>From wave 2 on: HP percentage healed and skill gauge added, by grade.</summary>
			public List<GradeWaveHealRate> gradeWaveHealRate = new List<GradeWaveHealRate>();
		}

		public class GradeWaveHealRate
		{
			public GradeWaveHealRate(int _grade, float _hp, float _skillGauge)
			{
				this.grade = _grade;
				this.hp = _hp;
				this.skillGauge = _skillGauge;
			}
			public int grade;
			public float hp;
			public float skillGauge;
		}
	}
}
