using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The blacksmith: enhance (J058), evolve (J059), sell (J060), raise the limit (J061), favourites (J062), sort (J063), to the shop (J064).</summary>
	public class BlacksmithTests
	{
		// The starter's pieces by sequence id: 1 sword (on Aria), 2 ring (on Aria), 3 armor (on Bran),
		// 4 and 5 swords, 6 staff, 7 armor, 8 shield (2 stars), 9 ring.

		private static void OpenBlacksmith(Game _game)
		{
			_game.LogInToHome();
			_game.OpenFromMenu("PressToBlacksmith", SceneManager.SceneId.BLACKSMITH);
		}

		/// <summary>Taps a piece in the blacksmith's list.</summary>
		private static void TapListed(Game _game, long _sequenceId)
		{
			_game.TapIcon(_game.Find<EquipmentIcon>(_icon => _icon.data != null && _icon.data.id == _sequenceId && _icon.GetComponentInParent<EquipmentsListGeneratorRow>() != null));
		}

		[Fact]
		public void EnhancingUsesTheMaterialsAndManaAndRaisesTheLevel()
		{
			using (Game game = new Game())
			{
				OpenBlacksmith(game);
				game.Player.Call("BlacksmithMain.PressEnhanceButton");
				TapListed(game, 4);
				game.Player.Call("BlacksmithMain.OnMaterial");
				TapListed(game, 7);
				TapListed(game, 8);
				game.Player.Call("BlacksmithMain.OnDecideButtonForMaterials true");
				game.Expect(() => game.ScreenShows("100"), "the cost of two materials");
				game.Player.Call("BlacksmithMain.OnEnhanceButton");
				game.Expect(() => !game.ServerPlayer().Equipments.ContainsKey(7), "the materials used up on the server");

				// A 1-star and a 2-star material give 100 + 200 exp: level 3.
				Assert.Equal(3, game.ServerPlayer().Equipments[4].Level);
				Assert.False(game.ServerPlayer().Equipments.ContainsKey(8));
				Assert.Equal(3000 - 2 * 50, game.ServerPlayer().Mana);
				game.Expect(() => GameManager.Instance.equipmentHolder.Get(4).level == 3, "the client's level");
				Assert.Null(GameManager.Instance.equipmentHolder.Get(7));
				Assert.Equal(3000 - 100, GameManager.GetPlayer().mana);
				game.NoExceptions();
			}
		}

		[Fact]
		public void EnhancingWithTooLittleManaShowsTheManaRecommendation()
		{
			using (Game game = new Game(AreaB.WithSeed(_player => _player["mana"] = 60)))
			{
				OpenBlacksmith(game);
				game.Player.Call("BlacksmithMain.PressEnhanceButton");
				TapListed(game, 4);
				game.Player.Call("BlacksmithMain.OnMaterial");
				TapListed(game, 7);
				TapListed(game, 8);
				game.Player.Call("BlacksmithMain.OnDecideButtonForMaterials true");
				game.Player.RunFor(1f);
				game.Player.Call("BlacksmithMain.OnEnhanceButton");
				game.Expect(() => game.Player.Find<RecommendPopup>() != null, "the mana recommendation");
				Assert.True(game.ServerPlayer().Equipments.ContainsKey(7));
				Assert.Equal(1, game.ServerPlayer().Equipments[4].Level);
			}
		}
	}
}
