// Stands in for the game server's feature and delivery packets at start-up.
using System.Collections.Generic;

namespace GameServer
{
	internal static class SocialHandlers
	{
		/// <summary>
		/// 207 {} -> {features: JSON array of the feature names the player's level has unlocked
		/// (Data/features.json: {feature, level})}.
		/// </summary>
		[Packet(207)]
		private static Dictionary<string, object> Features(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "features", Json.Serialize(UnlockedFeatures(_session)) } };
		}

		/// <summary>
		/// 206 {} -> as 207, asked after something that may have raised the level; the client tells
		/// the player of the names it did not know yet.
		/// </summary>
		[Packet(206)]
		private static Dictionary<string, object> CheckFeatures(Session _session, Dictionary<string, object> _request)
		{
			return Features(_session, _request);
		}

		private static List<object> UnlockedFeatures(Session _session)
		{
			List<object> features = new List<object>();
			foreach (Dictionary<string, object> row in PlayerCoreData.Rows(_session.World, "features.json")) {
				if (row.GetInt("level") <= _session.Player.Level) {
					features.Add(row.GetString("feature"));
				}
			}
			return features;
		}

		/// <summary>2701 {} -> {} (no delivery waiting)</summary>
		[Packet(2701)]
		private static Dictionary<string, object> Delivery(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}
	}
}
