/*
 * Shows a chat message in a given colour and plays the object's Animation with it. Update clears
 * the text once that animation stops, so the message is visible only while the animation plays.
 * Without an Animation component the text stays.
 */
using UnityEngine;

namespace Saga
{
	public class ChatPopup : MonoBehaviour
	{
		[SerializeField]
		private StyledText chatMessage;

		private Animation animation;

		private void Awake()
		{
			this.animation = this.GetComponent<Animation>();
		}

		private void Update()
		{
			if (!string.IsNullOrEmpty(this.chatMessage.text) && this.animation != null && this.animation.isPlaying == false)
			{
				this.chatMessage.text = string.Empty;
			}
		}

		public void ShowChatMessage(string _message, StyledText.COLORS _color = StyledText.COLORS.NORMAL)
		{
			this.chatMessage.text = _message;
			this.chatMessage.SetColor(_color);

			if (this.animation != null)
			{
				// Stopping first makes a new message replay the animation from the start.
				if (this.animation.isPlaying)
				{
					this.animation.Stop();
				}
				this.animation.Play();
			}
		}
	}
}
