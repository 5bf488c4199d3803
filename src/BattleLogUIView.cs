using UnityEngine;

namespace Saga{
	public class BattleLogUIView : MonoBehaviour {
		
		// StyledText.
		[SerializeField] private StyledText textLog;

		// 表示時間(秒).
		private float time = 0.0f;
		private float endTime = 3.0f;
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update(){
			// Counts only while the object is active. Hiding resets the count for the next Show.
			time+= Time.deltaTime;
			// ログ消す.
			if(time >= endTime){
				time = 0.0f;
				gameObject.SetActive(false);
			}
		}


		/// <summary>
		/// Show the specified _message and _time.
		/// </summary>
		/// <param name="_message">Message.</param>
		/// <param name="_time">Time.</param>
		public void Show(string _message, float _time, StyledText.COLORS _color){
			SetLog(_message, _time, _color);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Sets the log.
		/// </summary>
		/// <param name="_message">Message.</param>
		/// <param name="_time">Time.</param>
		public void SetLog(string _message, float _time, StyledText.COLORS _color){
			// _time is the elapsed time to start from, not a duration. The line stays for endTime
			// minus it, so 1.0 gives 2 seconds, and 3.0 or more hides it on the next frame.
			time = _time;
			textLog.SetColor(_color);
			textLog.text = _message;
		}

		/// <summary>
		/// Gets the log.
		/// </summary>
		/// <returns>The log.</returns>
		public string GetLog(){
			return textLog.text;
		}

		/// <summary>
		/// Gets the time.
		/// </summary>
		/// <returns>The time.</returns>
		public float GetTime(){
			return time;
		}

		/// <summary>
		/// Determines whether this instance is show.
		/// </summary>
		/// <returns><c>true</c> if this instance is show; otherwise, <c>false</c>.</returns>
		public bool IsShow(){
			// Uses activeSelf, so this is true even when a parent is inactive.
			return gameObject.activeSelf;
		}
	}
}
