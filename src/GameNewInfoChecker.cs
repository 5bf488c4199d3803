/*
 * Tracks whether news has been read by comparing timestamps. One call fetches the read and latest
 * times from the server into the announce state, and another marks news as read. The constructor
 * registers the reply handlers; CheckStart sends the fetch and the reply sets IsCompleted; Dispose
 * unregisters.
 */
using System;

namespace Saga
{
	/// <summary>
	/// 更新情報の未確認を判定
	/// </summary>
	public class GameNewInfoChecker : IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;

		public GameNewInfoChecker()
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
			RequestGetInfoLatest();
		}

		private void RequestGetInfoLatest()
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.GET_INFO_LATEST));
		}

		[PacketDispatch(PacketMessage.Api.GET_INFO_LATEST)]
		public PacketResult ResponseGetInfoLatest(IMessage _msg)
		{
			// Zero is passed for any value the reply lacks, or for both when the reply failed, and
			// the check still completes.
			long readTime = 0;
			long latestTime = 0;
			if (_msg.IsStateOK)
			{
				// 受け取った情報を格納
				if (_msg.MessageData.ContainsKey("read_time"))
				{
					readTime = _msg.MessageData["read_time"].ToLong();
				}
				if (_msg.MessageData.ContainsKey("latest_time"))
				{
					latestTime = _msg.MessageData["latest_time"].ToLong();
				}
			}
			GameManager.GetGameAnnounce().SetInfoTimestamp(readTime, latestTime);
			IsCompleted = true;
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// 更新情報を最新にする（情報更新を見たことにする）
		/// </summary>
		/// <param name="_readTime">更新情報を見た時刻</param>
		public void RequestSetInfoLatest(long _readTime = -1)
		{
			// Does nothing while disconnected, so neither the server nor the local timestamp
			// changes.
			if (!Network.Instance.GameServer.IsConnected())
			{
				return;
			}

			long readTime = _readTime;
			// Any negative value, including the default -1, becomes the current UTC time in Unix
			// form.
			if (readTime < 0)
			{
				readTime = TimeUtil.GetUnixTime(TimeUtil.UtcNow);
			}

			// ゲームサーバーに通知する
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.SET_INFO_LATEST));

			// 更新情報を見た時刻を記録しておく
			GameManager.GetGameAnnounce().SetInfoTimestamp(readTime);
		}

		[PacketDispatch(PacketMessage.Api.SET_INFO_LATEST)]
		public PacketResult ResponseSetInfoLatest(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				// A failure shows a popup. The read time already stored locally when the request
				// was sent is not rolled back.
				return PacketResult.POPUP_FAILURE;
			}

			return PacketResult.SUCCESS;
		}
	}
}
