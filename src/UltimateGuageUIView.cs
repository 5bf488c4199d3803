/*
 * Shows the ultimate gauge as two fill images with a moving line, or swaps them for a character
 * image. AddUltimateGuage sets the fill and tracks isMax, which ChangeImage reads to decide which
 * max effects to restore. The button is clickable only while full.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class UltimateGuageUIView : MonoBehaviour
	{

		public Image guageImage1;
		public Image guageImage2;
		public GameObject effects;
		public GameObject guageLine;
		public GameObject charaImage;
		public GameObject maxEffect1;
		public GameObject maxEffect2;
		bool isMax = false;
		Button button;

		public NotifyHandler notify { get; private set; }


		public void Start()
		{
			notify = new NotifyHandler();
			guageImage1.fillAmount = 0;
			guageImage2.fillAmount = 0;
			button = GetComponent<Button>();
			button.enabled = false;
		}

		public void Dispose()
		{
			notify.Dispose();
			notify = null;
		}

		void Update()
		{
		}

		/// <summary>
		/// Toggles between the character image and the gauge. When the gauge is full, the max
		/// effects follow the gauge's visibility.
		/// </summary>
		public void ChangeImage()
		{
			if (charaImage.activeSelf == false)
			{
				charaImage.SetActive(true);
				if (isMax)
				{
					SetMaxEffect(false);
					guageImage1.gameObject.SetActive(false);
					guageImage2.gameObject.SetActive(false);
                    effects.gameObject.SetActive(false);
					guageLine.gameObject.SetActive(false);
				}
			}
			else
			{
				guageImage1.gameObject.SetActive(true);
				guageImage2.gameObject.SetActive(true);
                effects.gameObject.SetActive(true);
				guageLine.gameObject.SetActive(true);
				charaImage.SetActive(false);
				if (isMax)
				{
					SetMaxEffect(true);
				}
			}
		}

		public void AddUltimateGuage(int _max, int _current)
		{
			float amount = (float)_current / (float)_max;
			guageImage1.fillAmount = amount;
			guageImage2.fillAmount = amount;
			// The line's y runs from -73 (empty) to 73 (full); for example, 30 of 60 gives 0.5 and
			// y 0.
			guageLine.transform.localPosition = new Vector3(0f, 146f * amount - 146f / 2, 0f);
			if (_max == _current)
			{
				if (charaImage.activeSelf == false)
				{
					SetMaxEffect(true);
					guageLine.gameObject.SetActive(false);
				}
				else
				{
					guageImage1.gameObject.SetActive(false);
					guageImage2.gameObject.SetActive(false);
					guageLine.gameObject.SetActive(true);
				}
                // The sound plays on every call that reports a full gauge.
                SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_OK);
			}
			else if(_current == 0)
			{
				// Max effects are turned off only at 0; a nonzero value below max leaves them as
				// they were.
				SetMaxEffect(false);
			}
			isMax = _max == _current;
			button.enabled = isMax;

		}

		private void SetMaxEffect(bool _isEnable)
		{
			maxEffect1.SetActive(_isEnable);
			maxEffect2.SetActive(_isEnable);
		}
	}
}
