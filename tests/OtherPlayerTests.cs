/*
 * Opens other players' profiles and arena pieces through Typed commands that give a player id,
 * optionally PLAYER, and the parent UIRoot. The texts come from seeded server players, or from a
 * player and guild created on the server in the test. The last test builds an ArenaRival from the
 * server's own JSON and runs the arena reward check directly.
 */
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Another player's profile and party and the arena lobby's pieces.</summary>
	public class OtherPlayerTests
	{
		[Fact]
		public void AProfileOpensTheArenaParty()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// Seeded player 900002 is Bram, shown as looking for a guild.
				game.Typed("PlayerInformation.Show 900002 PLAYER UIRoot");
				game.WaitForText("Looking for a guild.");
				Assert.True(game.ScreenShows("Bram"));
				Assert.True(game.ScreenShows("No guild"));

				game.Tap("Party");
				// Waits for the party tab's data to arrive before its group is checked.
				game.WaitForText("29900");
				Assert.True(game.ScreenShows("Group 1"));
				Assert.True(game.ScreenShows("2"));
			}
		}

		[Fact]
		public void AProfileShowsThePlayersGuild()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// A fresh account is made on the server, and a level-3 guild is founded under its
				// player.
				GameServer.Account other = game.Servers.World.CreateAccount(null, false);
				GameServer.GuildWorld.Of(game.Servers.World).Create(other.Player, "Wayfarers").Level = 3;

				game.Typed("PlayerInformation.Show " + other.Player.PlayerId + " PLAYER UIRoot");
				game.WaitForText("Wayfarers");
				Assert.True(game.ScreenShows("Guild Lv 3"));
			}
		}

		[Fact]
		public void AnUnknownPlayerOrArenaBattleShowsTheConnectionError()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// Id 123 is not a player, so the profile fails with the connection error.
				game.Typed("PlayerInformation.Show 123 PLAYER UIRoot");
				game.WaitForText("A connection error occurred.");
				game.Tap("OK");

				// Without PLAYER the id is read as an arena battle, and an unknown one fails the
				// same way.
				game.Typed("PlayerInformation.Show 99 UIRoot");
				game.WaitForText("A connection error occurred.");
			}
		}

		[Fact]
		public void TheArenaHistoryRivalsPartyAndTheRewardsList()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Typed("PlayerInformation.Show 1 UIRoot");
				game.WaitForText("Aria");
				Assert.True(game.ScreenShows("47800"));
				Assert.True(game.ScreenShows("Group 1"));

				game.Typed("ArenaRewardInformationPopup.Show UIRoot");
				game.WaitForText("300 gems");
				Assert.True(game.ScreenShows("Rank 2-10"));
			}
		}

		[Fact]
		public void ARivalTakesItsRankFromTheArenaParty()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				GameServer.World world = game.Servers.World;
				// Builds the JSON the server would send for player 900003 and parses it the way
				// the client does.
				string json = GameServer.Json.Serialize(GameServer.Social.ToJson(world, GameServer.Social.Find(world, 900003), game.ServerPlayer(), true));
				ArenaRival rival = new ArenaRival(SimpleJSON.JSON.Parse(json));
				Assert.Equal(3, rival.ranking);
				Assert.Equal("Cleo", rival.player.name);

				GameArenaRewardChecker checker = new GameArenaRewardChecker();
				// The player has no arena ranking here, so the completed check leaves the arena
				// reward notice off.
				checker.CheckStart();
				Assert.True(game.Player.RunUntil(() => checker.IsCompleted));
				Assert.False(GameManager.GetGameAnnounce().EnableOperationArenaReward);
			}
		}
	}
}
