// Stands in for the game's servers as a whole: starts the auth, game and battle WebSocket servers, the chat server and the bundle HTTP server on loopback.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace GameServer
{
	/// <summary>
	/// The stand-in servers, for a host or a test to start in-process:
	/// <code>using (StandInServers servers = StandInServers.Start(new ServerSettings())) { ... servers.AuthUrl ... }</code>
	/// Everything listens on 127.0.0.1; replies name these addresses.
	/// </summary>
	public sealed class StandInServers : IDisposable
	{
		public const string HOST = "127.0.0.1";

		/// <summary>The logical path of the tutorial defines in the bundle folder.</summary>
		public const string TUTORIAL_DEFINES_PATH = "Additional/Tutorials/Defines";

		private readonly Dictionary<ServerRole, SocketEndpoint> sockets = new Dictionary<ServerRole, SocketEndpoint>();
		private readonly List<Session> sessions = new List<Session>();
		private ResourceServer resources;
		private ChatServer chat;
		private volatile BundleSet bundles;

		private StandInServers(ServerSettings _settings)
		{
			this.Settings = _settings;
			this.Dispatcher = new PacketDispatcher(typeof(StandInServers).Assembly);
		}

		public ServerSettings Settings { get; }

		public World World { get; private set; }

		/// <summary>The bundle set being served.</summary>
		public BundleSet Bundles { get { return this.bundles; } }

		public int AuthPort { get; private set; }

		public int GamePort { get; private set; }

		public int BattlePort { get; private set; }

		public int ResourcePort { get; private set; }

		/// <summary>The chat (XMPP) server, sent as openfire_addr and openfire_port.</summary>
		public ChatServer Chat { get { return this.chat; } }

		public int ChatPort { get { return this.chat.Port; } }

		/// <summary>ws://127.0.0.1:AuthPort, the one address the client needs to be told.</summary>
		public string AuthUrl { get { return string.Format("ws://{0}:{1}", HOST, this.AuthPort); } }

		public string GameUrl { get { return string.Format("ws://{0}:{1}", HOST, this.GamePort); } }

		public string BattleUrl { get { return string.Format("ws://{0}:{1}", HOST, this.BattlePort); } }

		/// <summary>http://127.0.0.1:ResourcePort, sent as res_addr; bundles are under /AssetBundles/.</summary>
		public string ResourceUrl { get { return string.Format("http://{0}:{1}", HOST, this.ResourcePort); } }

		internal PacketDispatcher Dispatcher { get; }

		public static StandInServers Start(ServerSettings _settings = null)
		{
			StandInServers servers = new StandInServers(_settings ?? new ServerSettings());
			try {
				servers.Open();
			}
			catch {
				servers.Dispose();
				throw;
			}
			return servers;
		}

		/// <summary>Changes (or reads) the server state as a test sets it up, one at a time with the handlers.</summary>
		public T Change<T>(Func<World, T> _change)
		{
			lock (this.Dispatcher.Gate) {
				return _change(this.World);
			}
		}

		/// <summary>The member sign-in site's page at a URL: where it redirects the member of ServerSettings.SignInMember (null: not its page, or nobody signs in).</summary>
		public string SignInPage(string _url)
		{
			return this.World.SignIn.Authorize(_url, this.Settings.SignInMember);
		}

		/// <summary>Rebuilds the bundle set from the bundle folder (for example after a test changed a file).</summary>
		public void RebuildBundles()
		{
			this.bundles = BundleSet.Build(this.Settings.BundlesPath);
		}

		/// <summary>The open connections of one role.</summary>
		public List<Session> GetSessions(ServerRole _role)
		{
			lock (this.sessions) {
				return this.sessions.FindAll(s => s.Role == _role);
			}
		}

		public int PortOf(ServerRole _role)
		{
			switch (_role) {
			case ServerRole.Auth: return this.AuthPort;
			case ServerRole.Game: return this.GamePort;
			case ServerRole.Battle: return this.BattlePort;
			default: throw new ArgumentException("not one role: " + _role);
			}
		}

		public void Dispose()
		{
			foreach (SocketEndpoint server in this.sockets.Values) {
				server.Dispose();
			}
			this.sockets.Clear();
			if (this.resources != null) {
				this.resources.Dispose();
				this.resources = null;
			}
			if (this.chat != null) {
				this.chat.Dispose();
				this.chat = null;
			}
		}

		internal void AddSession(Session _session)
		{
			lock (this.sessions) {
				this.sessions.Add(_session);
			}
		}

		internal void RemoveSession(Session _session)
		{
			lock (this.sessions) {
				this.sessions.Remove(_session);
			}
		}

		internal void LogLine(string _line)
		{
			Action<string> log = this.Settings.Log;
			if (log != null) {
				log(_line);
			}
		}

		private void Open()
		{
			this.bundles = BundleSet.Build(this.Settings.BundlesPath);
			this.World = World.Load(this.Settings.SeedPath, ReadTutorialVersions(this.bundles));
			if (this.Settings.WorldPath != null) {
				this.World.Restore(this.Settings.WorldPath);
			}

			this.ResourcePort = PickPort(this.Settings.ResourcePort);
			this.resources = new ResourceServer(this.ResourcePort, () => this.bundles, this.LogLine);

			this.AuthPort = this.OpenSocket(ServerRole.Auth, this.Settings.AuthPort);
			this.GamePort = this.OpenSocket(ServerRole.Game, this.Settings.GamePort);
			this.BattlePort = this.OpenSocket(ServerRole.Battle, this.Settings.BattlePort);
			this.chat = new ChatServer(this, this.Settings.ChatPort);
		}

		private int OpenSocket(ServerRole _role, int _port)
		{
			int port = PickPort(_port);
			this.sockets[_role] = new SocketEndpoint(this, _role, port);
			return port;
		}

		/// <summary>The port itself, or for 0 a port that is free now.</summary>
		private static int PickPort(int _port)
		{
			if (_port != 0) {
				return _port;
			}
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>Tutorial names and current versions from the tutorial defines of the bundle folder.</summary>
		private static Dictionary<string, int> ReadTutorialVersions(BundleSet _bundles)
		{
			Dictionary<string, int> versions = new Dictionary<string, int>();
			string text = _bundles.ReadSourceText(TUTORIAL_DEFINES_PATH);
			if (text == null) {
				return versions;
			}
			using (JsonDocument document = JsonDocument.Parse(text)) {
				foreach (JsonProperty tutorial in document.RootElement.EnumerateObject()) {
					versions[tutorial.Name] = tutorial.Value.GetProperty("version").GetInt32();
				}
			}
			return versions;
		}
	}
}
