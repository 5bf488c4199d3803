/*
 * Fills a purchase confirmation dialog from one GemShopItem and wires its three buttons to actions
 * supplied by the caller. Initialize picks one of two layouts. A monthly card that still has
 * remaining time gets a header, remaining-time or extension text and a monthly icon, with the gem
 * breakdown hidden. Any other item gets an icon and a per-source gem breakdown with a total. The
 * button setters can be called in any order, but the purchase button reads the stored item when
 * clicked, so Initialize must have run by then.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class PurchaseConfirmUIView : MonoBehaviour
	{
		[SerializeField] private Text textHeader;
		[SerializeField] private Image iconMonthlyImage;
		[SerializeField] private GameObject detailHorizontalGroup;
		[SerializeField] private Image iconImage;
		[SerializeField] private Text textBasic;
		[SerializeField] private Text textDairyGems;
		[SerializeField] private Text textBonus;
		[SerializeField] private Text textFirstBonus;
		[SerializeField] private GameObject separator;
		[SerializeField] private Text textTotal;
		[SerializeField] private I18nText textMonthlyDetail;
		[SerializeField] private I18nText textMonthlyRemain;
		[SerializeField] private GameObject detailBase;

		[SerializeField] private Button purchaseButton;
		[SerializeField] private Button cancelButton;
		[SerializeField] private Button okButton;

		/// <summary>
		/// Kept for the purchase button's click handler, which sends this item's ProductId.
		/// </summary>
		private GemShopItem data;

	    public void Initialize(GemShopItem _data)
		{
			I18n.Instance.Load("purchase");
			data = _data;

			// data is already stored before this check, so an item with no ProductId shows an
			// error and leaves every element in its default state.
			if(string.IsNullOrEmpty(data.ProductId))
			{
				MessageBox.Show("Invalid Purchase Item.");
				return;
			}

			bool isMonthlyItem = 0 < _data.MonthlyCardPeriodDay;

			// Only a monthly card with remaining seconds takes this short layout; a monthly card
			// with none falls through to the breakdown, where its daily gems are counted.
			if(isMonthlyItem && 0 < _data.MonthlyCardRemainSecond)
			{
				this.textHeader.text = I18n.Instance.t("monthly_card");
				this.textMonthlyRemain.gameObject.SetActive(true);
				string path = ResourceManager.GetPurchaseAssetPath(data.ProductId);
				// The monthly icon is assigned and shown only inside the callback, once the sprite
				// sheet bundle has loaded.
				Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, false,
					(UnityEngine.Object asset) =>
					{
						this.iconMonthlyImage.sprite = Singleton<ResourceManager>.Instance.FetchPurchaseIcon(data.ProductId);
						this.iconMonthlyImage.gameObject.SetActive(true);
					}
				);

				this.iconImage.gameObject.SetActive(false);
				uint remainSec = _data.PurchasableMonthlyCardSecond;

				// With a positive BuyState the extension text is shown and the buttons keep their
				// current visibility; otherwise the remaining time is shown and only the OK button
				// stays visible.
				if(0 < _data.BuyState)
				{
					this.textMonthlyRemain.text = string.Format(I18n.Instance.t("monthly_card_extend_description", "purchase"), _data.Gem + _data.Bonus, _data.DailyRewardGem );
				}
				else
				{
					string remainText = string.Empty;

					// Integer division rounds down in each unit: 5400 seconds is not under an hour
					// but is under a day, so it shows 1 hour; 59 seconds shows 0 minutes.
					if(remainSec < 1 * 60 * 60)
					{
						remainText = string.Format(I18n.Instance.t("purchased_monthly_card_remain_minutes", "purchase"), remainSec / 60);
					}
					else if(remainSec < 1 * 60 * 60 * 24)
					{
						remainText = string.Format(I18n.Instance.t("purchased_monthly_card_remain_hour", "purchase"), remainSec / (60 * 60));
					}
					else
					{
						remainText = string.Format(I18n.Instance.t("purchased_monthly_card_remain_day", "purchase"), remainSec / (60 * 60 * 24));
					}

					this.textMonthlyRemain.text = remainText;

					// 購入済みの場合は購入ボタンを出さない
					this.okButton.gameObject.SetActive(true);
					this.purchaseButton.gameObject.SetActive(false);
					this.cancelButton.gameObject.SetActive(false);
				}

				this.detailBase.SetActive(false);
				this.detailHorizontalGroup.SetActive(false);
				return;
			}

			SetIcon(data.ProductId);

			this.detailHorizontalGroup.SetActive(true);
			// The total starts from Gem even when Gem is not positive and its row stays hidden.
			int gemCount = _data.Gem;

			if(0 < _data.Gem)
			{
				textBasic.transform.parent.gameObject.SetActive(true);
				this.textBasic.text = _data.Gem.ToString();
			}

			if(0 < _data.Bonus)
			{
				gemCount += _data.Bonus;
				textBonus.transform.parent.gameObject.SetActive(true);
				this.textBonus.text = _data.Bonus.ToString();
			}

			if(isMonthlyItem)
			{
				// For example, 10 daily gems over a 30-day period adds 300; with Gem 100 and Bonus
				// 20 the total before any first bonus is 420.
				int dailyGem = _data.DailyRewardGem * _data.MonthlyCardPeriodDay;

				gemCount += dailyGem;
				textDairyGems.transform.parent.gameObject.SetActive(true);
				textDairyGems.text = dailyGem.ToString();

				this.textMonthlyDetail.gameObject.SetActive(true);
				this.textMonthlyDetail.text = I18n.Instance.t("annotation_monthly_card", "purchase");
				this.textMonthlyDetail.color = Color.red;
			}

			if(0 < _data.FirstBonus)
			{
				textFirstBonus.transform.parent.gameObject.SetActive(true);
				textFirstBonus.text = _data.FirstBonus.ToString();
				// FirstBonus is displayed through ToString but added to the total through ToInt.
				gemCount += _data.FirstBonus.ToInt();
			}

			this.separator.SetActive(true);

			this.textTotal.transform.parent.gameObject.SetActive(true);
			textTotal.text = gemCount.ToString();
	    }

		public void SetIcon(string _name)
		{
			// Uses the same load-then-fetch pattern as the monthly icon, but fills iconImage,
			// which stays hidden until the bundle callback runs.
			string path = ResourceManager.GetPurchaseAssetPath(_name);
			Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, false,
				(UnityEngine.Object asset) =>
				{
					this.iconImage.sprite = Singleton<ResourceManager>.Instance.FetchPurchaseIcon(_name);
					this.iconImage.gameObject.SetActive(true);
				}
			);
		}

		public void SetCancelButtonAction(UnityEngine.Events.UnityAction _hideAction)
		{
			// Clearing listeners first makes each call replace the handler instead of stacking
			// another, so repeated setup never fires the action twice.
			this.cancelButton.onClick.RemoveAllListeners();

			this.cancelButton.onClick.AddListener(()=>
			{
				SoundPlayer.Instance.PlayButtonCancel();
				_hideAction();
			});
		}

		public void SetPurchaseButtonAction(UnityEngine.Events.UnityAction<string> _purchaseAction, UnityEngine.Events.UnityAction _hideAction)
		{
			this.purchaseButton.onClick.RemoveAllListeners();

			this.purchaseButton.onClick.AddListener(()=>
				{
					SoundPlayer.Instance.PlayButtonOK();
					// The product id is read at click time, so it reflects the most recent
					// Initialize; the purchase action runs before the dialog is hidden.
					_purchaseAction(data.ProductId);
					_hideAction();
				});
		}

		public void SetOKButtonAction(UnityEngine.Events.UnityAction _hideAction)
		{
			// Same replace-not-stack pattern as the cancel button.
			this.okButton.onClick.RemoveAllListeners();

			this.okButton.onClick.AddListener(()=>
			{
				SoundPlayer.Instance.PlayButtonOK();
				_hideAction();
			});
		}
	}
}
