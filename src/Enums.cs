namespace Saga
{
	/// <summary>
	/// Id holders named by the character screens.
	/// </summary>
	public class Enums
	{
		/// <summary>
		/// Packet ids; a request and its reply share the id.
		/// </summary>
		public static class PacketType
		{
			/// <summary>Pours mana into a character; the request carries "character_id" and "mana".</summary>
			public const int CHARA_ENHANCE = 310;
		}
	}
}
