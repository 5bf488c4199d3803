/*
 * Drives a gauge made of three stacked sliders, where each slider covers one tier of a total
 * value. Only the slider at gaugeIndex is run each frame. SetGaugeParams splits the total into
 * tiers and makes the highest used tier active. SetIndex picks the tier that holds a given value
 * and fills the tiers below it. SetValue, GainFrom and ReduceFrom turn a raw amount into a
 * percentage of the active tier's limit. ReduceFrom also flashes the Effect image and shakes the
 * object through iTween, and Dispose stops that shake.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class Bar : MonoBehaviour, IDisposable
	{
		/// <summary>
		/// Number of tiers; gauges, Awake's loop and SetIndex all rely on exactly this many
		/// entries.
		/// </summary>
		private const int MAX_VALUE_SLIDER = 3;

		private GaugeBar[] gauges = new GaugeBar[MAX_VALUE_SLIDER];

		/// <summary>
		/// Index of the active tier; Update, SetValue, GainFrom and ReduceFrom act only on
		/// gauges[gaugeIndex].
		/// </summary>
		private int gaugeIndex;

		private Image flashEffect;

		/// <summary>
		/// Handle of the running fade, kept so that a new hit can stop it before starting another.
		/// </summary>
		private Coroutine effectCorutine;

		private void Awake()
		{
			for (int index = 0; index < MAX_VALUE_SLIDER; index++)
			{
				this.gauges[index] = new GaugeBar();
				// The first tier uses the "Slider" object itself, and tiers 1 and 2 use its
				// children "Slider/Gauge_01" and "Slider/Gauge_02".
				if (index == 0)
				{
					this.gauges[index].valueSlider = this.transform.Find("Slider").gameObject.GetComponent<Slider>();
				}
				else
				{
					this.gauges[index].valueSlider = this.transform.Find(string.Format("Slider/Gauge_0{0}", index)).gameObject.GetComponent<Slider>();
				}
				this.gauges[index].Initialize(this.gameObject);
			}

			this.flashEffect = this.transform.Find("Effect").gameObject.GetComponent<Image>();

			iTween.Init(this.gameObject);
		}

		private void Update()
		{
			if (this.gauges != null)
			{
				this.gauges[this.gaugeIndex].Run();
			}
		}

		public void Dispose()
		{
			iTween.Stop(this.gameObject);
		}

		/// <summary>
		/// Fades the flash alpha linearly from 0.5 to 0 over _interval seconds, one step per frame;
		/// 0.15 s into a 0.3 s fade, the alpha is 0.25.
		/// </summary>
		private IEnumerator ReduceEffect(float _interval)
		{
			float time = 0f;
			while (time <= _interval)
			{
				this.flashEffect.color = new Color(1f, 1f, 1f, Mathf.Lerp(0.5f, 0f, time / _interval));
				time += Time.deltaTime;
				yield return 0;
			}
		}

		public void ReduceFrom(int _value)
		{
			// The amount becomes a percentage of the active tier: 40 against a limit of 400 gives
			// 10.
			float rate = (float)_value / (float)this.gauges[this.gaugeIndex].limitValue * 100f;
			this.gauges[this.gaugeIndex].ReduceFrom(rate);

			// Stops any running shake and fade first, so repeated hits restart both instead of
			// stacking them.
			iTween.Stop(this.gameObject);
			if (this.effectCorutine != null)
			{
				this.StopCoroutine(this.effectCorutine);
				this.effectCorutine = null;
			}
			this.flashEffect.color = new Color(1f, 1f, 1f, 0.5f);
			this.effectCorutine = this.StartCoroutine(this.ReduceEffect(0.3f));

			iTween.ShakePosition(this.gameObject, iTween.Hash("x", 0.3, "y", 0.3, "time", 0.2f, "easeType", "linear"));
		}

		public void GainFrom(int _value)
		{
			float rate = (float)_value / (float)this.gauges[this.gaugeIndex].limitValue * 100f;
			this.gauges[this.gaugeIndex].GainFrom(rate);
		}

		/// <summary>
		/// Fills the active tier with what remains of _value after the limits of every lower tier
		/// are taken off. With limits 300, 300 and 400 and gaugeIndex 2, a value of 750 leaves 150,
		/// which is 37.5 percent of 400.
		/// </summary>
		public void SetValue(int _value)
		{
			int value = _value;
			if (0 < this.gaugeIndex)
			{
				for (int index = this.gaugeIndex - 1; 0 <= index; index--)
				{
					value -= this.gauges[index].limitValue;
				}
			}

			float rate = 0;
			// A value that does not reach the active tier, so zero or below after the subtraction,
			// shows the tier empty.
			if (0 < value)
			{
				rate = (float)value / (float)this.gauges[this.gaugeIndex].limitValue * 100f;
			}
			this.gauges[this.gaugeIndex].SetValue(rate);
		}

		/// <summary>
		/// Splits _max into tiers at the thresholds _first and _second. With 1000, 600 and 300,
		/// gauges 0, 1 and 2 get limits 300, 300 and 400, and gaugeIndex becomes 2. With _second at
		/// zero only two tiers are used, and with _first also zero a single tier holds all of _max.
		/// </summary>
		public void SetGaugeParams(int _max, int _first, int _second)
		{
			if (0 < _second)
			{
				int third = _max - _first;
				int second = _first - _second;
				this.gauges[0].limitValue = _second;
				// A limit divided by itself gives 100, so each used tier starts full.
				this.gauges[0].SetValue((float)_second / (float)this.gauges[0].limitValue * 100f);
				this.gauges[1].limitValue = second;
				this.gauges[1].SetValue((float)second / (float)this.gauges[1].limitValue * 100f);
				this.gauges[2].limitValue = third;
				this.gauges[2].SetValue((float)third / (float)this.gauges[2].limitValue * 100f);
				this.gaugeIndex = 2;
			}
			else
			{
				if (0 < _first)
				{
					int second = _max - _first;
					this.gauges[0].limitValue = _first;
					this.gauges[0].SetValue((float)_first / (float)this.gauges[0].limitValue * 100f);
					this.gauges[1].limitValue = second;
					this.gauges[1].SetValue((float)second / (float)this.gauges[1].limitValue * 100f);
					this.gauges[2].limitValue = 0;
					this.gauges[2].SetValue(0);
					this.gaugeIndex = 1;
				}
				else
				{
					this.gauges[0].limitValue = _max;
					this.gauges[0].SetValue(100);
					this.gauges[1].limitValue = 0;
					this.gauges[1].SetValue(0);
					this.gauges[2].limitValue = 0;
					this.gauges[2].SetValue(0);
					this.gaugeIndex = 0;
				}
			}
		}

		/// <summary>
		/// Picks the first tier whose running total of limits reaches _value. With limits 300, 300
		/// and 400, a value of 500 passes 300 and stops at 600, so gaugeIndex becomes 1 and tier 0
		/// is filled. A value above the sum leaves the last tier selected. This method does not set
		/// the chosen tier's own fill.
		/// </summary>
		public void SetIndex(int _value)
		{
			// 現在のスライダーをリセット
			for (int index = this.gaugeIndex; index < MAX_VALUE_SLIDER; index++)
			{
				// Tiers below the old index keep their fill at this point; the last loop refills
				// the ones under the new index.
				this.gauges[index].SetValue(0);
			}

			// スライダーの位置を初期化
			this.gaugeIndex = 0;

			// 値をどのスライダーから実行するか判定
			int totalValue = 0;
			for (int index = 0; index < MAX_VALUE_SLIDER; index++)
			{
				totalValue += this.gauges[index].limitValue;
				this.gaugeIndex = index;
				if (_value <= totalValue)
				{
					break;
				}
			}

			// Gauges below the selected one are full
			for (int index = 0; index < this.gaugeIndex; index++)
			{
				this.gauges[index].SetValue(100);
			}
		}

	}
}
