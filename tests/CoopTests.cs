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
	}
}
