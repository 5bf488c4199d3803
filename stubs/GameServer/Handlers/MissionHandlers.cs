// Stands in for the game server's mission packets: the list (2601), the cleared ids (2602) and
// taking a reward (2603); 2604 is pushed by Missions.Progress.
using System.Collections.Generic;

namespace GameServer
{
	internal static class MissionHandlers
	{
		/// <summary>
		/// 2601 {} -> {achievements: native list of {achievement_id, achievement_type, action_type,
		/// target_value, value, is_clear, sort, end_at_time, reward_content_type/id/amount},
		/// daily_rest_time (seconds)}: the open missions (not ended, reward not taken).
		/// </summary>
		[Packet(2601)]
		private static Dictionary<string, object> List(Session _session, Dictionary<string, object> _request)
		{
			List<object> achievements = new List<object>();
			foreach (Dictionary<string, object> mission in Missions.Open(_session.World, _session.Player)) {
				Dictionary<string, object> row = new Dictionary<string, object>(mission);
				row["value"] = Missions.Value(_session.World, _session.Player, mission);
				row["is_clear"] = Missions.IsCleared(_session.World, _session.Player, mission) ? 1 : 0;
				achievements.Add(row);
			}
			return new Dictionary<string, object> {
				{ "achievements", achievements },
				{ "daily_rest_time", Missions.SecondsToNextDay(_session.World) },
			};
		}

		/// <summary>2602 {} -> {clear_achievement_ids: native list}: the missions whose reward waits.</summary>
		[Packet(2602)]
		private static Dictionary<string, object> ClearedIds(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "clear_achievement_ids", Missions.ClearedIds(_session.World, _session.Player) } };
		}

		/// <summary>
		/// 2603 {achievement_id} -> {reward_content_type, reward_content_id, reward_content_amount,
		/// player}; state 2601 when the mission has ended, 2602 when it is not cleared, 2603 when its
		/// reward was taken, 2 for an unknown mission.
		/// </summary>
		[Packet(2603)]
		private static Dictionary<string, object> TakeReward(Session _session, Dictionary<string, object> _request)
		{
			Dictionary<string, object> mission = Missions.Find(_session.World, _request.GetInt("achievement_id"));
			if (mission == null) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "unknown mission" } };
			}
			int state = Missions.TakeReward(_session.World, _session.Player, mission);
			if (state != 1) {
				return new Dictionary<string, object> { { "state_code", state } };
			}
			return new Dictionary<string, object> {
				{ "reward_content_type", mission.GetInt("reward_content_type") },
				{ "reward_content_id", mission.GetInt("reward_content_id") },
				{ "reward_content_amount", mission.GetInt("reward_content_amount") },
				{ "player", PlayerHandlers.PlayerJson(_session.Player) },
			};
		}
	}
}
