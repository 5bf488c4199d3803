/*
 * Drives the client through its START screen inside a Game object that each test disposes through
 * using. Tests log in, restart the client over the same servers, and then check three things: the
 * saved account in volatile and involatile storage, the server world's accounts, and the screen
 * text. Order matters here. After a start or restart the client needs a short RunFor before
 * StartMain's handlers are called, and WaitFor blocks until the named scene has loaded.
 */
using System.IO;
using System.Linq;
using ServerSettings = GameServer.ServerSettings;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The START screen: log-in, account storage and log-in errors.</summary>
	public class StartTests
	{
		/// <summary>
		/// A first log-in must create exactly one server account, since Single fails on none or on
		/// several.
		/// </summary>
		[Fact]
		public void FreshInstallLogsInToHomeAndSavesTheAccount()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();

				// The volatile copy must carry the same player id as the server account, while the
				// involatile copy only has to be non-empty.
				Account saved = Account.LoadFromVolatileStorage();
				Assert.False(saved.isEmpty);
				Assert.Equal(game.Servers.World.Accounts.Single().Player.PlayerId, saved.playerId);
				Assert.False(Account.LoadFromInvolatileStorage().isEmpty);
				Assert.True(game.ScreenShows("Player"));
			}
		}

		[Fact]
		public void SecondStartLogsInWithTheSavedAccount()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int playerId = GameManager.GetPlayer().playerId;

				// The second log-in must reuse the saved account, so the player id is unchanged
				// and Assert.Single catches a duplicate account.
				game.Restart();
				// Half a second lets the START scene come up before its button handler is called.
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				Assert.Equal(playerId, GameManager.GetPlayer().playerId);
				Assert.Single(game.Servers.World.Accounts);
			}
		}

		[Fact]
		public void ClearedSettingsRestoreTheAccountFromTheDeviceFile()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int playerId = GameManager.GetPlayer().playerId;

				game.Restart();
				game.Player.RunFor(0.5f);
				// Clearing settings empties volatile storage only. The start button then offers to
				// move the data, and Yes restores the same player id.
				game.Player.Call("StartMain.OnSettingClearButton");
				Assert.True(Account.LoadFromVolatileStorage().isEmpty);
				game.Player.Call("StartMain.OnStartButton");
				game.Player.RunFor(0.2f);
				Assert.True(game.ScreenShows("Move your data from another device"));
				game.Tap("Yes");
				game.WaitFor(SceneManager.SceneId.HOME);

				Assert.Equal(playerId, GameManager.GetPlayer().playerId);
			}
		}

		[Fact]
		public void TheServersKeepTheirWorldInTheirFolderAndRefuseAnAccountTheyDoNotKnow()
		{
			// A new folder under the temp path on each run keeps an earlier run's world from being
			// loaded.
			ServerSettings settings = new ServerSettings { WorldPath = Path.Combine(Path.GetTempPath(), "saga-world-" + System.Guid.NewGuid().ToString("N")) };
			string device;
			using (Game game = new Game(settings))
			{
				game.LogInToHomeScreen();
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<PlayerInformationUIView>() != null));
				game.Player.Call("PlayerInformationUIView.EditComment");
				game.Player.Call("type inputCommentField Kept by the servers");
				game.Player.Call("PlayerInformationUIView.ChangeComment");
				// The comment counts only once the server's player holds it, which shows the
				// server stored it.
				Assert.True(game.Player.RunUntil(() => game.ServerPlayer().Comment == "Kept by the servers"));
				// The device folder is kept so that the next two Game instances reuse its saved
				// account.
				device = game.DataPath;
			}

			// New servers given the same WorldPath load the world from that folder, so the comment
			// comes back.
			using (Game game = new Game(new ServerSettings { WorldPath = settings.WorldPath }, device))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.Equal("Kept by the servers", GameManager.GetPlayer().comment);
			}

			// With null settings the servers do not know the device's account, so the log-in ends
			// in a connection error and no account is created.
			using (Game game = new Game(null, device))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("A connection error occurred.")));
				Assert.Empty(game.Servers.World.Accounts);
			}
		}

		[Fact]
		public void ABanAnswerShowsItsMessageAndStaysOnStart()
		{
			// AuthStateCode 111 makes the server answer the log-in with the suspension message,
			// and the scene must stay START.
			using (Game game = new Game(new ServerSettings { AuthStateCode = 111 }))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				// No declines moving data from another device, so a new log-in goes ahead.
				game.Tap("No");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("This account is suspended.")));
				Assert.Equal(SceneManager.SceneId.START, game.Scene);
			}
		}

		[Fact]
		public void AFailedLogInShowsTheConnectionErrorAndTheNextTapLogsIn()
		{
			ServerSettings settings = new ServerSettings();
			// ForcedStates sets the state the server answers with for a key. Here key 103 set to 2
			// makes the log-in fail.
			settings.ForcedStates[103] = 2;
			using (Game game = new Game(settings))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.Tap("No");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("A connection error occurred.")));
				game.Tap("OK");
				game.Player.RunFor(0.2f);
				// OK must close the error popup so that START accepts another tap.
				Assert.False(game.ScreenShows("A connection error occurred."));

				// The settings object is shared with the running servers, so clearing it lets the
				// retry log in.
				settings.ForcedStates.Clear();
				game.Player.Call("StartMain.OnStartButton");
				game.Tap("No");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}
	}
}
