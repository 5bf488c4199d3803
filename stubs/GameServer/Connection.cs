// Stands in for a game server's socket endpoint: a WebSocket server on loopback (.NET's own
// WebSockets over HttpListener); each connection turns binary frames into requests for the
// dispatcher, and replies into binary frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	internal sealed class SocketEndpoint : IDisposable
	{
		private readonly StandInServers servers;
		private readonly ServerRole role;
		private readonly HttpListener listener = new HttpListener();
		private int nextId;

		public SocketEndpoint(StandInServers _servers, ServerRole _role, int _port)
		{
			this.servers = _servers;
			this.role = _role;
			this.listener.Prefixes.Add(string.Format("http://{0}:{1}/", StandInServers.HOST, _port));
			this.listener.Start();
			Task.Run(this.AcceptLoop);
		}

		private async Task AcceptLoop()
		{
			while (this.listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await this.listener.GetContextAsync();
				}
				catch (Exception) {
					return;
				}
				if (!context.Request.IsWebSocketRequest) {
					// The auth address also answers the member sign-in page (any host's web view asks it
					// there): a redirect where the page sends the signed-in member.
					string redirect = this.role == ServerRole.Auth ? this.servers.SignInPage(context.Request.Url.ToString()) : null;
					if (redirect != null) {
						context.Response.Redirect(redirect);
					}
					else {
						context.Response.StatusCode = 400;
					}
					context.Response.Close();
					continue;
				}
				_ = Task.Run(() => this.Serve(context));
			}
		}

		private async Task Serve(HttpListenerContext _context)
		{
			WebSocket socket;
			try {
				socket = (await _context.AcceptWebSocketAsync(null)).WebSocket;
			}
			catch (Exception e) {
				this.servers.LogLine(string.Format("[{0}] websocket: {1}", this.role, e.Message));
				return;
			}
			object sendLock = new object();
			Action<byte[]> send = _bytes => {
				lock (sendLock) {
					if (socket.State == WebSocketState.Open) {
						socket.SendAsync(new ArraySegment<byte>(_bytes), WebSocketMessageType.Binary, true, CancellationToken.None).GetAwaiter().GetResult();
					}
				}
			};
			Action close = () => {
				if (socket.State == WebSocketState.Open) {
					socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).GetAwaiter().GetResult();
				}
			};
			Session session = new Session(this.servers, this.role, Interlocked.Increment(ref this.nextId).ToString(), send, close);
			this.servers.AddSession(session);
			try {
				byte[] buffer = new byte[64 * 1024];
				while (socket.State == WebSocketState.Open) {
					using (MemoryStream message = new MemoryStream()) {
						WebSocketReceiveResult result;
						do {
							result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
							message.Write(buffer, 0, result.Count);
						}
						while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);
						if (result.MessageType == WebSocketMessageType.Close) {
							break;
						}
						if (result.MessageType != WebSocketMessageType.Binary) {
							this.servers.LogLine(string.Format("[{0}] ignored a non-binary frame", this.role));
							continue;
						}
						Dictionary<string, object> request;
						try {
							request = Wire.Decode(message.ToArray());
						}
						catch (Exception e) {
							this.servers.LogLine(string.Format("[{0}] bad frame: {1}", this.role, e.Message));
							continue;
						}
						this.servers.Dispatcher.Dispatch(session, request);
					}
				}
			}
			catch (Exception) {
				// The client went away.
			}
			finally {
				this.servers.RemoveSession(session);
				socket.Dispose();
			}
		}

		public void Dispose()
		{
			try {
				this.listener.Stop();
				this.listener.Close();
			}
			catch (Exception) {
			}
		}
	}
}
