// Stands in for the game server's shop packets: 801 the merchant tabs with one shop's line-up, 802
// a shop's line-up, 803 a paid refresh of the line-up, 804 buying an article, 505 selling items
// for the shop's currency (redeem).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class ShopHandlers
	{
		public const int CONTENT_MANA = 1;
		public const int CONTENT_GEM = 2;
		public const int CONTENT_ITEM = 3;
		public const int CONTENT_TOKEN = 5;
		public const int CONTENT_EQUIPMENT = 8;

		/// <summary>A request the shop cannot do (unknown or locked shop, an article no longer offered or bought).</summary>
		public const int STATE_FAILED = 2;
		public const int STATE_NOT_ENOUGH_MANA = 205;
		public const int STATE_NOT_ENOUGH_GEM = 208;
		public const int STATE_NOT_ENOUGH_TOKEN = 903;

		/// <summary>The article would go over the item's limit.</summary>
		public const int STATE_ITEM_LIMIT = 805;

		/// <summary>The equipment box is full.</summary>
		public const int STATE_EQUIPMENT_LIMIT = 806;

		/// <summary>Item category of soul stones: they sell for soul medals, the others for mana.</summary>
		private const int CATEGORY_SOUL = 4;

		/// <summary>801 {shop_id} -> {tab: JSON list of the open shops, shop, assort: that shop and its line-up when it is open to the player}</summary>
		[Packet(801)]
		private static Dictionary<string, object> ShopTab(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			ShopCatalog catalog = ShopCatalog.Of(_session.World);
			Dictionary<string, object> reply = new Dictionary<string, object> {
				{ "tab", Json.Serialize(catalog.Shops.Where(s => s.IsOpen(now)).Select(s => ShopRow(_session.Player, s, now)).ToList()) },
			};
			ShopDefinition shop = catalog.Find(_request.GetInt("shop_id"));
			if (IsVisitable(_session.Player, shop, now)) {
				AddShop(reply, _session, shop, now);
			}
			return reply;
		}

		/// <summary>802 {shop_id} -> {shop, assort}; 2 for a shop the player cannot visit.</summary>
		[Packet(802)]
		private static Dictionary<string, object> ShopInfo(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			ShopDefinition shop = ShopCatalog.Of(_session.World).Find(_request.GetInt("shop_id"));
			if (!IsVisitable(_session.Player, shop, now)) {
				return State(STATE_FAILED);
			}
			Dictionary<string, object> reply = new Dictionary<string, object>();
			AddShop(reply, _session, shop, now);
			return reply;
		}

		/// <summary>803 {shop_id} -> {shop, assort, player, tokens}: a new line-up for the shop's reset price; 205, 208, 903 when it cannot be paid.</summary>
		[Packet(803)]
		private static Dictionary<string, object> ShopReset(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			Player player = _session.Player;
			ShopDefinition shop = ShopCatalog.Of(_session.World).Find(_request.GetInt("shop_id"));
			if (!IsVisitable(player, shop, now) || shop.ResetContentType == 0) {
				return State(STATE_FAILED);
			}
			int shortage = Pay(player, shop.ResetContentType, shop.ResetContentId, shop.ResetContentAmount);
			if (shortage != 0) {
				return State(shortage);
			}
			ShopLineup old = LineupOf(_session, shop, now);
			player.ShopLineups[shop.ShopId] = ShopCatalog.Of(_session.World).NewLineup(shop, old.DateNo + 1, now, _session.Account.TimeZone);
			Dictionary<string, object> reply = Paid(player, shop.ResetContentType, shop.ResetContentId);
			AddShop(reply, _session, shop, now);
			return reply;
		}

		/// <summary>
		/// 804 {shop_id, date_no, sort} -> {player, items or equipments, tokens}: buys an article of
		/// the current line-up; 2 when it is not offered (any more) or bought, 205, 208, 903 when it
		/// cannot be paid, 805 over the item's limit, 806 with a full equipment box.
		/// </summary>
		[Packet(804)]
		private static Dictionary<string, object> ShopBuy(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			Player player = _session.Player;
			ShopDefinition shop = ShopCatalog.Of(_session.World).Find(_request.GetInt("shop_id"));
			if (!IsVisitable(player, shop, now)) {
				return State(STATE_FAILED);
			}
			ShopLineup lineup = LineupOf(_session, shop, now);
			int sort = _request.GetInt("sort");
			if (lineup.DateNo != _request.GetInt("date_no") || sort < 1 || lineup.Articles.Count < sort || lineup.BoughtSorts.Contains(sort)) {
				return State(STATE_FAILED);
			}
			ShopGoods article = lineup.Articles[sort - 1];
			if (article.ContentType == CONTENT_EQUIPMENT && player.EquipmentMax <= player.Equipments.Count) {
				return State(STATE_EQUIPMENT_LIMIT);
			}
			// The article is given first (an item over its limit is refused), and taken back when it cannot be paid.
			if (article.ContentType == CONTENT_ITEM && !player.AddItem(article.ContentId, article.ContentAmount)) {
				return State(STATE_ITEM_LIMIT);
			}
			int shortage = Pay(player, article.SellContentType, article.SellContentId, article.SellContentAmount);
			if (shortage != 0) {
				if (article.ContentType == CONTENT_ITEM) {
					player.AddItem(article.ContentId, -article.ContentAmount);
				}
				return State(shortage);
			}
			lineup.BoughtSorts.Add(sort);

			Dictionary<string, object> reply = Paid(player, article.SellContentType, article.SellContentId);
			if (article.ContentType == CONTENT_EQUIPMENT) {
				EquipmentState equipment = player.AddEquipment(article.ContentId);
				reply["equipments"] = CharacterRows.EquipmentsJson(player, new[] { equipment.SequenceId });
			}
			else if (article.ContentType == CONTENT_ITEM) {
				reply["items"] = CharacterRows.ItemsJson(player, new[] { article.ContentId });
			}
			return reply;
		}

		/// <summary>
		/// 505 {item_ids: {item id: amount}} -> {items, player, tokens}: sells the items, soul stones
		/// for their convert_token_amount in soul medals each, the others for their sell_price in
		/// mana each; 2 (and nothing sold) when fewer are held.
		/// </summary>
		[Packet(505)]
		private static Dictionary<string, object> SellItemsByIds(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			Dictionary<int, int> sold = new Dictionary<int, int>();
			Dictionary<string, object> itemIds = _request.ContainsKey("item_ids") ? _request["item_ids"] as Dictionary<string, object> : null;
			foreach (KeyValuePair<string, object> pair in itemIds ?? new Dictionary<string, object>()) {
				sold[int.Parse(pair.Key)] = Convert.ToInt32(pair.Value);
			}
			if (sold.Count == 0 || sold.Any(s => s.Value <= 0 || player.Catalog.Item(s.Key) == null || player.ItemAmount(s.Key) < s.Value)) {
				return State(STATE_FAILED);
			}
			foreach (KeyValuePair<int, int> item in sold) {
				Dictionary<string, object> row = player.Catalog.Item(item.Key);
				player.AddItem(item.Key, -item.Value);
				if (CharacterCatalog.Int(row, "item_type") == CATEGORY_SOUL) {
					player.AddToken(InventoryHandlers.SOUL_MEDAL, CharacterCatalog.Int(row, "convert_token_amount") * item.Value);
				}
				else {
					player.Mana += CharacterCatalog.Int(row, "sell_price") * item.Value;
				}
			}
			return new Dictionary<string, object> {
				{ "items", CharacterRows.ItemsJson(player, sold.Keys) },
				{ "player", PlayerHandlers.PlayerJson(player) },
				{ "tokens", InventoryHandlers.TokensJson(player, player.Tokens.Keys.OrderBy(id => id)) },
			};
		}

		/// <summary>
		/// Now and then (the player's WanderingMerchantChance) the wandering shop comes to a player
		/// who spent stamina: it stays its AppearSeconds with a new line-up, and the reply's
		/// shop_info (JSON {shop_id, character_name, remain_time}) tells the client.
		/// </summary>
		internal static void Wander(Session _session, Dictionary<string, object> _reply)
		{
			DateTime now = DateTime.UtcNow;
			Player player = _session.Player;
			ShopCatalog catalog = ShopCatalog.Of(_session.World);
			ShopDefinition shop = catalog.Shops.FirstOrDefault(s => s.AppearSeconds > 0);
			if (shop == null || player.Level < shop.PlayerLevelLimitations || catalog.Random.NextDouble() >= player.WanderingMerchantChance) {
				return;
			}
			ShopLineup old;
			player.ShopLineups.TryGetValue(shop.ShopId, out old);
			player.ShopLineups[shop.ShopId] = catalog.NewLineup(shop, old == null ? 1 : old.DateNo + 1, now, _session.Account.TimeZone);
			player.WanderingShopsUntil[shop.ShopId] = now.AddSeconds(shop.AppearSeconds);
			_reply["shop_info"] = Json.Serialize(new Dictionary<string, object> {
				{ "shop_id", shop.ShopId },
				{ "character_name", shop.Display.GetString("character_name") },
				{ "remain_time", shop.AppearSeconds },
			});
		}

		private static bool IsVisitable(Player _player, ShopDefinition _shop, DateTime _now)
		{
			return _shop != null && _shop.IsOpen(_now) && !_shop.IsLockedFor(_player, _now);
		}

		/// <summary>The player's line-up of the shop, renewed when its restock time has come.</summary>
		private static ShopLineup LineupOf(Session _session, ShopDefinition _shop, DateTime _now)
		{
			ShopLineup lineup;
			if (!_session.Player.ShopLineups.TryGetValue(_shop.ShopId, out lineup) || (lineup.NextUpdateAt != null && lineup.NextUpdateAt.Value <= _now)) {
				lineup = ShopCatalog.Of(_session.World).NewLineup(_shop, lineup == null ? 1 : lineup.DateNo + 1, _now, _session.Account.TimeZone);
				_session.Player.ShopLineups[_shop.ShopId] = lineup;
			}
			return lineup;
		}

		/// <summary>Takes the price; 0 when paid, else the state of the shortage (nothing is taken).</summary>
		private static int Pay(Player _player, int _contentType, int _contentId, int _amount)
		{
			switch (_contentType) {
			case CONTENT_MANA:
				if (_player.Mana < _amount) {
					return STATE_NOT_ENOUGH_MANA;
				}
				_player.Mana -= _amount;
				return 0;
			case CONTENT_GEM:
				if (_player.GemFree + _player.GemPaid < _amount) {
					return STATE_NOT_ENOUGH_GEM;
				}
				GachaHandlers.SpendGems(_player, _amount);
				return 0;
			case CONTENT_TOKEN:
				return _player.AddToken(_contentId, -_amount) ? 0 : STATE_NOT_ENOUGH_TOKEN;
			default:
				return STATE_FAILED;
			}
		}

		/// <summary>The reply keys of what a payment changed: the player, and the token when one was paid.</summary>
		private static Dictionary<string, object> Paid(Player _player, int _contentType, int _contentId)
		{
			Dictionary<string, object> reply = new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(_player) } };
			if (_contentType == CONTENT_TOKEN) {
				reply["tokens"] = InventoryHandlers.TokensJson(_player, new[] { _contentId });
			}
			return reply;
		}

		private static void AddShop(Dictionary<string, object> _reply, Session _session, ShopDefinition _shop, DateTime _now)
		{
			ShopLineup lineup = LineupOf(_session, _shop, _now);
			_reply["shop"] = Json.Serialize(ShopRow(_session.Player, _shop, _now));
			List<object> assort = new List<object>();
			for (int i = 0; i < lineup.Articles.Count; i++) {
				ShopGoods article = lineup.Articles[i];
				Dictionary<string, object> equipment = article.ContentType == CONTENT_EQUIPMENT ? _session.Player.Catalog.Equipment(article.ContentId) : null;
				assort.Add(new Dictionary<string, object> {
					{ "date_no", lineup.DateNo },
					{ "sort", i + 1 },
					{ "content_type", article.ContentType },
					{ "content_id", article.ContentId },
					{ "content_amount", article.ContentAmount },
					{ "sell_content_type", article.SellContentType },
					{ "sell_content_id", article.SellContentId },
					{ "sell_content_amount", article.SellContentAmount },
					{ "discount_rate", article.DiscountRate },
					{ "equipment_type", CharacterCatalog.Int(equipment, "equipment_type") },
					{ "star", CharacterCatalog.Int(equipment, "star") },
					{ "is_bought", lineup.BoughtSorts.Contains(i + 1) ? 1 : 0 },
					{ "is_feature", article.IsFeature ? 1 : 0 },
				});
			}
			_reply["assort"] = Json.Serialize(assort);
		}

		/// <summary>A shop as the client's ShopData reads it.</summary>
		private static Dictionary<string, object> ShopRow(Player _player, ShopDefinition _shop, DateTime _now)
		{
			Dictionary<string, object> display = _shop.Display;
			Dictionary<string, object> row = new Dictionary<string, object> {
				{ "shop_id", _shop.ShopId },
				{ "icon_name", display.GetString("icon_name") },
				{ "character_name", display.GetString("character_name") },
				{ "serif_id", display.GetInt("serif_id") },
				{ "is_lock", _shop.IsLockedFor(_player, _now) ? 1 : 0 },
				{ "player_level_limitations", _shop.PlayerLevelLimitations },
				{ "permanent_player_level", 0 },
				{ "sell_content_type", display.GetInt("sell_content_type") },
				{ "sell_content_id", display.GetInt("sell_content_id") },
				{ "reset_content_type", _shop.ResetContentType },
				{ "reset_content_id", _shop.ResetContentId },
				{ "reset_content_amount", _shop.ResetContentAmount },
			};
			DateTime? closeAt = _shop.CloseAtFor(_player, _now);
			if (closeAt != null) {
				row["remain_time"] = Math.Max(0, (int)Math.Ceiling((closeAt.Value - _now).TotalSeconds));
			}
			ShopLineup lineup;
			if (_player.ShopLineups.TryGetValue(_shop.ShopId, out lineup) && lineup.NextUpdateAt != null) {
				row["next_update_remain_time"] = Math.Max(1, (int)Math.Ceiling((lineup.NextUpdateAt.Value - _now).TotalSeconds));
			}
			return row;
		}

		private static Dictionary<string, object> State(int _stateCode)
		{
			return new Dictionary<string, object> { { "state_code", _stateCode } };
		}
	}
}
