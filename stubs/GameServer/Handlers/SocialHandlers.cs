// Stands in for the game server's feature and delivery packets at start-up.
using System.Collections.Generic;

namespace GameServer
{
	internal static class SocialHandlers
	{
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
