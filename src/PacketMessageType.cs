namespace Saga
{
	/// <summary>
	/// Packet ids of the co-op requests that the requester sends by name.
	/// </summary>
	public static class PacketMessageType
	{
		public const int CONNECT_BATTLE_ENTRY_RESERVATION = 5003;
		public const int CONNECT_BATTLE_RESERVE_CANCEL = 5004;
		public const int CONNECT_BATTLE_MATCHING = 5501;
		public const int CONNECT_BATTLE_JOININGROOM = 5513;
		public const int CONNECT_BATTLE_NOTIFICATION = 5514;
	}
}
