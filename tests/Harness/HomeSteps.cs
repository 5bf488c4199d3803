using Saga;
using UnityEngine;

namespace Tests
{
	/// <summary>Helpers of the HOME screen's tests .</summary>
	public static class HomeSteps
	{
		/// <summary>
		/// Logs in, closes the day's login bonus with the back key (its popup's button has no label)
		/// and lets HOME finish its start (news, queued popups).
		/// </summary>
		public static void LogInToHomeScreen(this Game _game)
		{
			_game.LogInToHome();
			_game.CloseLoginBonus();
		}

		/// <summary>
		/// Closes the login bonus popup, if the login bonus scene is up, and lets HOME's start end
		/// (HOME waits for the end event of its entry animation).
		/// </summary>
		public static void CloseLoginBonus(this Game _game)
		{
			if (LoginBonusMain.IsLevelWasLoaded)
			{
				_game.Player.RunUntil(() => LoginBonusPopupShown());
				_game.Player.Call("key escape");
				_game.Player.RunUntil(() => !LoginBonusMain.IsLevelWasLoaded);
			}
			_game.Player.RunFor(2f);
		}

		private static bool LoginBonusPopupShown()
		{
			return Object.FindObjectOfType<LoginBonusPopup>() != null;
		}

		/// <summary>Runs until the scene is the given one (an empty scene keeps its loading screen).</summary>
		public static bool Reaches(this Game _game, SceneManager.SceneId _scene)
		{
			return _game.Player.RunUntil(() => _game.Scene == _scene);
		}
	}
}
