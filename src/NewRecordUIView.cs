using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// Arena result: the ranking line on the result screen and, when the best ranking improved,
	/// the new record panel with the old and new ranking and the rewards for it.
	/// </summary>
	public class NewRecordUIView : MonoBehaviour
	{
		/// <summary>Ranking line; moved onto the result screen by the arena process.</summary>
		[SerializeField]
		private GameObject ranking;
		[SerializeField]
		private Text rankingText;
		[SerializeField]
		private Text beforeRankingText;
		[SerializeField]
		private Text afterRankingText;
		[SerializeField]
		private Text updateRankingText;
		[SerializeField]
		private GameObject rewardArea;
		[SerializeField]
		private Text rewardGemText;
		[SerializeField]
		private Text rewardManaText;
		[SerializeField]
		private Button closeButton;

		private bool isNewRecord;

		private void Awake()
		{
			this.closeButton.onClick.AddListener(() =>
			{
				this.gameObject.SetActive(false);
				SoundPlayer.Instance.PlayButtonOK();
			});
		}

		/// <summary>
		/// Shows the ranking the player holds after the battle when it did not change.
		/// </summary>
		public void SetResultRanking(int _ranking)
		{
			this.rankingText.text = _ranking.ToString();
			this.ranking.SetActive(true);
		}

		/// <summary>
		/// Sets the ranking held after the win, the ranking update the server reported, the best
		/// ranking before the battle and the rewards for a new best.
		/// </summary>
		public void SetRecord(int _winRanking, int _updateRanking, int _bestRanking, int _rewardGem, int _rewardMana)
		{
			this.SetResultRanking(_winRanking);

			// A lower number is a better ranking; 0 means none yet.
			this.isNewRecord = _bestRanking <= 0 || _winRanking < _bestRanking;
			this.beforeRankingText.text = _bestRanking.ToString();
			this.afterRankingText.text = _winRanking.ToString();
			this.updateRankingText.text = _updateRanking.ToString();

			bool hasReward = _rewardGem > 0 || _rewardMana > 0;
			this.rewardArea.SetActive(hasReward);
			this.rewardGemText.text = _rewardGem.ToString();
			this.rewardManaText.text = _rewardMana.ToString();
		}

		/// <summary>
		/// Opens the new record panel when the best ranking improved.
		/// </summary>
		public void Show()
		{
			if (!this.isNewRecord)
			{
				return;
			}
			this.gameObject.SetActive(true);
			this.transform.SetAsLastSibling();
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_GET);
		}
	}
}
