namespace Saga
{
	/// <summary>
	/// Packet ids of the character evolution and release requests; a request and its reply share
	/// the id.
	/// </summary>
	public static class PacketEventId
	{
		/// <summary>Evolves a character; the request carries "character_id" and "item_id".</summary>
		public const int CHARACTER_EVOLUTION = 304;
		/// <summary>Releases a character; the request carries "character_id".</summary>
		public const int CHARACTER_RELEASE = 311;
	}
}
