/*
 * Shows or hides an icon's amount label according to a flag set. Initialize stores the flags and
 * starts a coroutine that sets and shows the text only when the AMOUNT bit is present and the
 * amount is above one; otherwise the label is hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class AchievementExpIcon : MonoBehaviour
	{
		[SerializeField]
		private Text amountText;
		[SerializeField]
		private Image baseImage;
		[SerializeField]
		private Image frameImageBase;

		private DefineParts defineParts;

		public enum DefineParts
		{
			NONE = 0,
			AMOUNT = 1 << 0,
			FRAME = 1 << 1,

			BASIC_ICON = NONE,
			WITH_AMOUNT = AMOUNT,
			AMOUNT_FRAME = AMOUNT | FRAME,
		}

		/// <summary>
		/// True when the two flag sets share any bit, so BASIC_ICON (zero) never matches anything.
		/// </summary>
		private bool IsParts(DefineParts _part1, DefineParts _part2)
		{
			return (_part1 & _part2) != 0;
		}

		public void Initialize(int _amount, DefineParts _defParts)
		{
			defineParts = _defParts;
			StartCoroutine(InitializeCroutine(_amount));
		}

		public void SetAmountText(int _amount)
		{
			amountText.text = _amount.ToString();
		} 

		private IEnumerator InitializeCroutine(int _amount)
		{
			if (IsParts(DefineParts.AMOUNT, defineParts) && _amount > 1)
			{
				SetAmountText(_amount);
				amountText.gameObject.SetActive (true);
			}
			else
			{
				amountText.gameObject.SetActive (false);
			}

			yield break;
		}
	}
}
