/*
 * Builds the gem shop's scrolling list of product panels and runs purchases from it. SetUpGemShop
 * waits for the "purchase" and "gacha" text tables, then creates or resets a GemShop and polls
 * until its initialization finishes. It then shows either the unavailable message or the panels.
 * Each panel opens a confirmation popup whose purchase action is Buy, which polls the purchase and
 * then reruns the whole setup so the list is rebuilt. gemShop is shared by these coroutines and
 * disposed with the component.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace Saga
{
    public class UIGemShop : MonoBehaviour
    {
		[SerializeField] private RectTransform scrollArea;
		[SerializeField] private Transform scrollObjectTrans;
		[SerializeField] private GameObject unavailableMessage;
		[SerializeField] private GameObject goPanelBase;

		private GemShopPopup gemShopPopup;
		private GemShop gemShop;

		public Transform uiRoot;

		public void Initialize()
		{
			gemShopPopup = base.transform.GetComponentInParent<GemShopPopup>();
			StartCoroutine(SetUpGemShop());
		}

		public void OnDestroy()
		{
			if(gemShop != null)
			{
				gemShop.Dispose();
			}
		}

		private IEnumerator SetUpGemShop()
		{
			LoadingManager.Instance.ShowLoading(1f);

			I18n.Instance.Load("purchase");

			if(!I18n.Instance.IsLoaded("gacha"))
			{
				I18n.Instance.Load("gacha");
			}

			// Yields one frame per check until both tables report loaded.
			while(!I18n.Instance.IsLoaded("purchase") || !I18n.Instance.IsLoaded("gacha"))
			{
				yield return null;
			}

			// On later runs, such as after a purchase, the existing GemShop is reset instead of
			// replaced.
			if(gemShop == null)
			{
				gemShop = new GemShop();
			}
			else
			{
				gemShop.Reset();
			}

			gemShop.Initilize();

			while(!gemShop.initilized)
			{
				yield return null;
			}

			if(GemShop.PURCHASE_RESULT.UNAVAILABLE == gemShop.initResult)
			{
				unavailableMessage.SetActive(true);
			}
			else
			{
				SetUpPanels();
			}

			LoadingManager.Instance.HideLoading();
		}

		public void SetUpPanels()
		{
			foreach(Transform chlidTrans in scrollObjectTrans)
			{
				Destroy(chlidTrans.gameObject);
			}

			// Destroy takes effect only at the end of the frame, so detaching keeps the old panels
			// out of the child list the new ones join.
			scrollObjectTrans.DetachChildren();

			// Panels appear in ascending SortNo order.
			var sortedProducts = gemShop.GetGemData().OrderBy(x => x.Value.SortNo);

			foreach(var pair in sortedProducts)
			{
				var data = pair.Value;
				GameObject goPanel = GameObject.Instantiate(goPanelBase);
				UIGemShopPanel panel = goPanel.GetComponent<UIGemShopPanel>();

				if(panel != null)
				{
					BillingProduct product = null;
					// Items with no ProductId, or with no matching store product, get a null
					// product.
					if(!string.IsNullOrEmpty(data.ProductId) && gemShop.GetProductList().ContainsKey(data.ProductId))
					{
						product = gemShop.GetProductList()[data.ProductId];
					}
					panel.InitializeWithParams(data, product);
					panel.SetCallBack(() =>
					{
						SoundPlayer.Instance.PlayButtonOK();
						var confirmPopup = PurchaseConfirmPopup.Show(700f, 500f);
						// Passing false for worldPositionStays lays the popup out in uiRoot's
						// local space.
						confirmPopup.transform.SetParent(this.uiRoot, false);
						confirmPopup.SetContents(data, Buy);
					});
				}

				// Each clone is activated and parented even when it lacks a UIGemShopPanel.
				goPanel.SetActive(true);
				goPanel.transform.SetParent(scrollObjectTrans, false);
			}

			ScrollRect scrollRect = this.scrollArea.GetComponent<ScrollRect>();
			if(scrollRect != null)
			{
				// A value of 1 is the top, so every rebuild starts scrolled to the top.
				scrollRect.verticalNormalizedPosition = 1f;
			}
		}

		void Buy(string _productId)
		{
			StartCoroutine(BuyProgress(_productId));
		}

		IEnumerator BuyProgress(string _productId)
		{
			LoadingManager.Instance.ShowLoading(1f);

			gemShop.Purchase(_productId);

			while(!gemShop.purchaced)
			{
				yield return null;
			}

			// Only state 1 shows the thank-you message; the shop is rebuilt in every case.
			if(gemShop.state == 1)
			{
				MessageBox.Show(I18n.Instance.t("thank_you_purchase", string.Empty));
			}

			// The nested setup shows and hides its own loading indicator before this outer
			// HideLoading runs.
			yield return StartCoroutine(SetUpGemShop());

			LoadingManager.Instance.HideLoading();
		}

		public void ShowTokushoho()
		{
			SoundPlayer.Instance.PlayButtonOK();
			MessageBox.Show(I18n.Instance.t("tokushoho", "gacha"), null, null, TextAnchor.UpperLeft, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.LARGE);
		}

		public void ShowShikinho()
		{
			// Reads from the "gacha" table, which SetUpGemShop loads if needed.
			MessageBox.Show(I18n.Instance.t("shikinho", "gacha"), null, null, TextAnchor.UpperLeft, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.LARGE);
		}
    }
}
