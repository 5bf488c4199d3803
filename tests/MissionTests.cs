/*
 * Opens the mission scene through the home menu (OpenMissions) and drives a mission's buttons by
 * the row's text, using Typed with "method@text". Claims are checked on both the server and the
 * client. The last test asks the achievement holder for rewards directly and reads the code it
 * keeps in state.
 */
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The missions, taking a reward or going where a mission is done.</summary>
	public class MissionTests
	{
		private static void OpenMissions(Game _game)
		{
			_game.Player.Call("HomeMainMenu.PressToMission");
			_game.WaitFor(SceneManager.SceneId.ACHIEVEMENT);
		}

		[Fact]
		public void TheTabsListTheMissionsWithTheirProgress()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				OpenMissions(game);
				Assert.True(game.ScreenShows("Log in today."));
				// The daily log-in mission shows as already complete.
				Assert.True(game.ScreenShows("1/1"));
				Assert.True(game.ScreenShows("Clear 1 quest."));

				game.Tap("Total");
				game.WaitForText("Clear 3 quests.");
				Assert.True(game.ScreenShows("0/3"));
				// The Total tab no longer lists the daily log-in mission.
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Log in today.")));

				game.Tap("Limited");
				game.WaitForText("Summon once.");

				game.Tap("Daily");
				game.WaitForText("Log in today.");
			}
		}

		[Fact]
		public void TakingARewardGivesItAndTheMissionLeavesTheList()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int gems = game.ServerPlayer().GemFree;
				OpenMissions(game);
				// Calls OnReceive on the content view whose row reads "Log in today.".
				game.Typed("AchievementContentView.OnReceive@\"Log in today.\"");
				game.WaitForText("You received:");
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Log in today.")));
				// The reward is 5 free gems, and the server and client counts agree.
				Assert.Equal(gems + 5, game.ServerPlayer().GemFree);
				Assert.Equal(gems + 5, GameManager.GetPlayer().gemFree);

				// The list reloads behind the loading screen; then the popup closes.
				Assert.True(game.Player.RunUntil(() => !LoadingManager.Instance.IsShowLoading));
				game.Tap("CloseButton");
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("You received:")));
				game.Tap("Total");
				game.Typed("AchievementContentView.OnChallenge@\"Follow a player.\"");
				// OnChallenge on the follow mission leads to the friend list.
				Assert.True(game.Player.RunUntil(() => game.Scene == SceneManager.SceneId.FRIEND_LIST));
			}
		}

		[Fact]
		public void AFollowClearsTheFollowMission()
		{
			using (Game game = new Game())
			{
				game.OpenRankings();
				// Opens Cleo's details from the rankings so she can be followed. The follow
				// mission then has a reward to take.
				game.Typed("RankingPlayerView.OnClickShowDescription@Cleo");
				game.WaitForText("Follow");
				game.Tap("Follow");
				game.WaitForText("Unfollow");
				game.Player.Call("RankingMain.PressBackButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				OpenMissions(game);
				game.Tap("Total");
				game.WaitForText("Follow a player.");
				game.Typed("AchievementContentView.OnReceive@\"Follow a player.\"");
				game.WaitForText("You received:");
				Assert.Equal(3500, GameManager.GetPlayer().mana);
			}
		}

		[Fact]
		public void ARewardNotReachedOrAlreadyTakenIsRefusedWithItsMessage()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				OpenMissions(game);
				AchievementHolder holder = GameManager.Instance.achievementHolder;
				// Asks for reward 1 before it is reached. The holder keeps the server's result in
				// state, here 2602.
				holder.GetRewardFromServer(1);
				Assert.True(game.Player.RunUntil(() => holder.IsInitializedGetReward()));
				Assert.Equal(2602, holder.state);

				game.Typed("AchievementContentView.OnReceive@\"Log in today.\"");
				game.WaitForText("You received:");
				// After the log-in reward was taken, a further request is refused. The popup,
				// given the holder's state, shows the refusal text.
				holder.GetRewardFromServer(3);
				Assert.True(game.Player.RunUntil(() => holder.IsInitializedGetReward()));
				ItemReceivedPopup.Show(holder.GetRecievedAwardDataList(), null, holder.state);
				game.WaitForText("You already got this reward.");
			}
		}
	}
}
