// Stands in for the game server's maintenance and move notices and for a dropped connection, as a
// test or the servers' program sets them in ServerSettings (GameMaintenance, MaintenanceReserved, RedirectGame,
// DropConnectionOn).
using System.Collections.Generic;

namespace GameServer
{
	internal static class Maintenance
	{
		public const int PACKET_PRE_MAINTENANCE = 8;
		public const int STATE_MAINTENANCE = 19;
		public const int STATE_MAINTENANCE_RESERVED = 24;

		/// <summary>
		/// Runs before a request is handled. True when the settings answer it instead: _reply is the
		/// answer (state 19), or null when the connection was closed. Notices of packet 8 are pushed
		/// first, before each reply (the START screen does not take them: a player who logs in hears
		/// of them on the screens after), and the request is then handled as usual.
		/// </summary>
		public static bool Intercept(Session _session, int _packetType, out Dictionary<string, object> _reply)
		{
			_reply = null;
			ServerSettings settings = _session.Settings;
			if (_session.Role != ServerRole.Game || _packetType == 5) {
				return false;
			}
			if (settings.DropConnectionOn != 0 && settings.DropConnectionOn == _packetType) {
				_session.Servers.LogLine(string.Format("[{0}] closing the connection on {1}", _session.Role, _packetType));
				_session.Close();
				return true;
			}
			if (settings.GameMaintenance) {
				_reply = new Dictionary<string, object> { { "state_code", STATE_MAINTENANCE } };
				return true;
			}
			if (settings.MaintenanceReserved) {
				_session.Push(new Dictionary<string, object> {
					{ "packet_type", PACKET_PRE_MAINTENANCE },
					{ "state_code", STATE_MAINTENANCE_RESERVED },
				});
			}
			if (settings.RedirectGame) {
				_session.Push(new Dictionary<string, object> {
					{ "packet_type", PACKET_PRE_MAINTENANCE },
					{ "game_addr", StandInServers.HOST },
					{ "game_port", _session.Servers.GamePort },
				});
			}
			return false;
		}
	}
}
