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

		/// <summary>100009 {num} -> {player}: adds paid gems, keeping all gems within GEM_LIMIT.</summary>
		[Packet(100009)]
		private static Dictionary<string, object> ModifyGemPaid(Session _session, Dictionary<string, object> _request)
		{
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
