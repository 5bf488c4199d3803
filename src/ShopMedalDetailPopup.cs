/*
 * Shows the detail view for a single memory medal token. Show creates an empty 600x450 popup;
 * SetContents then loads the "UI/Shop/ShopMedalDetail" prefab into the contents area and hands the
 * token id to its view, which does all the display work.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    public class ShopMedalDetailPopup: Popup {
        //思い出メダル詳細UIViwer
        private ShopMedalDetailUIView shopMedalDetailUIView;

        /// <summary>
        /// Declared with new to hide the base Show; SetContents must follow.
        /// </summary>
        public static new ShopMedalDetailPopup Show(float _width = 600, float _height = 450)
        {
            var popup = Popup.Create (_width, _height, (GameObject _gameObject) => {
                return _gameObject.AddComponent<ShopMedalDetailPopup>();
            }) as ShopMedalDetailPopup;

            return popup;
        }

        /*------------------------------------------------------
                  思い出メダル詳細ポップアップ コンテンツセット
        ------------------------------------------------------*/
        public void SetContents(int _tokenId) {

            //ポップアップ生成
            var PartsObject = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Shop/ShopMedalDetail"));
            PartsObject.transform.SetParent(this.contents.transform, false);

                //UIViewクラスからインスタンス生成
            this.shopMedalDetailUIView = PartsObject.GetComponent<ShopMedalDetailUIView>();

            // Only the token id is passed on; all lookups and layout happen in the view.
            this.shopMedalDetailUIView.Initialize(_tokenId);

        }

        /// <summary>
        /// Exposes the base Hide publicly.
        /// </summary>
        public void Hide(){
            base.Hide();
        }
    }
}
