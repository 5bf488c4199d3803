/*
 * One clickable entry in the channel group popup; it shows a range's text and reports its index
 * back to the popup on click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatWorldChannelGroupPanel : MonoBehaviour
	{
		[SerializeField]
		private Text	channelGroupText;

		private ChatChangeChannelGroupPopup	chatChangeChannelGroupPopup;
		private int							index;
		private ChatWorldChannels.MyRange	myRange;


		public void Initialize(ChatChangeChannelGroupPopup _chatChangeChannelGroupPopup, int _index, ChatWorldChannels.MyRange _myRange)
		{
			chatChangeChannelGroupPopup = _chatChangeChannelGroupPopup;
			// index is the position in selectOptions and is passed back unchanged.
			index = _index;
			myRange = _myRange;

			channelGroupText.text = myRange.ToString();
		}


		public void OnClick()
		{
			SoundPlayer.Instance.PlayButtonOK();
			chatChangeChannelGroupPopup.OnClickPanel(index);
		}
	}
}
