namespace Saga
{
	/// <summary>
	/// Packet ids that a scene forwards to its listeners.
	/// </summary>
	public enum MessageDefines
	{
		/// <summary>
		/// Reply to the co-op party fix, which the party scene hands to its formation.
		/// </summary>
		PartyHolderBind = PacketType.CONNECT_BATTLE_FIXED,
	}
}
