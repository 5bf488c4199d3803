// Stands in for the game servers' request routing: finds the handler of each packet and sends its reply.
//
// How to add a packet (in any file of this project, no registration needed):
//
//	[Packet(2301)]                                  // role: ServerRole.Game by default
//	static Dictionary<string, object> Name(Session _session, Dictionary<string, object> _request)
//
// * A handler is a static method (any class, any access) marked [Packet(id, roles)]; roles is a
//   ServerRole flag set (Auth, Game, Battle), one WebSocket port per role. The return type is
//   Dictionary<string, object>, object (holding such a dictionary) or void.
// * The request is the client's flat map {packet_type, sequence, ...}. Return the reply's own keys;
//   the dispatcher adds "packet_type" and "sequence" of the request, and "state_code": 1 unless
//   the handler set one. A null return (or void) sends no reply.
// * Reply values: native maps and lists (IDictionary, IEnumerable), strings, numbers, bools.
//   Payloads the client parses as JSON (player, characters, ...) go in as Json.Serialize(...) strings.
// * Handlers run one at a time over all ports (one lock), so World needs no locks of its own; a
//   world kept in a folder (ServerSettings.WorldPath) is written after each request.
// * A packet with no handler, or a handler that throws, is answered with state_code 2 and logged.
// * A test can force a packet's answer to a bare state code (ServerSettings.ForcedStates).
// * Server-initiated messages: Session.Push; other connections: StandInServers.GetSessions(role).
// * Maintenance settings (ServerSettings.GameMaintenance...) act before the handler: Maintenance.cs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GameServer
{
	internal sealed class PacketDispatcher
	{
		private readonly Dictionary<ServerRole, Dictionary<int, MethodInfo>> handlers = new Dictionary<ServerRole, Dictionary<int, MethodInfo>>();
		private readonly object gate = new object();

		public PacketDispatcher(Assembly _assembly)
		{
			foreach (ServerRole role in Enum.GetValues<ServerRole>()) {
				this.handlers[role] = new Dictionary<int, MethodInfo>();
			}
			foreach (Type type in _assembly.GetTypes()) {
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					foreach (PacketAttribute attribute in method.GetCustomAttributes<PacketAttribute>()) {
						this.Register(attribute, method);
					}
				}
			}
		}

		/// <summary>The lock handlers run under; other threads that touch the World (the chat server) take it too.</summary>
		public object Gate { get { return this.gate; } }

		public bool Handles(ServerRole _role, int _packetType)
		{
			return this.handlers[_role].ContainsKey(_packetType);
		}

		/// <summary>
		/// Runs the handler of one request and sends its reply on the session.
		/// </summary>
		public void Dispatch(Session _session, Dictionary<string, object> _request)
		{
			lock (this.gate) {
				int packetType = _request.GetInt("packet_type", -1);
				_session.Servers.LogLine(string.Format("[{0}] <- {1}", _session.Role, packetType));

				Dictionary<string, object> reply;
				MethodInfo method;
				int forcedState;
				if (_session.Settings.ForcedStates.TryGetValue(packetType, out forcedState)) {
					reply = new Dictionary<string, object> { { "state_code", forcedState } };
				}
				else if (Maintenance.Intercept(_session, packetType, out reply)) {
					// Answered (or the connection dropped) as a test's maintenance setting asks.
				}
				else if (!this.handlers[_session.Role].TryGetValue(packetType, out method)) {
					_session.Servers.LogLine(string.Format("[{0}] no handler for packet {1}", _session.Role, packetType));
					reply = new Dictionary<string, object> {
						{ "state_code", 2 },
						{ "error", "no handler for packet " + packetType },
					};
				}
				else {
					try {
						object result = method.Invoke(null, new object[] { _session, _request });
						reply = result as Dictionary<string, object>;
						if (result != null && reply == null) {
							throw new InvalidOperationException(method.Name + " returned " + result.GetType().Name + ", not Dictionary<string, object>");
						}
					}
					catch (Exception e) {
						Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
						_session.Servers.LogLine(string.Format("[{0}] packet {1} failed: {2}", _session.Role, packetType, inner));
						reply = new Dictionary<string, object> {
							{ "state_code", 2 },
							{ "error", inner.Message },
						};
					}
				}
				if (_session.Settings.WorldPath != null) {
					_session.World.Save(_session.Settings.WorldPath);
				}
				if (reply == null) {
					return;
				}

				if (!reply.ContainsKey("packet_type")) {
					reply["packet_type"] = packetType;
				}
				if (!reply.ContainsKey("sequence") && _request.ContainsKey("sequence")) {
					reply["sequence"] = _request["sequence"];
				}
				if (!reply.ContainsKey("state_code")) {
					reply["state_code"] = 1;
				}
				_session.Send(reply);
			}
		}

		private void Register(PacketAttribute _attribute, MethodInfo _method)
		{
			ParameterInfo[] parameters = _method.GetParameters();
			bool shapeOk = parameters.Length == 2
				&& parameters[0].ParameterType == typeof(Session)
				&& parameters[1].ParameterType == typeof(Dictionary<string, object>)
				&& (_method.ReturnType == typeof(void) || _method.ReturnType == typeof(object) || _method.ReturnType == typeof(Dictionary<string, object>));
			string name = _method.DeclaringType.Name + "." + _method.Name;
			if (!shapeOk) {
				throw new InvalidOperationException(name + ": a [Packet] handler must be static (Session, Dictionary<string, object>) returning Dictionary<string, object>, object or void");
			}
			foreach (ServerRole role in Enum.GetValues<ServerRole>()) {
				if ((_attribute.Roles & role) == 0) {
					continue;
				}
				MethodInfo existing;
				if (this.handlers[role].TryGetValue(_attribute.PacketType, out existing)) {
					throw new InvalidOperationException(string.Format("packet {0} on {1} has two handlers: {2}.{3} and {4}", _attribute.PacketType, role, existing.DeclaringType.Name, existing.Name, name));
				}
				this.handlers[role][_attribute.PacketType] = _method;
			}
		}
	}
}
