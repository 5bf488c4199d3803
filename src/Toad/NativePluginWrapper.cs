/*
 * An abstract base whose three pairs of methods attach and detach this instance's virtual handlers
 * to the static events of the plug-in's Billing, NotificationService and FeatureGameServices.
 * Every handler does nothing here, so a subclass overrides only the callbacks it cares about.
 * Because the events are static, a registered instance stays referenced and keeps receiving
 * callbacks until the matching Unregister call. Calling a Register method twice subscribes twice,
 * so each callback runs twice; an Unregister with nothing registered has no effect.
 */
using VoxelBusters.NativePlugins;

namespace Toad
{
	/// <summary>
	/// The base of the game's receivers of device plug-in callbacks (billing, notifications, game
	/// services): Register*Event connects the overridable handlers to the plug-in's events and
	/// Unregister*Event disconnects them.
	/// </summary>
	public abstract class NativePluginWrapper
	{
		public void RegisterBillingEvent()
		{
			// Each handler becomes a delegate bound to this instance, and since the method is
			// virtual the subclass override is what runs.
			Billing.DidFinishProductsRequestEvent += this.DidFinishProductsRequestEvent;
			Billing.DidReceiveTransactionInfoEvent += this.DidReceiveTransactionInfoEvent;
		}

		public void UnregisterBillingEvent()
		{
			// Removal finds the handlers added by RegisterBillingEvent because delegates with the
			// same target and method compare equal.
			Billing.DidFinishProductsRequestEvent -= this.DidFinishProductsRequestEvent;
			Billing.DidReceiveTransactionInfoEvent -= this.DidReceiveTransactionInfoEvent;
		}

		public void RegisterNotificationEvent()
		{
			// All five notification handlers are attached and detached together, never one at a
			// time.
			NotificationService.DidLaunchWithLocalNotificationEvent += this.DidLaunchWithLocalNotificationEvent;
			NotificationService.DidLaunchWithRemoteNotificationEvent += this.DidLaunchWithRemoteNotificationEvent;
			NotificationService.DidReceiveLocalNotificationEvent += this.DidReceiveLocalNotificationEvent;
			NotificationService.DidReceiveRemoteNotificationEvent += this.DidReceiveRemoteNotificationEvent;
			NotificationService.DidFinishRegisterForRemoteNotificationEvent += this.DidFinishRegisterForRemoteNotificationEvent;
		}

		public void UnregisterNotificationEvent()
		{
			NotificationService.DidLaunchWithLocalNotificationEvent -= this.DidLaunchWithLocalNotificationEvent;
			NotificationService.DidLaunchWithRemoteNotificationEvent -= this.DidLaunchWithRemoteNotificationEvent;
			NotificationService.DidReceiveLocalNotificationEvent -= this.DidReceiveLocalNotificationEvent;
			NotificationService.DidReceiveRemoteNotificationEvent -= this.DidReceiveRemoteNotificationEvent;
			NotificationService.DidFinishRegisterForRemoteNotificationEvent -= this.DidFinishRegisterForRemoteNotificationEvent;
		}

		public void RegisterGameServicesEvent()
		{
			// Only authentication and sign-out results are delivered through this base.
			FeatureGameServices.DidFinishGameServicesAuthenticateEvent += this.DidFinishGameServicesAuthenticateEvent;
			FeatureGameServices.DidFinishGameServicesSignOutEvent += this.DidFinishGameServicesSignOutEvent;
		}

		public void UnregisterGameServicesEvent()
		{
			FeatureGameServices.DidFinishGameServicesAuthenticateEvent -= this.DidFinishGameServicesAuthenticateEvent;
			FeatureGameServices.DidFinishGameServicesSignOutEvent -= this.DidFinishGameServicesSignOutEvent;
		}

		/* Billing */
		protected virtual void DidFinishProductsRequestEvent(BillingProduct[] _registryProductsList, string _error)
		{
		}

		/// <summary>
		/// Like every handler here, the default body ignores its arguments, including the error
		/// text.
		/// </summary>
		protected virtual void DidReceiveTransactionInfoEvent(BillingTransaction[] _transactionList, string _error)
		{
		}

		/* Notification */
		protected virtual void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
		{
		}

		protected virtual void DidLaunchWithRemoteNotificationEvent(CrossPlatformNotification _notification)
		{
		}

		protected virtual void DidReceiveLocalNotificationEvent(CrossPlatformNotification _notification)
		{
		}

		protected virtual void DidReceiveRemoteNotificationEvent(CrossPlatformNotification _notification)
		{
		}

		/// <summary>
		/// Unless a subclass overrides this, the device token reported here is not kept anywhere.
		/// </summary>
		protected virtual void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error)
		{
		}

		/* GameServices */
		protected virtual void DidFinishGameServicesAuthenticateEvent(bool _success, string _error)
		{
		}

		/// <summary>
		/// The success flag and error text go unused unless a subclass overrides this.
		/// </summary>
		protected virtual void DidFinishGameServicesSignOutEvent(bool _success, string _error)
		{
		}
	}
}
