// Stands in for a game server's socket endpoint: one websocket-sharp behaviour per client connection.
using System;
using System.Collections.Generic;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	/// <summary>
	/// Turns binary frames into requests for the dispatcher, and replies into binary frames.
	/// </summary>
	internal sealed class Connection : WebSocketBehavior
	{
		private StandInServers servers;
		private ServerRole role;
		private Session session;

		/// <summary>Called by the WebSocket server on each new connection, before it opens.</summary>
		public void Attach(StandInServers _servers, ServerRole _role)
		{
			this.servers = _servers;
			this.role = _role;
		}

		protected override void OnOpen()
		{
			this.session = new Session(this.servers, this.role, this.ID, this.SendBytes, this.CloseFromServer);
			this.servers.AddSession(this.session);
		}

		protected override void OnMessage(MessageEventArgs _e)
		{
			if (!_e.IsBinary) {
				this.servers.LogLine(string.Format("[{0}] ignored a non-binary frame", this.role));
				return;
			}
			Dictionary<string, object> request;
			try {
				request = Wire.Decode(_e.RawData);
			}
			catch (Exception e) {
				this.servers.LogLine(string.Format("[{0}] bad frame: {1}", this.role, e.Message));
				return;
			}
			this.servers.Dispatcher.Dispatch(this.session, request);
		}

		protected override void OnClose(CloseEventArgs _e)
		{
			if (this.session != null) {
				this.servers.RemoveSession(this.session);
			}
		}

		private void SendBytes(byte[] _bytes)
		{
			if (this.State != WebSocketState.Open) {
				return;
			}
			this.Send(_bytes);
		}

		private void CloseFromServer()
		{
			if (this.State == WebSocketState.Open) {
				this.Sessions.CloseSession(this.ID);
			}
		}
	}
}
