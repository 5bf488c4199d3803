using System.Linq;
using GameServer;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The shop: its tabs and line-up (J080), buying (J081), refreshing (J082), redeeming (J083), medals (J084); the gem shop (J085).</summary>
	public class ShopTests
	{
		[Fact]
		public void TheShopShowsItsTabsAndTheLineupOfTheServer()
		{
			using (Game game = new Game())
			{
				game.OpenShop();

				Assert.True(game.ScreenShows("General store"));
				Assert.True(game.ScreenShows("Medal exchange"));
				ShopLineup lineup = game.ServerPlayer().ShopLineups[1];
				Assert.Equal(lineup.Articles.Count, UnityEngine.Object.FindObjectsOfType<UIShopItem>().Length);
				Assert.All(lineup.Articles, a => Assert.True(game.ScreenShows(a.SellContentAmount.ToString("N0"))));
			}
		}
	}
}
