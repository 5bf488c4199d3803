/*
 * Logs into the game against its servers, changes a server setting in the middle of the session,
 * and then drives the client through scene calls. Each test checks what the screen shows and which
 * scene the game ends on. Maintenance, new resources and a lost connection must each end on START
 * after an OK tap, while a redirect, or a drop after a pause and resume, must recover without
 * leaving HOME.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Saga;
using Xunit;
using SceneId = Saga.SceneManager.SceneId;

namespace Tests
{
	/// <summary>Entering a scene, maintenance, moves and lost connections, back and home, level-up and unlock notices.</summary>
	public class SceneTests
	{
		[Fact]
		public void EnteringHomeLoadsTheMastersThePlayerAndTheTexts()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();

				Assert.True(GameManager.Instance.IsInitializedGameData);
				Assert.True(I18n.Instance.IsPreLoaded());
				// The player master gives the exp to the next level; the player comes from 201.
				Assert.Equal(100, GameManager.GetPlayer().toNextExp(0));
				Assert.True(game.ScreenShows("Lv 1"));
				Assert.True(game.ScreenShows("20/20"));
			}
		}

		[Fact]
		public void NewResourcesOnTheServerSendThePlayerToStart()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// A list holding only "0" accepts no hash the client sends, so the next scene
				// change finds new data.
				game.Servers.Settings.AcceptedResHashes = new List<string> { "0" };
				game.Player.Call("HomeMain.PressHomeButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("New data is available.\nReturning to the title screen.")));
				game.Tap("OK");
				Assert.True(game.Reaches(SceneId.START));
			}
		}

		[Fact]
		public void MaintenanceSendsThePlayerToStart()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Servers.Settings.GameMaintenance = true;
				game.Player.Call("HomeMain.PressHomeButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The server is under maintenance.\nReturning to the title screen.")));
				game.Tap("OK");
				Assert.True(game.Reaches(SceneId.START));
			}
		}

		[Fact]
		public void TheServersProgramStartedForMaintenanceTurnsTheLogInAway()
		{
			ServerSettings settings = new ServerSettings();
			bool waitForStdin = true;
			// Options must accept the flag and set maintenance on these settings before the
			// servers start.
			Assert.True(GameServer.Program.Options(new[] { "--maintenance" }, settings, ref waitForStdin));
			using (Game game = new Game(settings))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				// Tapping No declines the transfer prompt, so the start goes on to the log-in,
				// which maintenance refuses.
				game.Tap("No");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The server is under maintenance.")));
			}
		}

		[Fact]
		public void AReservedMaintenanceStopsTheNextScene()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Servers.Settings.MaintenanceReserved = true;
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				// The flag reaches the client only with a reply, so a request is made first; the
				// scene change after it is what the flag stops.
				Assert.True(game.Player.RunUntil(() => Network.Instance.GameServer.IsMaintenanceReservation));

				game.Player.Call("HomeMain.PressHomeButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The server is under maintenance.\nReturning to the title screen.")));
				game.Tap("OK");
				Assert.True(game.Reaches(SceneId.START));
			}
		}

		[Fact]
		public void AMoveNoticeReconnectsAtTheNextScene()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				Session first = game.Servers.GetSessions(ServerRole.Game).Single();
				game.Servers.Settings.RedirectGame = true;
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				// The move notice also comes with a reply; the client keeps the URL, and the next
				// scene change must open a new game session.
				Assert.True(game.Player.RunUntil(() => Network.Instance.GameServer.RedirectUrl == game.Servers.GameUrl));

				game.Player.Call("HomeMain.PressHomeButton");
				game.WaitFor(SceneId.HOME);
				// NotSame compares the Session objects, and Single requires exactly one game
				// session to be left.
				Assert.NotSame(first, game.Servers.GetSessions(ServerRole.Game).Single());
			}
		}

		[Fact]
		public void ALostConnectionSendsThePlayerToStart()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// The server drops the connection on packet 214, and the player-information popup
				// below must send that packet for the error to show.
				game.Servers.Settings.DropConnectionOn = 214;
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("A connection error occurred.\nReturning to the title screen.")));
				game.Tap("OK");
				Assert.True(game.Reaches(SceneId.START));
			}
		}

		[Fact]
		public void AConnectionLostAfterTheAppWasAwayIsRestoredQuietly()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// The pause and resume before the drop are what make the client reconnect without
				// showing a message.
				game.Player.Call("pause");
				game.Typed("resume");
				game.Servers.Settings.DropConnectionOn = 214;
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => !Network.Instance.GameServer.IsConnected()));

				// Once the drop is cleared, the reconnect succeeds, and the player stays on HOME
				// without seeing the error.
				game.Servers.Settings.DropConnectionOn = 0;
				Assert.True(game.Player.RunUntil(() => Network.Instance.GameServer.IsConnected()));
				Assert.False(game.ScreenShows("A connection error occurred."));
				Assert.Equal(SceneId.HOME, game.Scene);
			}
		}

		[Fact]
		public void TheBackKeyClosesThePopupThenLeavesTheScene()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Player.Call("HomeMainMenu.PressToItemList");
				game.WaitFor(SceneId.INVENTORY);

				game.Player.Call("key escape");
				game.WaitFor(SceneId.HOME);
				// The login bonus is closed first, so the popup opened next is the one the back
				// key closes.
				game.CloseLoginBonus();
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<PlayerInformationUIView>() != null));
				game.Player.Call("key escape");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<PlayerInformationUIView>() == null));
				// On HOME with nothing open the back key does nothing.
				game.Player.Call("key escape");
				game.Player.RunFor(1f);
				Assert.Equal(SceneId.HOME, game.Scene);
			}
		}

		[Fact]
		public void ALevelUpShowsItsPopupAndTheFeaturesItUnlocked()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Player.Call("HomeMain.PressStashButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Inbox: 6")));
				// This is the Id of the first present whose content type is 7; receiving it must
				// lift the player from level 1 to level 3.
				long exp = game.ServerPlayer().Presents.First(p => p.Content.Type == 7).Id;
				game.Player.Call("HomeMain.ReceiveStash " + exp);
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().level == 3));

				game.Player.Call("HomeMain.CheckAndShowPlayerLevelup");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<LevelUpPlayerUIView>() != null));
				List<string> levels = game.Player.Find<LevelUpPlayerUIView>().GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToList();
				// The popup's first two texts are the levels before and after the rise, 1 and 3.
				Assert.Equal(new[] { "1", "3" }, levels.Take(2));
				game.Player.Call("LevelUpPlayerUIView.Close");

				game.Player.Call("HomeMain.CheckUnlockFeature");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("New features!\nUnlocked:\nGuild\n")));
				Assert.True(GameManager.GetFeature().IsUnlock("guild"));
				// After both notices, the level-up flag must be off.
				Assert.False(GameManager.GetPlayer().isLevelup);
			}
		}
	}
}
