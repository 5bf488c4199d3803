using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One star chest on the quest map: closed or opened art, the glow of a chest that can be
	/// opened, and the tap callback.
	/// </summary>
	public class QuestMapTreasureUIView : MonoBehaviour
	{
		[SerializeField]
		private Button button;
		[SerializeField]
		private GameObject closedImage;
		[SerializeField]
		private GameObject openedImage;
		[SerializeField]
		private GameObject canOpenEffect;

		private Action callback;

		private void Awake()
		{
			this.button.onClick.AddListener(this.OnTap);
		}

		/// <summary>
		/// Sets what a tap does; it replaces the earlier callback.
		/// </summary>
		public void SetCallBack(Action _callback)
		{
			this.callback = _callback;
		}

		/// <summary>
		/// Shows or hides the glow of a chest whose stars are reached.
		/// </summary>
		public void SetTresureBoxEffect(bool _isEnable)
		{
			this.canOpenEffect.SetActive(_isEnable);
		}

		/// <summary>
		/// Shows the chest opened or closed; an opened chest has no glow.
		/// </summary>
		public void ToOpend(bool _isOpened)
		{
			this.openedImage.SetActive(_isOpened);
			this.closedImage.SetActive(!_isOpened);
			if (_isOpened)
			{
				this.canOpenEffect.SetActive(false);
			}
		}

		private void OnTap()
		{
			if (this.callback != null)
			{
				this.callback();
			}
		}
	}
}
