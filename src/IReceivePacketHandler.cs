namespace Saga
{
	/// <summary>
	/// A listener that its scene hands the replies it forwards.
	/// </summary>
	public interface IReceivePacketHandler : NotifyHandler.INotifyListener
	{
		void NotifyReceivePacket(IMessage _msg);
	}
}
