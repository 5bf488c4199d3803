// Stands in for the game server's gem shop packets: 1001 the products, 1002 the start of a purchase,
// 1003 the store receipt's validation (the gems are given only for a valid receipt of a started
// purchase), 1004 the debug purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	internal static class GemShopHandlers
	{
		/// <summary>A product that is unknown or cannot be bought now, or a receipt that is not valid.</summary>
		public const int STATE_FAILED = 2;

		/// <summary>A request this server does not allow (the client's PacketConst.Responseerror.DENIED).</summary>
		public const int STATE_DENIED = 4;

		/// <summary>1001 {store_type} -> {purchases: native map by product id of the product rows}</summary>
		[Packet(1001)]
		private static Dictionary<string, object> ProductList(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			Player player = _session.Player;
			Dictionary<string, object> purchases = new Dictionary<string, object>();
			foreach (GemProduct product in GemCatalog.Of(_session.World).Products) {
				int bought;
				player.GemPurchases.TryGetValue(product.ProductId, out bought);
				Dictionary<string, object> row = new Dictionary<string, object> {
					{ "product_id", product.ProductId },
					{ "sort_no", product.SortNo },
					{ "gem", product.Gem },
					{ "bonus", product.Bonus },
					{ "first_bonus", bought == 0 ? product.FirstBonus : 0 },
					{ "monthly_card_period_day", product.MonthlyCardPeriodDay },
					{ "buy_state", player.CanBuy(product, now) ? 1 : 0 },
					{ "is_enable", product.IsEnable ? 1 : 0 },
				};
				if (product.IsMonthlyCard) {
					row["daily_reward_gem"] = product.DailyRewardGem;
					row["purchaseable_montly_card_second"] = player.SecondsUntilBuyable(product, now);
					row["monthly_card_remain_second"] = player.MonthlyCardRemainSeconds(now);
				}
				purchases[product.ProductId] = row;
			}
			return new Dictionary<string, object> { { "purchases", purchases } };
		}

		/// <summary>1002 {store_type, product_id} -> {product_id}: the purchase may go to the store; 2 for a product that cannot be bought now.</summary>
		[Packet(1002)]
		private static Dictionary<string, object> PurchaseStart(Session _session, Dictionary<string, object> _request)
		{
			GemProduct product = GemCatalog.Of(_session.World).Find(_request.GetString("product_id"));
			if (product == null || !_session.Player.CanBuy(product, DateTime.UtcNow)) {
				return Failed("the product cannot be bought now");
			}
			_session.Player.PendingPurchases.Add(product.ProductId);
			return new Dictionary<string, object> { { "product_id", product.ProductId } };
		}

		/// <summary>
		/// 1003 {store_type, receipt, signature} -> {player}: the receipt is valid when the signature
		/// is the store's (ServerSettings.StorePublicKey verifies it), it is the purchased state of an
		/// order not taken before, of this app, and of a product the player started to buy; then the
		/// product gives its gems. 2 otherwise.
		/// </summary>
		[Packet(1003)]
		private static Dictionary<string, object> PurchaseValidate(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			GemCatalog catalog = GemCatalog.Of(_session.World);
			if (!IsSignedByStore(_session.Settings.StorePublicKey, _request.GetString("receipt") ?? string.Empty, _request.GetString("signature") ?? string.Empty)) {
				return Failed("the receipt is not signed by the store");
			}
			string orderId;
			string productId;
			try {
				using (JsonDocument receipt = JsonDocument.Parse(_request.GetString("receipt") ?? string.Empty)) {
					JsonElement root = receipt.RootElement;
					orderId = root.GetProperty("orderId").GetString();
					productId = root.GetProperty("productId").GetString();
					if (root.GetProperty("packageName").GetString() != catalog.PackageName
						|| root.GetProperty("purchaseState").GetInt32() != 0
						|| root.GetProperty("purchaseToken").GetString() != orderId) {
						return Failed("the receipt is not a purchase of this app");
					}
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException) {
				return Failed("the receipt cannot be read");
			}
			GemProduct product = catalog.Find(productId);
			if (string.IsNullOrEmpty(orderId) || player.ConsumedOrders.Contains(orderId)) {
				return Failed("the order was taken already");
			}
			if (product == null || !player.PendingPurchases.Remove(productId)) {
				return Failed("no purchase of the product was started");
			}
			player.ConsumedOrders.Add(orderId);
			player.GiveProduct(product, DateTime.UtcNow);
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(player) } };
		}

		/// <summary>
		/// 1004 {player_id, product_id} -> {player}: a debug purchase gives the product without the
		/// store; 4 (denied) unless ServerSettings.AllowDebugPurchases, 2 for another player or a
		/// product that cannot be bought now.
		/// </summary>
		[Packet(1004)]
		private static Dictionary<string, object> DebugPurchase(Session _session, Dictionary<string, object> _request)
		{
			if (!_session.Settings.AllowDebugPurchases) {
				return new Dictionary<string, object> { { "state_code", STATE_DENIED }, { "error", "debug purchases are not allowed" } };
			}
			DateTime now = DateTime.UtcNow;
			GemProduct product = GemCatalog.Of(_session.World).Find(_request.GetString("product_id"));
			if (_request.GetString("player_id") != _session.Player.PlayerId.ToString() || product == null || !_session.Player.CanBuy(product, now)) {
				return Failed("the product cannot be bought now");
			}
			_session.Player.GiveProduct(product, now);
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(_session.Player) } };
		}

		/// <summary>The signature is the store's of the receipt (RSA, SHA-256, base64); never without the store's key.</summary>
		private static bool IsSignedByStore(string _publicKey, string _receipt, string _signature)
		{
			if (string.IsNullOrEmpty(_publicKey)) {
				return false;
			}
			using (RSA store = RSA.Create()) {
				store.ImportFromPem(_publicKey);
				try {
					return store.VerifyData(Encoding.UTF8.GetBytes(_receipt), Convert.FromBase64String(_signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				}
				catch (FormatException) {
					return false;
				}
			}
		}

		private static Dictionary<string, object> Failed(string _error)
		{
			return new Dictionary<string, object> { { "state_code", STATE_FAILED }, { "error", _error } };
		}
	}
}
