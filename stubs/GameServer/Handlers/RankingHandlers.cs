// Stands in for the game server's ranking boards: 2001 arena, 2002 total power, 2003 guilds,
// 2004 rookie power, computed from the players the server knows (Model/Social.cs) and the
// guilds (Model/Guild.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class RankingHandlers
	{
		/// <summary>
		/// The board's top rows as a JSON array of OtherPlayer objects with their "ranking" and the
		/// board's power as "total_power", and the asking player's rank in it (-1 when not on it).
		/// </summary>
		private static Dictionary<string, object> Board(Session _session, List<OtherPlayerInfo> _ordered, Func<OtherPlayerInfo, int> _ranking, Func<OtherPlayerInfo, int> _power, bool _withParty)
		{
			List<object> rows = new List<object>();
			foreach (OtherPlayerInfo other in _ordered.Take(Social.RankingSize(_session.World))) {
				Dictionary<string, object> row = Social.ToJson(_session.World, other, _session.Player, _withParty);
				row["ranking"] = _ranking(other);
				row["total_power"] = _power(other);
				rows.Add(row);
			}
			OtherPlayerInfo me = _ordered.FirstOrDefault(p => p.PlayerId == _session.Player.PlayerId);
			return new Dictionary<string, object> {
				{ "ranking", Json.Serialize(rows) },
				{ "my_ranking", me != null ? _ranking(me) : -1 },
			};
		}

		/// <summary>Ordered by total power, best first (ties: the lower player id first); rank = place.</summary>
		private static Dictionary<string, object> PowerBoard(Session _session, Func<OtherPlayerInfo, bool> _filter)
		{
			List<OtherPlayerInfo> ordered = Social.All(_session.World).Where(_filter)
				.OrderByDescending(p => p.TotalPower).ThenBy(p => p.PlayerId).ToList();
			Dictionary<string, object> reply = Board(_session, ordered, p => ordered.IndexOf(p) + 1, p => p.TotalPower, false);
			OtherPlayerInfo me = Social.All(_session.World).First(p => p.PlayerId == _session.Player.PlayerId);
			reply["my_total_power"] = me.TotalPower;
			return reply;
		}

		/// <summary>2002 {} -> {ranking, my_ranking, my_total_power}: everyone by total power.</summary>
		[Packet(2002)]
		private static Dictionary<string, object> TotalPower(Session _session, Dictionary<string, object> _request)
		{
			return PowerBoard(_session, p => true);
		}

		/// <summary>
		/// 2004 {} -> {ranking, my_ranking, my_total_power}: the players up to the rookie level
		/// (Data/others.json) by total power; my_ranking -1 past that level.
		/// </summary>
		[Packet(2004)]
		private static Dictionary<string, object> RookiePower(Session _session, Dictionary<string, object> _request)
		{
			int maxLevel = Social.RookieMaxLevel(_session.World);
			return PowerBoard(_session, p => p.Level <= maxLevel);
		}

		/// <summary>
		/// 2001 {} -> {ranking (with each arena party), my_ranking, my_total_power, arena_group_no}:
		/// the arena group of the player by arena rank; a player with no arena party has no group
		/// (0, my_ranking -1) and sees the first group.
		/// </summary>
		[Packet(2001)]
		private static Dictionary<string, object> Arena(Session _session, Dictionary<string, object> _request)
		{
			List<OtherPlayerInfo> arena = Social.All(_session.World).Where(p => p.Arena != null).ToList();
			OtherPlayerInfo me = arena.FirstOrDefault(p => p.PlayerId == _session.Player.PlayerId);
			int group = me != null ? me.Arena.GetInt("group_no") : 0;
			int shown = group != 0 ? group : (arena.Count > 0 ? arena.Min(p => p.Arena.GetInt("group_no")) : 0);
			List<OtherPlayerInfo> ordered = arena.Where(p => p.Arena.GetInt("group_no") == shown)
				.OrderBy(p => p.Arena.GetInt("ranking")).ToList();
			Dictionary<string, object> reply = Board(_session, ordered, p => p.Arena.GetInt("ranking"), p => p.Arena.GetInt("total_power"), true);
			reply["my_total_power"] = me != null ? me.Arena.GetInt("total_power") : 0;
			reply["arena_group_no"] = group;
			return reply;
		}

		/// <summary>
		/// 2003 {} -> {ranking: JSON array of guilds (GuildData objects) by their guild ranking,
		/// my_ranking: JSON object of the player's guild (guild_id 0: none), next_updatetime (unix
		/// seconds of the next daily update)}.
		/// </summary>
		[Packet(2003)]
		private static Dictionary<string, object> Guild(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			List<object> rows = guilds.Guilds.Values.OrderBy(g => guilds.Ranking(g)).Take(Social.RankingSize(_session.World))
				.Select(g => (object)GuildRow(guilds, g)).ToList();
			GuildRecord mine = guilds.GuildOf(_session.Player);
			return new Dictionary<string, object> {
				{ "ranking", Json.Serialize(rows) },
				{ "my_ranking", Json.Serialize(mine != null ? GuildRow(guilds, mine) : new Dictionary<string, object> { { "guild_id", 0 } }) },
				{ "next_updatetime", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Missions.SecondsToNextDay(_session.World) },
			};
		}

		/// <summary>A guild's ranking row: what the ranking's rows and GuildData read of it.</summary>
		private static Dictionary<string, object> GuildRow(GuildWorld _guilds, GuildRecord _guild)
		{
			GuildMembership master = _guild.Master;
			Player masterPlayer = master != null ? _guilds.PlayerOf(master.PlayerId) : null;
			return new Dictionary<string, object> {
				{ "guild_id", _guild.Id },
				{ "name", _guild.Name },
				{ "level", _guild.Level },
				{ "exp", _guild.Exp },
				{ "ranking", _guilds.Ranking(_guild) },
				{ "emblem_equipment_id", _guild.EmblemEquipmentId },
				{ "emblem_skill_id", _guild.EmblemSkillId },
				{ "cnt_members", _guild.Members.Count },
				{ "master_name", masterPlayer != null ? masterPlayer.Name : string.Empty },
			};
		}
	}
}
