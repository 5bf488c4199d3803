// Stand-in for uTools' uTweener: the base of the uTools tween components. An enabled tween runs on
// the stand-in clock from its current point towards its end in the direction it was played; when
// it gets there (after its delay and duration) it sets the end value, turns itself off and invokes
// onFinished. A PingPong tween turns round at each end and never finishes.
using UnityEngine;
using UnityEngine.Events;

namespace uTools
{
	public class uTweener : MonoBehaviour
	{
		public enum Style
		{
			Once,
			PingPong
		}

		public Style style = Style.Once;

		/// <summary>Seconds to wait after PlayForward or PlayReverse.</summary>
		public float delay;

		/// <summary>Seconds from the beginning to the end.</summary>
		public float duration = 1f;

		public UnityEvent onFinished = new UnityEvent();

		private float factor;
		private bool forward = true;
		private float waited;

		/// <summary>Plays from the current point to the end.</summary>
		public void PlayForward()
		{
			this.Play(true);
		}

		/// <summary>Plays from the current point back to the beginning.</summary>
		public void PlayReverse()
		{
			this.Play(false);
		}

		/// <summary>Goes back to where the current direction starts (the beginning when forward, the end when reversed).</summary>
		public void ResetToBeginning()
		{
			this.factor = this.forward ? 0f : 1f;
			this.waited = 0f;
			this.OnUpdate(this.factor);
		}

		private void Play(bool _forward)
		{
			this.forward = _forward;
			this.waited = 0f;
			this.enabled = true;
		}

		private void Update()
		{
			float delta = Time.deltaTime;
			if (this.waited < this.delay)
			{
				this.waited += delta;
				if (this.waited < this.delay)
				{
					return;
				}
				delta = this.waited - this.delay;
			}
			float step = this.duration > 0f ? delta / this.duration : 1f;
			this.factor += this.forward ? step : -step;
			if (this.factor > 0f && this.factor < 1f)
			{
				this.OnUpdate(this.factor);
				return;
			}
			this.factor = this.factor >= 1f ? 1f : 0f;
			this.OnUpdate(this.factor);
			if (this.style == Style.PingPong)
			{
				this.forward = !this.forward;
				return;
			}
			this.enabled = false;
			this.onFinished.Invoke();
		}

		/// <summary>Sets the tweened value for a point from 0 (beginning) to 1 (end).</summary>
		protected virtual void OnUpdate(float _factor)
		{
		}
	}
}
