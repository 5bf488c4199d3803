/*
 * Schedules the game's local device notifications through the NPBinding notification service.
 * Initialize must finish first: it loads the notification text file through I18n and copies the
 * listed strings into _textTable, which RegisterNotification and SetSagaLocalPush read. Each time
 * the app is paused, all pending notifications are cancelled and rebuilt from the player's push
 * settings: daily shop and stamina reminders at fixed local times, plus a one-off stamina recovery
 * notice whose time comes from the stamina listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;


namespace Saga {
	public class LocalNotification : SingletonMonoBehaviour<LocalNotification>, NotifyHandler.INotifyListener, Player.IChangeStaminaMaxTimeListener
	{
		#region --- protected/private constant strings ---
		protected const string _TEXT_FILE = "notification";
		#endregion
		
		#region --- private member variables ---
		/// <summary>
		/// Makes Initialize do its loading only once; later calls end at once.
		/// </summary>
		protected bool _inited;
		protected Dictionary<string, string> _textTable;
		/// <summary>
		/// Only these keys are copied into _textTable, so a lookup of any other key throws
		/// KeyNotFoundException.
		/// </summary>
		protected readonly string[] textList = new string[] { "notify_android_title", "notify_stamina1", "notify_stamina2", "notify_stamina3"
															, "notify_shop1", "notify_shop2", "notify_shop3", "notify_shop4", "notify_shop5", "notify_stamina_recovery"};
		#endregion

		#region --- private properties ---
		/// <summary>
		/// Starts at DateTime.MinValue, so no recovery notice is scheduled until
		/// ChangeStaminaMaxTime has run.
		/// </summary>
		protected DateTime _staminaRecoverEndTime = new DateTime ();
		#endregion

		#region --- static methods ---
		protected static LocalNotification _instance = null;
		/// <summary>
		/// Creates a persistent GameObject named LocalNotification on first access and keeps it in
		/// _instance.
		/// </summary>
		public static LocalNotification Instance
		{
			get{
				if( _instance == null )
				{
					GameObject obj = new GameObject( "LocalNotification" );
					_instance = obj.AddComponent<LocalNotification>();
					DontDestroyOnLoad(obj);
				}
				return _instance;
			}
		}
		#endregion

		#region --- public/internal methods ---
		public IEnumerator Initialize()
		{
			if( _inited )
				yield break;

			// The table is rebuilt from empty and filled only after the text file has finished
			// loading, checked once per frame.
			_textTable = new Dictionary<string, string>();
			I18n.Instance.Load( _TEXT_FILE );
			while( !I18n.Instance.IsLoaded( _TEXT_FILE ) ){ yield return null; }
			
			for( int i=0; i<textList.Length; ++i )
			{
				string key = textList[i];
				_textTable[key] = I18n.Instance.t( key, _TEXT_FILE );
			}
			// The text file is unloaded once the strings are copied, so later lookups use
			// _textTable only.
			I18n.Instance.Unload( _TEXT_FILE );
			
			_inited = true;
		}
		
		/// <summary>
		/// Cancelling before rescheduling stops each pause from stacking duplicates on top of
		/// notifications from earlier pauses. Resuming does nothing.
		/// </summary>
		void OnApplicationPause( bool pauseStatus )
		{
			if( pauseStatus )
			{
				CancelAllLocalNotifications ();
				SetSagaLocalPush ();
			}
		}

		public void CancelAllLocalNotifications()
		{
			NPBinding.NotificationService.CancelAllLocalNotification();
		}

		/// <summary>
		/// For daily repeats, a fire time that has already passed today is moved one day ahead; for
		/// example, at 10:00 a 5:00 reminder first fires at 5:00 tomorrow. _textTable must be
		/// filled for the Android title. Returns the ID the service gives the scheduled
		/// notification.
		/// </summary>
		public string RegisterNotification( DateTime dateTime, string text, eNotificationRepeatInterval repeatInterval = eNotificationRepeatInterval.NONE )
		{
			if (repeatInterval == eNotificationRepeatInterval.DAY) {
				if (dateTime < DateTime.Now) {
					dateTime = dateTime.AddDays (1f);
				}
			}

			CrossPlatformNotification.iOSSpecificProperties iosProp= new CrossPlatformNotification.iOSSpecificProperties();
			iosProp.HasAction = true;
			iosProp.AlertAction = "alert action";

			CrossPlatformNotification.AndroidSpecificProperties androidProp = new CrossPlatformNotification.AndroidSpecificProperties();
			androidProp.ContentTitle = _textTable ["notify_android_title"];
			androidProp.TickerText = text;
			androidProp.LargeIcon = "LocalPushIcon.png";


			CrossPlatformNotification notification = new CrossPlatformNotification();
			notification.AlertBody   = text;
			notification.FireDate   = dateTime;
			notification.RepeatInterval = repeatInterval;
			notification.iOSProperties 		= iosProp;
			notification.AndroidProperties 	= androidProp;

			return NPBinding.NotificationService.ScheduleLocalNotification(notification);
		}

		public void SetSagaLocalPush()
		{
			bool shop1 = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.SHOP1);
			bool shop2 = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.SHOP2);
			bool shop3 = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.SHOP3);
			bool shop4 = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.SHOP4);
			bool shop5 = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.SHOP5);
			bool stamina = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.STAMINA);
			bool staminaRecovery = PushNotificationSetting.GetPushNotificationSetting (PushNotificationSetting.PushNotificationType.STAMINA_RECOVERY);
			// DateTime.Parse of a time-only string gives that time on today's date in local time,
			// which RegisterNotification then moves to tomorrow if it has already passed.
			if (shop1)			RegisterNotification (DateTime.Parse ("5:00:00"),  _textTable ["notify_shop1"], eNotificationRepeatInterval.DAY); 
			if (shop2)			RegisterNotification (DateTime.Parse ("9:00:00"),  _textTable ["notify_shop2"], eNotificationRepeatInterval.DAY); 
			if (shop3)			RegisterNotification (DateTime.Parse ("12:00:00"),  _textTable ["notify_shop3"], eNotificationRepeatInterval.DAY); 
			if (shop4)			RegisterNotification (DateTime.Parse ("18:00:00"),  _textTable ["notify_shop4"], eNotificationRepeatInterval.DAY);
			if (shop5)			RegisterNotification (DateTime.Parse ("21:00:00"),  _textTable ["notify_shop5"], eNotificationRepeatInterval.DAY); 
			if (stamina) {
				RegisterNotification (DateTime.Parse ("12:00:00"),  _textTable ["notify_stamina1"], eNotificationRepeatInterval.DAY);
				RegisterNotification (DateTime.Parse ("18:00:00"),  _textTable ["notify_stamina2"], eNotificationRepeatInterval.DAY);
				RegisterNotification (DateTime.Parse ("21:00:00"),  _textTable ["notify_stamina3"], eNotificationRepeatInterval.DAY);
			}
			// The recovery notice is one-shot and is scheduled only while its time is still ahead.
			if (staminaRecovery && DateTime.Now < _staminaRecoverEndTime) {
				RegisterNotification (_staminaRecoverEndTime,  _textTable ["notify_stamina_recovery"], eNotificationRepeatInterval.NONE);
			}
		}
		#endregion

		#region --- stamina listener ---
		/// <summary>
		/// param is a count of seconds from now; for example, 1800 sets the recovery time half an
		/// hour after the call.
		/// </summary>
		public void ChangeStaminaMaxTime(int param) {
			_staminaRecoverEndTime = DateTime.Now.AddSeconds (param);
		}
		#endregion
	}
} // namespace Saga
