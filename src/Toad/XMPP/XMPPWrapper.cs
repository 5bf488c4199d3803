using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Toad.XMPP
{
	/// <summary>
	/// The XMPP client part that the chat needs, over a plain TCP socket: open the stream, sign in
	/// (SASL PLAIN), bind a resource, fetch the roster, send presence, join and leave multi-user
	/// rooms, send and receive room and private messages, and publish or fetch a vCard.
	/// A background thread reads the socket; what it receives is queued and raised by Poll, so
	/// every event runs on the thread that calls Poll (the chat window's Update).
	/// </summary>
	public class XMPPWrapper : IDisposable
	{
		#region Settings
		/// <summary>Host of the chat server; Authentication sets it from openfire_addr.</summary>
		public static string serverUri;

		/// <summary>Port of the chat server; Authentication sets it from openfire_port.</summary>
		public static int port = 5222;
		#endregion

		public enum State
		{
			DISCONNECTED,
			CONNECTING,
			ONLINE,
		}

		/// <summary>
		/// One received message. For a room message, room is the room's name and sender the
		/// sender's nickname in it; for a private message, room is null and sender is the local
		/// part of the sender's address.
		/// </summary>
		public class Message
		{
			public string type;
			public string room;
			public string sender;
			public string body;
			/// <summary>Attributes of the profile element that the sending client attached.</summary>
			public Dictionary<string, string> properties = new Dictionary<string, string>();
			/// <summary>Unix seconds of a delayed (history or offline) message; 0 for a live one.</summary>
			public long delayStamp;
		}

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
		private const string NS_STANZAS = "urn:ietf:params:xml:ns:xmpp-stanzas";
		/// <summary>Namespace of the sender profile that this client attaches to its messages.</summary>
		public const string NS_PROFILE = "urn:x-chat:profile";

		/// <summary>Sub-domain of the multi-user chat service.</summary>
		public const string MUC_SUBDOMAIN = "conference";

		private const int CONNECT_TIMEOUT_MS = 10000;

		#region Events (raised by Poll)
		/// <summary>Signed in and online.</summary>
		public event Action onConnected;
		/// <summary>The connection ended or could not be made; the text says why.</summary>
		public event Action<string> onDisconnected;
		/// <summary>The server refused the user name or password.</summary>
		public event Action onAuthFailed;
		public event Action<Message> onMessage;
		/// <summary>The roster was received or changed.</summary>
		public event Action onRosterChanged;
		/// <summary>The room (its name) confirmed the join.</summary>
		public event Action<string> onRoomJoined;
		/// <summary>The room (its name) refused the join.</summary>
		public event Action<string> onRoomError;
		/// <summary>A vCard arrived: user, nickname, description.</summary>
		public event Action<string, string, string> onVCard;
		#endregion

		public State state { get; private set; }
		/// <summary>Local part of the signed-in address.</summary>
		public string user { get; private set; }
		public string domain { get; private set; }
		/// <summary>Full address given by the server at resource binding.</summary>
		public string jid { get; private set; }

		/// <summary>One socket and the thread that reads it; a new Connect makes a new one.</summary>
		private class Connection
		{
			public TcpClient client;
			public NetworkStream stream;
			public volatile bool closing;
			public readonly object writeLock = new object();
		}

		private string password;
		private string resource;
		private Connection current;
		private int nextId;
		private readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
		private readonly List<string> roster = new List<string>();
		private readonly Dictionary<string, string> vCardRequests = new Dictionary<string, string>();

		/// <summary>
		/// Starts connecting to serverUri:port and signing in as _user; onConnected or
		/// onDisconnected / onAuthFailed follows through Poll.
		/// </summary>
		public void Connect(string _user, string _password, string _resource)
		{
			if (this.state != State.DISCONNECTED)
			{
				return;
			}
			if (string.IsNullOrEmpty(serverUri))
			{
				this.events.Enqueue(() => this.RaiseDisconnected("no chat server address"));
				return;
			}

			this.user = _user;
			this.password = _password;
			this.resource = _resource;
			this.domain = serverUri;
			this.jid = null;
			this.state = State.CONNECTING;
			lock (this.roster)
			{
				this.roster.Clear();
			}

			var connection = new Connection();
			connection.client = new TcpClient();
			this.current = connection;
			var thread = new Thread(() => this.Run(connection));
			thread.IsBackground = true;
			thread.Name = "XMPPWrapper";
			thread.Start();
		}

		/// <summary>
		/// Goes offline and closes the socket. No onDisconnected follows.
		/// </summary>
		public void Disconnect()
		{
			if (this.state == State.DISCONNECTED)
			{
				return;
			}
			Connection connection = this.current;
			this.current = null;
			this.state = State.DISCONNECTED;
			if (connection != null)
			{
				connection.closing = true;
				Write(connection, "<presence type='unavailable'/></stream:stream>");
				CloseSocket(connection);
			}
		}

		public void Dispose()
		{
			this.Disconnect();
		}

		/// <summary>
		/// Raises the events received since the last call, on the calling thread.
		/// </summary>
		public void Poll()
		{
			Action action;
			while (this.events.TryDequeue(out action))
			{
				action();
			}
		}

		#region Requests
		/// <summary>Address of a room of the multi-user chat service.</summary>
		public string GetRoomAddress(string _room)
		{
			return string.Format("{0}@{1}.{2}", _room, MUC_SUBDOMAIN, this.domain);
		}

		/// <summary>Address of a user of this server.</summary>
		public string GetUserAddress(string _user)
		{
			return string.Format("{0}@{1}", _user, this.domain);
		}

		/// <summary>
		/// Enters a room under _nick, asking for the last _history messages of it.
		/// </summary>
		public bool JoinRoom(string _room, string _nick, int _history)
		{
			var presence = new XElement("presence",
				new XAttribute("to", this.GetRoomAddress(_room) + "/" + _nick),
				new XElement(XName.Get("x", NS_MUC),
					new XElement(XName.Get("history", NS_MUC), new XAttribute("maxstanzas", _history))));
			return this.Send(presence);
		}

		public bool LeaveRoom(string _room, string _nick)
		{
			var presence = new XElement("presence",
				new XAttribute("to", this.GetRoomAddress(_room) + "/" + _nick),
				new XAttribute("type", "unavailable"));
			return this.Send(presence);
		}

		public bool SendRoomMessage(string _room, string _body, IDictionary<string, string> _properties)
		{
			return this.Send(CreateMessage(this.GetRoomAddress(_room), "groupchat", _body, _properties));
		}

		public bool SendPrivateMessage(string _user, string _body, IDictionary<string, string> _properties)
		{
			return this.Send(CreateMessage(this.GetUserAddress(_user), "chat", _body, _properties));
		}

		/// <summary>Local parts of the roster's addresses.</summary>
		public List<string> GetRoster()
		{
			lock (this.roster)
			{
				return new List<string>(this.roster);
			}
		}

		public bool AddRosterItem(string _user)
		{
			return this.SetRosterItem(_user, false);
		}

		public bool RemoveRosterItem(string _user)
		{
			return this.SetRosterItem(_user, true);
		}

		/// <summary>
		/// Publishes the own vCard: nickname, description and, when given, a PNG photo.
		/// </summary>
		public bool SetVCard(string _nickname, string _description, byte[] _photo)
		{
			var vCard = new XElement(XName.Get("vCard", NS_VCARD),
				new XElement(XName.Get("NICKNAME", NS_VCARD), _nickname ?? string.Empty),
				new XElement(XName.Get("DESC", NS_VCARD), _description ?? string.Empty));
			if (_photo != null && _photo.Length > 0)
			{
				vCard.Add(new XElement(XName.Get("PHOTO", NS_VCARD),
					new XElement(XName.Get("TYPE", NS_VCARD), "image/png"),
					new XElement(XName.Get("BINVAL", NS_VCARD), Convert.ToBase64String(_photo))));
			}
			return this.Send(new XElement("iq",
				new XAttribute("type", "set"),
				new XAttribute("id", this.NewId("vcard")),
				vCard));
		}

		/// <summary>
		/// Asks for _user's vCard; onVCard follows when the server has one.
		/// </summary>
		public bool RequestVCard(string _user)
		{
			string id = this.NewId("vcard");
			lock (this.vCardRequests)
			{
				this.vCardRequests[id] = _user;
			}
			return this.Send(new XElement("iq",
				new XAttribute("type", "get"),
				new XAttribute("to", this.GetUserAddress(_user)),
				new XAttribute("id", id),
				new XElement(XName.Get("vCard", NS_VCARD))));
		}
		#endregion

		#region Connection (read thread)
		private void Run(Connection _connection)
		{
			string reason = "connection closed";
			bool authFailed = false;
			try
			{
				if (!_connection.client.ConnectAsync(this.domain, port).Wait(CONNECT_TIMEOUT_MS))
				{
					throw new IOException("connection timed out");
				}
				lock (_connection.writeLock)
				{
					if (_connection.closing)
					{
						throw new IOException("closed");
					}
					_connection.stream = _connection.client.GetStream();
				}

				XmlReader reader = this.OpenStream(_connection);
				XElement features = this.ReadStanza(reader);
				if (!this.HasMechanism(features, "PLAIN"))
				{
					throw new IOException("the server offers no PLAIN sign-in");
				}

				byte[] plain = Encoding.UTF8.GetBytes("\0" + this.user + "\0" + this.password);
				Write(_connection, string.Format("<auth xmlns='{0}' mechanism='PLAIN'>{1}</auth>", NS_SASL, Convert.ToBase64String(plain)));
				XElement answer = this.ReadStanza(reader);
				if (answer == null || answer.Name.LocalName != "success")
				{
					authFailed = true;
					throw new IOException("sign-in refused");
				}

				// A signed-in stream starts over, with a new header and new features.
				reader = this.OpenStream(_connection);
				features = this.ReadStanza(reader);

				var bindId = this.NewId("bind");
				Write(_connection, new XElement("iq",
					new XAttribute("type", "set"),
					new XAttribute("id", bindId),
					new XElement(XName.Get("bind", NS_BIND),
						new XElement(XName.Get("resource", NS_BIND), this.resource))));
				XElement bound = this.ReadResult(_connection, reader, bindId);
				XElement jidElement = bound.Element(XName.Get("bind", NS_BIND)) != null ? bound.Element(XName.Get("bind", NS_BIND)).Element(XName.Get("jid", NS_BIND)) : null;
				this.jid = jidElement != null ? jidElement.Value : this.GetUserAddress(this.user) + "/" + this.resource;

				XElement session = features != null ? features.Element(XName.Get("session", NS_SESSION)) : null;
				if (session != null && session.Element(XName.Get("optional", NS_SESSION)) == null)
				{
					var sessionId = this.NewId("session");
					Write(_connection, new XElement("iq",
						new XAttribute("type", "set"),
						new XAttribute("id", sessionId),
						new XElement(XName.Get("session", NS_SESSION))));
					this.ReadResult(_connection, reader, sessionId);
				}

				Write(_connection, new XElement("iq",
					new XAttribute("type", "get"),
					new XAttribute("id", this.NewId("roster")),
					new XElement(XName.Get("query", NS_ROSTER))));
				Write(_connection, new XElement("presence"));

				this.events.Enqueue(() =>
				{
					if (this.current == _connection && this.state == State.CONNECTING)
					{
						this.state = State.ONLINE;
						if (this.onConnected != null)
						{
							this.onConnected();
						}
					}
				});

				XElement stanza;
				while ((stanza = this.ReadStanza(reader)) != null)
				{
					this.Handle(_connection, stanza);
				}
			}
			catch (Exception e)
			{
				reason = e.InnerException != null ? e.InnerException.Message : e.Message;
			}

			CloseSocket(_connection);
			if (_connection.closing)
			{
				return;
			}
			this.events.Enqueue(() =>
			{
				if (this.current != _connection)
				{
					return;
				}
				this.current = null;
				this.state = State.DISCONNECTED;
				if (authFailed)
				{
					if (this.onAuthFailed != null)
					{
						this.onAuthFailed();
					}
				}
				else
				{
					this.RaiseDisconnected(reason);
				}
			});
		}

		private void RaiseDisconnected(string _reason)
		{
			if (this.onDisconnected != null)
			{
				this.onDisconnected(_reason);
			}
		}

		/// <summary>
		/// Sends a stream header and reads the server's one; the reader then stands inside the
		/// stream, before its first child.
		/// </summary>
		private XmlReader OpenStream(Connection _connection)
		{
			Write(_connection, string.Format("<?xml version='1.0'?><stream:stream to='{0}' xmlns='{1}' xmlns:stream='{2}' version='1.0'>",
				SecurityEscape(this.domain), NS_CLIENT, NS_STREAM));

			var settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				CloseInput = false,
				CheckCharacters = false,
			};
			XmlReader reader = XmlReader.Create(_connection.stream, settings);
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "stream" || reader.NamespaceURI != NS_STREAM)
			{
				throw new IOException("not an XMPP stream");
			}
			return reader;
		}

		/// <summary>
		/// Reads the next child of the stream, element by element, stopping at its end tag so that
		/// nothing waits on bytes that have not come yet. Null when the stream ends.
		/// </summary>
		private XElement ReadStanza(XmlReader _reader)
		{
			var stack = new Stack<XElement>();
			while (_reader.Read())
			{
				switch (_reader.NodeType)
				{
					case XmlNodeType.Element:
						var element = new XElement(XName.Get(_reader.LocalName, _reader.NamespaceURI));
						bool isEmpty = _reader.IsEmptyElement;
						if (_reader.MoveToFirstAttribute())
						{
							do
							{
								if (_reader.Prefix == "xmlns" || _reader.LocalName == "xmlns")
								{
									continue;
								}
								element.SetAttributeValue(XName.Get(_reader.LocalName, _reader.NamespaceURI), _reader.Value);
							} while (_reader.MoveToNextAttribute());
							_reader.MoveToElement();
						}
						if (stack.Count > 0)
						{
							stack.Peek().Add(element);
						}
						if (isEmpty)
						{
							if (stack.Count == 0)
							{
								return this.CheckStreamError(element);
							}
						}
						else
						{
							stack.Push(element);
						}
						break;

					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						if (stack.Count > 0)
						{
							stack.Peek().Add(new XText(_reader.Value));
						}
						break;

					case XmlNodeType.EndElement:
						if (stack.Count == 0)
						{
							// </stream:stream>
							return null;
						}
						var done = stack.Pop();
						if (stack.Count == 0)
						{
							return this.CheckStreamError(done);
						}
						break;
				}
			}
			return null;
		}

		private XElement CheckStreamError(XElement _element)
		{
			if (_element.Name.LocalName == "error" && _element.Name.NamespaceName == NS_STREAM)
			{
				throw new IOException("stream error");
			}
			return _element;
		}

		/// <summary>
		/// Reads until the result of the iq _id; stanzas that come before it are handled as usual.
		/// </summary>
		private XElement ReadResult(Connection _connection, XmlReader _reader, string _id)
		{
			XElement stanza;
			while ((stanza = this.ReadStanza(_reader)) != null)
			{
				if (stanza.Name.LocalName == "iq" && (string)stanza.Attribute("id") == _id)
				{
					if ((string)stanza.Attribute("type") != "result")
					{
						throw new IOException("request refused: " + _id);
					}
					return stanza;
				}
				this.Handle(_connection, stanza);
			}
			throw new IOException("connection closed");
		}

		private bool HasMechanism(XElement _features, string _mechanism)
		{
			if (_features == null)
			{
				return false;
			}
			XElement mechanisms = _features.Element(XName.Get("mechanisms", NS_SASL));
			if (mechanisms == null)
			{
				return false;
			}
			foreach (XElement mechanism in mechanisms.Elements(XName.Get("mechanism", NS_SASL)))
			{
				if (mechanism.Value.Trim() == _mechanism)
				{
					return true;
				}
			}
			return false;
		}

		private void Handle(Connection _connection, XElement _stanza)
		{
			switch (_stanza.Name.LocalName)
			{
				case "message":
					this.HandleMessage(_stanza);
					break;
				case "presence":
					this.HandlePresence(_stanza);
					break;
				case "iq":
					this.HandleIq(_connection, _stanza);
					break;
			}
		}

		private void HandleMessage(XElement _stanza)
		{
			string type = (string)_stanza.Attribute("type") ?? "normal";
			XElement body = _stanza.Element(XName.Get("body", NS_CLIENT)) ?? _stanza.Element("body");
			if (type == "error" || body == null)
			{
				return;
			}

			string from = (string)_stanza.Attribute("from") ?? string.Empty;
			var message = new Message();
			message.type = type;
			message.body = body.Value;
			if (type == "groupchat")
			{
				message.room = LocalPart(from);
				message.sender = ResourcePart(from);
			}
			else
			{
				message.sender = LocalPart(from);
			}

			foreach (XElement child in _stanza.Elements())
			{
				if (child.Name.NamespaceName == NS_PROFILE)
				{
					foreach (XAttribute attribute in child.Attributes())
					{
						message.properties[attribute.Name.LocalName] = attribute.Value;
					}
				}
				else if (child.Name.NamespaceName == NS_DELAY && child.Name.LocalName == "delay")
				{
					DateTime stamp;
					if (DateTime.TryParse((string)child.Attribute("stamp"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out stamp))
					{
						message.delayStamp = (long)(stamp - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
					}
				}
			}

			this.events.Enqueue(() =>
			{
				if (this.onMessage != null)
				{
					this.onMessage(message);
				}
			});
		}

		/// <summary>
		/// Only room presences matter: the own one (status 110) confirms a join, an error refuses it.
		/// </summary>
		private void HandlePresence(XElement _stanza)
		{
			string from = (string)_stanza.Attribute("from") ?? string.Empty;
			string type = (string)_stanza.Attribute("type");
			if (!from.Contains("@" + MUC_SUBDOMAIN + "."))
			{
				return;
			}
			string room = LocalPart(from);

			if (type == "error")
			{
				this.events.Enqueue(() =>
				{
					if (this.onRoomError != null)
					{
						this.onRoomError(room);
					}
				});
				return;
			}
			if (type != null)
			{
				return;
			}

			XElement x = _stanza.Element(XName.Get("x", NS_MUC_USER));
			if (x == null)
			{
				return;
			}
			foreach (XElement status in x.Elements(XName.Get("status", NS_MUC_USER)))
			{
				if ((string)status.Attribute("code") == "110")
				{
					this.events.Enqueue(() =>
					{
						if (this.onRoomJoined != null)
						{
							this.onRoomJoined(room);
						}
					});
					return;
				}
			}
		}

		private void HandleIq(Connection _connection, XElement _stanza)
		{
			string type = (string)_stanza.Attribute("type");
			string id = (string)_stanza.Attribute("id") ?? string.Empty;
			XElement query = _stanza.Element(XName.Get("query", NS_ROSTER));

			if (query != null && (type == "result" || type == "set"))
			{
				// The whole roster (result) or one change pushed by the server (set).
				lock (this.roster)
				{
					if (type == "result")
					{
						this.roster.Clear();
					}
					foreach (XElement item in query.Elements(XName.Get("item", NS_ROSTER)))
					{
						string user = LocalPart((string)item.Attribute("jid") ?? string.Empty);
						this.roster.Remove(user);
						if ((string)item.Attribute("subscription") != "remove")
						{
							this.roster.Add(user);
						}
					}
				}
				if (type == "set")
				{
					Write(_connection, new XElement("iq", new XAttribute("type", "result"), new XAttribute("id", id)));
				}
				this.events.Enqueue(() =>
				{
					if (this.onRosterChanged != null)
					{
						this.onRosterChanged();
					}
				});
				return;
			}

			XElement vCard = _stanza.Element(XName.Get("vCard", NS_VCARD));
			if (type == "result" || type == "error")
			{
				string vCardUser = null;
				lock (this.vCardRequests)
				{
					if (this.vCardRequests.TryGetValue(id, out vCardUser))
					{
						this.vCardRequests.Remove(id);
					}
				}
				if (vCardUser != null && type == "result" && vCard != null)
				{
					XElement nickname = vCard.Element(XName.Get("NICKNAME", NS_VCARD));
					XElement description = vCard.Element(XName.Get("DESC", NS_VCARD));
					string nicknameValue = nickname != null ? nickname.Value : null;
					string descriptionValue = description != null ? description.Value : null;
					this.events.Enqueue(() =>
					{
						if (this.onVCard != null)
						{
							this.onVCard(vCardUser, nicknameValue, descriptionValue);
						}
					});
				}
				return;
			}

			if (type == "get" || type == "set")
			{
				var reply = new XElement("iq",
					new XAttribute("id", id));
				string from = (string)_stanza.Attribute("from");
				if (from != null)
				{
					reply.SetAttributeValue("to", from);
				}
				if (_stanza.Element(XName.Get("ping", "urn:xmpp:ping")) != null)
				{
					reply.SetAttributeValue("type", "result");
				}
				else
				{
					reply.SetAttributeValue("type", "error");
					reply.Add(new XElement("error", new XAttribute("type", "cancel"),
						new XElement(XName.Get("service-unavailable", NS_STANZAS))));
				}
				Write(_connection, reply);
			}
		}
		#endregion

		#region Writing
		/// <summary>
		/// Sends a stanza on the signed-in connection; false while offline.
		/// </summary>
		private bool Send(XElement _stanza)
		{
			Connection connection = this.current;
			if (this.state != State.ONLINE || connection == null)
			{
				return false;
			}
			return Write(connection, _stanza);
		}

		private static bool Write(Connection _connection, XElement _stanza)
		{
			return Write(_connection, _stanza.ToString(SaveOptions.DisableFormatting));
		}

		private static bool Write(Connection _connection, string _xml)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(_xml);
			lock (_connection.writeLock)
			{
				if (_connection.stream == null)
				{
					return false;
				}
				try
				{
					_connection.stream.Write(bytes, 0, bytes.Length);
					_connection.stream.Flush();
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		private static void CloseSocket(Connection _connection)
		{
			lock (_connection.writeLock)
			{
				if (_connection.stream != null)
				{
					_connection.stream.Close();
					_connection.stream = null;
				}
				_connection.client.Close();
			}
		}

		private bool SetRosterItem(string _user, bool _remove)
		{
			var item = new XElement(XName.Get("item", NS_ROSTER), new XAttribute("jid", this.GetUserAddress(_user)));
			if (_remove)
			{
				item.SetAttributeValue("subscription", "remove");
			}
			return this.Send(new XElement("iq",
				new XAttribute("type", "set"),
				new XAttribute("id", this.NewId("roster")),
				new XElement(XName.Get("query", NS_ROSTER), item)));
		}

		private static XElement CreateMessage(string _to, string _type, string _body, IDictionary<string, string> _properties)
		{
			var message = new XElement("message",
				new XAttribute("to", _to),
				new XAttribute("type", _type),
				new XElement("body", _body ?? string.Empty));
			if (_properties != null && _properties.Count > 0)
			{
				var profile = new XElement(XName.Get("profile", NS_PROFILE));
				foreach (KeyValuePair<string, string> pair in _properties)
				{
					profile.SetAttributeValue(pair.Key, pair.Value ?? string.Empty);
				}
				message.Add(profile);
			}
			return message;
		}

		private string NewId(string _prefix)
		{
			return _prefix + "_" + Interlocked.Increment(ref this.nextId);
		}
		#endregion

		#region Addresses
		/// <summary>"user" of "user@domain/resource".</summary>
		public static string LocalPart(string _jid)
		{
			int at = _jid.IndexOf('@');
			return at < 0 ? string.Empty : _jid.Substring(0, at);
		}

		/// <summary>"resource" of "user@domain/resource".</summary>
		public static string ResourcePart(string _jid)
		{
			int slash = _jid.IndexOf('/');
			return slash < 0 ? string.Empty : _jid.Substring(slash + 1);
		}

		private static string SecurityEscape(string _value)
		{
			return System.Security.SecurityElement.Escape(_value ?? string.Empty);
		}
		#endregion
	}
}
