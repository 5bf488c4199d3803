/*
 * Shows and tracks the player's current world chat channel. On Awake it registers its packet
 * handler, then waits for the game server connection before asking for the current room. Replies
 * to that request and to channel changes both arrive in ReceiveChatInto. That method stores the
 * channel, updates the label, raises changeWorldChannelEvent and closes the channel popup. The
 * channel button opens ChatChangeChannelPopup, and Dispose removes the packet handler again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatChannelSelector : MonoBehaviour, IDisposable
	{
		[SerializeField]
		private Transform channelsPopupParent;

		[SerializeField]
		private Button channelSelector;

		[SerializeField]
		private Text channelText;

		private ChatChangeChannelPopup channelPopup;

		/// <summary>
		/// Channel id as text, taken from the world_room_id field of the last successful reply.
		/// </summary>
		public string worldChannel { get; private set; }
		public event Action<string> changeWorldChannelEvent;

		private const string CHAT_TEXT = "chat";

		private SessionBase.EventHandler packetDispatchHandler = null;
		/// <summary>
		/// Format for the label; when the label is found through the button, it reads "-" until the
		/// first reply arrives.
		/// </summary>
		private string selectedChannelTemplate = "CH{0}";

		private void Awake()
		{
			this.channelSelector.onClick.AddListener(ShowChannelWindow);
			if (this.channelText == null)
			{
				this.channelText = this.channelSelector.GetComponentInChildren<Text>();
				this.channelText.text = "-";
			}

			this.packetDispatchHandler = Network.Instance.GetPacketHandler<ChatChannelSelector>(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			base.StartCoroutine(this.Initialize());
		}

		private IEnumerator Initialize()
		{
			// Polls once per frame until the server is connected, so the room request is never
			// sent before the connection exists.
			while (!Network.Instance.GameServer.IsConnected())
			{
				yield return null;
			}
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)PacketCode.CLIENT_GET_ROOM, null, 30));
			if (this.selectedChannelTemplate == null)
			{
				I18n.Instance.Load(CHAT_TEXT);
				while (!I18n.Instance.IsLoaded(CHAT_TEXT))
				{
					yield return null;
				}
				this.selectedChannelTemplate = I18n.Instance.t("chat_display_channel_number", CHAT_TEXT);
			}
		}

		private void SetWorldChannel(string _channel)
		{
			this.worldChannel = _channel;
			this.DispWorldChannel();

			// Listeners run after the label is updated and receive the new channel id.
			if (this.changeWorldChannelEvent != null)
			{
				this.changeWorldChannelEvent(this.worldChannel);
			}
		}

		private void DispWorldChannel()
		{
			if (this.selectedChannelTemplate != null)
			{
				this.channelText.text = string.Format(this.selectedChannelTemplate, this.worldChannel);
			}
		}

		private void ShowChannelWindow()
		{
			SoundPlayer.Instance.PlayButtonOK();
			// The popup is kept so that a successful reply can close it.
			this.channelPopup = ChatChangeChannelPopup.Show(this.channelsPopupParent, worldChannel);
		}

		/// <summary>
		/// Handles both the initial room query and the reply to a change request from
		/// ChatChannelRow. It hides the loading overlay first, so a failed reply does not leave the
		/// overlay showing.
		/// </summary>
		[PacketDispatch((int)PacketCode.CLIENT_GET_ROOM)]
		[PacketDispatch((int)PacketCode.CLIENT_CHANGE_ROOM)]
		public PacketResult ReceiveChatInto(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();

			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}

			this.SetWorldChannel(_msg.MessageData["world_room_id"].ToString());
			object maxChannel;
			if (_msg.MessageData.TryGetValue("world_room_creation", out maxChannel))
			{
				// The optional world_room_creation field updates the static maxChannel shared
				// through ChatWorldChannels.
				ChatWorldChannels.maxChannel = Extensions.ToInt(maxChannel);
			}

			if (this.channelPopup != null)
			{
				this.channelPopup.Close(false);
			}

			return PacketResult.SUCCESS;
		}

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
		}
	}
}
