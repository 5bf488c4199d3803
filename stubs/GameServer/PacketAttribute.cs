// Stands in for the game servers' packet routing table: marks a static method as the handler of one packet id.
using System;

namespace GameServer
{
	/// <summary>
	/// Marks a handler: <c>[Packet(105, ServerRole.Auth)] static Dictionary&lt;string, object&gt;
	/// Name(Session _session, Dictionary&lt;string, object&gt; _request)</c>. The role defaults to the
	/// game server. See PacketDispatcher for the rules.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class PacketAttribute : Attribute
	{
		public PacketAttribute(int _packetType, ServerRole _roles = ServerRole.Game)
		{
			this.PacketType = _packetType;
			this.Roles = _roles;
		}

		public int PacketType { get; }

		public ServerRole Roles { get; }
	}
}
