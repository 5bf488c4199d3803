/*
 * Single entry point to the native plugin features. Initialize records the features in use as bit
 * flags and creates the matching feature objects. The facade methods below forward to those
 * objects only when they exist. The flags also decide which events a NativePluginWrapper registers
 * or unregisters. EnableFeature and DisableFeature change only the flags, so feature objects are
 * created only by Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Toad
{
    /// <summary>
    /// ネイティブプラグインを管理するクラス
    /// ネイティブプラグインの系統の機能はこのクラス経由で呼び出しています
    /// </summary>
    public class NativePluginManager
    {
        #region finals

        /// <summary>
        /// Each value is a separate bit so values can be combined; BILLING | NOTIFICATION is 0x09.
        /// Initialize creates nothing for MEDIA_LIBRARY or SOCIAL_NETWORK.
        /// </summary>
        public enum NativePluginFeatures
        {
            NONE = 0x00,
            BILLING = 0x01,
            GAME_SERVICES = 0x02,
            MEDIA_LIBRARY = 0x04,
            NOTIFICATION = 0x08,
            SOCIAL_NETWORK = 0x10,
        }

        #region instance

        private static NativePluginManager instance = null;
        private static object instanceLock = new object();

        #endregion

        #endregion

        #region variables

        private FeatureBilling featureBilling;
        private FeatureNotification featureNotification;
        private FeatureGameServices featureGameServices;

        #endregion

        #region properties

        #region instance

        public static NativePluginManager Instance
        {
            get
            {
                // The lock makes the creation on first access happen once even when threads race,
                // and every later access returns the same instance.
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new NativePluginManager();
                    }

                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Static, so every instance shares these flags; only Initialize, EnableFeature and
        /// DisableFeature change them.
        /// </summary>
        private static NativePluginFeatures useFeatures = NativePluginFeatures.NONE;
        public static NativePluginFeatures UseFeatures
        {
            get { return useFeatures; }

        }

        #endregion

        #region public methods

        public NativePluginManager() { }

        /// <summary>
        /// 使用する機能の初期化
        /// </summary>
        /// <param name="_features"></param>
        public void Initialize(NativePluginFeatures _features)
        {
            // The flags are replaced, not combined. A feature left out here drops out of the set,
            // though an existing feature object is kept.
            NativePluginManager.useFeatures = _features;
            if ((useFeatures & NativePluginFeatures.BILLING) != NativePluginFeatures.NONE) {
                if (featureBilling == null) {
                    featureBilling = new FeatureBilling();
                }
            }

            if ((useFeatures & NativePluginFeatures.NOTIFICATION) != NativePluginFeatures.NONE) {
                if (featureNotification == null) {
                    featureNotification = new FeatureNotification();
                }
                // Notification types are registered on every Initialize that includes
                // NOTIFICATION, not only when the object is first created.
                featureNotification.RegisterNotificationTypes((NotificationType.Badge | NotificationType.Sound | NotificationType.Alert));
            }

            if ((useFeatures & NativePluginFeatures.GAME_SERVICES) != NativePluginFeatures.NONE) {
                if (featureGameServices == null) {
                    featureGameServices = new FeatureGameServices();
                }
                // Global IDs are re-read from the settings on each such Initialize, and
                // ReportGameServiceAchievement checks against them.
                featureGameServices.ExtractGlobalIDs();
            }
        }

        /// <summary>
        /// 使用する機能を有効
        /// </summary>
        /// <param name="_feature"></param>
        public void EnableFeature(NativePluginFeatures _feature)
        {
            // Example: with 0x09 set, EnableFeature(GAME_SERVICES) gives 0x0B.
            NativePluginManager.useFeatures |= _feature;
        }

        /// <summary>
        /// 使用する機能を無効
        /// </summary>
        /// <param name="_feature"></param>
        public void DisableFeature(NativePluginFeatures _feature)
        {
            // Clears only the given bits, so DisableFeature(NOTIFICATION) on 0x09 leaves 0x01. The
            // feature object stays, and methods that check only for the object keep forwarding to
            // it.
            NativePluginManager.useFeatures &= ~_feature;
        }

        /// <summary>
        /// 有効な機能のイベント通知の受取を開始
        /// </summary>
        /// <param name="_wrapper"></param>
        public void RegisterFeaturesEvent(NativePluginWrapper _wrapper)
        {
            // Registration follows the current flags, so UnregisterFeaturesEvent undoes it only
            // while the flags are the same.
            if ((useFeatures & NativePluginFeatures.BILLING) != NativePluginFeatures.NONE) {
                _wrapper.RegisterBillingEvent();
            }

            if ((useFeatures & NativePluginFeatures.NOTIFICATION) != NativePluginFeatures.NONE) {
                _wrapper.RegisterNotificationEvent();
            }

            if ((useFeatures & NativePluginFeatures.GAME_SERVICES) != NativePluginFeatures.NONE) {
                _wrapper.RegisterGameServicesEvent();
            }
        }

        /// <summary>
        /// 有効な機能のイベント通知の受取を終了
        /// </summary>
        /// <param name="_wrapper"></param>
        public void UnregisterFeaturesEvent(NativePluginWrapper _wrapper)
        {
            if ((useFeatures & NativePluginFeatures.BILLING) != NativePluginFeatures.NONE) {
                _wrapper.UnregisterBillingEvent();
            }

            if ((useFeatures & NativePluginFeatures.NOTIFICATION) != NativePluginFeatures.NONE) {
                _wrapper.UnregisterNotificationEvent();
            }

            if ((useFeatures & NativePluginFeatures.GAME_SERVICES) != NativePluginFeatures.NONE) {
                _wrapper.UnregisterGameServicesEvent();
            }
        }

        /// <summary>
        /// 商品情報を問い合わせ要求する
        /// </summary>
		public void RequestBillingProducts(Dictionary<string, string> _products)
		{
			// Does nothing unless an earlier Initialize included BILLING. Each call resets the
			// product list, so it replaces earlier products instead of adding to them. Each key is
			// a product ID and its value is the product name.
			if (this.featureBilling != null) {
				// リストの初期化
				this.featureBilling.InitializeProducts();

				// 商品IDを追加
				foreach (KeyValuePair<string, string> product in _products) {
					this.featureBilling.AddProduct(product.Key, product.Value);
				}
				
				// 商品問い合わせ
				this.featureBilling.RequestProducts();
			}
        }

        /// <summary>
        /// 対象の商品の購入を要求する
        /// </summary>
        /// <param name="_productIdentifier"></param>
        public void BuyBillingProduct(string _productIdentifier)
        {
            // Null or empty IDs are not sent to the plugin.
            if (this.featureBilling != null && !string.IsNullOrEmpty(_productIdentifier)) {
                 this.featureBilling.BuyProduct(_productIdentifier);
            }
		}

		/// <summary>
		/// 1度だけ通知
		/// </summary>
		public void RegisterNotificationOneTime(long _fireAfterSec)
		{
			// Repeat interval NONE makes this a single notification, fired _fireAfterSec seconds
			// from now.
			if (featureNotification != null) {
				featureNotification.RegisterScheduleLocalNotification(
					featureNotification.CreateNotification(_fireAfterSec, eNotificationRepeatInterval.NONE)
				);
			}
		}

        /// <summary>
        /// GameCenter/GooglePlayGameServices<br />
        /// GameCenter/GooglePlayGameServicesにログインします
        /// </summary>
        public bool AuthenticateGameServices() {
            if (featureGameServices != null) {
                // Also returns false when GAME_SERVICES was never initialized.
                return featureGameServices.Authenticate();
            }
            return false;
        }

        /// <summary>
        /// GameCenter/GooglePlayGameServices<br />
        /// GameCenter/GooglePlayGameServicesにログアウトします
        /// </summary>
        public void SignOutGameServices() {
            if (featureGameServices != null) {
                featureGameServices.SignOut();
            }
        }

        /// <summary>
        /// GameCenter/GooglePlayGameServices<br />
        /// GameCenter/GooglePlayGameServicesで作成したアチーブメント機能のOS側の画面を表示
        /// </summary>
        public void ShowGameServiceAchievementList()
        {
            // Without a signed-in user the list is not shown. A login is started instead, and the
            // caller must ask again once it succeeds.
            if (featureGameServices != null && NPBinding.GameServices.LocalUser.IsAuthenticated) {
                featureGameServices.ShowAchievementsUI();
            } else {
                AuthenticateGameServices();
            }
        }

        /// <summary>
        /// GameCenter/GooglePlayGameServices<br />
        /// GameCenter/GooglePlayGameServicesで作成したアチーブメント機能に
        /// クリア情報を送信する
        /// </summary>
        public void ReportGameServiceAchievement(string _achievementId)
        {
            // Nothing is sent when the user is not signed in or the ID is not among the extracted
            // global IDs. Otherwise 100 is passed as the progress value.
            if (featureGameServices != null &&
                NPBinding.GameServices.LocalUser.IsAuthenticated &&
                featureGameServices.ContainsGlobalID(_achievementId)) {
                featureGameServices.ReportProgressWithGlobalID(_achievementId, 100);
            }
        }
        #endregion
    }
}
