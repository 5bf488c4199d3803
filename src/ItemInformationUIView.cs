/*
 * Fills the item information popup by building an icon, setting the header title and held amount,
 * and setting the scrolling description.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ItemInformationUIView : MonoBehaviour
	{
		/// <summary>
		/// Scale applied to the icon after it is placed under the header anchor.
		/// </summary>
		private const float ICON_SCALE = 1.3f;

		[SerializeField]
		private ItemInformationHeaderUIView header;
		[SerializeField]
		private ItemScrollDescriptionUIView description;

		public void Initialize(Item _item, ItemIcon.Contents _itemContents)
		{
			ItemIcon icon = null;
			
			// 汎用表示じゃなければ装備品に対する処理
			if(_itemContents == null)
			{
				// On this path _item must be non-null. The held amount comes from the player's
				// item holder, looked up by id, not from _item itself.
				icon = ItemHelper.CreateIcon(_item, ItemIcon.DefineParts.FRAME, false);

				Item item = GameManager.Instance.itemHolder.Get(_item.id);
				header.SetTextTitleAmount(_item.itemName, item.amount.ToString());
				description.SetText(_item.description);
			}
			// 汎用の処理
			else
			{
				icon = ItemHelper.CreateIcon(_itemContents.type, _itemContents.id, _itemContents.amount, ItemIcon.DefineParts.FRAME, false);

				// アイテムなら所持数を表示
				if(_itemContents.type == (int)ItemCategory.ITEM)
				{
					Item item = GameManager.Instance.itemHolder.Get(_itemContents.id);
					header.SetTextTitleAmount(_itemContents.name, item.amount.ToString());
				}
				else
				{
					// Categories other than ITEM show only the name, with no held amount.
					header.SetTextTitle(_itemContents.name);
				}

				description.SetText(_itemContents.description);
			}

			if(icon != null)
			{
				icon.transform.SetParent (header.icon.transform, false);
				icon.ChangeScale(ICON_SCALE);
			}
		}
	}
}
