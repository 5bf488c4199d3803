/*
 * Drives the ranking screen. Choosing a tab, through Initialize or a toggle callback, starts a
 * coroutine that asks the ranking holder for that ranking and waits until the data reports itself
 * initialized. It then copies the entries into rankingData and rebuilds the infinite scroll and
 * the own-rank area. typeTab is the shared current tab: a fetch that finishes after the tab has
 * changed hides loading and stops without touching the screen. Row views read entries by index
 * through GetPayer and GetGuild, and the toggle callbacks do nothing until Initialize has run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>ランキングUI</summary>
	public class RankingUIView : MonoBehaviour
	{
		/// <summary>
		/// Initialize passes (int)_tab to SetToggleIsOn, so rankingToggleItems must be ordered like
		/// these members.
		/// </summary>
		public enum TypeRankTabGroups
		{
			TOTAL_POWER,		//総合力
			ROOKIE_POWER,		//新星ランキング
			ARENA,				//闘技場 
			GUILD				//ギルド
		}

		/// <summary>タブ（現在）</summary>
		public TypeRankTabGroups typeTab { get; private set; }
		/// <summary>ラベル : ランキングヘッダ</summary>
		[SerializeField]
		UnityEngine.UI.Text titleLabel;
		/// <summary>無限スクロール</summary>
		[SerializeField]
		InfiniteScroll infiniteScroll;
		/// <summary>アイテム : 自分のランキング表示</summary>
		[SerializeField]
		ItemRanking playerRankingItem;
		/// <summary>
		/// Shown in place of playerRankingItem while aggregating or when the own rank is negative.
		/// </summary>
		[SerializeField]
		Text playerNoRankLabel;
		/// <summary>
		/// Shown only while the ranking is aggregating.
		/// </summary>
		[SerializeField]
		Text otherNoRankLabel;

		/// <summary>
		/// Its parent object is visible only on the ARENA tab.
		/// </summary>
		[SerializeField]
		Text textArenaGroupNumber;
		/// <summary>
		/// Filled only on the GUILD tab, and only when a next update time is set.
		/// </summary>
		[SerializeField]
		Text updateTimeText;

		/// <summary>トグルアイテム : Content</summary>
		[Header("トグルアイテム")]
		[SerializeField]
		List<Toggle> rankingToggleItems = new List<Toggle>();

		/// <summary>コルーチン</summary>
		IEnumerator coroutine;
		/// <summary>ランキングプレイヤーの情報リスト</summary>
		List<object> rankingData = new List<object>();
		/// <summary>初期化呼び出し後、true に遷移</summary>
		bool isInitialized = false;
		int myRanking;			// NOTE : -1:出場対象外  -2:集計中
		/// <summary>
		/// Passed with myRanking to playerRankingItem.UpdatePlayerItem when the own rank is shown.
		/// </summary>
		int myParam;			// 表示内容を調整するための値

		/// <summary>
		/// The matching toggle is switched on before isInitialized becomes true, so any toggle
		/// callbacks fired by that change return early instead of starting a second load. The tab
		/// coroutine is returned so callers can yield on it.
		/// </summary>
		public UnityEngine.Coroutine Initialize(TypeRankTabGroups _tab)
		{
			SetToggleIsOn((int)_tab);
			coroutine = ChangeTab(_tab);
			isInitialized = true;
			return StartCoroutine(coroutine);
		}

		/// <summary>タブ変更</summary>
		/// <param name="_typeTab">Type tab.</param>
		IEnumerator ChangeTab(TypeRankTabGroups _typeTab)
		{
			// typeTab is set before the fetch starts, so a slower fetch for an earlier tab sees
			// the mismatch and abandons its result.
			typeTab = _typeTab;
			switch(_typeTab) {
				case TypeRankTabGroups.TOTAL_POWER:
				case TypeRankTabGroups.ROOKIE_POWER:
				case TypeRankTabGroups.ARENA:
				case TypeRankTabGroups.GUILD:
					yield return StartCoroutine(SetupRankingContentsCoroutine(typeTab));
					break;
				default:
					StopCoroutine(coroutine);
					yield return null;
					break;
			}
		}

		/// <summary>ランキングコンテンツ設定</summary>
		/// <param name="_typeTab">Type tab.</param>
		IEnumerator SetupRankingContentsCoroutine(TypeRankTabGroups _typeTab)
		{
			bool aggregating = false;
			string tabTitleKey = string.Empty;

			// Loading stays visible until this coroutine finishes or leaves early; every early
			// exit hides it first.
			LoadingManager.Instance.ShowLoading(1.0f);
			switch(_typeTab) {
				case TypeRankTabGroups.ARENA:
					// Each branch requests fresh data, then polls once per frame until
					// IsInitialized turns true.
					GameManager.Instance.rankingHolder.GetArenaFromServer();
					var _dataArena = GameManager.Instance.rankingHolder.GetArena();
					while(!_dataArena.IsInitialized) {
						yield return null;
					}
					// If another tab was chosen while waiting, this run quits. For example,
					// picking ARENA and then GUILD quickly leaves only the GUILD run to fill the
					// screen.
					if(typeTab != _typeTab) {
						LoadingManager.Instance.HideLoading();
						yield break;
					}
					aggregating = _dataArena.IsAggregating;
					SetRankingData(_dataArena.Data, _dataArena.MyRank, _dataArena.MyParam);
					tabTitleKey = "ranking_arena_title";
					// The localized group pattern receives the group number, or a dash when the
					// number is 0.
					textArenaGroupNumber.text = string.Format(I18n.Instance.t("group"), _dataArena.arenaGroupNo == 0 ? "-" : _dataArena.arenaGroupNo.ToString());
					updateTimeText.text = string.Empty;
					break;
				case TypeRankTabGroups.TOTAL_POWER:
					GameManager.Instance.rankingHolder.GetTotalPowerFromServer();
					var _dataTotalPower = GameManager.Instance.rankingHolder.GetTotalPower();
					while(!_dataTotalPower.IsInitialized) {
						yield return null;
					}
					if(typeTab != _typeTab) {
						LoadingManager.Instance.HideLoading();
						yield break;
					}
					aggregating = _dataTotalPower.IsAggregating;
					SetRankingData(_dataTotalPower.Data, _dataTotalPower.MyRank, _dataTotalPower.MyParam);
					tabTitleKey = "ranking_total_power_title";
					updateTimeText.text = string.Empty;
					break;
				case TypeRankTabGroups.GUILD:
					GameManager.Instance.rankingHolder.GetGuildFromServer();
					var _dataGuild = GameManager.Instance.rankingHolder.GetGuild();
					while(!_dataGuild.IsInitialized) {
						yield return null;
					}
					if(typeTab != _typeTab) {
						LoadingManager.Instance.HideLoading();
						yield break;
					}
					aggregating = _dataGuild.IsAggregating;
					SetRankingData(_dataGuild.Data, _dataGuild.MyRank, _dataGuild.MyParam);
					tabTitleKey = "ranking_guild_title";
					// Any time later than TimeUtil.GetDateTime(0) counts as set. It is shown as
					// local hours and minutes with two digits each, so 4:05 becomes "04:05".
					if(_dataGuild.nextUpdateTime > TimeUtil.GetDateTime(0)) {
						updateTimeText.text = I18n.Instance.t("ranking_update_time_daily").Replace("{0}", string.Format("{0:D2}", _dataGuild.nextUpdateTime.ToLocalTime().Hour) + ":" + string.Format("{0:D2}", _dataGuild.nextUpdateTime.ToLocalTime().Minute));
					}
					else {
						updateTimeText.text = string.Empty;
					}
					break;
				case TypeRankTabGroups.ROOKIE_POWER:
					GameManager.Instance.rankingHolder.GetRookiePowerFromServer();
					var _dataRookiePower = GameManager.Instance.rankingHolder.GetRookiePower();
					while(!_dataRookiePower.IsInitialized) {
						yield return null;
					}
					if(typeTab != _typeTab) {
						LoadingManager.Instance.HideLoading();
						yield break;
					}
					aggregating = _dataRookiePower.IsAggregating;
					SetRankingData(_dataRookiePower.Data, _dataRookiePower.MyRank, _dataRookiePower.MyParam);
					tabTitleKey = "ranking_rookie_total_power_title";
					updateTimeText.text = string.Empty;
					break;
			}

			// 無限スクロールを設定
			if(infiniteScroll.isInitialized) {
				infiniteScroll.ResetData();
			}
			infiniteScroll.Initialize(rankingData.Count);

			// Three cases for the own-rank area: aggregating shows the aggregating text in both
			// labels, a negative rank shows a reason chosen by tab, and otherwise the own rank
			// item is updated.
			if(aggregating) {
				playerRankingItem.gameObject.SetActive(false);
				playerNoRankLabel.gameObject.SetActive(true);
				playerNoRankLabel.text = I18n.Instance.t("ranking_aggregating");
				otherNoRankLabel.gameObject.SetActive(true);
				otherNoRankLabel.text = I18n.Instance.t("ranking_aggregating");
			} else if(myRanking < 0) {
				// 自分はランキング対象外
				playerRankingItem.gameObject.SetActive(false);
				playerNoRankLabel.gameObject.SetActive(true);
				switch(_typeTab) {
					case TypeRankTabGroups.GUILD:
						// On the GUILD tab only -1 and -2 set a text here: no guild and
						// aggregating respectively.
						if(myRanking == -1) {
							playerNoRankLabel.text = I18n.Instance.t("ranking_no_guild");
						}
						else if(myRanking == -2) {
							playerNoRankLabel.text = I18n.Instance.t("ranking_aggregating");
						}
						break;
					case TypeRankTabGroups.ROOKIE_POWER:
						playerNoRankLabel.text = I18n.Instance.t("ranking_not_rookie");
						break;
					case TypeRankTabGroups.ARENA:
						playerNoRankLabel.text = I18n.Instance.t("ranking_no_arena_rank");
						break;
					default:
						playerNoRankLabel.text = I18n.Instance.t("ranking_out_of_ranking");
						break;
				}
				otherNoRankLabel.gameObject.SetActive(false);
			} else {
				// 自分の順位を表示
				playerRankingItem.gameObject.SetActive(true);
				playerNoRankLabel.gameObject.SetActive(false);
				playerRankingItem.UpdatePlayerItem(myRanking, myParam);
				otherNoRankLabel.gameObject.SetActive(false);
			}

			titleLabel.text = I18n.Instance.t(tabTitleKey);
			// The arena group display's parent is shown only on the ARENA tab.
			textArenaGroupNumber.transform.parent.gameObject.SetActive(typeTab == TypeRankTabGroups.ARENA);

			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Replaces the shared list with the entries of any ranking type, stored as object.
		/// GetPayer and GetGuild cast them back by type.
		/// </summary>
		void SetRankingData<T>(List<T> _data, int _myRank, int _myParam)
		{
			rankingData.Clear();
			for(int i = 0; i < _data.Count; i++) {
				T data = _data[i];
				rankingData.Add(data);
			}
			myRanking = _myRank;
			myParam = _myParam;
		}

		public OtherPlayerRanking GetPayer(int _num)
		{
			// Returns null when the index is past the end or when the entry is not an
			// OtherPlayerRanking, as happens on the GUILD tab.
			return (rankingData.Count > _num) ? (rankingData[_num] is OtherPlayerRanking ? (OtherPlayerRanking)rankingData[_num] : null) : null;
		}

		public GuildRanking GetGuild(int _num)
		{
			// Returns null when the index is past the end or when the entry is not a GuildRanking.
			return (rankingData.Count > _num) ? (rankingData[_num] is GuildRanking ? (GuildRanking)rankingData[_num] : null) : null;
		}

		/// <summary>順位指定してトグルをオンに設定</summary>
		/// <param name="number">Number.</param>
		void SetToggleIsOn(int number)
		{
			// Only the toggle at index number ends up on, and a number past the list turns every
			// toggle off.
			for(var i = 0; i < rankingToggleItems.Count; i++) {
				if(i == number) {
					rankingToggleItems[i].isOn = true;
				}
				else {
					rankingToggleItems[i].isOn = false;
				}
			}
		}

		#region toggle method
		/// <summary>アリーナトグル変更イベント</summary>
		/// <param name="isOn"></param>
		public void ChangeArenaContent(bool isOn)
		{
			// The off event of the toggle being left, and any event before Initialize, is ignored.
			// A new tab coroutine starts without stopping one already running; the earlier run
			// drops its result through the typeTab check.
			if(!isOn || !isInitialized) {
				return;
			}
			coroutine = ChangeTab(TypeRankTabGroups.ARENA);
			StartCoroutine(coroutine);	
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>総合力トグル変更イベント</summary>
		/// <param name="isOn"></param>
		public void ChangeTotalPowerContent(bool isOn)
		{
			if(!isOn || !isInitialized) {
				return;
			}
			coroutine = ChangeTab(TypeRankTabGroups.TOTAL_POWER);
			StartCoroutine(coroutine);
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>ギルドランキングトグル変更イベント</summary>
		/// <param name="isOn"></param>
		public void ChangeGuildContent(bool isOn)
		{
			if(!isOn || !isInitialized) {
				return;
			}
			coroutine = ChangeTab(TypeRankTabGroups.GUILD);
			StartCoroutine(coroutine);
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>新星ランキングトグル変更イベント</summary>
		/// <param name="isOn"></param>
		public void ChangeRookiePowerContent(bool isOn)
		{
			if(!isOn || !isInitialized) {
				return;
			}
			coroutine = ChangeTab(TypeRankTabGroups.ROOKIE_POWER);
			StartCoroutine(coroutine);
			SoundPlayer.Instance.PlayButtonOK();
		}
		#endregion
	}
}
