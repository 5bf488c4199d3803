/*
 * Opens the inventory scene from the home menu and reads what its list shows through ListedItems,
 * then compares that with the seeded player's holdings. Tab switches are client calls followed by
 * a short wait for the list to rebuild. Selling goes through the item popup's +, -, MAX and Sell
 * controls, and the result is checked on both the server and the client's item holder.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The inventory: its tabs, selling an item, an orb's information and where to get it.</summary>
	public class InventoryTests
	{
		/// <summary>The item ids that the inventory's list shows.</summary>
		private static int[] ListedItems()
		{
			// Only icons holding an item inside a list row count, which leaves out icons in
			// popups. The ids are sorted, so the check does not depend on layout order.
			return UnityEngine.Object.FindObjectsOfType<ItemIcon>()
				.Where(_icon => _icon.item != null && _icon.GetComponentInParent<ItemsListGeneratorRow>() != null)
				.Select(_icon => _icon.item.id).OrderBy(_id => _id).ToArray();
		}

		private static void OpenInventory(Game _game)
		{
			// Logs in and opens the inventory through the home menu's item list button, waiting
			// for the INVENTORY scene.
			_game.LogInToHome();
			_game.OpenFromMenu("PressToItemList", SceneManager.SceneId.INVENTORY);
		}

		[Fact]
		public void EachTabListsTheHeldItemsOfItsKind()
		{
			using (Game game = new Game())
			{
				OpenInventory(game);
				Assert.Equal(new[] { 4000101, 4000104 }, ListedItems());

				// Half a second lets the list rebuild for the new tab before its icons are read.
				game.Player.Call("InventoryMain.OnOrb");
				game.Player.RunFor(0.5f);
				Assert.Equal(new[] { 610001, 610002, 610003, 610004, 610005, 610006 }, ListedItems());

				game.Player.Call("InventoryMain.OnOrbFragment");
				game.Player.RunFor(0.5f);
				Assert.Equal(new[] { 730006, 730007 }, ListedItems());

				game.Player.Call("InventoryMain.OnItem");
				game.Player.RunFor(0.5f);
				Assert.Equal(new[] { 11001, 11002, 11004, 11005 }, ListedItems());
			}
		}

		[Fact]
		public void SellingItemsTakesThemAndGivesTheirPriceInMana()
		{
			using (Game game = new Game())
			{
				OpenInventory(game);
				game.Player.Call("InventoryMain.OnItem");
				game.Player.RunFor(0.5f);
				game.Tap("icon_3_11001");
				Assert.True(game.ScreenShows("Potion"));
				game.Tap("+");
				// One "+" from the starting amount of 1 gives "2/5": two chosen out of five held.
				Assert.True(game.ScreenShows("2/5"));
				game.Tap("Sell");

				game.Expect(() => game.ScreenShows("Sold."), "the sold message");
				// The confirmation has closed, since its Cancel is gone.
				Assert.False(game.ScreenShows("Cancel"));
				// Five held minus two sold leaves 3, and mana rises by 2 × 10 from 3000. The
				// server and the client's holder must agree on both.
				Assert.Equal(3, game.ServerPlayer().ItemAmount(11001));
				Assert.Equal(3000 + 2 * 10, game.ServerPlayer().Mana);
				Assert.Equal(3, GameManager.Instance.itemHolder.Get(11001).amount);
				Assert.Equal(3000 + 2 * 10, GameManager.GetPlayer().mana);
			}
		}

		[Fact]
		public void TheAmountStaysWithinOneAndTheHeldAmountAndSellingAllTakesTheItemOffTheList()
		{
			using (Game game = new Game())
			{
				OpenInventory(game);
				game.Player.Call("InventoryMain.OnItem");
				game.Player.RunFor(0.5f);
				// A popup closed without selling has no say in the next sale.
				game.Tap("icon_3_11001");
				// Escape closes the first popup without selling.
				game.Typed("key escape");
				game.Player.RunFor(0.5f);
				game.Tap("icon_3_11002");
				game.Tap("-");
				// "-" at amount 1 stays at 1. The four "+" taps that follow stop at the held 3.
				Assert.True(game.ScreenShows("1/3"));
				for (int i = 0; i < 4; i++)
				{
					game.Tap("+");
				}
				Assert.True(game.ScreenShows("3/3"));
				game.Tap("Sell");

				game.Expect(() => game.ScreenShows("Sold."), "the sold message");
				Assert.Equal(0, game.ServerPlayer().ItemAmount(11002));
				// Only one "Sold." message is on screen.
				Assert.Single(game.Player.ScreenTexts(), "Sold.");
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Sold.")));
				// Expect fails with the given description if the sold item is still listed.
				game.Expect(() => !ListedItems().Contains(11002), "the item off the list");
				Assert.Contains(11001, ListedItems());
			}
		}

		[Fact]
		public void SellingSoulStonesGivesSoulMedals()
		{
			using (Game game = new Game())
			{
				OpenInventory(game);
				game.Tap("icon_item_4000104");
				// MAX picks the whole held amount.
				game.Tap("MAX");
				game.Tap("Sell");

				game.Expect(() => game.ScreenShows("Sold."), "the sold message");
				Assert.Equal(0, game.ServerPlayer().ItemAmount(4000104));
				// Soul stones pay in soul medals, 10 × 10 here, and mana stays at 3000.
				Assert.Equal(10 * 10, game.ServerPlayer().TokenAmount(GameServer.InventoryHandlers.SOUL_MEDAL));
				Assert.Equal(3000, game.ServerPlayer().Mana);
				Assert.DoesNotContain(4000104, ListedItems());
			}
		}

		[Fact]
		public void HoldingAnOrbsIconShowsItsInformation()
		{
			using (Game game = new Game())
			{
				OpenInventory(game);
				game.Player.Call("InventoryMain.OnOrb");
				game.Player.RunFor(0.5f);
				game.Tap("icon_item_0006");
				// Await waits for the detail popup before the orb's icon is held.
				game.Await(() => game.Player.Find<InventoryDetailPopupUIView>() != null, "the orb's details");
				game.Player.RunFor(0.5f);
				// The newest picture of the orb: the detail popup's icon.
				game.Typed("hold icon_item_0006 1");

				game.Expect(() => game.Player.Find<OrbInformationPopup>() != null && game.Player.Find<OrbInformationPopup>().isInitialized, "the orb information");
				Assert.True(game.ScreenShows("Orb of speed"));
				Assert.True(game.ScreenShows("Character level needed"));
				// Its stat line.
				Assert.Contains("Speed", game.Player.ScreenTexts());
				Assert.Contains("+5%", game.Player.ScreenTexts());
			}
		}

		[Fact]
		public void AnOrbsWhereToGetListLeadsToItsQuestOnceTheQuestIsReached()
		{
			using (Game game = new Game())
			{
				// The orb of life (610001) is found in quests 1001001 and 1002001; a new player is at 1001001.
				game.OpenCharacter(101);
				game.Player.Call("CharactersViewState.OnPressOrb true");
				game.Player.RunFor(1f);
				// Presses the first orb slot, index 0.
				game.Player.Call("OrbUIView.OnPressOrb 0");
				game.Expect(() => game.ScreenShows("The road out of town") && game.ScreenShows("Over the hills"), "the quests of the orb");
				// A quest the player has not reached gives no way out: the scene stays on the
				// character list.
				game.Tap("Over the hills");
				Assert.Equal(SceneManager.SceneId.CHARACTER_LIST, SceneManager.Instance.CurrentScene);
				game.Tap("The road out of town");
				// The reached quest leads to the quest map and its chapter.
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				game.Expect(() => game.ScreenShows("Chapter 1: Setting out"), "the quest's chapter");
			}
		}
	}
}
