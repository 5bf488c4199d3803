using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	/// <summary>
	/// Result of a cheer: who was cheered, the stamina it gives and how many cheers are left today.
	/// </summary>
	public class MessageCheerUIView : MonoBehaviour
	{
		[SerializeField]
		private Text textPlayerName;

		[SerializeField]
		private Text textStamina;

		[SerializeField]
		private Text textRemainNum;

		/// <summary>
		/// Closes the popup that holds this view; the popup sets it.
		/// </summary>
		public UnityAction hideAction;

		public void Initialize(string _playerName, int _remainNum)
		{
			this.textPlayerName.text = _playerName;
			this.textStamina.text = GuildConst.CHEER_STAMINA.ToString();
			// Never below zero, whatever the server counted.
			this.textRemainNum.text = string.Format("{0}/{1}", Mathf.Max(_remainNum, 0), GuildConst.CHEER_NUM_MAX);
		}

		public void OnClose()
		{
			SoundPlayer.Instance.PlayButtonOK();
			if (this.hideAction != null)
			{
				this.hideAction();
			}
		}
	}
}
