using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The debug windows and scenes that need no server: the account window (J120), ...</summary>
	public class DebugToolTests
	{
		[Fact]
		public void AccountWindowShowsChangesAndClearsTheSavedAccount()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int playerId = GameManager.GetPlayer().playerId;
				game.Player.Call("scene AccountDebugWindow");
				Assert.True(game.Player.RunUntil(() => game.Player.Find("AccountDebugWindow") != null));
				Assert.True(game.ScreenShows("[揮発] PID:" + playerId));
				Assert.True(game.ScreenShows("[不揮発] PID:" + playerId));

				game.Player.Call("type playerIDText 4321");
				game.Player.Call("AccountDebugWindow.OnPIDChangeButton");
				Assert.Equal(4321, Account.LoadFromVolatileStorage().playerId);
				Assert.Equal(4321, Account.LoadFromInvolatileStorage().playerId);
				Assert.True(game.ScreenShows("[不揮発] PID:4321"));

				game.Player.Call("AccountDebugWindow.OnAccountClearButton");
				Assert.True(Account.LoadFromVolatileStorage().isEmpty);
				Assert.True(Account.LoadFromInvolatileStorage().isEmpty);
			}
		}
	}
}
