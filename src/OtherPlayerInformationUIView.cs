/*
 * Fills another player's profile panel by finding child objects under the given content transform
 * by path and writing that player's stats, arena results, guild details and comment into their
 * StyledText components. Guild data and the guild button appear only when the player has a nonzero
 * guild id; otherwise a no-affiliation label is shown. The follow, follower and block icons are
 * switched by separate overrides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class OtherPlayerInformationUIView : OtherPlayerBaseView
	{
		[SerializeField]
		public Sprite spriteEnableButton;
		[SerializeField]
		public Sprite spriteDisableButton;
		[SerializeField]
		ToggleDisableButton tdFollowIcon;
		[SerializeField]
		ToggleDisableButton tdFollowerIcon;
        [SerializeField]
        ToggleDisableButton tdBlockIcon;
		public StyledText.COLORS textColorStyleC = StyledText.COLORS.STYLE_C;
		public StyledText.COLORS textColorStyleE = StyledText.COLORS.STYLE_E;

		public void SetPlayerInformation( Transform _content, OtherPlayer _otherPlayer, Action _close )
		{
			((Transform)_content.Find( "FollowFollower/TextFollow" )).GetComponent <StyledText>().text = _otherPlayer.state.followCount.ToString();
			((Transform)_content.Find( "FollowFollower/TextFollower" )).GetComponent <StyledText>().text = _otherPlayer.state.followerCount.ToString();
			((Transform)_content.Find( "FrameTotalPower/TextTotalPower" )).GetComponent <StyledText>().text = _otherPlayer.totalPower.ToString();
			((Transform)_content.Find( "FrameLoginTime/TextLoginTime" )).GetComponent <StyledText>().text = _otherPlayer.lastPlayTime;

			// A best ranking or win count of zero or less shows "-" instead of the number, so a
			// ranking of 3 yields "3" in the localized "place" format and 0 yields "-".
			string ArenaBestRankingText = string.Format( I18n.Instance.t( "place", string.Empty ), _otherPlayer.latestArenaBestRanking > 0 ? _otherPlayer.latestArenaBestRanking.ToString() : "-" );
			string ArenaWinCountText = string.Format( I18n.Instance.t( "win_count_with_num", "arena" ), _otherPlayer.totalArenaWinningCount > 0 ? _otherPlayer.totalArenaWinningCount.ToString() : "-" );
			((Transform)_content.Find( "FrameArena/TextBestRanking" )).GetComponent <StyledText>().text = ArenaBestRankingText;
			((Transform)_content.Find( "FrameArena/TextTotalWinCount" )).GetComponent <StyledText>().text = ArenaWinCountText;

			// Guild Information
			if( _otherPlayer.guildId != 0 )
			{
				((Transform)_content.Find("FrameGuild/Datas/LabelNoAffiliation")).gameObject.SetActive( false );
				((Transform)_content.Find( "FrameGuild/Datas/TextGuildLevel" )).GetComponent <StyledText>().text = string.Format( I18n.Instance.t( "guild_level_with_num", string.Empty ), _otherPlayer.guildLevel );

				((Transform)_content.Find("FrameGuild/Datas/GuildIconEmitter")).gameObject.SetActive( true );

				// When no icon is created, the NonGuildIcon placeholder under the emitter stays
				// visible.
				GuildIcon icon = GuildHelper.CreateIcon( _otherPlayer );
				if( icon != null )
				{
					// Passing false keeps the icon's local layout relative to the emitter rather
					// than its world position.
					icon.transform.SetParent( ((Transform)_content.Find( "FrameGuild/Datas/GuildIconEmitter" )).transform,false );

					((Transform)_content.Find( "FrameGuild/Datas/GuildIconEmitter/NonGuildIcon" )).gameObject.SetActive( false );
				}

				((Transform)_content.Find( "FrameGuild/Datas/ButtonGuild" ) ).GetComponent <Button>().onClick.AddListener( () => {
					// The guild scene request is made first; the close callback is optional and
					// skipped when null.
					GameManager.GetGuild().RequestOtherGuildScene( _otherPlayer.guildId );
					if( _close != null )
					{
						_close();
					}
				});
			}
			else
			{
				((Transform)_content.Find("FrameGuild/Datas/GuildIconEmitter")).gameObject.SetActive( false );
				((Transform)_content.Find("FrameGuild/Datas/LabelNoAffiliation")).gameObject.SetActive( true );

				((Transform)_content.Find( "FrameGuild/Datas/TextGuildLevel" )).GetComponent <StyledText>().text = string.Empty;

				// The guild button is hidden for players without a guild, and the lookup result is
				// checked for null before hiding it.
				Button button = ((Transform)_content.Find( "FrameGuild/Datas/ButtonGuild" ) ).GetComponent <Button>();
				if( button != null )
				{
					button.gameObject.SetActive( false );
				}
			}
			((Transform)_content.Find( "FrameGuild/Datas/TextGuild" )).GetComponent <StyledText>().text = _otherPlayer.guildName;

            // comment
			((Transform)_content.Find( "FrameComment/TextComment" )).GetComponent <StyledText>().text = _otherPlayer.comment;
		}

		public override void ActivateFollowIcon( bool _follow )
		{
			// An unassigned icon field makes this call do nothing, so views without this icon can
			// still use it.
			if( tdFollowIcon == null )
			{
				return;
			}
			tdFollowIcon.SetActive( _follow );
		}

		public override void ActivateFollowerIcon( bool _follower )
		{
			// Same guard as the follow icon: a missing follower icon is silently ignored.
			if( tdFollowerIcon == null )
			{
				return;
			}
			tdFollowerIcon.SetActive( _follower );
		}

        public override void ActivateBlockIcon( bool _block )
        {
            // A missing block icon is likewise skipped instead of raising an error.
            if( tdBlockIcon == null )
            {
                return;
            }
            tdBlockIcon.SetActive( _block );
        }
	}
}
