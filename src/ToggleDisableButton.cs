using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// A button with an enabled and a disabled look: SetActive(true) shows the enabled one and
	/// makes the button tappable, SetActive(false) the disabled one.
	/// </summary>
	public class ToggleDisableButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject enableObject;

		[SerializeField]
		private GameObject disableObject;

		[SerializeField]
		private Button button;

		public void SetActive(bool _active)
		{
			this.enableObject.SetActive(_active);
			this.disableObject.SetActive(!_active);
			this.button.interactable = _active;
		}
	}
}
