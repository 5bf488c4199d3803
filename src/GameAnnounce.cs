/*
 * Holds the badge state for menu entries. Most setters post a named global notification with the
 * new value before storing it, so listeners fire on every assignment, even when the value does not
 * change. OnUpdate compares stored times with whole seconds of Time.realtimeSinceStartup to turn
 * the gacha and shop flags on once those times pass. Whether there is new info comes from
 * comparing two timestamps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Saga
{
	public class GameAnnounce
	{
		/// <summary>
		/// Any value of 0 or less turns off the free-gacha check in OnUpdate.
		/// </summary>
		public static int INVALID_NEXT_TIME = -1;

		bool enableOperationCharacter = false;
		public bool EnableOperationCharacter {
			get { return enableOperationCharacter; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationCharacter", value);
				enableOperationCharacter = value;
			}
		}
		public bool CheckEnableCharacterGrow()
		{
			// Sets and posts true when any character reports IsNotifyBadge; an empty table gives
			// false.
			Dictionary<int, Character> table = GameManager.Instance.charactersHolder.Gets();
			return EnableOperationCharacter = table.Any (t => t.Value.IsNotifyBadge ());
		}

		bool enableOperationGacha = false;
		public bool EnableOperationGacha {
			get { return enableOperationGacha; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationGacha", value);
				enableOperationGacha = value;
			}
		}

		/// <summary>
		/// This setter posts nothing. The value is compared with seconds since app start, so
		/// callers must store it in that time base.
		/// </summary>
		int nextFreeGachaTime = INVALID_NEXT_TIME;
		public int NextFreeGachaTime {
			get { return nextFreeGachaTime; }
			set { nextFreeGachaTime = value; }
		}

		int missionCount = 0;
		public int MissionCount {
			get { return missionCount; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationMission", value);
				missionCount = value;
			}
		}

		int presentBoxCount = 0;
		public int PresentBoxCount {
			get { return presentBoxCount; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationPresentBox", value);
				presentBoxCount = value;
			}
		}

		/// <summary>
		/// 最終閲覧時間設定
		/// 最終更新情報取得時間も同様に設定する
		/// </summary>
		/// <param name="_read">Read.</param>
		/// <param name="_latest">Latest.</param>
		public void SetInfoTimestamp(long _read, long _latest = -1)
		{
			// A _latest of 0 or less keeps the previous latest time. Example: read 100 and latest
			// 120 make IsNewInfo true; a later SetInfoTimestamp(130) makes it false.
			readTime = _read;

			if (0 < _latest)
			{
				latestTime = _latest;
			}

			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationInfo", IsNewInfo);
		}
		long readTime = 0;
		long latestTime = 0;
		public bool IsNewInfo
		{
			get
			{ return (readTime < latestTime); }
		}


		bool enableOperationRentalReward = false;
		public bool EnableOperationRentalReward {
			get { return enableOperationRentalReward; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification ("GlobalNotifyEnableOperationRentalReward", value);
				enableOperationRentalReward = value;
			}
		}
		bool enableOperationArenaReward = false;
		public bool EnableOperationArenaReward {
			get { return enableOperationArenaReward; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationArenaReward", value);
				enableOperationArenaReward = value;
			}
		}

		bool enableOperationShop = false;
		public bool EnableOperationShop {
			get { return enableOperationShop; }
			set {
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyEnableOperationShop", value);
				enableOperationShop = value;
			}
		}
		Dictionary<int, int> nextShopTimeList = new Dictionary<int, int>();
		public Dictionary<int, int> NextShopTimeList {
			get { return nextShopTimeList; }
			set { nextShopTimeList = value; }
		}
		Dictionary<int, int> limitShopCloseTimeList = new Dictionary<int, int>();
		public Dictionary<int, int> LimitShopCloseTimeList {
			get { return limitShopCloseTimeList; }
			set { limitShopCloseTimeList = value; }
		}

		public void OnUpdate()
		{
			// Truncated to whole seconds. Example: with nextFreeGachaTime 300, the flag turns on
			// at 301.x, not at 300.7. It is then reset to -1, so it does not fire again until a
			// new time is set.
			int now = (int)Time.realtimeSinceStartup;
			if (!EnableOperationGacha)
			{
				if (0 < nextFreeGachaTime && nextFreeGachaTime < now)
				{
					EnableOperationGacha = true;
					nextFreeGachaTime = INVALID_NEXT_TIME;
				}
			}
			// Any listed time already passed turns the flag on. Entries are not removed, so if the
			// flag is cleared elsewhere while such an entry remains, the next OnUpdate turns it on
			// again.
			if (!EnableOperationShop)
			{
				foreach (KeyValuePair<int, int> pair in nextShopTimeList)
				{
					if (pair.Value < now)
					{
						EnableOperationShop = true;
					}
				}
			}
		}

	}
}
