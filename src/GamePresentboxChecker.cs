/*
 * Fetches the first page of the present inbox and stores the reported item count in the announce
 * state. Use it by constructing it to register the reply handler, calling CheckStart, polling
 * IsCompleted and then calling Dispose.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// お知らせの判定
	/// </summary>
	public class GamePresentboxChecker : IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;

		public GamePresentboxChecker()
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
			RequestInboxList();
		}

		private void RequestInboxList()
		{
			// Only page 1 is requested, and inbox_count is read from that reply.
			var param = new Dictionary<string, object>()
			{
				{"page", 1}
			};
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.INBOX_LIST, param));
		}

		/// <summary>
		/// プレゼント一覧の情報を受け取る
		/// </summary>
		/// <returns>The inbox list.</returns>
		/// <param name="_msg">Message.</param>
		[PacketDispatch(PacketMessage.Api.INBOX_LIST)]
		public PacketResult ResponseInboxList(IMessage _msg)
		{
			// Tutorial and failure replies complete the check but keep the previous
			// PresentBoxCount.
			if (_msg.StateCode == (int)PacketMessage.Common.TUTORIAL)
			{
				// チュートリアル解禁アチーブメントクリア状態未同期状態
				IsCompleted = true;
				return PacketResult.SUCCESS;
			}

			if (!_msg.IsStateOK)
			{
				IsCompleted = true;
				return PacketResult.SUCCESS;
			}

			// A successful reply without inbox_count resets the count to zero instead of keeping
			// the old value.
			if (_msg.MessageData.ContainsKey("inbox_count"))
			{
				GameManager.GetGameAnnounce().PresentBoxCount = _msg.MessageData["inbox_count"].ToInt();
			}
			else
			{
				GameManager.GetGameAnnounce().PresentBoxCount = 0;
			}

			IsCompleted = true;
			return PacketResult.SUCCESS;
		}
	}
}
