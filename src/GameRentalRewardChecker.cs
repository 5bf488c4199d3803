/*
 * Asks the server whether a rental reward notice is pending and copies the answer into
 * EnableOperationRentalReward. Callers construct it, call CheckStart, poll IsCompleted and then
 * Dispose, as with the other checkers.
 */
using System;

using PacketMessage = Saga.PacketMessage;

namespace Saga
{
	/// <summary>
	/// お知らせの判定
	/// </summary>
	public class GameRentalRewardChecker : IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;

		public GameRentalRewardChecker()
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
			// Each start clears the flag and only a reply can set it, so a tutorial reply, a
			// failure or a missing is_notice key all leave it false.
			RequestGetRentalRewardNotice();

			// 活性非活性状態もリセット
			GameManager.GetGameAnnounce().EnableOperationRentalReward = false;
		}

		private void RequestGetRentalRewardNotice()
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.GET_RENTAL_REWARD_NOTICE));
		}

		/// <summary>
		/// レンタル報酬の通知情報を受け取る
		/// </summary>
		/// <returns>The rental reward notice.</returns>
		/// <param name="_msg">Message.</param>
		[PacketDispatch(PacketMessage.Api.GET_RENTAL_REWARD_NOTICE)]
		public PacketResult ResponseGetRentalRewardNotice(IMessage _msg)
		{
			// Tutorial and failure replies still complete the check, so polling ends.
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

			if (_msg.MessageData.ContainsKey("is_notice"))
			{
				int receiveReward = _msg.MessageData["is_notice"].ToInt();

				// Only the value 1 enables it; 0, 2 or any other number gives false.
				GameManager.GetGameAnnounce().EnableOperationRentalReward = (receiveReward == 1) ?  true : false;
			}

			IsCompleted = true;
			return PacketResult.SUCCESS;
		}
	}
}
