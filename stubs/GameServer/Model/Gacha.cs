// Stands in for the game server's gacha tables and each player's use of them: the categories, their
// gachas (price, draws, free rolls) and draw pools from Data/gacha.json, and the free-roll counters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>One gacha category (a banner): its gachas by button, what it shows, and when it closes.</summary>
	public sealed class GachaCategory
	{
		public int CategoryId { get; set; }

		public Dictionary<string, object> Display { get; set; }

		/// <summary>When the category closes (UTC); null for a category that is always open.</summary>
		public DateTime? CloseAt { get; set; }

		public List<GachaDefinition> Gachas { get; } = new List<GachaDefinition>();

		public bool IsOpen(DateTime _now)
		{
			return this.CloseAt == null || _now < this.CloseAt.Value;
		}
	}

	/// <summary>One gacha behind one button: what a roll costs, how many it draws, its free rolls and its pool.</summary>
	public sealed class GachaDefinition
	{
		public int ButtonId { get; set; }

		public int GachaId { get; set; }

		/// <summary>1 mana, 2 gems.</summary>
		public int ContentType { get; set; }

		public int ContentId { get; set; }

		public int ContentAmount { get; set; }

		public int RollingCount { get; set; }

		/// <summary>Free rolls a day (or in all, when IsLimitedFreeCount).</summary>
		public int FreeCount { get; set; }

		/// <summary>Seconds between two free rolls of the same day.</summary>
		public int FreeInterval { get; set; }

		public bool IsLimitedFreeCount { get; set; }

		public List<GachaPoolEntry> Pool { get; set; }

		public bool DrawsEquipment
		{
			get { return this.Pool.Any(e => e.ContentType == GachaCatalog.CONTENT_EQUIPMENT); }
		}
	}

	public sealed class GachaPoolEntry
	{
		public int ContentType { get; set; }

		public int ContentId { get; set; }

		public int ContentAmount { get; set; }

		public int Weight { get; set; }
	}

	/// <summary>A player's free rolls of one gacha.</summary>
	public sealed class GachaCounter
	{
		public int FreeUsed { get; set; }

		public DateTime LastFreeAt { get; set; }

		/// <summary>When the used free rolls count from zero again (the next day).</summary>
		public DateTime ResetAt { get; set; }
	}

	/// <summary>The world's gacha tables (Data/gacha.json), read once per world; a test may change them.</summary>
	public sealed class GachaCatalog
	{
		public const int CONTENT_MANA = 1;
		public const int CONTENT_GEM = 2;
		public const int CONTENT_ITEM = 3;
		public const int CONTENT_CHARACTER = 4;
		public const int CONTENT_EQUIPMENT = 8;

		public List<GachaCategory> Categories { get; } = new List<GachaCategory>();

		/// <summary>The draws' random numbers; a test may replace it to fix what is drawn.</summary>
		public Random Random { get; set; } = new Random();

		public static GachaCatalog Of(World _world)
		{
			return _world.ReadData("gacha.json", _data => Load(_data, _world.OpenedAt));
		}

		public GachaCategory FindCategory(int _categoryId)
		{
			return this.Categories.FirstOrDefault(c => c.CategoryId == _categoryId);
		}

		/// <summary>One draw from the pool, by weight.</summary>
		public GachaPoolEntry Draw(List<GachaPoolEntry> _pool)
		{
			int roll = this.Random.Next(_pool.Sum(e => e.Weight));
			foreach (GachaPoolEntry entry in _pool) {
				if (roll < entry.Weight) {
					return entry;
				}
				roll -= entry.Weight;
			}
			return _pool[_pool.Count - 1];
		}

		private static GachaCatalog Load(Dictionary<string, object> _data, DateTime _openedAt)
		{
			Dictionary<string, List<GachaPoolEntry>> pools = new Dictionary<string, List<GachaPoolEntry>>();
			foreach (KeyValuePair<string, object> pool in (Dictionary<string, object>)_data["pools"]) {
				pools[pool.Key] = ((List<object>)pool.Value).Cast<Dictionary<string, object>>().Select(e => new GachaPoolEntry {
					ContentType = e.GetInt("content_type"),
					ContentId = e.GetInt("content_id"),
					ContentAmount = e.GetInt("content_amount", 1),
					Weight = e.GetInt("weight"),
				}).ToList();
			}

			GachaCatalog catalog = new GachaCatalog();
			foreach (Dictionary<string, object> node in ((List<object>)_data["categories"]).Cast<Dictionary<string, object>>()) {
				int openSeconds = node.GetInt("open_seconds");
				GachaCategory category = new GachaCategory {
					CategoryId = node.GetInt("gacha_category_id"),
					Display = node,
					CloseAt = openSeconds > 0 ? _openedAt.AddSeconds(openSeconds) : (DateTime?)null,
				};
				foreach (Dictionary<string, object> gacha in ((List<object>)node["gachas"]).Cast<Dictionary<string, object>>()) {
					category.Gachas.Add(new GachaDefinition {
						ButtonId = gacha.GetInt("button_id"),
						GachaId = gacha.GetInt("gacha_id"),
						ContentType = gacha.GetInt("content_type"),
						ContentId = gacha.GetInt("content_id"),
						ContentAmount = gacha.GetInt("content_amount"),
						RollingCount = gacha.GetInt("rolling_count", 1),
						FreeCount = gacha.GetInt("free_count"),
						FreeInterval = gacha.GetInt("free_interval"),
						IsLimitedFreeCount = gacha.GetInt("is_limited_free_count") != 0,
						Pool = pools[gacha.GetString("pool")],
					});
				}
				catalog.Categories.Add(category);
			}
			return catalog;
		}
	}

	public sealed partial class Player
	{
		/// <summary>Free rolls used, by gacha id.</summary>
		public Dictionary<int, GachaCounter> GachaCounters { get; } = new Dictionary<int, GachaCounter>();

		/// <summary>The counter of a gacha as of now (a new day counts the free rolls from zero again).</summary>
		public GachaCounter GachaCounterOf(GachaDefinition _gacha, DateTime _now)
		{
			GachaCounter counter;
			if (!this.GachaCounters.TryGetValue(_gacha.GachaId, out counter)) {
				counter = new GachaCounter { ResetAt = _now.Date.AddDays(1) };
				this.GachaCounters[_gacha.GachaId] = counter;
			}
			if (!_gacha.IsLimitedFreeCount && counter.ResetAt <= _now) {
				counter.FreeUsed = 0;
				counter.ResetAt = _now.Date.AddDays(1);
			}
			return counter;
		}

		/// <summary>Seconds until the next free roll of the gacha is due (0: due now, or none left).</summary>
		public int NextFreeRemainSeconds(GachaDefinition _gacha, DateTime _now)
		{
			GachaCounter counter = this.GachaCounterOf(_gacha, _now);
			if (_gacha.FreeCount <= counter.FreeUsed || counter.FreeUsed == 0) {
				return 0;
			}
			return Math.Max(0, (int)Math.Ceiling((counter.LastFreeAt.AddSeconds(_gacha.FreeInterval) - _now).TotalSeconds));
		}

		/// <summary>A free roll of the gacha is left and due now.</summary>
		public bool IsFreeRollDue(GachaDefinition _gacha, DateTime _now)
		{
			return this.GachaCounterOf(_gacha, _now).FreeUsed < _gacha.FreeCount && this.NextFreeRemainSeconds(_gacha, _now) == 0;
		}
	}
}
