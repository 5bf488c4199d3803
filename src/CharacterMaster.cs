/*
 * Parses the character growth tables from a loaded JSON object into one MasterData. Each of the
 * four row arrays becomes a list of small row objects in source order. Load fills a fresh
 * MasterData and swaps it in only at the end, so readers see either the old tables or the complete
 * new ones.
 */
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Character growth tables (bundle Additional/Masters/character, see Master).
	/// </summary>
	public class CharacterMaster
	{
		public CharacterMaster()
		{
			// Empty tables until Load runs, so Data is never null.
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			// List positions follow JSON order, and the index meanings documented on MasterData
			// depend on that order.
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "levels"))
			{
				data.levels.Add(new Level(Master.GetInt(row, "level"), Master.GetInt(row, "exp_accumulated")));
			}
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "evolutions"))
			{
				data.evolutions.Add(new Evolution(Master.GetInt(row, "star"), Master.GetInt(row, "need_soul_stones"), Master.GetInt(row, "use_mana")));
			}
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "grade_up"))
			{
				data.gradeUp.Add(new GradeUp(Master.GetInt(row, "grade"), Master.GetInt(row, "mana")));
			}
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "convert_soul_stones"))
			{
				data.convertSoulStones.Add(new ConvertSoulStone(Master.GetInt(row, "star"), Master.GetInt(row, "souls")));
			}
			this.Data = data;
		}

		public class MasterData
		{
			/// <summary>levels[n]: total exp needed to leave level n.</summary>
			public List<Level> levels = new List<Level>();
			/// <summary>evolutions[n]: cost of evolving from star n.</summary>
			public List<Evolution> evolutions = new List<Evolution>();
			/// <summary>gradeUp[n]: cost of a grade-up from grade n.</summary>
			public List<GradeUp> gradeUp = new List<GradeUp>();
			/// <summary>convertSoulStones[n]: souls given for a duplicate of initial star n + 1.</summary>
			public List<ConvertSoulStone> convertSoulStones = new List<ConvertSoulStone>();
		}

		public class Level
		{
			public Level(int _level, int _expAccumulated)
			{
				this.level = _level;
				this.expAccumulated = _expAccumulated;
			}
			public int level;
			/// <summary>
			/// A running total of exp, not the exp of this level alone.
			/// </summary>
			public int expAccumulated;
		}

		public class Evolution
		{
			public Evolution(int _star, int _needSoulStones, int _useMana)
			{
				this.star = _star;
				this.needSoulStones = _needSoulStones;
				this.useMana = _useMana;
			}
			public int star;
			/// <summary>
			/// Soul stones and mana spent on this evolution step.
			/// </summary>
			public int needSoulStones;
			public int useMana;
		}

		public class GradeUp
		{
			public GradeUp(int _grade, int _mana)
			{
				this.grade = _grade;
				this.mana = _mana;
			}
			public int grade;
			/// <summary>
			/// Mana spent on this grade-up.
			/// </summary>
			public int mana;
		}

		public class ConvertSoulStone
		{
			public ConvertSoulStone(int _star, int _souls)
			{
				this.star = _star;
				this.souls = _souls;
			}
			public int star;
			/// <summary>
			/// Souls given for a duplicate of this star.
			/// </summary>
			public int souls;
		}
	}
}
