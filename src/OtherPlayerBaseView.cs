/*
 * Base component for a row or panel showing another player. Initialize binds an OtherPlayer and
 * registers for its notifications. It then fills in the name and level, sets the follow, follower
 * and block icons, wires the follow and block buttons to FriendRequester calls, and builds or
 * reuses the avatar icon. Later state changes come back through the IChangeStateListener methods,
 * which refresh icons and button styles and run the optional unfollow or unblock callbacks.
 * OnDestroy releases the notification registration.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	public abstract class OtherPlayerBaseView : MonoBehaviour, NotifyHandler.INotifyListener, OtherPlayer.IChangeStateListener
	{
		[SerializeField]
		private Text playerNameText = null;
		[SerializeField]
		private Text playerLevelText = null;
		[SerializeField]
		protected GameObject followIcon = null;
		[SerializeField]
		protected GameObject followerIcon = null;
		[SerializeField]
		protected GameObject blockIcon = null;
		[SerializeField]
		private GameObject playerIconEmitter = null;
		[SerializeField]
		private GameObject guildIconEmitter = null;
		[SerializeField]
		private Button followButton = null;
		[SerializeField]
		private Button blockButton = null;
		[SerializeField]
		private Sprite spriteFollowButton;
		[SerializeField]
		private Sprite spriteUnfollowButton;
		[SerializeField]
		private Sprite spriteBlockButton;
		[SerializeField]
		private Sprite spriteUnblockButton;
		[SerializeField]
		private Image iconFollowButton;
		[SerializeField]
		private Image iconBlockButton;
		[SerializeField]
		private Sprite spriteIconFollowButton;
		[SerializeField]
		private Sprite spriteIconUnfollowButton;
		[SerializeField]
		private Sprite spriteIconBlockButton;
		[SerializeField]
		private Sprite spriteIconUnblockButton;

		protected OtherPlayer otherPlayer = null;
		private UnityAction unblockCallback = null;
		private UnityAction unfollowCallback = null;
		
		private GameObject playerIcon = null;
		
		protected bool enableClick = false;
		/// <summary>
		/// Gray marks the "already following/blocking" style and white the default. Both style
		/// methods below share these colors.
		/// </summary>
		private StyledText.COLORS colorTextGray = StyledText.COLORS.STYLE_A;
		private StyledText.COLORS colorTextWhite = StyledText.COLORS.STYLE_C;

		#region IChangeStateListener

		/// <summary>
		/// Invoked when the follow state changes. The unfollow callback runs every time this
		/// reports false, after the icon and button are refreshed.
		/// </summary>
		void OtherPlayer.IChangeStateListener.ChangeFollow(bool _follow)
		{
			ActivateFollowIcon(_follow);
			ChangeFollowButtonStyle(_follow);
			if (!_follow) {
				if (unfollowCallback != null) {
					unfollowCallback();
				}
			}
		}

		void OtherPlayer.IChangeStateListener.ChangeFollower(bool _follower)
		{
			ActivateFollowerIcon(_follower);
		}

		/// <summary>
		/// Mirrors ChangeFollow for the block state. The unblock callback runs whenever the block
		/// state is reported as false.
		/// </summary>
		void OtherPlayer.IChangeStateListener.ChangeBlock(bool _block)
		{
			ActivateBlockIcon(_block);
			ChangeBlockButtonStyle(_block);
			if (!_block) {
				if (unblockCallback != null) {
					unblockCallback();
				}
			}
		}
		#endregion

		/// <summary>
		/// Every reference field is optional; each helper returns early when its target is null.
		/// _isDetail decides whether the avatar gets click handlers.
		/// </summary>
		public virtual void Initialize(FriendRequester _requester, OtherPlayer _other, bool _isDetail = true)
		{
			
			otherPlayer = _other;
			otherPlayer.AddNotifyListener(this);

			this.SetPlayerName(this.otherPlayer.name);
			this.SetPlayerLevel(this.otherPlayer.level);

			ActivateFollowIcon(otherPlayer.state.follow);
			ActivateFollowerIcon(otherPlayer.state.follower);
			ActivateBlockIcon(otherPlayer.state.block);

			if (followButton != null) {
				// Clearing first keeps a single handler per button when Initialize is called again
				// for another player.
				followButton.onClick.RemoveAllListeners();
				followButton.onClick.AddListener(GetFollowButtonEvent(_requester, otherPlayer));
				ChangeFollowButtonStyle(otherPlayer.state.follow);
			}
			if (blockButton != null) {
				blockButton.onClick.RemoveAllListeners();
				blockButton.onClick.AddListener(GetBlockButtonEvent(_requester, otherPlayer));
				ChangeBlockButtonStyle(otherPlayer.state.block);
			}
			ActivateFollowAndBlockButton(otherPlayer);

			this.SetPlayerAvator(otherPlayer, _isDetail);
			this.SetGuildIcon(otherPlayer);
		}

		private void SetPlayerAvator(OtherPlayer _other, bool _isDetail)
		{
			if (playerIconEmitter == null) {
				return;
			}
			// The avatar is created once. Later calls re-initialize the same icon with the new
			// player's ids. If the existing object has no AvatarIcon, it is left unchanged.
			if (playerIcon == null) {
				AvatarIcon avatar = null;
				if (_isDetail)
				{
					// With enableClick, both handlers open the player information; otherwise only
					// the second one does. Non-detail avatars get no handlers.
					if(enableClick)
						avatar = AvatarHelper.CreateIcon(_other,ShowPlayerInformation,ShowPlayerInformation);
					else
						avatar = AvatarHelper.CreateIcon(_other, null,ShowPlayerInformation);
				}
				else
				{
					avatar = AvatarHelper.CreateIcon(_other, null, null);
				}
				playerIcon = avatar.gameObject;
			}
			else {
				AvatarIcon avatarIcon = playerIcon.GetComponent<AvatarIcon>();
				if (avatarIcon != null) {
					avatarIcon.Initialize(_other.iconId, _other.iconFrameId, _other.playerId);
				}
			}

			// Passing false keeps the icon's local position, rotation and scale relative to the
			// emitter rather than its world placement.
			playerIcon.transform.SetParent(playerIconEmitter.transform, false);
		}

		protected virtual void ShowPlayerInformation(AvatarIcon _icon)
		{
			// Needs a scene object named UIRoot. GameObject.Find returns null otherwise, and
			// reading .transform then throws.
			PlayerInformation.Show(_icon.playerId, PlayerInformation.InformationType.PLAYER, GameObject.Find("UIRoot").transform);
		}

		private void SetGuildIcon(OtherPlayer _other)
		{
			if (_other.guildId == 0 || guildIconEmitter == null || GameManager.GetPlayer().guildId != _other.guildId) {
				return;
			}
		}

		private void SetPlayerName(string _name)
		{
			if (playerNameText == null) {
				return;
			}
			playerNameText.text = _name;
		}

		private void SetPlayerLevel(int _level)
		{
			if (playerLevelText == null) {
				return;
			}
			// Replaces each "{0}" in the localized template with the level; for level 12 the text
			// shows "12" where the template had {0}.
			playerLevelText.text = I18n.Instance.t("lv_with_param").Replace("{0}", _level.ToString());
		}

		public virtual void ActivateFollowIcon(bool _follow)
		{
			if (followIcon == null) {
				return;
			}
			followIcon.SetActive(_follow);
		}

		public virtual void ActivateFollowerIcon(bool _follower)
		{
			if (followerIcon == null) {
				return;
			}
			followerIcon.SetActive(_follower);
		}

		public virtual void ActivateBlockIcon(bool _block)
		{
			if (blockIcon == null) {
				return;
			}
			blockIcon.SetActive(_block);
		}

		public virtual void ChangeFollowButtonStyle(bool _isFollow)
		{
			if (followButton == null) {
				return;
			}

			Image img = followButton.GetComponent<Image>();
			if (img != null) {
				// True means already following, so the button offers unfollow in gray; false
				// offers follow in white.
				img.sprite = (_isFollow) ? spriteUnfollowButton : spriteFollowButton;
			}

			StyledText txt = followButton.GetComponentInChildren<StyledText>();
			if (txt != null) {
				txt.text = (_isFollow) ? I18n.Instance.t("unfollow") : I18n.Instance.t("follow");
				if(_isFollow)
				{
					txt.SetColor(colorTextGray);
				}
				else
				{
					txt.SetColor(colorTextWhite);
				}

			}
			if (iconFollowButton != null) {
				iconFollowButton.sprite = (_isFollow) ? spriteIconUnfollowButton : spriteIconFollowButton;
			}
		}

		public virtual void ChangeBlockButtonStyle(bool _isBlock)
		{
			if (blockButton == null) {
				return;
			}

			Image img = blockButton.GetComponent<Image>();
			if (img != null) {
				img.sprite = (_isBlock) ? spriteUnblockButton : spriteBlockButton;
			}

			StyledText txt = blockButton.GetComponentInChildren<StyledText>();
			if (txt != null) {
				txt.text = (_isBlock) ? I18n.Instance.t("unblock") : I18n.Instance.t("block");

				if(_isBlock)
				{
					txt.SetColor(colorTextGray);
				}
				else
				{
					txt.SetColor(colorTextWhite);
				}
			}
			if (iconBlockButton != null) {
				iconBlockButton.sprite = (_isBlock) ? spriteIconUnblockButton : spriteIconBlockButton;
			}
		}

		private void ActivateFollowAndBlockButton(OtherPlayer _other)
		{
			// Both buttons are hidden when the shown player is the local player, since nobody can
			// follow or block themselves.
			bool show = (GameManager.GetPlayer().playerId == _other.playerId) ? false : true;
			if (followButton != null) {
				followButton.gameObject.SetActive(show);
			}
			if (blockButton != null) {
				blockButton.gameObject.SetActive(show);
			}
		}

		private UnityAction GetFollowButtonEvent(FriendRequester _requester, OtherPlayer _otherPlayer)
		{
			// The closure reads _otherPlayer.state when clicked, not when Initialize ran. The
			// button therefore acts on the current follow state.
			return () => {
				SoundPlayer.Instance.PlayButtonOK();
				if (_otherPlayer.state.follow) {
					// Unfollowing asks for confirmation; SendUnFollow is sent only when the dialog
					// returns OK.
					MessageWithTitleBox.Show(I18n.Instance.t("confirm_unfollow_message"), I18n.Instance.t("confirm_unfollow_header"), (object sender, MessageBoxConst.MsgBoxResult result) => {
						if (result == MessageBoxConst.MsgBoxResult.OK) {
							_requester.SendUnFollow(_otherPlayer);
						}
					}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK_CANCEL, MessageBox.WindowSize.DEFAULT);
				}
				else {
					// Following is refused at the limit. With followLimit 50 and followNum 50, 50
					// <= 50 shows the notice and sends nothing; at followNum 49 the request is
					// sent.
					if (GameManager.GetPlayer().followLimit <= GameManager.GetPlayer().followNum) {
						MessageBox.Show(I18n.Instance.t("confirm_cannot_follow_body"), null, null, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					}
					else {
						_requester.SendFollow(_otherPlayer);
                    }
                }
			};
		}

		private UnityAction GetBlockButtonEvent(FriendRequester _requester, OtherPlayer _otherPlayer)
		{
			return () => {
				SoundPlayer.Instance.PlayButtonOK();
				// Unblocking is sent at once without confirmation. Blocking shows a dialog whose
				// text has the player's name formatted into it, and it sends only on OK.
				if (_otherPlayer.state.block) {
					_requester.SendUnBlock(_otherPlayer);
				}
				else {
					MessageBox.Show(string.Format(I18n.Instance.t("confirm_block_message"), _otherPlayer.name), null, (object sender, MessageBoxConst.MsgBoxResult result) => {
						if (result == MessageBoxConst.MsgBoxResult.OK) {
							_requester.SendBlock(_otherPlayer, true);
						}
					}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK_CANCEL, MessageBox.WindowSize.DEFAULT);
				}
			};
		}

		/// <summary>
		/// Releases the listener registration made in Initialize. Skipped when Initialize never
		/// ran.
		/// </summary>
		private void OnDestroy()
		{
			if (otherPlayer != null) {
				otherPlayer.DisposeNotifyListener();
			}
		}

		/// <summary>
		/// The callback is kept until replaced; passing null stops it from running.
		/// </summary>
		public void SetUnblockCallback(UnityAction _action)
		{
			this.unblockCallback = _action;
		}

		public void SetUnfollowCallback(UnityAction _action)
		{
			this.unfollowCallback = _action;
		}
	}
}
