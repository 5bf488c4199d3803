using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One article of a shop line-up, built from one entry of the "assort" list that the shop
	/// replies carry. It names what is sold (content) and what it costs (sell content); date_no
	/// and sort identify it when it is bought.
	/// </summary>
	/// <remarks>
	/// Keys: date_no, sort, content_type, content_id, content_amount, sell_content_type,
	/// sell_content_id, sell_content_amount, discount_rate, equipment_type, star, is_bought,
	/// is_feature.
	/// </remarks>
	public class ShopItem
	{
		public int dateNo { get; protected set; }
		public int sort { get; protected set; }
		public int contentType { get; protected set; }
		public int contentId { get; protected set; }
		public int contentAmount { get; protected set; }
		public int sellContentType { get; protected set; }
		public int sellContentId { get; protected set; }
		public int sellContentAmount { get; protected set; }
		public int discountRate { get; protected set; }
		public int equipmentType { get; protected set; }
		public int star { get; protected set; }
		public bool isBought { get; protected set; }
		public bool isFeature { get; protected set; }

		public ShopItem(Dictionary<string, object> _params)
		{
			this.dateNo = GetInt(_params, "date_no");
			this.sort = GetInt(_params, "sort");
			this.contentType = GetInt(_params, "content_type");
			this.contentId = GetInt(_params, "content_id");
			this.contentAmount = GetInt(_params, "content_amount");
			this.sellContentType = GetInt(_params, "sell_content_type");
			this.sellContentId = GetInt(_params, "sell_content_id");
			this.sellContentAmount = GetInt(_params, "sell_content_amount");
			this.discountRate = GetInt(_params, "discount_rate");
			this.equipmentType = GetInt(_params, "equipment_type");
			this.star = GetInt(_params, "star");
			this.isBought = GetInt(_params, "is_bought") != 0;
			this.isFeature = GetInt(_params, "is_feature") != 0;
		}

		private static int GetInt(Dictionary<string, object> _params, string _key)
		{
			return _params.ContainsKey(_key) ? _params[_key].ToInt() : 0;
		}
	}
}
