using UnityEngine;

namespace Saga
{
	/// <summary>
	/// A vertical scroll list built from the prefab "UI/Common/ScrollViewPanel"; rows are added
	/// under its content. Hidden until Show.
	/// </summary>
	public class ScrollViewPanel : MonoBehaviour
	{
		public const string PREFAB_PATH = "UI/Common/ScrollViewPanel";

		[SerializeField] private Content content = null;

		public static ScrollViewPanel Create(Transform _parent)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			obj.transform.SetParent(_parent, false);
			ScrollViewPanel panel = obj.GetComponent<ScrollViewPanel>();
			if (panel == null)
			{
				panel = obj.AddComponent<ScrollViewPanel>();
			}
			obj.SetActive(false);
			return panel;
		}

		public Content GetContent()
		{
			if (this.content == null)
			{
				GameObject obj = new GameObject("Content");
				obj.transform.SetParent(this.transform, false);
				this.content = obj.AddComponent<Content>();
			}
			return this.content;
		}

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		/// <summary>The object the rows are placed under.</summary>
		public class Content : MonoBehaviour
		{
			public void AddContent(Component _item)
			{
				if (_item != null)
				{
					_item.transform.SetParent(this.transform, false);
				}
			}
		}
	}
}
