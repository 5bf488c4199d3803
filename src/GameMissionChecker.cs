/*
 * Runs two separate request-reply checks against the game server: one counts cleared achievements
 * into the announce state, and the other confirms the free-video stamina recovery. Each start call
 * resets IsCompleted and sends its request. The matching reply handler sets IsCompleted for the
 * caller to poll.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// ゲーム内のお知らせ関連情報をまとめる
	/// </summary>
	public class GameMissionChecker : IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;

		public GameMissionChecker()
		{
			// Registered at construction, so this instance receives both reply types until
			// Dispose.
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

		public void FreeStaminaCheckStart()
		{
			IsCompleted = false;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.RECOVER_STAMINA_FOR_FREE_VIDEO_END));
		}

		[PacketDispatch(PacketMessage.Api.RECOVER_STAMINA_FOR_FREE_VIDEO_END)]
		public PacketResult ResponseFreeStaminaCheck(IMessage _msg)
		{
			// Completes on any reply, whatever its state code.
			IsCompleted = true;
			return PacketResult.SUCCESS;
		}

		private void RequestInboxList()
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.GET_ACHIEVEMENT_LIST));
		}

		/// <summary>
		/// アチーブメントの情報を受け取る
		/// </summary>
		/// <returns>The achievement list.</returns>
		/// <param name="_msg">Message.</param>
		[PacketDispatch(PacketMessage.Api.GET_ACHIEVEMENT_LIST)]
		public PacketResult ResponseAchievementList(IMessage _msg)
		{
			// Tutorial and failure replies still mark the check complete, but MissionCount stays
			// as it was.
			if(_msg.StateCode == (int)PacketMessage.Common.TUTORIAL)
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

			// Without this key, MissionCount also keeps its previous value.
			if (_msg.MessageData.ContainsKey("clear_achievement_ids"))
			{
				List<int> clearMissionIds = new List<int>();
				foreach (var id in (List<object>)_msg.MessageData["clear_achievement_ids"])
				{
					clearMissionIds.Add(id.ToInt());
				}

				// An empty list sets MissionCount to zero.
				GameManager.GetGameAnnounce().MissionCount = clearMissionIds.Count;
			}

			IsCompleted = true;
			return PacketResult.SUCCESS;
		}
	}
}
