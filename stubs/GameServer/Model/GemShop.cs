// Stands in for the game server's gem shop: the store products and the gems each gives
// (Data/gem_products.json), and each player's purchases (started, validated, first bonuses taken,
// monthly card).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>One product of the store and what it gives.</summary>
	public sealed class GemProduct
	{
		public string ProductId { get; set; }

		public int SortNo { get; set; }

		public int Gem { get; set; }

		public int Bonus { get; set; }

		/// <summary>Extra gems of the player's first purchase of this product.</summary>
		public int FirstBonus { get; set; }

		/// <summary>Days a monthly card lasts; 0 for plain gems.</summary>
		public int MonthlyCardPeriodDay { get; set; }

		public int DailyRewardGem { get; set; }

		/// <summary>How many days before its end a monthly card can be bought again.</summary>
		public int ExtendableDays { get; set; }

		public bool IsEnable { get; set; }

		public bool IsMonthlyCard
		{
			get { return this.MonthlyCardPeriodDay > 0; }
		}
	}

	/// <summary>The world's products (Data/gem_products.json), read once per world; a test may change them.</summary>
	public sealed class GemCatalog
	{
		/// <summary>The app's package name, which a receipt must name.</summary>
		public string PackageName { get; set; }

		public List<GemProduct> Products { get; } = new List<GemProduct>();

		public static GemCatalog Of(World _world)
		{
			return _world.ReadData("gem_products.json", Load);
		}

		public GemProduct Find(string _productId)
		{
			return this.Products.FirstOrDefault(p => p.ProductId == _productId);
		}

		private static GemCatalog Load(Dictionary<string, object> _data)
		{
			GemCatalog catalog = new GemCatalog { PackageName = _data.GetString("package_name") };
			foreach (Dictionary<string, object> row in ((List<object>)_data["products"]).Cast<Dictionary<string, object>>()) {
				catalog.Products.Add(new GemProduct {
					ProductId = row.GetString("product_id"),
					SortNo = row.GetInt("sort_no"),
					Gem = row.GetInt("gem"),
					Bonus = row.GetInt("bonus"),
					FirstBonus = row.GetInt("first_bonus"),
					MonthlyCardPeriodDay = row.GetInt("monthly_card_period_day"),
					DailyRewardGem = row.GetInt("daily_reward_gem"),
					ExtendableDays = row.GetInt("extendable_days"),
					IsEnable = row.GetInt("is_enable", 1) != 0,
				});
			}
			return catalog;
		}
	}

	public sealed partial class Player
	{
		/// <summary>Products the player started to buy (1002) and whose receipt has not come yet, oldest first.</summary>
		public List<string> PendingPurchases { get; } = new List<string>();

		/// <summary>Validated purchases by product id: how many.</summary>
		public Dictionary<string, int> GemPurchases { get; } = new Dictionary<string, int>();

		/// <summary>Order ids of the receipts already taken (a receipt gives its gems once).</summary>
		public HashSet<string> ConsumedOrders { get; } = new HashSet<string>();

		/// <summary>When the player's monthly card ends (UTC); null when none was bought.</summary>
		public DateTime? MonthlyCardUntil { get; set; }

		/// <summary>Seconds the monthly card has left (0 when none runs).</summary>
		public long MonthlyCardRemainSeconds(DateTime _now)
		{
			return this.MonthlyCardUntil == null ? 0 : Math.Max(0, (long)Math.Ceiling((this.MonthlyCardUntil.Value - _now).TotalSeconds));
		}

		/// <summary>The product can be bought now (a running monthly card only near its end).</summary>
		public bool CanBuy(GemProduct _product, DateTime _now)
		{
			return _product.IsEnable && this.SecondsUntilBuyable(_product, _now) == 0;
		}

		/// <summary>Seconds until a running monthly card comes near enough to its end to be bought again (0 for anything else).</summary>
		public long SecondsUntilBuyable(GemProduct _product, DateTime _now)
		{
			return _product.IsMonthlyCard ? Math.Max(0, this.MonthlyCardRemainSeconds(_now) - _product.ExtendableDays * 86400L) : 0;
		}

		/// <summary>Gives what a bought product gives: its paid gems (with the first purchase's bonus), or a monthly card's time.</summary>
		public void GiveProduct(GemProduct _product, DateTime _now)
		{
			int bought;
			this.GemPurchases.TryGetValue(_product.ProductId, out bought);
			this.GemPaid += _product.Gem + _product.Bonus + (bought == 0 ? _product.FirstBonus : 0);
			if (_product.IsMonthlyCard) {
				DateTime from = this.MonthlyCardUntil != null && _now < this.MonthlyCardUntil.Value ? this.MonthlyCardUntil.Value : _now;
				this.MonthlyCardUntil = from.AddDays(_product.MonthlyCardPeriodDay);
			}
			this.GemPurchases[_product.ProductId] = bought + 1;
		}
	}
}
