/*
 * Shows the detail and buy popup for one shop item. SetContents loads a content prefab, looks up
 * the item by the shop's contentId, and fills in the name, price, amount, owned count and
 * description. It builds icons for the price currency and for the item, using an equipment icon
 * when the id is judged to be equipment and an item icon otherwise. It also adds a panel listing
 * characters who can equip the item, visible only when that panel reports the item is equipable.
 * The isBuy flag changes only how the price and the buy button look; the buy action is attached
 * either way.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using System.Collections.Generic;
    public class ShopItemPopup: Popup {
        /// <summary>
        /// Name of the localization file loaded before the texts are filled in.
        /// </summary>
        private const string TEXT_FILE_NAME = "shop";

        /// <summary>
        /// Declared with new to hide the base Show; it returns an empty popup that still needs
        /// SetContents.
        /// </summary>
        public static new ShopItemPopup Show(float _width = 800, float _height = 500)
        {
            var popup = Popup.Create (_width, _height, (GameObject _gameObject) => {
                return _gameObject.AddComponent<ShopItemPopup>();
            }) as ShopItemPopup;

            return popup;
        }

        public void SetContents(ShopItem _shopItem,List<Character> _equipmentableCharacters,UnityAction _buyAction, int _considerationAmount,bool isBuy) {
            var PartsObject = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Popup/ShopItemContents"));
            var uiShopItemContents = PartsObject.GetComponent<UIShopItemContents>();
            PartsObject.transform.SetParent(this.contents.transform, false);

            var item = GameManager.Instance.itemHolder.Get(_shopItem.contentId);
            I18n.Instance.Load(ShopItemPopup.TEXT_FILE_NAME);

            uiShopItemContents.itemName.text = item.itemName;
            uiShopItemContents.price.text = _shopItem.sellContentAmount.ToString();
            // When the item cannot be bought, the price is drawn in the STYLE_F color.
            if(!isBuy)
            {
                uiShopItemContents.price.SetColor(StyledText.COLORS.STYLE_F);
            }
            uiShopItemContents.amount.text = _shopItem.contentAmount.ToString();

            uiShopItemContents.considerationAmount.text = _considerationAmount.ToString();
            uiShopItemContents.detail.text = item.description;

            // Both icons show the currency paid (sellContentType and sellContentId), not the item
            // being sold.
            var iconToken = ItemHelper.CreateIcon(_shopItem.sellContentType, _shopItem.sellContentId);
            iconToken.transform.SetParent(uiShopItemContents.iconTokenParent, false);
            
            // The second currency icon is shrunk to 0.8 for the row showing how much of it the
            // player has.
            var considerationIconToken = ItemHelper.CreateIcon(_shopItem.sellContentType, _shopItem.sellContentId);
            considerationIconToken.ChangeScale(0.8f);
            considerationIconToken.transform.SetParent(uiShopItemContents.considerationIconTokenParent, false);

            // The category is decided from the content id alone and controls how the owned count
            // and the center icon are built.
            var category = ResourceManager.JudgeItemCategory(_shopItem.contentId);
            switch( category){
                case ResourceManager.ITEM_RES_CATEGORY.EQUIP:{
                    // For equipment, the owned count is the number of held equipment entries
                    // matching the item's id.
                    uiShopItemContents.held.text = string.Format(I18n.Instance.t("have_amount", "main"), GameManager.Instance.equipmentHolder.GetCountFromEquipmentId(item.id));
                    // Builds a temporary Equipment from the shop's id, star and type, used only to
                    // render an icon at ShopConst.ICON_SIZE.
                    var equipment = Equipment.Create(new Dictionary<string, object>{
                        {"equipment_id", _shopItem.contentId},
                        {"star",_shopItem.star},
                        {"equipment_type", _shopItem.equipmentType}
                    });
                    var icon = EquipmentHelper.CreateIcon(equipment, EquipmentIcon.DefineParts.SIMPLE_ICON, true);
                    icon.ChangeSize(ShopConst.ICON_SIZE);
                    icon.transform.SetParent(uiShopItemContents.IconCenter, false);
                    break;
                  }
                default:{
                    // For other categories, the owned count is the item's amount, or 0 when the
                    // lookup returned null.
                    uiShopItemContents.held.text = string.Format(I18n.Instance.t("have_amount", "main"), (item != null ? item.amount : 0));
                    var icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.FRAME);
                    icon.transform.SetParent(uiShopItemContents.IconCenter, false);
                    break;
                  }
            }

            var equipmentablePartsObject = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Popup/Equipmentable"));
            var equipmentableUIView = equipmentablePartsObject.GetComponent<EquipmentableUIView>();
            equipmentableUIView.transform.SetParent(PartsObject.transform, false);
            equipmentableUIView.Initialize(_shopItem.contentId,_equipmentableCharacters);
            // The panel is added in every case but is active only when Initialize found the item
            // equipable.
            equipmentableUIView.gameObject.SetActive(equipmentableUIView.isEquipmentable);

            var buttonBuy = uiShopItemContents.buttonBuy.GetComponent<UnityEngine.UI.Button>();
            // Only the button backgrounds are swapped; the click listener below is added in both
            // cases.
            if(isBuy){
                uiShopItemContents.buttonBuyBgOn.SetActive(true);
                uiShopItemContents.buttonBuyBgOff.SetActive(false);
            }else{
                uiShopItemContents.buttonBuyBgOn.SetActive(false);
                uiShopItemContents.buttonBuyBgOff.SetActive(true);
            }
            // The buy action runs first and then the sound plays. The popup is not closed here, so
            // closing is left to the action.
            buttonBuy.onClick.AddListener(() => {
                    _buyAction();
                    SoundPlayer.Instance.PlayButtonOK();
                });

        }

        /// <summary>
        /// Exposes the base Hide publicly so callers can close the popup.
        /// </summary>
        public void Hide(){
            base.Hide();
        }
    }
}
