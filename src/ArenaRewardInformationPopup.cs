/*
 * Builds a scrollable list of arena rewards from three localized text files and shows it in an 800
 * by 600 popup. Show creates the popup, and SetContents instantiates the prefab, caches the three
 * section containers and a row template, then starts Initialize by name while the content is
 * hidden. Initialize waits for the texts, clones one row per pair of keys into each section and
 * then reveals the content. Hide stops that coroutine by the same name and unloads the texts.
 */
using UnityEngine;
using System.Collections;

namespace Saga
{
	public class ArenaRewardInformationPopup : Popup
	{
		private const string REGULAR_REWARDS = "arenaRegularRewards";               //  通常報酬のテキスト名
		private const string HIGHEST_REWARDS = "arenaHighestRewards";               //  最高報酬のテキスト名
		private const string RANK_REWARDS = "arenaRankRewards";                     //  階級報酬のテキスト名

		/// <summary>
		/// Row template, found under the Regular section and deactivated, so every clone starts
		/// inactive until it is filled; it stays in that container as a hidden child.
		/// </summary>
		private GameObject rewardItem;
		private GameObject regularRewards;
		private GameObject highestRewards;
		private GameObject rankRewards;

		public static ArenaRewardInformationPopup Show(Transform _parent)
		{
			ArenaRewardInformationPopup popup = Create (800, 600,
				_gameObject => { return _gameObject.AddComponent<ArenaRewardInformationPopup> (); }) as ArenaRewardInformationPopup;
			popup.SetContents ();
			popup.transform.SetParent (_parent, false);
			return popup;
		}

		private void SetContents()
		{
			//  生成
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject> ("UI/Popup/ArenaRewardInformation"));
			content.transform.SetParent (contents.transform, false);
			regularRewards = content.transform.Find ("ScrollView/Viewport/Content/Regular").gameObject;
			highestRewards = content.transform.Find ("ScrollView/Viewport/Content/Highest").gameObject;
			rankRewards = content.transform.Find ("ScrollView/Viewport/Content/Rank").gameObject;
			rewardItem = content.transform.Find ("ScrollView/Viewport/Content/Regular/RewardItem").gameObject;
			rewardItem.SetActive (false);
			//  非表示
			content.SetActive (false);
			//  データの設定
			StartCoroutine ("Initialize", content);
		}
			
		private IEnumerator Initialize(GameObject _content)
		{
			//  各テキスト読み込み
			I18n.Instance.Load (REGULAR_REWARDS);
			I18n.Instance.Load (HIGHEST_REWARDS);
			I18n.Instance.Load (RANK_REWARDS);
			// Polls once per frame until all three files report loaded; if one never loads, the
			// content stays hidden and the loop runs until Hide stops it.
			while (!I18n.Instance.IsLoaded (REGULAR_REWARDS) || !I18n.Instance.IsLoaded (HIGHEST_REWARDS) || !I18n.Instance.IsLoaded (RANK_REWARDS)) {
				yield return null;
			}

			//  通常報酬
			int count = I18n.Instance.Count (REGULAR_REWARDS);
			// Each row uses two keys, ranking_n and reward_n, so half of Count gives the rows: a
			// count of 6 yields rows 1 to 3, and an odd 7 also yields 3 by integer division.
			for (int i = 0; i < count / 2; i++) {
				GameObject item = GameObject.Instantiate (rewardItem);

				item.transform.SetParent (regularRewards.transform, false);
				GameObject rank = item.transform.Find ("Reward/TextRanking").gameObject;
				if (rank != null) {
					// Keys are numbered from 1, so loop index 0 reads ranking_1 and reward_1.
					rank.GetComponent <StyledText> ().text = I18n.Instance.t (string.Format ("ranking_{0}", i + 1), REGULAR_REWARDS);
				}
				GameObject reward = item.transform.Find ("Reward/TextReward").gameObject;
				if (reward != null) {
					reward.GetComponent <StyledText> ().text = I18n.Instance.t (string.Format ("reward_{0}", i + 1), REGULAR_REWARDS);
				}
				// Activated only after both texts are set, because the clone inherits the
				// template's inactive state.
				item.SetActive (true);
			}

			//  最高報酬
			count = I18n.Instance.Count (HIGHEST_REWARDS);
			// Same row building as the regular section, reading the highest-rewards file into its
			// own container.
			for (int i = 0; i < count / 2; i++) {
				GameObject item = GameObject.Instantiate (rewardItem);
				item.transform.SetParent (highestRewards.transform, false);
				GameObject rank = item.transform.Find ("Reward/TextRanking").gameObject;
				if (rank != null) {
					rank.GetComponent <StyledText> ().text = I18n.Instance.t (string.Format ("ranking_{0}", i + 1), HIGHEST_REWARDS);
				}
				GameObject reward = item.transform.Find ("Reward/TextReward").gameObject;
				if (reward != null) {
					reward.GetComponent <StyledText> ().text = I18n.Instance.t (string.Format ("reward_{0}", i + 1), HIGHEST_REWARDS);
				}
				item.SetActive (true);
			}

			//  階級報酬
			count = I18n.Instance.Count (RANK_REWARDS);
			for (int i = 0; i < count / 2; i++) {
				GameObject item = GameObject.Instantiate (rewardItem);
				item.transform.SetParent (rankRewards.transform, false);
				GameObject rank = item.transform.Find ("Reward/TextRanking").gameObject;
				if (rank != null) {
					rank.GetComponent <StyledText> ().text = I18n.Instance.t (string.Format ("ranking_{0}", i + 1), RANK_REWARDS);
				}
				GameObject reward = item.transform.Find ("Reward/TextReward").gameObject;
				if (reward != null) {
					reward.GetComponent <StyledText> ().text = I18n.Instance.t (string.Format ("reward_{0}", i + 1), RANK_REWARDS);
				}
				item.SetActive (true);
			}

			//  表示
			_content.SetActive (true);
		}

		protected override void Hide()
		{
			// Stops the loader first so it cannot go on creating rows from texts that are about to
			// be unloaded.
			StopCoroutine ("Initialize");

			//  各テキスト破棄
			I18n.Instance.Unload (REGULAR_REWARDS);
			I18n.Instance.Unload (HIGHEST_REWARDS);
			I18n.Instance.Unload (RANK_REWARDS);

			//  破棄
			base.Hide ();
		}
	}
}
