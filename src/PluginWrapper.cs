/*
 * Receives native plugin callbacks for billing, notifications and game services by overriding the
 * NativePluginWrapper hooks, and only the two billing hooks do anything. When a product list
 * arrives, the first product is shown in an OK/Cancel message box, and pressing OK asks
 * NativePluginManager to buy that product. Transaction info is shown by displaying the first
 * transaction. One shared instance is created on first access through Instance.
 */
using VoxelBusters.NativePlugins;
using SimpleJSON;
using Toad;

namespace Saga
{
	public class PluginWrapper : NativePluginWrapper
	{
		public PluginWrapper()
		{
		}

		private static PluginWrapper instance = null;
		private static object instanceLock = new object();
		public static PluginWrapper Instance
        {
            get
            {
                // The lock makes the null check and the creation a single step, so concurrent
                // first reads still create only one instance.
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new PluginWrapper();
                    }
                    return instance;
                }
            }
        }

		/* Billing */
		protected override void DidFinishProductsRequestEvent (BillingProduct[] _registryProductsList, string _error)
		{
			// Only element 0 is shown and offered for purchase, so this relies on the list holding
			// at least one product.
			MessageBox.Show (_registryProductsList[0].ToString(), null, ((sender, result) => {
				if (result == MessageBoxConst.MsgBoxResult.OK) {
					// This runs only when the box closes with OK; Cancel leaves the purchase
					// unstarted.
					NativePluginManager.Instance.BuyBillingProduct(_registryProductsList[0].ProductIdentifier);
				}
			} ), UnityEngine.TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK_CANCEL, MessageBox.WindowSize.DEFAULT);
		}

		protected override void DidReceiveTransactionInfoEvent (BillingTransaction[] _transactionList, string _error)
		{
			MessageBox.Show (_transactionList [0].ToString());
		}

		/* Notification */
		protected override void DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)
		{			
		}

		protected override void DidLaunchWithRemoteNotificationEvent (CrossPlatformNotification _notification)
		{
			
		}

		protected override void DidReceiveLocalNotificationEvent (CrossPlatformNotification _notification)
		{
			
		}

		protected override void DidReceiveRemoteNotificationEvent (CrossPlatformNotification _notification)
		{	
			
		}

		protected override void DidFinishRegisterForRemoteNotificationEvent (string _deviceToken, string _error)
		{
			
		}

		/* GameServices */
		protected override void DidFinishGameServicesAuthenticateEvent (bool _success, string _error)
		{	
		}

		protected override void DidFinishGameServicesSignOutEvent (bool _success, string _error)
		{	
		}
	}

}
