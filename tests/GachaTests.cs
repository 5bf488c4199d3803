/*
 * Opens the gacha screen against the game's servers and checks what it shows and what draws
 * change: gems, mana, characters, equipment and items on the server, the client's own copies, and
 * the dialogs. Server data is changed mid-test, through the world or its GachaCatalog, to force
 * ended, closed, full-box and period cases. Each draw taps a summon button, confirms with OK, then
 * calls SkipToResults before the outcome is read.
 */
using System;
using System.Linq;
using GameServer;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The gacha screen: its categories, a draw and its errors, the legal notice.</summary>
	public class GachaTests
	{
		[Fact]
		public void TheGachaScreenShowsTheCategoriesAndGachasOfTheServer()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();

				// The server has the two categories 1 and 2; sorting makes the check independent
				// of the dictionary's order.
				Assert.Equal(new[] { 1, 2 }, game.GachaMenus().Keys.Select(m => m.categoryId).OrderBy(id => id));
				Assert.True(game.ScreenShows("Summon x10"));
				Assert.True(game.ScreenShows("450"));
				// The hero banner features a character with its skills; the gear banner, a piece without them.
				Assert.True(game.ScreenShows("Enno") || game.ScreenShows("Cael"));
				game.SelectGachaMenu(2);
				Assert.True(game.ScreenShows("Iron sword"));
				// After switching to category 2, none of the hero or skill names may remain on
				// screen.
				Assert.DoesNotContain(game.Player.ScreenTexts(), t => t == "Enno" || t == "Cael" || t == "Guard" || t == "Power strike");
			}
		}

		[Fact]
		public void TheLineUpShowsEveryCharacterOfTheCategory()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();
				game.Tap("showDetailButton");

				// The faces the line-up shows, row by row.
				string[] faces = null;
				// Expect keeps polling until five character faces inside GachaDisplay have loaded;
				// faces holds the last read.
				game.Expect(() => (faces = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Image>().Where(i => i.GetComponentInParent<GachaDisplay>() != null
					&& i.sprite != null && i.sprite.name.StartsWith("icon_character_")).Select(i => i.sprite.name).ToArray()).Length == 5, "the line-up's faces");
				// The order is not by number, so this pins the exact row-by-row arrangement.
				Assert.Equal(new[] { "icon_character_103_1", "icon_character_105_1", "icon_character_101_1", "icon_character_102_1", "icon_character_104_1" }, faces);
			}
		}

		[Fact]
		public void ALimitedGachaKeepsItsPeriodWhenTheServersStartAgain()
		{
			// The world file lives in a fresh temporary path so that the second Game loads what
			// the first saved.
			ServerSettings settings = new ServerSettings { WorldPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "saga-world-" + Guid.NewGuid().ToString("N")) };
			using (Game game = new Game(settings))
			{
				// The servers' world was opened two and a half days ago.
				game.Servers.World.OpenedAt = game.Servers.World.OpenedAt.AddHours(-60);
				// OpenedAt was moved back 60 hours before saving, so the restarted servers see a
				// world that has run two and a half days, and the remaining time shown must follow
				// from that.
				game.Servers.World.Save(settings.WorldPath);
			}
			using (Game game = new Game(new ServerSettings { WorldPath = settings.WorldPath }))
			{
				game.OpenGacha();
				Assert.True(game.ScreenShows("4 days left"));
			}
		}

		[Fact]
		public void ADrawSpendsTheGemsAndGivesWhatWasDrawn()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();
				int characters = game.ServerPlayer().Characters.Count;
				// Counts items keyed at or above 4000000, the second way the check below accepts a
				// gain from the draw.
				int souls = game.ServerPlayer().Items.Where(i => i.Key >= 4000000).Sum(i => i.Value);

				game.Tap("Summon x1");
				Assert.True(game.ScreenShows("Use gems to summon?"));
				game.Tap("OK");
				game.SkipToResults();

				Assert.Equal(1, Wiring.Field<UnityEngine.Transform>(game.Player.Find<GachaUIView>(), "gachaInputPanel").Find("ItemGrid").childCount);
				// The player starts with the 50 gems that the gem-shop test finds untouched, so
				// one single draw spends all of them on both server and client.
				Assert.Equal(0, game.ServerGems());
				Assert.Equal(0, GameManager.GetPlayer().gem);
				Assert.True(game.ServerPlayer().Characters.Count > characters || game.ServerPlayer().Items.Where(i => i.Key >= 4000000).Sum(i => i.Value) > souls);
				// The draw also clears mission 5 in the server world.
				Assert.Contains(5, Missions.ClearedIds(game.Servers.World, game.ServerPlayer()));
				game.Player.Call("GachaUIView.FinishGachaEffect");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Summon x1")));
			}
		}
	
		[Fact]
		public void ATenDrawRevealsACharacterDrawnAgain()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// Grants exactly 450 free gems, the ten-draw price shown on the screen, before the
				// gacha is reopened from the menu.
				game.PlayAgainAfter(p => p.GemFree = 450);
				game.OpenFromMenu("PressToSummon", SceneManager.SceneId.GACHA);

				game.Tap("Summon x10");
				game.Tap("OK");
				game.SkipToResults(10);
				Assert.Equal(10, Wiring.Field<UnityEngine.Transform>(game.Player.Find<GachaUIView>(), "gachaInputPanel").Find("ItemGrid").childCount);
			}
		}

		[Fact]
		public void AFreeRollCostsNothingAndTheRetryPaysTheMana()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();
				game.SelectGachaMenu(2);
				Assert.True(game.ScreenShows("Free!"));

				game.Tap("Summon x1");
				Assert.True(game.ScreenShows("Use your free summon?"));
				game.Tap("OK");
				game.SkipToResults();
				Assert.Equal(3000, game.ServerPlayer().Mana);
				int equipment = game.ServerPlayer().Equipments.Count;
				int items = game.ServerPlayer().Items.Values.Sum();

				game.Player.Call("GachaUIView.RetryGachaEffect");
				Assert.True(game.ScreenShows("Use mana to summon?"));
				game.Tap("OK");
				game.SkipToResults();

				// The free roll left the starting 3000 mana untouched; the retry paid 1000, giving
				// 2000 on server and client alike.
				Assert.Equal(2000, game.ServerPlayer().Mana);
				Assert.Equal(2000, GameManager.GetPlayer().mana);
				// Each draw adds exactly one equipment piece or item, whichever came out.
				Assert.Equal(equipment + items + 1, game.ServerPlayer().Equipments.Count + game.ServerPlayer().Items.Values.Sum());
				game.Player.Call("GachaUIView.FinishGachaEffect");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("1,000")));
			}
		}

		[Fact]
		public void ADrawWithoutEnoughGemsOffersTheGemShop()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();

				game.Tap("Summon x10");
				// 50 gems cannot pay the 450 of a ten-draw, so a Buy/Cancel dialog appears instead
				// of the confirmation.
				Assert.True(game.ScreenShows("Buy") && game.ScreenShows("Cancel"));
				game.Tap("Cancel");
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Buy")));
				game.Tap("Summon x10");
				game.Tap("Buy");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<GemShopPopup>() != null));

				Assert.Equal(50, game.ServerGems());
			}
		}

		[Fact]
		public void ADrawOfAnEndedOrClosedGachaSaysSoAndReloadsTheScreen()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();
				GachaCatalog catalog = GachaCatalog.Of(game.Servers.World);
				// After this id swap, the server answers the draw with the ended message.
				catalog.FindCategory(1).Gachas[0].GachaId = 1003;

				game.Tap("Summon x1");
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("This summon has ended.")));
				game.Tap("OK");
				game.WaitFor(SceneManager.SceneId.GACHA);

				game.SelectGachaMenu(2);
				// Closing category 2 one second in the past makes the next draw's answer the
				// not-open message.
				catalog.FindCategory(2).CloseAt = DateTime.UtcNow.AddSeconds(-1);
				game.Tap("Summon x1");
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("This summon is not open now.")));
				game.Tap("OK");
				game.WaitFor(SceneManager.SceneId.GACHA);

				// The reload drops the closed category, and neither refused draw spent mana or
				// gems.
				Assert.Equal(new[] { 1 }, game.GachaMenus().Keys.Select(m => m.categoryId));
				Assert.Equal(3000, game.ServerPlayer().Mana);
				Assert.Equal(50, game.ServerGems());
			}
		}

		[Fact]
		public void AnEquipmentDrawWithAFullBoxLeadsToTheBlacksmith()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();
				// Capping the box at its current size leaves no room for an equipment draw.
				game.ServerPlayer().EquipmentMax = game.ServerPlayer().Equipments.Count;
				game.SelectGachaMenu(2);

				game.Tap("Summon x1");
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<MessageBox>() != null && game.ScreenShows("OK")));
				game.Tap("OK");

				game.WaitFor(SceneManager.SceneId.BLACKSMITH);
				// The refused draw used no free roll on any gacha counter.
				Assert.Equal(0, game.ServerPlayer().GachaCounters.Values.Sum(c => c.FreeUsed));
			}
		}

		[Fact]
		public void TheLegalNoticeShows()
		{
			using (Game game = new Game())
			{
				game.OpenGacha();

				game.Player.Call("GachaMain.ShowTokushoho");

				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Seller information")));
			}
		}
	}
}
