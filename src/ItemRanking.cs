/*
 * Fills one recycled row of the ranking scroll list based on the ranking view's current tab.
 * UpdateItem reads the entry at the given index: an other-player entry for the three player tabs,
 * or a guild entry for the guild tab. UpdatePlayerItem instead fills the row with the local player
 * or the player's own guild, using the rank passed by the caller. In both cases the row view
 * receives the ranking view before it is initialized.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// ランキング用の行
	/// </summary>
	[RequireComponent(typeof(RankingPlayerView))]
	public class ItemRanking : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] RankingPlayerView rankingPlayerView;
		[SerializeField] RankingUIView view;

		public void UpdateItem(int count)
		{
			switch(view.typeTab)
			{
				case RankingUIView.TypeRankTabGroups.TOTAL_POWER:
				case RankingUIView.TypeRankTabGroups.ROOKIE_POWER:
				case RankingUIView.TypeRankTabGroups.ARENA:
					OtherPlayerRanking payerRanking = view.GetPayer(count);
					// If the entry is missing, the row keeps whatever it last showed. The same
					// happens when the entry holds no player or guild.
					if(payerRanking == null) return;
					OtherPlayer otherPlayer = payerRanking.otherPlayer;
					if(otherPlayer != null)
					{
						rankingPlayerView.SetView(view);
						rankingPlayerView.Initialize(otherPlayer, payerRanking.rank);
					}
					break;
				case RankingUIView.TypeRankTabGroups.GUILD:
					GuildRanking guildRanking = view.GetGuild(count);
					if(guildRanking == null) return;
					GuildData guild = guildRanking.guild;
					if(guild != null)
					{
						rankingPlayerView.SetView(view);
						rankingPlayerView.Initialize(guild, guildRanking.rank);
					}
					break;
			}
		}

		public void UpdatePlayerItem(int rank, int param)
		{
			switch(view.typeTab)
			{
				case RankingUIView.TypeRankTabGroups.TOTAL_POWER:
				case RankingUIView.TypeRankTabGroups.ROOKIE_POWER:
				case RankingUIView.TypeRankTabGroups.ARENA:
					Player player = GameManager.GetPlayer();
					if(player != null)
					{
						rankingPlayerView.SetView(view);
						rankingPlayerView.Initialize(player, rank, param);
					}
					break;
				case RankingUIView.TypeRankTabGroups.GUILD:
					GuildData myGuild = GameManager.Instance.rankingHolder.GetGuild().MyGuildData;
					if(myGuild != null)
					{
						rankingPlayerView.SetView(view);
						rankingPlayerView.Initialize(myGuild, rank);
					}
					break;
			}
		}
	}
}
