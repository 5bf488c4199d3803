namespace Saga
{
	/// <summary>
	/// Game-server event ids used as packet types.
	/// </summary>
	public enum ServerEvent
	{
		/// <summary>
		/// The co-op battle history list (reply key "history"), answered on the same id.
		/// </summary>
		CONNECT_BATTLE_HISTORIES = 5502,
	}
}
