/*
 * Create instantiates the row prefab, stores the host name and callback, shows the name and points
 * the button at OnSelect, which hands the stored host name back to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One row of the server selection list (prefab "UI/Common/ScrollItemServer"): the server's
	/// name on a button that reports it when tapped.
	/// </summary>
	public class ScrollItemServer : MonoBehaviour
	{
		public const string PREFAB_PATH = "UI/Common/ScrollItemServer";

		[SerializeField] private Text textName = null;
		[SerializeField] private Button button = null;

		public string hostName { get; private set; }
		private Action<string> onSelect = null;

		public static ScrollItemServer Create(string _hostName, Action<string> _onSelect)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			ScrollItemServer item = obj.GetComponent<ScrollItemServer>();
			// If the component is added here, its serialized textName and button are null, so the
			// row shows no name and no click is wired; the null checks keep Create from throwing.
			if (item == null)
			{
				item = obj.AddComponent<ScrollItemServer>();
			}
			item.hostName = _hostName;
			item.onSelect = _onSelect;
			if (item.textName != null)
			{
				item.textName.text = _hostName;
			}
			if (item.button != null)
			{
				// Clears any listeners already on the prefab's button, so a tap only calls
				// OnSelect.
				item.button.onClick.RemoveAllListeners();
				item.button.onClick.AddListener(item.OnSelect);
			}
			return item;
		}

		public void OnSelect()
		{
			if (this.onSelect != null)
			{
				this.onSelect(this.hostName);
			}
		}
	}
}
