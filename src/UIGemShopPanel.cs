/*
 * Displays one gem product in the shop and forwards its button press. InitializeWithParams fills
 * the panel from a GemShopItem and an optional store product: icon, price, gem total, caption, a
 * hot badge for a first-purchase bonus, and either a remaining-time line for an active monthly
 * card or the bonus detail line. The frame helpers switch between the normal, hot and sold-out
 * frames, and each call overrides the last, which InitializeWithParams relies on. Localized texts
 * are looked up in the purchase group by a prefix plus the product id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Saga
{
	public class UIGemShopPanel : MonoBehaviour
	{
		public bool		isMonthly		{ get; private set; }
		public bool		isPurchasable	{ get; private set; }

		[SerializeField]
		GameObject		frame			= null;
		[SerializeField]
		GameObject		frameHot		= null;
		[SerializeField]
		Image			iconHotImage	= null;
		[SerializeField]
		GameObject		framePriceHot	= null;
		[SerializeField]
		GameObject		frameSoldOut	= null;
		[SerializeField]
		GameObject		iconSoldOut		= null;
		[SerializeField]
		Image			iconImage		= null;
		[SerializeField]
		I18nText		gemAmountText	= null;
		[SerializeField]
		I18nText		detailText		= null;
		[SerializeField]
		I18nText		priceText		= null;
		[SerializeField]
		Text			captionText		= null;

		UnityAction	callback;
	
		public void InitializeWithParams( GemShopItem _data, VoxelBusters.NativePlugins.BillingProduct _billingProduct )
		{
			// An empty product id shows a message and returns, leaving the panel, including
			// isMonthly and isPurchasable, unset.
			if ( string.IsNullOrEmpty( _data.ProductId ) == true )
			{
				MessageBox.Show( "Invalid Purchase Item", null, null, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT );
                return;
            }

            isMonthly		= _data.MonthlyCardPeriodDay > 0;

			SetIcon( _data.ProductId );
			
			isPurchasable = true;
			// Without a store product the price text keeps whatever it already held.
			if ( _billingProduct != null )
			{
				priceText.text = _billingProduct.LocalizedPrice;
			}

			SetGemAmount( _data.TotalGem );
			SetCaption( _data.ProductId  );
			EnableIconHot( _data.FirstBonus > 0 );

			// EnableIconHot has already run, so an active monthly card replaces any hot badge with
			// the sold-out state.
			if ( isMonthly && _data.MonthlyCardRemainSecond > 0 )
			{
				EnableIconSoldOut( _data.BuyState );
				SetPurchasedMonthlyCardDetial( _data.ProductId, _data.MonthlyCardRemainSecond );	
			}
			else
			{
				SetGemDetail( _data.ProductId, _data.Gem, _data.Bonus, _data.FirstBonus );
			}
		}

		public void EnableIconHot( bool _bool )
		{
			// Showing hot hides the normal and sold-out frames; passing false changes nothing
			// rather than undoing it.
			if( _bool == false )
			{
				return;
			}
			frame.SetActive( false );
			iconSoldOut.SetActive( false );
			frameSoldOut.SetActive( false );

			string iconHotPath			= "icon_diamond_hot_txt";
			string assetBundlePath		= ResourceManager.GetPurchaseAssetPath( iconHotPath );
			iconHotImage.gameObject.SetActive( true );
			frameHot.SetActive( true );
		}

		public void EnableIconSoldOut( int _buyState )
		{
			// A positive buy state keeps the normal frame, while zero or less shows the sold-out
			// frame. The sold-out icon is shown either way and moved last so it draws over its
			// siblings.
			if( _buyState > 0 )
			{
				frame.SetActive( true );
				frameSoldOut.SetActive( false );
			}
			else
			{
				frame.SetActive( false );
				frameSoldOut.SetActive( true );
			}
			iconSoldOut.SetActive( true );
			iconSoldOut.transform.SetAsLastSibling();
			iconHotImage.gameObject.SetActive( false );
			frameHot.SetActive( false );
		}

		public void SetIcon(string _name)
		{
			string assetBundlePath	= ResourceManager.GetPurchaseAssetPath( _name );
			// The sprite is assigned and shown only inside the callback, once the bundle request
			// completes.
			ResourceManager.Instance.GetAssetBundle( assetBundlePath, AssetType.SPRITESHEET, false,
				( UnityEngine.Object asset ) =>
				{
					iconImage.sprite = ResourceManager.Instance.FetchPurchaseIcon ( _name ); 
					iconImage.gameObject.SetActive( true );
				}
			);
		}

		public void SetGemAmount( string _productId )
		{
			string titleKey = "title_" + _productId;
			string title = I18n.Instance.t( titleKey, "purchase" );
			gemAmountText.text = title;
		}

		public void SetGemAmount( int _totalGem )
		{
			gemAmountText.text = _totalGem.ToString();
		}

		public void SetGemDetail( string _productId, int _baseGem, int _bounusGem, int _firstBonusGem )
		{
			string detailKey		= "detail_";

			string s = string.Empty;
			// With no bonus the detail text is hidden. Otherwise the combined bonus fills the
			// string's placeholder, so a bonus of 100 with a first bonus of 50 gives 150.
			if ( _bounusGem == 0 )
			{
				detailKey			+= _productId;
				s					= I18n.Instance.t( detailKey, "purchase"  );
				detailText.gameObject.SetActive( false );
			}
			else
			{
				detailKey			+= _productId;
				s					= string.Format( I18n.Instance.t( detailKey, "purchase"  ),  ( _bounusGem + _firstBonusGem ) );
			}
			detailText.text = s;
		}

		public void SetPurchasedMonthlyCardDetial( string _productId, long _remainSecond )
		{
			string detailKey			= "detail_" + _productId;
			string spanText				= "";

			// Integer division truncates: 3599 seconds shows 59 minutes, 7200 shows 2 hours and
			// 90000 shows 1 day, each with its own key suffix.
			if( _remainSecond < 3600 )
			{
				spanText				= string.Format( I18n.Instance.t( detailKey + "_remain_minutes", "purchase" ), _remainSecond / 60 );
			}
			else if( _remainSecond < 86400 )
			{
				spanText				= string.Format( I18n.Instance.t( detailKey + "_remain_hour", "purchase" ),   _remainSecond / 3600 );
			}
			else 
			{
				spanText				= string.Format( I18n.Instance.t( detailKey + "_remain_day"  , "purchase" ),   _remainSecond / 86400 );
			}

			detailText.text				= spanText;		
		}

		public void SetCaption( string _productId )
		{
			string captionKey = "caption_" + _productId;
			string caption = I18n.Instance.t( captionKey, "purchase"  );
			captionText.text = caption;
		}

		public void SetCallBack( UnityAction _callback )
		{
			callback					= _callback;
		}

		/// <summary>
		/// Does nothing until SetCallBack has supplied a callback, and each SetCallBack call
		/// replaces the previous one.
		/// </summary>
		public void OnButton()
        {
			if ( callback != null )
			{
				callback();
			}
        }	

	}
}
