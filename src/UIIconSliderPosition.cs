/*
 * Marks a slider position as current by showing its on image and hiding its off image, or the
 * reverse.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class UIIconSliderPosition : MonoBehaviour 
	{
		[SerializeField] GameObject imgOn;
		[SerializeField] GameObject imgOff;
		
		public void SetActive(bool _bool)
		{
			imgOn.SetActive(_bool);
			imgOff.SetActive(!_bool);
		}
	}
}
