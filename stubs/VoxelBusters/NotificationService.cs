// Stand-in for VoxelBusters Cross Platform Native Plugins' notification feature
// (NPBinding.NotificationService): local notifications are recorded, not shown; remote
// notifications are unavailable (registering answers with an error on the next frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace VoxelBusters.NativePlugins
{
	public delegate void NotificationEventHandler(CrossPlatformNotification _notification);

	public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);

	[Flags]
	public enum NotificationType
	{
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public enum eNotificationRepeatInterval
	{
		NONE,
		DAY
	}

	public class NotificationService
	{
		private readonly List<string> scheduledIds = new List<string>();
		private int count;

		/// <summary>Never raised: the stand-in device delivers no notification.</summary>
		public static event NotificationEventHandler DidLaunchWithLocalNotificationEvent;

		/// <summary>Never raised: the stand-in device delivers no notification.</summary>
		public static event NotificationEventHandler DidLaunchWithRemoteNotificationEvent;

		/// <summary>Never raised: the stand-in device delivers no notification.</summary>
		public static event NotificationEventHandler DidReceiveLocalNotificationEvent;

		/// <summary>Never raised: the stand-in device delivers no notification.</summary>
		public static event NotificationEventHandler DidReceiveRemoteNotificationEvent;

		/// <summary>Raised after RegisterForRemoteNotifications, with no token and an error.</summary>
		public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;

		/// <summary>The local notifications scheduled and not cancelled, in the order they were scheduled.</summary>
		public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();

		/// <summary>The types last given to RegisterNotificationTypes.</summary>
		public NotificationType RegisteredNotificationTypes { get; private set; }

		/// <summary>True after RegisterForRemoteNotifications, false after UnregisterForRemoteNotifications.</summary>
		public bool RegisteredForRemoteNotifications { get; private set; }

		public void RegisterNotificationTypes(NotificationType _notificationTypes)
		{
			this.RegisteredNotificationTypes = _notificationTypes;
		}

		public void RegisterForRemoteNotifications()
		{
			this.RegisteredForRemoteNotifications = true;
			NPBinding.Post(() =>
			{
				RegisterForRemoteNotificationCompletion handler = DidFinishRegisterForRemoteNotificationEvent;
				if (handler != null)
				{
					handler(null, "Remote notifications are not available on the stand-in device.");
				}
			});
		}

		public void UnregisterForRemoteNotifications()
		{
			this.RegisteredForRemoteNotifications = false;
		}

		/// <summary>Records the notification and returns its id.</summary>
		public string ScheduleLocalNotification(CrossPlatformNotification _notification)
		{
			this.count++;
			string id = "notification." + this.count.ToString(CultureInfo.InvariantCulture);
			this.scheduledIds.Add(id);
			this.ScheduledNotifications.Add(_notification);
			return id;
		}

		public void CancelLocalNotification(string _notificationID)
		{
			int index = this.scheduledIds.IndexOf(_notificationID);
			if (index >= 0)
			{
				this.scheduledIds.RemoveAt(index);
				this.ScheduledNotifications.RemoveAt(index);
			}
		}

		public void CancelAllLocalNotification()
		{
			this.scheduledIds.Clear();
			this.ScheduledNotifications.Clear();
		}

		/// <summary>Removes the notifications shown in the device's notification area: none are shown.</summary>
		public void ClearNotifications()
		{
		}
	}

	public class CrossPlatformNotification
	{
		public string AlertBody { get; set; }

		public DateTime FireDate { get; set; }

		public eNotificationRepeatInterval RepeatInterval { get; set; }

		public IDictionary UserInfo { get; set; }

		public string SoundName { get; set; }

		public iOSSpecificProperties iOSProperties { get; set; }

		public AndroidSpecificProperties AndroidProperties { get; set; }

		public class iOSSpecificProperties
		{
			public string AlertAction { get; set; }

			public bool HasAction { get; set; }
		}

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }

			public string TickerText { get; set; }

			public string LargeIcon { get; set; }
		}
	}
}
