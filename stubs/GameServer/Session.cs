// Stands in for a game server's per-connection session: who is connected, with which key, and server-pushed messages.
using System;
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>
	/// One client connection on one role's port. Handlers keep what they learn here (the shared key
	/// after 102, the account after 103 or 5).
	/// </summary>
	public sealed class Session
	{
		private readonly Action<byte[]> send;
		private readonly Action close;

		internal Session(StandInServers _servers, ServerRole _role, string _id, Action<byte[]> _send, Action _close)
		{
			this.Servers = _servers;
			this.Role = _role;
			this.Id = _id;
			this.send = _send;
			this.close = _close;
		}

		public StandInServers Servers { get; }

		public ServerRole Role { get; }

		public string Id { get; }

		public World World { get { return this.Servers.World; } }

		public ServerSettings Settings { get { return this.Servers.Settings; } }

		/// <summary>The RC4 key agreed in 102 (auth role).</summary>
		public byte[] SharedKey { get; set; }

		/// <summary>The time zone the client sent in 101 (auth role).</summary>
		public string TimeZone { get; set; }

		/// <summary>The logged-in account: set by 103 on the auth role, by 5 on the game and battle roles.</summary>
		public Account Account { get; set; }

		public Player Player { get { return this.Account != null ? this.Account.Player : null; } }

		/// <summary>
		/// Sends a message the client did not ask for. It must carry "packet_type"; "state_code" 1 is
		/// added when missing.
		/// </summary>
		public void Push(Dictionary<string, object> _message)
		{
			if (!_message.ContainsKey("packet_type")) {
				throw new ArgumentException("a pushed message needs a packet_type");
			}
			if (!_message.ContainsKey("state_code")) {
				_message["state_code"] = 1;
			}
			this.Send(_message);
		}

		/// <summary>Closes the connection from the server side.</summary>
		public void Close()
		{
			this.close();
		}

		internal void Send(Dictionary<string, object> _message)
		{
			this.Servers.LogLine(string.Format("[{0}] -> {1} state {2}", this.Role, _message["packet_type"], _message["state_code"]));
			this.send(Wire.Encode(_message));
		}
	}
}
