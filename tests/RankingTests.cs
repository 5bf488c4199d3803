/*
 * Checks the ranking screens against the world that the test server holds. Boards are switched
 * through RankingUIView handlers called by name, and rows are read by the player or guild they
 * show. Between switches, server state is changed directly: the player's level, forced response
 * states and created guilds. The next board shown reflects each change.
 */
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The rankings and a ranked player's profile.</summary>
	public class RankingTests
	{
		[Fact]
		public void TheBoardsListThePlayersAndTheOwnRank()
		{
			using (Game game = new Game())
			{
				game.OpenRankings();
				Assert.True(game.ScreenShows("Power ranking"));
				// Aria's row shows her power, 48200, and the player's own row shows rank 6.
				Assert.Equal("48200", game.Showing<RankingPlayerView>("Aria").transform.Find("messageText").GetComponent<UnityEngine.UI.Text>().text);
				Assert.Equal("6", game.Showing<ItemRanking>("Player").GetComponentInChildren<RankingPlayerView>().transform.Find("playerRankText").GetComponent<UnityEngine.UI.Text>().text);

				game.Player.Call("RankingUIView.ChangeArenaContent true");
				game.WaitForText("Arena ranking");
				// A player with no arena rank sees a dash for the group and the no-rank notice,
				// while other ranked players are still listed.
				Assert.True(game.ScreenShows("Group -"));
				Assert.True(game.ScreenShows("You have no arena rank yet."));
				Assert.True(game.ScreenShows("Sentinel"));

				game.Player.Call("RankingUIView.ChangeGuildContent true");
				game.WaitForText("Guild ranking");
				Assert.True(game.ScreenShows("You are not in a guild."));
				// Without a guild, the guild board shows only the notice and no players.
				Assert.False(game.ScreenShows("Aria"));
			}
		}

		[Fact]
		public void TheRookieBoardLeavesOutPlayersPastTheRookieLevelAndABoardBeingCountedSaysSo()
		{
			using (Game game = new Game())
			{
				game.OpenRankings();
				game.Player.Call("RankingUIView.ChangeRookiePowerContent true");
				game.WaitForText("Rookie power ranking");
				Assert.True(game.ScreenShows("Cleo"));
				// Cleo is listed on the rookie board and Bram is not.
				Assert.False(game.ScreenShows("Bram"));

				// Level 31 puts the player past the rookie level. Switching to the power board and
				// back then shows the rookie board's notice.
				game.ServerPlayer().Level = 31;
				game.Player.Call("RankingUIView.ChangeTotalPowerContent true");
				game.WaitForText("Power ranking");
				game.Player.Call("RankingUIView.ChangeRookiePowerContent true");
				game.WaitForText("Only new players are ranked here.");

				// Forcing this response state under key 2002 makes the next total power board say
				// that the ranking is being counted, with no rows shown.
				game.Servers.Settings.ForcedStates[2002] = (int)ResponseState.TEN_MILI_CALC;
				game.Player.Call("RankingUIView.ChangeTotalPowerContent true");
				game.WaitForText("The ranking is being counted.");
				Assert.False(game.ScreenShows("Aria"));
			}
		}

		[Fact]
		public void TheGuildBoardListsTheGuildsAndAGuildOpensItsScreen()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				GameServer.GuildWorld guilds = GameServer.GuildWorld.Of(game.Servers.World);
				guilds.Create(game.ServerPlayer(), "Knights");
				GameServer.Account rival = game.Servers.World.CreateAccount(null, false);
				// Both guilds are created directly on the server world: the player's own, and a
				// rival's with 500 exp.
				guilds.Create(rival.Player, "Rivals").Exp = 500;

				game.Player.Call("HomeMain.PressRankingButton");
				game.WaitFor(SceneManager.SceneId.RANKING);
				game.Player.Call("RankingUIView.ChangeGuildContent true");
				game.WaitForText("Rivals");
				Assert.True(game.ScreenShows("Knights"));
				Assert.False(game.ScreenShows("You are not in a guild."));

				// The @Rivals suffix picks the row that shows Rivals.
				game.Typed("RankingPlayerView.OnClickShowDescription@Rivals");
				game.WaitFor(SceneManager.SceneId.OTHER_GUILD);
				Assert.True(game.ScreenShows("Rivals"));
			}
		}

		[Fact]
		public void ARankedPlayerOpensTheirProfile()
		{
			using (Game game = new Game())
			{
				game.OpenRankings();
				game.Typed("RankingPlayerView.OnClickShowDescription@Bram");
				game.WaitForText("Looking for a guild.");
				// Bram's profile shows his comment, his win count and a Follow button.
				Assert.True(game.ScreenShows("120 wins"));
				Assert.True(game.ScreenShows("Follow"));
			}
		}
	}
}
