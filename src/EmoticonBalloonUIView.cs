/*
 * Shows one emoticon inside a balloon with a short pop-in, a hold and a fade-out, then hides the
 * balloon and destroys the emoticon. AddEmoticon stops any running animation and destroys the
 * previous emoticon before adopting the new one, so only one is shown at a time. ShowEmoticon is
 * the coroutine that AddEmoticon restarts by name, and the two share the emoticon and image
 * fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class EmoticonBalloonUIView : MonoBehaviour
	{
		private EmoticonUIView emoticon;

		private Image emoticonImage;

		private Image balloonImage;

		/// <summary>
		/// Passing null only clears the balloon: the current emoticon is destroyed and the balloon
		/// stays inactive.
		/// </summary>
		public void AddEmoticon(EmoticonUIView _view)
		{
			// Stopping by string affects only coroutines started by string, which is how
			// ShowEmoticon is started below.
			base.StopCoroutine("ShowEmoticon");
			base.gameObject.SetActive(false);
			if (emoticon != null)
			{
				Object.Destroy(emoticon.gameObject);
				emoticon = null;
			}
			if (_view != null)
			{
				emoticon = _view;
				base.gameObject.SetActive(true);
				emoticonImage = emoticon.GetComponent<Image>();
				emoticonImage.color = new Color(1f, 1f, 1f, 0f);
				balloonImage = base.gameObject.GetComponent<Image>();
				balloonImage.color = new Color(1f, 1f, 1f, 0f);
				// Zero alpha and zero scale let the coroutine grow and fade the balloon in from
				// nothing.
				base.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
				_view.ImageRectTransform.SetParent(base.gameObject.transform, false);
				_view.ImageRectTransform.anchoredPosition = new Vector2(0f, 10f);
				_view.ImageRectTransform.eulerAngles = new Vector3(0f, 0f, 0f);
				base.StartCoroutine("ShowEmoticon");
			}
		}

		/// <summary>
		/// Steps are per frame, not per second: each frame adds 0.2 alpha and 0.2 scale. At 60
		/// frames per second the 0.1 s grow phase runs about 6 frames and reaches the 1.2 cap, the
		/// next phase shrinks the balloon back to 1, it then holds for 1.5 s and fades out over 0.3
		/// s.
		/// </summary>
		private IEnumerator ShowEmoticon()
		{
			float startTime = Time.time;
			Color alpha = new Color(0f, 0f, 0f, 0.2f);
			Vector3 scale = new Vector3(0.2f, 0.2f, 0.2f);
			while (Time.time - startTime < 0.1f)
			{
				emoticonImage.color += alpha;
				balloonImage.color += alpha;
				if (emoticonImage.color.a > 1f)
				{
					emoticonImage.color = new Color(1f, 1f, 1f, 1f);
					balloonImage.color = new Color(1f, 1f, 1f, 1f);
				}
				base.gameObject.transform.localScale += scale;
				if (base.gameObject.transform.localScale.x > 1.2f)
				{
					base.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				}
				yield return null;
			}
			startTime = Time.time;
			while (Time.time - startTime < 0.1f)
			{
				emoticonImage.color = new Color(1f, 1f, 1f, 1f);
				balloonImage.color = new Color(1f, 1f, 1f, 1f);
				base.gameObject.transform.localScale -= scale;
				if (base.gameObject.transform.localScale.x < 1f)
				{
					base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				yield return null;
			}
			yield return new WaitForSeconds(1.5f);
			startTime = Time.time;
			while (Time.time - startTime < 0.3f)
			{
				emoticonImage.color -= alpha;
				balloonImage.color -= alpha;
				if (emoticonImage.color.a < 0f)
				{
					emoticonImage.color = new Color(1f, 1f, 1f, 0f);
					balloonImage.color = new Color(1f, 1f, 1f, 0f);
				}
				yield return null;
			}
			base.gameObject.SetActive(false);
			if (emoticon != null)
			{
				Object.Destroy(emoticon.gameObject);
				emoticon = null;
			}
		}
	}
}
