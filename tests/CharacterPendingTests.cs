using Saga;
using Xunit;

namespace Tests
{
	public class CharacterPendingTests
	{
		[Fact]
		public void CombiningAnOrbFromTheWizardUsesItsFragmentsAndMana()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("CharactersViewState.OnPressOrb true");
				game.Player.RunFor(1f);
				game.Player.Call("OrbUIView.OnPressOrb 5");
				game.Player.RunFor(1f);
				Saga.Characters.ItemWizard wizard = game.Player.Find<Saga.Characters.ItemWizard>();
				game.TapIcon(game.Find<ItemIcon>(_icon => _icon.transform.IsChildOf(wizard.transform) && _icon.GetComponentInParent<Saga.Characters.ItemWizard>() == wizard));
				game.Expect(() => wizard.createState == Saga.Characters.ItemWizard.ContentLoadingState.RIGHT_CREATED, "the recipe on the right");
				game.Player.Call("ItemWizard.OnPressCombine");

				game.Expect(() => game.ServerPlayer().ItemAmount(610006) == 3, "one more orb of speed on the server");
				Assert.Equal(12 - 5, game.ServerPlayer().ItemAmount(730006));
				Assert.Equal(3000 - 100, game.ServerPlayer().Mana);
				game.Expect(() => GameManager.Instance.itemHolder.Get(610006).amount == 3 && GameManager.Instance.itemHolder.Get(730006).amount == 7, "the client's items");
				game.NoExceptions();
			}
		}
	
		[Fact]
		public void EvolvingUsesSoulStonesAndManaAndAddsAStar()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("EvolutionUIView.Evolution 101");
				game.Expect(() => game.ScreenShows("Evolution complete!"), "the evolution popup");
				Assert.Equal(3, game.ServerPlayer().Characters[101].Star);
				Assert.Equal(25 - 20, game.ServerPlayer().ItemAmount(4000101));
				Assert.Equal(3000 - 1000, game.ServerPlayer().Mana);
				Assert.Equal(3, GameManager.Instance.charactersHolder.Get(101).star);
				Assert.Equal(5, GameManager.Instance.itemHolder.Get(4000101).amount);
				game.NoExceptions();
			}
		}

		[Fact]
		public void ReleasingACharacterNotHeldUsesItsSoulStonesAndShowsItsMessage()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				Assert.Null(GameManager.Instance.charactersHolder.Get(104));
				game.Player.Call("EvolutionUIView.Release 104");
				game.Expect(() => game.ScreenShows("The character was released."), "the release message");
				Assert.True(game.ServerPlayer().Characters.ContainsKey(104));
				Assert.Equal(0, game.ServerPlayer().ItemAmount(4000104));
				Assert.True(GameManager.Instance.charactersHolder.Get(104).Has);
				game.NoExceptions();
			}
		}
	}
}
