// Stands in for the game server's guild packets.
using System.Collections.Generic;

namespace GameServer
{
	internal static class GuildHandlers
	{
		/// <summary>1901 {} -> {json_guild} of the player's guild; nothing when the player has none.</summary>
		[Packet(1901)]
		private static Dictionary<string, object> GuildHome(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}
	}
}
