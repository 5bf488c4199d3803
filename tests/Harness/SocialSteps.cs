using System;
using System.Linq;
using Saga;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
	/// <summary>Helpers of the ranking, friend and profile tests: rows and panels picked by what they show.</summary>
	public static class SocialSteps
	{
		/// <summary>The active component of type T whose texts show _text (the row or panel a player would tap).</summary>
		public static T Showing<T>(this Game _game, string _text) where T : Component
		{
			T found = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.GetComponentsInChildren<Text>().Any(t => t.text == _text));
			if (found == null)
			{
				throw new InvalidOperationException("no active " + typeof(T).Name + " shows " + _text + "\n" + string.Join("\n", _game.Player.ScreenTexts()));
			}
			return found;
		}

		/// <summary>Runs frames until the screen shows the text; fails with what it shows instead.</summary>
		public static void WaitForText(this Game _game, string _text)
		{
			if (!_game.Player.RunUntil(() => _game.ScreenShows(_text), 30f))
			{
				throw new TimeoutException("the screen does not show " + _text + "\n" + string.Join("\n", _game.Player.ScreenTexts()) + "\n" + string.Join("\n", _game.Player.Log.TakeLast(10)));
			}
		}

		/// <summary>The logged-in player as the server keeps it.</summary>
		public static GameServer.Player ServerPlayer(this Game _game)
		{
			return _game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
		}

		/// <summary>Logs in and opens the rankings (the power board).</summary>
		public static void OpenRankings(this Game _game)
		{
			_game.LogInToHome();
			_game.Player.Call("HomeMain.PressRankingButton");
			_game.WaitFor(SceneManager.SceneId.RANKING);
		}
	}
}
