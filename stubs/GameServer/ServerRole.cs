// Stands in for the game's server roles: which WebSocket port a packet handler serves.
using System;

namespace GameServer
{
	/// <summary>
	/// One WebSocket server (one port) per role. A handler may serve several roles.
	/// </summary>
	[Flags]
	public enum ServerRole
	{
		Auth = 1,
		Game = 2,
		Battle = 4,
	}
}
