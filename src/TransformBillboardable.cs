using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Keeps this transform facing the target camera (the main camera when none is set); reverse
	/// turns it the other way round.
	/// </summary>
	public class TransformBillboardable : MonoBehaviour
	{
		public Camera targetCamera;

		public bool reverse;

		private void LateUpdate()
		{
			Camera cam = this.targetCamera != null ? this.targetCamera : Camera.main;
			if (cam == null)
			{
				return;
			}
			Quaternion rotation = cam.transform.rotation;
			if (this.reverse)
			{
				rotation = rotation * Quaternion.Euler(0f, 180f, 0f);
			}
			this.transform.rotation = rotation;
		}
	}
}
