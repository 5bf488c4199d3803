/*
 * Walks the character screen as a player would: each test opens a character, calls the screen's
 * handlers by name or taps icons by their picture names, and waits until both the server's player
 * and the client's holders show the change. Requests the server refuses come back as a network
 * error with a code, such as 502-2 or 304-2, and leave both sides unchanged.
 * CharacterSteps.WithSeed sets fields of the seeded player, such as its level or mana, for the
 * session, and PickForFirstGearSlot is the shared way into a gear slot's list. The starting player
 * holds 3000 mana.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The character screen: browse, level up, equipment, orbs, evolve and release, to the blacksmith.</summary>
	public class CharacterTests
	{
		[Fact]
		public void TheCharacterScreenShowsThePickedCharacterAndItsDetails()
		{
			using (Game game = new Game())
			{
				// 101 is Aria, at level 1 in the starting roster.
				game.OpenCharacter(101);
				Assert.True(game.ScreenShows("Aria"));
				Assert.True(game.ScreenShows("Lv 1"));

				game.Player.Call("CharacterStatusSummary.ShowCharacterDetail");
				game.Expect(() => game.ScreenShows("A young knight who left her village to see the world."), "the profile of the detail popup");
				Assert.True(game.ScreenShows("Human"));
			}
		}

		[Fact]
		public void AGreyedCharactersDetailsShowItsProfile()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				// Enno (105) is not held, so his icon is greyed, yet picking it still shows his
				// name and profile.
				game.Tap("icon_character_105_1");
				game.Expect(() => game.ScreenShows("Enno"), "Enno picked");
				game.Player.Call("CharacterStatusSummary.ShowCharacterDetail");
				game.Expect(() => game.ScreenShows("A traveling healer with a kind heart."), "the profile of the detail popup");
			}
		}

		[Fact]
		public void HoldingEnhanceSpendsManaAndRaisesTheLevel()
		{
			// The player is seeded at level 10 so that the character, at 1, has room to level.
			using (Game game = new Game(CharacterSteps.WithSeed(_player => _player["level"] = 10)))
			{
				game.OpenCharacter(101);
				game.Player.Call("EnhanceUIView.OnPointerDown 101");
				// How far two and a half seconds of holding raise the level is not fixed, so the
				// level is read back from the server below.
				game.Player.RunFor(2.5f);
				game.Player.Call("EnhanceUIView.OnPointerUp");
				game.Expect(() => GameManager.Instance.charactersHolder.Get(101).level > 1, "the client's level, once the server is done");

				GameServer.CharacterState server = game.ServerPlayer().Characters[101];
				Assert.Equal(GameManager.Instance.charactersHolder.Get(101).level, server.Level);
				// Mana spent equals the exp the character gained: with 400 exp, 2600 mana is left.
				Assert.Equal(3000 - server.Exp, game.ServerPlayer().Mana);
				game.Expect(() => game.ScreenShows("Lv " + server.Level), "the level shown");
			}
		}

		[Fact]
		public void TheEquipmentPanelRightAfterLogInNamesThePiecesSkills()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("CharactersViewState.OnPressEquip true");
				game.Expect(() => game.ScreenShows("Iron sword"), "the equipment panel");
				Assert.True(game.ScreenShows("Counter"));
				// No raw skill_name_ key may show: the skills' names must already be readable
				// right after log-in.
				Assert.False(game.ScreenShows("skill_name_"));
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
				game.Expect(() => game.ScreenShows("This character is at the level limit.") || game.ScreenShows("A character cannot pass your player level. Raise your level first."), "the level limit message");
				// At player level 1 nothing is sent, so level and mana stay as seeded.
				Assert.Equal(1, game.ServerPlayer().Characters[101].Level);
				Assert.Equal(3000, game.ServerPlayer().Mana);
			}
		}

		[Fact]
		public void EquippingAPieceFromTheListPutsItInTheSlot()
		{
			using (Game game = new Game())
			{
				// Picked with Bran's panel open, Cael (magic) takes the oak staff.
				game.OpenCharacter(102);
				game.Player.Call("CharactersViewState.OnPressEquip true");
				game.Tap("icon_character_103_1");
				PickForFirstGearSlot(game, "icon_equip_500002");
				game.Player.Call("EquipmentsUIView.OnEquip");

				long staff = game.ServerPlayer().Equipments.Values.Single(_piece => _piece.EquipmentId == 500002).SequenceId;
				// Equipped[1] is the gear slot type, the same 1 an EquipmentCell's type carries,
				// and [0] is its first slot.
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
				// Picked with Bran's panel and orb wizard open, Aria gets the orb; the wizard closes.
				game.OpenCharacter(102);
				game.Player.Call("CharactersViewState.OnPressOrb true");
				game.Player.RunFor(1f);
				game.Player.Call("OrbUIView.OnPressOrb 0");
				game.Player.RunFor(1f);
				Saga.Characters.ItemWizard wizard = game.Player.Find<Saga.Characters.ItemWizard>();
				game.Tap("icon_character_101_1");
				game.Player.RunFor(1f);
				// Switching to Aria must close the wizard opened for Bran, so createState is back
				// to NONE, and the wizard is opened again for her.
				Assert.Equal(Saga.Characters.ItemWizard.ContentLoadingState.NONE, wizard.createState);
				game.Player.Call("OrbUIView.OnPressOrb 0");
				game.Player.RunFor(1f);
				game.Player.Call("ItemWizard.OnPressEquip");

				// The server is polled first: the orb lands in 101's first orb slot.
				game.Expect(() => game.ServerPlayer().Characters[101].OrbEquipped[0], "the orb in 101's first slot on the server");
				game.Expect(() => GameManager.Instance.charactersHolder.Get(101).GetOrbState(0) == Character.OrbState.EQUIPED, "the client's slot filled");
				// One orb 610001 is used, so 2 remain on both sides.
				Assert.Equal(2, game.ServerPlayer().ItemAmount(610001));
				game.Expect(() => GameManager.Instance.itemHolder.Get(610001).amount == 2, "the client's orb count");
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
				// The six slots are filled in turn; three seconds per slot give each equip's reply
				// time before the next press.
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
				game.Tap("OK");

				game.Expect(() => game.ScreenShows("Grade up complete!"), "the grade-up popup");
				Assert.Equal(2, game.ServerPlayer().Characters[101].Grade);
				// The grade up costs 500 mana, leaving 2500 on both sides.
				Assert.Equal(3000 - 500, game.ServerPlayer().Mana);
				Assert.Equal(2, GameManager.Instance.charactersHolder.Get(101).grade);
				Assert.Equal(3000 - 500, GameManager.GetPlayer().mana);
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
				// With an orb slot empty the grade up is refused with its message, and the grade
				// stays 1.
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
	
		[Fact]
		public void APieceOfAnotherFormationIsRefusedWithItsRestriction()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				// The oak staff (6) is for the magic formation; Aria stands in front.
				PickForFirstGearSlot(game, "icon_equip_500002");

				game.Expect(() => game.ScreenShows("This character cannot equip this.\nMagic"), "the restriction message");
				// Pressing equip anyway changes nothing: piece 6 stays worn by nobody, 0.
				game.Player.Call("EquipmentsUIView.OnEquip");
				game.Player.RunFor(0.5f);
				Assert.Equal(0, game.ServerPlayer().Equipments[6].EquippedCharacterId);
			}
		}

		[Fact]
		public void EnhancingWithoutManaShowsTheManaRecommendationAndSendsNothing()
		{
			// Level 10 leaves room to level, but 50 mana is too little for one enhancement, so the
			// recommendation shows and nothing is spent.
			using (Game game = new Game(CharacterSteps.WithSeed(_player => { _player["level"] = 10; _player["mana"] = 50; })))
			{
				game.OpenCharacter(101);
				game.Player.Call("EnhanceUIView.OnPointerDown 101");
				game.Player.RunFor(1f);
				game.Player.Call("EnhanceUIView.OnPointerUp");
				game.Expect(() => game.Player.Find<RecommendPopup>() != null, "the mana recommendation");
				Assert.Equal(1, game.ServerPlayer().Characters[101].Level);
				Assert.Equal(50, game.ServerPlayer().Mana);
			}
		}
	
		/// <summary>On the character's equipment panel: taps its first gear slot, then a piece of the list (a picture, see the typed "tap").</summary>
		private static void PickForFirstGearSlot(Game _game, string _piece)
		{
			// The panel is opened here as well, so callers may have it open already; iconObject#1
			// is the first slot, the #n counting from 1 as in the iconObject#(sibling index + 1)
			// used further down.
			_game.Player.Call("CharactersViewState.OnPressEquip true");
			_game.Player.RunFor(1f);
			_game.Tap("iconObject#1");
			_game.Player.RunFor(0.5f);
			_game.Tap(_piece);
		}

		[Fact]
		public void TakingAnotherCharactersPieceSwapsTheirPieces()
		{
			using (Game game = new Game())
			{
				// Bran wears the leather armor (3); Aria wears the first sword (1).
				game.OpenCharacter(102);
				PickForFirstGearSlot(game, "icon_equip_500001@icon_character_101_1");
				game.Player.Call("EquipmentsUIView.OnEquip");
				game.Expect(() => game.ScreenShows("Aria is using this. Move it to this character?"), "the move confirmation");
				game.Tap("OK");

				// The reply (the client's slots) comes once the server has made the whole swap.
				game.Expect(() => GameManager.Instance.charactersHolder.Get(102).GetGear(0).id == 1 && GameManager.Instance.charactersHolder.Get(101).GetGear(0).id == 3, "the client's slots");
				// The swap is whole: Bran gets the sword, Aria the armor, and piece 3 is now
				// marked as hers, 101.
				Assert.Equal(1, game.ServerPlayer().Characters[102].Equipped[1][0]);
				Assert.Equal(3, game.ServerPlayer().Characters[101].Equipped[1][0]);
				Assert.Equal(101, game.ServerPlayer().Equipments[3].EquippedCharacterId);
			}
		}

		[Fact]
		public void PickingAPieceTheCharacterWearsInAnotherSlotSwapsTheTwoSlots()
		{
			using (Game game = new Game())
			{
				// Aria at grade 2 (as if graded up before) has a second gear slot; she wears the sword (1) in the first.
				game.LogInToHome();
				// The grade is raised on the server directly, so the client must restart and log
				// in again to load the second slot.
				game.ServerPlayer().Characters[101].Grade = 2;
				game.Restart();
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				game.OpenFromMenu("PressToCharacterList", SceneManager.SceneId.CHARACTER_LIST);
				game.Player.Call("HorizonScrollCharacters.OnSelect 101");
				game.Player.RunFor(0.5f);
				game.Player.Call("CharactersViewState.OnPressEquip true");
				game.Player.RunFor(1f);
				// The second gear slot is the cell of type 1 released at grade 2; its sibling
				// index + 1 picks the matching iconObject.
				Saga.Characters.EquipmentCell secondSlot = game.Find<Saga.Characters.EquipmentCell>(_cell => _cell.type == 1 && _cell.releaseGrade == 2);
				game.Tap("iconObject#" + (secondSlot.transform.GetSiblingIndex() + 1));
				game.Player.RunFor(0.5f);
				game.Tap("icon_equip_500001@icon_character_101_1");
				game.Player.Call("EquipmentsUIView.OnEquip");
				game.Expect(() => game.ScreenShows("Aria is using this. Move it to this character?"), "the move confirmation");
				game.Tap("OK");

				game.Expect(() => game.ServerPlayer().Characters[101].Equipped[1][1] == 1, "the sword in the second slot on the server");
				game.Expect(() => GameManager.Instance.charactersHolder.Get(101).GetGear(1) != null && GameManager.Instance.charactersHolder.Get(101).GetGear(1).id == 1 && GameManager.Instance.charactersHolder.Get(101).GetGear(0) == null, "the client's slots");
				// The first slot is emptied, 0, as the sword moves to the second.
				Assert.Equal(0, game.ServerPlayer().Characters[101].Equipped[1][0]);
			}
		}

		[Fact]
		public void PickingTheWornPieceTakesItOff()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(102);
				PickForFirstGearSlot(game, "icon_equip_510001@icon_character_102_1");
				// Picking the piece already worn turns the button to Remove.
				Assert.True(game.ScreenShows("Leather armor") && game.ScreenShows("Remove"));
				game.Player.Call("EquipmentsUIView.OnEquip");

				// Taking it off empties 102's first slot on the server and marks piece 3 as worn
				// by nobody, 0.
				game.Expect(() => game.ServerPlayer().Characters[102].Equipped[1][0] == 0, "the slot empty on the server");
				game.Expect(() => GameManager.Instance.charactersHolder.Get(102).GetGear(0) == null && GameManager.Instance.equipmentHolder.Get(3).equippedCharacterId == 0, "the client's empty slot");
				Assert.Equal(0, game.ServerPlayer().Equipments[3].EquippedCharacterId);
				game.Expect(() => !game.ScreenShows("Leather armor") && !game.ScreenShows("Quick step") && !game.ScreenShows("Remove"), "the slot empty on screen, the list closed");
			}
		}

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
				// icon_item_0006 on the left brings the recipe on the right, which OnPressCombine
				// needs.
				game.Tap("icon_item_0006");
				game.Expect(() => wizard.createState == Saga.Characters.ItemWizard.ContentLoadingState.RIGHT_CREATED, "the recipe on the right");
				game.Player.Call("ItemWizard.OnPressCombine");

				// The server is read once the client has its reply.
				game.Expect(() => GameManager.Instance.itemHolder.Get(610006).amount == 3 && GameManager.Instance.itemHolder.Get(730006).amount == 7, "the client's items");
				Assert.Equal(3, game.ServerPlayer().ItemAmount(610006));
				// One combine uses 5 of the 12 fragments 730006 and 100 mana, and leaves 3 orbs
				// 610006.
				Assert.Equal(12 - 5, game.ServerPlayer().ItemAmount(730006));
				Assert.Equal(3000 - 100, game.ServerPlayer().Mana);

				// Once more leaves 2 fragments; a third is refused, and the refusal shows once.
				game.Expect(() => wizard.createState == Saga.Characters.ItemWizard.ContentLoadingState.RIGHT_CREATED, "the recipe again");
				game.Player.Call("ItemWizard.OnPressCombine");
				// 7 - 5 = 2 fragments are left, fewer than the 5 a combine needs, so the next
				// press is refused.
				game.Expect(() => GameManager.Instance.itemHolder.Get(730006).amount == 2 && wizard.createState == Saga.Characters.ItemWizard.ContentLoadingState.RIGHT_CREATED, "the second combine");
				game.Player.Call("ItemWizard.OnPressCombine");
				game.Expect(() => game.ScreenShows("A network error occurred. 502-2"), "the refusal");
				game.Player.RunFor(1f);
				// A further second later the refusal's text may show only once.
				Assert.Single(game.Player.ScreenTexts(), _text => _text.Contains("502-2"));
			}
		}

		[Fact]
		public void EvolvingUsesSoulStonesAndManaAndAddsAStar()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				game.Player.Call("EvolutionUIView.Evolution 101");
				// Eight seconds pass before the click that brings up the evolution popup.
				game.Player.RunFor(8f);
				game.Player.Call("click");
				game.Expect(() => game.ScreenShows("Evolution complete!"), "the evolution popup");
				Assert.Equal(3, game.ServerPlayer().Characters[101].Star);
				// 20 of the 25 soul stones 4000101 and 1000 mana are used, and 101 reaches 3
				// stars.
				Assert.Equal(25 - 20, game.ServerPlayer().ItemAmount(4000101));
				Assert.Equal(3000 - 1000, game.ServerPlayer().Mana);
				Assert.Equal(3, GameManager.Instance.charactersHolder.Get(101).star);
				Assert.Equal(5, GameManager.Instance.itemHolder.Get(4000101).amount);
			}
		}

		[Fact]
		public void EvolvingWithoutTheSoulStonesIsRefusedAndChangesNothing()
		{
			using (Game game = new Game())
			{
				// Bran (102) has none of his soul stones.
				game.OpenCharacter(102);
				game.Player.Call("EvolutionUIView.Evolution 102");
				game.Expect(() => game.ScreenShows("A network error occurred. 304-2"), "the refusal");
				// Nothing changes: Bran stays at 3 stars and 3000 mana on both sides.
				Assert.Equal(3, game.ServerPlayer().Characters[102].Star);
				Assert.Equal(3000, game.ServerPlayer().Mana);
				Assert.Equal(3, GameManager.Instance.charactersHolder.Get(102).star);

				// The back key leaves the screen again once the refusal is closed.
				game.Tap("OK");
				game.Player.Call("key escape");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}

		[Fact]
		public void ReleasingWithoutTheSoulStonesIsRefusedAndTheBackKeyStillLeaves()
		{
			using (Game game = new Game())
			{
				// Nobody holds the soul stones of 105.
				game.OpenCharacter(101);
				game.Player.Call("EvolutionUIView.Release 105");
				// 311-2 is the release's refusal; 105 is not added on the server.
				game.Expect(() => game.ScreenShows("A network error occurred. 311-2"), "the refusal");
				game.Tap("OK");
				game.Player.Call("key escape");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.False(game.ServerPlayer().Characters.ContainsKey(105));
			}
		}

		[Fact]
		public void ReleasingACharacterNotHeldUsesItsSoulStonesAndShowsItsMessage()
		{
			using (Game game = new Game())
			{
				game.OpenCharacter(101);
				// As she is not held, Dara has no entry in the client's holder before the release.
				Assert.Null(GameManager.Instance.charactersHolder.Get(104));
				// Dara (104) is in the roster, greyed out, and can be picked.
				game.Tap("icon_character_104_1");
				game.Expect(() => game.ScreenShows("Dara"), "Dara picked");
				game.Player.Call("EvolutionUIView.Release 104");
				game.Expect(() => game.ScreenShows("The character was released."), "the release message");
				Assert.True(game.ServerPlayer().Characters.ContainsKey(104));
				// All her soul stones 4000104 are used, and Has turns true on the client's entry.
				Assert.Equal(0, game.ServerPlayer().ItemAmount(4000104));
				Assert.True(GameManager.Instance.charactersHolder.Get(104).Has);
			}
		}
	}
}
