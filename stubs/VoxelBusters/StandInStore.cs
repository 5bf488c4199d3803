// The billing stand-in's own settings and records (not a VoxelBusters type): the store answers
// unpaid unless a test sets CompletePurchases, and it records what the game asked for.
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins.StandIn
{
	public static class StandInStore
	{
		/// <summary>The TransactionReceipt of a completed purchase: the stand-in store does not sign.</summary>
		public const string Signature = "unsigned-stand-in-store";

		/// <summary>Off by default: BuyProduct reports a failed (cancelled) transaction. A test may set it to complete purchases.</summary>
		public static bool CompletePurchases;

		/// <summary>The currency of every price.</summary>
		public static string CurrencyCode = "JPY";

		/// <summary>Prices by product id (a product not listed costs 0).</summary>
		public static readonly Dictionary<string, float> Prices = new Dictionary<string, float>();

		/// <summary>The products the game asked the store about, by id.</summary>
		public static readonly Dictionary<string, BillingProduct> Products = new Dictionary<string, BillingProduct>();

		/// <summary>Every product id BuyProduct was called with, in order.</summary>
		public static readonly List<string> PurchaseRequests = new List<string>();

		/// <summary>Every transaction the store reported for BuyProduct (failed or purchased), in order.</summary>
		public static readonly List<BillingTransaction> Transactions = new List<BillingTransaction>();

		/// <summary>Back to the first state: purchases off, nothing asked or bought.</summary>
		public static void Reset()
		{
			CompletePurchases = false;
			CurrencyCode = "JPY";
			Prices.Clear();
			Products.Clear();
			PurchaseRequests.Clear();
			Transactions.Clear();
		}
	}
}
