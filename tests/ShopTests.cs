/*
 * Tests the shop screens against the game's servers. Each test opens a shop through the Game
 * helper, often after it has changed the server's player, catalog or settings. It then buys,
 * refreshes or redeems, and compares the server's player with the client's GameManager copy.
 * ShopRows pairs each UIShopItem row with its ShopItem, and Wiring.Field reads the views' private
 * fields. The gem-shop tests go through StandInStore, whose requests and transactions are static,
 * so each test resets it before use, and resets it again at the end if it turned on completed
 * purchases.
 */
using System.Linq;
using GameServer;
using Saga;
using VoxelBusters.NativePlugins.StandIn;
using Xunit;

namespace Tests
{
	/// <summary>The shop: its tabs and line-up, buying, refreshing, redeeming, medals; the gem shop.</summary>
	public class ShopTests
	{
		/// <summary>Wins quest 1001001 from the map and waits for the wandering merchant's notice on its result.</summary>
		private static void WinAndMeetTheMerchant(Game _game)
		{
			// Auto battle wins the quest, and the short wait lets the merchant's notice settle
			// before its buttons are tapped.
			_game.StartQuestBattle(1001001);
			_game.TurnOnAuto();
			_game.WaitForResult();
			_game.WaitForText("Wandering merchant is here!");
			_game.Player.RunFor(1.5f);
		}

		[Fact]
		public void TheWanderingMerchantComesAfterAWonQuestUntilItsTimeIsOver()
		{
			using (Game game = new Game())
			{
				// A chance of 1 makes the merchant appear after every won quest.
				game.OpenQuestMap(p => p.WanderingMerchantChance = 1);
				WinAndMeetTheMerchant(game);
				game.Tap("Later");
				// Later must close the notice before the result's next button is used.
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Later")));
				game.Typed("BattleUIView.OnNextButton");
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);

				// The second visit shortens the merchant's stay to 20 seconds, so that the shop
				// closes while the test waits.
				ShopCatalog.Of(game.Servers.World).Find(2).AppearSeconds = 20;
				WinAndMeetTheMerchant(game);
				game.Tap("Go to Wandering merchant");
				game.WaitFor(SceneManager.SceneId.SHOP);
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ShopMain>().shopId == 2 && game.ShopRows().Count == 3));
				Assert.True(game.ScreenShows("Closes in 00:00"));
				game.TapShopRow(game.ShopRows().Single(r => r.Item.contentId == 11002).Row);
				game.Player.Call("ShopMain.OnBuy");
				game.WaitForText("Thank you!");
				// Article 11002 is paid in free gems: 15 of the 50 are spent, leaving 35.
				Assert.Equal(50 - 15, game.ServerPlayer().GemFree);

				// The merchant's time is on the real clock; its notice lies over an article's popup left open.
				game.TapShopRow(game.ShopRows().First(r => r.Item.contentId != 11002).Row);
				// float.MaxValue lifts the wait's time limit, because the closing follows the real
				// clock.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("This shop has closed."), float.MaxValue), "the merchant's leaving");
				game.Ok();
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				game.Typed("QuestMapMain.PressBackButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				game.OpenShop();
				game.Tap("Wandering merchant");
				// Once the merchant has gone, its tab shows only this hint.
				game.WaitForText("Wandering merchant shows up now and then when you use stamina.");
			}
		}

		[Fact]
		public void TheShopShowsItsTabsAndTheLineupOfTheServer()
		{
			using (Game game = new Game())
			{
				game.OpenShop();

				// A new player holds nothing that the shop would offer to buy.
				Assert.Null(game.Player.Find<ShopRedeemPopup>());
				Assert.True(game.ScreenShows("General store"));
				Assert.True(game.ScreenShows("Medal exchange"));
				ShopLineup lineup = game.ServerPlayer().ShopLineups[1];
				// There must be one row for each article of shop 1's server line-up, and each
				// article's price must be on screen.
				Assert.Equal(lineup.Articles.Count, UnityEngine.Object.FindObjectsOfType<UIShopItem>().Length);
				Assert.All(lineup.Articles, a => Assert.True(game.ScreenShows(a.SellContentAmount.ToString())));
			}
		}
	
		[Fact]
		public void TheLineupRenewsByItselfAtItsRestockTime()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				ShopLineup lineup = game.ServerPlayer().ShopLineups[1];
				// The restock time is moved to four seconds ahead on the server, after the client
				// has already loaded shop 1.
				lineup.NextUpdateAt = System.DateTime.UtcNow.AddSeconds(4);
				// Going to shop 3 and back makes shop 1 load again, so the client gets the moved
				// restock time along with the current DateNo.
				game.Player.Call("ShopMain.ChangeShop 3");
				game.Player.RunUntil(() => !LoadingManager.Instance.IsShowLoading && game.ShopRows().All(r => r.Item.sellContentId == 5001));
				game.Player.Call("ShopMain.ChangeShop 1");
				Assert.True(game.Player.RunUntil(() => game.ShopRows().Any() && game.ShopRows().All(r => r.Item.sellContentId == 0 && r.Item.dateNo == lineup.DateNo)));

				// With no further call, the rows must turn to the next DateNo, which the server
				// must also hold.
				Assert.True(game.Player.RunUntil(() => game.ShopRows().Any() && game.ShopRows().All(r => r.Item.sellContentId == 0 && r.Item.dateNo == lineup.DateNo + 1)));
				Assert.Equal(lineup.DateNo + 1, game.ServerPlayer().ShopLineups[1].DateNo);
			}
		}

		[Fact]
		public void ALockedShopSaysItsLevelAndOpensAtThatLevel()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				game.Player.Call("ShopMain.ChangeShop 5");
				game.WaitForText("Soul shop opens at player level 10.");
				Assert.DoesNotContain(game.ShopRows(), r => r.Item.sellContentType == 5);

				// The level is raised on the server only; leaving for HOME and coming back lets
				// the client load the shop at that level.
				game.ServerPlayer().Level = 10;
				game.Player.Call("ShopMain.PressBackButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				game.OpenShop();
				game.Player.Call("ShopMain.ChangeShop 5");
				Assert.True(game.Player.RunUntil(() => !LoadingManager.Instance.IsShowLoading && game.ShopRows().Any() && game.ShopRows().All(r => r.Item.sellContentId == 5)));
			}
		}

		[Fact]
		public void BuyingAnItemSpendsTheManaAndAddsTheItem()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				// The first row whose price comes from mana and whose goods go into Items, as the
				// asserts below check.
				UIShopItem row = game.ShopRows().First(r => r.Item.contentType == 3 && r.Item.sellContentType == 1).Row;
				ShopItem item = Wiring.Field<ShopItem>(row, "shopItem");
				int mana = game.ServerPlayer().Mana;
				int held;
				// TryGetValue leaves held at 0 when the player holds none yet.
				game.ServerPlayer().Items.TryGetValue(item.contentId, out held);

				game.TapShopRow(row);
				game.Player.Call("ShopMain.OnBuy");
				game.WaitForText("Thank you!");

				// Server and client must both lose the price, the server must gain the goods, and
				// the row with the same sort must be marked bought.
				Assert.Equal(mana - item.sellContentAmount, game.ServerPlayer().Mana);
				Assert.Equal(held + item.contentAmount, game.ServerPlayer().Items[item.contentId]);
				Assert.Equal(mana - item.sellContentAmount, GameManager.GetPlayer().mana);
				Assert.True(game.ShopRows().Single(r => r.Item.sort == item.sort).Item.isBought);
			}
		}

		[Fact]
		public void HoldingAnItemsIconShowsItsInformationAndOffersNoPurchase()
		{
			using (Game game = new Game())
			{
				// Shop 1 is cut down to the single article 19001, so the icon held below belongs
				// to its only row.
				GameServer.ShopCatalog.Of(game.Servers.World).Find(1).Goods.RemoveAll(g => g.ContentId != 19001);
				game.OpenShop();
				game.Typed("hold icon_3_19001 1");
				game.Expect(() => game.Player.Find<ItemInformationPopup>() != null, "the item's information");
				Assert.Null(game.Player.Find<ShopItemPopup>());
			}
		}

		[Fact]
		public void AnItemNeverHeldCanBeBought()
		{
			using (Game game = new Game())
			{
				// The line-up holds only the speed ticket, which a new player has never held.
				GameServer.ShopCatalog.Of(game.Servers.World).Find(1).Goods.RemoveAll(g => g.ContentId != 19001);
				game.OpenShop();
				// This opens the only row's popup; the tap that follows must then be stopped by
				// the popup's mask.
				game.Player.Call("UIShopItem.OnClick");
				// The item's popup lies over the list: its backdrop takes a tap on the ticket's icon behind it.
				Assert.StartsWith("Mask lies over", game.Player.Call("tap icon_3_19001"));
				game.Player.Call("UIShopItem.OnClick");
				game.Player.Call("ShopMain.OnBuy");
				game.WaitForText("Thank you!");
				Assert.Equal(1, game.ServerPlayer().Items[19001]);

				// It is the sweep's ticket: a quest cleared with three stars can be swept once.
				game.ReopenQuestMap(p => p.Clear(1001001));
				game.OpenQuest(1001001);
				Assert.True(game.ScreenShows("X 1"));
				game.Typed("QuestDetailUIView.StartRaid");
				game.Tap("OK");
				// The sweep must spend the ticket on the server.
				game.Await(() => game.ServerPlayer().ItemAmount(19001) == 0, "the ticket spent");
			}
		}

		[Fact]
		public void BuyingWithLessManaThanThePriceOffersTheManaRecommendationWithoutAskingTheServer()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				// Mana is lowered on the server only; the refresh makes the client take 100 from
				// the reply, as the next assert checks.
				game.ServerPlayer().Mana = 100;
				game.Player.Call("ShopMain.ShowRefreshPopup");
				game.Tap("OkButton");
				game.WaitForText("New goods are in!");
				Assert.Equal(100, GameManager.GetPlayer().mana);

				game.TapShopRow(game.ShopRows().First(r => r.Item.sellContentType == 1).Row);
				game.Player.Call("ShopMain.OnBuy");

				game.WaitForText("Not enough mana.");
				// The shop's state is 1 and the server's line-up has no bought sort, so the client
				// turned the purchase down by itself.
				Assert.Equal(1, game.Player.Find<ShopMain>().shop.state);
				Assert.Empty(game.ServerPlayer().ShopLineups[1].BoughtSorts);
			}
		}

		[Fact]
		public void BuyingWithoutEnoughManaOnTheServerOffersTheManaRecommendation()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				// Here the client still holds its old mana, so the request reaches the server,
				// which must refuse it and leave the mana and the line-up as they were.
				game.ServerPlayer().Mana = 100;

				game.TapShopRow(game.ShopRows().First(r => r.Item.sellContentType == 1).Row);
				game.Player.Call("ShopMain.OnBuy");

				game.WaitForText("Not enough mana.");
				Assert.Equal(100, game.ServerPlayer().Mana);
				Assert.False(game.ServerPlayer().ShopLineups[1].BoughtSorts.Any());
			}
		}

		[Fact]
		public void BuyingInTheMedalExchangeSpendsTheMedals()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				game.Player.Call("ShopMain.ChangeShop 3");
				// Shop 3 counts as loaded once loading has ended and every row is priced in token
				// 5001.
				game.Player.RunUntil(() => !LoadingManager.Instance.IsShowLoading && game.ShopRows().Any() && game.ShopRows().All(r => r.Item.sellContentId == 5001));
				(UIShopItem row, ShopItem item) = game.ShopRows().First();
				int held = game.ServerPlayer().ItemAmount(item.contentId);

				game.TapShopRow(row);
				game.Player.Call("ShopMain.OnBuy");
				game.WaitForText("Thank you!");

				// From a stock of 200 of token 5001, the price must leave the same balance on the
				// server and in ShopMain's private Token.
				Assert.Equal(200 - item.sellContentAmount, game.ServerPlayer().Tokens[5001]);
				Assert.Equal(200 - item.sellContentAmount, Wiring.Field<Token>(game.Player.Find<ShopMain>(), "token").Get(5001));
				Assert.Equal(held + item.contentAmount, game.ServerPlayer().ItemAmount(item.contentId));
			}
		}

		[Fact]
		public void RefreshingTheLineupPaysItsGemsAndShowsNewGoods()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				int dateNo = game.ServerPlayer().ShopLineups[1].DateNo;

				game.Player.Call("ShopMain.ShowRefreshPopup");
				game.WaitForText("Refresh the goods with Gems?");
				game.Tap("OkButton");
				game.WaitForText("New goods are in!");

				Assert.Equal(dateNo + 1, game.ServerPlayer().ShopLineups[1].DateNo);
				// A refresh takes 10 of the 50 free gems, leaving 40 on both sides, and every row
				// must carry the new DateNo.
				Assert.Equal(40, game.ServerGems());
				Assert.Equal(40, GameManager.GetPlayer().gem);
				Assert.All(game.ShopRows(), r => Assert.Equal(dateNo + 1, r.Item.dateNo));
			}
		}

		[Fact]
		public void RefreshingWithoutEnoughGemsOnTheServerOffersTheGemShop()
		{
			using (Game game = new Game())
			{
				game.OpenShop();
				int dateNo = game.ServerPlayer().ShopLineups[1].DateNo;
				// Only the server's gems drop to 5; the client still believes it can pay, so the
				// refusal comes from the server.
				game.ServerPlayer().GemFree = 5;

				game.Player.Call("ShopMain.ShowRefreshPopup");
				game.Tap("OkButton");
				game.WaitForText("Not enough gems. Buy more?");

				// The refused refresh leaves both the DateNo and the 5 gems untouched.
				Assert.Equal(dateNo, game.ServerPlayer().ShopLineups[1].DateNo);
				Assert.Equal(5, game.ServerGems());
			}
		}

		[Fact]
		public void RedeemingTheOfferedItemsSellsThemForMana()
		{
			using (Game game = new Game())
			{
				// A new player's presents hold two old coins, an exchange item that the shops buy.
				game.LogInToHomeScreen();
				game.Player.Call("HomeMain.PressStashButton");
				// Receiving everything must bring the inbox count down to 0.
				game.Tap("Receive all");
				game.WaitForText("Inbox: 0");
				game.Tap("CloseButton");
				game.OpenShop();
				int mana = game.ServerPlayer().Mana;
				Assert.Equal(2, game.ServerPlayer().ItemAmount(10001));
				game.WaitForText("Old coin");
				// The redeem popup opens together with the shop and shows the 200 mana that the
				// coins fetch.
				Assert.True(game.ScreenShows("200"));

				game.Tap("OkButton");
				game.WaitForText("Here you go.");

				Assert.Equal(mana + 200, game.ServerPlayer().Mana);
				Assert.Equal(mana + 200, GameManager.GetPlayer().mana);
				Assert.Equal(0, game.ServerPlayer().ItemAmount(10001));
				// Both coins must be gone on the server, and the client must list nothing more to
				// redeem.
				Assert.Empty(GameManager.Instance.itemHolder.GetRedeemItems());

				// The next visit offers nothing.
				game.Typed("ShopMain.PressBackButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				game.OpenShop();
				Assert.Null(game.Player.Find<ShopRedeemPopup>());
			}
		}

		[Fact]
		public void TheMedalsShowWhatIsHeldAndTheDetailLeadsWhereTheyAreEarned()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// This is set before the shop opens, so the client loads 30 of token 5.
				game.ServerPlayer().Tokens[5] = 30;
				game.OpenShop();

				game.Player.Call("ShopMain.OnPossessionMedal");
				// Waits for the view whose private tokenId is 5, then checks that its amount text
				// shows 30.
				game.Player.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ShopMedalContentView>().Any(v => Wiring.Field<int>(v, "tokenId") == 5));
				ShopMedalContentView soulMedals = UnityEngine.Object.FindObjectsOfType<ShopMedalContentView>().Single(v => Wiring.Field<int>(v, "tokenId") == 5);
				Assert.Equal("30", Wiring.Field<UnityEngine.UI.Text>(soulMedals, "tokenAmountText").text);

				game.Tap("detailButton@30");
				game.Tap("Go to Items");
				game.WaitFor(SceneManager.SceneId.INVENTORY);
			}
		}
	
		[Fact]
		public void TheGemShopListsTheServerProductsAndAnUnpaidPurchaseGivesNoGems()
		{
			using (Game game = new Game())
			{
				StandInStore.Reset();
				game.OpenGemShop();

				Assert.True(game.ScreenShows("Small pack") && game.ScreenShows("Large pack") && game.ScreenShows("Gems every day"));
				// Only the server's products are listed, each with the price text the store gives.
				Assert.False(game.ScreenShows("Big pack"));
				Assert.True(game.ScreenShows("JPY 120"));

				game.BuyGems("Small pack");

				// The store received one request for gem_01, but because no purchase was completed
				// the gems stay at 50 and no thanks is shown.
				Assert.Equal(new[] { "gem_01" }, StandInStore.PurchaseRequests);
				Assert.Equal(50, game.ServerGems());
				Assert.Equal(50, GameManager.GetPlayer().gem);
				Assert.False(game.ScreenShows("Thank you for your purchase."));
			}
		}

		[Fact]
		public void APaidPurchaseGivesTheGemsAfterTheServerValidatesTheReceipt()
		{
			// The store's public key lets the server check the signatures on receipts.
			using (Game game = new Game(new ServerSettings { StorePublicKey = StandInStore.PublicKey }))
			{
				StandInStore.Reset();
				StandInStore.CompletePurchases = true;
				game.OpenGemShop();

				game.BuyGems("Small pack");

				game.WaitForText("Thank you for your purchase.");
				// Starting from 50, the balance must reach 250 on both sides, and the store's
				// transaction id must be among the consumed orders.
				Assert.Equal(50 + 100 + 100, game.ServerGems());
				Assert.Equal(50 + 100 + 100, GameManager.GetPlayer().gem);
				Assert.Contains(StandInStore.Transactions.Single().TransactionIdentifier, game.ServerPlayer().ConsumedOrders);
				// Reset again because this test turned completed purchases on.
				StandInStore.Reset();
			}
		}

		[Fact]
		public void ADebugPurchaseIsDeniedUnlessTheServerAllowsIt()
		{
			using (Game game = new Game())
			{
				StandInStore.Reset();
				game.OpenGemShop();
				// GemShop is a private field of UIGemShop, so it is read through Wiring.Field.
				GemShop gemShop = Wiring.Field<GemShop>(game.Player.Find<UIGemShop>(), "gemShop");
				gemShop.DebugPurchase("gem_02");
				game.Player.RunUntil(() => gemShop.purchaced);
				// Without AllowDebugPurchases, the state is 4 and the gems stay at 50.
				Assert.Equal(4, gemShop.state);
				Assert.Equal(50, game.ServerGems());

				game.Servers.Settings.AllowDebugPurchases = true;
				gemShop.DebugPurchase("gem_02");
				game.Player.RunUntil(() => gemShop.purchaced);

				Assert.Equal(1, gemShop.state);
				// Once debug purchases are allowed, the state is 1, 550 gems are added, and the
				// store is never asked.
				Assert.Equal(50 + 550, game.ServerGems());
				Assert.Empty(StandInStore.PurchaseRequests);
			}
		}

		[Fact]
		public void AReceiptTheStoreDidNotSignGivesNoGems()
		{
			System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
			// The log callback may run on a server thread, so the callback and the check below
			// share a lock.
			using (Game game = new Game(new ServerSettings { StorePublicKey = StandInStore.PublicKey, Log = _line => { lock (log) { log.Add(_line); } } }))
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				// The SuperUser scene sends raw packets: first 1002 with the product, then 1003
				// with a receipt that carries no store signature.
				game.Player.Call("SuperUser.OnSendPacket 1002 store_type=1 product_id=gem_01");
				game.Player.Call("SuperUser.OnSendPacket 1003 store_type=1 signature=unsigned-stand-in-store receipt={\"orderId\":\"X1\",\"packageName\":\"com.example.game\",\"productId\":\"gem_01\",\"purchaseState\":0,\"purchaseToken\":\"X1\"}");
				// Waits until the server logs state 2 for packet 1003.
				Assert.True(game.Player.RunUntil(() => { lock (log) { return log.Contains("[Game] -> 1003 state 2"); } }));

				Assert.Equal(0, game.ServerPlayer().GemPaid);
				Assert.Empty(game.ServerPlayer().ConsumedOrders);
			}
		}

		[Fact]
		public void ARunningMonthlyCardIsNotSoldAgainUntilNearItsEnd()
		{
			using (Game game = new Game(new ServerSettings { StorePublicKey = StandInStore.PublicKey }))
			{
				StandInStore.Reset();
				StandInStore.CompletePurchases = true;
				game.OpenGemShop();
				game.BuyGems("Gems every day");
				game.WaitForText("Thank you for your purchase.");
				// The card adds 300 to the starting 50.
				Assert.Equal(50 + 300, game.ServerGems());

				game.Typed("UIGemShopPanel.OnButton@\"Gems every day\"");
				game.Player.RunUntil(() => game.Player.Find<PurchaseConfirmUIView>() != null);
				PurchaseConfirmUIView confirm = game.Player.Find<PurchaseConfirmUIView>();
				// The confirmation shows the days left, 24 or 25, and hides the purchase button,
				// so no second request reaches the store.
				Assert.Contains(Wiring.Field<UnityEngine.UI.Text>(confirm, "textMonthlyRemain").text, new[] { "24 days left", "25 days left" });
				Assert.False(Wiring.Field<UnityEngine.UI.Button>(confirm, "purchaseButton").gameObject.activeSelf);
				Assert.Single(StandInStore.PurchaseRequests);
				// Reset because this test turned completed purchases on.
				StandInStore.Reset();
			}
		}
}
}
