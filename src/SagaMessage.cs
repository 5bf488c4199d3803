namespace Saga
{
	/// <summary>
	/// Scope for the reply handler tag that Quest uses.
	/// </summary>
	public class SagaMessage
	{
		/// <summary>
		/// Tags a reply handler with its packet id. It is a PacketDispatch, so
		/// Network.GetPacketHandler finds the methods tagged with it.
		/// </summary>
		internal class PacketDispatchAttribute : PacketDispatch
		{
			public PacketDispatchAttribute(int _packet) : base(_packet)
			{
			}
		}
	}
}
