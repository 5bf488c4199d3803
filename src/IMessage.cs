using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// A packet sent to or received from a server: its type, its data and its state.
	/// </summary>
	public interface IMessage
	{
		int PacketType { get; set; }

		Dictionary<string, object> MessageData { get; set; }

		string JsonMessage { get; set; }

		int StateCode { get; set; }

		bool IsStateOK { get; set; }

		int SendState { get; set; }

		int TimeOutSecond { get; set; }

		DateTime TimeOutStartTime { get; set; }
	}
}
