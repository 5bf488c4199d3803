/*
 * Shows the memory medal list. Show creates an empty 1000x650 popup; SetContents loads the
 * "UI/Shop/ShopMedal" prefab, grays the popup background when the player holds no tokens, and
 * passes the token data, shop data and the two int callbacks to ShopMedalUIView. Those callbacks
 * handle the shop and detail buttons in the list.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    public class ShopMedalPopup: Popup {
        //思い出メダル一覧
        private ShopMedalUIView shopMedalUIView;

        /// <summary>
        /// Declared with new to hide the base Show; SetContents must follow.
        /// </summary>
        public static new ShopMedalPopup Show(float _width = 1000, float _height = 650)
        {
            var popup = Popup.Create (_width, _height, (GameObject _gameObject) => {
                return _gameObject.AddComponent<ShopMedalPopup>();
            }) as ShopMedalPopup;

            return popup;
        }

        /*------------------------------------------------------
                         ポップアップ コンテンツセット
        ------------------------------------------------------*/
        public void SetContents(Token _tokenDatas,Shop _shopDatas,UnityAction<int> _shopButtonAction,UnityAction<int> _detailButtonAction) {

            //ポップアップ生成
            var PartsObject = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Shop/ShopMedal"));
            PartsObject.transform.SetParent(this.contents.transform, false);

                //メダルが0枚の場合はニュートラルにする
            if(_tokenDatas.Gets().Count == 0){
                // The gray tint is applied to the Image on the popup's contents object, not on the
                // loaded prefab.
                var tes = this.contents.GetComponent<UnityEngine.UI.Image>();
                tes.color = Color.gray;
            }

                //UIViewクラスからインスタンス生成
            this.shopMedalUIView = PartsObject.GetComponent<ShopMedalUIView>();

            // Both callbacks are passed through unchanged; the view decides what int value they
            // receive.
            this.shopMedalUIView.Initialize(2,_tokenDatas,_shopDatas,_shopButtonAction,_detailButtonAction);

        }

        /// <summary>
        /// Exposes the base Hide publicly.
        /// </summary>
        public void Hide(){
            base.Hide();
        }
    }
}
