/*
 * Lets the player pick a new avatar face from a generated grid, previewing each pick on a copy of
 * the current icon. Show registers this object for packet dispatch and subscribes to the grid's
 * clicks. Decide sends the chosen id, and ReceiveChangeIcon applies it to the original icon and
 * closes. Hide undoes the registration and the subscription only once, however often it is called,
 * so Show must come before either.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// Avatar editor: lists the faces of the owned characters; picking one previews it, and the
	/// decide button sends it to the server (204 PLAYER_CHANGE_ICON {icon_id}). The reply carries
	/// "player", so the new icon reaches every player listener through GameManager.
	/// </summary>
	public class AvatarEditorUIView : MonoBehaviour
	{
		public const int PACKET_CHANGE_ICON = 204;

		[SerializeField] private AvatarListGenerator avatarListGenerator = null;
		[SerializeField] private Transform trnAvatar = null;
		[SerializeField] private Button buttonDecide = null;
		[SerializeField] private int columnCount = 5;

		/// <summary>
		/// The popup hosting this view; Hide closes it through BaseHide.
		/// </summary>
		private AvatarEditorPopup popup = null;
		/// <summary>
		/// The icon the editor was opened from; its face changes only after the server accepts the
		/// new one.
		/// </summary>
		private AvatarIcon sourceIcon = null;
		private AvatarIcon previewIcon = null;
		private UIAvatarPanel selectedPanel = null;
		/// <summary>
		/// Starts at the current face, so Decide with no pick only closes.
		/// </summary>
		private int selectedIconId = 0;
		private SessionBase.EventHandler packetDispatchHandler = null;
		private bool isClosing = false;

		public void Show(AvatarEditorPopup _popup, AvatarIcon _avatarIcon)
		{
			this.popup = _popup;
			this.sourceIcon = _avatarIcon;
			this.selectedIconId = _avatarIcon.iconId;

			// The handler must stay registered until the reply to Decide arrives, so it is removed
			// only in Hide.
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);

			this.previewIcon = AvatarHelper.CreateIcon(_avatarIcon.iconId, _avatarIcon.iconFrameId, _avatarIcon.playerId);
			if (this.previewIcon != null && this.trnAvatar != null)
			{
				this.previewIcon.transform.SetParent(this.trnAvatar, false);
			}

			if (this.buttonDecide != null)
			{
				this.buttonDecide.onClick.RemoveAllListeners();
				this.buttonDecide.onClick.AddListener(this.Decide);
			}

			if (this.avatarListGenerator != null)
			{
				// Hide removes this subscription again.
				this.avatarListGenerator.onClick += this.OnSelectFace;
				this.avatarListGenerator.Generate(this.columnCount);
			}
		}

		private void OnSelectFace(UIAvatarPanel _panel, AvatarListGenerator.AvatarFaceData _data)
		{
			// Faces the player has not unlocked cannot be chosen.
			if (!_data.Has)
			{
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			// Only one panel carries a check: the old one is cleared before the new one is marked.
			if (this.selectedPanel != null)
			{
				this.selectedPanel.EnableCheck(false);
			}
			this.selectedPanel = _panel;
			if (this.selectedPanel != null)
			{
				this.selectedPanel.EnableCheck(true);
			}
			this.selectedIconId = _data.uniqueId;
			if (this.previewIcon != null)
			{
				this.previewIcon.SetFaceImage(this.selectedIconId);
			}
		}

		/// <summary>Sends the chosen face, or just closes when nothing changed.</summary>
		public void Decide()
		{
			SoundPlayer.Instance.PlayButtonOK();
			// No request is sent when the face is unchanged or when there is no source icon.
			if (this.sourceIcon == null || this.selectedIconId == this.sourceIcon.iconId)
			{
				this.Hide();
				return;
			}
			LoadingManager.Instance.ShowLoading(1f);
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_CHANGE_ICON, new Dictionary<string, object>()
			{
				{ "icon_id", this.selectedIconId },
			}, 30));
		}

		[PacketDispatch(PACKET_CHANGE_ICON)]
		public PacketResult ReceiveChangeIcon(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			// On a failed reply nothing is applied and the editor stays open.
			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}
			if (this.sourceIcon != null)
			{
				this.sourceIcon.SetFaceImage(this.selectedIconId);
			}
			this.Hide();
			return PacketResult.SUCCESS;
		}

		/// <summary>Closes the editor and its popup.</summary>
		public void Hide()
		{
			// Later calls return at once, so the handler is unregistered and the popup hidden only
			// once.
			if (this.isClosing)
			{
				return;
			}
			this.isClosing = true;
			if (this.packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				this.packetDispatchHandler = null;
			}
			if (this.avatarListGenerator != null)
			{
				this.avatarListGenerator.onClick -= this.OnSelectFace;
			}
			if (this.popup != null)
			{
				this.popup.BaseHide();
			}
		}
	}
}
