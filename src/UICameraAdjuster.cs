/*
 * Sets the render camera's orthographic size once, scaling the configured size by the ratio of
 * this rect's height to the canvas reference height.
 */
namespace Saga {
	using UnityEngine;
	using UnityEngine.UI;

	public class UICameraAdjuster : MonoBehaviour {
		public RectTransform rectTransform;
		public CanvasScaler canvasScaler;
		public Camera renderCamera;
		public float orthographicSize = 5.0f;

		void Update () {
			var cameraHeight = this.orthographicSize * 2;
			var heightRate = this.rectTransform.rect.height / this.canvasScaler.referenceResolution.y;
			// For example, size 5, rect height 1280 and reference height 960 give 10 * 1.333 / 2,
			// about 6.67.
			this.renderCamera.orthographicSize = cameraHeight * heightRate / 2;

			// Disabling itself stops Update after this first frame.
			enabled = false;
		}
	}
}
