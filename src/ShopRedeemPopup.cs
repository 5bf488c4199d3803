/*
 * Confirms redeeming a list of items for a currency. SetContents adds one row per item, adds up
 * the total payout next to the currency icon, and wires the buttons. Cancel closes the popup,
 * while OK runs the caller's redeem action without closing it.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using System.Collections.Generic;

    public class ShopRedeemPopup : Popup
    {
        /// <summary>
        /// Declared with new to hide the base Show; SetContents must follow.
        /// </summary>
        public static new ShopRedeemPopup Show(float _width = 800, float _height = 500)
        {
            var popup = Popup.Create (_width, _height, (GameObject _gameObject) => {
                return _gameObject.AddComponent<ShopRedeemPopup>();
            }) as ShopRedeemPopup;

            return popup;
        }

        public void SetContents(ShopData _data, List<Item> _items, UnityAction _redeemAction)
        {
            //ポップアップ生成
            var popup = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Popup/ShopRedeem"));
            popup.transform.SetParent(this.contents.transform, false);

            // Itemのアイコン作成
            var icon = ItemHelper.CreateIcon(_data.sellContentType,_data.sellContentId);
            icon.transform.SetParent (popup.transform.Find("Prices/TokenIcon"), false);

            // 価格をトータルで計算する
            var totalPrice = 0;
            var scrollObject = popup.transform.Find("ItemList/Mask/ScrollObject");
            foreach (Item item in _items)
            {
                var uiRedeemItemObject = (GameObject)GameObject.Instantiate(Resources.Load("UI/Shop/UIRedeemItem"));
                var uiRedeemItem = uiRedeemItemObject.GetComponent<UIRedeemItem>();
                uiRedeemItem.Initialize(item);
                uiRedeemItemObject.transform.SetParent(scrollObject, false);
                // The unit price is convertTokenAmount when sellContentType is 5 and sellPrice
                // otherwise; each unit price is multiplied by the item's amount. For example,
                // items priced 100 x 3 and 50 x 2 total 400.
                var price = _data.sellContentType == 5 ? item.convertTokenAmount : item.sellPrice;
                totalPrice += price * item.amount;
            }
            var priceText = popup.transform.Find("Prices/PriceText").GetComponent<Text>();
            priceText.text = totalPrice.ToString();

            // 売却、キャンセルボタン
            var cancelButton = popup.transform.Find("CancelButton").GetComponent<Button>();
            cancelButton.onClick.AddListener(() => {
                Hide();
                SoundPlayer.Instance.PlayButtonCancel();
            });

            var okButton = popup.transform.Find("OkButton").GetComponent<Button>();
            // The popup stays open after OK, so the redeem action is responsible for closing it or
            // refreshing the view.
            okButton.onClick.AddListener(() => {
                _redeemAction();
                SoundPlayer.Instance.PlayButtonOK();
            });

        }

        /// <summary>
        /// Exposes the base Hide publicly.
        /// </summary>
        public void Hide(){
            base.Hide();
        }
    }
}
