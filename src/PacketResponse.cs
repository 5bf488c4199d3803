namespace Saga
{
	/// <summary>
	/// Failure state codes of the co-op battle server that the client tells apart.
	/// </summary>
	public sealed class PacketResponse
	{
		/// <summary>
		/// The request timed out on the client (the state code the sessions set on time-out).
		/// </summary>
		public static readonly PacketResponse TIMEOUT_ERROR = new PacketResponse(3);

		/// <summary>
		/// The battle of the room has already finished.
		/// </summary>
		public static readonly PacketResponse BATTLE_FINISHED = new PacketResponse(5001);

		/// <summary>
		/// The room does not exist (any more).
		/// </summary>
		public static readonly PacketResponse INVALID_ROOM = new PacketResponse(5002);

		/// <summary>
		/// The room has no free seat left.
		/// </summary>
		public static readonly PacketResponse EXCEED_ENTRY_LIMIT = new PacketResponse(5009);

		private PacketResponse(int _code)
		{
			this.Code = _code;
		}

		/// <summary>
		/// The state code of the reply.
		/// </summary>
		public int Code { get; private set; }
	}
}
