/*
 * A tab button for one shop in the shop screen. Initialize sets the localized name "shop_name_"
 * plus the ID and shows the frame when this is the shop ShopMain currently displays. It then shows
 * one of two buttons: the enabled one switches ShopMain to this shop, and the disabled one opens a
 * recommendation popup. An open, unlocked, non-permanent shop with a future close time gets a
 * countdown balloon. CountDownTimer updates the balloon each time it is called and disables the
 * button when the time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga 
{
	public class UIShopTypeButton : MonoBehaviour
	{
		private const string TEXT_FILE_NAME = "shop";

		[SerializeField]
		private I18nText textName = null;

		[SerializeField]
		private GameObject iconLock;

		[SerializeField]
		private GameObject balloon;

		[SerializeField]
		private Text textBalloon;

		[SerializeField]
		private Button buttonEnable;

		[SerializeField]
		private Button buttonDisable;

		[SerializeField]
		private GameObject imgFrame;

		private ShopMain shopMain;

		public int shopId { get; private set; }
        
        private System.DateTime closeTime;

		/// <summary>
		/// Whole seconds left. The value is 0 until the first CountDownTimer call, so
		/// isFinishCountDown is also true before counting starts and for shops with no countdown.
		/// </summary>
		private int closeRemainTimeSeconds;

		public bool isFinishCountDown 
		{
			get { return closeRemainTimeSeconds == 0; }
		}

        public void Initialize(ShopData _shopData, ShopMain _shopMain)
        {
			I18n i18n = I18n.Instance;

			i18n.Load(TEXT_FILE_NAME);

			this.shopMain = _shopMain;

			this.textName.SetText(string.Concat(new object[]
			{
				"shop_name_",
				_shopData.shopId
			}), TEXT_FILE_NAME, null);
			this.imgFrame.SetActive(_shopData.shopId == shopMain.shopId);
			this.shopId = _shopData.shopId;
			this.closeTime = _shopData.closeTime;
			// The shop counts as unlocked only when it is both not locked and open.
			bool isUnlock = !_shopData.isLock && _shopData.isOpen;

			this.SetActive(isUnlock);
			if (isUnlock == false)
			{
				this.GetButtonDisable().onClick.AddListener(delegate
				{
					Dictionary<string, object> recommendParams = new Dictionary<string, object>();
					recommendParams.Add("title", _shopData.shopId);

					Player player = GameManager.GetPlayer();
					// The level requirement is added only when it is above the player's level. For
					// example, a limit of 20 with level 15 adds "player_level", but level 20 does
					// not.
					if (_shopData.playerLevelLimitations >  player.level)
					{
						recommendParams.Add("player_level", _shopData.playerLevelLimitations);
					}

					PopupManager.Instance.AddImmediately(() =>
					{
						RecommendPopup popup = RecommendPopup.Show(600f, 350f);
						// The popup type is PLAYER_LEVEL in every case, with or without the
						// "player_level" entry.
						popup.SetContents(RecommendPopup.Type.PLAYER_LEVEL, recommendParams);
						popup.SetTransformParent(this.shopMain.GetTransformUIRoot());
						return popup.gameObject;
					});
				});
			}
			else
			{
				this.GetButtonEnable().onClick.AddListener(delegate
				{
					this.shopMain.ChangeShop(this.shopId);
				});

				if (_shopData.IsPermanent() == false && _shopData.isOpen == true && _shopData.closeTime > TimeUtil.UtcNow)
				{
					this.balloon.SetActive(true);
					CountDownTimer();
				}
			}

			this.iconLock.SetActive(_shopData.isLock);
		}

		public void CountDownTimer()
		{
			System.TimeSpan remainTime = closeTime -  TimeUtil.UtcNow;
			// TotalSeconds is fractional while the stored value is an int, so this check passes on
			// nearly every call and the text is refreshed each time.
			if ( remainTime.TotalSeconds != this.closeRemainTimeSeconds)
			{
				this.closeRemainTimeSeconds = (int)remainTime.TotalSeconds;
				// For example, 3725.4 s stores 3725 and shows "01:02:05". Hours excludes whole
				// days, so 26 hours shows "02:00:00".
				this.textBalloon.text = remainTime.Hours.ToString("D2") + ":" + remainTime.Minutes.ToString("D2") + ":" + remainTime.Seconds.ToString("D2");

				// At zero or below, the button swaps to the disabled one and the balloon hides.
				if (this.closeRemainTimeSeconds <= 0)
				{
					this.SetActive(false);
					this.balloon.SetActive(false);
				}
			}
		}

        public Button GetButtonEnable()
		{
			return this.buttonEnable;
		}

        public Button GetButtonDisable()
		{
			return this.buttonDisable;
		}

		private void SetActive(bool _bool)
		{
			// Exactly one of the two buttons is visible at a time.
			this.buttonEnable.gameObject.SetActive(_bool);
			this.buttonDisable.gameObject.SetActive(!_bool);
		}
	}
}
