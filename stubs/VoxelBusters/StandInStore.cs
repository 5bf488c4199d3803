// The billing stand-in's own settings and records (not a VoxelBusters type): the store prices the
// game's products from its own list, answers unpaid unless a test sets CompletePurchases, signs the
// receipts of completed purchases with a key of the running process, and records what the game asked for.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace VoxelBusters.NativePlugins.StandIn
{
	public static class StandInStore
	{
		/// <summary>The store's signing key: made anew by each process, never written anywhere.</summary>
		private static readonly RSA key = RSA.Create(2048);

		/// <summary>The public half of the store's key (PEM): a game server given it accepts the store's receipts.</summary>
		public static string PublicKey
		{
			get { return key.ExportSubjectPublicKeyInfoPem(); }
		}

		/// <summary>Off by default: BuyProduct reports a failed (cancelled) transaction. A test may set it to complete purchases.</summary>
		public static bool CompletePurchases;

		/// <summary>The currency of every price.</summary>
		public static string CurrencyCode = "JPY";

		/// <summary>The store's own price list: the game's products as the store sells them.</summary>
		private static readonly Dictionary<string, float> listPrices = new Dictionary<string, float>
		{
			{ "monthly_01", 480 }, { "gem_01", 120 }, { "gem_02", 600 }, { "gem_03", 1200 },
		};

		/// <summary>Prices by product id (a product not listed costs 0): the list prices unless a test sets others.</summary>
		public static readonly Dictionary<string, float> Prices = new Dictionary<string, float>(listPrices);

		/// <summary>The products the game asked the store about, by id.</summary>
		public static readonly Dictionary<string, BillingProduct> Products = new Dictionary<string, BillingProduct>();

		/// <summary>Every product id BuyProduct was called with, in order.</summary>
		public static readonly List<string> PurchaseRequests = new List<string>();

		/// <summary>Every transaction the store reported for BuyProduct (failed or purchased), in order.</summary>
		public static readonly List<BillingTransaction> Transactions = new List<BillingTransaction>();

		/// <summary>The store's signature of a receipt (RSA, SHA-256), in base64.</summary>
		internal static string Sign(string _receipt)
		{
			return Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(_receipt), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
		}

		/// <summary>Back to the first state: purchases off, the list prices, nothing asked or bought.</summary>
		public static void Reset()
		{
			CompletePurchases = false;
			CurrencyCode = "JPY";
			Prices.Clear();
			foreach (KeyValuePair<string, float> price in listPrices)
			{
				Prices[price.Key] = price.Value;
			}
			Products.Clear();
			PurchaseRequests.Clear();
			Transactions.Clear();
		}
	}
}
