// Stands in for the game servers' social data: the other players (seeded in Data/others.json and
// the other accounts' players), follows and blocks, and the arena history a player can look back on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Player
	{
		/// <summary>Ids of the players this player follows (seeded or real).</summary>
		public HashSet<int> Follows { get; set; } = new HashSet<int>();

		/// <summary>Seeded players that follow this player.</summary>
		public HashSet<int> FollowedBySeeded { get; set; } = new HashSet<int>();

		/// <summary>Ids of the players this player blocks.</summary>
		public HashSet<int> Blocks { get; set; } = new HashSet<int>();

		/// <summary>Arena battles to look back on: sequence id to the rival's player id.</summary>
		public Dictionary<long, int> ArenaHistory { get; set; } = new Dictionary<long, int>();
	}

	/// <summary>
	/// Another player as the client's OtherPlayer reads it: a seeded one (Data/others.json) or the
	/// player of another account.
	/// </summary>
	public sealed class OtherPlayerInfo
	{
		public int PlayerId;
		public string Name;
		public string Comment;
		public int Level;
		public int IconId;
		public int IconFrameId;
		public bool IsNpc;
		/// <summary>Seconds since the last login; 0: playing now (a real player, or an NPC).</summary>
		public long LastLoginSecondsAgo;
		public int TotalPower;
		public int GuildId;
		/// <summary>Seeded counts; the real players' follows are added when shown.</summary>
		public int FollowCount;
		public int FollowerCount;
		/// <summary>A seeded player that follows every new player.</summary>
		public bool FollowsNewPlayers;
		/// <summary>Arena standing; null when the player has no arena party.</summary>
		public Dictionary<string, object> Arena;
		/// <summary>The arena party's members ({character_id, star, level, grade, type, sort}).</summary>
		public List<object> Characters = new List<object>();
		/// <summary>The real player behind it; null for a seeded one.</summary>
		public Player Real;
	}

	public static class Social
	{
		private const string DATA_FILE = "others.json";

		/// <summary>Party id of the arena party (the client's HeroConst.PartyCategory.ARENA), also the scene_type of 208.</summary>
		public const int ARENA_PARTY_ID = 5;

		private static Dictionary<string, object> Data(World _world)
		{
			return (Dictionary<string, object>)_world.ReadData(DATA_FILE);
		}

		public static int RookieMaxLevel(World _world)
		{
			return Data(_world).GetInt("rookie_max_level", 30);
		}

		public static int RankingSize(World _world)
		{
			return Data(_world).GetInt("ranking_size", 100);
		}

		/// <summary>Every player other players can see: the seeded ones and every account's player.</summary>
		public static List<OtherPlayerInfo> All(World _world)
		{
			List<OtherPlayerInfo> all = new List<OtherPlayerInfo>();
			foreach (object entry in (List<object>)Data(_world)["players"]) {
				all.Add(FromSeed((Dictionary<string, object>)entry));
			}
			foreach (Account account in _world.Accounts) {
				all.Add(FromPlayer(account.Player));
			}
			return all;
		}

		public static OtherPlayerInfo Find(World _world, int _playerId)
		{
			return All(_world).FirstOrDefault(p => p.PlayerId == _playerId);
		}

		private static OtherPlayerInfo FromSeed(Dictionary<string, object> _seed)
		{
			return new OtherPlayerInfo {
				PlayerId = _seed.GetInt("player_id"),
				Name = _seed.GetString("name", string.Empty),
				Comment = _seed.GetString("comment", string.Empty),
				Level = _seed.GetInt("level"),
				IconId = _seed.GetInt("icon_id"),
				IconFrameId = _seed.GetInt("icon_frame_id"),
				IsNpc = _seed.ContainsKey("is_npc") && (bool)_seed["is_npc"],
				LastLoginSecondsAgo = _seed.GetLong("last_login_seconds_ago"),
				TotalPower = _seed.GetInt("total_power"),
				GuildId = _seed.GetInt("guild_id"),
				FollowCount = _seed.GetInt("follow_count"),
				FollowerCount = _seed.GetInt("follower_count"),
				FollowsNewPlayers = _seed.ContainsKey("follows_new_players") && (bool)_seed["follows_new_players"],
				Arena = _seed.ContainsKey("arena") ? (Dictionary<string, object>)_seed["arena"] : null,
				Characters = _seed.ContainsKey("characters") ? (List<object>)_seed["characters"] : new List<object>(),
			};
		}

		/// <summary>
		/// A real player as others see it: its total power is its home party's (the characters'
		/// powers as the character model computes them). There is no arena yet, so it has no arena
		/// party.
		/// </summary>
		private static OtherPlayerInfo FromPlayer(Player _player)
		{
			return new OtherPlayerInfo {
				PlayerId = _player.PlayerId,
				Name = _player.Name,
				Comment = _player.Comment,
				Level = _player.Level,
				IconId = _player.IconId,
				IconFrameId = _player.IconFrameId,
				TotalPower = TotalPower(_player),
				GuildId = _player.GuildId,
				FollowCount = 0,
				FollowerCount = 0,
				Real = _player,
			};
		}

		/// <summary>Party id of the home party, whose power is the player's total power.</summary>
		private const int HOME_PARTY_ID = 1;

		public static int TotalPower(Player _player)
		{
			List<int> party;
			if (!_player.Parties.TryGetValue(HOME_PARTY_ID, out party)) {
				return 0;
			}
			int power = 0;
			foreach (int characterId in party) {
				CharacterState character;
				if (_player.Characters.TryGetValue(characterId, out character)) {
					power += CharacterRows.TotalPower(_player, character, CharacterRows.BaseParameters(_player.Catalog.Character(characterId), character), CharacterRows.OrbParameters(_player, character));
				}
			}
			return power;
		}

		/// <summary>True when _other follows _player.</summary>
		public static bool FollowsPlayer(OtherPlayerInfo _other, Player _player)
		{
			return _other.Real != null ? _other.Real.Follows.Contains(_player.PlayerId) : _player.FollowedBySeeded.Contains(_other.PlayerId);
		}

		/// <summary>Players (of any account) who follow _playerId.</summary>
		private static int RealFollowers(World _world, int _playerId)
		{
			return _world.Accounts.Count(a => a.Player.Follows.Contains(_playerId));
		}

		/// <summary>How many follow _player: the seeded players that follow it and the real ones.</summary>
		public static int FollowerCount(World _world, Player _player)
		{
			return _player.FollowedBySeeded.Count + RealFollowers(_world, _player.PlayerId);
		}

		/// <summary>
		/// The other player's JSON object as seen by _viewer: profile, guild, relation state and,
		/// when _withParty, the arena party keyed by its party id.
		/// </summary>
		public static Dictionary<string, object> ToJson(World _world, OtherPlayerInfo _other, Player _viewer, bool _withParty)
		{
			int followCount = _other.Real != null ? _other.Real.Follows.Count : _other.FollowCount;
			int followerCount = _other.Real != null ? FollowerCount(_world, _other.Real) : _other.FollowerCount + RealFollowers(_world, _other.PlayerId);
			Dictionary<string, object> json = new Dictionary<string, object> {
				{ "player_id", _other.PlayerId },
				{ "name", _other.Name },
				{ "comment", _other.Comment },
				{ "level", _other.Level },
				{ "icon_id", _other.IconId },
				{ "icon_frame_id", _other.IconFrameId },
				{ "is_npc", _other.IsNpc ? 1 : 0 },
				{ "last_login_at", _other.LastLoginSecondsAgo > 0 ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() - _other.LastLoginSecondsAgo : 0 },
				{ "total_power", _other.TotalPower },
				{ "latest_arena_best_ranking", _other.Arena != null ? _other.Arena.GetInt("highest_ranking") : 0 },
				{ "total_arena_winning_count", _other.Arena != null ? _other.Arena.GetInt("winning_count") : 0 },
				{ "guild_id", _other.GuildId },
				{ "state", new Dictionary<string, object> {
					{ "follow", _viewer.Follows.Contains(_other.PlayerId) ? 1 : 0 },
					{ "follower", FollowsPlayer(_other, _viewer) ? 1 : 0 },
					{ "block", _viewer.Blocks.Contains(_other.PlayerId) ? 1 : 0 },
					{ "follow_count", followCount },
					{ "follower_count", followerCount },
				} },
			};
			GuildRecord guild = GuildWorld.Of(_world).Find(_other.GuildId);
			if (guild != null) {
				json["guild_name"] = guild.Name;
				json["guild_level"] = guild.Level;
				json["guild_emblem_equipment_id"] = guild.EmblemEquipmentId;
				json["guild_emblem_skill_id"] = guild.EmblemSkillId;
			}
			if (_withParty && _other.Arena != null) {
				json["parties"] = new Dictionary<string, object> {
					{ ARENA_PARTY_ID.ToString(), ArenaParty(_other) },
				};
			}
			return json;
		}

		private static Dictionary<string, object> ArenaParty(OtherPlayerInfo _other)
		{
			return new Dictionary<string, object> {
				{ "party_id", ARENA_PARTY_ID },
				{ "arena_ranking", _other.Arena.GetInt("ranking") },
				{ "arena_highest_ranking", _other.Arena.GetInt("highest_ranking") },
				{ "arena_group_no", _other.Arena.GetInt("group_no") },
				{ "total_power", _other.Arena.GetInt("total_power") },
				{ "characters", _other.Characters },
			};
		}

		[NewPlayer]
		private static void NewPlayer(World _world, Player _player)
		{
			foreach (OtherPlayerInfo other in All(_world)) {
				if (other.FollowsNewPlayers) {
					_player.FollowedBySeeded.Add(other.PlayerId);
				}
			}
			foreach (object entry in (List<object>)Data(_world)["arena_history"]) {
				Dictionary<string, object> battle = (Dictionary<string, object>)entry;
				_player.ArenaHistory[battle.GetLong("sequence_id")] = battle.GetInt("player_id");
			}
		}
	}
}
