/*
 * Shows a sell dialog for one inventory item. Show fills in the icon, name, owned count and unit
 * price. The minus, plus and max buttons move a sell count, and OnSell sends that count to the
 * server. The reply arrives through the packet handler registered in Awake, which shows a sold
 * notice, unregisters the handler, hides the owning popup and tells the inventory view to refresh.
 * Show must run before the buttons, because they read the item and view it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Saga
{
	public class InventoryDetailPopupUIView : MonoBehaviour
	{
		public const float ICON_SCALE = 0.8f;

		[SerializeField] private Transform trnIcon = null;
		[SerializeField] private Transform trnIconToken = null;
		[SerializeField] private Transform trnIconTokenTotal = null;
		[SerializeField] private Text textName = null;
		[SerializeField] private Text textAmount = null;
		[SerializeField] private Text textPrice = null;
		[SerializeField] private Text textTotalPrice = null;
		[SerializeField] private Text textSellNum = null;
		private Item item;
		private InventoryUIView view;
		private InventoryDetailPopup popup;
		/// <summary>
		/// Count to sell. Show resets it to 1 for each item, minus stops at 1 and plus stops at
		/// item.amount. OnMax copies item.amount as it is, and OnSell sends only while the count is
		/// above zero.
		/// </summary>
		private int sellAmount = 1;
		
		private SessionBase.EventHandler packetDispatchHandler;

		void Awake ()
		{
			// The handler is registered in Awake and removed when a sell result arrives or the
			// popup is destroyed.
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
		}

		public void Show (Item _item, InventoryUIView _view, InventoryDetailPopup _popup)
		{
			item = _item;
			view = _view;
			popup = _popup;
			sellAmount = 1;

			// Children left from an earlier Show are destroyed first, so each slot ends up holding
			// only this item's icons. Destroy takes effect at the end of the frame, after the new
			// icons are parented.
			foreach(Transform child in trnIcon) {
				GameObject.Destroy(child.gameObject);
			}
			foreach(Transform child in trnIconToken) {
				GameObject.Destroy(child.gameObject);
			}
			foreach(Transform child in trnIconTokenTotal) {
				GameObject.Destroy(child.gameObject);
			}

			GameObject objIcon = null;
			ItemIcon icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.FRAME, true);
			objIcon = icon.gameObject;
			objIcon.transform.SetParent(trnIcon, false);

			textName.text = item.itemName;
			textAmount.text = string.Format(I18n.Instance.t("have_amount"), item.amount);
			// Soul items are priced by their token conversion amount and every other category by
			// sellPrice. SetTotalNum uses the same split for the total.
			textPrice.text = item.category == ItemConst.Category.SOUL ? item.convertTokenAmount.ToString() : item.sellPrice.ToString();
			ItemIcon icT = null;
			ItemIcon icTT = null;
            // Two token icons are built because the unit price slot and the total slot each need
            // their own instance. The soul case looks up the medal entry by name to get its id.
            if (item.category == ItemConst.Category.SOUL)
            {
                var m = GameManager.Instance.master.ShopMaster.Data.GetMedalDataByName("TOKEN_ID_SOUL_MEDAL");
                icT = ItemHelper.CreateIcon(5, m.medalId, 0, ItemIcon.DefineParts.NONE, false, null);
                icTT = ItemHelper.CreateIcon(5, m.medalId, 0, ItemIcon.DefineParts.NONE, false, null);
            }
            else
            {
                icT = ItemHelper.CreateIcon(1, 0, 0, ItemIcon.DefineParts.NONE, false, null);
                icTT = ItemHelper.CreateIcon(1, 0, 0, ItemIcon.DefineParts.NONE, false, null);
            }
			
			icT.transform.SetParent(trnIconToken, false);
			icTT.transform.SetParent(trnIconTokenTotal, false);

			SetTotalNum();
		}

		private void SetTotalNum()
		{
			// Example: selling 3 of 10 at a price of 50 shows "3/10" and a total of 150.
			textSellNum.text = sellAmount + "/" + item.amount;
			textTotalPrice.text = item.category == ItemConst.Category.SOUL ? (sellAmount * item.convertTokenAmount).ToString() : (sellAmount * item.sellPrice).ToString();
		}

		public void OnMinus()
		{
			SoundPlayer.Instance.PlayButtonOK ();
			if (sellAmount > 1) {
				sellAmount--;
				SetTotalNum();
			}
		}

		public void OnPlus()
		{
			SoundPlayer.Instance.PlayButtonOK ();
			// Plus stops at the owned amount, so the total never exceeds the price of the whole
			// stack.
			if (sellAmount < item.amount) {
				sellAmount++;
				SetTotalNum();
			}
		}

		public void OnMax()
		{
			SoundPlayer.Instance.PlayButtonOK ();
			sellAmount = item.amount;
			SetTotalNum();
		}

		public void OnSell()
		{
			SoundPlayer.Instance.PlayButtonOK ();
			if (0 < sellAmount) {
				SendSubmitSell ();
			}
		}

		private void SendSubmitSell()
		{
			// The loading overlay stays up until ReceiveSellResult hides it.
			LoadingManager.Instance.ShowLoading (1.0f);
			Network.Instance.GameServer.Send2 (PacketMessage.Create (503, new Dictionary<string, object>(){
				{ "item_id", item.id },
				{ "amount", sellAmount }
			}));
		}

		[PacketDispatch(503)]
		public PacketResult ReceiveSellResult(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading ();
			RecommendPopup popup = RecommendPopup.Show(600f, 350f);
			popup.SetContents (RecommendPopup.Type.SOLD, null);
			popup.SetTransformParent(view.UIRoot);

			// Dispose runs before the popup is hidden, so no further sell reply reaches this view.
			// OnDestroy calls it again later.
			Dispose ();
			this.popup.BaseHide ();
			view.UpdateItemData ();
			return PacketResult.SUCCESS;
		}

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		}

		void OnDestroy()
		{
			Dispose ();
		}
	}
}
