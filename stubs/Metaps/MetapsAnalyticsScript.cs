// Stand-in for the Metaps analytics SDK's script: nothing is sent; the events and purchases the
// game tracks are recorded in Events and Purchases.
using System.Collections.Generic;

public static class MetapsAnalyticsScript
{
	/// <summary>Every TrackEvent call, in order.</summary>
	public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

	/// <summary>Every TrackPurchase call, in order.</summary>
	public static readonly List<TrackedPurchase> Purchases = new List<TrackedPurchase>();

	public static void TrackEvent(string _category, string _name)
	{
		Events.Add(new TrackedEvent(_category, _name));
	}

	public static void TrackPurchase(string _productId, double _price, string _currencyCode)
	{
		Purchases.Add(new TrackedPurchase(_productId, _price, _currencyCode));
	}

	public sealed class TrackedEvent
	{
		public readonly string Category;
		public readonly string Name;

		public TrackedEvent(string _category, string _name)
		{
			this.Category = _category;
			this.Name = _name;
		}
	}

	public sealed class TrackedPurchase
	{
		public readonly string ProductId;
		public readonly double Price;
		public readonly string CurrencyCode;

		public TrackedPurchase(string _productId, double _price, string _currencyCode)
		{
			this.ProductId = _productId;
			this.Price = _price;
			this.CurrencyCode = _currencyCode;
		}
	}
}
