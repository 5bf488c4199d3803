// Stands in for the game server's copy of the growth tables: the same masters the client loads
// (Additional/Masters/character, equipment, combine of the bundle folder; format in src/Master.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>
	/// Character and equipment level tables, evolution, grade-up and duplicate costs, and the orb
	/// combine recipes, read from the bundle folder the servers serve (so both sides agree).
	/// </summary>
	public sealed class GrowthMasters
	{
		public const string PATH_CHARACTER = "Additional/Masters/character";
		public const string PATH_EQUIPMENT = "Additional/Masters/equipment";
		public const string PATH_COMBINE = "Additional/Masters/combine";

		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<BundleSet, GrowthMasters> cache = new System.Runtime.CompilerServices.ConditionalWeakTable<BundleSet, GrowthMasters>();

		private GrowthMasters(BundleSet _bundles)
		{
			Dictionary<string, object> character = (Dictionary<string, object>)Json.Parse(_bundles.ReadSourceText(PATH_CHARACTER));
			this.CharacterLevels = Rows(character, "levels").Select(row => CharacterCatalog.Int(row, "exp_accumulated")).ToList();
			this.Evolutions = Rows(character, "evolutions");
			this.GradeUps = Rows(character, "grade_up");
			this.ConvertSoulStones = Rows(character, "convert_soul_stones");

			Dictionary<string, object> equipment = (Dictionary<string, object>)Json.Parse(_bundles.ReadSourceText(PATH_EQUIPMENT));
			this.EquipmentLevels = Rows(equipment, "levels");

			this.Combines = new Dictionary<int, Dictionary<int, int>>();
			foreach (Dictionary<string, object> recipe in ((List<object>)Json.Parse(_bundles.ReadSourceText(PATH_COMBINE))).Cast<Dictionary<string, object>>()) {
				Dictionary<int, int> materials = new Dictionary<int, int>();
				foreach (Dictionary<string, object> material in Rows(recipe, "materials")) {
					materials[CharacterCatalog.Int(material, "item_id")] = CharacterCatalog.Int(material, "amount");
				}
				this.Combines[CharacterCatalog.Int(recipe, "item_id")] = materials;
			}
		}

		public static GrowthMasters Of(Session _session)
		{
			return cache.GetValue(_session.Servers.Bundles, b => new GrowthMasters(b));
		}

		/// <summary>[n]: total exp needed to leave character level n.</summary>
		public List<int> CharacterLevels { get; }

		/// <summary>[n]: need_soul_stones and use_mana of an evolution from star n.</summary>
		public List<Dictionary<string, object>> Evolutions { get; }

		/// <summary>[n]: mana of a grade-up from grade n.</summary>
		public List<Dictionary<string, object>> GradeUps { get; }

		/// <summary>[n]: souls given for a duplicate of initial star n + 1.</summary>
		public List<Dictionary<string, object>> ConvertSoulStones { get; }

		/// <summary>[n]: exp_accumulated (total exp needed to leave equipment level n) and mana (of an enhancement at level n + 1, per material).</summary>
		public List<Dictionary<string, object>> EquipmentLevels { get; }

		/// <summary>Recipes by the item made: material item id -> amount.</summary>
		public Dictionary<int, Dictionary<int, int>> Combines { get; }

		/// <summary>The level that a total exp reaches, capped at _maxLevel.</summary>
		public static int LevelOf(List<int> _levels, int _exp, int _maxLevel)
		{
			int level = 1;
			while (level < _maxLevel && level < _levels.Count && _levels[level] <= _exp) {
				level++;
			}
			return level;
		}

		public List<int> EquipmentLevelExp()
		{
			return this.EquipmentLevels.Select(row => CharacterCatalog.Int(row, "exp_accumulated")).ToList();
		}

		private static List<Dictionary<string, object>> Rows(Dictionary<string, object> _json, string _key)
		{
			object list;
			if (!_json.TryGetValue(_key, out list) || !(list is List<object>)) {
				return new List<Dictionary<string, object>>();
			}
			return ((List<object>)list).Cast<Dictionary<string, object>>().ToList();
		}
	}
}
