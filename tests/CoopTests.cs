using System.Collections.Generic;
using System.Linq;
using GameServer;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The co-op lobby (J066 badge, J065 matching and reservation, J067 request list, J068 history) and the co-op battle.</summary>
	public class CoopTests
	{
		[Fact]
		public void TheBadgeShowsWhileACoopRequestHasAFreeSeat()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));

				// Another player takes the last seat of the only request: the next poll hides the badge.
				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				room.Battle.MaxPlayers = 1;
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					other.Battle(5003, new Dictionary<string, object> { { "room_id", room.Id } });
					game.Player.RunFor(61);
					Assert.False(game.CoopBadge().activeSelf);
				}
			}
		}

		[Fact]
		public void TheBadgeMatchesARequestAndReservesASeatForTheParty()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));

				game.TapCoopBadge();
				game.WaitFor(SceneManager.SceneId.PARTY);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				Assert.Equal(CoopPartyState.RESERVED, room.Find(GameManager.GetPlayer().playerId).PartyState);
				Assert.True(Network.Instance.ConnectBattleServer.IsConnected());
			}
		}
	
		[Fact]
		public void MatchingFailsWhenTheLastSeatWasTakenMeanwhile()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				room.Battle.MaxPlayers = 1;
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					other.Battle(5003, new Dictionary<string, object> { { "room_id", room.Id } });
					game.TapCoopBadge();
					Assert.True(game.Player.RunUntil(() => game.ScreenShows("No players were found.")));
					Assert.Equal(SceneManager.SceneId.HOME, game.Scene);
				}
			}
		}

		[Fact]
		public void LeavingTheCoopPartyCancelsTheReservation()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));
				game.TapCoopBadge();
				game.WaitFor(SceneManager.SceneId.PARTY);

				game.Player.Call("PartyMain.PressBackButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				Assert.Null(room.Find(GameManager.GetPlayer().playerId));
			}
		}

		[Fact]
		public void AReservationThatRunsOutSendsThePlayerHome()
		{
			using (Game game = new Game())
			{
				CoopWorld.Of(game.Servers.World).Battles[1].TimeReserve = 2;
				game.LogInToHome();
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));
				game.TapCoopBadge();
				game.WaitFor(SceneManager.SceneId.PARTY);

				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Time is up.")));
				game.Player.Tap("OK");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.False(Network.Instance.ConnectBattleServer.IsConnected());
				Assert.Equal(0, CoopWorld.Of(game.Servers.World).Rooms.Values.Single().SeatsTaken(System.DateTime.UtcNow));
			}
		}
	}
}
