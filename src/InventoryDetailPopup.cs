/*
 * Shows the detail view for one inventory item. SetContents instantiates the prefab and passes the
 * item, the owning inventory view and this popup to it. The detail view closes the popup through
 * BaseHide, which exposes the protected base close.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class InventoryDetailPopup : Popup
	{

		public static InventoryDetailPopup Show(float _width = 800, float _height = 500)
		{
			InventoryDetailPopup popup = Popup.Create(_width, _height, _gameObject => _gameObject.AddComponent<InventoryDetailPopup>()) as InventoryDetailPopup;
			
			return popup;
		}

		public void SetContents(Item _item, InventoryUIView _view)
		{
			// Detail画面作成
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/InventoryDetailPopup"));

			// 親をセット
			obj.transform.SetParent(contents.transform, false);

			InventoryDetailPopupUIView ui = obj.GetComponent<InventoryDetailPopupUIView>();

			ui.Show(_item, _view, this);
		}
		public void BaseHide()
		{
			base.Hide();
		}
	}
}
