/*
 * Fills one mission row from an AchievementData and wires its two buttons, of which only one is
 * visible, chosen by isAchieved. Initialize must run before either button is used, because both
 * click handlers read the stored data. Receiving asks the achievement holder for the reward and
 * waits on its flag. It then shows the reward popup and calls the list's update action so the rows
 * are rebuilt from fresh server data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One mission row: description, progress, reward, and a button that takes the reward of an
	/// achieved mission (packet 2603 through the achievement holder) or goes to the scene where
	/// the mission can be done.
	/// </summary>
	public class AchievementContentView : MonoBehaviour
	{
		[SerializeField] private Text textDescription = null;
		[SerializeField] private Text textProgress = null;
		[SerializeField] private Slider sliderProgress = null;
		[SerializeField] private Text textRewardAmount = null;
		[SerializeField] private Transform rewardIconEmitter = null;
		[SerializeField] private Text textExpired = null;
		[SerializeField] private Button buttonReceive = null;
		[SerializeField] private Button buttonChallenge = null;

		private AchievementData data = null;
		/// <summary>
		/// Callback from the owning list, run after a reward is received; it may be null.
		/// </summary>
		private Action updateListAction = null;

		public void Initialize(AchievementData _data, Action _updateListAction)
		{
			this.data = _data;
			this.updateListAction = _updateListAction;

			if (this.textDescription != null)
			{
				// Read here rather than from _data.description: a mission parsed before the
				// achievement texts finished loading holds its key as its description.
				this.textDescription.text = I18n.Instance.t(string.Format("achievement_description_{0}", _data.achievementId), "achievement");
			}
			// Progress is capped at the target so an overshoot never shows past it: value 12 with
			// target 10 shows 10/10 and a full slider.
			int value = Math.Min(_data.achievementValue, _data.achievementTarget);
			if (this.textProgress != null)
			{
				this.textProgress.text = value + "/" + _data.achievementTarget;
			}
			if (this.sliderProgress != null)
			{
				// A target of zero would divide by zero, so the slider stays empty in that case.
				this.sliderProgress.value = (_data.achievementTarget > 0) ? (float)value / _data.achievementTarget : 0f;
			}
			if (this.textRewardAmount != null)
			{
				this.textRewardAmount.text = "x " + _data.rewardContentAmount;
			}
			if (this.textExpired != null)
			{
				// The remaining-time label shows only for limited missions with a positive expiry,
				// which is compared in Unix seconds.
				bool limited = _data.achievementCategory == AchievementConst.AchievementCategory.LIMITED && _data.expiredAt > 0;
				this.textExpired.gameObject.SetActive(limited);
				if (limited)
				{
					long remain = _data.expiredAt - TimeUtil.GetUnixTime(TimeUtil.UtcNow);
					// A past expiry gives a negative remainder, which is clamped to zero:
					// expiredAt 1000 with now at 1300 shows zero seconds.
					this.textExpired.text = TimeUtil.SecondsToStringTimeRemaining((int)Math.Max(0, remain));
				}
			}
			this.SetRewardIcon(_data);

			if (this.buttonReceive != null)
			{
				this.buttonReceive.gameObject.SetActive(_data.isAchieved);
				// Initialize may run more than once on the same row, so clearing first keeps a
				// single handler per click.
				this.buttonReceive.onClick.RemoveAllListeners();
				this.buttonReceive.onClick.AddListener(this.OnReceive);
			}
			if (this.buttonChallenge != null)
			{
				this.buttonChallenge.gameObject.SetActive(!_data.isAchieved);
				this.buttonChallenge.onClick.RemoveAllListeners();
				this.buttonChallenge.onClick.AddListener(this.OnChallenge);
			}
		}

		private void SetRewardIcon(AchievementData _data)
		{
			if (this.rewardIconEmitter == null)
			{
				return;
			}
			// Icons left from an earlier Initialize are destroyed so only the current reward
			// shows.
			foreach (Transform child in this.rewardIconEmitter)
			{
				Destroy(child.gameObject);
			}
			// Achievement exp has its own icon prefab; every other reward type goes through
			// ItemHelper.
			if (_data.rewardContentType == (int)DefineData.STASH_CONTENT_TYPE.ACHIEVEMENT_EXP)
			{
				AchievementExpIcon exp = Instantiate(Resources.Load<GameObject>("UI/Common/ExpIcon")).GetComponent<AchievementExpIcon>();
				if (exp != null)
				{
					exp.Initialize(_data.rewardContentAmount, AchievementExpIcon.DefineParts.FRAME);
					exp.transform.SetParent(this.rewardIconEmitter, false);
				}
				return;
			}
			ItemIcon icon = ItemHelper.CreateIcon(_data.rewardContentType, _data.rewardContentId, _data.rewardContentAmount, ItemIcon.DefineParts.FRAME);
			if (icon != null)
			{
				icon.transform.SetParent(this.rewardIconEmitter, false);
			}
		}

		public void OnReceive()
		{
			// Ignores a click that comes before Initialize or on a mission that is not yet
			// achieved.
			if (this.data == null || !this.data.isAchieved)
			{
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			// The id is passed in now, so a later Initialize on this row does not change which
			// reward is claimed.
			this.StartCoroutine(this.ReceiveCoroutine(this.data.achievementId));
		}

		private IEnumerator ReceiveCoroutine(int _achievementId)
		{
			LoadingManager.Instance.ShowLoading(1f);
			AchievementHolder holder = GameManager.Instance.achievementHolder;
			holder.GetRewardFromServer(_achievementId);
			// Polls once per frame until the holder reports that the reward reply was handled.
			while (!holder.IsInitializedGetReward())
			{
				yield return null;
			}
			LoadingManager.Instance.HideLoading();

			GameObject uiRoot = GameObject.Find("UIRoot");
			// Falls back to this row's root when no object named UIRoot exists.
			Transform parent = (uiRoot != null) ? uiRoot.transform : this.transform.root;
			ItemReceivedPopup.Show(holder.GetRecievedAwardDataList(), parent, holder.state);

			if (this.updateListAction != null)
			{
				this.updateListAction();
			}
		}

		public void OnChallenge()
		{
			// NONE means the mission has no scene to go to, so the button does nothing.
			if (this.data == null || this.data.sceneIdToChallenge == SceneManager.SceneId.NONE)
			{
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(this.data.sceneIdToChallenge, this.data.sceneDataToChallenge);
		}
	}
}
