// Stands in for the game server's shops: the merchants and their goods (Data/shops.json), and each
// player's line-up of a shop (what is offered now, what was bought, when it restocks).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>One article a shop can offer: what is sold and what it costs.</summary>
	public sealed class ShopGoods
	{
		public int ContentType { get; set; }

		public int ContentId { get; set; }

		public int ContentAmount { get; set; }

		/// <summary>1 mana, 2 gems, 5 a token (SellContentId).</summary>
		public int SellContentType { get; set; }

		public int SellContentId { get; set; }

		public int SellContentAmount { get; set; }

		public int DiscountRate { get; set; }

		public bool IsFeature { get; set; }
	}

	/// <summary>One merchant of Data/shops.json.</summary>
	public sealed class ShopDefinition
	{
		public int ShopId { get; set; }

		/// <summary>The values the client shows as they are (icon, assistant, currencies, limits).</summary>
		public Dictionary<string, object> Display { get; set; }

		public int PlayerLevelLimitations { get; set; }

		/// <summary>Seconds a wandering shop stays once it has come to a player (ShopHandlers.Wander); 0 for a shop that does not wander.</summary>
		public int AppearSeconds { get; set; }

		/// <summary>The line-up renews by itself at the restock hours.</summary>
		public bool Restocks { get; set; }

		/// <summary>When a limited-time shop closes (UTC); null for a shop that is always there.</summary>
		public DateTime? CloseAt { get; set; }

		public int ResetContentType { get; set; }

		public int ResetContentId { get; set; }

		public int ResetContentAmount { get; set; }

		public int Slots { get; set; }

		public List<ShopGoods> Goods { get; set; }

		/// <summary>Under the shop's level, or a wandering shop that is not with the player now.</summary>
		public bool IsLockedFor(Player _player, DateTime _now)
		{
			return _player.Level < this.PlayerLevelLimitations || (this.AppearSeconds > 0 && this.CloseAtFor(_player, _now) == null);
		}

		/// <summary>When the shop closes to the player (UTC): a wandering shop's time with the player while it stays, else the shop's own; null when none.</summary>
		public DateTime? CloseAtFor(Player _player, DateTime _now)
		{
			DateTime until;
			if (this.AppearSeconds > 0) {
				return _player.WanderingShopsUntil.TryGetValue(this.ShopId, out until) && _now < until ? until : (DateTime?)null;
			}
			return this.CloseAt;
		}

		public bool IsOpen(DateTime _now)
		{
			return this.CloseAt == null || _now < this.CloseAt.Value;
		}
	}

	/// <summary>A player's current line-up of one shop.</summary>
	public sealed class ShopLineup
	{
		/// <summary>The number of this line-up (it identifies an article with its sort).</summary>
		public int DateNo { get; set; }

		/// <summary>The articles by sort (1-based slot).</summary>
		public List<ShopGoods> Articles { get; set; } = new List<ShopGoods>();

		public HashSet<int> BoughtSorts { get; } = new HashSet<int>();

		/// <summary>When the line-up renews by itself (UTC); null when it does not.</summary>
		public DateTime? NextUpdateAt { get; set; }
	}

	/// <summary>The world's shops (Data/shops.json), read once per world; a test may change them.</summary>
	public sealed class ShopCatalog
	{
		public List<ShopDefinition> Shops { get; } = new List<ShopDefinition>();

		/// <summary>Local hours (of the account's time zone) at which restocking shops renew.</summary>
		public List<int> RestockHours { get; } = new List<int>();

		public Dictionary<int, int> NewPlayerTokens { get; } = new Dictionary<int, int>();

		/// <summary>The line-ups' random numbers; a test may replace it.</summary>
		public Random Random { get; set; } = new Random();

		public static ShopCatalog Of(World _world)
		{
			return _world.ReadData("shops.json", _data => Load(_data, _world.OpenedAt));
		}

		public ShopDefinition Find(int _shopId)
		{
			return this.Shops.FirstOrDefault(s => s.ShopId == _shopId);
		}

		/// <summary>The first restock time after _now in the time zone (UTC when the zone is unknown).</summary>
		public DateTime NextRestock(DateTime _now, string _timeZone)
		{
			TimeZoneInfo zone = TimeZoneInfo.Utc;
			try {
				zone = TimeZoneInfo.FindSystemTimeZoneById(_timeZone);
			}
			catch (Exception e) when (e is TimeZoneNotFoundException || e is InvalidTimeZoneException || e is ArgumentException) {
			}
			DateTime local = TimeZoneInfo.ConvertTimeFromUtc(_now, zone);
			for (int day = 0; day < 2; day++) {
				foreach (int hour in this.RestockHours) {
					DateTime candidate = local.Date.AddDays(day).AddHours(hour);
					if (local < candidate) {
						return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(candidate, DateTimeKind.Unspecified), zone);
					}
				}
			}
			return _now.AddDays(1);
		}

		/// <summary>A new line-up: every article when the goods fit the slots, else a random choice of them.</summary>
		public ShopLineup NewLineup(ShopDefinition _shop, int _dateNo, DateTime _now, string _timeZone)
		{
			List<ShopGoods> goods = _shop.Goods.Count <= _shop.Slots
				? _shop.Goods.ToList()
				: _shop.Goods.OrderBy(g => this.Random.Next()).Take(_shop.Slots).ToList();
			return new ShopLineup {
				DateNo = _dateNo,
				Articles = goods,
				NextUpdateAt = _shop.Restocks ? this.NextRestock(_now, _timeZone) : (DateTime?)null,
			};
		}

		private static ShopCatalog Load(Dictionary<string, object> _data, DateTime _openedAt)
		{
			ShopCatalog catalog = new ShopCatalog();
			catalog.RestockHours.AddRange(((List<object>)_data["restock_hours"]).Select(h => Convert.ToInt32(h)));
			foreach (KeyValuePair<string, object> token in (Dictionary<string, object>)_data["new_player_tokens"]) {
				catalog.NewPlayerTokens[int.Parse(token.Key)] = Convert.ToInt32(token.Value);
			}
			foreach (Dictionary<string, object> node in ((List<object>)_data["shops"]).Cast<Dictionary<string, object>>()) {
				int openSeconds = node.GetInt("open_seconds");
				catalog.Shops.Add(new ShopDefinition {
					ShopId = node.GetInt("shop_id"),
					Display = node,
					PlayerLevelLimitations = node.GetInt("player_level_limitations"),
					AppearSeconds = node.GetInt("appear_seconds"),
					Restocks = node.ContainsKey("restocks") && (bool)node["restocks"],
					CloseAt = openSeconds > 0 ? _openedAt.AddSeconds(openSeconds) : (DateTime?)null,
					ResetContentType = node.GetInt("reset_content_type"),
					ResetContentId = node.GetInt("reset_content_id"),
					ResetContentAmount = node.GetInt("reset_content_amount"),
					Slots = node.GetInt("slots"),
					Goods = ((List<object>)node["goods"]).Cast<Dictionary<string, object>>().Select(g => new ShopGoods {
						ContentType = g.GetInt("content_type"),
						ContentId = g.GetInt("content_id"),
						ContentAmount = g.GetInt("content_amount", 1),
						SellContentType = g.GetInt("sell_content_type"),
						SellContentId = g.GetInt("sell_content_id"),
						SellContentAmount = g.GetInt("sell_content_amount"),
						DiscountRate = g.GetInt("discount_rate"),
						IsFeature = g.GetInt("is_feature") != 0,
					}).ToList(),
				});
			}
			return catalog;
		}
	}

	public sealed partial class Player
	{
		/// <summary>The current line-up of each shop visited, by shop id.</summary>
		public Dictionary<int, ShopLineup> ShopLineups { get; } = new Dictionary<int, ShopLineup>();

		/// <summary>Until when (UTC) each wandering shop that came to the player stays, by shop id.</summary>
		public Dictionary<int, DateTime> WanderingShopsUntil { get; } = new Dictionary<int, DateTime>();

		/// <summary>The chance (0 to 1) that a wandering shop comes when a quest won or a sweep spends stamina (from the seed).</summary>
		public double WanderingMerchantChance { get; set; }

		/// <summary>The medals a new player starts with (friend points), through the token model.</summary>
		[NewPlayer]
		private static void SetUpShopTokens(World _world, Player _player)
		{
			foreach (KeyValuePair<int, int> token in ShopCatalog.Of(_world).NewPlayerTokens) {
				_player.AddToken(token.Key, token.Value);
			}
		}
	}
}
