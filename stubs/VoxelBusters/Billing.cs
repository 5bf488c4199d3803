// Stand-in for VoxelBusters Cross Platform Native Plugins' billing feature (NPBinding.Billing):
// the store answers on the next frame. It answers unpaid: a purchase is not completed (a failed
// transaction is reported) unless a test sets StandInStore.CompletePurchases. Receipts stay checked
// by the game server.
using System;
using System.Collections.Generic;
using System.Globalization;
using VoxelBusters.NativePlugins.StandIn;

namespace VoxelBusters.NativePlugins
{
	/// <summary>
	/// Products, purchases and restores all run against the shared StandInStore tables, and every
	/// answer reaches the static events only through NPBinding.Post. RequestForBillingProducts
	/// skips null entries, prices each product from StandInStore.Prices (0 for an id not listed
	/// there) and records it in StandInStore.Products. BuyProduct depends on that record: even with
	/// purchases enabled, an id that was never requested fails as unknown. Every BuyProduct call is
	/// logged and its transaction kept, so RestoreCompletedTransactions can later return RESTORED
	/// copies of purchased non-consumables, and IsProductPurchased can find PURCHASED entries.
	/// </summary>
	public delegate void BillingProductsRequestCompletion(BillingProduct[] _products, string _error);

	public delegate void BillingTransactionsCompletion(BillingTransaction[] _transactions, string _error);

	public class Billing
	{
		/// <summary>Raised with the store's products after RequestForBillingProducts.</summary>
		public static event BillingProductsRequestCompletion DidFinishProductsRequestEvent;

		/// <summary>Raised with the transactions after BuyProduct and RestoreCompletedTransactions.</summary>
		public static event BillingTransactionsCompletion DidReceiveTransactionInfoEvent;

		public void RequestForBillingProducts(BillingProduct[] _products)
		{
			List<BillingProduct> answered = new List<BillingProduct>();
			foreach (BillingProduct product in _products)
			{
				if (product == null)
				{
					continue;
				}
				float price;
				StandInStore.Prices.TryGetValue(product.ProductIdentifier, out price);
				product.Price = price;
				product.CurrencyCode = StandInStore.CurrencyCode;
				product.LocalizedPrice = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.##}", StandInStore.CurrencyCode, price);
				StandInStore.Products[product.ProductIdentifier] = product;
				answered.Add(product);
			}
			BillingProduct[] list = answered.ToArray();
			NPBinding.Post(() =>
			{
				BillingProductsRequestCompletion handler = DidFinishProductsRequestEvent;
				if (handler != null)
				{
					handler(list, null);
				}
			});
		}

		public void BuyProduct(string _productIdentifier)
		{
			StandInStore.PurchaseRequests.Add(_productIdentifier);
			BillingTransaction transaction;
			string error = null;
			if (!StandInStore.CompletePurchases)
			{
				transaction = BillingTransaction.Failed(_productIdentifier);
				error = "The purchase was cancelled: the stand-in store does not complete purchases.";
			}
			else if (_productIdentifier == null || !StandInStore.Products.ContainsKey(_productIdentifier))
			{
				transaction = BillingTransaction.Failed(_productIdentifier);
				error = "Unknown product: it was not requested from the store.";
			}
			else
			{
				transaction = BillingTransaction.Purchased(_productIdentifier);
			}
			StandInStore.Transactions.Add(transaction);
			this.Report(new BillingTransaction[] { transaction }, error);
		}

		public void RestoreCompletedTransactions()
		{
			List<BillingTransaction> restored = new List<BillingTransaction>();
			foreach (BillingTransaction transaction in StandInStore.Transactions.ToArray())
			{
				BillingProduct product;
				if (transaction.TransactionState == eBillingTransactionState.PURCHASED
					&& StandInStore.Products.TryGetValue(transaction.ProductIdentifier, out product)
					&& !product.IsConsumable)
				{
					restored.Add(transaction.Restored());
				}
			}
			this.Report(restored.ToArray(), null);
		}

		public bool IsProductPurchased(string _productIdentifier)
		{
			foreach (BillingTransaction transaction in StandInStore.Transactions)
			{
				if (transaction.ProductIdentifier == _productIdentifier && transaction.TransactionState == eBillingTransactionState.PURCHASED)
				{
					return true;
				}
			}
			return false;
		}

		private void Report(BillingTransaction[] _transactions, string _error)
		{
			NPBinding.Post(() =>
			{
				BillingTransactionsCompletion handler = DidReceiveTransactionInfoEvent;
				if (handler != null)
				{
					handler(_transactions, _error);
				}
			});
		}
	}

	public class BillingProduct
	{
		private string name;

		public string ProductIdentifier { get; private set; }

		public float Price { get; internal set; }

		public string LocalizedPrice { get; internal set; }

		public string CurrencyCode { get; internal set; }

		internal bool IsConsumable { get; private set; }

		/// <summary>A product sold under the given store ids; the device's id is the Android one (else the iOS one).</summary>
		public static BillingProduct Create(string _name, bool _isConsumable, PlatformID[] _platformIDs)
		{
			string identifier = PlatformID.Pick(_platformIDs);
			if (identifier == null)
			{
				return null;
			}
			BillingProduct product = new BillingProduct();
			product.name = _name;
			product.IsConsumable = _isConsumable;
			product.ProductIdentifier = identifier;
			return product;
		}

		public override string ToString()
		{
			return string.Format("{0} ({1}) {2}", this.name, this.ProductIdentifier, this.LocalizedPrice);
		}
	}

	/// <summary>A product's id in one store.</summary>
	public class PlatformID
	{
		private readonly bool android;
		private readonly string value;

		private PlatformID(bool _android, string _value)
		{
			this.android = _android;
			this.value = _value;
		}

		public static PlatformID Android(string _productIdentifier)
		{
			return new PlatformID(true, _productIdentifier);
		}

		public static PlatformID IOS(string _productIdentifier)
		{
			return new PlatformID(false, _productIdentifier);
		}

		internal static string Pick(PlatformID[] _platformIDs)
		{
			if (_platformIDs == null)
			{
				return null;
			}
			string found = null;
			foreach (PlatformID id in _platformIDs)
			{
				if (id == null || string.IsNullOrEmpty(id.value))
				{
					continue;
				}
				if (id.android)
				{
					return id.value;
				}
				if (found == null)
				{
					found = id.value;
				}
			}
			return found;
		}
	}

	public enum eBillingTransactionState
	{
		PURCHASED,
		FAILED,
		RESTORED
	}

	public class BillingTransaction
	{
		private static int count;

		public string ProductIdentifier { get; private set; }

		public string TransactionIdentifier { get; private set; }

		public eBillingTransactionState TransactionState { get; private set; }

		/// <summary>The purchase data the game sends to its server as "receipt".</summary>
		public string RawPurchaseData { get; private set; }

		/// <summary>The store's signature of RawPurchaseData (StandInStore.Sign).</summary>
		public string TransactionReceipt { get; private set; }

		internal static BillingTransaction Failed(string _productIdentifier)
		{
			BillingTransaction transaction = new BillingTransaction();
			transaction.ProductIdentifier = _productIdentifier;
			transaction.TransactionIdentifier = NextIdentifier();
			transaction.TransactionState = eBillingTransactionState.FAILED;
			return transaction;
		}

		internal static BillingTransaction Purchased(string _productIdentifier)
		{
			BillingTransaction transaction = new BillingTransaction();
			transaction.ProductIdentifier = _productIdentifier;
			transaction.TransactionIdentifier = NextIdentifier();
			transaction.TransactionState = eBillingTransactionState.PURCHASED;
			long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			transaction.RawPurchaseData = string.Format(CultureInfo.InvariantCulture,
				"{{\"orderId\":\"{0}\",\"packageName\":\"{1}\",\"productId\":\"{2}\",\"purchaseTime\":{3},\"purchaseState\":0,\"purchaseToken\":\"{0}\"}}",
				transaction.TransactionIdentifier, UnityEngine.Application.identifier, _productIdentifier, time);
			transaction.TransactionReceipt = StandInStore.Sign(transaction.RawPurchaseData);
			return transaction;
		}

		internal BillingTransaction Restored()
		{
			BillingTransaction transaction = (BillingTransaction)this.MemberwiseClone();
			transaction.TransactionState = eBillingTransactionState.RESTORED;
			return transaction;
		}

		private static string NextIdentifier()
		{
			count++;
			return "STANDIN." + count.ToString(CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2}", this.TransactionIdentifier, this.ProductIdentifier, this.TransactionState);
		}
	}
}
