/*
 * Drives the raid result popup. The list generator builds rows from the results, then a coroutine
 * reveals them one at a time: it scrolls to each row, plays its panel and reward animations, and
 * waits until they end or the player skips. The skip flag is shared by the reveal loop, Skip and
 * ShowSingleItemCoroutine, each of which sets it to end the current wait. The closing controls
 * come back only after the last row, and only then does Hide work and the level-up, feature and
 * shop popups appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class RaidResultPopupUIView : MonoBehaviour
	{
		/************************************/
		/// SerializeField
		/// 
		[SerializeField] protected RaidResultListGenerator generator;
		[SerializeField] protected GameObject goButton;
		[SerializeField] protected CanvasGroup canvasGroup;

		/************************************/
		/// Private Property
		/// 
		RaidResultPopup popup;
		QuestMapMain main;
		GameObject closeButton;
		Button closeMask;

		List<RaidResultUIView> view = new List<RaidResultUIView>();
		IEnumerator currentCoroutine;
		/// <summary>
		/// Set by Skip or by the end of a row's animation. The reveal loop polls it and clears it
		/// before moving to the next row.
		/// </summary>
		bool skip = true;
		bool finishAnimation = false;

		public bool IsFinishAnimation()
		{
			return finishAnimation;
		}

		/************************************/
		/// Public Method
		/// 
		public void Show(List<RaidResult> _data, RaidResultPopup _popup, QuestMapMain _main, GameObject _closeButton, Button _closeMask)
		{
			popup = _popup;
			finishAnimation = false;
			main = _main;
			closeButton = _closeButton;
			closeMask = _closeMask;
			skip = false;

			generator.Initialize(_data);
			generator.Generate();

			// Closing stays blocked until the reveal finishes, and ShowCoroutine restores both
			// controls.
			closeButton.SetActive(false);
			closeMask.enabled = false;

			StartCoroutine(ShowCoroutine());
		}

		IEnumerator ShowCoroutine()
		{
			while(!generator.isDoneInitializeCoroutine())
			{
				yield return null;
			}

			this.view = new List<RaidResultUIView>();

			List<RectTransform> items = generator.GetItemList();
			for (int i = 0, max = items.Count; i < max; i++)
			{
				RaidResultUIView view = items[i].GetComponent<RaidResultUIView>();
				if (view != null)
				{
					this.view.Add(view);
				}
			}

			canvasGroup.blocksRaycasts = false;
			skip = false;

			int dataCount = generator.GetDataCount();
			int lastItem = dataCount - 1;
			int viewCount = this.view.Count;
			// Each scroll stops 10 units short of the row, except the last, which uses 0. The last
			// row also starts with skip set, so its reward animation jumps straight to its end.
			int offset = -10;
			for (var i = 0; i < dataCount; ++i)
			{
				// Rows are recycled, so the data index wraps onto the built views; with 3 views,
				// result 4 is drawn by view 1.
				int viewIndex = i % viewCount;
				RaidResultUIView currentView = this.view[viewIndex];
				currentView.ManualUpdateItem(i, true);
				currentView.StartPanelAnimation();

				// 最後の項目の場合、個別の演出をスキップする
				if (i >= lastItem)
				{
					skip = true;
					offset = 0;
				}
				yield return StartCoroutine(generator.AnimateScrollToItem(i, offset));

				// スキップされていない場合は先に演出を再生する
				if (!skip)
				{
					currentCoroutine = ShowSingleItemCoroutine(currentView);
					StartCoroutine(currentCoroutine);
					while (!skip)
					{
						yield return null;
					}
					currentCoroutine = null;
				}

				// スキップされた場合、演出を消化する
				if (skip)
				{
					// Any reward animation still running is jumped to its end state, whether the
					// player skipped it or the last-row rule did.
					if (currentView.waitAnimation)
					{
						currentView.SkipAnimation();
					}
					skip = false;
				}
			}

			skip = false;
			canvasGroup.blocksRaycasts = true;
			closeButton.SetActive(true);
			closeMask.enabled = true;
			goButton.SetActive(false);
			finishAnimation = true;

			// レベルアップと機能解放のダイアログ表示
			bool isLevelup = main.CheckAndShowPlayerLevelup();
			if(isLevelup) main.CheckUnlockFeature();

			if(Singleton<Quest>.Instance.isOpendShop)
			{
				GameObject UIRoot = GameObject.Find("UIRoot/UIPopupRoot");
				if(UIRoot == null) UIRoot = GameObject.Find("UIRoot");

				if(UIRoot != null)
				{
					PopupManager.Instance.AddImmediately( () =>
						{
							RandomShopOpenPopup popup = RandomShopOpenPopup.Show(Singleton<Quest>.Instance.opendShopId);
							popup.transform.SetParent(UIRoot.transform, false);
							return popup.gameObject;
						});
				}
			}
		}

		public void Hide()
		{
			if (IsFinishAnimation())
			{
				popup.BaseHide();
			}
		}

		public void Skip()
		{
			if (!IsFinishAnimation())
			{
				skip = true;
				if (currentCoroutine != null)
				{
					// Stops only the wait-and-start wrapper. The row's own reward animation is
					// finished by the reveal loop once it sees the flag.
					StopCoroutine(currentCoroutine);
					currentCoroutine = null;
				}
			}
		}

		IEnumerator ShowSingleItemCoroutine(RaidResultUIView _view)
		{
			yield return new WaitForSeconds(0.4f);
			_view.StartAnimation();
			while (_view.waitAnimation)
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.4f);
			skip = true;
		}
	}
}
