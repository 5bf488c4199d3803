using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Flies a shot in a straight line from where it starts to its target; Speed is the share of
	/// the way covered per second. When it arrives it calls OnUpdateEndDelegate once.
	/// </summary>
	public class MoveLinear : ActorView
	{
		/// <summary>Called once when the shot reaches its target.</summary>
		public ViewEventDelegate OnUpdateEndDelegate;

		/// <summary>Share of the way covered per second: 1 arrives after one second.</summary>
		public float Speed = 1.5f;

		private Transform target;
		private Vector3 startPosition;
		private Vector3 targetPosition;
		private float progress;
		private bool isMoving;
		private bool isPause;

		/// <summary>
		/// Starts a new flight from the current position to _target.
		/// </summary>
		public void SetTarget(Transform _target)
		{
			this.target = _target;
			this.startPosition = this.transform.position;
			this.targetPosition = _target != null ? _target.position : this.startPosition;
			this.progress = 0f;
			this.isMoving = true;
			this.isPause = false;
		}

		private void Update()
		{
			if (!this.isMoving || this.isPause)
			{
				return;
			}

			// A target that disappears mid-flight is flown to where it was last seen.
			if (this.target != null)
			{
				this.targetPosition = this.target.position;
			}

			this.progress = Mathf.Min(this.progress + Time.deltaTime * this.Speed, 1f);
			Vector3 position = Vector3.Lerp(this.startPosition, this.targetPosition, this.progress);
			Vector3 direction = this.targetPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				this.transform.rotation = Quaternion.LookRotation(direction);
			}
			this.transform.position = position;

			if (this.progress >= 1f)
			{
				this.isMoving = false;
				if (this.OnUpdateEndDelegate != null)
				{
					ViewEventDelegate onEnd = this.OnUpdateEndDelegate;
					this.OnUpdateEndDelegate = null;
					onEnd();
				}
			}
		}

		public override void OnPause()
		{
			this.isPause = true;
		}

		public override void OnResume()
		{
			this.isPause = false;
		}

		/// <summary>
		/// Stops the flight and hands the shot back to the effect pool by switching it off.
		/// </summary>
		public override void Dispose(bool _isSpawn = false)
		{
			base.Dispose(_isSpawn);
			this.isMoving = false;
			this.target = null;
			this.OnUpdateEndDelegate = null;
			if (this != null && this.gameObject.activeSelf)
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
