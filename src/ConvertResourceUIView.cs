/*
 * Fills the resource conversion confirmation with a signed amount, a message naming the source and
 * the target, and an icon for the target. Initialize is called once by the popup. The first switch
 * resolves the source name from its content type, and the second chooses the target's message text
 * and icon. OnOk runs the action stored by Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// 素材変換のビュー
	/// </summary>
	public class ConvertResourceUIView : MonoBehaviour
	{
		[SerializeField]
		protected Text textConfirm = null;
		
		[SerializeField]
		protected Text textAmount = null;
		
		[SerializeField]
		protected Image imageAmount = null;
		
		[SerializeField]
		private UnityEngine.Sprite manaImage = null;
		
		[SerializeField]
		private UnityEngine.Sprite gemImage = null;
		
		[SerializeField]
		private UnityEngine.Sprite staminaImage = null;
		
		/// <summary>
		/// Set by Initialize and run by OnOk; null until Initialize has run.
		/// </summary>
		private Action action = null;
		
		public void Initialize(int _baseContentType, int _baseContentId, int _contentType, int _contentId, int _num, ConvertResourcePopup _popup, Action _action)
		{
			// A non-negative amount gets a "+" prefix; for example, 5 shows "+5".
			this.textAmount.text = (_num < 0 ? "-" : "+") + _num.ToString();
			this.action = _action;
			
			string name = string.Empty;
			// Handled source types are 4 (character), 8 (equipment), 1, 2, 6 and 7 (localized
			// labels), 5 (token name) and 3 (item name). Anything else gets the generic "item"
			// label.
			switch (_baseContentType) {
			case 4:
				Character character = Character.Create(new Dictionary<string, object>() {
					{"character_id", _baseContentId},
					});
				name = character.characterName;
				break;
			case 8:
				Equipment equipment = Equipment.Create(new Dictionary<string, object>() {
					{"equipment_id", _baseContentId},
					});
				name = equipment.itemName;
				break;
			case 1:
				name = I18n.Instance.t("mana");
				break;
			case 2:
				name = I18n.Instance.t("gem");
				break;
			case 6:
				name = I18n.Instance.t("stamina");
				break;
			case 5:
				name = Token.GetTokenName(_baseContentId);
				break;
			case 3:
				name = Item.Create(_baseContentId, 0).itemName;
				break;
			case 7:
				name = I18n.Instance.t("exp");
				break;
			default:
				name = I18n.Instance.t("item");
				break;
			}
			
			// Targets 1, 2 and 6 use serialized sprites. Targets 5 and 3 hide the image and load
			// an asset bundle, showing the icon once it is fetched. Any other target hides the
			// image.
			switch(_contentType)
			{
			case 1:
				this.textConfirm.text = I18n.Instance.t("convert_resource_info", new Dictionary<string, string>(){ {"{0}", name}, {"{1}", I18n.Instance.t("mana")} } );
				this.imageAmount.sprite = this.manaImage;
				break;
			case 2:
				this.textConfirm.text = I18n.Instance.t("convert_resource_info", new Dictionary<string, string>(){ {"{0}", name}, {"{1}", I18n.Instance.t("gem")} } );
				this.imageAmount.sprite = this.gemImage;
				break;
			case 6:
				this.textConfirm.text = I18n.Instance.t("convert_resource_info", new Dictionary<string, string>(){ {"{0}", name}, {"{1}", I18n.Instance.t("stamina")} } );
				this.imageAmount.sprite = this.staminaImage;
				break;
			case 5:
				this.textConfirm.text = I18n.Instance.t("convert_resource_info", new Dictionary<string, string>(){ {"{0}", name}, {"{1}", Token.GetTokenName(_contentId)} } );
				// Hidden until the asynchronous load returns so that no stale sprite shows
				// meanwhile.
				this.imageAmount.gameObject.SetActive(false);
				
				string tokenAssetIndex = ResourceManager.GetOtherItemAssetPath(_contentType, _contentId);
				Singleton<ResourceManager>.Instance.GetAssetBundle(tokenAssetIndex, AssetType.SPRITESHEET, false, (UnityEngine.Object _object) => {
					// The callback can run after this view is destroyed, and Unity's null check is
					// true for a destroyed object, so it returns early.
					if(this.imageAmount == null)
					{
						return;
					}
					
					Sprite sprite = Singleton<ResourceManager>.Instance.FetchOtherItemIcon(_contentType, _contentId);
					// If no sprite is found, the icon stays hidden.
					if (sprite != null)
					{
						this.imageAmount.sprite = sprite;
						this.imageAmount.gameObject.SetActive(true);
					}
				});
				break;
			case 3:
				// The item is created with the amount, but only its name is used here.
				Item item = Item.Create(_contentId, _num);
				
				this.textConfirm.text = I18n.Instance.t("convert_resource_info", new Dictionary<string, string>(){ {"{0}", name}, {"{1}", item.itemName} } );
				this.imageAmount.gameObject.SetActive(false);
				
				string itemAssetIndex = ResourceManager.GetItemAssetPath(_contentId);
				Singleton<ResourceManager>.Instance.GetAssetBundle(itemAssetIndex, AssetType.SPRITESHEET, false, (UnityEngine.Object _object) => {
					if(this.imageAmount == null)
					{
						return;
					}
					
					Sprite sprite = Singleton<ResourceManager>.Instance.FetchItemIcon(_contentId);
					if (sprite != null)
					{
						this.imageAmount.sprite = sprite;
						this.imageAmount.gameObject.SetActive(true);
					}
				});
				break;
			default:
				this.textConfirm.text = I18n.Instance.t("convert_resource_info", new Dictionary<string, string>(){ {"{0}", name}, {"{1}", I18n.Instance.t("item")} } );
				this.imageAmount.gameObject.SetActive(false);
				break;
			}
		}
		
		/// <summary>
		/// Does nothing if Initialize has not set an action.
		/// </summary>
		public void OnOk()
		{
			if(this.action != null)
			{
				this.action();
			}
		}
	}
}
