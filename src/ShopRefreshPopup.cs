/*
 * Asks the player to confirm spending a cost to refresh the shop's lineup. SetContents shows the
 * cost icon and amount from the shop data's reset fields, then picks a display name by the cost's
 * category. For tokens and ordinary items it also shows how many the player holds. The chosen name
 * is inserted into the localized confirmation message. Cancel closes the popup; OK runs the
 * refresh action and leaves closing to it.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class ShopRefreshPopup : Popup
    {
        /// <summary>
        /// Localization file that holds the confirmation message.
        /// </summary>
        private const string TEXT_FILE_NAME = "shop";

        /// <summary>
        /// Declared with new to hide the base Show; SetContents must follow.
        /// </summary>
        public static new ShopRefreshPopup Show(float _width = 720, float _height = 450)
        {
            var popup = Popup.Create (_width, _height, (GameObject _gameObject) => {
                return _gameObject.AddComponent<ShopRefreshPopup>();
            }) as ShopRefreshPopup;

            return popup;
        }

        public void SetContents(ShopData _data, UnityAction _refreshAction, Token _token)
        {
            //ポップアップ生成
            var popup = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Popup/ShopRefresh"));
            popup.transform.SetParent(this.contents.transform, false);

            // 消費対象のアイコン
            var iconToken = ItemHelper.CreateIcon(_data.resetContentType, _data.resetContentId);
            iconToken.transform.SetParent(popup.transform.Find("Container/Prices/TokenIcon"), false);

            // 使用します、キャンセルするボタンの表示
            var amount = popup.transform.Find("Container/Prices/PriceText").GetComponent<Text>();
            // Shows how much the refresh costs, not how much the player holds.
            amount.text = _data.resetContentAmount.ToString();
            var body = popup.transform.Find("LabelBody").GetComponent<I18nText>();
            GameObject consideration = popup.transform.Find("Container/ConsiderationAmount").gameObject;
            // The holdings row starts hidden; only the token case and the default case turn it on.
            consideration.SetActive(false);
            string name;
            int considerationAmount=0;
            ItemIcon considerationIcon=null;
            switch(_data.resetContentType){
              // For gem, mana and stamina, only a localized name is set and the holdings row stays
              // hidden.
              case (int)Constants.ITEM_CATEGORY.GEM:
                name = I18n.Instance.t("gem", string.Empty);
                break;
              case (int)Constants.ITEM_CATEGORY.MANA:
                name = I18n.Instance.t("mana", string.Empty);
                break;
              case (int)Constants.ITEM_CATEGORY.STAMINA:
                name = I18n.Instance.t ("stamina", string.Empty);
                break;
              case (int)Constants.ITEM_CATEGORY.TOKEN:
                consideration.SetActive(true);
                // Token.Get returning -1 is shown as 0, so the row never shows a negative count.
                considerationAmount = _token.Get(_data.resetContentId);
                considerationAmount = considerationAmount == -1 ? 0 : considerationAmount;
                considerationIcon = ItemHelper.CreateIcon(_data.resetContentType,_data.resetContentId);
                considerationIcon.transform.SetParent (popup.transform.Find("Container/ConsiderationAmount/TokenIcon"), false);
                popup.transform.Find("Container/ConsiderationAmount/AmountText").GetComponent<Text>().text = considerationAmount.ToString();
                name = Token.GetTokenName (_data.resetContentId);
                break;
              default:
                consideration.SetActive(true);
                // Any other category reads the held amount from the item holder. The name comes
                // from the item attached to the cost icon built above.
                considerationAmount = GameManager.Instance.itemHolder.Get(_data.resetContentId).amount;
                considerationIcon = ItemHelper.CreateIcon(_data.resetContentType,_data.resetContentId);
                considerationIcon.transform.SetParent (popup.transform.Find("Container/ConsiderationAmount/TokenIcon"), false);
                popup.transform.Find("Container/ConsiderationAmount/AmountText").GetComponent<Text>().text = considerationAmount.ToString();
                name = iconToken.item.itemName;
                break;
            }
            // The name fills placeholder "0" of message_confirm_refresh.
            body.SetText("message_confirm_refresh", ShopRefreshPopup.TEXT_FILE_NAME, new System.Collections.Generic.Dictionary<string, string>
                    {
                      {"0", name}
                    });

            // 売却、キャンセルボタン
            var cancelButton = popup.transform.Find("CancelButton").GetComponent<Button>();
            cancelButton.onClick.AddListener(() => {
                Hide();
                SoundPlayer.Instance.PlayButtonCancel();
            });

            var okButton = popup.transform.Find("OkButton").GetComponent<Button>();
            // OK does not close the popup.
            okButton.onClick.AddListener(() => {
                _refreshAction();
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
