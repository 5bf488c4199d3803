/*
 * Tells the player the shop is sold out and offers only a Close button. The message depends on the
 * shop data: a non-zero resetContentType selects the plain sold-out text. Zero selects the
 * automatic-refresh text, which includes the next update time.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class ShopSoldoutPopup : Popup
    {
        private const string TEXT_FILE_NAME = "shop";

        /// <summary>
        /// Declared with new to hide the base Show; SetContents must follow.
        /// </summary>
        public static new ShopSoldoutPopup Show(float _width = 720, float _height = 450)
        {
            var popup = Popup.Create (_width, _height, (GameObject _gameObject) => {
                return _gameObject.AddComponent<ShopSoldoutPopup>();
            }) as ShopSoldoutPopup;

            return popup;
        }

        public void SetContents(ShopData _data)
        {
            //ポップアップ生成
            var popup = GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Popup/ShopSoldout"));
            popup.transform.SetParent(this.contents.transform, false);

            // body
            var body = popup.transform.Find("LabelBody").GetComponent<I18nText>();
            // A non-zero reset cost type picks the plain message, which has no parameters.
            if (_data.resetContentType != 0)
            {
              body.SetText("message_soldout", ShopSoldoutPopup.TEXT_FILE_NAME, null);
            }
            else 
            {
              // 自動更新だけ
              body.SetText("message_soldout_auto", ShopSoldoutPopup.TEXT_FILE_NAME, new System.Collections.Generic.Dictionary<string, string>
                         { 
                           {
                            "0", string.Format ("{0:D2}", _data.nextUpdateTime.Hour) + ":" + string.Format ("{0:D2}", _data.nextUpdateTime.Minute)
                           }
                         });
            }

            // 閉じるボタン
            var cancelButton = popup.transform.Find("CloseButton").GetComponent<Button>();
            // Closing plays the cancel sound after hiding.
            cancelButton.onClick.AddListener(() => {
                Hide();
                SoundPlayer.Instance.PlayButtonCancel();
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
