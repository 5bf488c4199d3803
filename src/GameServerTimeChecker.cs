/*
 * Calibrates device time against the server. The request carries the current client time in
 * milliseconds. The reply's client_time_millis and server_time_millis go to TimeUtil.SyncTime
 * together with the time the reply arrived. Use it by constructing, calling CheckStart, polling
 * IsCompleted and then calling Dispose.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// サーバの時間を取得し、端末の時間を校正する
	/// </summary>
	public class GameServerTimeChecker : IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;

		public GameServerTimeChecker()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			IsCompleted = false;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is completed.
		/// </summary>
		/// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
		public bool IsCompleted { get; private set; }

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		}

		public void CheckStart()
		{
			IsCompleted = false;
			GetServerTime();
		}

		private void GetServerTime()
		{
			DateTime now = DateTime.UtcNow;
			// The Unix time times 1000 plus the millisecond part: 1000 and 250 ms give 1000250.
			long clientTimeMillis = TimeUtil.GetUnixTime(now) * 1000 + now.Millisecond;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.GET_SERVER_TIME,
				new Dictionary<string, object>()
				{
					{"client_time_millis", clientTimeMillis}
				}));
		}

		[PacketDispatch(PacketMessage.Api.GET_SERVER_TIME)]
		public PacketResult ReceivedGetServerTime(IMessage _msg)
		{
			// The state code is read from the message data itself. A missing or non-success code,
			// or a missing time field, shows a reload popup and leaves IsCompleted false.
			if (!_msg.MessageData.ContainsKey("state_code") ||
				_msg.MessageData["state_code"].ToInt() != (int)PacketMessage.Common.SUCCESS)
			{
				return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}

			if (!_msg.MessageData.ContainsKey("client_time_millis") ||
				!_msg.MessageData.ContainsKey("server_time_millis"))
			{
				return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}

			DateTime now = DateTime.UtcNow;
			// Measured on arrival with the same formula as the request, so all three values share
			// one scale.
			long responseTimeMillis = TimeUtil.GetUnixTime(now) * 1000 + now.Millisecond;
			TimeUtil.SyncTime(
				_msg.MessageData["client_time_millis"].ToLong(),
				_msg.MessageData["server_time_millis"].ToLong(),
				responseTimeMillis);

			IsCompleted = true;
			return PacketResult.SUCCESS;
		}
	}
}
