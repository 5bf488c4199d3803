using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Item list of the inventory scene for one tab. Tapping an item opens its sell popup, and a
	/// sale rebuilds the list.
	/// </summary>
	public class InventoryUIView : MonoBehaviour
	{
		/// <summary>
		/// Tabs of the inventory.
		/// </summary>
		public enum TYPE
		{
			SOUL_CRYSTAL,
			ORB,
			ORB_FRAGMENT,
			ITEM,
		}

		[SerializeField] private ItemsListGenerator listGenerator;
		[SerializeField] private GameObject goNoItem;
		[SerializeField] private Transform uiRoot;

		private TYPE type;
		private bool isBound;

		/// <summary>
		/// Parent of the popups opened from this view.
		/// </summary>
		public Transform UIRoot
		{
			get { return this.uiRoot; }
		}

		/// <summary>
		/// Shows the held items of the tab _type.
		/// </summary>
		public void Initialize(TYPE _type)
		{
			this.type = _type;

			if (!this.isBound)
			{
				this.isBound = true;
				this.listGenerator.onClick += this.OnClickItem;
			}

			this.UpdateItemData();
		}

		/// <summary>
		/// Rebuilds the list from the item holder, for example after a sale.
		/// </summary>
		public void UpdateItemData()
		{
			this.listGenerator.Initialize();
			switch (this.type)
			{
				case TYPE.SOUL_CRYSTAL:
					this.listGenerator.SelectSoulCrystal();
					break;
				case TYPE.ORB:
					this.listGenerator.SelectOrb();
					break;
				case TYPE.ORB_FRAGMENT:
					this.listGenerator.SelectOrbFragment();
					break;
				case TYPE.ITEM:
					this.listGenerator.SelectItem();
					break;
			}
			this.listGenerator.Sort(ItemsListGenerator.OrderField.SORT_KEY, ItemsListGenerator.Order.ASC);
			this.goNoItem.SetActive(this.listGenerator.isNoItem());
			this.listGenerator.Generate();
		}

		private void OnClickItem(ItemIcon _icon)
		{
			if (_icon.item == null)
			{
				return;
			}

			InventoryDetailPopup popup = InventoryDetailPopup.Show();
			popup.SetContents(GameManager.Instance.itemHolder.Get(_icon.item.id), this);
			popup.transform.SetParent(this.uiRoot, false);
		}
	}
}
