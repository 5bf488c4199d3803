/*
 * Exercises the blacksmith screen end to end: each test logs in, opens the screen from the home
 * menu, calls a mode's BlacksmithMain handler by name and taps pieces of the list by their picture
 * names, then waits for the server's answer. The asserts read the server's player and the client's
 * GameManager holders side by side, because both must agree once a request is answered.
 * BlacksmithMain's private requester is read through Wiring to know when the server has answered,
 * and LowRolls replaces the server catalog's random numbers where a roll decides the outcome. The
 * starting player holds 3000 mana and 100 smith tokens.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The blacksmith: enhance, evolve, sell, raise the limit, favourites, sort, to the shop.</summary>
	public class BlacksmithTests
	{
		// The starter's pieces by sequence id: 1 sword (on Aria), 2 ring (on Aria), 3 armor (on Bran),
		// 4 and 5 swords, 6 staff, 7 armor, 8 shield (2 stars), 9 ring; the list shows them by their
		// pictures in that order: 4 is the second sword (icon_equip_500001#2), 7 the second armor.

		/// <summary>Logs in, opens the blacksmith, presses a mode's button (BlacksmithMain's method) and taps pieces of the list.</summary>
		private static void OpenBlacksmith(Game _game, string _mode, params string[] _pieces)
		{
			_game.LogInToHome();
			_game.OpenFromMenu("PressToBlacksmith", SceneManager.SceneId.BLACKSMITH);
			_game.Player.Call("BlacksmithMain." + _mode);
			foreach (string piece in _pieces)
			{
				_game.Tap(piece);
			}
		}

		/// <summary>Opens the enhancement of the second sword (piece 4) with the tapped materials and waits for its details.</summary>
		private static void PickEnhancement(Game _game, params string[] _materials)
		{
			OpenBlacksmith(_game, "PressEnhanceButton", "icon_equip_500001#2");
			_game.Player.Call("BlacksmithMain.OnMaterial");
			foreach (string material in _materials)
			{
				_game.Tap(material);
			}
			_game.Player.Call("BlacksmithMain.OnDecideButtonForMaterials true");
			// A tenth of a second lets the decide press run before the requester is polled; the
			// poll below then waits until its waiting flag drops, once the server has sent the
			// enhancement's details.
			_game.Player.RunFor(0.1f);
			// Wiring.Field reads BlacksmithMain's private requester by its name, so renaming that
			// field breaks every test that waits on it.
			_game.Expect(() => !(Wiring.Field<EquipmentRequester>(_game.Player.Find<BlacksmithMain>(), "requester")).waiting, "the enhancement's details");
		}

		[Fact]
		public void EnhancingUsesTheMaterialsAndManaAndRaisesTheLevel()
		{
			using (Game game = new Game())
			{
				// The materials are piece 7 (the second armor, 1 star) and piece 8 (the shield, 2
				// stars), at 50 mana each: the 100 the screen shows.
				PickEnhancement(game, "icon_equip_510001#2", "icon_equip_510002");
				game.Expect(() => game.ScreenShows("100"), "the cost of two materials");
				// The sword of the same skill gives the skill a chance of 25 %, which the server rolls (here low enough).
				Assert.True(game.ScreenShows("25%"));
				// With LowRolls, Next(100) gives 0, so the 25 % skill chance comes through and the
				// sword's skill reaches level 2.
				GameServer.CharacterCatalog.Of(game.Servers.World).Random = new LowRolls();
				game.Player.Call("BlacksmithMain.OnEnhanceButton");
				// The client's level is waited on first, as it changes only once the server's
				// reply has arrived; the server reads after it then see the finished enhancement.
				game.Expect(() => GameManager.Instance.equipmentHolder.Get(4).level == 3, "the client's level, once the server is done");
				Assert.False(game.ServerPlayer().Equipments.ContainsKey(7));
				Assert.Equal(2, game.ServerPlayer().Equipments[4].SkillLevel);

				// A 1-star and a 2-star material give 100 + 200 exp: level 3.
				Assert.Equal(3, game.ServerPlayer().Equipments[4].Level);
				Assert.False(game.ServerPlayer().Equipments.ContainsKey(8));
				Assert.Equal(3000 - 2 * 50, game.ServerPlayer().Mana);
				Assert.Null(GameManager.Instance.equipmentHolder.Get(7));
				Assert.Equal(3000 - 100, GameManager.GetPlayer().mana);
				Assert.Equal(2, GameManager.Instance.equipmentHolder.Get(4).skillLevel);
			}
		}

		[Fact]
		public void EnhancingWithCopiesOfThePieceGivesHalfAgainAndShowsTheRate()
		{
			using (Game game = new Game())
			{
				// Piece 5, the third sword, is a copy of piece 4.
				PickEnhancement(game, "icon_equip_500001#3");
				game.Player.Call("BlacksmithMain.OnEnhanceButton");

				game.Expect(() => game.ScreenShows("150%"), "the bonus rate");
				// A 1-star sword gives 100 exp, half again.
				Assert.Equal(150, game.ServerPlayer().Equipments[4].Exp);
			}
		}

		/// <summary>Random numbers that are always the lowest (a roll of 0 of 100).</summary>
		private sealed class LowRolls : System.Random
		{
			/// <summary>
			/// Random.Next(n) and NextDouble scale Sample, so each of them gives 0 here.
			/// </summary>
			protected override double Sample()
			{
				return 0;
			}
		}

		[Fact]
		public void EnhancingWithTooLittleManaShowsTheManaRecommendation()
		{
			// Mana 60 is below the 100 the two materials cost, so the enhancement is refused with
			// a recommendation: piece 7 is kept and piece 4 stays at level 1.
			using (Game game = new Game(CharacterSteps.WithSeed(_player => _player["mana"] = 60)))
			{
				OpenBlacksmith(game, "PressEnhanceButton", "icon_equip_500001#2");
				game.Player.Call("BlacksmithMain.OnMaterial");
				game.Tap("icon_equip_510001#2");
				game.Tap("icon_equip_510002");
				game.Player.Call("BlacksmithMain.OnDecideButtonForMaterials true");
				game.Player.RunFor(1f);
				game.Player.Call("BlacksmithMain.OnEnhanceButton");
				game.Expect(() => game.Player.Find<RecommendPopup>() != null, "the mana recommendation");
				Assert.True(game.ServerPlayer().Equipments.ContainsKey(7));
				Assert.Equal(1, game.ServerPlayer().Equipments[4].Level);
			}
		}
	
		[Fact]
		public void EvolvingWithACopyOfThePieceAddsAStar()
		{
			using (Game game = new Game())
			{
				// Piece 5, the third sword, is the evolution material for piece 4; the requester
				// is waited on twice, for the piece's details and then for those of the evolution
				// with its material.
				OpenBlacksmith(game, "PressEvolutionButton", "icon_equip_500001#2");
				game.Expect(() => !(Wiring.Field<EquipmentRequester>(game.Player.Find<BlacksmithMain>(), "requester")).waiting, "the piece's evolution details");
				game.Player.Call("BlacksmithMain.PressChooseMaterialsForEvolution");
				game.Tap("icon_equip_500001#3");
				game.Player.Call("BlacksmithMain.OnDecideButtonForMaterials true");
				game.Expect(() => !(Wiring.Field<EquipmentRequester>(game.Player.Find<BlacksmithMain>(), "requester")).waiting, "the evolution's details");
				game.Player.Call("BlacksmithMain.OnEvolutionButton");

				game.Expect(() => game.ServerPlayer().Equipments[4].Star == 2, "the piece a star up on the server");
				// One star up uses piece 5 and 500 mana, leaving 2500; the 2-star piece's max
				// level is 20.
				game.Expect(() => GameManager.Instance.equipmentHolder.Get(4).star == 2 && GameManager.Instance.equipmentHolder.Get(5) == null, "the client's piece and materials");
				Assert.False(game.ServerPlayer().Equipments.ContainsKey(5));
				Assert.Equal(3000 - 500, game.ServerPlayer().Mana);
				Assert.Equal(20, GameManager.Instance.equipmentHolder.Get(4).maxLevel);
			}
		}

		[Fact]
		public void SellingPiecesGivesSmithTokensAndFreesRoom()
		{
			using (Game game = new Game())
			{
				// icon_equip_500002 is the staff (6) and the second armor is piece 7; each sells
				// for 10 tokens on top of the 100 held, 120 in all.
				OpenBlacksmith(game, "PressSellButton", "icon_equip_500002", "icon_equip_510001#2");
				game.Player.Call("BlacksmithMain.OnSellButton");
				game.Tap("ButtonOK");

				game.Expect(() => game.ScreenShows("Sold."), "the sold message");
				Assert.Equal(100 + 10 + 10, game.ServerPlayer().TokenAmount(GameServer.BlacksmithHandlers.SMITH_TOKEN));
				Assert.Equal(new long[] { 1, 2, 3, 4, 5, 8, 9 }, game.ServerPlayer().Equipments.Keys.ToArray());
				// Nine pieces less the two sold leave seven, shown against the limit of 100 as
				// 7/100.
				game.Expect(() => game.ScreenShows("7/100"), "the equipment count");
			}
		}

		[Fact]
		public void AFavouritePieceCannotBeSold()
		{
			using (Game game = new Game())
			{
				OpenBlacksmith(game, "PressSellButton");
				game.Player.RunFor(0.5f);
				// The held press on the staff (6) brings up the favourite button tapped next.
				game.Typed("hold icon_equip_500002 1");
				game.Tap("buttonFavorite");
				game.Expect(() => game.ServerPlayer().Equipments[6].Favorite, "the favourite mark on the server");
				game.Expect(() => GameManager.Instance.equipmentHolder.Get(6).favorite, "the client's favourite mark");
				game.Tap("CloseButton");
				game.Player.RunFor(0.5f);

				game.Tap("icon_equip_500002");
				// Tapping a favourite piece in sell mode selects nothing, so selectIds stays
				// empty.
				Assert.Empty(game.Player.Find<BlacksmithMain>().selectIds);
			}
		}

		[Fact]
		public void RaisingTheLimitSpendsSmithTokens()
		{
			using (Game game = new Game())
			{
				OpenBlacksmith(game, "PressCapacityExpandButton");
				game.Expect(() => game.ScreenShows("Raise the equipment limit by 10?"), "the raise confirmation");
				game.Tap("OK");

				game.Expect(() => game.ScreenShows("The equipment limit was raised."), "the raised message");
				// One raise adds 10 to the limit of 100 and costs 50 smith tokens.
				Assert.Equal(110, game.ServerPlayer().EquipmentMax);
				Assert.Equal(100 - 50, game.ServerPlayer().TokenAmount(GameServer.BlacksmithHandlers.SMITH_TOKEN));
				Assert.Equal(110, GameManager.GetPlayer().equipmentMax);
			}
		}

		[Fact]
		public void AtTheTopLimitTheRaiseIsRefusedWithItsMessage()
		{
			// A limit of 200 is seeded, so the raise is refused and not one token is spent.
			using (Game game = new Game(CharacterSteps.WithSeed(_player => _player["equipment_max"] = 200)))
			{
				OpenBlacksmith(game, "PressCapacityExpandButton");
				game.Expect(() => game.ScreenShows("The limit cannot be raised any more."), "the top limit message");
				Assert.Equal(100, game.ServerPlayer().TokenAmount(GameServer.BlacksmithHandlers.SMITH_TOKEN));
			}
		}

		[Fact]
		public void ASortPickedInTheSettingReordersTheListAndIsKept()
		{
			using (Game game = new Game())
			{
				OpenBlacksmith(game, "PressEnhanceButton");
				game.Player.Call("BlacksmithMain.PressSortSetting");
				game.Tap("OrderByRarity");
				game.Player.RunFor(0.5f);
				game.Player.Call("BlacksmithMain.PressChangeDesc");
				game.Player.RunFor(0.5f);

				// Gear by rarity, highest first: the 2-star shield leads.
				long[] listed = UnityEngine.Object.FindObjectsOfType<EquipmentIcon>()
					.Where(_icon => _icon.data != null && _icon.GetComponentInParent<EquipmentsListGeneratorRow>() != null)
					.OrderBy(_icon => _icon.transform.parent.GetSiblingIndex() * 100 + _icon.transform.GetSiblingIndex())
					.Select(_icon => _icon.data.id).ToArray();
				// listed holds the icons in screen order: the row's index times 100 plus the
				// icon's index in its row, so row 2, icon 3 gives 203; this holds while a row has
				// fewer than 100 icons.
				Assert.Equal(8, listed[0]);
				// The picked sort is kept in EncryptedPlayerPrefs; the default of -1 makes a
				// missing key fail the check.
				Assert.Equal((int)EquipmentsListGenerator.OrderField.RARITY, EncryptedPlayerPrefs.GetInt(EquipmentConst.PREFS_EQUIP_SORT_ORDERFIELD_KEY, -1));
				Assert.Equal((int)EquipmentsListGenerator.Order.DESC, EncryptedPlayerPrefs.GetInt(EquipmentConst.PREFS_EQUIP_SORT_ORDER_KEY, -1));
			}
		}

		[Fact]
		public void TheAccessoryTabListsTheRingsAndTheWeaponTabTheRest()
		{
			using (Game game = new Game())
			{
				OpenBlacksmith(game, "PressEnhanceButton");
				game.Player.RunFor(0.5f);
				// The weapon tab, open first, lists every piece but the rings 2 and 9.
				Assert.Equal(new long[] { 1, 3, 4, 5, 6, 7, 8 }, Listed());
				game.Player.Call("BlacksmithMain.OnAccessoryButton");
				game.Expect(() => Listed().SequenceEqual(new long[] { 2, 9 }), "the rings alone");
				game.Player.Call("BlacksmithMain.OnWeaponButton");
				game.Expect(() => Listed().SequenceEqual(new long[] { 1, 3, 4, 5, 6, 7, 8 }), "the weapons and armour again");
			}
		}

		/// <summary>The sequence ids the blacksmith's list shows, in id order.</summary>
		private static long[] Listed()
		{
			// Only icons that have data and sit in a list row count, which leaves out icons
			// elsewhere on screen; sorting by id makes the result independent of the list's own
			// order.
			return UnityEngine.Object.FindObjectsOfType<EquipmentIcon>()
				.Where(_icon => _icon.data != null && _icon.GetComponentInParent<EquipmentsListGeneratorRow>() != null)
				.Select(_icon => _icon.data.id).OrderBy(_id => _id).ToArray();
		}

		[Fact]
		public void TheShopButtonOpensTheBlacksmithShop()
		{
			using (Game game = new Game())
			{
				OpenBlacksmith(game, "PressShopButton");
				game.WaitFor(SceneManager.SceneId.SHOP);
				// Any() is checked as well, because All is true for an empty list.
				Assert.True(game.Player.RunUntil(() => game.ShopRows().Any() && game.ShopRows().All(r => r.Item.sellContentId == 5002)));
				// An equipment's icon shows its sell price only where pieces are picked for sale.
				Assert.DoesNotContain("0", game.Player.ScreenTexts());
				Assert.Equal((int)ShopMain.TAB.BLACK_SMITH, SceneManager.Instance.LoadSceneData(SceneManager.SceneId.SHOP));
			}
		}
	}
}
