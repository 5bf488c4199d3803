/*
 * Shows another player's arena party in a popup, fired with a parameterless callback when it
 * hides. With the flag set, the popup also gets a profile header with avatar, level, name and
 * guild; without it, it shows a bare arena party view. Show picks the popup size from the same
 * flag and builds the content through SetContents. It then stores the callback and parents the
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Saga
{
	public class OtherPlayerPartyInformationPopup : Popup
	{
		private Action resultCallback = null;

		public static OtherPlayerPartyInformationPopup Show(OtherPlayer _otherPlayer, Transform _parent, bool _hasPlayerInformation, Action _resultCallback)
		{
			int width = 0;
			int height = 0;

			// 960×540 is used with the profile header, 900×500 for the bare arena view.
			if (_hasPlayerInformation)
			{
				width = 960;
				height = 540; 
			}
			else
			{
				width = 900;           
				height = 500;
			}

			var popup = Popup.Create(width, height, (go) => go.AddComponent<OtherPlayerPartyInformationPopup>()) as OtherPlayerPartyInformationPopup;
			// Content is built synchronously here, before the callback is stored and before the
			// popup is parented.
			popup.SetContents(_otherPlayer, _hasPlayerInformation);

			popup.resultCallback = _resultCallback;
			popup.transform.SetParent(_parent, false);

			return popup;
		}

		private void SetContents(OtherPlayer _otherPlayer, bool _hasPlayerInformation)
		{
			if(_hasPlayerInformation)
			{
				this.CreateOtherPlayerPartyInformation(_otherPlayer);
			}
			else
			{
				this.CreateArenaPartyInformation(_otherPlayer);
			}
		}

		private void CreateOtherPlayerPartyInformation(OtherPlayer _otherPlayer)
		{
			var content = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Popup/OtherPlayerPartyInformation")) as GameObject;
			content.transform.SetParent(contents.transform, false);

			//アバターアイコン生成
			var icon = AvatarHelper.CreateIcon
				(
					_otherPlayer.iconId,
					_otherPlayer.iconFrameId,
					0,
					null,
					null
				);
			// CreateIcon may return null, in which case the avatar emitter stays empty.
			if (icon != null)
			{
				icon.transform.SetParent(content.transform.Find("AvatarIconEmitter"), false);
				icon.SetNPC(_otherPlayer.isNpcPlayer);
			}

			//プレイヤーLv表示
			string levelStringBase = content.transform.Find("TextPlayerLevel").GetComponent<Text>().text;
			content.transform.Find("TextPlayerLevel").GetComponent<Text>().text = string.Format(levelStringBase, _otherPlayer.level);

			//プレイヤー名表示
			content.transform.Find("PlayerName/TextPlayerName").GetComponent<Text>().text = _otherPlayer.name;

			//武勇力表示
			var view = content.GetComponent<OtherPlayerPartyInformationUIView>();
			if (view != null)
			{
				// Without an arena entry the view is left unset. The false argument here against
				// true in CreateArenaPartyInformation is the only difference in how the two
				// layouts pass arena data.
				if (_otherPlayer.parties.ContainsKey((int)HeroConst.PartyCategory.ARENA))
				{
					var arenaInformation = _otherPlayer.parties[(int)HeroConst.PartyCategory.ARENA] as Dictionary<string, object>;
					view.SetArenaInformation(arenaInformation, false, _otherPlayer, this.transform);
				}
					
			}

			// A guildId of 0 counts as no guild: the emblem area is hidden and the guild level
			// text is cleared.
			if (_otherPlayer.guildId != 0)
			{
				//所属ギルドなしラベル非表示
				content.transform.Find("FrameGuild/LabelNoAffiliation").gameObject.SetActive(false);
				//ギルドレベル表示
				content.transform.Find("FrameGuild/TextGuildLevel").GetComponent<StyledText>().text = string.Format(I18n.Instance.t("guild_level_with_num"), _otherPlayer.guildLevel);
				//ギルドエンブレム生成、表示
				var guildIcon = GuildHelper.CreateIcon(_otherPlayer);
				// NonGuildIcon is hidden only when an emblem was created, so a null emblem leaves
				// the placeholder visible.
				if(guildIcon != null)
				{
					guildIcon.transform.SetParent(content.transform.Find("FrameGuild/GuildIconEmitter").transform, false);
					//ギルドなしアイコン非表示
					content.transform.Find("FrameGuild/GuildIconEmitter/NonGuildIcon").gameObject.SetActive(false);
				}
			}
			else
			{
				//ギルドアイコン非表示
				content.transform.Find("FrameGuild/GuildIconEmitter").gameObject.SetActive(false);
				//ギルドレベル非表示
				content.transform.Find("FrameGuild/TextGuildLevel").GetComponent<StyledText>().text = string.Empty;
			}

			// This is set in both branches, so with guildId 0 it shows whatever guildName holds.
			content.transform.Find("FrameGuild/TextGuild").GetComponent<StyledText>().text = _otherPlayer.guildName;
		}

		private void CreateArenaPartyInformation(OtherPlayer _otherPlayer)
		{
			var content = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Popup/ArenaPartyInformation")) as GameObject;
			content.transform.SetParent(contents.transform, false);

			var view = content.GetComponent<OtherPlayerPartyInformationUIView>();
			if(view != null)
			{
				// Same guard as the profile layout: the view receives arena data only when both it
				// and the arena entry exist.
				if (_otherPlayer.parties.ContainsKey((int)HeroConst.PartyCategory.ARENA))
				{
					var arenaInformation = _otherPlayer.parties[(int)HeroConst.PartyCategory.ARENA] as Dictionary<string, object>;
					view.SetArenaInformation(arenaInformation, true, _otherPlayer, this.transform);
				}
			}
		}

		/// <summary>
		/// Runs the callback before the base class hides the popup, so the caller is told of the
		/// close first.
		/// </summary>
		protected override void Hide()
		{
			if(resultCallback != null)
			{
				resultCallback();
			}
			base.Hide();
		}
	}
}
