using System;
using System.Collections.Generic;
using System.Linq;

namespace Saga
{
	/// <summary>
	/// ガチャ運用表示
	/// </summary>
	public class GameGachaChecker : IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;
		private List<GachaModel> gachaModels;

		public GameGachaChecker()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			// Registered at construction; the owner must call Dispose or the handler stays
			// registered.
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			IsCompleted = false;
		}

		public static void CheckEnableGacha(List<GachaModel> _gachaModels)
		{
			bool isEnableFreeGacha = IsEnableFreeGacha(_gachaModels);
			GameManager.GetGameAnnounce().EnableOperationGacha = isEnableFreeGacha;

			// The next free time is only recorded when no free draw is available now; a gap of -1
			// (none waiting) leaves the old value in place.
			if (!isEnableFreeGacha)
			{
				int nextFreeGachaInterval = GetNextFreeGachaInterval(_gachaModels);
				if (0 < nextFreeGachaInterval)
				{
					// Stored as whole seconds on the realtimeSinceStartup clock, so it only
					// compares with values from that clock, not wall time; e.g. started at 120.7s
					// with 300s left gives 420.
					GameManager.GetGameAnnounce().NextFreeGachaTime = (int)UnityEngine.Time.realtimeSinceStartup + nextFreeGachaInterval;
				}
			}
		}

		/// <summary>
		/// 配下にフリーで回せるガチャがあるか
		/// </summary>
		/// <returns><c>true</c>, if enable free gacha was ised, <c>false</c> otherwise.</returns>
		/// <param name="_gachaModels">Gacha models.</param>
		private static bool IsEnableFreeGacha(List<GachaModel> _gachaModels)
		{
			for (int i = 0; i < _gachaModels.Count; i++)
			{
				if (_gachaModels[i].gachas.Any(gacha =>
						gacha.Value.IsFree() && gacha.Value.IsRollableFree())
					)
				{
					return true;
				}
			}
			return false;
		}

		private static int GetNextFreeGachaInterval(List<GachaModel> _gachaModels)
		{
			// -1 means no waiting free draw was found; any real remaining time is above zero, so
			// the first hit replaces it.
			int nextFreeGachaMinTime = -1;
			for (int i = 0; i < _gachaModels.Count; i++)
			{
				var nextFreeGachas = _gachaModels[i].gachas.Where(gacha =>
						gacha.Value.IsWaitFree() && 0 < gacha.Value.counter.nextFreeRemainTime
					)
					.Select(gacha =>
						new { time = gacha.Value.counter.nextFreeRemainTime }
					);
				// Min throws on an empty sequence, so categories with no waiting free draw are
				// skipped.
				if (0 < nextFreeGachas.Count())
				{
					var freeTimes = nextFreeGachas.Select(t => t.time).Min();
					if (nextFreeGachaMinTime < 0)
					{
						nextFreeGachaMinTime = freeTimes;
					}
					else
					{
						nextFreeGachaMinTime = Math.Min(nextFreeGachaMinTime, freeTimes);
					}
				}
			}
			return nextFreeGachaMinTime;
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
			RequestGachaInfoList();
		}

		private void RequestGachaInfoList()
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.SCOUT_GET_GACHA_INFO));
		}

		/// <summary>
		/// ガチャ情報を受け取る
		/// </summary>
		/// <returns>The gacha info list.</returns>
		/// <param name="_msg">Message.</param>
		[PacketDispatch(PacketMessage.Api.SCOUT_GET_GACHA_INFO)]
		public PacketResult ResponseGachaInfoList(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}

			ExpandGachaModels(_msg.MessageData["gacha_info"].ToString());
			IsCompleted = true;
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// ガチャモデルを展開
		/// </summary>
		/// <param name="_jsonGachaInfo">ガチャ情報JSON</param>
		private void ExpandGachaModels(string _jsonGachaInfo)
		{
			var gachaInfo = SimpleJSON.JSON.Parse(_jsonGachaInfo);

			// The first reply builds the list; later replies only update categories already known,
			// so a category that first appears later is not added.
			if (gachaModels == null)
			{
				gachaModels = new List<GachaModel>();

				foreach (SimpleJSON.JSONNode jsonCategory in gachaInfo.Childs)
				{
					try
					{
						gachaModels.Add(GachaModel.Create(jsonCategory));
					}
					catch (GachaModel.InvalidGachaParameterException)
					{
						// A category with bad parameters is dropped on the first build and left
						// unchanged on update, so one bad entry does not fail the whole reply.
						continue;
					}
				}
			}
			else
			{
				for (int i = 0; i < gachaModels.Count; i++)
				{
					string key = gachaModels[i].categoryId.ToString();
					SimpleJSON.JSONNode jsonCategory = gachaInfo[key];
					if (jsonCategory == null)
					{
						continue;
					}
					try
					{
						gachaModels[i].UpdateByParameters(jsonCategory);
					}
					catch (GachaModel.InvalidGachaParameterException)
					{
						continue;
					}
				}
			}

			// Subtraction comparer; it assumes sort values stay far from int overflow.
			gachaModels.Sort(delegate (GachaModel a, GachaModel b) { return a.sort - b.sort; });
			CheckEnableGacha(gachaModels);
		}
	}
}
