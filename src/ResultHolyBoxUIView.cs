/*
 * Snaps the result box animation to its end state, hiding box and flashes and showing the item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ResultHolyBoxUIView : MonoBehaviour
	{
		[SerializeField]
		GameObject goBox;
		[SerializeField]
		GameObject goFlash;
		[SerializeField]
		GameObject goFlash00;
		[SerializeField]
		Animator animator;
		[SerializeField]
		Transform trnItem;
		[SerializeField]
		CanvasGroup cgItem;

		/// <summary>
		/// Stops the animator first so it cannot overwrite the final scale and alpha set below.
		/// </summary>
		public void FinishAnimation()
		{
			animator.enabled = false;
			goBox.SetActive(false);
			goFlash.SetActive(false);
			goFlash00.SetActive(false);
			trnItem.gameObject.SetActive(true);
			trnItem.localScale = new Vector2(1f, 1f);
			cgItem.alpha = 1f;
		}
	}
}
