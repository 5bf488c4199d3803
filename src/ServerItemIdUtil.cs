namespace Saga
{
	/// <summary>
	/// Ids of server items that the client names.
	/// </summary>
	public class ServerItemIdUtil
	{
		/// <summary>
		/// Token ids of the exchange tokens; Gold is the token a helper's owner is paid in.
		/// </summary>
		public enum ExchangeTokenElementalType
		{
			Gold = 5001,
		}
	}
}
