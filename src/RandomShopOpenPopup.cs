/*
 * Shop-appearance notice, 520 by 390, built on the named PopupRoot prefab. SetContents blocks
 * closing and starts a coroutine that waits until the shop text file is loaded and initializes the
 * view. After one more second the coroutine allows closing again.
 */
using System.Collections;
using UnityEngine;

namespace Saga
{
	public class RandomShopOpenPopup : Popup
	{
		private const string TEXT_FILE_NAME = "shop";
		private RandomShopOpenUIView view;
		private bool isReady = true;

		public static RandomShopOpenPopup Show(int _shopId)
		{
			var popup = Popup.Create(520f, 390f,
				(_gameObject) => { return _gameObject.AddComponent<RandomShopOpenPopup>(); },
				"UI/PopupRoot") as RandomShopOpenPopup;
			popup.SetContents(_shopId);
			return popup;
		}

		private void SetContents(int _shopId)
		{
			isReady = false;
			var obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/RandomShopOpen"));
			obj.transform.SetParent(contents.transform, false);
			view = obj.GetComponent<RandomShopOpenUIView>();
			
			StartCoroutine(this.InitializeCoroutine(_shopId));
		}
		
		private IEnumerator InitializeCoroutine(int _shopId)
		{
			I18n.Instance.Load(TEXT_FILE_NAME);
			while (!I18n.Instance.IsLoaded(TEXT_FILE_NAME)) { yield return null; }
			
			view.Initialize(_shopId, this);

			yield return new WaitForSeconds(1f);
			
			isReady = true;
		}

		public void BaseHide()
		{
			Hide();
		}
		
		protected override void Hide()
		{
			// While isReady is false, every close request from the mask, close button, back key or
			// BaseHide is dropped, not queued.
			if (!isReady)
				return;
			
			base.Hide();
		}
	}
}
