// Stands in for the game server's co-op lobby packets.
using System.Collections.Generic;

namespace GameServer
{
	internal static class CoopLobbyHandlers
	{
		/// <summary>5514 {} -> {count}: co-op requests waiting for the player</summary>
		[Packet(5514)]
		private static Dictionary<string, object> Notification(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "count", 0 } };
		}

		/// <summary>5513 {} -> {room} of a co-op battle the player left unfinished; none</summary>
		[Packet(5513)]
		private static Dictionary<string, object> JoiningRoom(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}
	}
}
