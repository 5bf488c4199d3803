/*
 * Shows the gem reward effect. Start records the start time and plays the item jingle, and
 * SetAmount writes the label. A tap closes the effect and re-enables the back key, but only after
 * effectInTime seconds have passed.
 */
using UnityEngine;

namespace Saga
{
	/// <summary>ダイヤ入手エフェクト表示クラス</summary>
	public class GetDiamondsEffect : MonoBehaviour
	{
		[SerializeField] private float effectInTime = 0.0f;	// エフェクト表示時間
		[SerializeField] private UnityEngine.UI.Text getText = null;		// 入手数量ラベル

		private float startTimeSinceLevelLoad;			// 表示開始時間

		/// @cond
		void Start()
		{
			startTimeSinceLevelLoad = Time.timeSinceLevelLoad;
			PlaySE();
		}
		/// @endcond

		// 入手数量設定
		public void SetAmount(int _amount)
		{
			// For example, an amount of 5 gives the localized gem word followed by " ×5".
			getText.text = I18n.Instance.t("gem", string.Empty) + " ×" + _amount.ToString();
		}
		
		// 画面タップ時処理
		public void OnClickPanel()
		{
			if (startTimeSinceLevelLoad + effectInTime < Time.timeSinceLevelLoad)
			{
				Destroy(gameObject);
				SceneManager.Instance.EnableBackKeyEvent(true);
			}
		}

		// SE再生
		public void PlaySE()
		{
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ITEM_GET_JINGLE01,null);
		}
	}
}
