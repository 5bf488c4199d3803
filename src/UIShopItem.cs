/*
 * Fills one product cell of a shop list from a ShopItem and handles taps on it. Initialize clears
 * the old product icon and takes the name from the equipment or item text file, chosen by content
 * category. It then shows the price with its token icon, builds an equipment or item icon, and
 * sets the discount, sold-out and recommend markers. A tap opens the purchase popup through
 * ShopMain unless the item is already bought. A long press on the icon opens an information popup
 * instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
    public class UIShopItem : MonoBehaviour
    {
        [SerializeField]
        private StyledText textName = null;
        [SerializeField]
        private StyledText textPrice = null;
        [SerializeField]
        private Transform transIconItem = null;
        [SerializeField]
        private Transform transIconToken = null;
        [SerializeField]
        private Button button = null;
        [SerializeField]
        private GameObject soldOut = null;
        [SerializeField]
        private Button buttonSoldOut = null;
        [SerializeField]
        private GameObject discount = null;
        [SerializeField]
        private Text textDiscount = null;
        [SerializeField]
        private GameObject iconEquipmentable;
        [SerializeField]
        private GameObject iconRecommend;
        [SerializeField]
        private Image imageBase;
        [SerializeField]
        private Sprite spriteBaseNormal;
        [SerializeField]
        private Sprite spriteBaseRecoomend;
        [SerializeField]
        private Image bgPrice;
        [SerializeField]
        private Sprite bgPriceNormal;
        [SerializeField]
        private Sprite bgPriceeRecoomend;

        /// <summary>
        /// Set by Initialize and read by NotifyClick, so Initialize must run before any tap.
        /// </summary>
        private ShopMain main;
        private ShopItem shopItem;

        public void Initialize(ShopItem _shopItem, bool isBuy, ShopMain _main)
        {
            this.shopItem = _shopItem;
            this.main = _main;
            // 番組表はすでにあるものを再利用してるため、一度すでに投影されているものを消去
            foreach (Transform child in transIconItem)
            {
                Destroy(child.gameObject);
            }
            // The name lookup and the icon choice below both use JudgeItemCategory on contentId;
            // only EQUIP takes the equipment path.
            if (ResourceManager.JudgeItemCategory(_shopItem.contentId) == ResourceManager.ITEM_RES_CATEGORY.EQUIP)
            {
                textName.text = I18n.Instance.t("name_" + _shopItem.contentId, "equipment");
            }
            else
            {
                textName.text = I18n.Instance.t("name_" + _shopItem.contentId, "item");
            }

            textPrice.text = _shopItem.sellContentAmount.ToString();

            // When isBuy is false, the price is drawn in the STYLE_F colour.
            if (!isBuy)
            {
                textPrice.SetColor(StyledText.COLORS.STYLE_F);
            }
            ItemIcon icon = ItemHelper.CreateIcon(_shopItem.sellContentType, _shopItem.sellContentId, 0, ItemIcon.DefineParts.NONE, false, null);
            icon.transform.SetParent(transIconToken, false);

            switch (ResourceManager.JudgeItemCategory(_shopItem.contentId))
            {
                case ResourceManager.ITEM_RES_CATEGORY.EQUIP:
                    // A minimal Equipment built from the entry's id, star and type is used only to
                    // draw the icon. A click goes to NotifyClickEquipment and a long press to
                    // NotifyClickedEquipmentIcon.
                    Equipment equipment = Equipment.Create(new System.Collections.Generic.Dictionary<string, object> {
                             {"equipment_id", _shopItem.contentId},
                             {"star", _shopItem.star},
                             {"equipment_type", _shopItem.equipmentType}
                         });

                    EquipmentIcon equipmentIcon = EquipmentHelper.CreateIcon(equipment, EquipmentIcon.DefineParts.SIMPLE_ICON, new EquipmentIcon.NotifyClicked(NotifyClickEquipment), true);
                    equipmentIcon.ChangeSize(ShopConst.ICON_SIZE);
                    equipmentIcon.EnableChangeScale(false);
                    equipmentIcon.SetLongPressAction(new UnityEngine.Events.UnityAction<EquipmentIcon, Equipment>(NotifyClickedEquipmentIcon));
                    equipmentIcon.transform.SetParent(transIconItem, false);
                    break;
                default:
                    // Other categories build an Item of contentAmount. A click runs NotifyClick
                    // and a long press runs NotifyClickedItemIcon.
                    Item item = Item.Create(_shopItem.contentId, _shopItem.contentAmount);
                    ItemIcon itemIcon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.FRAME, new ItemIcon.NotifyClicked(NotifyClick), false);
                    itemIcon.notifyLongPressed = new ItemIcon.NotifyLongPressed(NotifyClickedItemIcon);
                    itemIcon.EnableChangeScale(false);
                    itemIcon.transform.SetParent(transIconItem, false);
                    break;
            }

            textDiscount.text = string.Format(I18n.Instance.t("percent_with_num"), _shopItem.discountRate);
            // The discount badge shows for any nonzero rate; its text is set even when the badge
            // is hidden.
            discount.SetActive((_shopItem.discountRate == 0) ? false : true);

            soldOut.SetActive((_shopItem.isBought == true) ? true : false);
            iconRecommend.SetActive(_shopItem.isFeature);

            imageBase.sprite = _shopItem.isFeature ? spriteBaseRecoomend : spriteBaseNormal;
            bgPrice.sprite = _shopItem.isFeature ? bgPriceeRecoomend : bgPriceNormal;
            // The equippable marker is hidden on every fill; EnableEquipmentable turns it on
            // afterwards.
            iconEquipmentable.SetActive(false);
        }

        /// <summary>
        /// OnClick and NotifyClickEquipment both go to NotifyClick, which ignores its item
        /// argument.
        /// </summary>
        public void OnClick()
        {
            NotifyClick(null);
        }

        public void NotifyClickEquipment(Equipment _equipment)
        {
            NotifyClick(null);
        }

        public void NotifyClick(Item _item = null)
        {
            // A bought item only plays the cancel sound. Otherwise ShopMain shows the purchase
            // popup for this shopItem.
            if (!shopItem.isBought)
            {
                this.main.ShowPopup(this.shopItem);
                SoundPlayer.Instance.PlayButtonOK();
            }
            else
            {
                SoundPlayer.Instance.PlayButtonCancel();
            }
        }

        public Button GetButtonSoldOut()
        {
            return buttonSoldOut;
        }

        public void EnableEquipmentable()
        {
            iconEquipmentable.SetActive(true);
        }

        public void NotifyClickedItemIcon(Item _item)
        {
            // Popups are parented under the scene object named "UIRoot", which is looked up by
            // name on each call.
            Transform UIRoot = GameObject.Find("UIRoot").transform;
            // Orb and core items use OrbInformationPopup through a coroutine. Other items queue an
            // ItemInformationPopup with PopupManager.
            if (_item.category.Equals(ItemConst.Category.ORB_AND_CORE))
            {
                StartCoroutine(ShowOrbPopupCoroutine(_item));
            }
            else
            {
                PopupManager.Instance.AddImmediately(() =>
                {
                    ItemInformationPopup popup = ItemInformationPopup.Show(570f, 620f);
                    popup.transform.SetParent(UIRoot.transform, false);
                    popup.SetContents(_item);
                    SoundPlayer.Instance.PlayButtonOK();
                    return popup.gameObject;
                });
            }
        }

        /// <summary>
        /// Shows the orb popup at once behind a loading screen and waits a frame at a time until
        /// the popup reports isInitialized. Only then does it register the popup with PopupManager
        /// and hide the loading screen.
        /// </summary>
        IEnumerator ShowOrbPopupCoroutine(Item _item)
        {
            LoadingManager.Instance.ShowLoading(1f);
            Transform UIRoot = GameObject.Find("UIRoot").transform;

            var popup = OrbInformationPopup.Show(570f, 620f);
            popup.SetContents(_item);
            popup.transform.SetParent(UIRoot.transform, false);
            SoundPlayer.Instance.PlayButtonOK();

            while (!popup.isInitialized)
            {
                yield return null;
            }
            PopupManager.Instance.AddImmediately(() =>
            {
                return popup.gameObject;
            });

            LoadingManager.Instance.HideLoading();
        }

        public void NotifyClickedEquipmentIcon(EquipmentIcon _icon, Equipment _equipment)
        {
            // Equipment details are fetched by equipmentId first. The popup is queued in the
            // callback and shows the fetched equipment, not the minimal one built for the icon.
            _equipment.GetInformation(_equipment.equipmentId, (Equipment equipment) =>
            {
                Transform UIRoot = GameObject.Find("UIRoot").transform;

                PopupManager.Instance.AddImmediately(() =>
                {
                    EquipmentDetailPopup popup = EquipmentDetailPopup.Show();
                    popup.SetContents(equipment, null, true);
                    popup.gameObject.transform.SetParent(UIRoot.transform, false);

                    return popup.gameObject;
                });
            });
        }
    }
}
