using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One shop (one merchant tab) built from an entry of the "tab" list or from the "shop" object
	/// of the shop replies; its line-up comes from the "assort" list through AddShopItem. Later
	/// "shop" objects are merged in by UpdateByServerParameters, which only overwrites the keys
	/// they carry.
	/// </summary>
	/// <remarks>
	/// Keys: shop_id, icon_name, character_name, serif_id, is_lock, is_open, remain_time (seconds
	/// until a limited-time shop closes; absent for a shop that is always there),
	/// next_update_remain_time (seconds until the line-up renews; 0 or absent for none),
	/// player_level_limitations, permanent_player_level, sell_content_type, sell_content_id,
	/// reset_content_type, reset_content_id, reset_content_amount.
	/// </remarks>
	public class ShopData
	{
		/// <summary>Icon of a shop whose reply names none.</summary>
		private const string DEFAULT_ICON_NAME = "icon_shop_merchant";
		/// <summary>Assistant (standing picture and lines) of a shop whose reply names none.</summary>
		private const int DEFAULT_ASSISTANT_ID = 201006;

		public int shopId { get; protected set; }
		public string iconName { get; protected set; }
		public string characterName { get; protected set; }
		public int serifId { get; protected set; }
		public bool isLock { get; protected set; }
		public bool isOpen { get; protected set; }
		public int playerLevelLimitations { get; protected set; }
		public int permanentPlayerLevel { get; protected set; }
		public int sellContentType { get; protected set; }
		public int sellContentId { get; protected set; }
		public int resetContentType { get; protected set; }
		public int resetContentId { get; protected set; }
		public int resetContentAmount { get; protected set; }

		/// <summary>When a limited-time shop closes (UTC); DateTime.MaxValue for a permanent shop.</summary>
		public DateTime closeTime { get; protected set; }

		/// <summary>The line-up renews at nextUpdateTime.</summary>
		public bool isNextUpdate { get; protected set; }

		/// <summary>Local time of the next renewal of the line-up.</summary>
		public DateTime nextUpdateTime { get; protected set; }

		private bool hasCloseTime = false;
		private DateTime nextUpdateUtc;
		private List<ShopItem> items = new List<ShopItem>();

		/// <summary>
		/// Whole seconds until the line-up renews, 0 when it has none or it is due.
		/// </summary>
		public int nextUpdateRemainTime
		{
			get
			{
				if (!this.isNextUpdate)
				{
					return 0;
				}
				double seconds = (this.nextUpdateUtc - TimeUtil.UtcNow).TotalSeconds;
				return seconds <= 0 ? 0 : (int)Math.Ceiling(seconds);
			}
		}

		protected ShopData()
		{
			this.iconName = DEFAULT_ICON_NAME;
			this.characterName = DEFAULT_ASSISTANT_ID.ToString();
			this.serifId = DEFAULT_ASSISTANT_ID;
			this.isOpen = true;
			this.closeTime = DateTime.MaxValue;
		}

		public static ShopData Create(Dictionary<string, object> _params)
		{
			ShopData data = new ShopData();
			data.UpdateByServerParameters(_params);
			return data;
		}

		/// <summary>
		/// Overwrites the fields whose keys the reply carries.
		/// </summary>
		public void UpdateByServerParameters(Dictionary<string, object> _params)
		{
			if (_params.ContainsKey("shop_id")) this.shopId = _params["shop_id"].ToInt();
			if (_params.ContainsKey("icon_name") && _params["icon_name"] != null) this.iconName = _params["icon_name"].ToString();
			if (_params.ContainsKey("character_name") && _params["character_name"] != null) this.characterName = _params["character_name"].ToString();
			if (_params.ContainsKey("serif_id")) this.serifId = _params["serif_id"].ToInt();
			if (_params.ContainsKey("is_lock")) this.isLock = _params["is_lock"].ToInt() != 0;
			if (_params.ContainsKey("player_level_limitations")) this.playerLevelLimitations = _params["player_level_limitations"].ToInt();
			if (_params.ContainsKey("permanent_player_level")) this.permanentPlayerLevel = _params["permanent_player_level"].ToInt();
			if (_params.ContainsKey("sell_content_type")) this.sellContentType = _params["sell_content_type"].ToInt();
			if (_params.ContainsKey("sell_content_id")) this.sellContentId = _params["sell_content_id"].ToInt();
			if (_params.ContainsKey("reset_content_type")) this.resetContentType = _params["reset_content_type"].ToInt();
			if (_params.ContainsKey("reset_content_id")) this.resetContentId = _params["reset_content_id"].ToInt();
			if (_params.ContainsKey("reset_content_amount")) this.resetContentAmount = _params["reset_content_amount"].ToInt();

			if (_params.ContainsKey("remain_time"))
			{
				int remain = _params["remain_time"].ToInt();
				this.hasCloseTime = true;
				this.closeTime = TimeUtil.UtcNow.AddSeconds(Math.Max(0, remain));
				// A limited-time shop is open while time remains, unless the reply says otherwise.
				this.isOpen = 0 < remain;
			}
			if (_params.ContainsKey("is_open")) this.isOpen = _params["is_open"].ToInt() != 0;

			if (_params.ContainsKey("next_update_remain_time"))
			{
				int remain = _params["next_update_remain_time"].ToInt();
				this.isNextUpdate = 0 < remain;
				this.nextUpdateUtc = TimeUtil.UtcNow.AddSeconds(Math.Max(0, remain));
				this.nextUpdateTime = this.nextUpdateUtc.ToLocalTime();
			}
		}

		/// <summary>
		/// The shop is always there (it has no close time).
		/// </summary>
		public bool IsPermanent()
		{
			return !this.hasCloseTime;
		}

		public void ClearItems()
		{
			this.items.Clear();
		}

		public void AddShopItem(Dictionary<string, object> _params)
		{
			this.items.Add(new ShopItem(_params));
		}

		public List<ShopItem> GetAllItems()
		{
			return this.items;
		}
	}
}
