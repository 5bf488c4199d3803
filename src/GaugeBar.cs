using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One slider of a stacked health bar. Values are percentages of limitValue; Run moves the
	/// slider towards the latest value each frame.
	/// </summary>
	public class GaugeBar
	{
		/// <summary>Speed of the slider in percent per second.</summary>
		private const float SPEED = 200f;

		public Slider valueSlider;

		/// <summary>The amount this slider stands for when full.</summary>
		public int limitValue;

		private GameObject owner;
		private float rate;
		private float displayRate;

		public void Initialize(GameObject _owner)
		{
			this.owner = _owner;
			this.rate = 100f;
			this.displayRate = 100f;
			this.Apply();
		}

		/// <summary>
		/// Sets the value at once, in percent.
		/// </summary>
		public void SetValue(float _rate)
		{
			this.rate = Mathf.Clamp(_rate, 0f, 100f);
			this.displayRate = this.rate;
			this.Apply();
		}

		/// <summary>
		/// Lowers the value by _rate percent; the slider follows in Run.
		/// </summary>
		public void ReduceFrom(float _rate)
		{
			this.rate = Mathf.Clamp(this.rate - _rate, 0f, 100f);
		}

		/// <summary>
		/// Raises the value by _rate percent; the slider follows in Run.
		/// </summary>
		public void GainFrom(float _rate)
		{
			this.rate = Mathf.Clamp(this.rate + _rate, 0f, 100f);
		}

		public void Run()
		{
			if (this.displayRate == this.rate)
			{
				return;
			}
			this.displayRate = Mathf.MoveTowards(this.displayRate, this.rate, SPEED * Time.deltaTime);
			this.Apply();
		}

		private void Apply()
		{
			if (this.valueSlider == null)
			{
				return;
			}
			this.valueSlider.value = Mathf.Lerp(this.valueSlider.minValue, this.valueSlider.maxValue, this.displayRate / 100f);
		}
	}
}
