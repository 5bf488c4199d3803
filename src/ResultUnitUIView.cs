using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ResultUnitUIView : MonoBehaviour
	{
		public Transform iconArea;                  // アイコン配置場所
		CharacterRawIcon icon;                      // アイコン

		[SerializeField]
		Image imageExp;				                // 経験値ゲージ
		[SerializeField]
		GameObject expMax;                          // 最大レベル
		[SerializeField]
		Text textExp;				                // 経験値
		[SerializeField]
		GameObject iconMvp;							// MVP
		[SerializeField]
		Animator levelUpAnimator;                   // レベルアップエフェクト
		[SerializeField]
		RectTransform gaugeFlash;

		/// <summary>
		/// Shows the gained experience with a leading plus sign, for example 120 gives "+120".
		/// </summary>
		public void SetExp(int _exp)
		{
			textExp.text = "+" + _exp;
		}

		public void EnableExp(bool _bool)
		{
			textExp.gameObject.SetActive(_bool);
			gaugeFlash.gameObject.SetActive(_bool);
			imageExp.transform.parent.gameObject.SetActive(_bool);
		}

		public void EnableMvp(bool _bool)
		{
			iconMvp.SetActive(_bool);
		}

		// レベルアップ表示
		public void ShowLevelUp()
		{
			// The icon must be assigned through Icon before this is called.
			levelUpAnimator.SetTrigger("levelup");
			icon.AddLevel();
		}

		/// <summary>
		/// 経験値バー上昇
		/// </summary>
		/// <param name="_rate">経験値バーの指定パーセンテージ（0.15f→15%）</param>
		public void SetExpBar(float _rate)
		{
			// _rate is a 0 to 1 fraction. The flash sits 10 units past the fill edge, for example
			// width 200 and rate 0.5 gives x = 110.
			imageExp.fillAmount = _rate;
			gaugeFlash.localPosition = new Vector2(imageExp.rectTransform.rect.width * _rate + 10f, gaugeFlash.localPosition.y);
			// Compares against 1 like fillAmount, so the max display shows for a full bar
			// (rates of 1 or more).
			if (_rate >= 1f)
			{
				// レベルMAX経験値バー表示
				DisplayExpMax();
			}
		}

		/// <summary>
		/// レベルMAX経験値バー表示
		/// </summary>
		private void DisplayExpMax()
		{
			expMax.SetActive(true);
		}

		public CharacterRawIcon Icon
		{
			get { return icon; }
			set { icon = value; }
		}
		
		public void EnableGaugeEffect(bool _bool)
		{
			gaugeFlash.gameObject.SetActive(_bool);
		}
	}


}
