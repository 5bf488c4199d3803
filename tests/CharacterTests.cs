using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The character screen: browse (J046), level up (J047), equipment (J048), orbs (J049-J051), evolve and release (J052, J053), to the blacksmith (J054).</summary>
	public class CharacterTests
	{
		[Fact]
		public void TheCharacterScreenShowsThePickedCharacterAndItsDetails()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				Assert.True(game.ScreenShows("Aria"));
				Assert.True(game.ScreenShows("Lv 1"));

				game.Player.Call("CharacterStatusSummary.ShowCharacterDetail");
				game.Expect(() => game.ScreenShows("A young knight who left her village to see the world."), "the profile of the detail popup");
				Assert.True(game.ScreenShows("Human"));
			}
		}

		[Fact]
		public void HoldingEnhanceSpendsManaAndRaisesTheLevel()
		{
			using (Game game = new Game(AreaB.WithSeed(_player => _player["level"] = 10)))
			{
				game.OpenCharacter(101);
				game.Player.Call("EnhanceUIView.OnPointerDown 101");
				game.Player.RunFor(2.5f);
				game.Player.Call("EnhanceUIView.OnPointerUp");
				game.Expect(() => game.ServerPlayer().Characters[101].Level > 1, "the server's level up");

				GameServer.CharacterState server = game.ServerPlayer().Characters[101];
				Assert.Equal(3000 - server.Exp, game.ServerPlayer().Mana);
				game.Expect(() => GameManager.Instance.charactersHolder.Get(101).level == server.Level, "the client's level");
				game.Expect(() => game.ScreenShows("Lv " + server.Level), "the level shown");
			}
		}

		[Fact]
		public void EnhanceAtThePlayersLevelShowsTheLimitAndSendsNothing()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("EnhanceUIView.OnPointerDown 101");
				game.Player.RunFor(0.5f);
				game.Player.Call("EnhanceUIView.OnPointerUp");
				// Which message depends on whether the player can still level up (the player master).
				game.Expect(() => game.ScreenShows("This character is at the level limit.") || game.ScreenShows("Level the character up first."), "the level limit message");
				Assert.Equal(1, game.ServerPlayer().Characters[101].Level);
				Assert.Equal(3000, game.ServerPlayer().Mana);
			}
		}

		[Fact]
		public void EquippingAPieceFromTheListPutsItInTheSlot()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(103);
				game.Player.Call("CharactersViewState.OnPressEquip true");
				game.Player.RunFor(1f);
				Saga.Characters.EquipmentCell gearSlot = game.Find<Saga.Characters.EquipmentCell>(_cell => _cell.type == 1 && _cell.releaseGrade == 1);
				game.Click(gearSlot.transform.Find("iconObject").GetComponent<UnityEngine.UI.Button>());
				game.Player.RunFor(0.5f);
				game.TapIcon(game.EquipmentIconOf(_equipment => _equipment.equipmentId == 500002));
				game.Player.Call("EquipmentsUIView.OnEquip");

				long staff = game.ServerPlayer().Equipments.Values.Single(_piece => _piece.EquipmentId == 500002).SequenceId;
				game.Expect(() => game.ServerPlayer().Characters[103].Equipped[1][0] == staff, "the staff in 103's first gear slot on the server");
				game.Expect(() => GameManager.Instance.charactersHolder.Get(103).GetGear(0) != null && GameManager.Instance.charactersHolder.Get(103).GetGear(0).id == staff, "the staff in the client's slot");
				game.Expect(() => game.ScreenShows("Oak staff"), "the staff's name in the slot");
			}
		}

		[Fact]
		public void EquippingAnOrbUsesOneAndFillsTheSlot()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("CharactersViewState.OnPressOrb true");
				game.Player.RunFor(1f);
				game.Player.Call("OrbUIView.OnPressOrb 0");
				game.Player.RunFor(1f);
				game.Player.Call("ItemWizard.OnPressEquip");

				game.Expect(() => game.ServerPlayer().Characters[101].OrbEquipped[0], "the orb in 101's first slot on the server");
				Assert.Equal(2, game.ServerPlayer().ItemAmount(610001));
				game.Expect(() => GameManager.Instance.charactersHolder.Get(101).GetOrbState(0) == Character.OrbState.EQUIPED, "the client's slot filled");
				game.Expect(() => GameManager.Instance.itemHolder.Get(610001).amount == 2, "the client's orb count");
				game.NoExceptions();
			}
		}

		[Fact]
		public void WithSixOrbsInAGradeUpSpendsManaAndRaisesTheGrade()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("CharactersViewState.OnPressOrb true");
				game.Player.RunFor(1f);
				for (int slot = 0; slot < 6; slot++)
				{
					game.Player.Call("OrbUIView.OnPressOrb " + slot);
					game.Player.RunFor(1f);
					game.Player.Call("ItemWizard.OnPressEquip");
					game.Player.RunFor(3f);
				}
				Assert.All(game.ServerPlayer().Characters[101].OrbEquipped, Assert.True);

				game.Player.Call("OrbUIView.OnPressGradeUp");
				game.Player.RunFor(0.5f);
				Assert.True(game.ScreenShows("Use mana to grade up?"));
				game.Player.Call("ConfirmUseResourceUIView.OnOk");

				game.Expect(() => game.ScreenShows("Grade up complete!"), "the grade-up popup");
				Assert.Equal(2, game.ServerPlayer().Characters[101].Grade);
				Assert.Equal(3000 - 500, game.ServerPlayer().Mana);
				Assert.Equal(2, GameManager.Instance.charactersHolder.Get(101).grade);
				Assert.Equal(3000 - 500, GameManager.GetPlayer().mana);
				game.NoExceptions();
			}
		}

		[Fact]
		public void AGradeUpWithAnEmptyOrbSlotIsRefusedWithItsMessage()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("CharactersViewState.OnPressOrb true");
				game.Player.RunFor(1f);
				game.Player.Call("OrbUIView.OnPressGradeUp");
				game.Expect(() => game.ScreenShows("Equip every orb to grade up."), "the equip-all-orbs message");
				Assert.Equal(1, game.ServerPlayer().Characters[101].Grade);
			}
		}

		[Fact]
		public void TheBlacksmithButtonLeavesForTheBlacksmith()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("CharactersMain.JumpToBlackSmith");
				game.WaitFor(SceneManager.SceneId.BLACKSMITH);
			}
		}
	}
}
