/*
 * Displays one chat message. The Content setter writes the text, a masked player id and the
 * message age. The other methods choose which player's avatar and name appear and attach buttons
 * to the avatar icon. SetDisplayPlayer, ChangeTargetPlayer and SetLinkedMessage read the stored
 * ChatContent, so Content must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatMessageItem : MonoBehaviour
	{
		[SerializeField]
		private AvatarIcon avatarIcon;

		[SerializeField]
		private Text playerName;

		[SerializeField]
		private StyledText playerMessage;

		[SerializeField]
		private Text updateTime;

		[SerializeField]
		private Text playerId;

		[SerializeField]
		private GameObject charGetTextPrefab;

		private ChatContent chatContent;
		private long dateTime;

		public ChatContent Content
		{
			get
			{
				return this.chatContent;
			}
			set
			{
				this.chatContent = value;
				this.playerMessage.text = value.Content;
				if (this.playerId != null)
				{
					// Only the part of the id after its first five characters is shown; ids
					// of five characters or fewer show nothing after the mask.
					this.playerId.text = string.Format("[ID:*****{0}]", this.chatContent.TargetId.Length > 5 ? this.chatContent.TargetId.Substring(5) : string.Empty);
				}

				this.dateTime = value.dateTime;
				// A message without a positive timestamp leaves the time label unchanged.
				if (0L < this.dateTime)
				{
					var sec = TimeUtil.GetSpendSeconds(TimeUtil.UtcNow, this.dateTime);
					// A message up to 60 seconds old shows the localized play_time_now text; older
					// messages show the time-ago text from TimeUtil.
					this.updateTime.text = 60 < sec ? TimeUtil.SecondsToStringTimeAgo(sec, false) : I18n.Instance.t("play_time_now", string.Empty);
				}
			}
		}

		public void SetTextColor(StyledText.COLORS _color)
		{
			this.playerMessage.SetColor(_color);
		}

		/// <summary>
		/// Adds a copy of charGetTextPrefab as a child of the message, carrying the same text.
		/// Passing false keeps the prefab's local position and scale instead of its world
		/// placement.
		/// </summary>
		public void SetLinkedMessage()
		{
			GameObject infoUI = Instantiate<GameObject>(this.charGetTextPrefab);

			Text playerMessage = infoUI.GetComponentInChildren<Text>();

			if(playerMessage != null)
			{
				playerMessage.text = this.Content.Content;
			}

			infoUI.transform.SetParent(this.playerMessage.transform, false);
		}

		public void SetPlayerInfoButton(string _id,Transform _parent)
		{
			int id = 0;
			// An id that is not an integer gets no button.
			if (int.TryParse(_id, out id))
			{
				// Each call adds a new Button component to the avatar icon's object.
				var button = this.avatarIcon.gameObject.AddComponent<Button>();
				button.onClick.AddListener(() => PlayerInformation.Show(id, PlayerInformation.InformationType.PLAYER, _parent, null));
			}
		}

		public void SetDirectMessageButton(string _id)
		{
			int id = 0;
			if (int.TryParse(_id, out id))
			{
				var button = this.avatarIcon.gameObject.AddComponent<Button>();
				button.onClick.AddListener(() => { ChatRoot.Instance.ChatWindow.OpenPrivateChat(id);});
			}

		}

		/// <summary>
		/// Passing true shows the other party through the Target properties; passing false shows
		/// the sender.
		/// </summary>
		public void SetDisplayPlayer(bool _target = false)
		{
			if (_target)
			{
				this.avatarIcon.SetFaceImage(this.chatContent.TargetAvatarIcon);
				this.avatarIcon.SetFrameImage(this.chatContent.TargetAvatarFrame);
				this.playerName.text = this.chatContent.TargetName;
			}
			else
			{
				this.avatarIcon.SetFaceImage(this.chatContent.AvatarIcon);
				this.avatarIcon.SetFrameImage(this.chatContent.AvatarFrame);
				this.playerName.text = this.chatContent.PlayerName;
			}
		}

		/// <summary>
		/// Gives the same result as SetDisplayPlayer(true).
		/// </summary>
		public void ChangeTargetPlayer()
		{
			this.avatarIcon.SetFaceImage(this.chatContent.TargetAvatarIcon);
			this.avatarIcon.SetFrameImage(this.chatContent.TargetAvatarFrame);
			this.playerName.text = this.chatContent.TargetName;
		}
	}
}
