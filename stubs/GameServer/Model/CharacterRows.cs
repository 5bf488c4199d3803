// Stands in for the game server's views of characters, items and equipment: the JSON rows the
// client's Character, Item and Equipment models read (keys as in src/Character.cs, Item.cs, Equipment.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class CharacterRows
	{
		/// <summary>The ten stats, as the client's parameter blocks name them.</summary>
		public static readonly string[] STATS = { "hp", "physical_attack", "magic_attack", "physical_defense", "magic_defense", "agility", "hit", "dodge", "critical", "heavy" };

		/// <summary>
		/// "characters": a JSON object of character rows by character id. _ids null: every character
		/// of the catalog (those not held with player_id 0, as the client lists them).
		/// </summary>
		public static string CharactersJson(Player _player, IEnumerable<int> _ids = null)
		{
			Dictionary<string, object> rows = new Dictionary<string, object>();
			foreach (int id in _ids ?? _player.Catalog.CharacterIds) {
				rows[id.ToString()] = CharacterRow(_player, id);
			}
			return Json.Serialize(rows);
		}

		/// <summary>One character as the player sees it: held (player_id = the player) or not (player_id 0).</summary>
		public static Dictionary<string, object> CharacterRow(Player _player, int _characterId)
		{
			Dictionary<string, object> master = _player.Catalog.Character(_characterId);
			CharacterState state;
			bool has = _player.Characters.TryGetValue(_characterId, out state);
			if (!has) {
				state = new CharacterState { CharacterId = _characterId, Star = CharacterCatalog.Int(master, "init_star") };
			}

			int slots = CharacterCatalog.EquipSlots(CharacterCatalog.Int(master, "max_grade"));
			Dictionary<string, object> equipped = new Dictionary<string, object>();
			foreach (int type in new[] { CharacterCatalog.EQUIP_GEAR, CharacterCatalog.EQUIP_ACCESSORY }) {
				long[] ids;
				equipped[type.ToString()] = (state.Equipped.TryGetValue(type, out ids) ? ids : new long[slots]).Cast<object>().ToList();
			}

			int[] orbSet = _player.Catalog.OrbSet(state.Grade);
			List<object> orbs = new List<object>();
			for (int i = 0; i < CharacterCatalog.ORB_SLOTS; i++) {
				orbs.Add(new Dictionary<string, object> { { "orb_id", orbSet[i] }, { "orb_state", state.OrbEquipped[i] ? 1 : 0 } });
			}

			Dictionary<string, int> baseParameters = BaseParameters(master, state);
			Dictionary<string, int> orbParameters = OrbParameters(_player, state);
			Dictionary<string, object> revision = (Dictionary<string, object>)master["revision_attr"];
			Dictionary<string, object> row = new Dictionary<string, object> {
				{ "character_id", _characterId },
				{ "player_id", has ? _player.PlayerId : 0 },
				{ "level", state.Level },
				{ "exp", state.Exp },
				{ "grade", state.Grade },
				{ "max_grade", master["max_grade"] },
				{ "star", state.Star },
				{ "init_star", master["init_star"] },
				{ "gender", master["gender"] },
				{ "type", master["type"] },
				{ "race", master["race"] },
				{ "attack_type", master["attack_type"] },
				{ "aviation", master["aviation"] },
				{ "scale_rate", master["scale_rate"] },
				{ "sort", master["sort"] },
				{ "soul_item_id", master["soul_item_id"] },
				{ "soul", _player.ItemAmount(CharacterCatalog.Int(master, "soul_item_id")) },
				{ "ultimate_id", master["ultimate_id"] },
				{ "action_skill_id", master["action_skill_id"] },
				{ "base_parameters", baseParameters.ToDictionary(p => p.Key, p => (object)p.Value) },
				{ "orb_parameters", orbParameters.ToDictionary(p => p.Key, p => (object)p.Value) },
				{ "orbs", orbs },
				{ "equipped_sequence_ids", equipped },
				{ "total_parameter", TotalPower(_player, state, baseParameters, orbParameters) },
			};
			foreach (KeyValuePair<string, object> attribute in revision) {
				row["revision_attr_" + attribute.Key] = attribute.Value;
			}
			return row;
		}

		/// <summary>Stats from level and star: the master's base plus growth per level, and a tenth more for each star above the first.</summary>
		public static Dictionary<string, int> BaseParameters(Dictionary<string, object> _master, CharacterState _state)
		{
			Dictionary<string, object> basis = (Dictionary<string, object>)_master["base_parameters"];
			Dictionary<string, object> growth = (Dictionary<string, object>)_master["growth"];
			int starBonus = 10 + _state.Star - CharacterCatalog.Int(_master, "init_star");
			Dictionary<string, int> result = new Dictionary<string, int>();
			foreach (string stat in STATS) {
				result[stat] = (CharacterCatalog.Int(basis, stat) + CharacterCatalog.Int(growth, stat) * (_state.Level - 1)) * starBonus / 10;
			}
			return result;
		}

		/// <summary>Percent bonuses of the orbs a character used up in grade-ups and the ones in its slots now.</summary>
		public static Dictionary<string, int> OrbParameters(Player _player, CharacterState _state)
		{
			List<int> orbIds = new List<int>(_state.SpentOrbs);
			int[] orbSet = _player.Catalog.OrbSet(_state.Grade);
			for (int i = 0; i < CharacterCatalog.ORB_SLOTS; i++) {
				if (_state.OrbEquipped[i]) {
					orbIds.Add(orbSet[i]);
				}
			}
			Dictionary<string, int> result = STATS.ToDictionary(stat => stat, stat => 0);
			foreach (int orbId in orbIds) {
				Dictionary<string, object> orb = OrbDetail(_player.Catalog, orbId);
				foreach (string stat in STATS) {
					result[stat] += CharacterCatalog.Int(orb, stat);
				}
			}
			return result;
		}

		/// <summary>Total power: the sum of the total stats (HP counted by tenths), as the client shows it.</summary>
		public static int TotalPower(Player _player, CharacterState _state, Dictionary<string, int> _base, Dictionary<string, int> _orb)
		{
			Dictionary<string, int> equipment = STATS.ToDictionary(stat => stat, stat => 0);
			foreach (long[] slots in _state.Equipped.Values) {
				foreach (long sequenceId in slots) {
					EquipmentState piece;
					if (sequenceId != 0 && _player.Equipments.TryGetValue(sequenceId, out piece)) {
						foreach (KeyValuePair<string, int> stat in EquipmentParameters(_player.Catalog, piece)) {
							equipment[stat.Key] += stat.Value;
						}
					}
				}
			}
			int power = 0;
			foreach (string stat in STATS) {
				int total = _base[stat] * (100 + _orb[stat]) / 100 + equipment[stat];
				power += (stat == "hp") ? total / 10 : total;
			}
			return power;
		}

		/// <summary>
		/// "items": a JSON object of item rows by item id. _ids null: every item the player holds or
		/// has held.
		/// </summary>
		public static string ItemsJson(Player _player, IEnumerable<int> _ids = null)
		{
			Dictionary<string, object> rows = new Dictionary<string, object>();
			foreach (int id in _ids ?? _player.Items.Keys.OrderBy(id => id)) {
				Dictionary<string, object> row = ItemRow(_player, id);
				if (row != null) {
					rows[id.ToString()] = row;
				}
			}
			return Json.Serialize(rows);
		}

		/// <summary>One item with the amount held; null for an id the catalog does not know.</summary>
		public static Dictionary<string, object> ItemRow(Player _player, int _itemId)
		{
			Dictionary<string, object> master = _player.Catalog.Item(_itemId);
			if (master == null) {
				return null;
			}
			return new Dictionary<string, object> {
				{ "item_id", _itemId },
				{ "item_type", master["item_type"] },
				{ "amount", _player.ItemAmount(_itemId) },
				{ "amount_max", CharacterCatalog.Int(master, "amount_max") },
				{ "sell_price", CharacterCatalog.Int(master, "sell_price") },
				{ "grade", CharacterCatalog.Int(master, "grade") },
				{ "convert_token_amount", CharacterCatalog.Int(master, "convert_token_amount") },
				{ "combine_cost", CharacterCatalog.Int(master, "combine_cost") },
				{ "sort", CharacterCatalog.Int(master, "sort") },
			};
		}

		/// <summary>An orb's necessity level and percent bonuses (null for an item that is no orb).</summary>
		public static Dictionary<string, object> OrbDetail(CharacterCatalog _catalog, int _itemId)
		{
			Dictionary<string, object> master = _catalog.Item(_itemId);
			object orb = null;
			if (master != null) {
				master.TryGetValue("orb", out orb);
			}
			return orb as Dictionary<string, object>;
		}

		/// <summary>"equipments": a JSON object of equipment rows by sequence id. _ids null: all the player holds.</summary>
		public static string EquipmentsJson(Player _player, IEnumerable<long> _ids = null)
		{
			return Json.Serialize(EquipmentRows(_player, _ids));
		}

		public static Dictionary<string, object> EquipmentRows(Player _player, IEnumerable<long> _ids = null)
		{
			Dictionary<string, object> rows = new Dictionary<string, object>();
			foreach (long id in _ids ?? _player.Equipments.Keys) {
				EquipmentState equipment;
				if (_player.Equipments.TryGetValue(id, out equipment)) {
					rows[id.ToString()] = EquipmentRow(_player, equipment);
				}
			}
			return rows;
		}

		/// <summary>One piece of equipment as the client's Equipment reads it.</summary>
		public static Dictionary<string, object> EquipmentRow(Player _player, EquipmentState _equipment)
		{
			CharacterCatalog catalog = _player.Catalog;
			Dictionary<string, object> master = catalog.Equipment(_equipment.EquipmentId);
			Dictionary<string, object> row = new Dictionary<string, object> {
				{ "sequence_id", _equipment.SequenceId },
				{ "player_id", _player.PlayerId },
				{ "equipment_id", _equipment.EquipmentId },
				{ "equipment_type", master["equipment_type"] },
				{ "sort", CharacterCatalog.Int(master, "sort") },
				{ "star", _equipment.Star },
				{ "max_star", CharacterCatalog.Int(master, "max_star") },
				{ "exp", _equipment.Exp },
				{ "level", _equipment.Level },
				{ "max_level", catalog.ByStar("max_level_by_star", _equipment.Star) },
				{ "skill_level", _equipment.SkillLevel },
				{ "max_skill_level", CharacterCatalog.Int(master, "max_skill_level", 1) },
				{ "auto_skill_id", CharacterCatalog.Int(master, "auto_skill_id") },
				{ "equipped_character_id", _equipment.EquippedCharacterId },
				{ "character_restrictions", CharacterCatalog.Int(master, "character_restrictions") },
				{ "same_equipment_limit", CharacterCatalog.Int(master, "same_equipment_limit") },
				{ "sell_token_price", CharacterCatalog.Int(master, "sell_token_price") },
				{ "is_favorite", _equipment.Favorite ? 1 : 0 },
				{ "material_type", CharacterCatalog.Int(master, "material_type") },
				{ "material_amount", CharacterCatalog.Int(master, "material_amount") },
			};
			// The client parses each restriction list again from its text.
			foreach (string key in new[] { "race_restrictions_list", "type_restrictions_list", "gender_restrictions_list" }) {
				object list;
				row[key] = Json.Serialize(master.TryGetValue(key, out list) ? list : new List<object>());
			}
			foreach (KeyValuePair<string, int> stat in EquipmentParameters(catalog, _equipment)) {
				row[stat.Key] = stat.Value;
			}
			return row;
		}

		/// <summary>Stats of a piece: the master's plus growth per level, and half again for each star above its first.</summary>
		public static Dictionary<string, int> EquipmentParameters(CharacterCatalog _catalog, EquipmentState _equipment)
		{
			Dictionary<string, object> master = _catalog.Equipment(_equipment.EquipmentId);
			Dictionary<string, object> basis = (Dictionary<string, object>)master["parameters"];
			Dictionary<string, object> growth = (Dictionary<string, object>)master["growth"];
			int starBonus = 2 + _equipment.Star - CharacterCatalog.Int(master, "star");
			Dictionary<string, int> result = new Dictionary<string, int>();
			foreach (string stat in STATS) {
				result[stat] = (CharacterCatalog.Int(basis, stat) + CharacterCatalog.Int(growth, stat) * (_equipment.Level - 1)) * starBonus / 2;
			}
			return result;
		}
	}
}
