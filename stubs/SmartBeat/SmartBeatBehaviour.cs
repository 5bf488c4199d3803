// Stand-in for the SmartBeat crash-reporting SDK's scene component: nothing is reported; the user
// id the game gives is recorded.
using UnityEngine;

namespace SmartBeat
{
	public class SmartBeatBehaviour : MonoBehaviour
	{
		/// <summary>The id last given to SetUserId (null before).</summary>
		public string UserId { get; private set; }

		public void SetUserId(string _userId)
		{
			this.UserId = _userId;
		}
	}
}
