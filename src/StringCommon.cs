using System;

namespace Saga
{
	/// <summary>
	/// Shared string formatting helpers.
	/// </summary>
	public static class StringCommon
	{
		/// <summary>
		/// Formats a span as zero-padded "mm:ss", or "h:mm:ss" from one hour up, for count-down
		/// displays. A negative span is shown as "00:00". Example: 125 seconds give "02:05", and
		/// 3725 seconds give "1:02:05".
		/// </summary>
		public static string FormatTimeSpan(TimeSpan _span)
		{
			if (_span < TimeSpan.Zero)
			{
				_span = TimeSpan.Zero;
			}
			int hours = (int)_span.TotalHours;
			if (hours > 0)
			{
				return string.Format("{0}:{1:00}:{2:00}", hours, _span.Minutes, _span.Seconds);
			}
			return string.Format("{0:00}:{1:00}", _span.Minutes, _span.Seconds);
		}
	}
}
