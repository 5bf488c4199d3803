/*
 * Runs the partner picker for private chat, with friend, guild and history tabs shown through one
 * infinite scroll. Each tab's coroutine loads its list once and caches it in partnerDictionary.
 * Friends come from the friends holder. Guild and history send one player information request per
 * id, then wait until every reply is counted or 5 seconds pass. Replies arrive in
 * ReceiveOtherPlayerInformation, which appends them to currentList, so currentTab is checked again
 * after each wait in case the user switched tabs. A row selection stores PlayerId, and
 * OpenPrivateChat uses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatPartnerListUIView : MonoBehaviour, IDisposable
	{
		/// <summary>
		/// Sentinel PlayerId meaning no partner is chosen; while it is set, OpenPrivateChat shows a
		/// message instead of opening a chat.
		/// </summary>
		private const int PLAYER_UNSELECT = -1;

		[SerializeField]
		private InfiniteScroll infiniteScroll;

		[SerializeField]
		private Text noItemText;

		[SerializeField]
		private ToggleGroup toggleGroup;

		/// <summary>
		/// Id of the chosen partner, written by ChatPartnerItem.SelectPlayer.
		/// </summary>
		public int PlayerId { get; set; }

		private ChatPartnerDictionary partnerDictionary = new ChatPartnerDictionary();
		private ChatPartnerDictionary.TabCategory currentTab;
		/// <summary>
		/// List the scroll reads through GetFriend; during a guild or history load, replies are
		/// appended to this list.
		/// </summary>
		private List<OtherPlayer> currentList;
		/// <summary>
		/// Number of replies received since the last guild or history batch, failed replies
		/// included.
		/// </summary>
		private int receiveCount;

		private ChatPartnerItem selectedPartner;
		/// <summary>
		/// Turns off the previous row's frame before turning on the new one; setting null only
		/// clears the old frame.
		/// </summary>
		public ChatPartnerItem SelectedPartner
		{
			get { return this.selectedPartner; }
			set {
				if (this.selectedPartner != null)
				{
					this.selectedPartner.SetSelectedFrame(false);
				}
				if (value != null)
				{
					value.SetSelectedFrame(true);
				}
				this.selectedPartner = value;
			}
		}

		private SessionBase.EventHandler packetDispatchHandler = null;

		private void Awake()
		{
			I18n.Instance.Load("chat");

			this.PlayerId = PLAYER_UNSELECT;

			this.packetDispatchHandler = Network.Instance.GetPacketHandler<ChatPartnerListUIView>(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);

			// Loads the friend tab straight away.
			OnFriendTab(true);
		}

		private void OnDestroy()
		{
			this.Dispose();
		}

		/// <summary>
		/// Clearing the handler makes repeat calls do nothing, for example OnDestroy after an
		/// explicit Dispose.
		/// </summary>
		public void Dispose()
		{
			if (this.packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				this.packetDispatchHandler = null;
			}
		}


		public void ClosePopup()
		{
			// Destroys the nearest Popup above this view, which closes this view with it.
			var popup = this.transform.GetComponentInParent<Popup>();
			if (popup != null)
			{
				Destroy(popup.gameObject);
			}
		}

		/// <summary>
		/// A row index past the end of the list gives null.
		/// </summary>
		public OtherPlayer GetFriend(int _num)
		{
			return _num < this.currentList.Count ? this.currentList[_num] : null;
		}

		public void OpenPrivateChat()
		{
			if (this.PlayerId != PLAYER_UNSELECT)
			{
				ChatRoot.Instance.ChatWindow.OpenPrivateChat(this.PlayerId);
				ClosePopup();
			}
			else
			{
				var text = I18n.Instance.t("chat_select_none", "chat");
				MessageBox.Show(text, null, null, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
			}

		}

		/// <summary>
		/// A call with false does nothing; only true loads the tab's list.
		/// </summary>
		public void OnFriendTab(bool _active)
		{
			if (_active)
			{
				SoundPlayer.Instance.PlayButtonOK();
				// The empty-list text stays hidden until the load finishes and InitInfiniteScroll
				// decides whether to show it.
				this.noItemText.gameObject.SetActive(false);
				this.noItemText.text = I18n.Instance.t("chat_partner_none", "chat");
				StartCoroutine(this.SetFriendList());
			}
		}

		public void OnGuildTab(bool _active)
		{
			if (_active)
			{
				SoundPlayer.Instance.PlayButtonOK();
				this.noItemText.gameObject.SetActive(false);
				this.noItemText.text = I18n.Instance.t("chat_partner_none", "chat");
				StartCoroutine(this.SetGuildList());
			}
		}

		public void OnHistoryTab(bool _active)
		{
			if (_active)
			{
				SoundPlayer.Instance.PlayButtonOK();
				this.noItemText.gameObject.SetActive(false);
				this.noItemText.text = I18n.Instance.t("chat_history_none", "chat");
				StartCoroutine(this.SetHistoryList());
			}
		}

		/// <summary>
		/// Rebuilds the scroll for count rows and clears earlier data first if the scroll was
		/// already set up. The empty text shows only when count is 0.
		/// </summary>
		private void InitInfiniteScroll(int count)
		{
			if (this.infiniteScroll.isInitialized)
			{
				this.infiniteScroll.ResetData();
			}
			this.infiniteScroll.Initialize(count, 0, false);
			this.noItemText.gameObject.SetActive(count == 0);
		}

		private IEnumerator SetFriendList()
		{
			this.currentTab = ChatPartnerDictionary.TabCategory.FRIEND;
			// Clears the previous tab's rows while this tab loads.
			this.InitInfiniteScroll(0);

			if (this.partnerDictionary.IsExistList(this.currentTab))
			{
				this.currentList = this.partnerDictionary.GetList(this.currentTab);
			}
			else
			{
				LoadingManager.Instance.ShowLoading(1f);
				// Asks the server for the follow list, then polls once per frame until the holder
				// reports it loaded.
				GameManager.Instance.friendsHolder.GetFollowAllFromServer();
				while (!GameManager.Instance.friendsHolder.IsInitializedFollows())
				{
					yield return null;
				}

				var friends = new List<OtherPlayer>();
				foreach (var op in GameManager.Instance.friendsHolder.GetFollows())
				{
					friends.Add(op.Value);
				}
				// The list is cached before the tab check below, so a later visit to this tab
				// skips the request.
				this.partnerDictionary.SetList(ChatPartnerDictionary.TabCategory.FRIEND, friends);
				LoadingManager.Instance.HideLoading();
				// A tab opened during the wait keeps its own list; this one stays cached for later.
				if (this.currentTab != ChatPartnerDictionary.TabCategory.FRIEND)
				{
					yield break;
				}
				this.currentList = friends;
			}
			this.InitInfiniteScroll(this.currentList.Count);
		}

		private IEnumerator SetGuildList()
		{
			this.currentTab = ChatPartnerDictionary.TabCategory.GUILD;
			this.InitInfiniteScroll(0);

			if (this.partnerDictionary.IsExistList(this.currentTab))
			{
				this.currentList = this.partnerDictionary.GetList(this.currentTab);
			}
			else
			{
				// Without a guild, meaning none or a non-positive guild id, the tab shows an empty
				// list that is not cached, so the guild is checked again on the next visit.
				var guild = GameManager.GetGuild().playerGuild;
				if (guild != null && 0 < guild.guildId)
				{
					LoadingManager.Instance.ShowLoading(1f);
					var members = guild.GetMembers();
					var ids = new int[members.Count];
					int count = 0;

					for (int index = 0; index < members.Count; index++)
					{
						var id = members[index].playerId;
						// The local player and non-positive ids are skipped. With ten members
						// including the player, nine requests go out and count is 9.
						if (0 < id && id != GameManager.GetPlayer().playerId)
						{
							this.GetPlayerInformation(id);
							ids[count++] = id;
						}
					}

					this.receiveCount = 0;
				    // Replies are appended to currentList, so it must be the new list before the
				    // wait starts.
				    this.currentList = new List<OtherPlayer>();

					float start = Time.time;
					// Waits for every reply. On timeout the list keeps whatever has arrived, and
					// that partial list is cached.
					while (this.receiveCount < count)
					{
						if (5f < Time.time - start) { break; } // 5秒以上かかったらタイムアウト
						yield return null;
					}

					// A tab changed during the wait may have added its replies, so the list is not kept.
					if (this.currentTab != ChatPartnerDictionary.TabCategory.GUILD)
					{
						LoadingManager.Instance.HideLoading();
						yield break;
					}
					// The list is sorted and cached, so later visits show it without sending new
					// requests.
					this.partnerDictionary.SetList(this.currentTab, this.currentList);
					LoadingManager.Instance.HideLoading();
				}
				else
				{
					this.currentList = new List<OtherPlayer>();
				}
			}
			this.InitInfiniteScroll(this.currentList.Count);
		}

		private IEnumerator SetHistoryList()
		{
			this.currentTab = ChatPartnerDictionary.TabCategory.HISTORY;
			this.InitInfiniteScroll(0);

			if (this.partnerDictionary.IsExistList(this.currentTab))
			{
				this.currentList = this.partnerDictionary.GetList(this.currentTab);
			}
			else
			{
				LoadingManager.Instance.ShowLoading(1f);
				// Roster ids come from the chat window as strings; ids that are not numbers or are
				// not positive are skipped.
				var rosters = ChatRoot.Instance.ChatWindow.GetRosterIds();
				var ids = new int[rosters.Count];
				int count = 0;

				for (int index = 0; index < rosters.Count; index++)
				{
					var id = 0;
					if (int.TryParse(rosters[index], out id) && 0 < id)
					{
						this.GetPlayerInformation(id);
						ids[count++] = id;
					}
				}

				this.receiveCount = 0;
				this.currentList = new List<OtherPlayer>();

				float start = Time.time;
				while (this.receiveCount < count)
				{
					if (5f < Time.time - start) { break; } // 5秒以上かかったらタイムアウト
					yield return null;
				}
				
				// A tab changed during the wait may have added its replies, so the list is not kept.
				if (this.currentTab != ChatPartnerDictionary.TabCategory.HISTORY)
				{
					LoadingManager.Instance.HideLoading();
					yield break;
				}
				this.partnerDictionary.SetList(this.currentTab, this.currentList);
				LoadingManager.Instance.HideLoading();
			}
			this.InitInfiniteScroll(this.currentList.Count);
		}

		/// <summary>
		/// Asks the game server for one player's details; the reply arrives in
		/// ReceiveOtherPlayerInformation.
		/// </summary>
		private void GetPlayerInformation(int _playerId)
		{
			Network.Instance.GameServer.Send2(
				PacketMessage.Create(
					(int)PacketCode.CLIENT_OTHER_PLAYER_INFORMATION,
					new Dictionary<string, object>() { { "other_player_id", _playerId }, { "scene_type", 0 } },
					30
				)
			);
		}

		[PacketDispatch((int)PacketCode.CLIENT_OTHER_PLAYER_INFORMATION)]
		public PacketResult ReceiveOtherPlayerInformation(IMessage _msg)
		{
			// Counted before the state check, so failed replies still let the waiting loops
			// finish.
			this.receiveCount++;

			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}

			// The other_player field holds JSON text, which is parsed into a new OtherPlayer added
			// at the end of the current list.
			var data = SimpleJSON.JSON.Parse(_msg.MessageData["other_player"].ToString());
			this.currentList.Add(new OtherPlayer(data));
			return PacketResult.SUCCESS;
		}
	}
}
