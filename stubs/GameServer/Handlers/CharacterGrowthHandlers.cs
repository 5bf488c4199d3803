// Stands in for the game server's character growth packets: level up with mana, equipment slots,
// orbs and grade-ups, orb combining, evolution and release.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class CharacterGrowthHandlers
	{
		/// <summary>State of a reply refused for want of mana (the client's ResultCode.INSUFFICIENT_MANA).</summary>
		public const int INSUFFICIENT_MANA = 203;

		/// <summary>State of a request the player's state does not allow.</summary>
		private const int REFUSED = 2;

		/// <summary>Top star of a character.</summary>
		private const int MAX_STAR = 5;

		/// <summary>
		/// 310 {character_id, mana} -> {characters, player}: the mana becomes exp one for one; the
		/// level follows the character level table up to the player's level. 203 when the player has
		/// too little mana, 2 when the character is at the player's level.
		/// </summary>
		[Packet(310)]
		private static Dictionary<string, object> Enhance(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			int mana = _request.GetInt("mana");
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character) || mana <= 0) {
				return CharacterHandlers.Error(REFUSED, "nothing to enhance");
			}
			if (player.Mana < mana) {
				return CharacterHandlers.Error(INSUFFICIENT_MANA, "not enough mana");
			}
			List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
			int maxLevel = Math.Min(player.Level, levels.Count - 1);
			if (character.Level >= maxLevel) {
				return CharacterHandlers.Error(REFUSED, "the character is at the player's level");
			}
			player.Mana -= mana;
			character.Exp = Math.Min(character.Exp + mana, levels[maxLevel]);
			character.Level = GrowthMasters.LevelOf(levels, character.Exp, maxLevel);
			return Reply(player, new[] { character.CharacterId }, null, null, true);
		}

		/// <summary>
		/// 302 {character_id, sequence_id, equipment_id, sort, type} -> {characters, equipments}: puts
		/// a piece in slot sort (from 1) of its type, off whoever wore it; what the slot held becomes
		/// free. 2 when the piece can't go there (slot, type, or its restrictions).
		/// </summary>
		[Packet(302)]
		private static Dictionary<string, object> Equip(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			EquipmentState equipment;
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character)
				|| !player.Equipments.TryGetValue(_request.GetLong("sequence_id"), out equipment)
				|| equipment.EquipmentId != _request.GetInt("equipment_id")) {
				return CharacterHandlers.Error(REFUSED, "no such character or equipment");
			}
			int type = player.Catalog.EquipmentType(equipment.EquipmentId);
			int slot = _request.GetInt("sort") - 1;
			string refusal = EquipRefusal(player, character, equipment, type, slot);
			if (refusal != null) {
				return CharacterHandlers.Error(REFUSED, refusal);
			}
			List<int> characters = new List<int> { character.CharacterId };
			List<long> equipments = new List<long> { equipment.SequenceId, character.Equipped[type][slot] };
			if (equipment.EquippedCharacterId != 0) {
				characters.Add(equipment.EquippedCharacterId);
			}
			player.Equip(character, equipment, slot);
			return Reply(player, characters, null, equipments, false);
		}

		/// <summary>307 {character_id, sequence_id, equipment_id} -> {characters, equipments}: takes a piece off. 2 when the character does not wear it.</summary>
		[Packet(307)]
		private static Dictionary<string, object> Unequip(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			EquipmentState equipment;
			int characterId = _request.GetInt("character_id");
			if (!player.Equipments.TryGetValue(_request.GetLong("sequence_id"), out equipment) || equipment.EquippedCharacterId != characterId || characterId == 0) {
				return CharacterHandlers.Error(REFUSED, "the character does not wear it");
			}
			player.Unequip(equipment);
			return Reply(player, new[] { characterId }, null, new[] { equipment.SequenceId }, false);
		}

		/// <summary>
		/// 309 {character_id, sort, other_character_id, other_sequence_id} -> {characters, equipments}:
		/// moves a piece from another character to slot sort of this one; the piece that slot held
		/// goes to the slot the moved one left. 2 when the piece can't go there.
		/// </summary>
		[Packet(309)]
		private static Dictionary<string, object> ChangeEquipment(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			CharacterState other;
			EquipmentState equipment;
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character)
				|| !player.Characters.TryGetValue(_request.GetInt("other_character_id"), out other)
				|| !player.Equipments.TryGetValue(_request.GetLong("other_sequence_id"), out equipment)
				|| equipment.EquippedCharacterId != other.CharacterId) {
				return CharacterHandlers.Error(REFUSED, "no such character or equipment");
			}
			int type = player.Catalog.EquipmentType(equipment.EquipmentId);
			int slot = _request.GetInt("sort") - 1;
			string refusal = EquipRefusal(player, character, equipment, type, slot);
			if (refusal != null) {
				return CharacterHandlers.Error(REFUSED, refusal);
			}
			int otherSlot = Array.IndexOf(other.Equipped[type], equipment.SequenceId);
			long displacedId = character.Equipped[type][slot];
			player.Equip(character, equipment, slot);
			EquipmentState displaced;
			if (displacedId != 0 && other != character && player.Equipments.TryGetValue(displacedId, out displaced)
				&& EquipRefusal(player, other, displaced, type, otherSlot) == null) {
				player.Equip(other, displaced, otherSlot);
			}
			return Reply(player, new[] { character.CharacterId, other.CharacterId }, null, new[] { equipment.SequenceId, displacedId }, false);
		}

		/// <summary>308 {character_id, type, sorts: [a, b]} -> {characters}: swaps two slots (from 1) of one type.</summary>
		[Packet(308)]
		private static Dictionary<string, object> SwapSlots(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			long[] slots;
			List<int> sorts = CharacterHandlers.IntList(_request, "sorts");
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character)
				|| !character.Equipped.TryGetValue(_request.GetInt("type"), out slots)
				|| sorts.Count != 2 || sorts.Any(sort => sort < 1 || sort > slots.Length)) {
				return CharacterHandlers.Error(REFUSED, "no such slots");
			}
			long first = slots[sorts[0] - 1];
			slots[sorts[0] - 1] = slots[sorts[1] - 1];
			slots[sorts[1] - 1] = first;
			return Reply(player, new[] { character.CharacterId }, null, null, false);
		}

		/// <summary>
		/// 306 {character_id, item_id, position} -> {characters, items}: uses one orb to fill slot
		/// position (from 1) of the character's grade. 2 when it is not that slot's orb, the slot is
		/// filled, no orb is held or the character's level is below the orb's.
		/// </summary>
		[Packet(306)]
		private static Dictionary<string, object> SetOrb(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			int orbId = _request.GetInt("item_id");
			int slot = _request.GetInt("position") - 1;
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character) || slot < 0 || slot >= CharacterCatalog.ORB_SLOTS) {
				return CharacterHandlers.Error(REFUSED, "no such orb slot");
			}
			Dictionary<string, object> orb = CharacterRows.OrbDetail(player.Catalog, orbId);
			if (player.Catalog.OrbSet(character.Grade)[slot] != orbId || character.OrbEquipped[slot] || orb == null
				|| CharacterCatalog.Int(orb, "necessity_level") > character.Level || !player.AddItem(orbId, -1)) {
				return CharacterHandlers.Error(REFUSED, "the orb cannot go in this slot");
			}
			character.OrbEquipped[slot] = true;
			return Reply(player, new[] { character.CharacterId }, new[] { orbId }, null, false);
		}

		/// <summary>
		/// 303 {character_id} -> {characters, player}: with all six orbs in, pays the grade's mana and
		/// goes up a grade (the orbs' bonuses stay; the next grade's slots are empty). 2 at the top
		/// grade or with an empty slot, 203 short of mana.
		/// </summary>
		[Packet(303)]
		private static Dictionary<string, object> GradeUp(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character)) {
				return CharacterHandlers.Error(REFUSED, "no such character");
			}
			if (character.Grade >= CharacterCatalog.Int(player.Catalog.Character(character.CharacterId), "max_grade") || character.OrbEquipped.Any(equipped => !equipped)) {
				return CharacterHandlers.Error(REFUSED, "the character cannot grade up");
			}
			int mana = CharacterCatalog.Int(GrowthMasters.Of(_session).GradeUps[character.Grade], "mana");
			if (player.Mana < mana) {
				return CharacterHandlers.Error(INSUFFICIENT_MANA, "not enough mana");
			}
			player.Mana -= mana;
			character.SpentOrbs.AddRange(player.Catalog.OrbSet(character.Grade));
			character.Grade++;
			character.OrbEquipped = new bool[CharacterCatalog.ORB_SLOTS];
			return Reply(player, new[] { character.CharacterId }, null, null, true);
		}

		/// <summary>
		/// 502 {item_id, amount} -> {items, player}: makes amount of an item from its recipe's
		/// materials and its combine cost in mana. 2 without a recipe or materials, 203 short of mana.
		/// </summary>
		[Packet(502)]
		private static Dictionary<string, object> Combine(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int itemId = _request.GetInt("item_id");
			int amount = _request.GetInt("amount");
			Dictionary<int, int> materials;
			if (amount <= 0 || !GrowthMasters.Of(_session).Combines.TryGetValue(itemId, out materials)
				|| materials.Any(material => player.ItemAmount(material.Key) < material.Value * amount)) {
				return CharacterHandlers.Error(REFUSED, "not enough materials");
			}
			int mana = CharacterCatalog.Int(player.Catalog.Item(itemId), "combine_cost") * amount;
			if (player.Mana < mana) {
				return CharacterHandlers.Error(INSUFFICIENT_MANA, "not enough mana");
			}
			if (!player.AddItem(itemId, amount)) {
				return CharacterHandlers.Error(REFUSED, "no room for the item");
			}
			player.Mana -= mana;
			foreach (KeyValuePair<int, int> material in materials) {
				player.AddItem(material.Key, -material.Value * amount);
			}
			return Reply(player, null, new[] { itemId }.Concat(materials.Keys), null, true);
		}

		/// <summary>
		/// 304 {character_id, item_id} -> {characters, items, player}: pays the star's soul stones
		/// (item_id, the character's own) and mana, and goes up a star. 2 at the top star or short of
		/// stones, 203 short of mana.
		/// </summary>
		[Packet(304)]
		private static Dictionary<string, object> Evolve(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			CharacterState character;
			if (!player.Characters.TryGetValue(_request.GetInt("character_id"), out character) || character.Star >= MAX_STAR) {
				return CharacterHandlers.Error(REFUSED, "the character cannot evolve");
			}
			int soulItemId = CharacterCatalog.Int(player.Catalog.Character(character.CharacterId), "soul_item_id");
			Dictionary<string, object> cost = GrowthMasters.Of(_session).Evolutions[character.Star];
			int stones = CharacterCatalog.Int(cost, "need_soul_stones");
			if (_request.GetInt("item_id") != soulItemId || player.ItemAmount(soulItemId) < stones) {
				return CharacterHandlers.Error(REFUSED, "not enough soul stones");
			}
			int mana = CharacterCatalog.Int(cost, "use_mana");
			if (player.Mana < mana) {
				return CharacterHandlers.Error(INSUFFICIENT_MANA, "not enough mana");
			}
			player.Mana -= mana;
			player.AddItem(soulItemId, -stones);
			character.Star++;
			return Reply(player, new[] { character.CharacterId }, new[] { soulItemId }, null, true);
		}

		/// <summary>
		/// 311 {character_id} -> {characters, items}: a character not held joins for the soul stones
		/// of every star up to its first. 2 when held already or short of stones.
		/// </summary>
		[Packet(311)]
		private static Dictionary<string, object> Release(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int characterId = _request.GetInt("character_id");
			Dictionary<string, object> master = player.Catalog.Character(characterId);
			if (master == null || player.Characters.ContainsKey(characterId)) {
				return CharacterHandlers.Error(REFUSED, "the character cannot be released");
			}
			int soulItemId = CharacterCatalog.Int(master, "soul_item_id");
			int stones = GrowthMasters.Of(_session).Evolutions.Take(CharacterCatalog.Int(master, "init_star")).Sum(row => CharacterCatalog.Int(row, "need_soul_stones"));
			if (player.ItemAmount(soulItemId) < stones) {
				return CharacterHandlers.Error(REFUSED, "not enough soul stones");
			}
			player.AddItem(soulItemId, -stones);
			player.AddCharacter(characterId);
			return Reply(player, new[] { characterId }, new[] { soulItemId }, null, false);
		}

		/// <summary>Why a piece can't go in a character's slot (null: it can), as the client's Equipment.ValidEquipableStatus checks.</summary>
		private static string EquipRefusal(Player _player, CharacterState _character, EquipmentState _equipment, int _type, int _slot)
		{
			long[] slots;
			if (!_character.Equipped.TryGetValue(_type, out slots) || _slot < 0 || _slot >= slots.Length) {
				return "no such slot";
			}
			if (_character.Grade < CharacterCatalog.SlotReleaseGrade(_slot)) {
				return "the slot is not open at this grade";
			}
			Dictionary<string, object> equipment = _player.Catalog.Equipment(_equipment.EquipmentId);
			Dictionary<string, object> character = _player.Catalog.Character(_character.CharacterId);
			int only = CharacterCatalog.Int(equipment, "character_restrictions");
			if (only != 0 && only != _character.CharacterId) {
				return "restricted to another character";
			}
			foreach (KeyValuePair<string, string> restriction in new Dictionary<string, string> { { "race_restrictions_list", "race" }, { "type_restrictions_list", "type" }, { "gender_restrictions_list", "gender" } }) {
				object list;
				if (equipment.TryGetValue(restriction.Key, out list) && ((List<object>)list).Count > 0
					&& !((List<object>)list).Select(value => Convert.ToInt32(value)).Contains(CharacterCatalog.Int(character, restriction.Value))) {
					return "restricted by " + restriction.Value;
				}
			}
			int limit = CharacterCatalog.Int(equipment, "same_equipment_limit");
			if (limit != 0) {
				int worn = slots.Where((id, index) => id != 0 && id != _equipment.SequenceId && index != _slot && _player.Equipments[id].EquipmentId == _equipment.EquipmentId).Count();
				if (worn >= limit) {
					return "too many of the same piece";
				}
			}
			return null;
		}

		/// <summary>A reply with the rows that changed (and the player when its mana did).</summary>
		internal static Dictionary<string, object> Reply(Player _player, IEnumerable<int> _characters, IEnumerable<int> _items, IEnumerable<long> _equipments, bool _withPlayer)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			if (_withPlayer) {
				reply["player"] = PlayerHandlers.PlayerJson(_player);
			}
			if (_characters != null) {
				reply["characters"] = CharacterRows.CharactersJson(_player, _characters.Distinct());
			}
			if (_items != null) {
				reply["items"] = CharacterRows.ItemsJson(_player, _items.Distinct());
			}
			if (_equipments != null) {
				reply["equipments"] = CharacterRows.EquipmentsJson(_player, _equipments.Where(id => id != 0).Distinct());
			}
			return reply;
		}
	}
}
