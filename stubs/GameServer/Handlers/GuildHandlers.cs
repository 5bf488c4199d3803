// Stands in for the game server's guild packets (1901-1917), as Guild.cs and the guild views read them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class GuildHandlers
	{
		private static readonly string[] CONFIG_KEYS = { "cfg_activity", "cfg_chat", "cfg_play_peak", "cfg_join_rule" };

		/// <summary>
		/// 1901 {} -> {json_guild (with members and roles), json_cheer_send_members, need_change_master,
		/// cnt_enrolls, topics (native list)} of the player's guild; nothing when the player has none.
		/// </summary>
		[Packet(1901)]
		private static Dictionary<string, object> GuildHome(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			me.GuildLastSeen = DateTime.UtcNow;
			GuildRecord guild = guilds.GuildOf(me);
			if (guild == null) {
				return new Dictionary<string, object>();
			}
			List<object> topics = guild.Topics.Select(t => (object)new Dictionary<string, object> {
				{ "type", t.Type },
				{ "guild_id", guild.Id },
				{ "guild_name", guild.Name },
				{ "player_id", t.PlayerId },
				{ "player_name", t.PlayerName ?? string.Empty },
				{ "guild_level", t.GuildLevel },
				{ "role", t.Role },
				{ "elapse_time", (long)(DateTime.UtcNow - t.At).TotalMilliseconds },
			}).ToList();
			bool masterAway = guild.Member(me.PlayerId).Role != GuildRoleId.MASTER && guilds.MasterAway(guild);
			return new Dictionary<string, object> {
				{ "json_guild", Json.Serialize(GuildMap(guilds, guild, me, true)) },
				{ "json_cheer_send_members", Json.Serialize(guilds.CheeredToday(me)) },
				{ "need_change_master", masterAway ? 1 : 0 },
				{ "cnt_enrolls", guild.Enrolls.Count },
				{ "topics", topics },
			};
		}

		/// <summary>
		/// 1902 {name?, guild_id?, cfg_activity?, cfg_chat?, cfg_play_peak?, cfg_join_rule?} ->
		/// {json_guilds}: the guilds whose name holds the name, with that id, and with each setting given.
		/// </summary>
		[Packet(1902)]
		private static Dictionary<string, object> Search(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			IEnumerable<GuildRecord> found = guilds.Guilds.Values;
			string name = _request.GetString("name");
			if (!string.IsNullOrEmpty(name)) {
				found = found.Where(g => g.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
			}
			if (_request.ContainsKey("guild_id")) {
				int guildId = _request.GetInt("guild_id");
				found = found.Where(g => g.Id == guildId);
			}
			foreach (string key in CONFIG_KEYS) {
				if (_request.ContainsKey(key)) {
					int value = _request.GetInt(key);
					found = found.Where(g => Config(g, key) == value);
				}
			}
			return GuildList(guilds, found.OrderBy(g => g.Id), _session.Player);
		}

		/// <summary>
		/// 1903 {} -> {json_guilds}: guilds the player could ask to join (not its own, not full, not
		/// invitation only), fullest first.
		/// </summary>
		[Packet(1903)]
		private static Dictionary<string, object> Recommend(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			IEnumerable<GuildRecord> found = guilds.Guilds.Values
				.Where(g => g.Id != me.GuildId && g.Members.Count < guilds.MaxMembers && g.CfgJoinRule != GuildJoinRule.INVITE)
				.OrderByDescending(g => g.Members.Count).ThenBy(g => g.Id)
				.Take(guilds.RecommendCount);
			return GuildList(guilds, found, me);
		}

		/// <summary>
		/// 1904 {name, intro, emblem_equipment_id, emblem_skill_id, cfg_*} -> {json_guild}: a new guild
		/// with the player as its master; the player's join requests end. Errors: in a guild 1902,
		/// name 1916-1919, intro 1920-1922.
		/// </summary>
		[Packet(1904)]
		private static Dictionary<string, object> Create(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			if (guilds.GuildOf(me) != null) {
				return State(GuildState.IN_GUILD);
			}
			string name = _request.GetString("name", string.Empty);
			string intro = _request.GetString("intro", string.Empty);
			int check = CheckName(guilds, name);
			if (check == 1) {
				check = CheckIntro(guilds, intro);
			}
			if (check != 1) {
				return State(check);
			}
			GuildRecord guild = guilds.Create(me, name);
			guild.Intro = intro;
			Update(guild, _request);
			return new Dictionary<string, object> { { "json_guild", Json.Serialize(GuildMap(guilds, guild, me, true)) } };
		}

		/// <summary>1905 {guild_id} -> {json_guild} of any guild; 1901 when there is no such guild.</summary>
		[Packet(1905)]
		private static Dictionary<string, object> Detail(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			GuildRecord guild = guilds.Find(_request.GetInt("guild_id"));
			if (guild == null) {
				return State(GuildState.NO_GUILD);
			}
			return new Dictionary<string, object> { { "json_guild", Json.Serialize(GuildMap(guilds, guild, _session.Player, true)) } };
		}

		/// <summary>
		/// 1906 {name?, intro?, strategy?, emblem_equipment_id?, emblem_skill_id?, cfg_*?} -> {}: the
		/// master changes the guild's settings; a new join rule turns the waiting players away.
		/// Errors: not the master 2, name 1916-1919, intro 1920-1922, strategy 1923-1925.
		/// </summary>
		[Packet(1906)]
		private static Dictionary<string, object> Settings(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.GuildOf(me);
			if (guild == null || guild.Member(me.PlayerId).Role != GuildRoleId.MASTER) {
				return State(GuildState.ERROR);
			}
			int check = 1;
			if (_request.ContainsKey("name")) {
				check = CheckName(guilds, _request.GetString("name", string.Empty));
			}
			if (check == 1 && _request.ContainsKey("intro")) {
				check = CheckIntro(guilds, _request.GetString("intro", string.Empty));
			}
			if (check == 1 && _request.ContainsKey("strategy")) {
				check = guilds.CheckText(_request.GetString("strategy", string.Empty), guilds.StrategyMax, false,
					GuildState.STRATEGY_LENGTH, GuildState.STRATEGY_CHARACTER, GuildState.STRATEGY_NG_WORD, 0);
			}
			if (check != 1) {
				return State(check);
			}
			if (_request.ContainsKey("name")) {
				guild.Name = _request.GetString("name");
			}
			if (_request.ContainsKey("intro")) {
				guild.Intro = _request.GetString("intro");
			}
			if (_request.ContainsKey("strategy")) {
				guild.Strategy = _request.GetString("strategy");
			}
			if (_request.ContainsKey("cfg_join_rule") && _request.GetInt("cfg_join_rule") != guild.CfgJoinRule) {
				guild.Enrolls.Clear();
			}
			Update(guild, _request);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1907 {guild_id, invite_flag} -> {}: joins at once (join rule AUTO, or INVITE with the
		/// invitation), or asks to join (APPROVE). Errors: no guild 1901, in a guild 1902, a request
		/// already waiting 1903, full 1904, no room for more requests 1905, invitation only 2.
		/// </summary>
		[Packet(1907)]
		private static Dictionary<string, object> Enroll(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.Find(_request.GetInt("guild_id"));
			if (guild == null) {
				return State(GuildState.NO_GUILD);
			}
			if (guilds.GuildOf(me) != null) {
				return State(GuildState.IN_GUILD);
			}
			if (guild.Members.Count >= guilds.MaxMembers) {
				return State(GuildState.MAX_MEMBERS);
			}
			switch (guild.CfgJoinRule) {
			case GuildJoinRule.INVITE:
				if (_request.GetInt("invite_flag") != 1) {
					return State(GuildState.ERROR);
				}
				guilds.Join(guild, me, GuildRoleId.MEMBER);
				break;
			case GuildJoinRule.AUTO:
				guilds.Join(guild, me, GuildRoleId.MEMBER);
				break;
			default:
				if (guilds.EnrolledGuilds(me).Count >= guilds.MaxEnrolls) {
					return State(GuildState.ALREADY_ENROLLED);
				}
				if (guild.Members.Count + guild.Enrolls.Count >= guilds.MaxMembers) {
					return State(GuildState.MAX_ENROLLS);
				}
				guild.Enrolls.Add(me.PlayerId);
				break;
			}
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1908 {guild_id} -> {json_enrolls}: the players waiting to join the player's guild, for its
		/// master and sub masters. Error 2 for anyone else.
		/// </summary>
		[Packet(1908)]
		private static Dictionary<string, object> EnrollList(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			GuildRecord guild = ManagedGuild(guilds, _session.Player);
			if (guild == null || guild.Id != _request.GetInt("guild_id")) {
				return State(GuildState.ERROR);
			}
			List<object> enrolls = guild.Enrolls.Select(id => guilds.PlayerOf(id)).Where(p => p != null)
				.Select(p => (object)PlayerMap(guilds, p)).ToList();
			return new Dictionary<string, object> { { "json_enrolls", Json.Serialize(enrolls) } };
		}

		/// <summary>
		/// 1909 {target_player_id} -> {}: a master or sub master lets a waiting player in. Errors: no
		/// such request 2, the player joined elsewhere meanwhile 1902 (the request ends), full 1904.
		/// </summary>
		[Packet(1909)]
		private static Dictionary<string, object> Approve(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			GuildRecord guild = ManagedGuild(guilds, _session.Player);
			Player target = guilds.PlayerOf(_request.GetInt("target_player_id"));
			if (guild == null || target == null || !guild.Enrolls.Contains(target.PlayerId)) {
				return State(GuildState.ERROR);
			}
			if (guilds.GuildOf(target) != null) {
				guild.Enrolls.Remove(target.PlayerId);
				return State(GuildState.IN_GUILD);
			}
			if (guild.Members.Count >= guilds.MaxMembers) {
				return State(GuildState.MAX_MEMBERS);
			}
			guilds.Join(guild, target, GuildRoleId.MEMBER);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1910 {} -> {}: the player leaves (a master must hand the role on first: 2). 1910
		/// {target_player_id} -> {}: the master removes any other member, a sub master a member under
		/// the sub masters; else 2.
		/// </summary>
		[Packet(1910)]
		private static Dictionary<string, object> Leave(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.GuildOf(me);
			if (guild == null) {
				return State(GuildState.NO_GUILD);
			}
			int myRole = guild.Member(me.PlayerId).Role;
			if (!_request.ContainsKey("target_player_id")) {
				if (myRole == GuildRoleId.MASTER) {
					return State(GuildState.ERROR);
				}
				guilds.Leave(guild, me, GuildTopicType.LEFT);
				return new Dictionary<string, object>();
			}
			Player target = guilds.PlayerOf(_request.GetInt("target_player_id"));
			GuildMembership member = target != null ? guild.Member(target.PlayerId) : null;
			if (member == null || !Outranks(myRole, member.Role)) {
				return State(GuildState.ERROR);
			}
			guilds.Leave(guild, target, GuildTopicType.REMOVED);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1911 {target_player_id} -> {}: the master hands the master role to a member (and becomes a
		/// member), or a member takes it from a master who stayed away (target: the master). Else 2.
		/// </summary>
		[Packet(1911)]
		private static Dictionary<string, object> ChangeMaster(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.GuildOf(me);
			Player target = guilds.PlayerOf(_request.GetInt("target_player_id"));
			GuildMembership member = guild != null && target != null ? guild.Member(target.PlayerId) : null;
			if (member == null || target == me) {
				return State(GuildState.ERROR);
			}
			GuildMembership mine = guild.Member(me.PlayerId);
			if (mine.Role == GuildRoleId.MASTER) {
				guilds.SetRole(guild, me, GuildRoleId.MEMBER);
				guilds.SetRole(guild, target, GuildRoleId.MASTER);
			}
			else if (member.Role == GuildRoleId.MASTER && guilds.MasterAway(guild)) {
				guilds.SetRole(guild, target, GuildRoleId.MEMBER);
				guilds.SetRole(guild, me, GuildRoleId.MASTER);
			}
			else {
				return State(GuildState.ERROR);
			}
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1912 {target_player_id, role} -> {}: the master gives any role but master to another
		/// member, a sub master a role under the sub masters to a member under them; MEMBER takes a
		/// role back. Errors: not allowed or the role is full 2.
		/// </summary>
		[Packet(1912)]
		private static Dictionary<string, object> GiveRole(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.GuildOf(me);
			Player target = guilds.PlayerOf(_request.GetInt("target_player_id"));
			GuildMembership member = guild != null && target != null ? guild.Member(target.PlayerId) : null;
			int role = _request.GetInt("role");
			if (member == null || role == GuildRoleId.MASTER || !guilds.Roles.ContainsKey(role)) {
				return State(GuildState.ERROR);
			}
			int myRole = guild.Member(me.PlayerId).Role;
			if (!Outranks(myRole, member.Role) || (myRole == GuildRoleId.SUB_MASTER && role == GuildRoleId.SUB_MASTER)) {
				return State(GuildState.ERROR);
			}
			if (member.Role != role && guild.Members.Count(m => m.Role == role) >= guilds.Roles[role][0]) {
				return State(GuildState.ERROR);
			}
			guilds.SetRole(guild, target, role);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1913 {target_player_id} -> {player}: cheers another member of the player's guild, which
		/// gives the player stamina. Errors: no cheer left today 1913, that member cheered today 1914,
		/// not a fellow member 2.
		/// </summary>
		[Packet(1913)]
		private static Dictionary<string, object> Cheer(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.GuildOf(me);
			int targetId = _request.GetInt("target_player_id");
			if (guild == null || targetId == me.PlayerId || guild.Member(targetId) == null) {
				return State(GuildState.ERROR);
			}
			List<int> cheered = guilds.CheeredToday(me);
			if (cheered.Contains(targetId)) {
				return State(GuildState.CHEER_ALREADY);
			}
			if (cheered.Count >= guilds.CheerMax) {
				return State(GuildState.CHEER_NONE_LEFT);
			}
			cheered.Add(targetId);
			me.Stamina += guilds.CheerStamina;
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(me) } };
		}

		/// <summary>1914 {} -> {emblem_equipments, emblem_skills (native lists)}: the emblem parts to pick from.</summary>
		[Packet(1914)]
		private static Dictionary<string, object> RefBook(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			return new Dictionary<string, object> {
				{ "emblem_equipments", guilds.EmblemEquipments.Cast<object>().ToList() },
				{ "emblem_skills", guilds.EmblemSkills.Cast<object>().ToList() },
			};
		}

		/// <summary>
		/// 1915 {guild_id} -> {}: the player takes back its request to join that guild. 1915
		/// {target_player_id} -> {}: a master or sub master turns a waiting player away. Else 2.
		/// </summary>
		[Packet(1915)]
		private static Dictionary<string, object> CancelEnroll(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			if (_request.ContainsKey("target_player_id")) {
				GuildRecord managed = ManagedGuild(guilds, me);
				if (managed == null || !managed.Enrolls.Remove(_request.GetInt("target_player_id"))) {
					return State(GuildState.ERROR);
				}
				return new Dictionary<string, object>();
			}
			GuildRecord guild = guilds.Find(_request.GetInt("guild_id"));
			if (guild == null) {
				return State(GuildState.NO_GUILD);
			}
			if (!guild.Enrolls.Remove(me.PlayerId)) {
				return State(GuildState.ERROR);
			}
			return new Dictionary<string, object>();
		}

		/// <summary>1916 {} -> {}: the master breaks the guild up; every member is left without one. Else 2.</summary>
		[Packet(1916)]
		private static Dictionary<string, object> BreakUp(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			Player me = _session.Player;
			GuildRecord guild = guilds.GuildOf(me);
			if (guild == null || guild.Member(me.PlayerId).Role != GuildRoleId.MASTER) {
				return State(GuildState.ERROR);
			}
			guilds.BreakUp(guild);
			return new Dictionary<string, object>();
		}

		/// <summary>1917 {} -> {json_guilds}: the guilds the player asked to join.</summary>
		[Packet(1917)]
		private static Dictionary<string, object> EnrollGuilds(Session _session, Dictionary<string, object> _request)
		{
			GuildWorld guilds = GuildWorld.Of(_session.World);
			return GuildList(guilds, guilds.EnrolledGuilds(_session.Player), _session.Player);
		}

		private static Dictionary<string, object> State(int _stateCode)
		{
			return new Dictionary<string, object> { { "state_code", _stateCode } };
		}

		/// <summary>The guild of a master or sub master, else null.</summary>
		private static GuildRecord ManagedGuild(GuildWorld _guilds, Player _player)
		{
			GuildRecord guild = _guilds.GuildOf(_player);
			if (guild == null) {
				return null;
			}
			int role = guild.Member(_player.PlayerId).Role;
			return role == GuildRoleId.MASTER || role == GuildRoleId.SUB_MASTER ? guild : null;
		}

		/// <summary>The master outranks everyone else, a sub master everyone but masters and sub masters.</summary>
		private static bool Outranks(int _role, int _other)
		{
			if (_role == GuildRoleId.MASTER) {
				return _other != GuildRoleId.MASTER;
			}
			return _role == GuildRoleId.SUB_MASTER && _other != GuildRoleId.MASTER && _other != GuildRoleId.SUB_MASTER;
		}

		private static int CheckName(GuildWorld _guilds, string _name)
		{
			return _guilds.CheckText(_name, _guilds.NameMax, true,
				GuildState.NAME_LENGTH, GuildState.NAME_CHARACTER, GuildState.NAME_NG_WORD, GuildState.NAME_SPACES);
		}

		private static int CheckIntro(GuildWorld _guilds, string _intro)
		{
			return _guilds.CheckText(_intro, _guilds.IntroMax, false,
				GuildState.INTRO_LENGTH, GuildState.INTRO_CHARACTER, GuildState.INTRO_NG_WORD, 0);
		}

		/// <summary>Takes the emblem and settings keys the request holds.</summary>
		private static void Update(GuildRecord _guild, Dictionary<string, object> _request)
		{
			if (_request.ContainsKey("emblem_equipment_id")) {
				_guild.EmblemEquipmentId = _request.GetInt("emblem_equipment_id");
			}
			if (_request.ContainsKey("emblem_skill_id")) {
				_guild.EmblemSkillId = _request.GetInt("emblem_skill_id");
			}
			if (_request.ContainsKey("cfg_activity")) {
				_guild.CfgActivity = _request.GetInt("cfg_activity");
			}
			if (_request.ContainsKey("cfg_chat")) {
				_guild.CfgChat = _request.GetInt("cfg_chat");
			}
			if (_request.ContainsKey("cfg_play_peak")) {
				_guild.CfgPlayPeak = _request.GetInt("cfg_play_peak");
			}
			if (_request.ContainsKey("cfg_join_rule")) {
				_guild.CfgJoinRule = _request.GetInt("cfg_join_rule");
			}
		}

		private static int Config(GuildRecord _guild, string _key)
		{
			switch (_key) {
			case "cfg_activity": return _guild.CfgActivity;
			case "cfg_chat": return _guild.CfgChat;
			case "cfg_play_peak": return _guild.CfgPlayPeak;
			default: return _guild.CfgJoinRule;
			}
		}

		private static Dictionary<string, object> GuildList(GuildWorld _guilds, IEnumerable<GuildRecord> _found, Player _viewer)
		{
			List<object> list = _found.Select(g => (object)GuildMap(_guilds, g, _viewer, false)).ToList();
			return new Dictionary<string, object> { { "json_guilds", Json.Serialize(list) } };
		}

		/// <summary>A guild as GuildData reads it; members and roles when asked for.</summary>
		private static Dictionary<string, object> GuildMap(GuildWorld _guilds, GuildRecord _guild, Player _viewer, bool _withMembers)
		{
			GuildMembership master = _guild.Master;
			Player masterPlayer = master != null ? _guilds.PlayerOf(master.PlayerId) : null;
			int ranking = _guilds.Ranking(_guild);
			if (_guild.BestRanking == 0 || ranking < _guild.BestRanking) {
				_guild.BestRanking = ranking;
			}
			int levelStart = _guilds.LevelExp[Math.Min(_guild.Level - 1, _guilds.LevelExp.Count - 1)];
			Dictionary<string, object> map = new Dictionary<string, object> {
				{ "guild_id", _guild.Id },
				{ "name", _guild.Name },
				{ "intro", _guild.Intro },
				{ "strategy", _guild.Strategy },
				{ "emblem_equipment_id", _guild.EmblemEquipmentId },
				{ "emblem_skill_id", _guild.EmblemSkillId },
				{ "level", _guild.Level },
				{ "exp", _guild.Exp },
				{ "next_exp", _guilds.NextExp(_guild) },
				{ "display_exp", _guild.Exp - levelStart },
				{ "display_next_exp", _guilds.NextExp(_guild) - levelStart },
				{ "ranking", ranking },
				{ "best_ranking", _guild.BestRanking },
				{ "cfg_activity", _guild.CfgActivity },
				{ "cfg_chat", _guild.CfgChat },
				{ "cfg_play_peak", _guild.CfgPlayPeak },
				{ "cfg_join_rule", _guild.CfgJoinRule },
				{ "cnt_members", _guild.Members.Count },
				{ "max_members", _guilds.MaxMembers },
				{ "master_name", masterPlayer != null ? masterPlayer.Name : string.Empty },
				{ "chat_room_name", _guild.ChatRoomName },
				{ "has_enrolled", _guild.Enrolls.Contains(_viewer.PlayerId) ? "true" : "false" },
			};
			if (_withMembers) {
				List<object> members = new List<object>();
				foreach (GuildMembership member in _guild.Members) {
					Player player = _guilds.PlayerOf(member.PlayerId);
					if (player == null) {
						continue;
					}
					Dictionary<string, object> row = PlayerMap(_guilds, player);
					row["role"] = member.Role;
					row["acc_exp"] = member.AccExp;
					row["acc_exp_daily"] = 0;
					row["acc_exp_3days"] = 0;
					members.Add(row);
				}
				map["members"] = members;
				Dictionary<string, object> roles = new Dictionary<string, object>();
				foreach (KeyValuePair<int, int[]> role in _guilds.Roles) {
					roles[role.Key.ToString()] = new Dictionary<string, object> { { "capacity", role.Value[0] }, { "sort", role.Value[1] } };
				}
				map["roles"] = roles;
			}
			return map;
		}

		/// <summary>A player as GuildMember reads it (a member, or a player asking to join); its power as the power ranking computes it.</summary>
		private static Dictionary<string, object> PlayerMap(GuildWorld _guilds, Player _player)
		{
			GuildRecord guild = _guilds.GuildOf(_player);
			return new Dictionary<string, object> {
				{ "player_id", _player.PlayerId },
				{ "name", _player.Name },
				{ "comment", _player.Comment },
				{ "level", _player.Level },
				{ "icon_id", _player.IconId },
				{ "icon_frame_id", _player.IconFrameId },
				{ "total_parameter", Social.TotalPower(_player) },
				{ "last_login_at", new DateTimeOffset(_player.GuildLastSeen).ToUnixTimeSeconds() },
				{ "guild_id", guild != null ? guild.Id : 0 },
				{ "guild_name", guild != null ? guild.Name : string.Empty },
				{ "guild_level", guild != null ? guild.Level : 0 },
				{ "guild_emblem_id", guild != null ? guild.EmblemEquipmentId : 0 },
			};
		}
	}
}
