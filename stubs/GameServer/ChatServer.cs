// Stands in for the chat server (XMPP over TCP, as the client's XMPPWrapper speaks it) on loopback:
// stream and SASL PLAIN sign-in (player id and the account's hashcode), resource binding, roster,
// presence, multi-user rooms (the world channels and the guild rooms) with history and echo,
// private messages (kept while the partner is offline), vCards and ping.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace GameServer
{
	public sealed class ChatServer : IDisposable
	{
		private const string NS_CLIENT = "jabber:client";
		private const string NS_STREAM = "http://etherx.jabber.org/streams";
		private const string NS_SASL = "urn:ietf:params:xml:ns:xmpp-sasl";
		private const string NS_BIND = "urn:ietf:params:xml:ns:xmpp-bind";
		private const string NS_SESSION = "urn:ietf:params:xml:ns:xmpp-session";
		private const string NS_ROSTER = "jabber:iq:roster";
		private const string NS_MUC = "http://jabber.org/protocol/muc";
		private const string NS_MUC_USER = "http://jabber.org/protocol/muc#user";
		private const string NS_VCARD = "vcard-temp";
		private const string NS_DELAY = "urn:xmpp:delay";
		private const string NS_PING = "urn:xmpp:ping";
		private const string NS_STANZAS = "urn:ietf:params:xml:ns:xmpp-stanzas";

		/// <summary>Sub-domain of the multi-user chat service.</summary>
		public const string MUC_SUBDOMAIN = "conference";

		/// <summary>One signed-in (or signing-in) client connection.</summary>
		private sealed class Connection
		{
			public TcpClient client;
			public NetworkStream stream;
			public readonly object writeLock = new object();
			public string domain = StandInServers.HOST;
			public Player player;
			public string user;
			public string jid;
			public bool available;
		}

		/// <summary>A multi-user room: who is in it under which nickname, and its last messages.</summary>
		private sealed class Room
		{
			public readonly Dictionary<Connection, string> occupants = new Dictionary<Connection, string>();
			public readonly List<KeyValuePair<DateTime, XElement>> history = new List<KeyValuePair<DateTime, XElement>>();
		}

		private readonly StandInServers servers;
		private readonly TcpListener listener;
		private readonly object gate = new object();
		private readonly List<Connection> connections = new List<Connection>();
		private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		private readonly Dictionary<int, List<XElement>> offline = new Dictionary<int, List<XElement>>();
		private int nextId;

		internal ChatServer(StandInServers _servers, int _port)
		{
			this.servers = _servers;
			this.listener = new TcpListener(IPAddress.Loopback, _port);
			this.listener.Start();
			this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
			new Thread(this.AcceptLoop) { IsBackground = true, Name = "ChatServer" }.Start();
		}

		public int Port { get; }

		/// <summary>Players online on the chat server (available presence sent).</summary>
		public List<int> OnlinePlayers()
		{
			lock (this.gate) {
				return this.connections.Where(c => c.available && c.player != null).Select(c => c.player.PlayerId).Distinct().ToList();
			}
		}

		/// <summary>Nicknames in a room (by its name, e.g. world_1).</summary>
		public List<string> Occupants(string _room)
		{
			lock (this.gate) {
				Room room;
				return this.rooms.TryGetValue(_room, out room) ? room.occupants.Values.Distinct().ToList() : new List<string>();
			}
		}

		public void Dispose()
		{
			this.listener.Stop();
			lock (this.gate) {
				foreach (Connection connection in this.connections.ToList()) {
					Close(connection);
				}
			}
		}

		private void AcceptLoop()
		{
			while (true) {
				TcpClient client;
				try {
					client = this.listener.AcceptTcpClient();
				}
				catch (Exception) {
					return;
				}
				Connection connection = new Connection { client = client, stream = client.GetStream() };
				new Thread(() => this.Serve(connection)) { IsBackground = true, Name = "ChatConnection" }.Start();
			}
		}

		private void Serve(Connection _connection)
		{
			try {
				XmlReader reader = this.OpenStream(_connection,
					new XElement(XName.Get("mechanisms", NS_SASL), new XElement(XName.Get("mechanism", NS_SASL), "PLAIN")));
				XElement auth = ReadStanza(reader);
				if (auth == null || auth.Name.LocalName != "auth" || !this.SignIn(_connection, auth)) {
					Write(_connection, string.Format("<failure xmlns='{0}'><not-authorized/></failure></stream:stream>", NS_SASL));
					this.servers.LogLine("[chat] sign-in refused");
					return;
				}
				Write(_connection, string.Format("<success xmlns='{0}'/>", NS_SASL));
				this.servers.LogLine("[chat] signed in " + _connection.user);

				reader = this.OpenStream(_connection,
					new XElement(XName.Get("bind", NS_BIND)),
					new XElement(XName.Get("session", NS_SESSION), new XElement(XName.Get("optional", NS_SESSION))));
				lock (this.gate) {
					this.connections.Add(_connection);
				}
				XElement stanza;
				while ((stanza = ReadStanza(reader)) != null) {
					lock (this.gate) {
						this.Handle(_connection, stanza);
					}
				}
			}
			catch (Exception e) {
				if (!(e is IOException || e is ObjectDisposedException || e is XmlException)) {
					this.servers.LogLine("[chat] " + e);
				}
			}
			finally {
				lock (this.gate) {
					this.connections.Remove(_connection);
					foreach (KeyValuePair<string, Room> room in this.rooms.ToList()) {
						if (room.Value.occupants.ContainsKey(_connection)) {
							this.LeaveRoom(_connection, room.Key, room.Value);
						}
					}
				}
				Close(_connection);
			}
		}

		/// <summary>Reads the client's stream header and answers with a header and the features given.</summary>
		private XmlReader OpenStream(Connection _connection, params XElement[] _features)
		{
			XmlReader reader = XmlReader.Create(_connection.stream, new XmlReaderSettings {
				DtdProcessing = DtdProcessing.Prohibit,
				CloseInput = false,
				CheckCharacters = false,
			});
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "stream" || reader.NamespaceURI != NS_STREAM) {
				throw new IOException("not an XMPP stream");
			}
			string to = reader.GetAttribute("to");
			if (!string.IsNullOrEmpty(to)) {
				_connection.domain = to;
			}
			Write(_connection, string.Format("<?xml version='1.0'?><stream:stream from='{0}' id='s{1}' xmlns='{2}' xmlns:stream='{3}' version='1.0'><stream:features>{4}</stream:features>",
				System.Security.SecurityElement.Escape(_connection.domain), Interlocked.Increment(ref this.nextId), NS_CLIENT, NS_STREAM,
				string.Concat(_features.Select(f => f.ToString(SaveOptions.DisableFormatting)))));
			return reader;
		}

		/// <summary>SASL PLAIN: "\0player id\0hashcode" of an account of the World.</summary>
		private bool SignIn(Connection _connection, XElement _auth)
		{
			if ((string)_auth.Attribute("mechanism") != "PLAIN") {
				return false;
			}
			string[] parts;
			try {
				parts = Encoding.UTF8.GetString(Convert.FromBase64String(_auth.Value.Trim())).Split('\0');
			}
			catch (FormatException) {
				return false;
			}
			int playerId;
			if (parts.Length != 3 || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out playerId)) {
				return false;
			}
			lock (this.servers.Dispatcher.Gate) {
				Account account = this.servers.World.Accounts.FirstOrDefault(a => a.Player.PlayerId == playerId);
				if (account == null || account.Hashcode != parts[2]) {
					return false;
				}
				_connection.player = account.Player;
			}
			_connection.user = parts[1];
			return true;
		}

		private void Handle(Connection _connection, XElement _stanza)
		{
			switch (_stanza.Name.LocalName) {
			case "iq":
				this.HandleIq(_connection, _stanza);
				break;
			case "presence":
				this.HandlePresence(_connection, _stanza);
				break;
			case "message":
				this.HandleMessage(_connection, _stanza);
				break;
			}
		}

		private void HandleIq(Connection _connection, XElement _stanza)
		{
			string type = (string)_stanza.Attribute("type");
			string id = (string)_stanza.Attribute("id") ?? string.Empty;
			if (type != "get" && type != "set") {
				return;
			}
			XElement child = _stanza.Elements().FirstOrDefault();
			string ns = child != null ? child.Name.NamespaceName : string.Empty;
			XElement result = new XElement("iq", new XAttribute("type", "result"), new XAttribute("id", id));

			if (ns == NS_BIND && type == "set") {
				string resource = (string)child.Element(XName.Get("resource", NS_BIND));
				_connection.jid = string.Format("{0}@{1}/{2}", _connection.user, _connection.domain, string.IsNullOrEmpty(resource) ? "r" + this.nextId : resource);
				result.Add(new XElement(XName.Get("bind", NS_BIND), new XElement(XName.Get("jid", NS_BIND), _connection.jid)));
			}
			else if (ns == NS_SESSION || ns == NS_PING) {
			}
			else if (ns == NS_ROSTER && type == "get") {
				XElement query = new XElement(XName.Get("query", NS_ROSTER));
				lock (this.servers.Dispatcher.Gate) {
					foreach (int partner in _connection.player.ChatRoster) {
						query.Add(RosterItem(partner, _connection.domain, "both"));
					}
				}
				result.Add(query);
			}
			else if (ns == NS_ROSTER) {
				foreach (XElement item in child.Elements(XName.Get("item", NS_ROSTER))) {
					int partner;
					if (!int.TryParse(LocalPart((string)item.Attribute("jid") ?? string.Empty), out partner)) {
						continue;
					}
					bool remove = (string)item.Attribute("subscription") == "remove";
					lock (this.servers.Dispatcher.Gate) {
						_connection.player.ChatRoster.Remove(partner);
						if (!remove) {
							// A contact added here gets subscription "both" at once, with no
							// subscribe and subscribed presence exchange as an XMPP server
							// requires before a subscription becomes mutual.
							_connection.player.ChatRoster.Add(partner);
						}
					}
					XElement push = new XElement("iq", new XAttribute("type", "set"), new XAttribute("id", "push" + Interlocked.Increment(ref this.nextId)),
						new XElement(XName.Get("query", NS_ROSTER), RosterItem(partner, _connection.domain, remove ? "remove" : "both")));
					foreach (Connection own in this.connections.Where(c => c.player == _connection.player)) {
						Write(own, push);
					}
				}
			}
			else if (ns == NS_VCARD && type == "set") {
				lock (this.servers.Dispatcher.Gate) {
					// Only the nickname, description and photo data are kept, and a later get
					// always labels the photo image/png, whereas an XMPP server keeps and returns
					// the whole vCard as stored.
					_connection.player.ChatCard = new ChatCard {
						Nickname = (string)child.Element(XName.Get("NICKNAME", NS_VCARD)),
						Description = (string)child.Element(XName.Get("DESC", NS_VCARD)),
						Photo = (string)child.Descendants(XName.Get("BINVAL", NS_VCARD)).FirstOrDefault(),
					};
				}
			}
			else if (ns == NS_VCARD) {
				string to = (string)_stanza.Attribute("to");
				int playerId;
				Player player = null;
				OtherPlayerInfo seeded = null;
				if (int.TryParse(to != null ? LocalPart(to) : _connection.user, out playerId)) {
					lock (this.servers.Dispatcher.Gate) {
						player = this.servers.World.FindPlayer(playerId);
						seeded = player == null ? Social.Find(this.servers.World, playerId) : null;
					}
				}
				if (player == null && seeded == null) {
					this.WriteError(_connection, _stanza, "cancel", "item-not-found");
					return;
				}
				XElement card = new XElement(XName.Get("vCard", NS_VCARD));
				// A seeded player's card is its name and "icon,frame", as the client publishes its own.
				ChatCard chatCard = player != null ? player.ChatCard : new ChatCard { Nickname = seeded.Name, Description = seeded.IconId + "," + seeded.IconFrameId };
				if (chatCard != null) {
					card.Add(new XElement(XName.Get("NICKNAME", NS_VCARD), chatCard.Nickname ?? string.Empty),
						new XElement(XName.Get("DESC", NS_VCARD), chatCard.Description ?? string.Empty));
					if (chatCard.Photo != null) {
						card.Add(new XElement(XName.Get("PHOTO", NS_VCARD),
							new XElement(XName.Get("TYPE", NS_VCARD), "image/png"),
							new XElement(XName.Get("BINVAL", NS_VCARD), chatCard.Photo)));
					}
				}
				if (to != null) {
					result.SetAttributeValue("from", to);
				}
				result.Add(card);
			}
			else {
				this.WriteError(_connection, _stanza, "cancel", "service-unavailable");
				return;
			}
			Write(_connection, result);
		}

		private void HandlePresence(Connection _connection, XElement _stanza)
		{
			string to = (string)_stanza.Attribute("to");
			string type = (string)_stanza.Attribute("type");
			if (to == null) {
				// A presence with no address only marks the connection available and hands it its
				// waiting messages; unlike an XMPP server, it is not sent to roster contacts and
				// no presence probes go out, so clients never see their contacts come online.
				_connection.available = type == null;
				if (_connection.available) {
					this.DeliverOffline(_connection);
				}
				return;
			}
			// Directed presence to anything but a room is dropped, where an XMPP server would
			// route it to the addressee.
			if (!IsRoomAddress(to, _connection.domain)) {
				return;
			}
			string roomName = LocalPart(to);
			string nick = ResourcePart(to);
			Room room;
			this.rooms.TryGetValue(roomName, out room);
			if (type == "unavailable") {
				if (room != null && room.occupants.ContainsKey(_connection)) {
					this.LeaveRoom(_connection, roomName, room);
				}
				return;
			}
			if (type != null) {
				return;
			}
			string roomAddress = RoomAddress(roomName, _connection.domain);
			// A join with no nickname gets "forbidden" here, where an XMPP multi-user chat service
			// answers it with "jid-malformed".
			if (string.IsNullOrEmpty(nick) || !this.MayEnter(_connection.player, roomName)) {
				this.WritePresenceError(_connection, roomAddress + "/" + nick, "auth", "forbidden");
				return;
			}
			if (room == null) {
				room = new Room();
				this.rooms[roomName] = room;
			}
			if (room.occupants.Any(o => o.Value == nick && o.Key.player != _connection.player)) {
				this.WritePresenceError(_connection, roomAddress + "/" + nick, "cancel", "conflict");
				return;
			}
			room.occupants.Remove(_connection);

			// The others to the newcomer, the newcomer to the others, its own presence (110), then
			// the room's last messages.
			foreach (KeyValuePair<Connection, string> occupant in room.occupants) {
				Write(_connection, OccupantPresence(roomAddress, occupant.Value, _connection.jid, null, false));
				Write(occupant.Key, OccupantPresence(roomAddress, nick, occupant.Key.jid, null, false));
			}
			room.occupants[_connection] = nick;
			Write(_connection, OccupantPresence(roomAddress, nick, _connection.jid, null, true));

			int maxStanzas = int.MaxValue;
			XElement history = _stanza.Descendants(XName.Get("history", NS_MUC)).FirstOrDefault();
			if (history != null && history.Attribute("maxstanzas") != null) {
				maxStanzas = (int)history.Attribute("maxstanzas");
			}
			foreach (KeyValuePair<DateTime, XElement> past in room.history.Skip(Math.Max(0, room.history.Count - maxStanzas))) {
				XElement message = new XElement(past.Value);
				message.SetAttributeValue("to", _connection.jid);
				message.Add(new XElement(XName.Get("delay", NS_DELAY),
					new XAttribute("from", roomAddress),
					new XAttribute("stamp", past.Key.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture))));
				Write(_connection, message);
			}
			// After the history no subject message is sent, whereas an XMPP multi-user chat
			// service sends the room subject, even an empty one, once a join is complete.
			this.servers.LogLine(string.Format("[chat] {0} entered {1}", _connection.user, roomName));
		}

		private void HandleMessage(Connection _connection, XElement _stanza)
		{
			string to = (string)_stanza.Attribute("to") ?? string.Empty;
			string type = (string)_stanza.Attribute("type") ?? "normal";
			IEnumerable<XElement> content = _stanza.Elements().Where(e => e.Name.LocalName != "delay");

			if (type == "groupchat") {
				Room room;
				string nick;
				string roomName = LocalPart(to);
				if (!this.rooms.TryGetValue(roomName, out room) || !room.occupants.TryGetValue(_connection, out nick)) {
					this.WriteError(_connection, _stanza, "modify", "not-acceptable");
					return;
				}
				XElement message = new XElement("message",
					new XAttribute("from", RoomAddress(roomName, _connection.domain) + "/" + nick),
					new XAttribute("type", "groupchat"),
					content.Select(e => new XElement(e)));
				room.history.Add(new KeyValuePair<DateTime, XElement>(DateTime.UtcNow, message));
				int keep;
				lock (this.servers.Dispatcher.Gate) {
					keep = ChatWorld.Of(this.servers.World).RoomHistory;
				}
				if (room.history.Count > keep) {
					room.history.RemoveRange(0, room.history.Count - keep);
				}
				foreach (Connection occupant in room.occupants.Keys) {
					XElement copy = new XElement(message);
					copy.SetAttributeValue("to", occupant.jid);
					Write(occupant, copy);
				}
				return;
			}

			int partnerId;
			Player partner = null;
			if (int.TryParse(LocalPart(to), out partnerId)) {
				lock (this.servers.Dispatcher.Gate) {
					partner = this.servers.World.FindPlayer(partnerId);
				}
			}
			if (partner == null) {
				this.WriteError(_connection, _stanza, "cancel", "item-not-found");
				return;
			}
			XElement direct = new XElement("message",
				new XAttribute("from", _connection.jid),
				new XAttribute("to", string.Format("{0}@{1}", partnerId, _connection.domain)),
				new XAttribute("type", type),
				content.Select(e => new XElement(e)));
			List<Connection> targets = this.connections.Where(c => c.player == partner && c.available).ToList();
			if (targets.Count == 0) {
				direct.Add(new XElement(XName.Get("delay", NS_DELAY),
					new XAttribute("stamp", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture))));
				List<XElement> waiting;
				if (!this.offline.TryGetValue(partnerId, out waiting)) {
					waiting = new List<XElement>();
					this.offline[partnerId] = waiting;
				}
				waiting.Add(direct);
				return;
			}
			foreach (Connection target in targets) {
				Write(target, direct);
			}
		}

		/// <summary>World room N: players in channel N; guild room G: members of guild G.</summary>
		private bool MayEnter(Player _player, string _room)
		{
			int id;
			lock (this.servers.Dispatcher.Gate) {
				if (_room.StartsWith("world_", StringComparison.Ordinal) && int.TryParse(_room.Substring(6), out id)) {
					return _player.WorldChannel == id;
				}
				if (_room.StartsWith("guild_", StringComparison.Ordinal) && int.TryParse(_room.Substring(6), out id)) {
					return _player.GuildId == id && GuildWorld.Of(this.servers.World).Find(id) != null;
				}
			}
			return false;
		}

		private void LeaveRoom(Connection _connection, string _roomName, Room _room)
		{
			string nick = _room.occupants[_connection];
			_room.occupants.Remove(_connection);
			string roomAddress = RoomAddress(_roomName, _connection.domain);
			foreach (Connection occupant in _room.occupants.Keys) {
				Write(occupant, OccupantPresence(roomAddress, nick, occupant.jid, "unavailable", false));
			}
			Write(_connection, OccupantPresence(roomAddress, nick, _connection.jid, "unavailable", true));
		}

		private void DeliverOffline(Connection _connection)
		{
			List<XElement> waiting;
			if (!this.offline.TryGetValue(_connection.player.PlayerId, out waiting)) {
				return;
			}
			this.offline.Remove(_connection.player.PlayerId);
			foreach (XElement message in waiting) {
				Write(_connection, message);
			}
		}

		private static XElement OccupantPresence(string _roomAddress, string _nick, string _to, string _type, bool _self)
		{
			XElement x = new XElement(XName.Get("x", NS_MUC_USER),
				new XElement(XName.Get("item", NS_MUC_USER), new XAttribute("affiliation", "none"), new XAttribute("role", _type == null ? "participant" : "none")));
			if (_self) {
				x.Add(new XElement(XName.Get("status", NS_MUC_USER), new XAttribute("code", "110")));
			}
			XElement presence = new XElement("presence", new XAttribute("from", _roomAddress + "/" + _nick), new XAttribute("to", _to ?? string.Empty), x);
			if (_type != null) {
				presence.SetAttributeValue("type", _type);
			}
			return presence;
		}

		private static XElement RosterItem(int _partner, string _domain, string _subscription)
		{
			return new XElement(XName.Get("item", NS_ROSTER),
				new XAttribute("jid", string.Format("{0}@{1}", _partner, _domain)),
				new XAttribute("subscription", _subscription));
		}

		private void WriteError(Connection _connection, XElement _stanza, string _type, string _condition)
		{
			XElement reply = new XElement(_stanza.Name.LocalName,
				new XAttribute("type", "error"),
				new XElement("error", new XAttribute("type", _type), new XElement(XName.Get(_condition, NS_STANZAS))));
			if (_stanza.Attribute("id") != null) {
				reply.SetAttributeValue("id", (string)_stanza.Attribute("id"));
			}
			if (_stanza.Attribute("to") != null) {
				reply.SetAttributeValue("from", (string)_stanza.Attribute("to"));
			}
			Write(_connection, reply);
		}

		private void WritePresenceError(Connection _connection, string _from, string _type, string _condition)
		{
			Write(_connection, new XElement("presence", new XAttribute("from", _from), new XAttribute("type", "error"),
				new XElement("error", new XAttribute("type", _type), new XElement(XName.Get(_condition, NS_STANZAS)))));
		}

		private static bool IsRoomAddress(string _jid, string _domain)
		{
			int at = _jid.IndexOf('@');
			int slash = _jid.IndexOf('/');
			string host = at < 0 ? string.Empty : (slash < 0 ? _jid.Substring(at + 1) : _jid.Substring(at + 1, slash - at - 1));
			return host == MUC_SUBDOMAIN + "." + _domain;
		}

		private static string RoomAddress(string _room, string _domain)
		{
			return string.Format("{0}@{1}.{2}", _room, MUC_SUBDOMAIN, _domain);
		}

		private static string LocalPart(string _jid)
		{
			int at = _jid.IndexOf('@');
			return at < 0 ? string.Empty : _jid.Substring(0, at);
		}

		private static string ResourcePart(string _jid)
		{
			int slash = _jid.IndexOf('/');
			return slash < 0 ? string.Empty : _jid.Substring(slash + 1);
		}

		/// <summary>
		/// The next child of the stream, read element by element so that nothing waits on bytes that
		/// have not come; null at the end of the stream.
		/// </summary>
		private static XElement ReadStanza(XmlReader _reader)
		{
			Stack<XElement> stack = new Stack<XElement>();
			while (_reader.Read()) {
				switch (_reader.NodeType) {
				case XmlNodeType.Element:
					XElement element = new XElement(XName.Get(_reader.LocalName, _reader.NamespaceURI));
					bool isEmpty = _reader.IsEmptyElement;
					if (_reader.MoveToFirstAttribute()) {
						do {
							if (_reader.Prefix != "xmlns" && _reader.LocalName != "xmlns") {
								element.SetAttributeValue(XName.Get(_reader.LocalName, _reader.NamespaceURI), _reader.Value);
							}
						} while (_reader.MoveToNextAttribute());
						_reader.MoveToElement();
					}
					if (stack.Count > 0) {
						stack.Peek().Add(element);
					}
					if (!isEmpty) {
						stack.Push(element);
					}
					else if (stack.Count == 0) {
						return element;
					}
					break;
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					if (stack.Count > 0) {
						stack.Peek().Add(new XText(_reader.Value));
					}
					break;
				case XmlNodeType.EndElement:
					if (stack.Count == 0) {
						return null;
					}
					XElement done = stack.Pop();
					if (stack.Count == 0) {
						return done;
					}
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes a stanza in the jabber:client namespace as the stream's default (no xmlns of its own).
		/// </summary>
		private static void Write(Connection _connection, XElement _stanza)
		{
			XElement copy = new XElement(_stanza);
			foreach (XElement element in copy.DescendantsAndSelf()) {
				if (element.Name.NamespaceName == NS_CLIENT) {
					element.Name = XName.Get(element.Name.LocalName);
				}
			}
			Write(_connection, copy.ToString(SaveOptions.DisableFormatting));
		}

		private static void Write(Connection _connection, string _xml)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(_xml);
			lock (_connection.writeLock) {
				try {
					_connection.stream.Write(bytes, 0, bytes.Length);
					_connection.stream.Flush();
				}
				catch (Exception) {
				}
			}
		}

		private static void Close(Connection _connection)
		{
			lock (_connection.writeLock) {
				try {
					_connection.client.Close();
				}
				catch (Exception) {
				}
			}
		}
	}
}
