using UnityEngine;
using System;

namespace Saga
{
	/// <summary>
	/// カウントダウンタイマー.
	/// </summary>
	public class CountDownTimer
	{
		/// <summary>
		/// 終了時刻.
		/// </summary>
		/// <value>The finish date time.</value>
		public DateTime finishDateTime{ get; protected set;}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public CountDownTimer (DateTime _finishDateTime) {
			SetTimer(_finishDateTime);
		}
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_remainTime">_remaining time.</param>
		public CountDownTimer (float _remainTime) {
			SetTimer(TimeUtil.UtcNow.AddSeconds(_remainTime));
		}

		/// <summary>
		/// 時刻のセット.
		/// </summary>
		/// <param name="_finish">_finish.</param>
		public void SetTimer(DateTime _finish) {
			finishDateTime = _finish;
		}

		/// <summary>
		/// 分:秒形式でフォーマットして返す.
		/// </summary>
		/// <param name="_offset">加算時間</param>
		/// <returns>分:秒形式</returns>
		public string FormatMinSec(int _offset = 0) {
			TimeSpan ts = finishDateTime.Subtract(TimeUtil.UtcNow);
			// Only the Minutes component is shown, so hours are dropped; 1:05:30 remaining prints
			// "05:30". The offset result is capped at 59, e.g. 58+5 gives 59.
			return string.Format ("{0,0:D2}:{1,0:D2}", ts.Minutes, Math.Min(59, ts.Seconds + _offset));
		}
		/// <summary>
		/// 時:分:秒形式でフォーマットして返す.
		/// </summary>
		/// <param name="_offset">加算時間</param>
		/// <returns>時:分:秒形式</returns>
		public string FormatHourMinSec(int _offset = 0) {
			TimeSpan ts = finishDateTime.Subtract(TimeUtil.UtcNow);
			// TotalHours is floored, so 26.5 hours remaining prints "26:30:00".
			return string.Format ("{0}:{1,0:D2}:{2,0:D2}", Math.Floor(ts.TotalHours), ts.Minutes, Math.Min(59, ts.Seconds + _offset));
		}

		/// <summary>
		/// 1時間以上なら時:分:秒形式、それ以外は分:秒形式でフォーマットして返す.
		/// </summary>
		/// <param name="_offset">加算時間</param>
		/// <returns>時:分:秒形式または分:秒形式</returns>
		public string FormatAjustHourMinSec(int _offset = 0) {
			TimeSpan ts = finishDateTime.Subtract(TimeUtil.UtcNow);
			// Past the finish time TotalHours is negative, so this takes the minutes:seconds
			// branch.
			if (Math.Floor (ts.TotalHours) > 0) {
				return string.Format ("{0}:{1,0:D2}:{2,0:D2}", Math.Floor (ts.TotalHours), ts.Minutes, Math.Min (59, ts.Seconds + _offset));
			} else {
				return string.Format ("{0,0:D2}:{1,0:D2}", ts.Minutes, Math.Min(59, ts.Seconds + _offset));	
			}
		}

		/// <summary>
		/// 終了したか
		/// </summary>
		/// <returns>終了していればtrue</returns>
		public bool IsFinished()
		{
			// The timer counts as finished at exactly the finish time.
			if (TimeUtil.UtcNow < finishDateTime)
				return false;
			else
				return true;
		}
	}

}
