using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One bar of a life gauge: its horizontal scale (optionally after a delay, so a trailing bar
	/// can show the lost part for a moment) and its image fill.
	/// </summary>
	public class LifeGuageEffect : MonoBehaviour
	{
		private Coroutine scaleRoutine;

		/// <summary>
		/// Sets the bar's width to _rate (0 to 1) of its full width at once.
		/// </summary>
		public void SetScale(float _rate)
		{
			this.SetScale(_rate, 0f);
		}

		/// <summary>
		/// Sets the bar's width to _rate (0 to 1) of its full width after _delay seconds.
		/// </summary>
		public void SetScale(float _rate, float _delay)
		{
			if (this.scaleRoutine != null)
			{
				this.StopCoroutine(this.scaleRoutine);
				this.scaleRoutine = null;
			}
			if (_delay <= 0f || !this.gameObject.activeInHierarchy)
			{
				this.ApplyScale(_rate);
				return;
			}
			this.scaleRoutine = this.StartCoroutine(this.DelayedScale(_rate, _delay));
		}

		/// <summary>
		/// Sets the fill of the bar's image to _rate (0 to 1).
		/// </summary>
		public void SetFillAmount(float _rate)
		{
			Image image = this.GetComponent<Image>();
			if (image != null)
			{
				image.fillAmount = Mathf.Clamp01(_rate);
			}
		}

		private IEnumerator DelayedScale(float _rate, float _delay)
		{
			yield return new WaitForSeconds(_delay);
			this.ApplyScale(_rate);
			this.scaleRoutine = null;
		}

		private void ApplyScale(float _rate)
		{
			Vector3 scale = this.transform.localScale;
			scale.x = Mathf.Clamp01(_rate);
			this.transform.localScale = scale;
		}
	}
}
