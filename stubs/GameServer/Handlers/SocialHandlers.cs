// Stands in for the game server's follow, feature, delivery and mission packets at start-up.
using System.Collections.Generic;

namespace GameServer
{
	internal static class SocialHandlers
	{
		/// <summary>1208 {} -> {follow_count, follower_count, follow_limit}</summary>
		[Packet(1208)]
		private static Dictionary<string, object> FollowCount(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> {
				{ "follow_count", 0 },
				{ "follower_count", 0 },
				{ "follow_limit", _session.Player.FollowLimit },
			};
		}

		/// <summary>1201 {} -> {follows: JSON array}</summary>
		[Packet(1201)]
		private static Dictionary<string, object> FollowList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "follows", Json.Serialize(new List<object>()) } };
		}

		/// <summary>207 {} -> {features: JSON array of unlocked feature names}</summary>
		[Packet(207)]
		private static Dictionary<string, object> Features(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "features", Json.Serialize(new List<object>()) } };
		}

		/// <summary>2701 {} -> {} (no delivery waiting)</summary>
		[Packet(2701)]
		private static Dictionary<string, object> Delivery(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}
	}
}
