/*
 * Feeds ShopData entries to an InfiniteScroll, one per entry, keeping a master list and a working
 * copy. Generate rebuilds the scroll and sets isGenerateFinished once the view is shown from the
 * top. Initialize clears that flag, so callers can wait on it. Role and cheer button presses are
 * relayed to the onClickRole and onClickCheer events, and nothing happens when no handler is
 * attached.
 */
namespace Saga {
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class ShopListGenerator : MonoBehaviour {
		public enum Order
		{
			ASC,
			DESC,
		}

		public enum OrderField
		{
			TOTAL_POWER,
			ROLE,
			TODAY_EXP,
			LOGIN_AT,
		}

		[SerializeField] InfiniteScroll infiniteScroll;
		
		List<ShopData> __master__;
		List<ShopData> datas;
		bool isInitialized;
		public bool isGenerateFinished = false;

		public event Action<ShopData> onClickRole;
		public event Action<ShopData> onClickCheer;

		public bool isDoneInitializeCoroutine() {
			return this.infiniteScroll.isDoneInitializeCoroutine;
		}

		public float OffsetScrollParam 
		{
			get {
				// Exposes the scroll's ItemScale unchanged.
				return infiniteScroll.ItemScale;
			}
		}

		public void Initialize(List<ShopData> _datas) {
		 	this.SetMaster(_datas);
			this.InitializeList();

			isInitialized = true;
			isGenerateFinished = false;
		}

		public void Generate() {
			this.StartCoroutine(GenerateCroutine());
		}

		IEnumerator GenerateCroutine() {
			if (this.infiniteScroll.isInitialized) {
				this.infiniteScroll.ResetData(); 
			}
			
			this.infiniteScroll.Initialize(
				this.datas.Count, 
				0, 
				true);
			while (! this.infiniteScroll.isDoneInitializeCoroutine) {
				yield return null;
			}

			this.infiniteScroll.ShowLatestItem(0, 1); /* 上から順番に表示 */

			isGenerateFinished = true;
		}
		
		public void SetMaster(List<ShopData> _datas)
		{
			this.__master__ = _datas;
		}

		public void CallOnButtonRole(ShopData _data)
		{
			if (this.onClickRole == null)
			{
				return;
			}
			this.onClickRole(_data);
		}

		public void CallOnButtonCheer(ShopData _data)
		{
			if (this.onClickCheer == null)
			{
				return;
			}
			this.onClickCheer(_data);
		}

		public ShopData GetData(int _count)
		{
			return this.datas.Count > _count ? this.datas[_count] : null;
		}

		public void InitializeList()
		{
			// Makes a copy of the master, so changes to the working list leave the master
			// untouched.
			this.datas = new List<ShopData>(this.__master__);
		}
		
		public void UpdateItems () {
			this.infiniteScroll.UpdateItems();
		}
	}
}
