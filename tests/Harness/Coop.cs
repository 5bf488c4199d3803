using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using GameServer;
using Saga;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
	/// <summary>
	/// Co-op helpers on the in-process game: the co-op badge of the chat overlay (a player taps
	/// its image, it has no label) and the co-op scene's parts.
	/// </summary>
	public static class Coop
	{
		/// <summary>The co-op requester that the chat window carries.</summary>
		public static ConnectBattleRequester Requester(this Game _game)
		{
			return ChatRoot.Instance.ChatWindow.GetConnectBattleRequester();
		}

		public static GameObject CoopBadge(this Game _game)
		{
			return (GameObject)typeof(ConnectBattleRequester).GetField("connectBadge", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_game.Requester());
		}

		/// <summary>From the co-op party scene: forms the party with the characters and starts (the party is fixed on the co-op server).</summary>
		public static void StartCoopParty(this Game _game, params int[] _characterIds)
		{
			foreach (int characterId in _characterIds)
			{
				_game.Tap("icon_character_" + characterId + "_1");
			}
			_game.Player.Call("PartyFormation.OnStartButton");
		}

		/// <summary>From log-in (the login bonus closed: its popup covers HOME): the co-op badge, the party of the characters locked, the room entered (INTERVAL).</summary>
		public static void EnterCoopRoom(this Game _game, params int[] _characterIds)
		{
			_game.LogInToHomeScreen();
			_game.EnterCoopRoomFromHome(_characterIds);
		}

		/// <summary>From HOME: the co-op badge, the party of the characters locked, the room entered (INTERVAL).</summary>
		public static void EnterCoopRoomFromHome(this Game _game, params int[] _characterIds)
		{
			if (!_game.Player.RunUntil(() => _game.CoopBadge().activeSelf, 10))
			{
				throw new TimeoutException("no co-op badge");
			}
			_game.Tap("connectBadge");
			_game.WaitFor(SceneManager.SceneId.PARTY);
			_game.StartCoopParty(_characterIds);
			_game.WaitFor(SceneManager.SceneId.CONNECT_BATTLE);
			_game.WaitForCoopSequence("INTERVAL");
		}

		/// <summary>In a room of its own: the start button, OK to start alone, and the battle begun (BATTLE).</summary>
		public static void StartCoopBattleAlone(this Game _game)
		{
			_game.Player.Call("ConnectBattleUIView.OnBattleStartButton");
			_game.Tap("OK");
			_game.WaitForCoopSequence("BATTLE");
		}

		public static ConnectBattleMain CoopMain(this Game _game)
		{
			return _game.Player.Find<ConnectBattleMain>();
		}

		public static ConnectBattleModel CoopModel(this Game _game)
		{
			return (ConnectBattleModel)typeof(ConnectBattleMain).GetField("model", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_game.CoopMain());
		}

		/// <summary>The co-op scene's step: INITIALIZE, RESULT, EXIT, INTERVAL or BATTLE.</summary>
		public static string CoopSequence(this Game _game)
		{
			ConnectBattleMain main = _game.CoopMain();
			return main == null ? null : typeof(ConnectBattleMain).GetField("battleSequenceId", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main).ToString();
		}

		/// <summary>Runs until the co-op scene reaches the step (see CoopSequence).</summary>
		public static void WaitForCoopSequence(this Game _game, string _sequence)
		{
			if (!_game.Player.RunUntil(() => _game.CoopSequence() == _sequence))
			{
				throw new TimeoutException("co-op battle did not reach " + _sequence + " (at " + _game.CoopSequence() + ", scene " + _game.Scene + ")\n" + string.Join("\n", _game.Player.Log.TakeLast(20)));
			}
		}
	}

	/// <summary>
	/// A second player for co-op tests: a raw protocol client that logs in through the auth
	/// handshake as the game does (105, 101, 102 with an RSA key, 103 under RC4), links to the game
	/// server (5), and talks to the co-op battle server. Answers come back by packet type; messages
	/// the server pushes are kept until asked for.
	/// </summary>
	public sealed class CoopClient : IDisposable
	{
		private readonly StandInServers servers;
		private readonly Dictionary<ServerRole, Connection> connections = new Dictionary<ServerRole, Connection>();
		private string linkToken;

		public int PlayerId { get; private set; }

		private CoopClient(StandInServers _servers)
		{
			this.servers = _servers;
		}

		/// <summary>A new player: logs in with no account and links to the game server.</summary>
		public static CoopClient LogIn(StandInServers _servers)
		{
			CoopClient client = new CoopClient(_servers);
			Connection auth = new Connection(_servers.AuthUrl);
			auth.Request(105, new Dictionary<string, object> { { "platform_id", 2 }, { "version", ServerSettings.CLIENT_VERSION }, { "debug_use_admin_assets", false } });
			auth.Request(101, new Dictionary<string, object> { { "time_zone", "Asia/Tokyo" } });
			byte[] sharedKey;
			using (RSA rsa = RSA.Create(1024))
			{
				Dictionary<string, object> exchange = auth.Request(102, new Dictionary<string, object> { { "rsa_public_key", rsa.ExportSubjectPublicKeyInfoPem() } });
				sharedKey = rsa.Decrypt(Convert.FromBase64String((string)exchange["shared_key"]), RSAEncryptionPadding.OaepSHA1);
			}
			string parameters = JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "account_id", "ffffffff-ffff-ffff-ffff-ffffffffffff" },
				{ "time_zone", "Asia/Tokyo" },
				{ "platform_id", 2 },
				{ "version", ServerSettings.CLIENT_VERSION },
			});
			Dictionary<string, object> information = auth.Request(103, new Dictionary<string, object> { { "__enc__", Cipher.Rc4EncryptToBase64(sharedKey, parameters) } });
			auth.Dispose();
			client.linkToken = (string)information["account_id"];
			client.PlayerId = Convert.ToInt32(information["player_id"]);
			client.Link(ServerRole.Game);
			return client;
		}

		public GameServer.Player Model
		{
			get { return this.servers.World.FindPlayer(this.PlayerId); }
		}

		/// <summary>A request to the game server; its answer (state_code 1 expected unless _anyState).</summary>
		public Dictionary<string, object> Game(int _packetType, Dictionary<string, object> _data = null, bool _anyState = false)
		{
			return this.connections[ServerRole.Game].Request(_packetType, _data, _anyState);
		}

		/// <summary>A request to the co-op battle server (connecting and linking on first use).</summary>
		public Dictionary<string, object> Battle(int _packetType, Dictionary<string, object> _data = null, bool _anyState = false)
		{
			if (!this.connections.ContainsKey(ServerRole.Battle))
			{
				this.Link(ServerRole.Battle);
			}
			return this.connections[ServerRole.Battle].Request(_packetType, _data, _anyState);
		}

		/// <summary>A message to the co-op battle server that has no answer.</summary>
		public void BattleSend(int _packetType, Dictionary<string, object> _data)
		{
			this.connections[ServerRole.Battle].Send(_packetType, _data);
		}

		/// <summary>Waits (real time) for a message the co-op battle server pushed.</summary>
		public Dictionary<string, object> WaitPush(int _packetType, Func<Dictionary<string, object>, bool> _match = null, int _seconds = 10)
		{
			return this.connections[ServerRole.Battle].WaitPush(_packetType, _match, _seconds);
		}

		/// <summary>The messages of that type the co-op battle server pushed so far.</summary>
		public List<Dictionary<string, object>> Pushes(int _packetType)
		{
			return this.connections[ServerRole.Battle].Pushes(_packetType);
		}

		/// <summary>Closes the co-op battle server connection (the connection drops).</summary>
		public void DropBattle()
		{
			this.connections[ServerRole.Battle].Dispose();
			this.connections.Remove(ServerRole.Battle);
		}

		/// <summary>
		/// Takes a seat in the room, forms the party with the given characters (the first one of the
		/// player's when none) and enters: 5003, 5005, 5008, 5009. Returns the 5009 answer.
		/// </summary>
		public Dictionary<string, object> JoinRoom(int _roomId, params int[] _characterIds)
		{
			this.Battle(5003, new Dictionary<string, object> { { "room_id", _roomId } });
			this.Battle(5005, new Dictionary<string, object> { { "room_id", _roomId } });
			List<object> characters = (_characterIds.Length > 0 ? _characterIds : this.CharacterIds().Take(1)).Cast<object>().ToList();
			this.Battle(5008, new Dictionary<string, object> { { "room_id", _roomId }, { "characters", characters } });
			return this.Battle(5009, new Dictionary<string, object> { { "room_id", _roomId } });
		}

		/// <summary>The ids of the characters the player holds, from the game server's character list (301).</summary>
		public List<int> CharacterIds()
		{
			object characters = GameServer.Json.Parse((string)this.Game(301)["characters"]);
			IEnumerable<object> rows = characters is Dictionary<string, object> ? ((Dictionary<string, object>)characters).Values : (List<object>)characters;
			return rows.Cast<Dictionary<string, object>>().Where(r => Convert.ToInt32(r["player_id"]) != 0).Select(r => Convert.ToInt32(r["character_id"])).ToList();
		}

		public void Dispose()
		{
			foreach (Connection connection in this.connections.Values)
			{
				connection.Dispose();
			}
			this.connections.Clear();
		}

		private void Link(ServerRole _role)
		{
			Connection connection = new Connection(string.Format("ws://{0}:{1}", StandInServers.HOST, this.servers.PortOf(_role)));
			connection.Request(5, new Dictionary<string, object> { { "account_id", this.linkToken } });
			this.connections[_role] = connection;
		}

		/// <summary>One WebSocket with a reader that sorts answers from pushes.</summary>
		private sealed class Connection : IDisposable
		{
			private readonly ClientWebSocket socket = new ClientWebSocket();
			private readonly BlockingCollection<Dictionary<string, object>> inbox = new BlockingCollection<Dictionary<string, object>>();
			private readonly List<Dictionary<string, object>> pushes = new List<Dictionary<string, object>>();
			private long sequence;

			public Connection(string _url)
			{
				this.socket.ConnectAsync(new Uri(_url), CancellationToken.None).GetAwaiter().GetResult();
				new Thread(this.ReadLoop) { IsBackground = true }.Start();
			}

			public void Send(int _packetType, Dictionary<string, object> _data)
			{
				Dictionary<string, object> message = _data != null ? new Dictionary<string, object>(_data) : new Dictionary<string, object>();
				message["packet_type"] = _packetType;
				message["sequence"] = Interlocked.Increment(ref this.sequence);
				lock (this.socket)
				{
					this.socket.SendAsync(new ArraySegment<byte>(Wire.Encode(message)), WebSocketMessageType.Binary, true, CancellationToken.None).GetAwaiter().GetResult();
				}
			}

			public Dictionary<string, object> Request(int _packetType, Dictionary<string, object> _data, bool _anyState = false)
			{
				this.Send(_packetType, _data);
				Dictionary<string, object> answer = this.Take(m => Convert.ToInt32(m["packet_type"]) == _packetType && m.ContainsKey("sequence"), 10);
				if (!_anyState && Convert.ToInt32(answer["state_code"]) != 1)
				{
					throw new InvalidOperationException("packet " + _packetType + " answered state " + answer["state_code"] + ": " + (answer.ContainsKey("error") ? answer["error"] : string.Empty));
				}
				return answer;
			}

			public Dictionary<string, object> WaitPush(int _packetType, Func<Dictionary<string, object>, bool> _match, int _seconds)
			{
				Func<Dictionary<string, object>, bool> wanted = m => Convert.ToInt32(m["packet_type"]) == _packetType && (_match == null || _match(m));
				lock (this.pushes)
				{
					Dictionary<string, object> kept = this.pushes.FirstOrDefault(wanted);
					if (kept != null)
					{
						this.pushes.Remove(kept);
						return kept;
					}
				}
				return this.Take(wanted, _seconds);
			}

			public List<Dictionary<string, object>> Pushes(int _packetType)
			{
				this.Drain();
				lock (this.pushes)
				{
					return this.pushes.Where(m => Convert.ToInt32(m["packet_type"]) == _packetType).ToList();
				}
			}

			public void Dispose()
			{
				try
				{
					this.socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(2000);
				}
				catch (Exception)
				{
				}
				this.socket.Dispose();
			}

			private void Drain()
			{
				Dictionary<string, object> message;
				while (this.inbox.TryTake(out message))
				{
					lock (this.pushes)
					{
						this.pushes.Add(message);
					}
				}
			}

			/// <summary>The first message that matches, keeping the others as pushes.</summary>
			private Dictionary<string, object> Take(Func<Dictionary<string, object>, bool> _match, int _seconds)
			{
				DateTime deadline = DateTime.UtcNow.AddSeconds(_seconds);
				while (true)
				{
					TimeSpan left = deadline - DateTime.UtcNow;
					Dictionary<string, object> message;
					if (left <= TimeSpan.Zero || !this.inbox.TryTake(out message, left))
					{
						throw new TimeoutException("no message matched in " + _seconds + " s");
					}
					if (_match(message))
					{
						return message;
					}
					lock (this.pushes)
					{
						this.pushes.Add(message);
					}
				}
			}

			private void ReadLoop()
			{
				byte[] buffer = new byte[64 * 1024];
				try
				{
					while (this.socket.State == WebSocketState.Open)
					{
						using (System.IO.MemoryStream frame = new System.IO.MemoryStream())
						{
							WebSocketReceiveResult result;
							do
							{
								result = this.socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
								frame.Write(buffer, 0, result.Count);
							}
							while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);
							if (result.MessageType == WebSocketMessageType.Close)
							{
								return;
							}
							this.inbox.Add(Wire.Decode(frame.ToArray()));
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
