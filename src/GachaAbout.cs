/*
 * A panel that hides itself on Awake; Show and Hide toggle its GameObject.
 */
using UnityEngine;

namespace Saga
{
	public class GachaAbout : MonoBehaviour
	{
		private void Awake()
		{
			Hide();
		}
		
		public void Show()
		{
			gameObject.SetActive(true);
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
