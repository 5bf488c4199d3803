// Stands in for the guild server's state: the guilds with their members, roles, join requests,
// activity log and cheers, and the rules of Data/guild.json (texts also pass Data/ng_words.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	/// <summary>A player's part of the guilds (the guild itself is Player.GuildId).</summary>
	public sealed partial class Player
	{
		/// <summary>
		/// When the player's client last asked for its guild (every scene start does): members see it
		/// as the last log-in, and a master away for long enough can be replaced.
		/// </summary>
		public DateTime GuildLastSeen { get; set; } = DateTime.UtcNow;

		/// <summary>Members the player cheered on GuildCheerDay.</summary>
		public List<int> GuildCheered { get; } = new List<int>();

		public DateTime GuildCheerDay { get; set; }
	}

	/// <summary>Guild roles (the client's GuildConst.ROLE).</summary>
	public static class GuildRoleId
	{
		public const int MEMBER = 1;
		public const int MASTER = 2;
		public const int SUB_MASTER = 3;
	}

	/// <summary>Join rules (the client's GuildConst.JOIN_RULE).</summary>
	public static class GuildJoinRule
	{
		public const int AUTO = 0;
		public const int APPROVE = 1;
		public const int INVITE = 2;
	}

	/// <summary>Activity log entry types (the guild text table's activity_N).</summary>
	public static class GuildTopicType
	{
		public const int JOINED = 1;
		public const int LEFT = 2;
		public const int ROLE = 3;
		public const int REMOVED = 5;
	}

	/// <summary>State codes of the guild replies (the client's ResultCodeGuild and the checks of its views).</summary>
	public static class GuildState
	{
		public const int ERROR = 2;
		public const int NO_GUILD = 1901;
		public const int IN_GUILD = 1902;
		public const int ALREADY_ENROLLED = 1903;
		public const int MAX_MEMBERS = 1904;
		public const int MAX_ENROLLS = 1905;
		public const int CHEER_NONE_LEFT = 1913;
		public const int CHEER_ALREADY = 1914;
		public const int NAME_LENGTH = 1916;
		public const int NAME_CHARACTER = 1917;
		public const int NAME_NG_WORD = 1918;
		public const int NAME_SPACES = 1919;
		public const int INTRO_LENGTH = 1920;
		public const int INTRO_CHARACTER = 1921;
		public const int INTRO_NG_WORD = 1922;
		public const int STRATEGY_LENGTH = 1923;
		public const int STRATEGY_CHARACTER = 1924;
		public const int STRATEGY_NG_WORD = 1925;
	}

	public sealed class GuildMembership
	{
		public int PlayerId { get; set; }

		public int Role { get; set; }

		/// <summary>Guild experience the member brought in.</summary>
		public int AccExp { get; set; }
	}

	public sealed class GuildTopic
	{
		public int Type { get; set; }

		public int PlayerId { get; set; }

		public string PlayerName { get; set; }

		public int Role { get; set; }

		public int GuildLevel { get; set; }

		public DateTime At { get; set; }
	}

	public sealed class GuildRecord
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public string Intro { get; set; } = string.Empty;

		public string Strategy { get; set; } = string.Empty;

		public int EmblemEquipmentId { get; set; }

		public int EmblemSkillId { get; set; }

		public int Level { get; set; } = 1;

		public int Exp { get; set; }

		public int CfgActivity { get; set; }

		public int CfgChat { get; set; }

		public int CfgPlayPeak { get; set; }

		public int CfgJoinRule { get; set; }

		/// <summary>Best place the guild reached in the guild ranking; 0 before its first.</summary>
		public int BestRanking { get; set; }

		/// <summary>Members in joining order.</summary>
		public List<GuildMembership> Members { get; } = new List<GuildMembership>();

		/// <summary>Players who asked to join, oldest first.</summary>
		public List<int> Enrolls { get; } = new List<int>();

		/// <summary>Activity log, newest first.</summary>
		public List<GuildTopic> Topics { get; } = new List<GuildTopic>();

		/// <summary>The guild's room on the chat server.</summary>
		[System.Text.Json.Serialization.JsonIgnore]
		public string ChatRoomName { get { return "guild_" + this.Id; } }

		public GuildMembership Member(int _playerId)
		{
			return this.Members.Find(m => m.PlayerId == _playerId);
		}

		[System.Text.Json.Serialization.JsonIgnore]
		public GuildMembership Master
		{
			get { return this.Members.Find(m => m.Role == GuildRoleId.MASTER); }
		}
	}

	/// <summary>
	/// The guilds of one World and the rules they follow. Each member's Player.GuildId names its guild.
	/// </summary>
	public sealed class GuildWorld
	{
		private static readonly ConditionalWeakTable<World, GuildWorld> worlds = new ConditionalWeakTable<World, GuildWorld>();

		private readonly World world;
		public int NextGuildId { get; set; } = 1;

		private GuildWorld(World _world)
		{
			this.world = _world;
			Dictionary<string, object> rules = (Dictionary<string, object>)_world.ReadData("guild.json");
			this.MaxMembers = rules.GetInt("max_members");
			this.MaxEnrolls = rules.GetInt("max_enrolls");
			this.RecommendCount = rules.GetInt("recommend_count");
			this.NameMax = rules.GetInt("name_max");
			this.IntroMax = rules.GetInt("intro_max");
			this.StrategyMax = rules.GetInt("strategy_max");
			this.NgWords = ((List<object>)_world.ReadData("ng_words.json")).Select(w => (string)w).ToList();
			this.CheerMax = rules.GetInt("cheer_max");
			this.CheerStamina = rules.GetInt("cheer_stamina");
			this.ChangeMasterDays = rules.GetInt("change_master_days");
			this.TopicsMax = rules.GetInt("topics_max");
			this.LevelExp = ((List<object>)rules["level_exp"]).Select(e => Convert.ToInt32(e, CultureInfo.InvariantCulture)).ToList();
			this.Roles = new SortedDictionary<int, int[]>();
			foreach (KeyValuePair<string, object> role in (Dictionary<string, object>)rules["roles"]) {
				Dictionary<string, object> slot = (Dictionary<string, object>)role.Value;
				this.Roles[int.Parse(role.Key, CultureInfo.InvariantCulture)] = new[] { slot.GetInt("capacity"), slot.GetInt("sort") };
			}
			this.EmblemEquipments = ((List<object>)rules["emblem_equipments"]).Select(e => Convert.ToInt32(e, CultureInfo.InvariantCulture)).ToList();
			this.EmblemSkills = ((List<object>)rules["emblem_skills"]).Select(e => Convert.ToInt32(e, CultureInfo.InvariantCulture)).ToList();
		}

		public static GuildWorld Of(World _world)
		{
			return worlds.GetValue(_world, w => new GuildWorld(w));
		}

		public Dictionary<int, GuildRecord> Guilds { get; } = new Dictionary<int, GuildRecord>();

		public int MaxMembers { get; set; }

		/// <summary>Join requests a player may have waiting at once.</summary>
		public int MaxEnrolls { get; set; }

		public int RecommendCount { get; set; }

		public int NameMax { get; set; }

		public int IntroMax { get; set; }

		public int StrategyMax { get; set; }

		/// <summary>Words no text may hold (the game's list, Data/ng_words.json).</summary>
		public List<string> NgWords { get; }

		/// <summary>Cheers a player may give a day.</summary>
		public int CheerMax { get; set; }

		/// <summary>Stamina a cheer gives the cheering player.</summary>
		public int CheerStamina { get; set; }

		/// <summary>Days a master may be away before a member may take the master role.</summary>
		public int ChangeMasterDays { get; set; }

		public int TopicsMax { get; set; }

		/// <summary>Total experience at which each level starts (level 1 at index 0).</summary>
		public List<int> LevelExp { get; }

		/// <summary>Role id to {capacity, sort}.</summary>
		public SortedDictionary<int, int[]> Roles { get; }

		public List<int> EmblemEquipments { get; }

		public List<int> EmblemSkills { get; }

		public GuildRecord Find(int _guildId)
		{
			GuildRecord guild;
			return this.Guilds.TryGetValue(_guildId, out guild) ? guild : null;
		}

		/// <summary>The player's guild, or null.</summary>
		public GuildRecord GuildOf(Player _player)
		{
			return _player.GuildId != 0 ? this.Find(_player.GuildId) : null;
		}

		public Player PlayerOf(int _playerId)
		{
			return this.world.FindPlayer(_playerId);
		}

		/// <summary>Guilds the player asked to join, in asking order.</summary>
		public List<GuildRecord> EnrolledGuilds(Player _player)
		{
			return this.Guilds.Values.Where(g => g.Enrolls.Contains(_player.PlayerId)).OrderBy(g => g.Enrolls.IndexOf(_player.PlayerId)).ToList();
		}

		public GuildRecord Create(Player _master, string _name)
		{
			GuildRecord guild = new GuildRecord { Id = this.NextGuildId++, Name = _name };
			this.Guilds[guild.Id] = guild;
			this.CancelEnrolls(_master);
			this.Join(guild, _master, GuildRoleId.MASTER);
			return guild;
		}

		/// <summary>The player becomes a member; the player's other join requests end.</summary>
		public void Join(GuildRecord _guild, Player _player, int _role)
		{
			this.CancelEnrolls(_player);
			_guild.Members.Add(new GuildMembership { PlayerId = _player.PlayerId, Role = _role });
			_player.GuildId = _guild.Id;
			this.AddTopic(_guild, GuildTopicType.JOINED, _player, _role);
		}

		/// <summary>The player leaves (_type LEFT) or is removed (_type REMOVED).</summary>
		public void Leave(GuildRecord _guild, Player _player, int _type)
		{
			GuildMembership member = _guild.Member(_player.PlayerId);
			_guild.Members.Remove(member);
			_player.GuildId = 0;
			this.AddTopic(_guild, _type, _player, member.Role);
		}

		public void SetRole(GuildRecord _guild, Player _player, int _role)
		{
			_guild.Member(_player.PlayerId).Role = _role;
			this.AddTopic(_guild, GuildTopicType.ROLE, _player, _role);
		}

		public void BreakUp(GuildRecord _guild)
		{
			foreach (GuildMembership member in _guild.Members) {
				Player player = this.PlayerOf(member.PlayerId);
				if (player != null) {
					player.GuildId = 0;
				}
			}
			this.Guilds.Remove(_guild.Id);
		}

		public void CancelEnrolls(Player _player)
		{
			foreach (GuildRecord guild in this.Guilds.Values) {
				guild.Enrolls.Remove(_player.PlayerId);
			}
		}

		/// <summary>Experience at which the next level starts; the last level's own when at the top.</summary>
		public int NextExp(GuildRecord _guild)
		{
			return this.LevelExp[Math.Min(_guild.Level, this.LevelExp.Count - 1)];
		}

		/// <summary>1-based place by level, then experience, then age.</summary>
		public int Ranking(GuildRecord _guild)
		{
			return this.Guilds.Values.Count(g => g.Level > _guild.Level || (g.Level == _guild.Level && (g.Exp > _guild.Exp || (g.Exp == _guild.Exp && g.Id < _guild.Id)))) + 1;
		}

		/// <summary>True when the master stayed away for ChangeMasterDays or more.</summary>
		public bool MasterAway(GuildRecord _guild)
		{
			GuildMembership master = _guild.Master;
			Player player = master != null ? this.PlayerOf(master.PlayerId) : null;
			return player == null || DateTime.UtcNow - player.GuildLastSeen >= TimeSpan.FromDays(this.ChangeMasterDays);
		}

		/// <summary>Members the player cheered today (the list starts over each day).</summary>
		public List<int> CheeredToday(Player _player)
		{
			if (_player.GuildCheerDay != DateTime.UtcNow.Date) {
				_player.GuildCheerDay = DateTime.UtcNow.Date;
				_player.GuildCheered.Clear();
			}
			return _player.GuildCheered;
		}

		/// <summary>
		/// The state code of a text the player typed: 1 when it passes, else the length, character,
		/// NG word or spaces-only code given (0 for a check the field has not).
		/// </summary>
		public int CheckText(string _text, int _max, bool _required, int _length, int _character, int _ngWord, int _spaces)
		{
			int length = new StringInfo(_text).LengthInTextElements;
			if (length > _max || (_required && length == 0)) {
				return _length;
			}
			if (_spaces != 0 && length > 0 && _text.Trim().Length == 0) {
				return _spaces;
			}
			if (_text.Any(c => char.IsControl(c) || char.IsSurrogate(c))) {
				return _character;
			}
			if (this.NgWords.Any(w => _text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)) {
				return _ngWord;
			}
			return 1;
		}

		private void AddTopic(GuildRecord _guild, int _type, Player _player, int _role)
		{
			_guild.Topics.Insert(0, new GuildTopic {
				Type = _type,
				PlayerId = _player.PlayerId,
				PlayerName = _player.Name,
				Role = _role,
				GuildLevel = _guild.Level,
				At = DateTime.UtcNow,
			});
			if (_guild.Topics.Count > this.TopicsMax) {
				_guild.Topics.RemoveRange(this.TopicsMax, _guild.Topics.Count - this.TopicsMax);
			}
		}
	}
}
