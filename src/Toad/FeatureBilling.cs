/*
 * Wraps the native billing plugin. InitializeProducts must run before AddProduct, which builds
 * each product with one identifier for both Android and iOS and collects it. RequestProducts then
 * sends the collected list to the plugin. Restore, purchase and purchased checks pass straight
 * through to NPBinding.Billing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using VoxelBusters.NativePlugins;

namespace Toad
{
	/// <summary>
	/// アプリ内課金
	/// </summary>
	public class FeatureBilling
	{
		#region finals

		#endregion

		#region variables

		/// <summary>
		/// Null until InitializeProducts runs, and that call also discards any earlier products.
		/// </summary>
		private List<BillingProduct> products;

		#endregion

		#region public methods

		public FeatureBilling()
		{
		}

		/// <summary>
		/// 配列初期化
		/// </summary>
		public void InitializeProducts()
		{
			products = new List<BillingProduct>();
		}

		/// <summary>
		/// 商品の追加
		/// </summary>
		public void AddProduct(string _productId, string _name)
		{
			BillingProduct product = BillingProduct.Create(
				_name, 
				true,
				new VoxelBusters.NativePlugins.PlatformID[]
				{
					VoxelBusters.NativePlugins.PlatformID.Android(_productId),
					VoxelBusters.NativePlugins.PlatformID.IOS(_productId)
				});
			// A null result from Create is dropped rather than added.
			if(product != null) {
				products.Add(product);
			}
		}

		/// <summary>
		/// 商品リクエスト
		/// </summary>
		public void RequestProducts()
		{
			// With no products collected, no request is sent.
			if (0 < products.Count) {
				NPBinding.Billing.RequestForBillingProducts(products.ToArray());
			}
		}

		/// <summary>
		/// 購入済み情報リクエスト
		/// リセットした場合には課金情報を再び取り出せるようにするため、
		/// RestoreCompletedTransactionsでリストア、
		/// IsProductPurchasedでリストアした課金情報が一致するか確認し、
		/// 課金状態、済みなのか、そうでないのかを取得している
		/// </summary>
		public void RestoreCompletedTransactions()
		{
			NPBinding.Billing.RestoreCompletedTransactions();
		}

		/// <summary>
		/// 商品を購入する
		/// </summary>
		/// <param name="_productIdentifier">商品識別子</param>
		public void BuyProduct(string _productIdentifier)
		{
			NPBinding.Billing.BuyProduct(_productIdentifier);
		}

		/// <summary>
		/// 対象の商品を購入済みか
		/// </summary>
		/// <returns>true : 購入済み, false : 未購入</returns>
		public bool IsProductPurchased(string _productIdentifier)
		{
			if(!string.IsNullOrEmpty(_productIdentifier)) {
				return NPBinding.Billing.IsProductPurchased(_productIdentifier);
			}
			return true;
		}
		#endregion
	}
}
