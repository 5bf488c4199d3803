using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Toad.XMPP;

namespace Saga
{
	/// <summary>
	/// The chat overlay: a line at the bottom of the screen that shows the newest message, and a
	/// window with four tabs: the world channel, the guild room, private chats (a list of
	/// conversations, then one conversation) and the co-op request list. Messages go over the chat
	/// server (XMPP) as the signed-in player; the world channel comes from the game server through
	/// the channel selector, the guild room from the player's guild data. The window also holds the
	/// co-op requester that the scenes listen to.
	/// </summary>
	public class ChatWindow : MonoBehaviour
	{
		public enum Tab
		{
			WORLD,
			GUILD,
			PRIVATE,
			CONNECT,
		}

		/// <summary>Messages kept per room and per private partner.</summary>
		private const int MESSAGE_MAX = 50;

		/// <summary>Room messages asked for when a room is entered.</summary>
		private const int ROOM_HISTORY = 20;

		/// <summary>Seconds between attempts to reach the chat server.</summary>
		private const float RECONNECT_INTERVAL = 30f;

		private const string RESOURCE = "game";

		/// <summary>Room of world channel N.</summary>
		private const string WORLD_ROOM_FORMAT = "world_{0}";

		/// <summary>Link of a guild invitation; the guild id follows.</summary>
		private const string LINK_INVITE_GUILD = "invite_guild:";

		private const string CHAT_TEXT = "chat";

		// Sender profile carried with each message.
		private const string KEY_NAME = "name";
		private const string KEY_ICON = "icon";
		private const string KEY_FRAME = "frame";
		private const string KEY_TIME = "time";
		private const string KEY_LINK = "link";
		private const string KEY_TO_NAME = "to_name";
		private const string KEY_TO_ICON = "to_icon";
		private const string KEY_TO_FRAME = "to_frame";

		/// <summary>Name and avatar of a chat partner.</summary>
		private class Profile
		{
			public string name;
			public int icon;
			public int frame;
		}

		/// <summary>A private message waiting for the connection.</summary>
		private class PendingMessage
		{
			public string partner;
			public string body;
			public string link;
		}

		#region Editor
		/// <summary>The closed form: one line with the newest message.</summary>
		[SerializeField]
		private GameObject chatLine;
		[SerializeField]
		private Button openButton;
		[SerializeField]
		private ChatPopup chatPopup;
		[SerializeField]
		private Animation lineAnimation;

		/// <summary>The open form.</summary>
		[SerializeField]
		private GameObject window;
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Toggle worldTab;
		[SerializeField]
		private Toggle guildTab;
		[SerializeField]
		private Toggle privateTab;
		[SerializeField]
		private Toggle connectTab;
		/// <summary>Shown while a private message is unread.</summary>
		[SerializeField]
		private GameObject privateBadge;
		[SerializeField]
		private ChatChannelSelector channelSelector;

		[SerializeField]
		private GameObject messagePanel;
		[SerializeField]
		private Transform messageContent;
		[SerializeField]
		private ChatMessageItem messageItemPrefab;
		[SerializeField]
		private ChatMessageItem ownMessageItemPrefab;
		[SerializeField]
		private ChatListItem partnerItemPrefab;
		[SerializeField]
		private ChatJoinItem joinItemPrefab;
		[SerializeField]
		private Text noMessageText;

		/// <summary>Partner of the open private conversation.</summary>
		[SerializeField]
		private Text partnerNameText;
		/// <summary>From a conversation back to the list of conversations.</summary>
		[SerializeField]
		private Button backButton;
		/// <summary>Opens the partner picker (friends, guild members, history).</summary>
		[SerializeField]
		private Button partnerListButton;
		/// <summary>Opens the player id entry.</summary>
		[SerializeField]
		private Button directMessageButton;
		/// <summary>Goes to the own guild's scene.</summary>
		[SerializeField]
		private Button guildButton;

		[SerializeField]
		private GameObject inputPanel;
		[SerializeField]
		private InputField inputField;
		[SerializeField]
		private Button sendButton;

		[SerializeField]
		private Transform connectBattleListParent;
		[SerializeField]
		private GameObject connectBattleListPrefab;
		[SerializeField]
		private ConnectBattleRequester connectBattleRequester;
		#endregion

		private XMPPWrapper xmpp;
		private string ownId;
		private bool authFailed;
		private float reconnectTime;

		private bool visible = true;
		private bool isOpen;
		private Tab currentTab = Tab.WORLD;
		private bool changingTab;
		/// <summary>Partner of the open private conversation; null while the list shows.</summary>
		private string currentPartner;

		private string worldChannel;
		private string worldRoom;
		private string guildRoom;
		private readonly HashSet<string> joinedRooms = new HashSet<string>();

		/// <summary>World messages (ChatContent) and join notices (the channel, a string).</summary>
		private readonly List<object> worldEntries = new List<object>();
		private readonly List<ChatContent> guildMessages = new List<ChatContent>();
		private readonly Dictionary<string, List<ChatContent>> privateMessages = new Dictionary<string, List<ChatContent>>();
		private readonly Dictionary<string, long> lastReadTimes = new Dictionary<string, long>();
		private readonly Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
		private readonly List<PendingMessage> pendingMessages = new List<PendingMessage>();
		private string[] pendingVCard;
		private byte[] pendingPhoto;

		private readonly List<GameObject> rows = new List<GameObject>();
		private ConnectBattleRequestListUIView connectBattleList;

		#region Unity
		private void Awake()
		{
			I18n.Instance.Load(CHAT_TEXT);

			// The row templates stay hidden; rows are their copies.
			this.messageItemPrefab.gameObject.SetActive(false);
			this.ownMessageItemPrefab.gameObject.SetActive(false);
			this.partnerItemPrefab.gameObject.SetActive(false);
			this.joinItemPrefab.gameObject.SetActive(false);
			this.connectBattleListPrefab.SetActive(false);

			this.openButton.onClick.AddListener(this.OnOpenButton);
			this.closeButton.onClick.AddListener(this.OnCloseButton);
			this.sendButton.onClick.AddListener(this.OnSendButton);
			this.backButton.onClick.AddListener(this.OnBackButton);
			this.partnerListButton.onClick.AddListener(this.OnPartnerListButton);
			this.directMessageButton.onClick.AddListener(this.OnDirectMessageButton);
			this.guildButton.onClick.AddListener(this.OnGuildButton);
			this.worldTab.onValueChanged.AddListener((bool _on) => { if (_on) this.ChangeTab(Tab.WORLD, null); });
			this.guildTab.onValueChanged.AddListener((bool _on) => { if (_on) this.ChangeTab(Tab.GUILD, null); });
			this.privateTab.onValueChanged.AddListener((bool _on) => { if (_on) this.ChangeTab(Tab.PRIVATE, null); });
			this.connectTab.onValueChanged.AddListener((bool _on) => { if (_on) this.ChangeTab(Tab.CONNECT, null); });

			this.channelSelector.changeWorldChannelEvent += this.ChangeWorldChannel;

			this.xmpp = new XMPPWrapper();
			this.xmpp.onConnected += this.OnConnected;
			this.xmpp.onDisconnected += this.OnDisconnected;
			this.xmpp.onAuthFailed += this.OnAuthFailed;
			this.xmpp.onMessage += this.OnMessage;
			this.xmpp.onRoomJoined += this.OnRoomJoined;
			this.xmpp.onRoomError += this.OnRoomError;
			this.xmpp.onVCard += this.OnVCard;

			this.privateBadge.SetActive(false);
			this.ApplyVisible();
		}

		private void Start()
		{
			if (!string.IsNullOrEmpty(this.channelSelector.worldChannel))
			{
				this.ChangeWorldChannel(this.channelSelector.worldChannel);
			}
			this.Connect();
		}

		private void Update()
		{
			this.xmpp.Poll();
			this.FollowGuildRoom();

			if (this.xmpp.state == XMPPWrapper.State.DISCONNECTED && !this.authFailed && this.reconnectTime <= Time.time)
			{
				this.Connect();
			}
		}

		private void OnDestroy()
		{
			if (this.xmpp != null)
			{
				this.xmpp.Dispose();
			}
			if (this.connectBattleList != null)
			{
				this.connectBattleList.Dispose();
			}
			if (this.channelSelector != null)
			{
				this.channelSelector.changeWorldChannelEvent -= this.ChangeWorldChannel;
				if (GameObject.Find("Network") != null)
				{
					this.channelSelector.Dispose();
				}
			}
			if (this.connectBattleRequester != null)
			{
				this.connectBattleRequester.Dispose();
			}
		}
		#endregion

		#region Public
		public ConnectBattleRequester GetConnectBattleRequester()
		{
			return this.connectBattleRequester;
		}

		public bool GetVisible()
		{
			return this.visible;
		}

		/// <summary>
		/// Shows or hides the whole overlay; the window keeps its state while hidden.
		/// </summary>
		public void SetVisible(bool _visible)
		{
			this.visible = _visible;
			this.ApplyVisible();
		}

		/// <summary>
		/// As SetVisible; showing also plays the line's entrance animation.
		/// </summary>
		public void SetVisibleWithAnimation(bool _visible)
		{
			this.SetVisible(_visible);
			if (_visible && this.lineAnimation != null)
			{
				this.lineAnimation.Play();
			}
		}

		/// <summary>
		/// Closes the window back to the line.
		/// </summary>
		public void CloseChatWindow()
		{
			this.isOpen = false;
			this.ClearRows();
			this.ApplyVisible();
		}

		/// <summary>
		/// Ends the co-op request list (its packet handler too); the co-op tab builds a new one when
		/// it is opened again.
		/// </summary>
		public void CloseConnectChat()
		{
			if (this.connectBattleList != null)
			{
				this.connectBattleList.Dispose();
				Destroy(this.connectBattleList.gameObject);
				this.connectBattleList = null;
			}
			if (this.currentTab == Tab.CONNECT)
			{
				this.ChangeTab(Tab.WORLD, null);
			}
		}

		/// <summary>
		/// Opens the window on the private conversation with _playerId.
		/// </summary>
		public void OpenPrivateChat(int _playerId)
		{
			string partner = _playerId.ToString();
			if (_playerId <= 0 || partner == this.GetOwnId())
			{
				return;
			}

			if (!this.privateMessages.ContainsKey(partner))
			{
				this.privateMessages.Add(partner, new List<ChatContent>());
			}
			if (!this.xmpp.GetRoster().Contains(partner))
			{
				this.xmpp.AddRosterItem(partner);
			}
			this.RequestProfile(partner);

			this.visible = true;
			this.isOpen = true;
			this.ChangeTab(Tab.PRIVATE, partner);
		}

		/// <summary>
		/// Player ids of the private-chat history: the roster and the conversations of this session.
		/// </summary>
		public List<string> GetRosterIds()
		{
			var ids = this.xmpp.GetRoster();
			foreach (string partner in this.privateMessages.Keys)
			{
				if (!ids.Contains(partner))
				{
					ids.Add(partner);
				}
			}
			ids.Remove(this.GetOwnId());
			return ids;
		}

		/// <summary>
		/// Publishes the player's chat name and avatar (a PNG of it, and "icon,frame") as the vCard;
		/// while offline it is kept and sent once connected.
		/// </summary>
		public void SendChatNicknameAndAvatar(string _nickname, byte[] _avatarImage, string _avatarIds)
		{
			this.pendingVCard = new string[] { _nickname, _avatarIds };
			this.pendingPhoto = _avatarImage;
			this.SendPendingVCard();
		}

		/// <summary>
		/// Sends a guild invitation as a private message; the invited player opens the guild from it.
		/// </summary>
		public void SendMessageInviteGuild(string _playerId, string _guildId, string _message)
		{
			this.SendPrivateMessage(_playerId, _message, LINK_INVITE_GUILD + _guildId);
		}
		#endregion

		#region Buttons
		public void OnOpenButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.isOpen = true;
			this.ChangeTab(this.currentTab, this.currentPartner);
		}

		public void OnCloseButton()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			this.CloseChatWindow();
		}

		public void OnSendButton()
		{
			string text = this.inputField.text;
			if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
			{
				return;
			}

			bool sent = false;
			switch (this.currentTab)
			{
				case Tab.WORLD:
					sent = this.SendRoomMessage(this.worldRoom, text);
					break;
				case Tab.GUILD:
					sent = this.SendRoomMessage(this.guildRoom, text);
					break;
				case Tab.PRIVATE:
					sent = this.currentPartner != null && this.SendPrivateMessage(this.currentPartner, text, null);
					break;
			}

			// An unsent text stays in the field.
			if (sent)
			{
				SoundPlayer.Instance.PlayButtonOK();
				this.inputField.text = string.Empty;
			}
		}

		public void OnBackButton()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			this.ChangeTab(Tab.PRIVATE, null);
		}

		public void OnPartnerListButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			ChatOpenPopup popup = ChatOpenPopup.Show();
			popup.transform.SetParent(this.transform, false);
		}

		public void OnDirectMessageButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			ChatSelectToDirectMessage.Show(this.transform, (string _id) =>
			{
				int playerId;
				if (int.TryParse(_id, out playerId))
				{
					this.OpenPrivateChat(playerId);
				}
			});
		}

		public void OnGuildButton()
		{
			if (this.guildRoom == null)
			{
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.CloseChatWindow();
			GameManager.GetGuild().RequestGuildScene();
		}
		#endregion

		#region Connection
		private string GetOwnId()
		{
			if (this.ownId == null)
			{
				Account account = Account.LoadFromVolatileStorage();
				if (account.playerId != Account.EMPTY_PLAYER_ID)
				{
					this.ownId = account.playerId.ToString();
				}
			}
			return this.ownId;
		}

		/// <summary>
		/// Signs in with the stored account (player id and hash) once the chat server is known.
		/// </summary>
		private void Connect()
		{
			this.reconnectTime = Time.time + RECONNECT_INTERVAL;
			if (this.xmpp.state != XMPPWrapper.State.DISCONNECTED || string.IsNullOrEmpty(XMPPWrapper.serverUri))
			{
				return;
			}

			Account account = Account.LoadFromVolatileStorage();
			if (account.playerId == Account.EMPTY_PLAYER_ID)
			{
				return;
			}
			this.ownId = account.playerId.ToString();
			this.xmpp.Connect(this.ownId, account.hash, RESOURCE);
		}

		private void OnConnected()
		{
			this.joinedRooms.Clear();
			if (this.worldRoom != null)
			{
				this.JoinRoom(this.worldRoom);
			}
			if (this.guildRoom != null)
			{
				this.JoinRoom(this.guildRoom);
			}

			this.SendPendingVCard();

			var pending = new List<PendingMessage>(this.pendingMessages);
			this.pendingMessages.Clear();
			foreach (PendingMessage message in pending)
			{
				this.SendPrivateMessage(message.partner, message.body, message.link);
			}

			foreach (string partner in this.privateMessages.Keys)
			{
				this.RequestProfile(partner);
			}
		}

		private void OnDisconnected(string _reason)
		{
			Debug.LogWarning("chat: disconnected (" + _reason + ")");
			this.joinedRooms.Clear();
			this.reconnectTime = Time.time + RECONNECT_INTERVAL;
		}

		/// <summary>
		/// A refused sign-in is not retried.
		/// </summary>
		private void OnAuthFailed()
		{
			Debug.LogWarning("chat: sign-in refused");
			this.authFailed = true;
			this.joinedRooms.Clear();
		}

		private void SendPendingVCard()
		{
			if (this.pendingVCard != null && this.xmpp.SetVCard(this.pendingVCard[0], this.pendingVCard[1], this.pendingPhoto))
			{
				this.pendingVCard = null;
				this.pendingPhoto = null;
			}
		}

		private void RequestProfile(string _partner)
		{
			if (!this.profiles.ContainsKey(_partner))
			{
				this.xmpp.RequestVCard(_partner);
			}
		}

		private void OnVCard(string _user, string _nickname, string _description)
		{
			var profile = new Profile();
			profile.name = string.IsNullOrEmpty(_nickname) ? _user : _nickname;
			// The description holds "icon,frame".
			string[] ids = (_description ?? string.Empty).Split(',');
			if (ids.Length >= 2)
			{
				int.TryParse(ids[0], out profile.icon);
				int.TryParse(ids[1], out profile.frame);
			}
			this.SetProfile(_user, profile);

			if (this.currentTab == Tab.PRIVATE)
			{
				this.Refresh();
			}
		}

		/// <summary>
		/// Keeps the partner's profile and puts it on the own messages sent to them.
		/// </summary>
		private void SetProfile(string _partner, Profile _profile)
		{
			this.profiles[_partner] = _profile;

			List<ChatContent> messages;
			if (this.privateMessages.TryGetValue(_partner, out messages))
			{
				foreach (ChatContent content in messages)
				{
					if (content.isOwnMessage)
					{
						content.ToPlayerName = _profile.name;
						content.ToAvatarIcon = _profile.icon;
						content.ToAvatarFrame = _profile.frame;
					}
				}
			}
		}
		#endregion

		#region Rooms
		/// <summary>
		/// The channel selector reports the world channel the game server gave (on start and on
		/// each change); the world room follows it.
		/// </summary>
		private void ChangeWorldChannel(string _channel)
		{
			if (string.IsNullOrEmpty(_channel) || _channel == this.worldChannel)
			{
				return;
			}

			if (this.worldRoom != null)
			{
				this.LeaveRoom(this.worldRoom);
			}
			this.worldChannel = _channel;
			this.worldRoom = string.Format(WORLD_ROOM_FORMAT, _channel);
			this.worldEntries.Clear();
			this.JoinRoom(this.worldRoom);

			if (this.currentTab == Tab.WORLD)
			{
				this.Refresh();
			}
		}

		/// <summary>
		/// The guild room is the chat room of the player's guild, once the guild data has settled;
		/// leaving or losing the guild leaves the room.
		/// </summary>
		private void FollowGuildRoom()
		{
			if (GameObject.Find("GameManager") == null)
			{
				return;
			}
			Guild guild = GameManager.GetGuild();
			if (guild == null || guild.waiting)
			{
				return;
			}

			string room = guild.playerGuild != null ? guild.playerGuild.chatRoomName : null;
			if (string.IsNullOrEmpty(room))
			{
				room = null;
			}
			if (room == this.guildRoom)
			{
				return;
			}

			if (this.guildRoom != null)
			{
				this.LeaveRoom(this.guildRoom);
			}
			this.guildRoom = room;
			this.guildMessages.Clear();
			if (room != null)
			{
				this.JoinRoom(room);
			}

			if (this.currentTab == Tab.GUILD)
			{
				this.Refresh();
			}
		}

		/// <summary>
		/// The room's history comes again with the join, so nothing is kept from before.
		/// </summary>
		private void JoinRoom(string _room)
		{
			if (this.xmpp.state != XMPPWrapper.State.ONLINE)
			{
				return;
			}
			if (_room == this.worldRoom)
			{
				this.worldEntries.Clear();
			}
			else if (_room == this.guildRoom)
			{
				this.guildMessages.Clear();
			}
			this.xmpp.JoinRoom(_room, this.GetOwnId(), ROOM_HISTORY);
		}

		private void LeaveRoom(string _room)
		{
			if (this.joinedRooms.Remove(_room))
			{
				this.xmpp.LeaveRoom(_room, this.GetOwnId());
			}
		}

		private void OnRoomJoined(string _room)
		{
			this.joinedRooms.Add(_room);
			if (_room == this.worldRoom)
			{
				this.worldEntries.Add(this.worldChannel);
				if (this.currentTab == Tab.WORLD)
				{
					this.Refresh();
				}
			}
		}

		private void OnRoomError(string _room)
		{
			Debug.LogWarning("chat: could not enter " + _room);
			this.joinedRooms.Remove(_room);
		}
		#endregion

		#region Messages
		private Dictionary<string, string> CreateProperties(string _partner, string _link)
		{
			Player player = GameManager.GetPlayer();
			var properties = new Dictionary<string, string>
			{
				{ KEY_NAME, player.name },
				{ KEY_ICON, player.iconId.ToString() },
				{ KEY_FRAME, player.iconFrameId.ToString() },
				{ KEY_TIME, TimeUtil.GetUnixTime(TimeUtil.UtcNow).ToString() },
			};
			if (!string.IsNullOrEmpty(_link))
			{
				properties.Add(KEY_LINK, _link);
			}
			Profile profile;
			if (_partner != null && this.profiles.TryGetValue(_partner, out profile))
			{
				properties.Add(KEY_TO_NAME, profile.name);
				properties.Add(KEY_TO_ICON, profile.icon.ToString());
				properties.Add(KEY_TO_FRAME, profile.frame.ToString());
			}
			return properties;
		}

		/// <summary>
		/// The room sends the message back to everyone, the sender included, so it is listed when it
		/// comes back.
		/// </summary>
		private bool SendRoomMessage(string _room, string _text)
		{
			if (_room == null || !this.joinedRooms.Contains(_room))
			{
				return false;
			}
			return this.xmpp.SendRoomMessage(_room, _text, this.CreateProperties(null, null));
		}

		/// <summary>
		/// A private message is listed at once; while offline it waits for the connection.
		/// </summary>
		private bool SendPrivateMessage(string _partner, string _text, string _link)
		{
			if (string.IsNullOrEmpty(_partner))
			{
				return false;
			}

			var properties = this.CreateProperties(_partner, _link);
			if (!this.xmpp.SendPrivateMessage(_partner, _text, properties))
			{
				var pending = new PendingMessage();
				pending.partner = _partner;
				pending.body = _text;
				pending.link = _link;
				this.pendingMessages.Add(pending);
				return false;
			}

			if (!this.xmpp.GetRoster().Contains(_partner))
			{
				this.xmpp.AddRosterItem(_partner);
			}

			var content = this.CreateContent(this.GetOwnId(), _text, properties, 0L);
			content.isOwnMessage = true;
			content.ToId = _partner;
			this.AddPrivateMessage(_partner, content);
			return true;
		}

		private ChatContent CreateContent(string _fromId, string _body, Dictionary<string, string> _properties, long _delayStamp)
		{
			var content = new ChatContent();
			content.FromId = _fromId;
			content.ToId = _fromId;
			content.Content = _body;
			content.PlayerName = GetProperty(_properties, KEY_NAME, _fromId);
			content.AvatarIcon = GetProperty(_properties, KEY_ICON, 0);
			content.AvatarFrame = GetProperty(_properties, KEY_FRAME, 0);
			content.ToPlayerName = GetProperty(_properties, KEY_TO_NAME, string.Empty);
			content.ToAvatarIcon = GetProperty(_properties, KEY_TO_ICON, 0);
			content.ToAvatarFrame = GetProperty(_properties, KEY_TO_FRAME, 0);
			content.Link = GetProperty(_properties, KEY_LINK, null);

			// The sender's time, else the server's delay stamp, else now.
			long time = GetProperty(_properties, KEY_TIME, 0L);
			if (time <= 0L)
			{
				time = _delayStamp > 0L ? _delayStamp : TimeUtil.GetUnixTime(TimeUtil.UtcNow);
			}
			content.dateTime = time;
			return content;
		}

		private void OnMessage(XMPPWrapper.Message _message)
		{
			string ownId = this.GetOwnId();
			ChatContent content = this.CreateContent(_message.sender, _message.body, _message.properties, _message.delayStamp);
			content.isOwnMessage = _message.sender == ownId;
			bool live = _message.delayStamp == 0L;

			if (_message.type == "groupchat")
			{
				Tab tab;
				if (_message.room == this.worldRoom)
				{
					this.worldEntries.Add(content);
					Trim(this.worldEntries);
					tab = Tab.WORLD;
				}
				else if (_message.room == this.guildRoom)
				{
					this.guildMessages.Add(content);
					Trim(this.guildMessages);
					tab = Tab.GUILD;
				}
				else
				{
					return;
				}

				if (this.isOpen && this.currentTab == tab)
				{
					this.Refresh();
				}
				else if (live && !content.isOwnMessage)
				{
					this.ShowOnLine(content, tab == Tab.GUILD ? StyledText.COLORS.GUILD_BLUE : StyledText.COLORS.NORMAL);
				}
				return;
			}

			// A private message: the other party is the sender, the recipient is the player.
			string partner = _message.sender;
			if (string.IsNullOrEmpty(partner) || content.isOwnMessage)
			{
				return;
			}
			Player player = GameManager.GetPlayer();
			content.ToId = ownId;
			content.ToPlayerName = player.name;
			content.ToAvatarIcon = player.iconId;
			content.ToAvatarFrame = player.iconFrameId;

			var profile = new Profile();
			profile.name = content.PlayerName;
			profile.icon = content.AvatarIcon;
			profile.frame = content.AvatarFrame;
			this.SetProfile(partner, profile);

			this.AddPrivateMessage(partner, content);
			if (!(this.isOpen && this.currentTab == Tab.PRIVATE && this.currentPartner == partner) && live)
			{
				this.ShowOnLine(content, StyledText.COLORS.GUILD_YELLOW);
			}
		}

		private void AddPrivateMessage(string _partner, ChatContent _content)
		{
			List<ChatContent> messages;
			if (!this.privateMessages.TryGetValue(_partner, out messages))
			{
				messages = new List<ChatContent>();
				this.privateMessages.Add(_partner, messages);
			}
			messages.Add(_content);
			Trim(messages);

			if (this.currentTab == Tab.PRIVATE && this.isOpen)
			{
				this.Refresh();
			}
			this.UpdateBadge();
		}

		/// <summary>
		/// The newest message on the closed line.
		/// </summary>
		private void ShowOnLine(ChatContent _content, StyledText.COLORS _color)
		{
			if (this.isOpen)
			{
				return;
			}
			this.chatPopup.ShowChatMessage(string.Format("{0}: {1}", _content.PlayerName, _content.Content), _color);
		}

		private void MarkRead(string _partner)
		{
			this.lastReadTimes[_partner] = TimeUtil.GetUnixTime(TimeUtil.UtcNow);
			this.UpdateBadge();
		}

		private bool IsUnread(string _partner)
		{
			long lastRead;
			this.lastReadTimes.TryGetValue(_partner, out lastRead);
			foreach (ChatContent content in this.privateMessages[_partner])
			{
				if (!content.isOwnMessage && content.dateTime > lastRead)
				{
					return true;
				}
			}
			return false;
		}

		private void UpdateBadge()
		{
			bool unread = false;
			foreach (string partner in this.privateMessages.Keys)
			{
				if (this.IsUnread(partner))
				{
					unread = true;
					break;
				}
			}
			this.privateBadge.SetActive(unread);
		}

		private void DeleteConversation(string _partner)
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.privateMessages.Remove(_partner);
			this.lastReadTimes.Remove(_partner);
			this.xmpp.RemoveRosterItem(_partner);
			this.UpdateBadge();
			this.Refresh();
		}

		/// <summary>
		/// A tap on a linked message: a guild invitation opens the inviting guild.
		/// </summary>
		private void OnLink(string _link)
		{
			int guildId;
			if (_link.StartsWith(LINK_INVITE_GUILD) && int.TryParse(_link.Substring(LINK_INVITE_GUILD.Length), out guildId))
			{
				SoundPlayer.Instance.PlayButtonOK();
				this.CloseChatWindow();
				GameManager.GetGuild().RequestEnrollGuild(guildId);
			}
		}
		#endregion

		#region View
		private void ApplyVisible()
		{
			this.chatLine.SetActive(this.visible && !this.isOpen);
			this.window.SetActive(this.visible && this.isOpen);
		}

		/// <summary>
		/// Shows _tab; for PRIVATE, _partner opens that conversation and null the list.
		/// </summary>
		private void ChangeTab(Tab _tab, string _partner)
		{
			if (this.changingTab)
			{
				return;
			}
			this.changingTab = true;
			this.currentTab = _tab;
			this.currentPartner = _tab == Tab.PRIVATE ? _partner : null;
			this.worldTab.isOn = _tab == Tab.WORLD;
			this.guildTab.isOn = _tab == Tab.GUILD;
			this.privateTab.isOn = _tab == Tab.PRIVATE;
			this.connectTab.isOn = _tab == Tab.CONNECT;
			this.changingTab = false;

			this.ApplyVisible();
			this.Refresh();
		}

		/// <summary>
		/// Rebuilds the open window's rows for the current tab.
		/// </summary>
		private void Refresh()
		{
			if (!this.isOpen)
			{
				return;
			}

			this.ClearRows();
			bool isConnect = this.currentTab == Tab.CONNECT;
			bool isConversation = this.currentTab == Tab.PRIVATE && this.currentPartner != null;
			this.messagePanel.SetActive(!isConnect);
			this.connectBattleListParent.gameObject.SetActive(isConnect);
			this.inputPanel.SetActive(this.currentTab == Tab.WORLD || this.currentTab == Tab.GUILD || isConversation);
			this.backButton.gameObject.SetActive(isConversation);
			this.partnerListButton.gameObject.SetActive(this.currentTab == Tab.PRIVATE && !isConversation);
			this.directMessageButton.gameObject.SetActive(this.currentTab == Tab.PRIVATE && !isConversation);
			this.guildButton.gameObject.SetActive(this.currentTab == Tab.GUILD && this.guildRoom != null);
			this.partnerNameText.text = string.Empty;
			this.noMessageText.gameObject.SetActive(false);

			switch (this.currentTab)
			{
				case Tab.WORLD:
					foreach (object entry in this.worldEntries)
					{
						var content = entry as ChatContent;
						if (content != null)
						{
							this.AddMessageRow(content);
						}
						else
						{
							ChatJoinItem item = Instantiate(this.joinItemPrefab, this.messageContent, false);
							item.gameObject.SetActive(true);
							item.SetContent((string)entry);
							this.rows.Add(item.gameObject);
						}
					}
					break;

				case Tab.GUILD:
					if (this.guildRoom == null)
					{
						this.noMessageText.text = I18n.Instance.t("chat_partner_guild_none", CHAT_TEXT);
						this.noMessageText.gameObject.SetActive(true);
					}
					foreach (ChatContent content in this.guildMessages)
					{
						this.AddMessageRow(content);
					}
					break;

				case Tab.PRIVATE:
					if (isConversation)
					{
						this.ShowConversation();
					}
					else
					{
						this.ShowConversationList();
					}
					break;

				case Tab.CONNECT:
					if (this.connectBattleList == null)
					{
						this.connectBattleList = ConnectBattleRequestListUIView.CreateList(this.connectBattleListParent, this.connectBattleListPrefab);
						this.connectBattleList.gameObject.SetActive(true);
					}
					this.connectBattleList.UpdateConnectBattleRequestList();
					break;
			}
		}

		private void ShowConversation()
		{
			Profile profile;
			this.partnerNameText.text = this.profiles.TryGetValue(this.currentPartner, out profile) ? profile.name : this.currentPartner;

			List<ChatContent> messages;
			if (this.privateMessages.TryGetValue(this.currentPartner, out messages))
			{
				foreach (ChatContent content in messages)
				{
					this.AddMessageRow(content);
				}
			}
			this.MarkRead(this.currentPartner);
		}

		/// <summary>
		/// One row per partner, newest conversation first, showing the last message and the partner.
		/// </summary>
		private void ShowConversationList()
		{
			var partners = new List<string>();
			foreach (KeyValuePair<string, List<ChatContent>> pair in this.privateMessages)
			{
				if (pair.Value.Count > 0)
				{
					partners.Add(pair.Key);
				}
			}
			partners.Sort((a, b) => this.LastMessage(b).dateTime.CompareTo(this.LastMessage(a).dateTime));

			foreach (string partner in partners)
			{
				ChatContent last = this.LastMessage(partner);
				long lastRead;
				this.lastReadTimes.TryGetValue(partner, out lastRead);
				last.lastReadTime = lastRead;

				ChatListItem item = Instantiate(this.partnerItemPrefab, this.messageContent, false);
				item.gameObject.SetActive(true);
				item.Content = last;
				item.SetDisplayPlayer(true);
				item.SetDirectMessageButton(partner);
				string target = partner;
				item.deleteButton.onClick.RemoveAllListeners();
				item.deleteButton.onClick.AddListener(() => this.DeleteConversation(target));
				this.rows.Add(item.gameObject);
			}

			if (partners.Count == 0)
			{
				this.noMessageText.text = I18n.Instance.t("chat_history_none", CHAT_TEXT);
				this.noMessageText.gameObject.SetActive(true);
			}
		}

		private ChatContent LastMessage(string _partner)
		{
			List<ChatContent> messages = this.privateMessages[_partner];
			return messages[messages.Count - 1];
		}

		private void AddMessageRow(ChatContent _content)
		{
			ChatMessageItem item = Instantiate(_content.isOwnMessage ? this.ownMessageItemPrefab : this.messageItemPrefab, this.messageContent, false);
			item.gameObject.SetActive(true);
			item.Content = _content;
			item.SetDisplayPlayer(false);

			if (!_content.isOwnMessage)
			{
				item.SetPlayerInfoButton(_content.FromId, ChatRoot.Instance.transform);
				if (!string.IsNullOrEmpty(_content.Link))
				{
					item.SetLinkedMessage();
					string link = _content.Link;
					item.gameObject.AddComponent<Button>().onClick.AddListener(() => this.OnLink(link));
				}
			}
			this.rows.Add(item.gameObject);
		}

		private void ClearRows()
		{
			foreach (GameObject row in this.rows)
			{
				Destroy(row);
			}
			this.rows.Clear();
		}
		#endregion

		#region Helpers
		private static void Trim<T>(List<T> _list)
		{
			if (_list.Count > MESSAGE_MAX)
			{
				_list.RemoveRange(0, _list.Count - MESSAGE_MAX);
			}
		}

		private static string GetProperty(Dictionary<string, string> _properties, string _key, string _default)
		{
			string value;
			return _properties != null && _properties.TryGetValue(_key, out value) ? value : _default;
		}

		private static int GetProperty(Dictionary<string, string> _properties, string _key, int _default)
		{
			int value;
			return int.TryParse(GetProperty(_properties, _key, null), out value) ? value : _default;
		}

		private static long GetProperty(Dictionary<string, string> _properties, string _key, long _default)
		{
			long value;
			return long.TryParse(GetProperty(_properties, _key, null), out value) ? value : _default;
		}
		#endregion
	}
}
