/*
 * Shows information popups about another player and keeps them stacked while the user moves
 * between them. Each Show creates an instance that registers itself as a packet handler. It then
 * opens a popup at once if an OtherPlayer is at hand, or sends request 208 or 1812 and builds the
 * popup when the reply arrives. Opening a new popup hides and pushes the current one. Closing pops
 * back to the previous one, and once the stack is empty Dispose unregisters the handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	public class PlayerInformation : IDisposable
	{
		public enum InformationType
		{
			PLAYER,
			ARENA,
			ARENA_PARTY,
			GRANDARENA,
			GRANDARENA_PARTY,
		}

		public enum InformationButtonType
		{
			NONE,
			PARTY,
			MESSAGE,
			GUILD,
		}


		/// <summary>
		/// Handler registered in Initialize; it must stay registered until the reply packets
		/// arrive.
		/// </summary>
		private SessionBase.EventHandler packetDispatchHandler;
		private Popup currentPopup = null;
		private Stack<Popup> popupStack = new Stack<Popup>();
		private int playerId;
		private InformationType type;
		private Transform parent;

		/// <summary>
		/// Holds one pending callback for request 208; a later request replaces it.
		/// </summary>
		private System.Action<OtherPlayer> actionGetPlayerOtherInformation = null;


		/// <summary>
		/// Initialize must run before CreatePopup so that a reply to a request sent from it can be
		/// dispatched to this instance.
		/// </summary>
		public static void Show(int _playerId, InformationType _type, Transform _parent, OtherPlayer _otherPlayer = null)
		{
			PlayerInformation _information = new PlayerInformation();
			_information.Initialize();
			_information.CreatePopup(_playerId, _type, _parent, _otherPlayer);
		}

		/// <summary>
		/// Opens the arena party popup from a history entry: it sends request 1812 with the
		/// sequence id, and ReceiveArenaHistoryParty builds the popup from the reply.
		/// </summary>
		public static void Show(long _sequenceId, Transform _parent)
		{
			PlayerInformation _information = new PlayerInformation();
			_information.Initialize();
			_information.parent = _parent;
			_information.type = InformationType.ARENA;
			if (_information.currentPopup != null)
			{
				_information.popupStack.Push(_information.currentPopup);
				_information.currentPopup.gameObject.SetActive(false);
			}
			LoadingManager.Instance.ShowLoading(1.0f);
			Network.Instance.GameServer.Send2(PacketMessage.Create(1812, new Dictionary<string, object> { { "sequence_id", _sequenceId } }, 30));
		}

		/// <summary>
		/// Registers this instance for its PacketDispatch methods and hands it to SceneManager as a
		/// disposable.
		/// </summary>
		public void Initialize()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler<PlayerInformation>(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			SceneManager.Instance.SetDisposable(this);
		}

		/// <summary>
		/// Types other than PLAYER, ARENA and ARENA_PARTY create no popup.
		/// </summary>
		private void CreatePopup(int _playerId, InformationType _type, Transform _parent, OtherPlayer _otherPlayer)
		{
			// Parent setting
			parent = _parent;

			playerId = _playerId;
			type = _type;

			// Hides the shown popup and keeps it on the stack so closing the new one can return to
			// it.
			if (currentPopup != null)
			{
				popupStack.Push(currentPopup);
				currentPopup.gameObject.SetActive(false);
			}

			switch (type)
			{
				case InformationType.PLAYER:
					CreateOtherPlayerInformationPopup(_playerId, _otherPlayer);
					break;

				case InformationType.ARENA:
					CreateOtherPlayerPartyInformationPopup(_playerId, _otherPlayer);
					break;

				case InformationType.ARENA_PARTY:
					CreatePartyInformationPopup(_playerId, _otherPlayer);
					break;
			}

		}

		private void CreateOtherPlayerInformationPopup(int _playerId, OtherPlayer _otherPlayer)
		{
			if (_otherPlayer != null)
			{
                // The button callback handles four cases. The party button stacks this popup and
                // opens the ARENA_PARTY view. Message opens a private chat. Guild offers an invite
                // only to a guild master or sub-master. Any other value, including NONE, closes
                // this popup.
                currentPopup = OtherPlayerInformationPopup.Show(GameManager.GetFriendRequester(), _otherPlayer, parent, (InformationButtonType _type) =>
                {
                    switch (_type)
                    {
                        case InformationButtonType.PARTY:
                            CreatePopup(_playerId, InformationType.ARENA_PARTY, parent, _otherPlayer);
                            break;
                        case InformationButtonType.MESSAGE:
                            ChatRoot.Instance.ChatWindow.OpenPrivateChat(_playerId);
                            break;
                        case InformationButtonType.GUILD:
                            Guild guild = GameManager.GetGuild();
                            if (guild.playerRole == GuildConst.ROLE.MASTER || guild.playerRole == GuildConst.ROLE.SUB_MASTER)
                            {
                                InviteMessagePopup popup = InviteMessagePopup.Show(800, 500);
                                popup.SetContents(_otherPlayer.name);
                                popup.transform.SetParent(parent, false);
                                // The sent invite text is the typed message plus a localized tap
                                // hint, followed by a confirmation popup.
                                popup.SetOnOKAction((string _message) =>
                                {
                                    ChatRoot.Instance.ChatWindow.SendMessageInviteGuild(_otherPlayer.playerId.ToString(), guild.playerGuild.guildId.ToString(), _message + I18n.Instance.t("check_invite_with_tap", "guild"));
                                    RecommendPopup recommend = RecommendPopup.Show(600, 350);
                                    recommend.SetContents(RecommendPopup.Type.SEND_MESSAGE, null);
                                    recommend.SetTransformParent(parent);
                                });
                            }
                            break;
                        default:
                            if (!ShowPreviousPopup())
                            {
                                Dispose();
                            }
                            break;
                    }
                });
            }
			else
			{
				LoadingManager.Instance.ShowLoading(1.0f);
				// Scene type 5 is requested; the reply calls the parameterless-player CreatePopup,
				// which re-dispatches on the stored type with the loaded player.
				GetPlayerOtherInformation(_playerId, 5, CreatePopup);
			}
		}

		private void CreateOtherPlayerPartyInformationPopup(int _playerId, OtherPlayer _otherPlayer)
		{
			if (_otherPlayer != null)
			{
				// The third argument is true here and false in the ARENA_PARTY view; closing
				// either one returns to the previous popup or disposes.
				currentPopup = OtherPlayerPartyInformationPopup.Show(_otherPlayer, parent, true, () =>
				{
					if (!ShowPreviousPopup())
					{
						Dispose();
					}
				});
			}
			else
			{
				GetPlayerOtherInformation(_playerId, 5, CreatePopup);
			}
		}

		private void CreatePartyInformationPopup(int _playerId, OtherPlayer _otherPlayer)
		{
			if (_otherPlayer != null)
			{
				currentPopup = OtherPlayerPartyInformationPopup.Show(_otherPlayer, parent, false, () =>
				{
					if (!ShowPreviousPopup())
					{
						Dispose();
					}
				});
			}
			else
			{
				GetPlayerOtherInformation(_playerId, 5, CreatePopup);
			}
		}

		/// <summary>
		/// The party id is sent as the "scene_type" field of request 208. The callback runs from
		/// ReceiveOtherPlayerInformation only on a successful reply.
		/// </summary>
		public void GetPlayerOtherInformation(int _playerId, int _partyId, Action<OtherPlayer> _callback)
		{
			LoadingManager.Instance.ShowLoading(1.0f);
			actionGetPlayerOtherInformation = _callback;
			Network.Instance.GameServer.Send2(PacketMessage.Create(208, new Dictionary<string, object> { { "other_player_id", _playerId }, { "scene_type", _partyId } }, 30));
		}

		/// <summary>
		/// Entry point for loaded data. It uses the type stored by the last CreatePopup call or by
		/// Show(long), and the id carried by the player.
		/// </summary>
		private void CreatePopup(OtherPlayer _otherPlayer)
		{
			switch (type)
			{
				case InformationType.PLAYER:
					CreateOtherPlayerInformationPopup(_otherPlayer.playerId, _otherPlayer);
					break;

				case InformationType.ARENA:
					CreateOtherPlayerPartyInformationPopup(_otherPlayer.playerId, _otherPlayer);
					break;

				case InformationType.ARENA_PARTY:
					CreatePartyInformationPopup(_otherPlayer.playerId, _otherPlayer);
					break;
			}
		}

		/// <summary>
		/// Returns false when nothing is stacked, which callers treat as the signal to Dispose.
		/// </summary>
		private bool ShowPreviousPopup()
		{
			if (popupStack.Count > 0)
			{
				currentPopup = popupStack.Pop();
				currentPopup.gameObject.SetActive(true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Unregistering stops any later 208 or 1812 reply from reaching this instance. Calling it
		/// twice is harmless because the handler is nulled.
		/// </summary>
		public void Dispose()
		{
			if (packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
				packetDispatchHandler = null;
			}
			currentPopup= null;
			popupStack.Clear();
		}

		/// <summary>
		/// Every branch returns SUCCESS, including failures. On failure, state code 3 shows the
		/// timeout text and any other code shows the connection error. Pressing OK closes back to
		/// the previous popup.
		/// </summary>
		[PacketDispatch(208)]
		public PacketResult ReceiveOtherPlayerInformation(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			if (_msg.IsStateOK == false)
			{
				string message = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 3)
				{
					message = I18n.Instance.t("error_timeout", "error");
				}

				MessageBox.Show(message, "", (object sender, MessageBoxConst.MsgBoxResult result) =>
				{
					if (!ShowPreviousPopup())
					{
						Dispose();
					}
				}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				return PacketResult.SUCCESS;
			}

			// Reparses the "other_player" entry as JSON so OtherPlayer can be built from a
			// JSONNode.
			SimpleJSON.JSONNode contents = SimpleJSON.JSON.Parse(_msg.MessageData["other_player"].ToString());
			OtherPlayer otherPlayer = new OtherPlayer(contents);

			if (actionGetPlayerOtherInformation != null)
			{
				actionGetPlayerOtherInformation(otherPlayer);
			}

			return PacketResult.SUCCESS;
		}

		[PacketDispatch(1812)]
		public PacketResult ReceiveArenaHistoryParty(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			if (_msg.IsStateOK == false)
			{
				string message = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 3)
				{
					message = I18n.Instance.t("error_timeout", "error");
				}

				MessageBox.Show(message, (object sender, MessageBoxConst.MsgBoxResult result) =>
				{
					if (!ShowPreviousPopup())
					{
						Dispose();
					}
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);

				return PacketResult.SUCCESS;
			}

			// A reply without a party closes silently, returning to the previous popup or
			// disposing.
			if (!_msg.MessageData.ContainsKey("party"))
			{
				if (!ShowPreviousPopup())
				{
					Dispose();
				}
				return PacketResult.SUCCESS;
			}

			SimpleJSON.JSONNode contents = SimpleJSON.JSON.Parse(_msg.MessageData["party"].ToString());
			OtherPlayer otherPlayer = new OtherPlayer(contents);
			// Type was set to ARENA in Show(long), so this opens the arena party view.
			CreatePopup(otherPlayer);
			return PacketResult.SUCCESS;
		}
	}
}
