using System.Collections;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Moves a story portrait along one axis by a preset curve (a jump or a vibration) and back to
	/// where it stood.
	/// </summary>
	public class SQTweenPosition : MonoBehaviour
	{
		/// <summary>Axis a curve moves along.</summary>
		public enum Axis
		{
			X,
			Y,
			Z,
		}

		/// <summary>Movements a portrait can play.</summary>
		public enum AnimationCurvePreset
		{
			Jump,
			Vibrate,
		}

		[SerializeField]
		private TweenAnimationCurve jumpCurve;
		[SerializeField]
		private TweenAnimationCurve vibrateCurve;

		/// <summary>Movement that Run plays.</summary>
		public AnimationCurvePreset CurvePreset { get; set; }

		private Coroutine routine;
		private Vector3 basePosition;

		/// <summary>
		/// Plays the chosen movement once; a movement still running is ended first.
		/// </summary>
		public void Run()
		{
			if (this.routine != null)
			{
				this.StopCoroutine(this.routine);
				this.transform.localPosition = this.basePosition;
				this.routine = null;
			}
			TweenAnimationCurve curve = this.CurvePreset == AnimationCurvePreset.Jump ? this.jumpCurve : this.vibrateCurve;
			if (curve == null || curve.Curve == null || !this.gameObject.activeInHierarchy)
			{
				return;
			}
			this.routine = this.StartCoroutine(this.Play(curve));
		}

		private IEnumerator Play(TweenAnimationCurve _curve)
		{
			this.basePosition = this.transform.localPosition;
			float elapsed = 0f;
			while (elapsed < _curve.AnimationTime)
			{
				this.transform.localPosition = this.basePosition + this.Offset(_curve, _curve.Curve.Evaluate(elapsed / _curve.AnimationTime));
				yield return null;
				elapsed += Time.deltaTime;
			}
			this.transform.localPosition = this.basePosition;
			this.routine = null;
		}

		private Vector3 Offset(TweenAnimationCurve _curve, float _value)
		{
			switch (_curve.Axis)
			{
				case Axis.X:
					return new Vector3(_value, 0f, 0f);
				case Axis.Z:
					return new Vector3(0f, 0f, _value);
				default:
					return new Vector3(0f, _value, 0f);
			}
		}
	}
}
