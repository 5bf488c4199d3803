using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Another player's profile and party (J110) and the arena lobby's pieces (J106).</summary>
	public class OtherPlayerTests
	{
		private static Transform UIRoot()
		{
			return GameObject.Find("UIRoot").transform;
		}

		[Fact]
		public void AProfileOpensTheArenaParty()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				PlayerInformation.Show(900002, PlayerInformation.InformationType.PLAYER, UIRoot());
				game.WaitForText("Looking for a guild.");
				Assert.True(game.ScreenShows("Bram"));

				game.Click<OtherPlayerInformationPopup>("Buttons/PartyButton");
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
				game.LogInToHome();
				GameServer.Account other = game.Servers.World.CreateAccount(null, false);
				GameServer.GuildWorld.Of(game.Servers.World).Create(other.Player, "Wayfarers").Level = 3;

				PlayerInformation.Show(other.Player.PlayerId, PlayerInformation.InformationType.PLAYER, UIRoot());
				game.WaitForText("Wayfarers");
				Assert.True(game.ScreenShows("Guild Lv 3"));
			}
		}

		[Fact]
		public void AnUnknownPlayerOrArenaBattleShowsTheConnectionError()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				PlayerInformation.Show(123, PlayerInformation.InformationType.PLAYER, UIRoot());
				game.WaitForText("A connection error occurred.");
				game.Tap("OK");

				PlayerInformation.Show(99L, UIRoot());
				game.WaitForText("A connection error occurred.");
			}
		}

		[Fact]
		public void TheArenaHistoryRivalsPartyAndTheRewardsList()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				PlayerInformation.Show(1L, UIRoot());
				game.WaitForText("Aria");
				Assert.True(game.ScreenShows("47800"));
				Assert.True(game.ScreenShows("Group 1"));

				ArenaRewardInformationPopup.Show(UIRoot());
				game.WaitForText("300 gems");
				Assert.True(game.ScreenShows("Rank 2-10"));
			}
		}

		[Fact]
		public void ARivalTakesItsRankFromTheArenaParty()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				GameServer.World world = game.Servers.World;
				string json = GameServer.Json.Serialize(GameServer.Social.ToJson(world, GameServer.Social.Find(world, 900003), game.ServerPlayer(), true));
				ArenaRival rival = new ArenaRival(SimpleJSON.JSON.Parse(json));
				Assert.Equal(3, rival.ranking);
				Assert.Equal("Cleo", rival.player.name);

				GameArenaRewardChecker checker = new GameArenaRewardChecker();
				checker.CheckStart();
				Assert.True(game.Player.RunUntil(() => checker.IsCompleted));
				Assert.False(GameManager.GetGameAnnounce().EnableOperationArenaReward);
			}
		}
	}
}
