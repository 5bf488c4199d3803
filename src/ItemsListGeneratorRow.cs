/*
 * One row of the item grid. It registers with its ItemsListGenerator on Awake and keeps colCount
 * ItemIcon children. On UpdateItem it fills them from the generator's slice for its row index and
 * hides any icons beyond the slice.
 */
namespace Saga {
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using Saga.InfiniteScrolls;

	public class ItemsListGeneratorRow : UnityEngine.EventSystems.UIBehaviour, InfiniteScrolls.Item {
		[SerializeField] ItemsListGenerator generator;
		[SerializeField] GameObject baseObject;
		[SerializeField] ItemIcon.DefineParts defineParts;
		RectTransform rectTransform;
		List<ItemIcon> children = new List<ItemIcon>();
		List<Item> items = new List<Item>();

		protected override void Awake () {
			base.Awake();
			this.rectTransform = this.transform as RectTransform;

			this.generator.AddRows(this);
			this.Initialize();
		}

		public void Initialize() {
			// All existing transform children are destroyed only when no icons are tracked yet,
			// which clears whatever the row held before the first build.
			if (this.children.Count == 0) {
				foreach(Transform t in this.transform) {
					Destroy(t.gameObject);
				}
			}
			int count = this.generator.GetColumnCount();
			int total = Mathf.Max(count, this.children.Count);
			for (int i = 0; i < total; i++) {
				// Icons past the column count are destroyed and nulled here, then removed below.
				// With 4 columns, 6 icons keep indices 0 to 3, while 0 icons leads to 4 being
				// created.
				if (count <= i && count < children.Count) {
					Destroy(this.children[i].gameObject);
					this.children[i] = null;
					continue;
				} else if (i < children.Count) {
					continue;
				}
				GameObject obj = GameObject.Instantiate(this.baseObject);
				ItemIcon icon = obj.GetComponent<ItemIcon>();
				icon.transform.SetParent(this.transform, false);
				icon.ChangeScale(0.8f);
				// Clicks are routed to the generator, which raises its onClick event.
				icon.notifyClickedIcon = (ItemIcon _itemIcon) => {
					generator.CallOnClickIcon(_itemIcon);
				};
				this.children.Add(icon);
			}
			this.children.RemoveAll(x=>x == null);
		}

		public void UpdateItem(int count) {
			this.items = generator.GetsItem(count);
			for (int i = 0; i < this.children.Count; i++) {
				ItemIcon child = this.children[i];
				if(i < this.items.Count)
				{
					child.gameObject.SetActive(true);
					child.Initialize(this.items[i], this.defineParts, false);
					generator.CallOnPostUpdateItem(child, this.items[i]);
				}
				else
				{
					child.gameObject.SetActive(false);
				}
			}
		}

		public ItemIcon GetItemByUniqueId(int _uniqueId) {
			Item item = null;
			// Scans every item, so with repeated ids the last match is used. With no match, null
			// is passed on and the lookup returns null.
			foreach (Item i in items) {
                if (i.id != _uniqueId) {
                } else {
                    item = i;
                }
			}
			return GetItemByItem(item);
		}

		public ItemIcon GetItemByItem(Item _item) {
			int index = items.IndexOf(_item);
			if (index == -1) 
				return null;
			return (index < children.Count) ? children[index] : null;
		}
	}	
}
