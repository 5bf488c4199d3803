/*
 * Drives a Game harness from log-in to the home screen, then checks the client (GameManager,
 * screen texts, scenes) and the server (ServerPlayer, its presents and dates) side by side. Each
 * test owns one Game in a using block, so nothing carries over between tests. Client code is
 * called by name through Player.Call, and Tap presses a control by its caption. RunUntil and
 * WaitFor then wait for the server's reply to reach the screen. Several tests change server fields
 * directly and press the home button again, because returning HOME is what makes the client
 * re-check bonuses, rewards and news.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Saga;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
	/// <summary>The HOME screen: its start-up checks, login bonus, news, present box, banners, buttons.</summary>
	public class HomeTests
	{
		[Fact]
		public void HomeShowsTheBannerAndCountsThePresents()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();

				Assert.NotNull(game.Player.Find<BannerScrollView>());
				// Four welcome presents, today's login bonus and the one-time welcome bonus.
				Assert.Equal(6, GameManager.GetGameAnnounce().PresentBoxCount);
				// A new player starts with the guild feature locked, and the header shows level
				// one.
				Assert.False(GameManager.GetFeature().IsUnlock("guild"));
				Assert.True(game.ScreenShows("Lv 1"));
			}
		}

		[Fact]
		public void TheLoginBonusComesOnceADayAndGoesToThePresentBox()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// RunUntil returns false if the condition never came true, so Assert.True turns a
				// missing first-day reward into a failure instead of a hang.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("x 1000")));
				Assert.True(game.ScreenShows("Login bonus"));
				game.CloseLoginBonus();
				// The bonus is not paid out directly: the server files it as a present with
				// CommentId 2 and the shown amount of 1000.
				Assert.Contains(game.ServerPlayer().Presents, p => p.CommentId == 2 && p.Content.Amount == 1000);

				// The same day: no bonus.
				game.Player.Call("HomeMain.PressHomeButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				// Re-entering HOME on the same day must not load the login bonus scene again.
				Assert.False(LoginBonusMain.IsLevelWasLoaded);

				// The next day: the second day of the loop; after the seventh, the first again.
				game.ServerPlayer().LoginBonusDate = "2000-01-01";
				game.Player.Call("HomeMain.PressHomeButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("x 5")));
				game.CloseLoginBonus();
				game.ServerPlayer().LoginBonusDate = "2000-01-01";
				// The count is set to 7, the end of the loop, and the date again to the past. The
				// next grant wraps to day one, which shows 1000 again and resets the count from 7
				// to 1.
				game.ServerPlayer().LoginBonusCount = 7;
				game.Player.Call("HomeMain.PressHomeButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("x 1000")));
				Assert.Equal(1, game.ServerPlayer().LoginBonusCount);
			}
		}

		[Fact]
		public void ALendingRewardAndTheArenaDailyRewardWaitInThePresentBoxWithTheirNotices()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// Nobody has borrowed a character yet, so the rental notice is off.
				Assert.False(GameManager.GetGameAnnounce().EnableOperationRentalReward);
				// An arena ranking gives the player an arena daily reward at the next check.
				game.ServerPlayer().ArenaRanking = 5;
				// A second client logs in on the same servers and borrows this player's character
				// 101. The using block disposes it before the home screen checks.
				using (SecondClient borrower = SecondClient.LogIn(game.Servers))
				{
					// The borrow request names the lender, the character, a sort value and a
					// cleared quest, serialized to JSON.
					string rent = GameServer.Json.Serialize(new Dictionary<string, object> { { "lend_player_id", game.ServerPlayer().PlayerId }, { "character_id", 101 }, { "sort", 1 }, { "cleared_quest", 1 } });
					// The JSON goes out encrypted with the borrower's own session key and
					// base64-encoded under "enc", as message 1305.
					borrower.Send(1305, new Dictionary<string, object> { { "enc", GameServer.Cipher.Rc4EncryptToBase64(borrower.Key, rent) } });
				}

				// Going HOME again runs the checks. The rental flag turns on, and the reward (type
				// 5, id 4, amount 10) and the arena reward (type 2, amount 200) appear as
				// presents.
				game.Player.Call("HomeMain.PressHomeButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.True(GameManager.GetGameAnnounce().EnableOperationRentalReward);
				Assert.Contains(game.ServerPlayer().Presents, p => p.Content.Type == 5 && p.Content.Id == 4 && p.Content.Amount == 10);
				Assert.Contains(game.ServerPlayer().Presents, p => p.Content.Type == 2 && p.Content.Amount == 200);

				// A second HOME visit keeps the arena notice on but must not grant the 200 again:
				// Assert.Single fails on a duplicate.
				game.Player.Call("HomeMain.PressHomeButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.True(GameManager.GetGameAnnounce().EnableOperationArenaReward);
				Assert.Single(game.ServerPlayer().Presents, p => p.Content.Type == 2 && p.Content.Amount == 200);
			}
		}

		[Fact]
		public void UnreadNewsOpensByItselfOnceAndIsMarkedRead()
		{
			using (Game game = new Game())
			{
				// The world's news data is edited in place before log-in. The added item was
				// published an hour ago, so it is newer than anything the player has read.
				List<object> news = (List<object>)game.Servers.World.ReadData("news.json");
				news.Add(new Dictionary<string, object> { { "id", 2 }, { "published_at", DateTime.UtcNow.AddHours(-1).ToString("o") } });
				// Remembering how many URLs were requested before lets Skip(opened).Single()
				// require exactly one new web view, the news top page.
				int opened = WebView.RequestedUrls.Count;

				game.LogInToHomeScreen();

				Assert.Contains("/information/top", WebView.RequestedUrls.Skip(opened).Single());
				// The server stores a read time once the news has opened, and the client's
				// new-info flag is cleared.
				Assert.True(game.Player.RunUntil(() => game.ServerPlayer().NewsReadTime > 0));
				Assert.False(GameManager.GetGameAnnounce().IsNewInfo);
			}
		}

		[Fact]
		public void PresentsAreReceivedOneOrAll()
		{
			// Counts the server's log lines for incoming message 1502. The count is kept with
			// Interlocked so the increment is atomic, then read after the taps.
			int receives = 0;
			using (Game game = new Game(new GameServer.ServerSettings { Log = _line => { if (_line == "[Game] <- 1502") System.Threading.Interlocked.Increment(ref receives); } }))
			{
				game.LogInToHomeScreen();
				game.Player.Call("HomeMain.PressStashButton");
				// The box holds the six presents granted at log-in.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Inbox: 6")));

				// The gem present's row, by its caption; a second quick tap lands on the loading screen.
				game.Tap("Gems x 100");
				Assert.EndsWith("took the touch", game.Player.Call("tap Gems x 100"));
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Inbox: 5")));
				// Exactly one 1502 arrived, so the second quick tap sent no second receive.
				Assert.Equal(1, receives);
				Assert.True(game.ScreenShows("x 100"));
				// The gem count is 150 after the 100-gem present, so the player held 50 before it.
				Assert.Equal(150, GameManager.GetPlayer().gem);

				game.Tap("CloseButton");
				game.Tap("Receive all");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Inbox: 0")));
				Assert.Empty(game.ServerPlayer().Presents);
				// Receiving everything raises the player to level 3, and the header follows.
				Assert.Equal(3, GameManager.GetPlayer().level);
				Assert.True(game.ScreenShows("Lv 3"));
			}
		}

		[Fact]
		public void PresentsPastALimitStayInTheBox()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// 99950 free gems leave room for only 49 more under the 99999 cap named in the
				// refusal, so a 100-gem present cannot fit.
				game.ServerPlayer().GemFree = 99950;
				// Any reply that carries the player brings the new gem count: the profile's.
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().gem == 99950));
				game.Tap("CloseButton");
				game.Player.Call("HomeMain.PressStashButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Inbox: 6")));

				// The client refuses the gem present by itself.
				long gems = game.ServerPlayer().Presents.First(p => p.Content.Type == 2).Id;
				// ReceiveStash takes the present's server id. The gem present's id is looked up on
				// the server.
				game.Player.Call("HomeMain.ReceiveStash " + gems);
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("You cannot hold more than 99999 gems.")));
				// The list reloads its page after a receive; a player taps on once it has.
				game.Player.RunFor(1f);
				game.Tap("ButtonOk");

				// The server gives what fits and keeps the gem presents.
				game.Tap("Receive all");
				// Two presents stay: Assert.All checks that both are gems (type 2), and the gem
				// count did not move from 99950.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Inbox: 2")));
				Assert.All(game.ServerPlayer().Presents, p => Assert.Equal(2, p.Content.Type));
				Assert.Equal(99950, game.ServerPlayer().GemFree);
			}
		}

		[Fact]
		public void APresentOfACharacterHeldComesAsItsSoulStones()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// The player already holds character 101, so a present of it is converted. The
				// present expires one day ahead, given in Unix seconds.
				game.ServerPlayer().AddPresent(new GameServer.Content { Type = GameServer.Content.CHARACTER, Id = 101, Amount = 1 }, 0, null, DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds());
				game.Player.Call("HomeMain.PressStashButton");
				game.Tap("Aria");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("You received:")));

				// Closing what was received shows what it became.
				game.Tap("ButtonOk");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Aria was turned into Aria's soul stone.") && game.ScreenShows("+10")));
				// The conversion adds 10 of item 4000101, bringing it to 35.
				Assert.Equal(35, game.ServerPlayer().ItemAmount(4000101));
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Aria was turned into Aria's soul stone.")));
			}
		}

		[Fact]
		public void TheBoxTurnsItsPagesOfTwenty()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// Twenty mana presents plus the six from log-in make 26. At twenty a page that is
				// two pages, hence "1/2".
				for (int i = 0; i < 20; i++)
				{
					game.ServerPlayer().AddPresent(new GameServer.Content { Type = GameServer.Content.MANA, Amount = 100 + i }, 0, null, DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds());
				}
				game.Player.Call("HomeMain.PressStashButton");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("1/2")));
				// The first page has no back arrow, and the last page has no forward arrow.
				Assert.False(game.ScreenShows("<"));

				game.Tap(">");
				// The presents added last carry amounts 100 to 119, and "Mana x 119" shows only on
				// page two.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("2/2") && game.ScreenShows("Mana x 119")));
				Assert.False(game.ScreenShows(">"));
				game.Tap("<");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("1/2") && !game.ScreenShows("Mana x 119")));
			}
		}

		[Fact]
		public void TappingTheBannerOpensItsScene()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Player.Call("BannerScrollView.OnClickAction");
				// Reaches reports whether the scene the banner points to was loaded.
				Assert.True(game.Reaches(SceneManager.SceneId.EVENT));
			}
		}

		[Fact]
		public void HomeAndSideMenuButtonsLoadTheirScenes()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Player.Call("HomeMainMenu.ToggleAnimation");
				// Hiding the menu stores 0 under "main_menu_visible". The -1 default tells a
				// missing key apart from a stored value.
				Assert.Equal(0, EncryptedPlayerPrefs.GetInt("main_menu_visible", -1));

				game.Player.Call("HomeMainMenu.PressToItemList");
				game.WaitFor(SceneManager.SceneId.INVENTORY);
				game.Player.Call("HomeMainMenu.PressToMission");
				game.WaitFor(SceneManager.SceneId.ACHIEVEMENT);
				game.Player.Call("HomeMainMenu.PressToHome");
				game.WaitFor(SceneManager.SceneId.HOME);
				// A scene with no main class in the code loads empty.
				game.Player.Call("HomeMain.PressArenaButton");
				Assert.True(game.Reaches(SceneManager.SceneId.ARENA));
			}
		}
	}
}
