/*
 * Drives the START screen's other buttons on a fresh or restarted game. The tests cover transfer
 * in through a member sign-in, the support menu's developer switch and news page, the transfer
 * help, the cache clear and the back key. Pages that were opened are read from
 * WebView.RequestedUrls, and the quit is read from Engine.QuitRequested.
 */
using System.IO;
using System.Linq;
using Saga;
using UnityEngine;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
	/// <summary>The START screen's other buttons: transfer in, support, transfer help, cache clear, quit.</summary>
	public class StartMenuTests
	{
		[Fact]
		public void TransferInTakesOverTheAccountLinkedToTheSignedInMember()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int playerId = GameManager.GetPlayer().playerId;
				// The existing account is linked to member-1, and the sign-in below yields that
				// same member.
				game.Servers.World.Accounts.Single().MemberId = "member-1";
				game.Servers.Settings.SignInMember = "member-1";

				game.Restart(true);
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.Tap("Yes");
				// The transfer must pass through the OAuth authorize page before the message
				// shows.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The data was transferred.")));
				Assert.Contains(WebView.RequestedUrls, u => u.Contains("/oauth/authorize"));
				game.Tap("OK");
				game.WaitFor(SceneManager.SceneId.HOME);

				Assert.Equal(playerId, GameManager.GetPlayer().playerId);
				// The same player id and a single account show that the existing account was taken
				// over and no new one was made.
				Assert.Single(game.Servers.World.Accounts);
			}
		}

		[Fact]
		public void TransferInWithAnUnlinkedMemberTellsThereIsNoAccount()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				game.Servers.Settings.SignInMember = "member-without-account";
				game.Player.Call("StartMain.OnStartButton");
				game.Tap("Yes");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("No transfer account was found.")));
				Assert.Equal(SceneManager.SceneId.START, game.Scene);
				// No account is made, and the app stays on START.
				Assert.Empty(game.Servers.World.Accounts);
			}
		}

		[Fact]
		public void SupportMenuOpensTheNewsPageAndFiftyTapsTurnOnDeveloperMode()
		{
			using (Game game = new Game())
			{
				try
				{
					game.Player.RunFor(0.5f);
					game.Player.Call("StartMain.OnSupportButton");
					// Forty-nine taps must leave developer mode off, and the fiftieth must turn it
					// on.
					for (int i = 0; i < 49; i++)
					{
						game.Tap("DeveloperButton");
					}
					Assert.False(Authentication.IsDeveloperMode);
					game.Tap("DeveloperButton");
					Assert.True(Authentication.IsDeveloperMode);

					game.Tap("News");
					game.Player.RunFor(0.5f);
					Assert.Contains(WebView.RequestedUrls, u => u.Contains("/information/top"));
				}
				finally
				{
					// The flag is static, so it is turned off again even when an assert fails;
					// otherwise later tests would start in developer mode.
					Authentication.IsDeveloperMode = false;
				}
			}
		}

		[Fact]
		public void TransferHelpShowsTheExplanation()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnTransferButton");
				game.Player.RunFor(0.2f);
				Assert.True(game.ScreenShows("About data transfer"));
			}
		}

		[Fact]
		public void CacheClearEmptiesTheDownloadedBundles()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// The log-in must have left downloaded bundles in the device's UnityCache folder.
				string cache = Path.Combine(game.DataPath, "UnityCache");
				Assert.NotEmpty(Directory.GetFiles(cache));

				// A restart brings up the START screen, where the clear button is.
				game.Restart();
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnCacheClearButton");
				game.Player.RunFor(0.2f);
				Assert.Empty(Directory.GetFiles(cache));
			}
		}

		[Fact]
		public void TheBackKeyOnStartAsksAndQuits()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				// The escape key is pressed through the engine rather than a scene call, and on
				// START it must ask before quitting.
				Engine.PressKey(KeyCode.Escape);
				game.Player.RunFor(0.2f);
				Assert.True(game.ScreenShows("Quit the game?"));
				game.Tap("Yes");
				Assert.True(Engine.QuitRequested);
			}
		}
	}
}
