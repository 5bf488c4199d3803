// Stand-in for Cinema Director's Cutscene (a timeline of camera, animation and effect tracks).
// No tracks are played: the cutscene is a clock on the stand-in's frame loop. When a playing
// cutscene reaches its Duration it raises CutsceneFinished and holds its last frame as Paused
// (callers wait for Paused), until Play, Stop or a new RunningTime moves it.
using System;
using UnityEngine;

namespace CinemaDirector
{
	public delegate void CutsceneHandler(object _sender, CutsceneEventArgs _e);

	public class CutsceneEventArgs : EventArgs
	{
	}

	public class Cutscene : MonoBehaviour
	{
		public enum CutsceneState
		{
			Inactive,
			Playing,
			Paused
		}

		/// <summary>The cutscene's length in seconds.</summary>
		public float Duration = 10f;

		private float runningTime;
		private CutsceneState state = CutsceneState.Inactive;

		public event CutsceneHandler CutsceneFinished;

		/// <summary>Seconds from the start; setting it jumps there (within 0 to Duration).</summary>
		public float RunningTime
		{
			get { return this.runningTime; }
			set { this.runningTime = Mathf.Clamp(value, 0f, this.Duration); }
		}

		public CutsceneState State
		{
			get { return this.state; }
		}

		/// <summary>Plays from the start, or on from where it was paused.</summary>
		public void Play()
		{
			if (this.state == CutsceneState.Inactive)
			{
				this.runningTime = 0f;
			}
			this.state = CutsceneState.Playing;
		}

		public void Pause()
		{
			if (this.state == CutsceneState.Playing)
			{
				this.state = CutsceneState.Paused;
			}
		}

		/// <summary>Stops and goes back to the start.</summary>
		public void Stop()
		{
			this.state = CutsceneState.Inactive;
			this.runningTime = 0f;
		}

		/// <summary>Jumps to the given second without changing the state.</summary>
		public void ScrubToTime(float _newTime)
		{
			this.RunningTime = _newTime;
		}

		private void Update()
		{
			if (this.state != CutsceneState.Playing)
			{
				return;
			}
			this.runningTime += Time.deltaTime;
			if (this.runningTime < this.Duration)
			{
				return;
			}
			this.runningTime = this.Duration;
			this.state = CutsceneState.Paused;
			CutsceneHandler handler = this.CutsceneFinished;
			if (handler != null)
			{
				handler(this, new CutsceneEventArgs());
			}
		}
	}
}
