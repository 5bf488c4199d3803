using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The admin screen SuperUser (J115) and the stand-in's admin packets 100001-100034.</summary>
	public class SuperUserTests
	{
		[Fact]
		public void PickingALackingCharacterAddsItToThePlayer()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");

				game.Player.Call("SuperUser.OnSelectCharacterId");
				Assert.True(game.Player.Tap("104"));

				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_CHARACTER_ADD_CHARACTER")));
				Assert.True(game.Servers.World.Accounts.Single().Player.Characters.ContainsKey(104));
				Assert.NotNull(GameManager.Instance.charactersHolder.Get(104));
			}
		}
	}
}
