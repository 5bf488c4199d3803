/*
 * Shows the mission list one category at a time. Choosing a tab copies that category's list from
 * the holder and re-initialises the infinite scroll with its count; rows then pull their mission
 * by index through GetAchievementData. UpdateList requests all missions again, waits for the
 * holder, and redraws the current tab. isUpdating keeps a second update from overlapping the
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// The missions screen: one tab per category (daily, limited, total) over an infinite scroll
	/// whose rows (ItemAchievement) ask for their mission by index. The data comes from
	/// GameManager.achievementHolder (packet 2601).
	/// </summary>
	public class AchievementUIView : MonoBehaviour
	{
		private const string TEXT_FILE_NAME = "achievement";

		[SerializeField] private InfiniteScroll infiniteScroll = null;
		[SerializeField] private Toggle toggleDaily = null;
		[SerializeField] private Toggle toggleLimited = null;
		[SerializeField] private Toggle toggleTotal = null;
		[SerializeField] private Text textDailyRestTime = null;
		[SerializeField] private GameObject labelNoItem = null;

		/// <summary>
		/// The tab shown. SetTab reads it to decide which toggle starts on, so it must hold DAILY
		/// before the tabs are built.
		/// </summary>
		private AchievementConst.AchievementCategory category = AchievementConst.AchievementCategory.DAILY;
		private List<AchievementData> datas = new List<AchievementData>();
		/// <summary>
		/// True while UpdateListCoroutine runs; UpdateList calls made in that time are dropped.
		/// </summary>
		private bool isUpdating = false;

		/// <summary>Shows the daily missions; the coroutine ends when the list is built.</summary>
		public Coroutine Initialize()
		{
			this.SetTab(this.toggleDaily, AchievementConst.AchievementCategory.DAILY);
			this.SetTab(this.toggleLimited, AchievementConst.AchievementCategory.LIMITED);
			this.SetTab(this.toggleTotal, AchievementConst.AchievementCategory.TOTAL);
			return this.StartCoroutine(this.ShowCategoryCoroutine(AchievementConst.AchievementCategory.DAILY));
		}

		private void SetTab(Toggle _toggle, AchievementConst.AchievementCategory _category)
		{
			if (_toggle == null)
			{
				return;
			}
			Text label = _toggle.GetComponentInChildren<Text>();
			if (label != null)
			{
				label.text = I18n.Instance.t(AchievementConst.achievementCategoryTabTextKey[_category], TEXT_FILE_NAME);
			}
			// This is set before the listener is attached, so the assignment itself does not
			// trigger a reload.
			_toggle.isOn = (_category == this.category);
			_toggle.onValueChanged.RemoveAllListeners();
			_toggle.onValueChanged.AddListener((_isOn) =>
			{
				// onValueChanged also fires when a toggle turns off; only a newly selected,
				// different category reloads.
				if (_isOn && this.category != _category)
				{
					SoundPlayer.Instance.PlayButtonOK();
					this.StartCoroutine(this.ShowCategoryCoroutine(_category));
				}
			});
		}

		/// <summary>The mission shown in row _index of the current tab, or null.</summary>
		public AchievementData GetAchievementData(int _index)
		{
			// Negative or out-of-range indexes return null rather than throwing.
			if (this.datas == null || _index < 0 || this.datas.Count <= _index)
			{
				return null;
			}
			return this.datas[_index];
		}

		/// <summary>Reloads the missions from the server (after a reward was taken) and redraws the tab.</summary>
		public void UpdateList()
		{
			if (this.isUpdating)
			{
				return;
			}
			this.StartCoroutine(this.UpdateListCoroutine());
		}

		private IEnumerator UpdateListCoroutine()
		{
			this.isUpdating = true;
			LoadingManager.Instance.ShowLoading(1f);
			AchievementHolder holder = GameManager.Instance.achievementHolder;
			holder.GetAchievementFromServer();
			while (!holder.IsInitializedAchievement())
			{
				yield return null;
			}
			// Waits for the redraw so the loading screen hides only after the scroll is rebuilt.
			yield return this.StartCoroutine(this.ShowCategoryCoroutine(this.category));
			LoadingManager.Instance.HideLoading();
			this.isUpdating = false;
		}

		private IEnumerator ShowCategoryCoroutine(AchievementConst.AchievementCategory _category)
		{
			this.category = _category;
			List<AchievementData> list = GameManager.Instance.achievementHolder.GetAchievementDataList(_category);
			// Copied so the rows index a list this view owns; a null list from the holder becomes
			// empty.
			this.datas = (list == null) ? new List<AchievementData>() : new List<AchievementData>(list);

			if (this.labelNoItem != null)
			{
				this.labelNoItem.SetActive(this.datas.Count == 0);
			}
			if (this.textDailyRestTime != null)
			{
				bool daily = _category == AchievementConst.AchievementCategory.DAILY;
				this.textDailyRestTime.gameObject.SetActive(daily);
				if (daily)
				{
					// remainTimeDaily is the reset moment. The difference is clamped at zero, so a
					// reset 90 seconds away shows 90 and one already passed shows 0.
					int seconds = (int)System.Math.Max(0, (GameManager.Instance.achievementHolder.remainTimeDaily - TimeUtil.UtcNow).TotalSeconds);
					this.textDailyRestTime.text = TimeUtil.SecondsToStringTimeRemaining(seconds);
				}
			}

			if (this.infiniteScroll == null)
			{
				yield break;
			}
			// A scroll that is already built is reset before Initialize takes the new count.
			if (this.infiniteScroll.isInitialized)
			{
				this.infiniteScroll.ResetData();
			}
			this.infiniteScroll.Initialize(this.datas.Count);
			// Yields one frame, so a caller waiting on Initialize resumes on the next frame after
			// the scroll was initialised.
			yield return null;
		}
	}
}
