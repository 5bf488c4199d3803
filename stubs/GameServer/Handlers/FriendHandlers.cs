// Stands in for the game server's follow and block packets (1201, 1206-1208) and the other
// players' profiles: 208 a player's profile, 1812 the rival of an arena battle in the history.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class FriendHandlers
	{
		/// <summary>State of 1206 when the player already follows as many as the limit allows.</summary>
		public const int STATE_FOLLOW_LIMIT = 1206;

		/// <summary>State of 1206 when the target is blocked (unblock first).</summary>
		public const int STATE_TARGET_BLOCKED = 1207;

		private static Dictionary<string, object> Error(string _message)
		{
			return new Dictionary<string, object> { { "state_code", 2 }, { "error", _message } };
		}

		private static bool GetBool(Dictionary<string, object> _request, string _key)
		{
			object value;
			if (!_request.TryGetValue(_key, out value) || value == null) {
				return false;
			}
			return value is bool ? (bool)value : _request.GetLong(_key) != 0;
		}

		/// <summary>The target of a follow or block: a known player other than the sender, or null.</summary>
		private static OtherPlayerInfo Target(Session _session, Dictionary<string, object> _request)
		{
			int targetId = _request.GetInt("target_player_id");
			return targetId == _session.Player.PlayerId ? null : Social.Find(_session.World, targetId);
		}

		/// <summary>1208 {} -> {follow_count, follower_count, follow_limit}</summary>
		[Packet(1208)]
		private static Dictionary<string, object> FollowCount(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> {
				{ "follow_count", _session.Player.Follows.Count },
				{ "follower_count", Social.FollowerCount(_session.World, _session.Player) },
				{ "follow_limit", _session.Player.FollowLimit },
			};
		}

		/// <summary>1201 {} -> {follows: JSON array of the followed players (OtherPlayer objects)}</summary>
		[Packet(1201)]
		private static Dictionary<string, object> FollowList(Session _session, Dictionary<string, object> _request)
		{
			List<object> follows = Social.All(_session.World)
				.Where(p => _session.Player.Follows.Contains(p.PlayerId))
				.Select(p => (object)Social.ToJson(_session.World, p, _session.Player, false))
				.ToList();
			return new Dictionary<string, object> { { "follows", Json.Serialize(follows) } };
		}

		/// <summary>
		/// 1206 {target_player_id, is_follow} -> {player}: follows or stops following. A new follow
		/// counts for the follow missions. State 1206 at the follow limit, 1207 when the target is
		/// blocked, 2 for an unknown target or oneself.
		/// </summary>
		[Packet(1206)]
		private static Dictionary<string, object> Follow(Session _session, Dictionary<string, object> _request)
		{
			OtherPlayerInfo target = Target(_session, _request);
			if (target == null) {
				return Error("unknown player");
			}
			Player player = _session.Player;
			if (GetBool(_request, "is_follow")) {
				if (!player.Follows.Contains(target.PlayerId)) {
					if (player.Blocks.Contains(target.PlayerId)) {
						return new Dictionary<string, object> { { "state_code", STATE_TARGET_BLOCKED } };
					}
					if (player.Follows.Count >= player.FollowLimit) {
						return new Dictionary<string, object> { { "state_code", STATE_FOLLOW_LIMIT } };
					}
					player.Follows.Add(target.PlayerId);
					Missions.Progress(_session, "follow");
				}
			}
			else {
				player.Follows.Remove(target.PlayerId);
			}
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(player) } };
		}

		/// <summary>
		/// 1207 {target_player_id, is_block} -> {player}: blocks (which ends a follow) or unblocks;
		/// state 2 for an unknown target or oneself.
		/// </summary>
		[Packet(1207)]
		private static Dictionary<string, object> Block(Session _session, Dictionary<string, object> _request)
		{
			OtherPlayerInfo target = Target(_session, _request);
			if (target == null) {
				return Error("unknown player");
			}
			Player player = _session.Player;
			if (GetBool(_request, "is_block")) {
				player.Blocks.Add(target.PlayerId);
				player.Follows.Remove(target.PlayerId);
			}
			else {
				player.Blocks.Remove(target.PlayerId);
			}
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(player) } };
		}

		/// <summary>
		/// 208 {other_player_id, scene_type} -> {other_player: JSON object (OtherPlayer)}, with the
		/// party of the scene_type (5: arena) when the player has one; state 2 for an unknown player.
		/// </summary>
		[Packet(208)]
		private static Dictionary<string, object> OtherPlayerProfile(Session _session, Dictionary<string, object> _request)
		{
			OtherPlayerInfo other = Social.Find(_session.World, _request.GetInt("other_player_id"));
			if (other == null) {
				return Error("unknown player");
			}
			bool withParty = _request.GetInt("scene_type") == Social.ARENA_PARTY_ID;
			return new Dictionary<string, object> { { "other_player", Json.Serialize(Social.ToJson(_session.World, other, _session.Player, withParty)) } };
		}

		/// <summary>
		/// 1812 {sequence_id} -> {party: JSON object (OtherPlayer) of the rival of that arena battle,
		/// with its arena party}; state 2 for a battle not in the player's history.
		/// </summary>
		[Packet(1812)]
		private static Dictionary<string, object> ArenaHistoryParty(Session _session, Dictionary<string, object> _request)
		{
			int rivalId;
			OtherPlayerInfo rival = _session.Player.ArenaHistory.TryGetValue(_request.GetLong("sequence_id"), out rivalId) ? Social.Find(_session.World, rivalId) : null;
			if (rival == null) {
				return Error("no such arena battle");
			}
			return new Dictionary<string, object> { { "party", Json.Serialize(Social.ToJson(_session.World, rival, _session.Player, true)) } };
		}
	}
}
