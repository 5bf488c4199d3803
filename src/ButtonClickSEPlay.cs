/*
 * Plays the SEId sound effect through SoundPlayer whenever the Button on the same object is
 * clicked, passing target when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	class ButtonClickSEPlay : MonoBehaviour
	{
		[SerializeField]
		public SoundPlayer.SE SEId;

		[SerializeField]
		public GameObject target;

		private Button button;

		private void Awake()
		{
			this.button = this.GetComponent<Button>();
			this.AddSoundListener();
		}

		/// <summary>
		/// Each call adds another listener; if the object has no Button, nothing is added.
		/// </summary>
		public void AddSoundListener()
		{
			if (this.button == null)
			{
				return;
			}

			this.button.onClick.AddListener(() =>
			{
				if (this.target != null)
				{
					SoundPlayer.Instance.PlaySE(this.SEId, this.target);
				}
				else
				{
					SoundPlayer.Instance.PlaySE(this.SEId, null);
				}
			});
		}
	}
}
