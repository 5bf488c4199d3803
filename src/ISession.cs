namespace Saga
{
	/// <summary>
	/// A connection to one of the servers (auth, game or co-op battle).
	/// </summary>
	public interface ISession
	{
		void Connect(string _url);

		void Disconnect();

		void Send(IMessage _msg);

		void Send2(IMessage _msg);

		bool IsConnected();
	}
}
