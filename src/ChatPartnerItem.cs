/*
 * One row in the chat partner list, built on the shared other-player view. It shows the partner's
 * guild and last play time. Selecting the row records the player id on the parent
 * ChatPartnerListUIView and moves the selected frame to this row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatPartnerItem : OtherPlayerBaseView
	{
		[SerializeField]
		private ChatPartnerListUIView parent;
		[SerializeField]
		private Transform selectedFrame;

		[SerializeField]
		private I18nText guildName;

		[SerializeField]
		private StyledText lastPlayTime;

		public void Initialize(FriendRequester _requester, OtherPlayer _other)
		{
			base.Initialize(_requester, _other, true);

			if (0 < _other.guildId)
			{
				var str = I18n.Instance.t("chat_partner_guild_name", "chat");
				this.guildName.text = string.Format(str, _other.guildName);
			}
			else
			{
				this.guildName.text = I18n.Instance.t("chat_partner_guild_none", "chat");
			}

			this.lastPlayTime.text = _other.lastPlayTime;
		}

		/// <summary>
		/// OpenPrivateChat opens the parent's PlayerId. Setting SelectedPartner turns off the
		/// previous row's frame and turns on this one.
		/// </summary>
		public void SelectPlayer()
		{
			if (this.parent != null)
			{
				this.parent.PlayerId = this.otherPlayer.playerId;
			}
			this.parent.SelectedPartner = this;
		}

		public void UpdateSelectedFrame()
		{
			this.selectedFrame.gameObject.SetActive(this.parent.PlayerId == this.otherPlayer.playerId);
		}

		public void SetSelectedFrame(bool _selected)
		{
			this.selectedFrame.gameObject.SetActive(_selected);
		}

		/// <summary>
		/// Opens the information popup under the chat root and passes along the player data already
		/// held by this row.
		/// </summary>
		protected override void ShowPlayerInformation(AvatarIcon _icon)
		{
			var playerId = this.otherPlayer.playerId;
			PlayerInformation.Show(playerId, PlayerInformation.InformationType.PLAYER, ChatRoot.Instance.transform, this.otherPlayer);
		}
	}
}
