// Stands in for the game server's player packets: 201 player info, 214 profile, 202-205 profile
// edits, and the player JSON that every reply that changes the player carries.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	internal static class PlayerHandlers
	{
		/// <summary>The player as the client's Player model reads it (the "player" JSON).</summary>
		public static string PlayerJson(Player _player)
		{
			return Json.Serialize(new Dictionary<string, object> {
				{ "player_id", _player.PlayerId },
				{ "name", _player.Name },
				{ "comment", _player.Comment },
				{ "level", _player.Level },
				{ "exp", _player.Exp },
				{ "mana", _player.Mana },
				{ "gem_free", _player.GemFree },
				{ "gem_paid", _player.GemPaid },
				{ "stamina", _player.Stamina },
				{ "stamina_max", _player.StaminaMax },
				{ "stamina_recover_interval", _player.StaminaRecoverInterval },
				{ "stamina_recover_remain_time", _player.StaminaRecoverRemainTime() },
				{ "equipment_max", _player.EquipmentMax },
				{ "follow_limit", _player.FollowLimit },
				{ "follow_num", _player.Follows.Count },
				{ "icon_id", _player.IconId },
				{ "icon_frame_id", _player.IconFrameId },
				{ "guild_id", _player.GuildId },
			});
		}

		/// <summary>201 {} -> {player}</summary>
		[Packet(201)]
		private static Dictionary<string, object> PlayerInfo(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "player", PlayerJson(_session.Player) } };
		}

		/// <summary>Longest name and comment, in text elements (the client's PlayerConst).</summary>
		public const int NAME_MAX = 10;
		public const int COMMENT_MAX = 40;

		/// <summary>State codes of 202 and 203 (the client's MessageState).</summary>
		public const int NAME_TOO_LONG = 2021;
		public const int NAME_NG_WORD = 2022;
		public const int NAME_UNCHANGED = 2023;
		public const int NAME_INVALID_CHAR = 2024;
		public const int NAME_SPACE_ONLY = 2025;
		public const int COMMENT_TOO_LONG = 2031;
		public const int COMMENT_NG_WORD = 2032;
		public const int COMMENT_UNCHANGED = 2033;
		public const int COMMENT_INVALID_CHAR = 2034;

		/// <summary>
		/// 214 {} -> {player, total_power (as the power ranking computes it), arena_highest_ranking,
		/// arena_win_count}: the profile (an arena record of 0 shows "-").
		/// </summary>
		[Packet(214)]
		private static Dictionary<string, object> Profile(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> {
				{ "player", PlayerJson(_session.Player) },
				{ "total_power", Social.TotalPower(_session.Player) },
				{ "arena_highest_ranking", _session.Player.ArenaBestRanking },
				{ "arena_win_count", _session.Player.ArenaWinningCount },
			};
		}

		/// <summary>
		/// 202 {name} -> {player} with the new name; or 2025 (spaces only or empty), 2021 (more than
		/// 10 text elements), 2024 (control or private-use characters), 2022 (an NG word of
		/// Data/ng_words.json), 2023 (the current name).
		/// </summary>
		[Packet(202)]
		private static Dictionary<string, object> ChangeName(Session _session, Dictionary<string, object> _request)
		{
			string name = _request.GetString("name", string.Empty);
			int state = string.IsNullOrWhiteSpace(name) ? NAME_SPACE_ONLY
				: TextLength(name) > NAME_MAX ? NAME_TOO_LONG
				: HasInvalidChar(name) ? NAME_INVALID_CHAR
				: HasNgWord(_session.World, name) ? NAME_NG_WORD
				: name == _session.Player.Name ? NAME_UNCHANGED
				: 1;
			if (state != 1) {
				return new Dictionary<string, object> { { "state_code", state } };
			}
			_session.Player.Name = name;
			return new Dictionary<string, object> { { "player", PlayerJson(_session.Player) } };
		}

		/// <summary>
		/// 203 {comment} -> {player} with the new comment (empty is allowed); or 2031 (more than 40
		/// text elements), 2034 (control characters other than line breaks), 2032 (an NG word),
		/// 2033 (the current comment).
		/// </summary>
		[Packet(203)]
		private static Dictionary<string, object> ChangeComment(Session _session, Dictionary<string, object> _request)
		{
			string comment = _request.GetString("comment", string.Empty);
			int state = TextLength(comment) > COMMENT_MAX ? COMMENT_TOO_LONG
				: HasInvalidChar(comment.Replace("\n", string.Empty)) ? COMMENT_INVALID_CHAR
				: HasNgWord(_session.World, comment) ? COMMENT_NG_WORD
				: comment == _session.Player.Comment ? COMMENT_UNCHANGED
				: 1;
			if (state != 1) {
				return new Dictionary<string, object> { { "state_code", state } };
			}
			_session.Player.Comment = comment;
			return new Dictionary<string, object> { { "player", PlayerJson(_session.Player) } };
		}

		/// <summary>The star of a character's last evolution, which shows its second face (the client's Character.IsMaxEvolution).</summary>
		public const int MAX_EVOLUTION_STAR = 5;

		/// <summary>
		/// 204 {icon_id} -> {player} with the new face: icon ids are character id * 100 + display
		/// level, of a character the player holds (level 2 once it has its last evolution). State
		/// 2 for another face.
		/// </summary>
		[Packet(204)]
		private static Dictionary<string, object> ChangeIcon(Session _session, Dictionary<string, object> _request)
		{
			int iconId = _request.GetInt("icon_id");
			CharacterState character;
			if (!_session.Player.Characters.TryGetValue(iconId / 100, out character) || iconId % 100 < 1 || iconId % 100 > (character.Star == MAX_EVOLUTION_STAR ? 2 : 1)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no such icon" } };
			}
			_session.Player.IconId = iconId;
			return new Dictionary<string, object> { { "player", PlayerJson(_session.Player) } };
		}

		/// <summary>205 {icon_frame_id} -> {player} with the new frame; state 2 for an id below 1.</summary>
		[Packet(205)]
		private static Dictionary<string, object> ChangeIconFrame(Session _session, Dictionary<string, object> _request)
		{
			int frameId = _request.GetInt("icon_frame_id");
			if (frameId < 1) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no such frame" } };
			}
			_session.Player.IconFrameId = frameId;
			return new Dictionary<string, object> { { "player", PlayerJson(_session.Player) } };
		}

		/// <summary>Length in text elements, as the client counts it (Utility.GetStringNum).</summary>
		private static int TextLength(string _text)
		{
			return StringInfo.ParseCombiningCharacters(_text).Length;
		}

		private static bool HasInvalidChar(string _text)
		{
			foreach (char c in _text) {
				UnicodeCategory category = char.GetUnicodeCategory(c);
				if (category == UnicodeCategory.Control || category == UnicodeCategory.PrivateUse || category == UnicodeCategory.Format) {
					return true;
				}
			}
			return false;
		}

		private static bool HasNgWord(World _world, string _text)
		{
			foreach (object word in (List<object>)_world.ReadData("ng_words.json")) {
				if (_text.IndexOf((string)word, StringComparison.OrdinalIgnoreCase) >= 0) {
					return true;
				}
			}
			return false;
		}
	}
}
