/*
 * Stores whether each kind of push notification is turned on, as one encrypted player-prefs
 * integer per kind. GetPushNotificationSetting maps a type to its key and reads it, treating a
 * missing entry as on. SetPushNotificationSetting writes the flag to the same key and then saves
 * the prefs. The two switches must pair each type with the same key, or a value written for one
 * type is read back for another.
 */
using UnityEngine;
using System;

namespace Saga
{
    public static class PushNotificationSetting
    {
        /// <summary>
        /// Each key belongs to one enum member; renaming a key leaves values already saved under
        /// the old name unread.
        /// </summary>
        private const string PUSH_NOTIFICATION_STAMINA = "saga_push_notification_setting_stamina";
        private const string PUSH_NOTIFICATION_SHOP1 = "saga_push_notification_setting_shop1";
        private const string PUSH_NOTIFICATION_SHOP2 = "saga_push_notification_setting_shop2";
        private const string PUSH_NOTIFICATION_SHOP3 = "saga_push_notification_setting_shop3";
        private const string PUSH_NOTIFICATION_SHOP4 = "saga_push_notification_setting_shop4";
        private const string PUSH_NOTIFICATION_SHOP5 = "saga_push_notification_setting_shop5";
        private const string PUSH_NOTIFICATION_STAMINA_RECOVERY = "saga_push_notification_setting_staminarecovery";

        /// <summary>
        /// Used when a key has never been written, so every notification counts as enabled until
        /// the player turns it off.
        /// </summary>
        private const int DEFAULT_VALUE = 1;

        /// <summary>
        /// Members run from 0 (STAMINA) to 7 (ARENA); ARENA has no key, so no setting is stored for
        /// it.
        /// </summary>
        public enum PushNotificationType
        {
            STAMINA = 0,
            SHOP1,
            SHOP2,
            SHOP3,
            SHOP4,
            SHOP5,
            STAMINA_RECOVERY,
            ARENA,
        }

        public static bool GetPushNotificationSetting( PushNotificationType _type )
        {
            // Stays false for a type without a case, so ARENA always reads as off.
            bool type = false;
            switch( _type )
            {
              case PushNotificationType.STAMINA:
                // Convert.ToBoolean gives true for any nonzero stored value, not only 1.
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_STAMINA, DEFAULT_VALUE ) );
                break;

              case PushNotificationType.SHOP1:
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_SHOP1, DEFAULT_VALUE ) );
                break;

              case PushNotificationType.SHOP2:
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_SHOP2, DEFAULT_VALUE ) );
                break;
                
              case PushNotificationType.SHOP3:
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_SHOP3, DEFAULT_VALUE ) );
                break;

              case PushNotificationType.SHOP4:
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_SHOP4, DEFAULT_VALUE ) );
                break;

              case PushNotificationType.SHOP5:
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_SHOP5, DEFAULT_VALUE ) );
                break;

              case PushNotificationType.STAMINA_RECOVERY:
                type = Convert.ToBoolean( EncryptedPlayerPrefs.GetInt( PUSH_NOTIFICATION_STAMINA_RECOVERY, DEFAULT_VALUE ) );
                break;
            }

            return type;
        }

        public static void SetPushNotificationSetting( PushNotificationType _type, bool _isPushNotification  )
        {
            // A type without a case, such as ARENA, writes nothing here.
            switch( _type )
            {
              case PushNotificationType.STAMINA:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_STAMINA, _isPushNotification.ToInt() );
                break;
                
              case PushNotificationType.SHOP1:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_SHOP1, _isPushNotification.ToInt() );
                break;
                
              case PushNotificationType.SHOP2:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_SHOP2, _isPushNotification.ToInt() );
                break;
                
              case PushNotificationType.SHOP3:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_SHOP3, _isPushNotification.ToInt() );
                break;

              case PushNotificationType.SHOP4:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_SHOP4, _isPushNotification.ToInt() );
                break;

              case PushNotificationType.SHOP5:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_SHOP5, _isPushNotification.ToInt() );
                break;

              case PushNotificationType.STAMINA_RECOVERY:
                EncryptedPlayerPrefs.SetInt( PUSH_NOTIFICATION_STAMINA_RECOVERY, _isPushNotification.ToInt() );
                break;
            }

            // Save runs on every call, even one that wrote nothing, so each change is flushed to
            // storage at once.
            EncryptedPlayerPrefs.Save();
        }
    }
}
