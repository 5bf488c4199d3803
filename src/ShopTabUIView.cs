/*
 * Drives one shop tab in a scrolling tab list. It shows the shop's name, icon and select frame,
 * and wires the button either to switch shop or to show a lock message. For an open limited-time
 * shop it also counts down to the close time every frame. UpdateItem gets the ShopData for a list
 * index from the generator and reruns Initialize, which resets all tab state first. Update locks
 * the tab when the countdown ends, shows a closing popup if that shop is the one on view, and
 * toggles the notice icon from the time tables in shopMain.shop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
    public class ShopTabUIView : MonoBehaviour, InfiniteScrolls.Item
    {
        private const string TEXT_FILE_NAME = "shop";

        [SerializeField]
        private Transform uiRoot = null;
        [SerializeField]
        private ShopMain shopMain = null;
        [SerializeField]
        private Image imageIcon = null;
        [SerializeField]
        private I18nText textShopName = null;
        [SerializeField]
        private Text textTimer = null;
        [SerializeField]
        private Button button = null;
        [SerializeField]
        private Image imageButton = null;
        [SerializeField]
        private GameObject goSelectFrame = null;
        [SerializeField]
        private GameObject goLock = null;
        [SerializeField]
        private GameObject goTimerBalloon = null;
        [SerializeField]
        private NotifyIconShopTab notifyIcon = null;
        [SerializeField]
        private Material mtGrayscale = null;
        [SerializeField]
        private ShopListGenerator generator = null;

        /// <summary>
        /// Update reads this every frame, so Initialize must run before the tab's first Update.
        /// </summary>
        protected ShopData shopData = null;
        private bool isCountDown = false;

        /// <summary>
        /// The icon is made clear on Initialize and gets its real colour only after its sprite
        /// sheet loads.
        /// </summary>
        private Color COLOR_CLEAR = new Color(1f, 1f, 1f, 0f);
        private Color COLOR_ACTIVE = new Color(1f, 1f, 1f, 1f);
        private Color COLOR_INACTIVE = new Color(0.8f, 0.8f, 0.8f, 1f);

        public void UpdateItem(int _count)
        {
            ShopData data = generator.GetData(_count);
            Initialize(data);
        }

        /// <summary>
        /// Whole seconds left until close, written by CountDownTimer. It is 0 after Initialize, so
        /// a tab that isn't counting reads as finished.
        /// </summary>
        private int closeRemainTimeSeconds = 0;

        /// <summary>
        /// CountDownTimer stores truncated seconds. Any value at or below 0 counts as finished,
        /// including one reached after a long gap between frames.
        /// </summary>
        public bool isFinishCountDown
        {
            get
            {
                return closeRemainTimeSeconds <= 0;
            }
        }

        void Update()
        {
            if (isCountDown)
            {
                this.CountDownTimer();

                // Runs once: isCountDown is cleared, and SetLock replaces the button action with
                // the lock message.
                if (isFinishCountDown)
                {
                    isCountDown = false;
                    SetLock();
                    if (shopData.shopId == shopMain.shopId)
                    {
                        RecommendPopup popup = RecommendPopup.Show(600f, 350f);
                        popup.SetContents(RecommendPopup.Type.SHOP_CLOSE, null);
                        popup.SetTransformParent(uiRoot);
                    }
                }
            }
            //お知らせマークの登録状態によって表示を変更する
            if (!shopData.isLock)
            {
                //現在表示しているマークを更新するまでの時間
                //お知らせマークの保持をint　で計算しているため、型を合わした計算にしています。
                int now = (int)UnityEngine.Time.realtimeSinceStartup;

                //データ定期更新時にマークの更新も行い、一定期間すると更新するためアイコンの表示Onね
                if (shopMain.shop.tabNotifyIconNextUpdateTimeList.ContainsKey(shopData.shopId))
                {
                    // Both tables hold whole seconds of realtimeSinceStartup. A next-update entry
                    // is checked before a close-time entry, and it turns the icon on once now
                    // passes nextUpdateTime.
                    int nextUpdateTime = shopMain.shop.tabNotifyIconNextUpdateTimeList[shopData.shopId];
                    bool isActive = nextUpdateTime < now;
                    // SetIcon is called only when the wanted state differs, not every frame.
                    if (notifyIcon.IsAvtive() != isActive)
                    {
                        notifyIcon.SetIcon(isActive);
                    }
                }
                else if (shopMain.shop.tabNotifyIconCloseTimeList.ContainsKey(shopData.shopId))
                {
                    // A close-time entry keeps the icon on until closeTime.
                    int closeTime = shopMain.shop.tabNotifyIconCloseTimeList[shopData.shopId];
                    bool isActive = now < closeTime;
                    if (notifyIcon.IsAvtive() != isActive)
                    {
                        notifyIcon.SetIcon(isActive);
                        // Only the change from on to off removes the shop's close time and
                        // recomputes the announce flag from the remaining shops.
                        if (isActive == false)
                        {
                            GameShopChecker.RemoveLimitShopCloseTime(shopData.shopId);
                            GameManager.GetGameAnnounce().EnableOperationShop = GameShopChecker.CheckNotifyIcon();
                        }
                    }
                }
                else if (notifyIcon.IsAvtive())
                {
                    notifyIcon.SetIcon(false);
                }
            }
            else
            {
                if (notifyIcon.IsAvtive())
                {
                    notifyIcon.SetIcon(false);
                }
            }
        }

        public void Initialize(ShopData _shopData)
        {
            shopData = _shopData;

            // Countdown, listeners, lock overlay, timer balloon and frame are all reset, because
            // the same tab can be shown for another shop.
            closeRemainTimeSeconds = 0;

            this.imageIcon.color = COLOR_CLEAR;
            isCountDown = false;
            Color iconColor = COLOR_ACTIVE;

            button.onClick.RemoveAllListeners();
            goLock.SetActive(false);
            goTimerBalloon.SetActive(false);

            this.textShopName.SetText("shop_name_" + shopData.shopId, TEXT_FILE_NAME);
            if (shopMain.shopId == shopData.shopId) // 今見てるショップならフレームオン、ボタンを反応させない
            {
                goSelectFrame.SetActive(true);
            }
            else
            {
                goSelectFrame.SetActive(false);
                iconColor = COLOR_INACTIVE;
                button.onClick.AddListener(() =>
                {
                    shopMain.ChangeShop(shopData.shopId);
                    SoundPlayer.Instance.PlayButtonOK();
                });
            }
            // バグ取り対策 解除後もボタンが反応していた？
            if (shopData.isLock)
            {
                // SetLock clears any switch-shop listener added above, so a locked tab only shows
                // the lock message and plays the cancel sound.
                SetLock();
                this.imageButton.material = mtGrayscale;
                this.imageIcon.material = mtGrayscale;
            }
            else
            {
                //期間限定ショップ用処理

                if (!_shopData.IsPermanent() && _shopData.isOpen == true && _shopData.closeTime > TimeUtil.UtcNow)
                {
                    // The countdown runs only for a non-permanent, open shop whose close time is
                    // still ahead. The first CountDownTimer call fills the timer text at once.
                    isCountDown = true;
                    goTimerBalloon.SetActive(true);
                    this.CountDownTimer();
                }
                this.imageButton.material = null;
                this.imageIcon.material = null;
            }
            this.imageButton.color = iconColor;

            string iconImagePath = ResourceManager.GetShopIconAssetPath();

            // The sprite sheet loads asynchronously. The callback fetches the shop's sprite, then
            // applies the active or inactive tint chosen above.
            Singleton<ResourceManager>.Instance.GetAssetBundle(iconImagePath, AssetType.SPRITESHEET, false, (UnityEngine.Object _res) =>
            {
                Sprite sprite = Singleton<ResourceManager>.Instance.FetchShopIcon(shopData.iconName);

                if (this.imageIcon != null && sprite != null)
                {
                    this.imageIcon.sprite = Singleton<ResourceManager>.Instance.FetchShopIcon(shopData.iconName);
                }

                this.imageIcon.color = iconColor;
            });
        }

        private void SetLock()
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                ShowLockMessage();
                SoundPlayer.Instance.PlayButtonCancel();
            });
            // Shop id 2 never shows the lock overlay. Other shops show it while the player level
            // is below either limit; for example, level 10 with limits 5 and 15 shows it.
            switch (shopData.shopId)
            {
                case 2:
                    break;
                default:
                    int level = GameManager.GetPlayer().level;
                    if (level < shopData.playerLevelLimitations ||
                        level < shopData.permanentPlayerLevel)
                    {
                        goLock.SetActive(true);
                    }
                    break;
            }
        }

        private void ShowLockMessage()
        {
            RecommendPopup popup = RecommendPopup.Show(600f, 350f);
            popup.SetContents(RecommendPopup.Type.SHOP_LOCKED, shopMain.SetLockMessage(shopData));
            popup.SetTransformParent(uiRoot);
        }

        public void CountDownTimer()
        {
            // The text shows two-digit hours and minutes and leaves out seconds. For example, 3 h
            // 7 min 40 s gives "03:07".
            TimeSpan span = shopData.closeTime - TimeUtil.UtcNow;

            if (span.TotalSeconds != closeRemainTimeSeconds)
            {
                // The cast truncates toward zero, so 59.6 s stores 59, and 0.4 s stores 0, which
                // counts as finished.
                closeRemainTimeSeconds = (int)span.TotalSeconds;
                textTimer.text = string.Format(I18n.Instance.t("count_down_timer", TEXT_FILE_NAME), string.Format("{0:D2}", span.Hours) + ":" + string.Format("{0:D2}", span.Minutes));

                if (closeRemainTimeSeconds <= 0)
                {
                    goTimerBalloon.SetActive(false);
                }
            }
        }
    }
}
