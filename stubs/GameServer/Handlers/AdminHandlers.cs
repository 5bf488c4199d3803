// Stands in for the game server's debug (admin) packets 100001-100034 of the SuperUser screen, the
// battle builder (TestBattle) and the motion viewer (TestMotion): each changes the player's state as
// its name says and answers with the models that changed.
//
// Request keys are the names of the admin screen's input fields (AdminSocketButton sends each field
// under its object's name, as an int): "id" (a player icon or frame id, a character id, an equipment
// id, or for a piece of equipment its sequence id), "level", "exp", "grade", "star", "num" (an
// amount). A missing or unknown id is state 2; a test forces DENIED (4) with ServerSettings.ForcedStates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class AdminHandlers
	{
		private const string PATH_COMMON = "Additional/Masters/common";

		/// <summary>The comment of the presents the admin screen sends.</summary>
		private const string DEBUG_PRESENT_TEXT = "Debug";

		/// <summary>
		/// Days the admin screen's presents keep: they have no time limit, and the client counts a
		/// present's time left from its expiry (0 would show as none left).
		/// </summary>
		private const int NO_LIMIT_DAYS = 3650;

		/// <summary>The item type of orbs (items.json).</summary>
		private const int ITEM_TYPE_ORB = 6;

		/// <summary>100001 {id} -> {player}: the player's icon.</summary>
		[Packet(100001)]
		private static Dictionary<string, object> ModifyIcon(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.IconId = _request.GetInt("id");
			return PlayerReply(_session.Player);
		}

		/// <summary>100002 {id} -> {player}: the player's icon frame.</summary>
		[Packet(100002)]
		private static Dictionary<string, object> ModifyIconFrame(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.IconFrameId = _request.GetInt("id");
			return PlayerReply(_session.Player);
		}

		/// <summary>100003 {level} -> {player}: the player's level (at least 1).</summary>
		[Packet(100003)]
		private static Dictionary<string, object> ModifyLevel(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.Level = Math.Max(1, _request.GetInt("level"));
			return PlayerReply(_session.Player);
		}

		/// <summary>100004 {exp} -> {player}: the player's total experience.</summary>
		[Packet(100004)]
		private static Dictionary<string, object> ModifyExp(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.Exp = Math.Max(0, _request.GetInt("exp"));
			return PlayerReply(_session.Player);
		}

		/// <summary>100005 {} -> {player}: stamina full.</summary>
		[Packet(100005)]
		private static Dictionary<string, object> RecoverStamina(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.Stamina = _session.Player.StaminaMax;
			return PlayerReply(_session.Player);
		}

		/// <summary>100006 {} -> {player}: stamina empty.</summary>
		[Packet(100006)]
		private static Dictionary<string, object> UseUpStamina(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.Stamina = 0;
			return PlayerReply(_session.Player);
		}

		/// <summary>100007 {num} -> {player}: adds num mana (or takes it), kept within 0 and MANA_LIMIT.</summary>
		[Packet(100007)]
		private static Dictionary<string, object> ModifyMana(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			player.Mana = Clamp((long)player.Mana + _request.GetInt("num"), 0, Limit(_session, "MANA_LIMIT"));
			return PlayerReply(player);
		}

		/// <summary>100008 {num} -> {player}: adds free gems, keeping all gems within GEM_LIMIT.</summary>
		[Packet(100008)]
		private static Dictionary<string, object> ModifyGemFree(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			player.GemFree = Clamp((long)player.GemFree + _request.GetInt("num"), 0, Math.Max(0, Limit(_session, "GEM_LIMIT") - player.GemPaid));
			return PlayerReply(player);
		}

		/// <summary>100009 {num} -> {player}: adds paid gems, keeping all gems within GEM_LIMIT; 4 (denied) unless ServerSettings.AllowDebugPurchases.</summary>
		[Packet(100009)]
		private static Dictionary<string, object> ModifyGemPaid(Session _session, Dictionary<string, object> _request)
		{
			if (!_session.Settings.AllowDebugPurchases) {
				return new Dictionary<string, object> { { "state_code", GemShopHandlers.STATE_DENIED }, { "error", "paid gems come only from the store" } };
			}
			Player player = _session.Player;
			player.GemPaid = Clamp((long)player.GemPaid + _request.GetInt("num"), 0, Math.Max(0, Limit(_session, "GEM_LIMIT") - player.GemFree));
			return PlayerReply(player);
		}

		/// <summary>100010 {num} -> {player}: num more equipment places.</summary>
		[Packet(100010)]
		private static Dictionary<string, object> ExtendEquipmentMax(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			player.EquipmentMax = Math.Max(0, player.EquipmentMax + _request.GetInt("num"));
			return PlayerReply(player);
		}

		/// <summary>100011 {id} -> {player, characters}: gives the character (one already held stays as it is).</summary>
		[Packet(100011)]
		private static Dictionary<string, object> AddCharacter(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int id = _request.GetInt("id");
			if (player.Catalog.Character(id) == null) {
				return Failure("unknown character " + id);
			}
			player.AddCharacter(id);
			return CharactersReply(player, new[] { id });
		}

		/// <summary>100012 {} -> {player, characters}: gives every character of the catalog.</summary>
		[Packet(100012)]
		private static Dictionary<string, object> AddAllCharacters(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			foreach (int id in player.Catalog.CharacterIds) {
				player.AddCharacter(id);
			}
			return CharactersReply(player, null);
		}

		/// <summary>100013 {id, level} -> {characters}: the character's level (1 to the top of the level table) and the exp that reaches it.</summary>
		[Packet(100013)]
		private static Dictionary<string, object> ModifyCharacterLevel(Session _session, Dictionary<string, object> _request)
		{
			return ChangeCharacter(_session, _request, (_character, _master) => {
				List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
				_character.Level = Clamp(_request.GetInt("level"), 1, levels.Count - 1);
				_character.Exp = levels[_character.Level - 1];
			});
		}

		/// <summary>100014 {id, exp} -> {characters}: the character's total exp and the level it reaches.</summary>
		[Packet(100014)]
		private static Dictionary<string, object> ModifyCharacterExp(Session _session, Dictionary<string, object> _request)
		{
			return ChangeCharacter(_session, _request, (_character, _master) => {
				List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
				_character.Exp = Clamp(_request.GetInt("exp"), 0, levels[levels.Count - 1]);
				_character.Level = GrowthMasters.LevelOf(levels, _character.Exp, levels.Count - 1);
			});
		}

		/// <summary>100015 {id, grade} -> {characters}: the character's grade (1 to its max_grade), its orb slots empty.</summary>
		[Packet(100015)]
		private static Dictionary<string, object> ModifyCharacterGrade(Session _session, Dictionary<string, object> _request)
		{
			return ChangeCharacter(_session, _request, (_character, _master) => {
				_character.Grade = Clamp(_request.GetInt("grade"), 1, CharacterCatalog.Int(_master, "max_grade"));
				_character.OrbEquipped = new bool[CharacterCatalog.ORB_SLOTS];
			});
		}

		/// <summary>100016 {id, star} -> {characters}: the character's star (its first star to the top of the evolution table).</summary>
		[Packet(100016)]
		private static Dictionary<string, object> ModifyCharacterStar(Session _session, Dictionary<string, object> _request)
		{
			return ChangeCharacter(_session, _request, (_character, _master) => {
				_character.Star = Clamp(_request.GetInt("star"), CharacterCatalog.Int(_master, "init_star"), MaxStar(_session));
			});
		}

		/// <summary>100017 {id} -> {characters}: the character at the player's level (its cap), top grade and star, every orb slot filled.</summary>
		[Packet(100017)]
		private static Dictionary<string, object> SetCharacterFullParameters(Session _session, Dictionary<string, object> _request)
		{
			return ChangeCharacter(_session, _request, (_character, _master) => {
				List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
				_character.Level = Clamp(_session.Player.Level, 1, levels.Count - 1);
				_character.Exp = levels[_character.Level - 1];
				_character.Grade = CharacterCatalog.Int(_master, "max_grade");
				_character.Star = MaxStar(_session);
				_character.OrbEquipped = Enumerable.Repeat(true, CharacterCatalog.ORB_SLOTS).ToArray();
			});
		}

		/// <summary>100018 {id} -> {characters}: the character as when it was first given (level 1, grade 1, its first star, no orbs).</summary>
		[Packet(100018)]
		private static Dictionary<string, object> ResetCharacterParameters(Session _session, Dictionary<string, object> _request)
		{
			return ChangeCharacter(_session, _request, (_character, _master) => {
				_character.Level = 1;
				_character.Exp = 0;
				_character.Grade = 1;
				_character.Star = CharacterCatalog.Int(_master, "init_star");
				_character.OrbEquipped = new bool[CharacterCatalog.ORB_SLOTS];
				_character.SpentOrbs.Clear();
			});
		}

		/// <summary>100019 {id} -> {player, equipments}: a new piece of that equipment.</summary>
		[Packet(100019)]
		private static Dictionary<string, object> AddEquipment(Session _session, Dictionary<string, object> _request)
		{
			EquipmentState equipment = _session.Player.AddEquipment(_request.GetInt("id"));
			if (equipment == null) {
				return Failure("unknown equipment " + _request.GetInt("id"));
			}
			return EquipmentsReply(_session.Player, new[] { equipment.SequenceId });
		}

		/// <summary>100020 {} -> {player, equipments}: a new piece of every equipment of the catalog.</summary>
		[Packet(100020)]
		private static Dictionary<string, object> AddAllEquipments(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			List<long> added = new List<long>();
			foreach (Dictionary<string, object> row in ((List<object>)player.Catalog.EquipmentData["equipments"]).Cast<Dictionary<string, object>>()) {
				added.Add(player.AddEquipment(CharacterCatalog.Int(row, "equipment_id")).SequenceId);
			}
			return EquipmentsReply(player, added);
		}

		/// <summary>100021 {id (sequence id), level} -> {equipments}: the piece's level (1 to its star's max) and the exp that reaches it.</summary>
		[Packet(100021)]
		private static Dictionary<string, object> ModifyEquipmentLevel(Session _session, Dictionary<string, object> _request)
		{
			return ChangeEquipment(_session, _request, (_equipment, _master) => {
				List<int> levels = GrowthMasters.Of(_session).EquipmentLevelExp();
				_equipment.Level = Clamp(_request.GetInt("level"), 1, EquipmentMaxLevel(_session, _equipment, levels));
				_equipment.Exp = levels[_equipment.Level - 1];
			});
		}

		/// <summary>100022 {id, exp} -> {equipments}: the piece's total exp and the level it reaches.</summary>
		[Packet(100022)]
		private static Dictionary<string, object> ModifyEquipmentExp(Session _session, Dictionary<string, object> _request)
		{
			return ChangeEquipment(_session, _request, (_equipment, _master) => {
				List<int> levels = GrowthMasters.Of(_session).EquipmentLevelExp();
				int maxLevel = EquipmentMaxLevel(_session, _equipment, levels);
				_equipment.Exp = Clamp(_request.GetInt("exp"), 0, levels[maxLevel - 1]);
				_equipment.Level = GrowthMasters.LevelOf(levels, _equipment.Exp, maxLevel);
			});
		}

		/// <summary>100023 {id, star} -> {equipments}: the piece's star (its first to its max_star), its level kept within the new max.</summary>
		[Packet(100023)]
		private static Dictionary<string, object> ModifyEquipmentStar(Session _session, Dictionary<string, object> _request)
		{
			return ChangeEquipment(_session, _request, (_equipment, _master) => {
				_equipment.Star = Clamp(_request.GetInt("star"), CharacterCatalog.Int(_master, "star"), CharacterCatalog.Int(_master, "max_star"));
				List<int> levels = GrowthMasters.Of(_session).EquipmentLevelExp();
				_equipment.Level = Math.Min(_equipment.Level, EquipmentMaxLevel(_session, _equipment, levels));
				_equipment.Exp = Math.Min(_equipment.Exp, levels[_equipment.Level - 1]);
			});
		}

		/// <summary>100024 {id, level} -> {equipments}: the piece's skill level (1 to its max_skill_level).</summary>
		[Packet(100024)]
		private static Dictionary<string, object> ModifyEquipmentSkillLevel(Session _session, Dictionary<string, object> _request)
		{
			return ChangeEquipment(_session, _request, (_equipment, _master) => {
				_equipment.SkillLevel = Clamp(_request.GetInt("level"), 1, CharacterCatalog.Int(_master, "max_skill_level", 1));
			});
		}

		/// <summary>100025 {id} -> {equipments}: the piece at its max star, the level that star allows, and its top skill level.</summary>
		[Packet(100025)]
		private static Dictionary<string, object> SetEquipmentFullParameters(Session _session, Dictionary<string, object> _request)
		{
			return ChangeEquipment(_session, _request, (_equipment, _master) => {
				List<int> levels = GrowthMasters.Of(_session).EquipmentLevelExp();
				_equipment.Star = CharacterCatalog.Int(_master, "max_star");
				_equipment.Level = EquipmentMaxLevel(_session, _equipment, levels);
				_equipment.Exp = levels[_equipment.Level - 1];
				_equipment.SkillLevel = CharacterCatalog.Int(_master, "max_skill_level", 1);
			});
		}

		/// <summary>100026 {id} -> {equipments}: the piece as new (level 1, its first star, skill level 1).</summary>
		[Packet(100026)]
		private static Dictionary<string, object> ResetEquipmentParameters(Session _session, Dictionary<string, object> _request)
		{
			return ChangeEquipment(_session, _request, (_equipment, _master) => {
				_equipment.Level = 1;
				_equipment.Exp = 0;
				_equipment.Star = CharacterCatalog.Int(_master, "star");
				_equipment.SkillLevel = 1;
			});
		}

		/// <summary>100027 {} -> {}: empties the present box.</summary>
		[Packet(100027)]
		private static Dictionary<string, object> InboxRemoveAll(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.Presents.Clear();
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 100030 {type, id, num} -> {}: a present of num of that content (a content type of
		/// CommonConst: 1 mana ... 8 equipment; id: the item, character, token or equipment) in
		/// the box, with no time limit.
		/// </summary>
		[Packet(100030)]
		private static Dictionary<string, object> InboxSend(Session _session, Dictionary<string, object> _request)
		{
			int type = _request.GetInt("type");
			if (type < Content.MANA || Content.EQUIPMENT < type) {
				return Failure("unknown content type " + type);
			}
			_session.Player.AddPresent(new Content { Type = type, Id = _request.GetInt("id"), Amount = Math.Max(1, _request.GetInt("num", 1)) }, 0, DEBUG_PRESENT_TEXT, DateTimeOffset.UtcNow.AddDays(NO_LIMIT_DAYS).ToUnixTimeSeconds());
			return new Dictionary<string, object>();
		}

		/// <summary>100034 {num?} -> {}: a present of every orb of the catalog (num each, at least one) in the box.</summary>
		[Packet(100034)]
		private static Dictionary<string, object> InboxSendAllOrbs(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int amount = Math.Max(1, _request.GetInt("num", 1));
			foreach (Dictionary<string, object> row in ((List<object>)((Dictionary<string, object>)_session.World.ReadData("items.json"))["items"]).Cast<Dictionary<string, object>>()) {
				if (CharacterCatalog.Int(row, "item_type") == ITEM_TYPE_ORB) {
					player.AddPresent(new Content { Type = Content.ITEM, Id = CharacterCatalog.Int(row, "item_id"), Amount = amount }, 0, DEBUG_PRESENT_TEXT, DateTimeOffset.UtcNow.AddDays(NO_LIMIT_DAYS).ToUnixTimeSeconds());
				}
			}
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 100029 {unit_type, unit_id, character_id, level, star, grade, orbs[6], equipment_ids[],
		/// equipment_levels[], equipment_stars[], equipment_skill_ids[], equipment_skill_levels[]} ->
		/// {unit_type, unit_id, character, equipment}: the battle builder's made-up character as a
		/// character row (JSON) with its equipment rows (JSON, by made-up sequence ids 1..n); the
		/// equipment lists hold the gear slots, then as many accessory slots. Nothing is stored.
		/// </summary>
		[Packet(100029)]
		private static Dictionary<string, object> CharacterGetParameters(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int characterId = _request.GetInt("character_id");
			Dictionary<string, object> master = player.Catalog.Character(characterId);
			if (master == null) {
				return Failure("unknown character " + characterId);
			}
			List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
			CharacterState character = new CharacterState {
				CharacterId = characterId,
				Level = Clamp(_request.GetInt("level"), 1, levels.Count - 1),
				Grade = Clamp(_request.GetInt("grade"), 1, CharacterCatalog.Int(master, "max_grade")),
				Star = Clamp(_request.GetInt("star"), 1, MaxStar(_session)),
			};
			character.Exp = levels[character.Level - 1];
			List<int> orbs = Ints(_request, "orbs");
			for (int i = 0; i < CharacterCatalog.ORB_SLOTS && i < orbs.Count; i++) {
				character.OrbEquipped[i] = orbs[i] != 0;
			}

			// A player of its own holds the made-up character and its equipment, so the rows are
			// computed as for a held character.
			Player made = new Player { PlayerId = player.PlayerId, Level = player.Level, Catalog = player.Catalog };
			made.Characters[characterId] = character;
			List<int> ids = Ints(_request, "equipment_ids");
			List<int> equipmentLevels = Ints(_request, "equipment_levels");
			List<int> stars = Ints(_request, "equipment_stars");
			List<int> skillLevels = Ints(_request, "equipment_skill_levels");
			int slots = ids.Count / 2;
			character.Equipped[CharacterCatalog.EQUIP_GEAR] = new long[slots];
			character.Equipped[CharacterCatalog.EQUIP_ACCESSORY] = new long[ids.Count - slots];
			for (int i = 0; i < ids.Count; i++) {
				Dictionary<string, object> row = player.Catalog.Equipment(ids[i]);
				if (row == null) {
					continue;
				}
				EquipmentState equipment = made.AddEquipment(ids[i]);
				equipment.Star = Clamp(At(stars, i), CharacterCatalog.Int(row, "star"), CharacterCatalog.Int(row, "max_star"));
				equipment.Level = Clamp(At(equipmentLevels, i), 1, player.Catalog.ByStar("max_level_by_star", equipment.Star));
				equipment.SkillLevel = Clamp(At(skillLevels, i), 1, CharacterCatalog.Int(row, "max_skill_level", 1));
				equipment.EquippedCharacterId = characterId;
				bool gear = i < slots;
				character.Equipped[gear ? CharacterCatalog.EQUIP_GEAR : CharacterCatalog.EQUIP_ACCESSORY][gear ? i : i - slots] = equipment.SequenceId;
			}
			return new Dictionary<string, object> {
				{ "unit_type", _request.GetInt("unit_type") },
				{ "unit_id", _request.GetInt("unit_id") },
				{ "character", Json.Serialize(CharacterRows.CharacterRow(made, characterId)) },
				{ "equipment", CharacterRows.EquipmentsJson(made) },
			};
		}

		/// <summary>
		/// 100031 {unit_type, unit_id, equipment_type, slot_id, equipment_id, level, star, skill_id,
		/// skill_level} -> {unit_type, unit_id, equipment_type, slot_id, parameter}: a made-up piece
		/// of equipment as an equipment row (JSON; its own skill is auto_skill_id).
		/// </summary>
		[Packet(100031)]
		private static Dictionary<string, object> EquipmentGetParameters(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int equipmentId = _request.GetInt("equipment_id");
			Dictionary<string, object> row = player.Catalog.Equipment(equipmentId);
			if (row == null) {
				return Failure("unknown equipment " + equipmentId);
			}
			Player made = new Player { PlayerId = player.PlayerId, Catalog = player.Catalog };
			EquipmentState equipment = made.AddEquipment(equipmentId);
			equipment.Star = Clamp(_request.GetInt("star"), CharacterCatalog.Int(row, "star"), CharacterCatalog.Int(row, "max_star"));
			equipment.Level = Clamp(_request.GetInt("level"), 1, player.Catalog.ByStar("max_level_by_star", equipment.Star));
			equipment.SkillLevel = Clamp(_request.GetInt("skill_level"), 1, CharacterCatalog.Int(row, "max_skill_level", 1));
			return new Dictionary<string, object> {
				{ "unit_type", _request.GetInt("unit_type") },
				{ "unit_id", _request.GetInt("unit_id") },
				{ "equipment_type", _request.GetInt("equipment_type") },
				{ "slot_id", _request.GetInt("slot_id") },
				{ "parameter", Json.Serialize(CharacterRows.EquipmentRow(made, equipment)) },
			};
		}

		/// <summary>100032 {} -> {}: the characters tutorial runs again (its progress back to the start).</summary>
		[Packet(100032)]
		private static Dictionary<string, object> TutorialCharacterInit(Session _session, Dictionary<string, object> _request)
		{
			return RestartTutorial(_session, "characters");
		}

		/// <summary>100033 {} -> {}: the blacksmith tutorial runs again.</summary>
		[Packet(100033)]
		private static Dictionary<string, object> TutorialBlacksmithInit(Session _session, Dictionary<string, object> _request)
		{
			return RestartTutorial(_session, "blacksmith");
		}

		private static Dictionary<string, object> RestartTutorial(Session _session, string _name)
		{
			int version;
			if (!_session.World.TutorialVersions.TryGetValue(_name, out version)) {
				return Failure("no tutorial " + _name);
			}
			_session.Player.Tutorials[_name] = new TutorialProgress { Version = version, Step = 0, Phase = 0 };
			return new Dictionary<string, object>();
		}

		private static Dictionary<string, object> ChangeCharacter(Session _session, Dictionary<string, object> _request, Action<CharacterState, Dictionary<string, object>> _change)
		{
			Player player = _session.Player;
			int id = _request.GetInt("id");
			CharacterState character;
			if (!player.Characters.TryGetValue(id, out character)) {
				return Failure("character not held: " + id);
			}
			_change(character, player.Catalog.Character(id));
			return CharactersReply(player, new[] { id });
		}

		private static Dictionary<string, object> ChangeEquipment(Session _session, Dictionary<string, object> _request, Action<EquipmentState, Dictionary<string, object>> _change)
		{
			Player player = _session.Player;
			long id = _request.GetLong("id");
			EquipmentState equipment;
			if (!player.Equipments.TryGetValue(id, out equipment)) {
				return Failure("no equipment of sequence id " + id);
			}
			_change(equipment, player.Catalog.Equipment(equipment.EquipmentId));
			return EquipmentsReply(player, new[] { id });
		}

		private static int EquipmentMaxLevel(Session _session, EquipmentState _equipment, List<int> _levels)
		{
			return Clamp(_session.Player.Catalog.ByStar("max_level_by_star", _equipment.Star), 1, _levels.Count);
		}

		/// <summary>The top star: one above the last star the evolution table evolves from.</summary>
		private static int MaxStar(Session _session)
		{
			return GrowthMasters.Of(_session).Evolutions.Count;
		}

		/// <summary>A limit of the common master (Additional/Masters/common); none when the bundle folder has no common master.</summary>
		private static int Limit(Session _session, string _key)
		{
			string text = _session.Servers.Bundles.ReadSourceText(PATH_COMMON);
			Dictionary<string, object> common = text == null ? null : Json.Parse(text) as Dictionary<string, object>;
			return common != null && common.ContainsKey(_key) ? CharacterCatalog.Int(common, _key) : int.MaxValue;
		}

		/// <summary>A list of numbers of the request (a missing key: empty).</summary>
		private static List<int> Ints(Dictionary<string, object> _request, string _key)
		{
			object value;
			if (!_request.TryGetValue(_key, out value) || !(value is System.Collections.IEnumerable) || value is string) {
				return new List<int>();
			}
			return ((System.Collections.IEnumerable)value).Cast<object>().Select(v => Convert.ToInt32(v)).ToList();
		}

		private static int At(List<int> _list, int _index)
		{
			return _index < _list.Count ? _list[_index] : 0;
		}

		private static int Clamp(long _value, int _min, int _max)
		{
			return (int)Math.Max(_min, Math.Min(_max, _value));
		}

		private static Dictionary<string, object> PlayerReply(Player _player)
		{
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(_player) } };
		}

		private static Dictionary<string, object> CharactersReply(Player _player, IEnumerable<int> _ids)
		{
			return new Dictionary<string, object> {
				{ "player", PlayerHandlers.PlayerJson(_player) },
				{ "characters", CharacterRows.CharactersJson(_player, _ids) },
			};
		}

		private static Dictionary<string, object> EquipmentsReply(Player _player, IEnumerable<long> _ids)
		{
			return new Dictionary<string, object> {
				{ "player", PlayerHandlers.PlayerJson(_player) },
				{ "equipments", CharacterRows.EquipmentsJson(_player, _ids) },
			};
		}

		private static Dictionary<string, object> Failure(string _error)
		{
			return new Dictionary<string, object> { { "state_code", 2 }, { "error", _error } };
		}
	}
}
