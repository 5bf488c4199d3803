// Stands in for the game server's chat-room packets.
using System.Collections.Generic;

namespace GameServer
{
	internal static class ChatHandlers
	{
		/// <summary>1601 {} -> {world_room_id}: the world channel the player is in</summary>
		[Packet(1601)]
		private static Dictionary<string, object> GetRoom(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "world_room_id", 1 } };
		}
	}
}
