/*
 * Shows ItemInformationUIView for an item. Callers pass either an Item or ItemIcon.Contents for
 * any reward type. When the contents are non-null, the view takes the generic path and ignores the
 * item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ItemInformationPopup : Popup
	{
		public static ItemInformationPopup Show(float _width = 570, float _height = 620)
		{
			ItemInformationPopup popup = Popup.Create(_width, _height, _gameObject => _gameObject.AddComponent<ItemInformationPopup>()) as ItemInformationPopup;
			
			return popup;
		}
		
		public void SetContents(Item _item = null, ItemIcon.Contents _itemContents = null)
		{
			// ItemInformation作成
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/ItemInformation"));
			
			// 親をセット
			obj.transform.SetParent(contents.transform, false);
			
			ItemInformationUIView view = obj.GetComponent<ItemInformationUIView>();
			
			// セット
			view.Initialize(_item, _itemContents);
		}
		
		protected override void Hide()
		{
			base.Hide();
		}
	}
}
