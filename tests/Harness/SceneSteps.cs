using System;
using System.Linq;
using Saga;

namespace Tests
{
	/// <summary>Helpers of the Lua, tutorial and debug tool tests: scenes opened by name, the game's log.</summary>
	public static class SceneSteps
	{
		/// <summary>Opens a scene by name as the editor would (the host's "scene" line) and waits until it is up.</summary>
		public static void OpenScene(this Game _game, string _name, SceneManager.SceneId _id = SceneManager.SceneId.UNKNOWN)
		{
			_game.Player.Call("scene " + _name);
			_game.Player.RunUntil(() => _game.Scene != SceneManager.SceneId.HOME && _game.Scene != SceneManager.SceneId.DUMMY);
			_game.WaitFor(_id);
		}

		/// <summary>Runs frames until the game has logged a line containing the text.</summary>
		public static bool WaitForLog(this Game _game, string _text)
		{
			return _game.Player.RunUntil(() => {
				lock (_game.Player.Log)
				{
					return _game.Player.Log.Any(l => l.Contains(_text));
				}
			});
		}

		public static bool Logged(this Game _game, string _text)
		{
			lock (_game.Player.Log)
			{
				return _game.Player.Log.Any(l => l.Contains(_text));
			}
		}
	}
}
