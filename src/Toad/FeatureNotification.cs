/*
 * Wraps the native notification plugin. Notification types and remote registration pass straight
 * through. Local notifications are built by CreateNotification and scheduled, and the IDs the
 * plugin returns are kept in a list. That list lets CancelLocalNotification cancel the oldest one
 * without an ID, and CancelAllLocalNotification empties it. IDs enter the list only through
 * RegisterScheduleLocalNotification, so notifications scheduled elsewhere are not tracked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Toad
{
    /// <summary>
    /// プッシュ通知
    /// </summary>
    public class FeatureNotification
    {
        #region finals
        #endregion

        #region variables
        /// <summary>
        /// Holds IDs in scheduling order; index 0 is the oldest one still tracked.
        /// </summary>
        private ArrayList scheduledNotifycationIDList = new ArrayList();
        #endregion

        #region private methods
        public FeatureNotification() { }
        #endregion

        #region ローカル通知
        /// <summary>
        /// 通知の開始
        /// </summary>
        /// <param name="_notificationTypes">開始する通知の機能フラグ</param>
        public void RegisterNotificationTypes(NotificationType _notificationTypes)
        {
            NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
        }

        /// <summary>
        /// 登録
        /// プッシュ通知を行う場合はプラグイン側にあった処理を入れるが
        /// pluginは4.7でM以降に対応していない様なので。
        /// </summary>
        public void RegisterRemoteNotifications()
        {
            NPBinding.NotificationService.RegisterForRemoteNotifications();
        }

        /// <summary>
        /// 解除
        /// </summary>
        public void UnregisterRemoteNotifications()
        {
            NPBinding.NotificationService.UnregisterForRemoteNotifications();
        }

        /// <summary>
        /// 通知の登録
        /// これを登録しておくといつでも通知を出せるようになる
        /// </summary>
        /// <param name="_notification">通知情報</param>
        public void RegisterScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            string notificationID = NPBinding.NotificationService.ScheduleLocalNotification(_notification);
            // Kept so the notification can later be cancelled either by order or by ID.
            scheduledNotifycationIDList.Add(notificationID);
        }

        /// <summary>
        /// 通知のキャンセル
        /// 最初に入っているものを削除
        /// </summary>
        public void CancelLocalNotification()
        {
            if (this.scheduledNotifycationIDList.Count > 0)
            {
                // Cancels in first-in order: after scheduling A and then B, the first call cancels
                // A and the next cancels B. The ID overload also removes the entry from the list.
                var notificationID = this.scheduledNotifycationIDList[0] as string;
                this.CancelLocalNotification(notificationID);
            }
        }

        /// <summary>
        /// 通知のキャンセル
        /// 指定されたIDのものを削除
        /// </summary>
        /// <param name="_notificationId">通知情報のID</param>
        public void CancelLocalNotification(string _notificationId)
        {
            // The plugin is asked to cancel even an ID that is not in the list. The list changes
            // only when it holds the ID, and ArrayList.Remove takes out only the first match.
            NPBinding.NotificationService.CancelLocalNotification(_notificationId);

            if (this.scheduledNotifycationIDList.Contains(_notificationId))
            {
                scheduledNotifycationIDList.Remove(_notificationId);
            }
        }

        /// <summary>
        /// 通知のキャンセル
        /// 登録しているもの削除
        /// </summary>
        public void CancelAllLocalNotification()
        {
            // Both the tracked IDs and the plugin's scheduled local notifications are cleared.
            this.scheduledNotifycationIDList.Clear();
            NPBinding.NotificationService.CancelAllLocalNotification();
        }

        /// <summary>
        /// 現在表示している通知を外す
        /// </summary>
        public void ClearNotifications()
        {
            NPBinding.NotificationService.ClearNotifications();
        }

        /// <summary>
        /// 通知情報の作成
        /// 登録の段階ではNotification情報の設定だけをすればいい
        /// プラグインから登録された項目はサンプルのためにいれられていますが
        /// 間違った項目名が入っているため実行時エラーを起こしているので注意
        /// 設定できるのはiOSの機能とAndroidの機能
        /// 画面は一部表示がない部分がありますが、実装はあります
        /// </summary>
        /// <param name="_fireAfterSec">指定秒後</param>
        /// <param name="_repeatInterval">繰り返すか返さないか</param>
        /// <returns></returns>
        public CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
        {
            // Every notification carries the same user data under the key data.
            IDictionary userInfo = new Dictionary<string, string>();
            userInfo["data"] = "custom data";

            var iosProperties = new CrossPlatformNotification.iOSSpecificProperties();
            iosProperties.HasAction = true;
            iosProperties.AlertAction = "alert action";

            var androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
            androidProperties.ContentTitle = "content title";
            androidProperties.TickerText = "ticker ticks over here";
            androidProperties.LargeIcon = "NativePlugins.png";

            // FireDate is local now plus the delay, so 3600 fires one hour after the call. Only
            // the fire time and the repeat interval change between calls; text, sound, icon and
            // user data are the same literals each time.
            return new CrossPlatformNotification
                {
                    AlertBody = "alert body",
                    FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
                    RepeatInterval = _repeatInterval,
                    SoundName = "Notification.mp3",
                    UserInfo = userInfo,
                    iOSProperties = iosProperties,
                    AndroidProperties = androidProperties
                };
            }
        #endregion
    }
}
