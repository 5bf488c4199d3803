using System.Linq;
using Saga;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
	/// <summary>Local notifications scheduled when the app goes away, and the deep link the app is started with.</summary>
	public class DeviceTests
	{
		[Fact]
		public void LeavingTheAppSchedulesTheDailyNoticesAndTheStaminaOne()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				string[] notices = game.Player.Call("pause").Split('\n');
				Assert.Equal(8, notices.Length);
				Assert.All(NPBinding.NotificationService.ScheduledNotifications, n => Assert.Equal(eNotificationRepeatInterval.DAY, n.RepeatInterval));
				Assert.Equal(5, notices.Count(n => n.EndsWith(" The shop has new goods.")));
				game.Typed("resume");

				// With stamina to recover, one more notice comes when it is full: stamina left at 10
				// eleven minutes ago is 12 now (a point each 5 minutes), full in 8 x 5 - 1 minutes.
				game.ServerPlayer().Stamina = 10;
				game.ServerPlayer().StaminaChangedAt = System.DateTime.UtcNow.AddMinutes(-11);
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().stamina == 12));
				game.Player.Call("pause");
				CrossPlatformNotification full = NPBinding.NotificationService.ScheduledNotifications.Single(n => n.AlertBody == "Your stamina is full.");
				Assert.InRange((full.FireDate - System.DateTime.Now).TotalSeconds, 2240, 2340);
			}
		}

		[Fact]
		public void TheLinkTheAppStartedWithOpensItsScene()
		{
			AndroidJavaObject.LaunchDataString = SchemeReceiver.SCHEME_CHANGE_SCENE + "gacha";
			try
			{
				System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
				using (Game game = new Game(new GameServer.ServerSettings { Log = _line => { lock (log) { log.Add(_line); } } }))
				{
					game.Player.RunFor(0.5f);
					game.Player.Call("StartMain.OnStartButton");
					game.Player.RunFor(0.2f);
					game.Tap("No");
					// The link opens once HOME is up (after the day's login bonus), with one set-up.
					game.WaitFor(SceneManager.SceneId.HOME);
					game.CloseLoginBonus();
					game.WaitFor(SceneManager.SceneId.GACHA);
					lock (log)
					{
						Assert.Single(log, _line => _line.EndsWith("<- 201"));
					}
				}
			}
			finally
			{
				AndroidJavaObject.LaunchDataString = null;
			}
		}

		[Fact]
		public void ALinkToTheArenaPartyWithoutARivalEndsItsTimeAndGoesHome()
		{
			AndroidJavaObject.LaunchDataString = SchemeReceiver.SCHEME_CHANGE_SCENE + "party?party_id=5";
			try
			{
				using (Game game = new Game())
				{
					game.LogInToHomeScreen();
					game.WaitFor(SceneManager.SceneId.PARTY);
					Assert.True(game.Player.RunUntil(() => game.ScreenShows("Time is up.")));
					game.Tap("OK");
					game.WaitFor(SceneManager.SceneId.HOME);
				}
			}
			finally
			{
				AndroidJavaObject.LaunchDataString = null;
			}
		}
	}
}
