/*
 * Drives the ranking screen's player profile to follow, unfollow, block and unblock another
 * player, checking both the screen and the server's Follows and Blocks records. A second test
 * lowers the server's follow limit to zero to see a follow refused.
 */
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Follow, unfollow, block and unblock another player.</summary>
	public class FriendTests
	{
		/// <summary>
		/// Waits for the player's comment text because it shows only once the profile has loaded.
		/// </summary>
		private static void OpenProfile(Game _game, string _name, string _comment)
		{
			_game.OpenRankings();
			_game.Typed("RankingPlayerView.OnClickShowDescription@" + _name);
			_game.WaitForText(_comment);
		}

		[Fact]
		public void FollowUnfollowBlockAndUnblockAPlayer()
		{
			using (Game game = new Game())
			{
				OpenProfile(game, "Aria", "Arena every day.");
				game.Tap("Follow");
				game.WaitForText("Unfollow");
				Assert.Contains(900001, game.ServerPlayer().Follows);
				Assert.Equal(1, GameManager.GetPlayer().followNum);
				Assert.True(game.Showing<RankingPlayerView>("Aria").transform.Find("followIcon").gameObject.activeSelf);

				game.Tap("Unfollow");
				game.WaitForText("Stop following this player?");
				game.Tap("OK");
				// Polls until the server has dropped the follow and the Unfollow button is also
				// gone.
				Assert.True(game.Player.RunUntil(() => game.ServerPlayer().Follows.Count == 0 && !game.ScreenShows("Unfollow")));
				game.Tap("Follow");
				game.WaitForText("Unfollow");

				game.Tap("Block");
				game.WaitForText("Block Aria?");
				game.Tap("OK");
				game.WaitForText("Unblock");
				Assert.Contains(900001, game.ServerPlayer().Blocks);
				// Blocking Aria also drops the follow made just before, so Follow shows again.
				Assert.Empty(game.ServerPlayer().Follows);
				Assert.True(game.ScreenShows("Follow"));

				game.Tap("Unblock");
				game.WaitForText("Block");
				Assert.Empty(game.ServerPlayer().Blocks);
			}
		}

		[Fact]
		public void AFollowPastTheServersLimitIsRefused()
		{
			using (Game game = new Game())
			{
				OpenProfile(game, "Bram", "Looking for a guild.");
				// The limit is set after the profile is open, so only the tap below meets the zero
				// limit.
				game.ServerPlayer().FollowLimit = 0;
				game.Tap("Follow");
				game.WaitForText("A network error occurred. 1206-1206");
				Assert.Empty(game.ServerPlayer().Follows);
				Assert.False(game.ScreenShows("Unfollow"));
			}
		}
	}
}
