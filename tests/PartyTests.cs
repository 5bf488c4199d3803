using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Party formation: forming and saving a party (J043).</summary>
	public class PartyTests
	{
		[Fact]
		public void TheFormedPartyIsSavedWhenItSetsOut()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));
				game.TapCoopBadge();
				game.WaitFor(SceneManager.SceneId.PARTY);
				game.Expect(() => game.Player.Find<PartyFormation>().IsInitialized, "the party formation");

				game.TapCharacterIcon(103);
				game.TapCharacterIcon(101);
				game.Player.Call("PartyFormation.OnStartButton");

				game.Expect(() => game.ServerPlayer().Parties.Any(_party => _party.Key != 1 && _party.Value.SequenceEqual(new[] { 103, 101 })), "the party saved in slot order");
				Assert.Equal(new[] { 101, 102, 103 }, game.ServerPlayer().Parties[1]);
			}
		}
	}
}
