using System.Collections;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// The boss life bar: its horizontal scale follows the boss's life rate, set at once or after
	/// a delay.
	/// </summary>
	public class BossLifeGuageEffect : MonoBehaviour
	{
		private Coroutine scaleRoutine;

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
