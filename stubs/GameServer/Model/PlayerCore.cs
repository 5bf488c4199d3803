// Stands in for the game server's records of the player core: the present box, the login bonus,
// the news the player has read; and the player's level table and possession limits, read from the
// masters the client reads (Bundles/Additional/Masters/player.json and common.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GameServer
{
	public sealed partial class Player
	{
		/// <summary>The present box, oldest first.</summary>
		public List<Present> Presents { get; } = new List<Present>();

		public long NextPresentId { get; set; } = 1;

		/// <summary>Days of the login bonus loop taken so far (the day number of the last bonus).</summary>
		public int LoginBonusCount { get; set; }

		/// <summary>The local date (the account's time zone) of the last login bonus, yyyy-MM-dd; null: never.</summary>
		public string LoginBonusDate { get; set; }

		/// <summary>Indexes of the one-time login bonuses already given.</summary>
		public HashSet<int> OnceLoginBonusesTaken { get; } = new HashSet<int>();

		/// <summary>When the player last opened the news (Unix seconds).</summary>
		public long NewsReadTime { get; set; }

		/// <summary>Puts a present in the box.</summary>
		public Present AddPresent(Content _content, int _commentId, string _commentText, long _expiredAt)
		{
			Present present = new Present {
				Id = this.NextPresentId++,
				Content = _content,
				CommentId = _commentId,
				CommentText = _commentText ?? string.Empty,
				ExpiredAt = _expiredAt,
			};
			this.Presents.Add(present);
			return present;
		}
	}

	/// <summary>Something a present, a login bonus or a reward gives (content types as the client's CommonConst).</summary>
	public sealed class Content
	{
		public const int MANA = 1;
		public const int GEM = 2;
		public const int ITEM = 3;
		public const int CHARACTER = 4;
		public const int TOKEN = 5;
		public const int STAMINA = 6;
		public const int PLAYER_EXP = 7;
		public const int EQUIPMENT = 8;

		public int Type { get; set; }

		public int Id { get; set; }

		public int Amount { get; set; }

		public int EquipmentType { get; set; }

		public int Star { get; set; }

		/// <summary>A content from a data row {content_type, content_id, content_amount, equipment_type, star}.</summary>
		public static Content FromRow(Dictionary<string, object> _row)
		{
			return new Content {
				Type = _row.GetInt("content_type"),
				Id = _row.GetInt("content_id"),
				Amount = _row.GetInt("content_amount"),
				EquipmentType = _row.GetInt("equipment_type"),
				Star = _row.GetInt("star"),
			};
		}
	}

	/// <summary>One present of the box.</summary>
	public sealed class Present
	{
		public long Id { get; set; }

		public Content Content { get; set; }

		/// <summary>Text of the stash table (comment_0001...); 0: CommentText is shown.</summary>
		public int CommentId { get; set; }

		public string CommentText { get; set; }

		/// <summary>Unix seconds after which the present is gone; 0: no limit.</summary>
		public long ExpiredAt { get; set; }

		/// <summary>The present as the client's StashData reads it.</summary>
		public Dictionary<string, object> ToJson()
		{
			return new Dictionary<string, object> {
				{ "inbox_id", this.Id },
				{ "content_type", this.Content.Type },
				{ "content_id", this.Content.Id },
				{ "content_amount", this.Content.Amount },
				{ "equipment_type", this.Content.EquipmentType },
				{ "star", this.Content.Star },
				{ "comment_id", this.CommentId },
				{ "comment_text", this.CommentText },
				{ "expired_at", this.ExpiredAt },
			};
		}
	}

	/// <summary>
	/// Gives contents to a player, within the limits of the common master: gems (209), stamina
	/// (204); mana stops at its cap; player exp raises the level by the player master. Items,
	/// characters, tokens and equipment go to the characters' model (Model/Characters.cs), within
	/// its limits (an item's maximum: 2; a full equipment box: 219); a character held already
	/// comes as its soul stones.
	/// </summary>
	public static class Contents
	{
		public const int STATE_OK = 1;
		public const int STATE_NOT_GIVEN = 2;
		public const int STATE_LIMIT_STAMINA = 204;
		public const int STATE_LIMIT_GEM = 209;
		public const int STATE_LIMIT_EQUIPMENT = 219;

		/// <summary>
		/// Gives the content; returns 1, or the state code of what stopped it (nothing is given
		/// then). What changed in the characters' model goes in the reply ("items", "characters",
		/// "equipments").
		/// </summary>
		public static int Grant(Session _session, Content _content, Dictionary<string, object> _reply)
		{
			Player player = _session.Player;
			Dictionary<string, object> common = Masters.Common(_session);
			switch (_content.Type) {
			case Content.MANA:
				player.Mana = (int)Math.Min((long)player.Mana + _content.Amount, common.GetInt("MANA_LIMIT", int.MaxValue));
				return STATE_OK;
			case Content.GEM:
				if ((long)player.GemFree + player.GemPaid + _content.Amount > common.GetInt("GEM_LIMIT", int.MaxValue)) {
					return STATE_LIMIT_GEM;
				}
				player.GemFree += _content.Amount;
				return STATE_OK;
			case Content.STAMINA:
				if (player.Stamina >= common.GetInt("STAMINA_LIMIT", int.MaxValue)) {
					return STATE_LIMIT_STAMINA;
				}
				player.Stamina = Math.Min(player.Stamina + _content.Amount, common.GetInt("STAMINA_LIMIT", int.MaxValue));
				return STATE_OK;
			case Content.PLAYER_EXP:
				AddExp(_session, _content.Amount);
				return STATE_OK;
			case Content.ITEM:
				if (!player.AddItem(_content.Id, _content.Amount)) {
					return STATE_NOT_GIVEN;
				}
				_reply["items"] = CharacterRows.ItemsJson(player);
				return STATE_OK;
			case Content.CHARACTER:
				if (!player.AddCharacter(_content.Id)) {
					return ConvertToSoulStones(_session, _content.Id, _reply);
				}
				_reply["characters"] = CharacterRows.CharactersJson(player);
				return STATE_OK;
			case Content.TOKEN:
				return player.AddToken(_content.Id, _content.Amount) ? STATE_OK : STATE_NOT_GIVEN;
			case Content.EQUIPMENT:
				if (player.Equipments.Count + Math.Max(1, _content.Amount) > player.EquipmentMax) {
					return STATE_LIMIT_EQUIPMENT;
				}
				for (int i = 0; i < Math.Max(1, _content.Amount); i++) {
					if (player.AddEquipment(_content.Id) == null) {
						return STATE_NOT_GIVEN;
					}
				}
				_reply["equipments"] = CharacterRows.EquipmentsJson(player);
				return STATE_OK;
			}
			return STATE_NOT_GIVEN;
		}

		/// <summary>
		/// A character already held comes as its soul stones, as a draw gives them; the reply's
		/// "convert" (a JSON array of {before_type, before_id, after_type, after_id, after_amount})
		/// tells the client what became what.
		/// </summary>
		private static int ConvertToSoulStones(Session _session, int _characterId, Dictionary<string, object> _reply)
		{
			Dictionary<string, object> master = _session.Player.Catalog.Character(_characterId);
			if (master == null) {
				return STATE_NOT_GIVEN;
			}
			int soulItemId = CharacterCatalog.Int(master, "soul_item_id");
			int souls = GachaGrants.SoulStones(_session, master);
			if (!_session.Player.AddItem(soulItemId, souls)) {
				return STATE_NOT_GIVEN;
			}
			object earlier;
			List<object> convert = _reply.TryGetValue("convert", out earlier) ? (List<object>)Json.Parse((string)earlier) : new List<object>();
			convert.Add(new Dictionary<string, object> {
				{ "before_type", Content.CHARACTER },
				{ "before_id", _characterId },
				{ "after_type", Content.ITEM },
				{ "after_id", soulItemId },
				{ "after_amount", souls },
			});
			_reply["convert"] = Json.Serialize(convert);
			_reply["items"] = CharacterRows.ItemsJson(_session.Player);
			return STATE_OK;
		}

		/// <summary>
		/// Adds experience and raises the level while the total reaches the next level (player
		/// master: "exp" from each level to the next, 0 at the cap); a new level brings its stamina
		/// cap, follow limit and equipment box, and fills the stamina.
		/// </summary>
		public static void AddExp(Session _session, int _exp)
		{
			Player player = _session.Player;
			List<Dictionary<string, object>> levels = Masters.PlayerLevels(_session);
			player.Exp += _exp;
			bool levelUp = false;
			while (player.Level >= 1 && player.Level < levels.Count) {
				Dictionary<string, object> row = levels[player.Level - 1];
				int toNext = row.GetInt("exp");
				if (toNext <= 0 || player.Exp < AccumulatedExp(levels, player.Level) + toNext) {
					break;
				}
				player.Level++;
				levelUp = true;
			}
			if (player.Level >= levels.Count && levels.Count > 0) {
				// At the cap the total stops at the cap's own start.
				player.Exp = Math.Min(player.Exp, AccumulatedExp(levels, levels.Count));
			}
			if (levelUp) {
				Dictionary<string, object> level = levels[player.Level - 1];
				player.StaminaMax = level.GetInt("stamina_max", player.StaminaMax);
				player.FollowLimit = level.GetInt("follow_limit", player.FollowLimit);
				player.EquipmentMax = level.GetInt("equipment_max", player.EquipmentMax);
				player.Stamina = Math.Max(player.Stamina, player.StaminaMax);
			}
		}

		/// <summary>Total experience at the start of the level.</summary>
		private static int AccumulatedExp(List<Dictionary<string, object>> _levels, int _level)
		{
			int total = 0;
			for (int i = 0; i < _level - 1 && i < _levels.Count; i++) {
				total += _levels[i].GetInt("exp");
			}
			return total;
		}
	}

	/// <summary>The masters of the bundle folder, as the server reads them (the client reads the same files).</summary>
	public static class Masters
	{
		public static Dictionary<string, object> Common(Session _session)
		{
			return Read(_session, "common") as Dictionary<string, object> ?? new Dictionary<string, object>();
		}

		/// <summary>Rows of the player master: levels[n] is level n + 1.</summary>
		public static List<Dictionary<string, object>> PlayerLevels(Session _session)
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			Dictionary<string, object> master = Read(_session, "player") as Dictionary<string, object>;
			List<object> levels = master != null ? master["levels"] as List<object> : null;
			if (levels != null) {
				foreach (object row in levels) {
					rows.Add((Dictionary<string, object>)row);
				}
			}
			return rows;
		}

		private static object Read(Session _session, string _name)
		{
			string path = Path.Combine(_session.Settings.BundlesPath, "Additional", "Masters", _name + ".json");
			return File.Exists(path) ? Json.Parse(File.ReadAllText(path)) : null;
		}
	}

	/// <summary>The player core's data files, and what a new player starts with.</summary>
	internal static class PlayerCoreData
	{
		/// <summary>Days a present of the box keeps.</summary>
		public const int PRESENT_DAYS = 30;

		/// <summary>A new player's box holds the welcome presents of Data/presents.json.</summary>
		[NewPlayer]
		private static void GiveWelcomePresents(World _world, Player _player)
		{
			long expiredAt = DateTimeOffset.UtcNow.AddDays(PRESENT_DAYS).ToUnixTimeSeconds();
			foreach (object row in (List<object>)_world.ReadData("presents.json")) {
				Dictionary<string, object> present = (Dictionary<string, object>)row;
				_player.AddPresent(Content.FromRow(present), present.GetInt("comment_id"), present.GetString("comment_text"), expiredAt);
			}
		}

		/// <summary>Rows of a list in a data file (or under a key of an object data file).</summary>
		public static List<Dictionary<string, object>> Rows(World _world, string _fileName, string _key = null)
		{
			object data = _world.ReadData(_fileName);
			if (_key != null) {
				data = ((Dictionary<string, object>)data)[_key];
			}
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			foreach (object row in (List<object>)data) {
				rows.Add((Dictionary<string, object>)row);
			}
			return rows;
		}

		/// <summary>Unix seconds of a date written as ISO 8601 in a data file.</summary>
		public static long UnixTime(string _date)
		{
			return DateTimeOffset.Parse(_date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUnixTimeSeconds();
		}

		/// <summary>Today in the account's time zone (UTC when the zone is unknown).</summary>
		public static string LocalDate(Account _account)
		{
			TimeZoneInfo zone = TimeZoneInfo.Utc;
			try {
				zone = TimeZoneInfo.FindSystemTimeZoneById(_account.TimeZone);
			}
			catch (Exception) {
			}
			return TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, zone).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
	}
}
