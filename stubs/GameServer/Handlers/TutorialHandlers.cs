// Stands in for the game server's tutorial progress: 2302 saves a tutorial's version, step and phase.
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>
	/// The tutorial progress the client reports (2301, the read, is in GameHandlers).
	/// </summary>
	internal static class TutorialHandlers
	{
		/// <summary>
		/// 2302 {name, version, step, phase, save, comment?} -> {}: with save the player's progress of
		/// that tutorial becomes {version, step, phase}; the first report of the beginner tutorial
		/// carries the player's first profile comment. An unknown tutorial name is state 2.
		/// </summary>
		[Packet(2302)]
		private static Dictionary<string, object> SetTutorialProgress(Session _session, Dictionary<string, object> _request)
		{
			if (_session.Player == null) {
				return new Dictionary<string, object> { { "state_code", 11 }, { "error", "no linked session" } };
			}
			string name = _request.GetString("name");
			if (name == null || !_session.World.TutorialVersions.ContainsKey(name)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "unknown tutorial " + name } };
			}
			if (_request.ContainsKey("comment")) {
				_session.Player.Comment = _request.GetString("comment", string.Empty);
			}
			object save;
			if (_request.TryGetValue("save", out save) && save is bool && (bool)save) {
				_session.Player.Tutorials[name] = new TutorialProgress {
					Version = _request.GetInt("version"),
					Step = _request.GetInt("step"),
					Phase = _request.GetInt("phase"),
				};
			}
			return new Dictionary<string, object>();
		}
	}
}
