using System.Collections.Generic;
using UnityEngine;


namespace Saga.InfiniteScrolls
{
	/// <summary>
	/// A row of an InfiniteScroll: told which item index it now shows.
	/// </summary>
	public interface Item
	{
		void UpdateItem(int count);
	}
}

namespace Saga
{
	/// <summary>
	/// A vertical list that shows any number of items with a small pool of rows: the rows are
	/// copies of a prototype, and as the list scrolls each row is told (Item.UpdateItem) which
	/// item index it now shows.
	/// </summary>
	public class InfiniteScroll : MonoBehaviour
	{
		[SerializeField]
		private RectTransform itemPrototype;

		[SerializeField]
		private int instantiateItemCount = 9;

		[SerializeField]
		private float itemScale = 100f;

		private readonly List<RectTransform> itemList = new List<RectTransform>();
		private int max;
		private int topIndex;
		private float position;

		public bool isInitialized { get; private set; }

		public bool isDoneInitializeCoroutine { get; private set; }

		/// <summary>The height of one row.</summary>
		public float ItemScale
		{
			get { return this.itemScale; }
		}

		private RectTransform Content
		{
			get { return (RectTransform)this.transform; }
		}

		/// <summary>
		/// Sets the number of items and shows them from the given index; with _fitContent the
		/// content is sized to hold every item.
		/// </summary>
		public void Initialize(int _max, int _startIndex = 0, bool _fitContent = false)
		{
			this.isDoneInitializeCoroutine = false;
			this.GenerateItemList();
			this.max = _max;
			if (_fitContent)
			{
				this.Content.sizeDelta = new Vector2(this.Content.sizeDelta.x, this.itemScale * _max);
			}
			this.isInitialized = true;
			this.ShowLatestItem(_startIndex, 0);
			this.isDoneInitializeCoroutine = true;
		}

		/// <summary>Makes the pool of rows from the prototype (once).</summary>
		public void GenerateItemList()
		{
			if (this.itemList.Count > 0 || this.itemPrototype == null)
			{
				return;
			}
			this.itemPrototype.gameObject.SetActive(false);
			for (int i = 0; i < this.instantiateItemCount; i++)
			{
				RectTransform row = Instantiate(this.itemPrototype);
				row.SetParent(this.Content, false);
				row.name = this.itemPrototype.name + i;
				this.itemList.Add(row);
			}
		}

		/// <summary>
		/// Removes the items and hides the rows; Initialize can run again. The rows are kept (the
		/// list generators resize their rows just before a reset and show them again after it).
		/// </summary>
		public void ResetData()
		{
			foreach (RectTransform row in this.itemList)
			{
				if (row != null)
				{
					row.gameObject.SetActive(false);
				}
			}
			this.max = 0;
			this.topIndex = 0;
			this.position = 0f;
			this.isInitialized = false;
			this.isDoneInitializeCoroutine = false;
		}

		public List<RectTransform> GetItemList()
		{
			return this.itemList;
		}

		public void SetMax(int _max)
		{
			this.max = _max;
		}

		public void UpdateItems(int _max)
		{
			this.max = _max;
			this.UpdateItems();
		}

		/// <summary>Tells each row the item it shows; rows past the last item are hidden.</summary>
		public void UpdateItems()
		{
			for (int i = 0; i < this.itemList.Count; i++)
			{
				RectTransform row = this.itemList[i];
				int index = this.topIndex + i;
				bool visible = index < this.max;
				row.gameObject.SetActive(visible);
				row.anchoredPosition = new Vector2(row.anchoredPosition.x, -this.itemScale * index);
				if (!visible)
				{
					continue;
				}
				foreach (InfiniteScrolls.Item item in row.GetComponents<InfiniteScrolls.Item>())
				{
					item.UpdateItem(index);
				}
			}
		}

		/// <summary>The scroll position (y grows as the list scrolls down).</summary>
		public Vector2 GetCurrentPosition()
		{
			return new Vector2(0f, this.position);
		}

		/// <summary>The scroll position that puts the item at the top, moved by _offset (in the content's units).</summary>
		public float GetItemPosition(int _index, int _offset)
		{
			return Mathf.Max(0f, _index * this.itemScale + _offset);
		}

		public void ShowLatestItem(int _index, int _offset)
		{
			this.ScrollTo(this.GetItemPosition(_index, _offset));
		}

		public void ManualScroll(float _delta)
		{
			this.ScrollTo(this.position + _delta);
		}

		/// <summary>True when the item is the last one.</summary>
		public bool CheckLast(int _num)
		{
			return _num >= this.max - 1;
		}

		private void ScrollTo(float _position)
		{
			this.position = Mathf.Clamp(_position, 0f, Mathf.Max(0f, (this.max - 1) * this.itemScale));
			this.Content.anchoredPosition = new Vector2(this.Content.anchoredPosition.x, this.position);
			this.topIndex = Mathf.Max(0, Mathf.Min(Mathf.FloorToInt(this.position / this.itemScale), this.max - this.itemList.Count));
			this.UpdateItems();
		}
	}
}
