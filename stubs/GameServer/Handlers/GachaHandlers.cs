// Stands in for the game server's gacha packets.
using System.Collections.Generic;

namespace GameServer
{
	internal static class GachaHandlers
	{
		/// <summary>702 {} -> {gacha_info: JSON object of the gacha categories by id}</summary>
		[Packet(702)]
		private static Dictionary<string, object> GachaInfoList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "gacha_info", Json.Serialize(new Dictionary<string, object>()) } };
		}
	}
}
