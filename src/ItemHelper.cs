/*
 * Creates ItemIcon objects from one shared prefab, either from an Item or from a content type, id
 * and amount, and attaches optional click callbacks after creation. The overloads differ in which
 * callback field they fill and in their popup default.
 */
using UnityEngine;

namespace Saga
{
	public static class ItemHelper
	{
		private static string	PATH	= "UI/Common/ItemIcon";

		/// <summary>
		/// Content types of icons, as CreateIcon takes them.
		/// </summary>
		public static class ItemType
		{
			/// <summary>
			/// Equals the gem content type, so callers can pass it as _contentType.
			/// </summary>
			public const int Money	= CommonConst.CONTENT_TYPE_GEM;
		}
		
		
// 指定ItemIconの作成
		public static ItemIcon CreateIcon( Item _item, ItemIcon.DefineParts _defParts, bool _isPopup = true )
		{
			GameObject targetObject = Resources.Load<GameObject>(PATH);
			
			GameObject createdObject = GameObject.Instantiate( targetObject ) as GameObject;
			ItemIcon icon = createdObject.GetComponent<ItemIcon>();
			
			if(icon == null)
			{
				return null;
			}
			
			icon.Initialize( _item, _defParts, _isPopup );
			
			return icon;
		}
		
		
// 指定ItemIconの作成（クリックイベント指定可能）
		public static ItemIcon CreateIcon( Item _item, ItemIcon.DefineParts _defParts, ItemIcon.NotifyClicked _clicked, bool _isPopup = false )
		{
			// Unlike the first overload, _isPopup defaults to false here; a null icon is returned
			// as is.
			ItemIcon	icon	= CreateIcon( _item, _defParts, _isPopup );
			
			if(icon == null)
			{
				return null;
			}
			
			icon.notifyClicked = _clicked;
			// Soul-category items get NoFrameClickEnabled only when a callback is given.
			if( _item.category == ItemConst.Category.SOUL && _clicked != null )
			{
				icon.NoFrameClickEnabled();
			}
			
			return icon;
		}
		
		
// アイテム種別別ItemIconの作成（クリックイベント指定可能）
		public static ItemIcon CreateIcon(
			int _contentType,
			int _contentId = 0,
			int _amount = 0,
			ItemIcon.DefineParts _defParts = ItemIcon.DefineParts.NONE,
			bool _isPopup = false,
			ItemIcon.NotifyClickedIcon _clicked = null )
		{
			// Type 3 is drawn as a real Item icon; the callback is attached to it afterwards.
			if( _contentType == 3 )
			{
				// アイテム用インスタンス作成
				Item	icon_item = Item.Create( _contentId, _amount );

				// アイテムIconインスタンス作成
				ItemIcon	item_icon = CreateIcon( icon_item, _defParts, _isPopup );
				// The click callback is attached only if the prefab yielded an icon.
				if( item_icon != null )
				{
					item_icon.notifyClickedIcon = _clicked;
				}
				return item_icon;
			}

			// プレハブ取得
			GameObject	original	= Resources.Load<GameObject>(PATH);
			
			// プレハブ複製
			GameObject	createdObject	= GameObject.Instantiate( original ) as GameObject;
			
			// 対象アイコン抽出
			ItemIcon	icon			= createdObject.GetComponent<ItemIcon>();
			
			// アイコンが存在しない場合
			if(icon == null)
			{
				// 今のところ処理は行わない
				return null;
			}
			
			// アイコン生成
			icon.Initialize( _contentType, _contentId, _amount, _defParts, _isPopup );

			// クリックイベント取得
			icon.notifyClickedIcon = _clicked;
			
			// 対象アイコン返却
			return icon;
		}
	}
}
