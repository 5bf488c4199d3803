/*
 * Drives a grid-style item list on top of an InfiniteScroll, where each scroll entry is an
 * ItemsListGeneratorRow holding colCount (4) icons. Initialize stores a master list and copies it
 * into a working list. Sorting and the Select filters change only that working copy, so
 * InitializeList restores it. Generate tells the scroll how many rows exist, and each row pulls
 * its slice through GetsItem. Rows register themselves via AddRows, and clicks and per-icon
 * updates come back through CallOnClickIcon and CallOnPostUpdateItem to the public events.
 */
namespace Saga {
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class ItemsListGenerator : MonoBehaviour {
		public enum Order
		{
			ASC,
			DESC,
		}

		public enum OrderField
		{
			SEQUENCE_ID,
			RARITY,
			SORT_KEY,
		}

		[SerializeField] InfiniteScroll infiniteScroll;

		RectTransform rectTransform;
		List<ItemsListGeneratorRow> rowsList = new List<ItemsListGeneratorRow>();
		List<Item> __itemsMaster__;
		List<Item> items;
		int colCount = 4;
		bool isInitialized;
		/// <summary>
		/// Sort stores these so that the parameterless Sort reapplies the last choice. order starts
		/// as ASC, the enum's default value.
		/// </summary>
		OrderField orderField = OrderField.SORT_KEY;
		ItemsListGenerator.Order order;

		public event Action<ItemIcon> onClick;
		public event Action<ItemIcon, Item> onPostUpdateItem;

		public bool IsInitialized () {
			// True only after Initialize has run and more than one row has registered.
			return (this.isInitialized && this.rowsList.Count > 1);
		}

		public bool isDoneInitializeCoroutine() {
			return this.infiniteScroll.isDoneInitializeCoroutine;
		}

		public bool isNoItem() {
			return this.items.Count == 0;
		}

		public void Initialize(List<Item> _items = null) {
			this.rectTransform = this.transform as RectTransform;

			// With no list given, every held item whose amount is not zero is taken from the item
			// holder.
			if(_items == null) {
				_items = new List<Item>();
				foreach(KeyValuePair<int, Item> x in GameManager.Instance.itemHolder.Gets()) {
					//所持数0のアイテムはリストに入れない
					if(x.Value.amount != 0){
						_items.Add(x.Value);
					}
				}
			}

		 	this.SetMaster(_items);
			this.InitializeList();
		 
			this.isInitialized = true;
		}

		public void Generate() {
			if (this.isInitialized) {
			} else {
				this.Initialize();
			}

			// Initialize runs only on first use, so a later Generate keeps the current sort and
			// filters.
			this.StartCoroutine(GenerateCroutine());
		}

		IEnumerator GenerateCroutine() {
			// On a rebuild, the rows are reset and the scroll data is cleared before the scroll is
			// initialized again.
			if (this.infiniteScroll.isInitialized) {
				this.RowsInitialize();
				this.infiniteScroll.ResetData(); 
			}

			// The row count rounds up, so 10 items over 4 columns gives 3 rows.
			this.infiniteScroll.Initialize(
				Mathf.CeilToInt(this.items.Count / (float)this.colCount), 
				0, false);
			// Waits frame by frame for the scroll's own setup to finish before showing the list
			// from the top.
			while (! this.infiniteScroll.isDoneInitializeCoroutine) {
				yield return null;
			}

			this.infiniteScroll.ShowLatestItem(0, 1);
		}

		void RowsInitialize() {
			foreach (ItemsListGeneratorRow row in rowsList) {
				row.Initialize();
			}
		}
		
		void SetMaster(List<Item> _items)
		{
			this.__itemsMaster__ = _items;
		}

		public ItemIcon GetListItemByUniqueId(int _uniqueId) {
			ItemIcon target = null;
            foreach (ItemsListGeneratorRow row in this.rowsList) {
				// Inactive rows are skipped, and the first active row with a match wins.
				if(!row.gameObject.activeSelf) continue;
                target = row.GetItemByUniqueId(_uniqueId);
				if(target != null) break;
			}
			return target;
		}

		public ItemIcon GetListItemByItem(Item _item) {
			ItemIcon target = null;
            foreach (ItemsListGeneratorRow row in this.rowsList) {
				if(!row.gameObject.activeSelf) continue;
                target = row.GetItemByItem(_item);
				if(target != null) break;
			}
			return target;
		}

		public void AddRows(ItemsListGeneratorRow _row) {
			// Duplicate registrations are ignored, so each row is reset only once per rebuild.
			if (this.rowsList.IndexOf(_row) != -1)
			{
				return;
			}
			this.rowsList.Add(_row);
		}

		public int GetColumnCount()
		{
			return this.colCount;
		}

		public void CallOnClickIcon(ItemIcon _itemIcon)
		{
			// The button sound plays only when a handler is attached.
			if (this.onClick == null)
			{
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.onClick(_itemIcon);
		}

		public void CallOnPostUpdateItem(ItemIcon _icon, Item _item)
		{
			if (this.onPostUpdateItem == null)
			{
				return;
			}
			this.onPostUpdateItem(_icon, _item);
		}

		public List<Item> GetsItem(int _rowCount)
		{
			List<Item> dats = new List<Item>();
			// Returns the slice for one row. With 10 items, row 2 covers indices 8 to 11 and
			// yields just items 8 and 9, and a row past the end yields an empty list.
			int start = _rowCount * this.colCount;
			for(int i = start; i < (start + this.colCount); i++)
			{
				if(i < this.items.Count)
				{
					dats.Add(this.items[i]);
				}
			}
			return dats;
		}

		public ItemIcon GetFirstItemIcon(){
			if(items.Count <= 0) return null;

			return GetListItemByItem(items[0]);
		}

		public void ShowSortPopup(Transform _transform = null, Text _text = null){
		}

		public void InitializeList()
		{
			// Makes a fresh copy of the master, so sorting and filtering never touch the master
			// list and this call undoes them.
			this.items = new List<Item>(this.__itemsMaster__);
		}
		
        public void Sort(OrderField _orderField, Order _order) {
			this.orderField = _orderField;
			this.order = _order;

            switch (_orderField) {
			    case OrderField.SEQUENCE_ID:
				    if (_order == Order.ASC) {
					    this.OrderBySequentialIdAsc();
				    } else {
					    this.OrderBySequentialIdDesc();
				    }
				    break;

                case OrderField.RARITY:
				    if (_order == Order.ASC) {
					    this.OrderByStarAsc();
				    } else {
					    this.OrderByStarDesc();
				    }
				    break;
			    case OrderField.SORT_KEY:
				    if (_order == Order.ASC) {
					    this.OrderBySortKeyAsc();
				    } else {
					    this.OrderBySortKeyDesc();
				    }
				    break;
            }
		}

		public void SortWithGenerate (OrderField _orderField, Order _order) {
			this.Sort(_orderField, _order);
			this.Generate();
		}
		
		public void Sort () {
			this.Sort(this.orderField, this.order);
		}

		/// <summary>
		/// The sort-key orders use this id comparison as a tie-breaker, which fixes the order of
		/// items with equal sort values.
		/// </summary>
		int OrderByCommon (Item _itemA, Item _itemB) {
			return _itemA.id - _itemB.id;
		}
		
		public void OrderByStarDesc() {
			this.items.Sort((Item a, Item b)=>{ 
				return b.star - a.star;
			});
		}
		
		public void OrderByStarAsc() {
			this.items.Sort((Item a, Item b)=>{
				return a.star - b.star;
			});
		}
		
		public void OrderBySequentialIdDesc() {
			this.items.Sort((Item a, Item b)=>{ 
				return b.id - a.id;
			});
		}
		
		public void OrderBySequentialIdAsc() {
			this.items.Sort((Item a, Item b)=>{ 
				return a.id - b.id;
			});
		}

		public void OrderBySortKeyDesc() {
			this.items.Sort((Item a, Item b)=>{ 
				int result = b.sort - a.sort;
				if (result == 0) {
					result = OrderByCommon(b, a);
				}
				return result;
			});
		}
		
		public void OrderBySortKeyAsc() {
			this.items.Sort((Item a, Item b)=>{ 
				int result = a.sort - b.sort;
				if (result == 0) {
					result = OrderByCommon(a, b);
				}
				return result;
			});
		}
		
		/// <summary>
		/// Each Select method keeps one category and removes the rest from the working list. The
		/// removed items come back only through InitializeList.
		/// </summary>
		public void SelectSoulCrystal() {
			this.items.RemoveAll((Item x) => {
				return !(x.category == ItemConst.Category.SOUL);	
			});
		}

		public void SelectOrb() {
			this.items.RemoveAll((Item x) => {
				return !(x.category == ItemConst.Category.ORB_AND_CORE);	
			});
		}
		
		public void SelectOrbFragment() {
			this.items.RemoveAll((Item x) => {
				return !(x.category == ItemConst.Category.ORB_AND_CORE_FRAGMENT);
			});
		}
		
		public void SelectItem() {
			this.items.RemoveAll((Item x) => {
				return !(x.category == ItemConst.Category.CONSUMPTION);	
			});
		}

		public Transform GetScrollContens () {
			return this.infiniteScroll.transform;
		}

		public void ResetData () {
			this.infiniteScroll.ResetData();
		}

		public void UpdateItems () {
			// The row count is recomputed first, so a list shortened by filtering stops at the
			// right row before the rows refresh.
			this.infiniteScroll.SetMax(Mathf.CeilToInt(this.items.Count / (float)this.colCount));
			this.infiniteScroll.UpdateItems();
		}
	}
}
