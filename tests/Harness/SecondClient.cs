using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using GameServer;
using Saga;
using Toad.XMPP;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// A second player for the guild and chat tests. The game's engine and singletons are
	/// process-wide, so the second player is a raw client: it signs in at the auth server as the
	/// client does (key exchange, encrypted information), links a game server session and sends
	/// packets, and speaks XMPP to the chat server with the client's own XMPP class.
	/// </summary>
	public sealed class SecondClient : IDisposable
	{
		private const string EMPTY_ACCOUNT_ID = "ffffffff-ffff-ffff-ffff-ffffffffffff";
		private static readonly TimeSpan WAIT = TimeSpan.FromSeconds(10);

		private readonly StandInServers servers;
		private readonly ClientWebSocket game = new ClientWebSocket();
		private readonly BlockingCollection<Dictionary<string, object>> received = new BlockingCollection<Dictionary<string, object>>();
		private int sequence;

		public int PlayerId { get; private set; }

		public string Hashcode { get; private set; }

		/// <summary>The RC4 key of its log-in, which the encrypted payloads of its packets use.</summary>
		public byte[] Key { get; private set; }

		public GameServer.Player Player { get { return this.servers.World.FindPlayer(this.PlayerId); } }

		/// <summary>The chat connection, once ChatSignIn has run.</summary>
		public XMPPWrapper Chat { get; private set; }

		/// <summary>Chat messages received so far.</summary>
		public readonly List<XMPPWrapper.Message> Messages = new List<XMPPWrapper.Message>();

		private SecondClient(StandInServers _servers)
		{
			this.servers = _servers;
		}

		/// <summary>A new account named _name, logged in to the game server.</summary>
		public static SecondClient LogIn(StandInServers _servers, string _name = "Second")
		{
			SecondClient client = new SecondClient(_servers);
			using (ClientWebSocket auth = new ClientWebSocket())
			using (RSA rsa = RSA.Create(2048)) {
				auth.ConnectAsync(new Uri(_servers.AuthUrl), CancellationToken.None).Wait(WAIT);
				Dictionary<string, object> exchange = Request(auth, 102, new Dictionary<string, object> { { "rsa_public_key", rsa.ExportSubjectPublicKeyInfoPem() } });
				byte[] key = rsa.Decrypt(Convert.FromBase64String((string)exchange["shared_key"]), RSAEncryptionPadding.OaepSHA1);
				string information = Json.Serialize(new Dictionary<string, object> {
					{ "account_id", EMPTY_ACCOUNT_ID }, { "hashcode", string.Empty }, { "player_id", 0 }, { "time_zone", "Asia/Tokyo" },
				});
				Dictionary<string, object> reply = Request(auth, 103, new Dictionary<string, object> { { "__enc__", Cipher.Rc4EncryptToBase64(key, information) } });
				client.PlayerId = reply.GetInt("player_id");
				client.Hashcode = Cipher.Rc4DecryptFromBase64(key, (string)reply["hashcode"]);
				client.Key = key;
				client.game.ConnectAsync(new Uri(string.Format("ws://{0}:{1}", reply["server_addr"], reply["server_port"])), CancellationToken.None).Wait(WAIT);
				new Thread(client.Receive) { IsBackground = true }.Start();
				client.Send(5, new Dictionary<string, object> { { "account_id", reply["account_id"] } });
			}
			client.Player.Name = _name;
			return client;
		}

		/// <summary>Sends a game packet and gives its reply.</summary>
		public Dictionary<string, object> Send(int _packetType, Dictionary<string, object> _data = null)
		{
			int seq = Interlocked.Increment(ref this.sequence);
			Dictionary<string, object> message = new Dictionary<string, object>(_data ?? new Dictionary<string, object>());
			message["packet_type"] = _packetType;
			message["sequence"] = seq;
			this.game.SendAsync(new ArraySegment<byte>(Wire.Encode(message)), WebSocketMessageType.Binary, true, CancellationToken.None).Wait(WAIT);
			Dictionary<string, object> reply;
			while (this.received.TryTake(out reply, WAIT)) {
				if (reply.GetInt("packet_type") == _packetType && reply.GetInt("sequence") == seq) {
					return reply;
				}
			}
			throw new TimeoutException("no reply to packet " + _packetType);
		}

		/// <summary>Signs in to the chat server as this player.</summary>
		public void ChatSignIn()
		{
			XMPPWrapper.serverUri = StandInServers.HOST;
			XMPPWrapper.port = this.servers.ChatPort;
			this.Chat = new XMPPWrapper();
			this.Chat.onMessage += this.Messages.Add;
			this.Chat.Connect(this.PlayerId.ToString(), this.Hashcode, "test");
			this.WaitChat(() => this.Chat.state == XMPPWrapper.State.ONLINE);
		}

		/// <summary>Enters a chat room (world_N, guild_N) and waits until the room lets it in.</summary>
		public void JoinRoom(string _room)
		{
			bool joined = false;
			Action<string> onJoined = _r => joined |= _r == _room;
			this.Chat.onRoomJoined += onJoined;
			this.Chat.JoinRoom(_room, this.PlayerId.ToString(), 0);
			this.WaitChat(() => joined);
			this.Chat.onRoomJoined -= onJoined;
		}

		/// <summary>A chat message as the game's chat window sends it (its sender profile with it).</summary>
		public Dictionary<string, string> Profile(string _link = null)
		{
			Dictionary<string, string> profile = new Dictionary<string, string> {
				{ "name", this.Player.Name }, { "icon", "0" }, { "frame", "0" },
			};
			if (_link != null) {
				profile["link"] = _link;
			}
			return profile;
		}

		/// <summary>Raises the chat events until the condition holds (real time: the chat server is a socket away).</summary>
		public bool WaitChat(Func<bool> _condition)
		{
			DateTime deadline = DateTime.UtcNow + WAIT;
			while (true) {
				this.Chat.Poll();
				if (_condition()) {
					return true;
				}
				if (DateTime.UtcNow > deadline) {
					return false;
				}
				Thread.Sleep(5);
			}
		}

		public void Dispose()
		{
			if (this.Chat != null) {
				this.Chat.Dispose();
			}
			try {
				this.game.Abort();
				this.game.Dispose();
			}
			catch (Exception) {
			}
		}

		private void Receive()
		{
			byte[] buffer = new byte[64 * 1024];
			try {
				while (this.game.State == WebSocketState.Open) {
					using (System.IO.MemoryStream frame = new System.IO.MemoryStream()) {
						WebSocketReceiveResult result;
						do {
							result = this.game.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
							frame.Write(buffer, 0, result.Count);
						} while (!result.EndOfMessage);
						if (result.MessageType == WebSocketMessageType.Close) {
							return;
						}
						this.received.Add(Wire.Decode(frame.ToArray()));
					}
				}
			}
			catch (Exception) {
			}
		}

		private static Dictionary<string, object> Request(ClientWebSocket _socket, int _packetType, Dictionary<string, object> _data)
		{
			_data["packet_type"] = _packetType;
			_socket.SendAsync(new ArraySegment<byte>(Wire.Encode(_data)), WebSocketMessageType.Binary, true, CancellationToken.None).Wait(WAIT);
			byte[] buffer = new byte[64 * 1024];
			while (true) {
				using (System.IO.MemoryStream frame = new System.IO.MemoryStream()) {
					WebSocketReceiveResult result;
					do {
						System.Threading.Tasks.Task<WebSocketReceiveResult> receive = _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
						if (!receive.Wait(WAIT)) {
							throw new TimeoutException("no reply to packet " + _packetType);
						}
						result = receive.Result;
						frame.Write(buffer, 0, result.Count);
					} while (!result.EndOfMessage);
					Dictionary<string, object> reply = Wire.Decode(frame.ToArray());
					if (reply.GetInt("packet_type") == _packetType) {
						return reply;
					}
				}
			}
		}
	}

	/// <summary>What a player reads and taps in the guild and chat tests.</summary>
	public static class ScreenSteps
	{
		/// <summary>Runs until the screen shows the text; a failure tells what it shows instead.</summary>
		public static void See(this Game _game, string _text)
		{
			Xunit.Assert.True(_game.Player.RunUntil(() => _game.ScreenShows(_text)),
				"not shown: " + _text + "\nscreen: " + string.Join(" | ", _game.Player.ScreenTexts())
				+ "\n" + string.Join("\n", _game.Player.Log.Where(l => !l.StartsWith("Warning: Master")).TakeLast(10)));
		}

		/// <summary>Taps OK on the newest notice or confirmation (a RecommendPopup): the label its shown OK button has.</summary>
		public static void Ok(this Game _game)
		{
			UIRecommend popup = null;
			Xunit.Assert.True(_game.Player.RunUntil(() => (popup = Wiring.Rows<UIRecommend>().LastOrDefault()) != null), "no confirmation");
			_game.Tap(new[] { "textSingleOKButton", "textOKButton" }.Select(f => Wiring.Field<UnityEngine.UI.Text>(popup, f)).First(t => t.gameObject.activeInHierarchy).text);
		}
	}

	/// <summary>Scene wiring that the tests give the stand-in engine where a scene file would hold it.</summary>
	public static class Wiring
	{
		/// <summary>A private field of a component, as a scene's inspector shows it.</summary>
		public static T Field<T>(object _owner, string _name)
		{
			for (Type type = _owner.GetType(); type != null; type = type.BaseType) {
				FieldInfo field = type.GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null) {
					return (T)field.GetValue(_owner);
				}
			}
			throw new MissingFieldException(_owner.GetType().Name, _name);
		}

		/// <summary>The active rows of a kind (a list's rows once it made them).</summary>
		public static List<T> Rows<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().Where(r => r.gameObject.activeInHierarchy).ToList();
		}
	}
}
