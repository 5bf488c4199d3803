// Stands in for the game servers' missions: the missions of Data/missions.json, each player's
// progress by action type (daily counts start again each day in the server's time zone), and
// the rewards taken.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Player
	{
		/// <summary>All-time progress by mission action type.</summary>
		public Dictionary<int, int> MissionTotals { get; set; } = new Dictionary<int, int>();

		/// <summary>Today's progress by action type (the day is MissionDay).</summary>
		public Dictionary<int, int> MissionToday { get; set; } = new Dictionary<int, int>();

		public DateTime MissionDay { get; set; }

		/// <summary>Total and limited missions whose reward was taken.</summary>
		public HashSet<int> MissionsTaken { get; set; } = new HashSet<int>();

		/// <summary>Daily missions whose reward was taken today.</summary>
		public HashSet<int> DailyMissionsTaken { get; set; } = new HashSet<int>();
	}

	public static class Missions
	{
		private const string DATA_FILE = "missions.json";

		/// <summary>Mission categories (the client's AchievementConst.AchievementCategory).</summary>
		public const int DAILY = 1;
		public const int LIMITED = 2;
		public const int TOTAL = 3;

		/// <summary>The reply state of 2603 for a mission that has ended, one not reached yet, one already taken.</summary>
		public const int STATE_OUT_OF_SERVICE = 2601;
		public const int STATE_LESS_TARGET_VALUE = 2602;
		public const int STATE_ALREADY_TAKEN = 2603;

		/// <summary>The packet that tells the client of missions just cleared.</summary>
		public const int PACKET_CLEAR_NOTIFICATION = 2604;

		private static Dictionary<string, object> Data(World _world)
		{
			return (Dictionary<string, object>)_world.ReadData(DATA_FILE);
		}

		/// <summary>An action type by its name in the data file (login, quest_clear, follow, gacha).</summary>
		public static int ActionType(World _world, string _name)
		{
			return ((Dictionary<string, object>)Data(_world)["action_types"]).GetInt(_name);
		}

		public static List<Dictionary<string, object>> All(World _world)
		{
			return ((List<object>)Data(_world)["missions"]).Cast<Dictionary<string, object>>().ToList();
		}

		public static Dictionary<string, object> Find(World _world, int _achievementId)
		{
			return All(_world).FirstOrDefault(m => m.GetInt("achievement_id") == _achievementId);
		}

		/// <summary>Now in the server's time zone (the seed's).</summary>
		private static DateTime LocalNow(World _world)
		{
			TimeZoneInfo zone;
			try {
				zone = TimeZoneInfo.FindSystemTimeZoneById(_world.Seed.TimeZone);
			}
			catch (Exception) {
				zone = TimeZoneInfo.Utc;
			}
			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
		}

		/// <summary>Seconds until the daily missions start again.</summary>
		public static int SecondsToNextDay(World _world)
		{
			DateTime now = LocalNow(_world);
			return (int)Math.Ceiling((now.Date.AddDays(1) - now).TotalSeconds);
		}

		private static void StartToday(World _world, Player _player)
		{
			DateTime today = LocalNow(_world).Date;
			if (_player.MissionDay != today) {
				_player.MissionDay = today;
				_player.MissionToday.Clear();
				_player.DailyMissionsTaken.Clear();
			}
		}

		private static bool IsEnded(Dictionary<string, object> _mission)
		{
			return _mission.ContainsKey("end_at_time") && _mission.GetLong("end_at_time") <= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		private static bool IsTaken(Player _player, Dictionary<string, object> _mission)
		{
			int id = _mission.GetInt("achievement_id");
			return _mission.GetInt("achievement_type") == DAILY ? _player.DailyMissionsTaken.Contains(id) : _player.MissionsTaken.Contains(id);
		}

		/// <summary>The player's progress towards the mission; a player asking is logged in, so the login action counts 1.</summary>
		public static int Value(World _world, Player _player, Dictionary<string, object> _mission)
		{
			StartToday(_world, _player);
			int action = _mission.GetInt("action_type");
			if (action == ActionType(_world, "login")) {
				return 1;
			}
			Dictionary<int, int> counts = _mission.GetInt("achievement_type") == DAILY ? _player.MissionToday : _player.MissionTotals;
			int value;
			return counts.TryGetValue(action, out value) ? value : 0;
		}

		public static bool IsCleared(World _world, Player _player, Dictionary<string, object> _mission)
		{
			return Value(_world, _player, _mission) >= _mission.GetInt("target_value");
		}

		/// <summary>The missions the player can see: not ended, reward not taken.</summary>
		public static List<Dictionary<string, object>> Open(World _world, Player _player)
		{
			StartToday(_world, _player);
			return All(_world).Where(m => !IsEnded(m) && !IsTaken(_player, m)).ToList();
		}

		/// <summary>Ids of the open missions that are cleared and wait for their reward to be taken.</summary>
		public static List<object> ClearedIds(World _world, Player _player)
		{
			return Open(_world, _player).Where(m => IsCleared(_world, _player, m)).Select(m => (object)m.GetInt("achievement_id")).ToList();
		}

		/// <summary>
		/// Counts _amount of an action (a follow, a cleared quest, ...) for the session's player,
		/// and tells the client (2604) of the missions this cleared. The handlers whose packets are
		/// the actions call it.
		/// </summary>
		public static void Progress(Session _session, string _action, int _amount = 1)
		{
			World world = _session.World;
			Player player = _session.Player;
			List<object> before = ClearedIds(world, player);
			int action = ActionType(world, _action);
			int value;
			player.MissionTotals[action] = (player.MissionTotals.TryGetValue(action, out value) ? value : 0) + _amount;
			player.MissionToday[action] = (player.MissionToday.TryGetValue(action, out value) ? value : 0) + _amount;
			List<object> cleared = ClearedIds(world, player).Except(before).ToList();
			if (cleared.Count > 0) {
				_session.Push(new Dictionary<string, object> {
					{ "packet_type", PACKET_CLEAR_NOTIFICATION },
					{ "clear_achievement_ids", cleared },
				});
			}
		}

		/// <summary>
		/// Takes the mission's reward: the state code of the answer (1, or one of the STATE_*),
		/// and the player's resources changed by the reward.
		/// </summary>
		public static int TakeReward(World _world, Player _player, Dictionary<string, object> _mission)
		{
			if (IsTaken(_player, _mission)) {
				return STATE_ALREADY_TAKEN;
			}
			if (IsEnded(_mission)) {
				return STATE_OUT_OF_SERVICE;
			}
			if (!IsCleared(_world, _player, _mission)) {
				return STATE_LESS_TARGET_VALUE;
			}
			int amount = _mission.GetInt("reward_content_amount");
			switch (_mission.GetInt("reward_content_type")) {
			case 1:
				_player.Mana += amount;
				break;
			case 2:
				_player.GemFree += amount;
				break;
			case 6:
				_player.Stamina += amount;
				break;
			default:
				throw new InvalidOperationException("mission reward of content type " + _mission.GetInt("reward_content_type") + " is not given by this server");
			}
			if (_mission.GetInt("achievement_type") == DAILY) {
				_player.DailyMissionsTaken.Add(_mission.GetInt("achievement_id"));
			}
			else {
				_player.MissionsTaken.Add(_mission.GetInt("achievement_id"));
			}
			return 1;
		}
	}
}
