using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Saga;

namespace Tests
{
	/// <summary>Helpers of the gacha, shop and gem shop tests.</summary>
	public static class ShopSteps
	{
		/// <summary>Logs in and opens the gacha screen from the side menu, once its first category shows.</summary>
		public static void OpenGacha(this Game _game)
		{
			_game.LogInToHome();
			_game.OpenFromMenu("PressToSummon", SceneManager.SceneId.GACHA);
			_game.Player.RunUntil(() => _game.ScreenShows("Summon x1"));
		}

		/// <summary>Logs in (unless at HOME already) and opens the shop from HOME, once its line-up shows.</summary>
		public static void OpenShop(this Game _game)
		{
			if (!_game.IsShowing(SceneManager.SceneId.HOME))
			{
				_game.LogInToHome();
			}
			_game.Player.Call("HomeMain.PressShopButton");
			_game.WaitFor(SceneManager.SceneId.SHOP);
			_game.Player.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIShopItem>().Length > 0);
		}

		/// <summary>The shop's line-up rows with the article each shows.</summary>
		public static List<(UIShopItem Row, ShopItem Item)> ShopRows(this Game _game)
		{
			return UnityEngine.Object.FindObjectsOfType<UIShopItem>().Select(r => (r, Wiring.Field<ShopItem>(r, "shopItem"))).ToList();
		}

		/// <summary>Taps a row of the shop's line-up: the typed call on the row that shows its name.</summary>
		public static void TapShopRow(this Game _game, UIShopItem _row)
		{
			_game.Typed("UIShopItem.OnClick@\"" + Wiring.Field<UnityEngine.UI.Text>(_row, "textName").text + "\"");
		}

		/// <summary>Opens the gem shop as a player short of gems does: a 10-summon on the gacha screen, then the offer's OK; waits for its products.</summary>
		public static void OpenGemShop(this Game _game)
		{
			_game.OpenGacha();
			_game.Tap("Summon x10");
			_game.Tap("Buy");
			_game.Player.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIGemShopPanel>().Length > 0 && !LoadingManager.Instance.IsShowLoading);
		}

		/// <summary>Taps the gem shop's product with that caption and the confirmation's purchase button; waits until the shop is shown again.</summary>
		public static void BuyGems(this Game _game, string _caption)
		{
			_game.Typed("UIGemShopPanel.OnButton@\"" + _caption + "\"");
			_game.Tap("purchaseButton");
			_game.Player.RunFor(0.5f);
			_game.Player.RunUntil(() => !LoadingManager.Instance.IsShowLoading);
		}

		/// <summary>The gacha screen's categories as its view holds them (menu tabs).</summary>
		public static Dictionary<GachaModel, GachaMenu> GachaMenus(this Game _game)
		{
			return Wiring.Field<Dictionary<GachaModel, GachaMenu>>(_game.Player.Find<GachaUIView>(), "gachaMenusDict");
		}

		/// <summary>Taps the gacha screen's menu tab at that place (the tabs show no label) and waits for its contents.</summary>
		public static void SelectGachaMenu(this Game _game, int _place)
		{
			_game.Tap("MenuDefault(Clone)#" + _place);
			_game.Player.RunUntil(() => Wiring.Field<object>(_game.Player.Find<GachaUIView>(), "currentContentInitializeCorutine") == null);
			_game.Player.RunFor(0.5f);
		}

		/// <summary>
		/// Taps the draw's cut-scene until it goes on to the results (as a player taps while it
		/// waits), and waits until the given number of results show.
		/// </summary>
		public static void SkipToResults(this Game _game, int _results = 1)
		{
			GachaUIView view = _game.Player.Find<GachaUIView>();
			UnityEngine.Transform grid = Wiring.Field<UnityEngine.Transform>(view, "gachaInputPanel").Find("ItemGrid");
			_game.Player.RunUntil(() => Wiring.Field<object>(view, "currentCutSceneIndex").ToString() == "WAIT");
			_game.Player.RunUntil(() => _game.Player.Call("GachaUIView.SkipGachaEffect").Length == 0 && Wiring.Field<object>(view, "currentCutSceneIndex").ToString() != "WAIT");
			_game.Player.RunUntil(() => grid.childCount == _results);
			_game.Player.RunFor(0.5f);
		}

		/// <summary>The gems the server holds for the player (free and paid).</summary>
		public static int ServerGems(this Game _game)
		{
			GameServer.Player player = _game.ServerPlayer();
			return player.GemFree + player.GemPaid;
		}
	}
}
