// Stand-in for Camera Path Animator's CameraPathAnimator: it moves a camera along the path on the
// same object. Nothing is moved: Play runs a clock on the stand-in's frame loop and, after the
// path's time, raises AnimationFinishedEvent. The path's custom events are data of the path asset,
// which the stand-in does not have, so AnimationCustomEvent is not raised.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	public delegate void AnimationFinishedEventHandler();

	public delegate void AnimationCustomEventHandler(string _eventName);

	/// <summary>Seconds from the start of the path to its end.</summary>
	public float animationTime = 5f;

	private bool playing;
	private float elapsed;

	public event AnimationFinishedEventHandler AnimationFinishedEvent;

	public event AnimationCustomEventHandler AnimationCustomEvent;

	/// <summary>Plays from the start, or on from where it was.</summary>
	public void Play()
	{
		if (this.elapsed >= this.animationTime)
		{
			this.elapsed = 0f;
		}
		this.playing = true;
	}

	/// <summary>Stops and goes back to the start.</summary>
	public void Stop()
	{
		this.playing = false;
		this.elapsed = 0f;
	}

	private void Update()
	{
		if (!this.playing)
		{
			return;
		}
		this.elapsed += Time.deltaTime;
		if (this.elapsed < this.animationTime)
		{
			return;
		}
		this.elapsed = this.animationTime;
		this.playing = false;
		AnimationFinishedEventHandler handler = this.AnimationFinishedEvent;
		if (handler != null)
		{
			handler();
		}
	}
}
