using System;

namespace Saga
{
	/// <summary>
	/// Time on the server's clock: UtcNow is the device's UTC time corrected by the offset that
	/// SyncTime measured against the server; conversions to and from Unix seconds; and texts for
	/// elapsed and remaining times.
	/// </summary>
	public static class TimeUtil
	{
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>The server's clock minus the device's, in milliseconds.</summary>
		private static long offsetMillis;

		public static DateTime UtcNow
		{
			get { return DateTime.UtcNow.AddMilliseconds(offsetMillis); }
		}

		/// <summary>
		/// Takes the server's time as read half way through the round trip:
		/// offset = server - (request + response) / 2.
		/// </summary>
		public static void SyncTime(long _clientTimeMillis, long _serverTimeMillis, long _responseTimeMillis)
		{
			long midway = _clientTimeMillis + (_responseTimeMillis - _clientTimeMillis) / 2;
			offsetMillis = _serverTimeMillis - midway;
		}

		public static long GetUnixTime(DateTime _dateTime)
		{
			return (long)(_dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
		}

		public static DateTime GetDateTime(long _unixTime)
		{
			return UNIX_EPOCH.AddSeconds(_unixTime);
		}

		/// <summary>Whole seconds from a Unix time to _now.</summary>
		public static long GetSpendSeconds(DateTime _now, long _fromUnixTime)
		{
			return GetUnixTime(_now) - _fromUnixTime;
		}

		/// <summary>
		/// "n minutes/hours/days ago" for a number of seconds, or for a Unix time when _isUnixTime
		/// is set (the seconds are then counted from it to now).
		/// </summary>
		public static string SecondsToStringTimeAgo(long _seconds, bool _isUnixTime)
		{
			long seconds = _isUnixTime ? GetSpendSeconds(UtcNow, _seconds) : _seconds;
			seconds = Math.Max(0, seconds);
			if (seconds < 3600)
			{
				return string.Format(I18n.Instance.t("minutes_ago"), seconds / 60);
			}
			if (seconds < 86400)
			{
				return string.Format(I18n.Instance.t("hours_ago"), seconds / 3600);
			}
			return string.Format(I18n.Instance.t("days_ago"), seconds / 86400);
		}

		/// <summary>"n minutes/hours/days left", in the largest unit the time reaches (truncated).</summary>
		public static string SecondsToStringTimeRemaining(long _seconds)
		{
			long seconds = Math.Max(0, _seconds);
			if (seconds < 3600)
			{
				return string.Format(I18n.Instance.t("minutes_remain"), seconds / 60);
			}
			if (seconds < 86400)
			{
				return string.Format(I18n.Instance.t("hours_remain"), seconds / 3600);
			}
			return string.Format(I18n.Instance.t("days_remain"), seconds / 86400);
		}
	}
}
