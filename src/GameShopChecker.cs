using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Keeps the shop notice mark: a shop is worth a visit when one of its daily restock times has
	/// passed since the player last saw it, or while a limited-time shop is open.
	/// The times survive restarts in EncryptedPlayerPrefs (KEY_SHOP_UPDATE_TIME: JSON object shop
	/// id -> unix time of the last update seen; KEY_LIMIT_SHOP_CLOSE_TIME: JSON object shop id ->
	/// unix close time). The in-memory lists of GameAnnounce hold the same times on the
	/// Time.realtimeSinceStartup clock, which is what the shop tabs and GameAnnounce.OnUpdate read.
	/// No packet is sent.
	/// </summary>
	public class GameShopChecker : IDisposable
	{
		/// <summary>Local hours at which the shops restock (the times of the shop push notices).</summary>
		private static readonly int[] UPDATE_HOURS = new int[] { 5, 9, 12, 18, 21 };

		public bool IsCompleted { get; private set; }

		public GameShopChecker()
		{
			this.IsCompleted = false;
		}

		/// <summary>
		/// Rebuilds the in-memory times from the saved ones and sets the shop notice.
		/// </summary>
		public void CheckStart()
		{
			GameAnnounce announce = GameManager.GetGameAnnounce();
			long nowUnix = TimeUtil.GetUnixTime(TimeUtil.UtcNow);

			Dictionary<int, long> updateTimes = Load(EncryptedPlayerPrefs.KEY_SHOP_UPDATE_TIME);
			foreach (KeyValuePair<int, long> pair in updateTimes)
			{
				announce.NextShopTimeList[pair.Key] = ToRealtime(GetNextUpdateUnixTime(pair.Value), nowUnix);
			}

			Dictionary<int, long> closeTimes = Load(EncryptedPlayerPrefs.KEY_LIMIT_SHOP_CLOSE_TIME);
			bool removed = false;
			foreach (KeyValuePair<int, long> pair in closeTimes)
			{
				if (pair.Value <= nowUnix)
				{
					removed = true;
					announce.LimitShopCloseTimeList.Remove(pair.Key);
					continue;
				}
				announce.LimitShopCloseTimeList[pair.Key] = ToRealtime(pair.Value, nowUnix);
			}
			if (removed)
			{
				Dictionary<int, long> open = new Dictionary<int, long>();
				foreach (KeyValuePair<int, long> pair in closeTimes)
				{
					if (nowUnix < pair.Value) { open[pair.Key] = pair.Value; }
				}
				Save(EncryptedPlayerPrefs.KEY_LIMIT_SHOP_CLOSE_TIME, open);
			}

			announce.EnableOperationShop = CheckNotifyIcon();
			this.IsCompleted = true;
		}

		public void Dispose()
		{
			this.IsCompleted = true;
		}

		/// <summary>
		/// True when any shop has restocked since it was last seen, or a limited shop is open.
		/// </summary>
		public static bool CheckNotifyIcon()
		{
			return CheckNotifyIcon(null);
		}

		/// <summary>
		/// As CheckNotifyIcon(), limited to the given shops when a list is passed.
		/// </summary>
		public static bool CheckNotifyIcon(Dictionary<int, ShopData> _shopDatas)
		{
			GameAnnounce announce = GameManager.GetGameAnnounce();
			int now = (int)UnityEngine.Time.realtimeSinceStartup;
			foreach (KeyValuePair<int, int> pair in announce.NextShopTimeList)
			{
				if ((_shopDatas == null || _shopDatas.ContainsKey(pair.Key)) && pair.Value < now)
				{
					return true;
				}
			}
			foreach (KeyValuePair<int, int> pair in announce.LimitShopCloseTimeList)
			{
				if ((_shopDatas == null || _shopDatas.ContainsKey(pair.Key)) && now < pair.Value)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Remembers that the shop's goods were seen now; the mark returns at the next restock.</summary>
		public static void SaveFinalUpdateTime(int _shopId)
		{
			long nowUnix = TimeUtil.GetUnixTime(TimeUtil.UtcNow);
			Dictionary<int, long> updateTimes = Load(EncryptedPlayerPrefs.KEY_SHOP_UPDATE_TIME);
			updateTimes[_shopId] = nowUnix;
			Save(EncryptedPlayerPrefs.KEY_SHOP_UPDATE_TIME, updateTimes);
			GameManager.GetGameAnnounce().NextShopTimeList[_shopId] = ToRealtime(GetNextUpdateUnixTime(nowUnix), nowUnix);
		}

		/// <summary>Remembers that a limited-time shop closes in _remainTime seconds.</summary>
		public static void SaveLimitShopCloseTime(int _shopId, int _remainTime)
		{
			long nowUnix = TimeUtil.GetUnixTime(TimeUtil.UtcNow);
			Dictionary<int, long> closeTimes = Load(EncryptedPlayerPrefs.KEY_LIMIT_SHOP_CLOSE_TIME);
			closeTimes[_shopId] = nowUnix + _remainTime;
			Save(EncryptedPlayerPrefs.KEY_LIMIT_SHOP_CLOSE_TIME, closeTimes);
			GameManager.GetGameAnnounce().LimitShopCloseTimeList[_shopId] = (int)UnityEngine.Time.realtimeSinceStartup + _remainTime;
		}

		/// <summary>Forgets a limited-time shop's close time (it was visited or it closed).</summary>
		public static void RemoveLimitShopCloseTime(int _shopId)
		{
			Dictionary<int, long> closeTimes = Load(EncryptedPlayerPrefs.KEY_LIMIT_SHOP_CLOSE_TIME);
			if (closeTimes.Remove(_shopId))
			{
				Save(EncryptedPlayerPrefs.KEY_LIMIT_SHOP_CLOSE_TIME, closeTimes);
			}
			GameManager.GetGameAnnounce().LimitShopCloseTimeList.Remove(_shopId);
		}

		/// <summary>The first restock time after _unixTime (local hours of UPDATE_HOURS).</summary>
		private static long GetNextUpdateUnixTime(long _unixTime)
		{
			DateTime local = TimeUtil.GetDateTime(_unixTime).ToLocalTime();
			for (int day = 0; day < 2; day++)
			{
				foreach (int hour in UPDATE_HOURS)
				{
					DateTime candidate = local.Date.AddDays(day).AddHours(hour);
					if (local < candidate)
					{
						return TimeUtil.GetUnixTime(candidate.ToUniversalTime());
					}
				}
			}
			return _unixTime + 24 * 60 * 60;
		}

		/// <summary>A unix time as a Time.realtimeSinceStartup second.</summary>
		private static int ToRealtime(long _unixTime, long _nowUnix)
		{
			long seconds = (long)UnityEngine.Time.realtimeSinceStartup + (_unixTime - _nowUnix);
			return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, seconds));
		}

		private static Dictionary<int, long> Load(string _key)
		{
			Dictionary<int, long> times = new Dictionary<int, long>();
			if (!EncryptedPlayerPrefs.HasKey(_key))
			{
				return times;
			}
			Dictionary<string, object> saved = MiniJSON.Json.Deserialize(EncryptedPlayerPrefs.GetString(_key)) as Dictionary<string, object>;
			if (saved != null)
			{
				foreach (KeyValuePair<string, object> pair in saved)
				{
					times[pair.Key.ToInt()] = pair.Value.ToLong();
				}
			}
			return times;
		}

		private static void Save(string _key, Dictionary<int, long> _times)
		{
			Dictionary<string, object> saved = new Dictionary<string, object>();
			foreach (KeyValuePair<int, long> pair in _times)
			{
				saved[pair.Key.ToString()] = pair.Value;
			}
			EncryptedPlayerPrefs.SetString(_key, MiniJSON.Json.Serialize(saved));
			EncryptedPlayerPrefs.Save();
		}
	}
}
