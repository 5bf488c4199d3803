/*
 * Shows another player's profile in a 1000×640 popup and reports the button the user picks through
 * one callback. Show builds the popup. SetContents then starts a coroutine that waits for the
 * guild and arena text tables, parents the popup, loads the content prefab and wires the party,
 * message and guild invite buttons. Hide always reports NONE as well, so a caller can receive an
 * action type followed by NONE.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
	public class OtherPlayerInformationPopup : Popup
	{
		private System.Action<PlayerInformation.InformationButtonType> resultCallback = null;

		public static OtherPlayerInformationPopup Show(FriendRequester _requester, OtherPlayer _otherPlayer, Transform _parent, System.Action<PlayerInformation.InformationButtonType> _resultCallback)
		{
			var popup = Popup.Create(1000f, 640f, (go) => go.AddComponent<OtherPlayerInformationPopup>()) as OtherPlayerInformationPopup;

			popup.SetContents(_requester, _otherPlayer, _parent);
			// This is assigned after the coroutine has started, but the button lambdas read the
			// field when clicked, not when wired.
			popup.resultCallback = _resultCallback;

			return popup;
		}

		private void SetContents(FriendRequester _requester, OtherPlayer _otherPlayer, Transform _parent)
		{
			StartCoroutine(SetContentsCoroutine(_requester, _otherPlayer, _parent));
		}

		private IEnumerator SetContentsCoroutine(FriendRequester _requester, OtherPlayer _otherPlayer, Transform _parent)
		{
			if (!I18n.Instance.IsLoaded("guild"))	I18n.Instance.Load("guild");
			if (!I18n.Instance.IsLoaded("arena")) I18n.Instance.Load("arena");

			while(!I18n.Instance.IsLoaded("guild") || !I18n.Instance.IsLoaded("arena")) yield return null;

			transform.SetParent(_parent, false);

			var content = Object.Instantiate(Resources.Load<GameObject>("UI/Popup/OtherPlayerInformation")) as GameObject;
			content.transform.SetParent(contents.transform, false);

			var view = content.GetComponent<OtherPlayerInformationUIView>();
			view.Initialize(_requester, _otherPlayer, false);

			view.SetPlayerInformation(content.transform, _otherPlayer, () => { Hide(); });

			//  Buttons
			var partyButton = content.transform.Find("Buttons/PartyButton").GetComponent<Button>();
			// The party button is enabled only when the parties map holds an arena entry.
			if(_otherPlayer.parties.Count > 0 && _otherPlayer.parties.ContainsKey((int)HeroConst.PartyCategory.ARENA))
			{
				partyButton.onClick.AddListener(() =>
				{
					SoundPlayer.Instance.PlayButtonOK();
					ResultCallback(PlayerInformation.InformationButtonType.PARTY);
				});
				partyButton.interactable = true;
				partyButton.GetComponent<Image>().sprite = view.spriteEnableButton;
				content.transform.Find("Buttons/PartyButton/TextParty").GetComponent<StyledText>().SetColor(view.textColorStyleC);
			}
			else
			{
				partyButton.interactable = false;
				partyButton.GetComponent<Image>().sprite = view.spriteDisableButton;
				content.transform.Find("Buttons/PartyButton/TextParty").GetComponent<StyledText>().SetColor(view.textColorStyleE);
			}

			content.transform.Find("Buttons/MessageButton").GetComponent<Button>().onClick.AddListener(() =>
			{ 
				SoundPlayer.Instance.PlayButtonOK();
				ResultCallback(PlayerInformation.InformationButtonType.MESSAGE);
				// Hide also sends NONE, so the callback receives MESSAGE and then NONE.
				Hide();
			});

			// True only when the local player has a guild and its id matches the other player's
			// guildId.
			bool isMyGuild = (GameManager.GetGuild().playerGuild != null && GameManager.GetGuild().playerGuild.guildId == _otherPlayer.guildId);
			bool isActiveInvite = true;
			var guildInviteButton = content.transform.Find("Buttons/InviteButton").GetComponent<Button>();
			var guild = GameManager.GetGuild();
			// Only masters and sub-masters of a guild below its member limit get a click handler.
			// For other roles, or for a full guild, isActiveInvite becomes false and no listener
			// is added.
			if(guild.playerRole == GuildConst.ROLE.MASTER || guild.playerRole == GuildConst.ROLE.SUB_MASTER)
			{
				if(!guild.IsEnrollMax())
				{
					guildInviteButton.onClick.AddListener(() =>
					{
						// The captured flag makes an invite to a member of one's own guild play
						// the cancel sound and show an error instead of reporting GUILD.
						if(!isMyGuild)
						{
							SoundPlayer.Instance.PlayButtonOK();
							ResultCallback(PlayerInformation.InformationButtonType.GUILD);
						}else
						{
							SoundPlayer.Instance.PlayButtonCancel();
							MessageBox.Show(I18n.Instance.t("error_cannot_invite_my_guild", "guild"));
						}
					});
				}else
				{
					isActiveInvite = false;
				}
			}else
			{
				isActiveInvite = false;
			}

			// This sets appearance only, and interactable is not changed here. The enabled look
			// needs both a possible invite and a player outside the own guild.
			if(isActiveInvite && !isMyGuild)
			{
				guildInviteButton.GetComponent<Image>().sprite = view.spriteEnableButton;
				content.transform.Find("Buttons/InviteButton/TextInvite").GetComponent<StyledText>().SetColor(view.textColorStyleC);
			}
			else
			{
				guildInviteButton.GetComponent<Image>().sprite = view.spriteDisableButton;
				content.transform.Find("Buttons/InviteButton/TextInvite").GetComponent<StyledText>().SetColor(view.textColorStyleE);
			}
		}

		private void ResultCallback(PlayerInformation.InformationButtonType _type)
		{
			if(resultCallback != null)
			{
				resultCallback(_type);
			}
		}

		/// <summary>
		/// Sends NONE before the base class hides the popup, so closing through this method is
		/// always reported.
		/// </summary>
		protected override void Hide()
		{
			if(resultCallback != null)
			{
				resultCallback(PlayerInformation.InformationButtonType.NONE);
			}
			base.Hide();
		}
	}
}
