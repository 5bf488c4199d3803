/*
 * Runs the beginner and per-scene tutorials and checks the server's progress records, keyed by
 * TutorialProgress.BEGINNER or by a scene name such as home. BeginnerTutorialUnfinished makes a
 * new account start the beginner tutorial. The tests read Phase and Step from the server while
 * they wait. The beginner tutorial ends in QUEST_MAP, and the home tutorial runs on the way back
 * home.
 */
using System.Linq;
using GameServer;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The beginner and per-scene tutorials, run by the tutorial's core script.</summary>
	public class TutorialTests
	{
		[Fact]
		public void NewPlayerGoesThroughTheBeginnerTutorialAndItsProgressIsSaved()
		{
			using (Game game = new Game(new ServerSettings { BeginnerTutorialUnfinished = true }))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.Player.RunFor(0.2f);
				game.Tap("No");
				// The download must finish and be closed with OK before the tutorial starts.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The download is done.")));
				game.Tap("OK");

				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Welcome! This is your home")));
				Assert.Equal(SceneManager.SceneId.HOME, game.Scene);
				TutorialProgress saved = game.Servers.World.Accounts.Single().Player.Tutorials[TutorialProgress.BEGINNER];
				// The server holds Phase 1000 while the home welcome is showing.
				Assert.Equal(1000, saved.Phase);
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The beginner tutorial is over")));
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.Scene == SceneManager.SceneId.QUEST_MAP));

				saved = game.Servers.World.Accounts.Single().Player.Tutorials[TutorialProgress.BEGINNER];
				// Assigning inside the lambda keeps the latest record, so a failure message
				// reports the last phase seen.
				Assert.True(game.Player.RunUntil(() => (saved = game.Servers.World.Accounts.Single().Player.Tutorials[TutorialProgress.BEGINNER]).Phase == TutorialProgress.PHASE_FINISHED), "phase " + saved.Phase);
				Assert.Equal(1, saved.Step);
				// The beginner tutorial also writes this comment to the server player.
				Assert.Equal("Nice to meet you!", game.Servers.World.Accounts.Single().Player.Comment);

				// The new account's scene tutorials are unfinished too: HOME's runs after the beginner one.
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				game.Typed("HomeMainMenu.PressToHome");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("From home you can reach every part of the game.")));
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.Servers.World.Accounts.Single().Player.Tutorials["home"].Phase == TutorialProgress.PHASE_FINISHED));
				// isAvailable being false means no tutorial is left to run.
				Assert.False(Saga.Tutorials.Tutorial.isAvailable);
			}
		}
	
		[Fact]
		public void TheDebugBuildOffersToSkipTheBeginnerTutorial()
		{
			using (Game game = new Game(new ServerSettings { BeginnerTutorialUnfinished = true }))
			{
				// DebugBuild is switched on before the first frame so that the skip offer shows.
				// Taking it with OK still leaves the server record finished at Step 1.
				UnityEngine.StandIn.Engine.DebugBuild = true;
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.Player.RunFor(0.2f);
				game.Tap("No");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The download is done.")));
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("[DEBUG]")));
				game.Tap("OK");

				Assert.True(game.Player.RunUntil(() => game.Scene == SceneManager.SceneId.QUEST_MAP));
				TutorialProgress saved = game.Servers.World.Accounts.Single().Player.Tutorials[TutorialProgress.BEGINNER];
				Assert.True(game.Player.RunUntil(() => (saved = game.Servers.World.Accounts.Single().Player.Tutorials[TutorialProgress.BEGINNER]).Phase == TutorialProgress.PHASE_FINISHED), "phase " + saved.Phase);
				Assert.Equal(1, saved.Step);
			}
		}

		[Fact]
		public void AnUnfinishedSceneTutorialRunsWhenItsSceneOpens()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				GameServer.Player player = game.Servers.World.Accounts.Single().Player;
				// Setting home's Phase to 0 on the server record makes its tutorial run again
				// after the restart.
				player.Tutorials["home"].Phase = 0;

				game.Restart();
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("From home you can reach every part of the game.")));
				game.Tap("OK");
				game.WaitFor(SceneManager.SceneId.HOME);

				// player is the same server object read before the restart, so its record shows
				// the finish.
				Assert.Equal(TutorialProgress.PHASE_FINISHED, player.Tutorials["home"].Phase);
				Assert.False(Saga.Tutorials.Tutorial.isAvailable);
			}
		}
	}
}
