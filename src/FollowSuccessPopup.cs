/*
 * Shows the result of a follow request: the followed player's name and the new follow count
 * against its maximum, with an optional caller callback run on closing. The OK button and the
 * frame's close button both hide the popup. The Hide override also runs the stored callback, so
 * the callback is tied to closing through Hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class FollowSuccessPopup : Popup
    {
        /// <summary>
        /// Holds the same callback passed to SetContents; Hide runs it after the base close.
        /// </summary>
        private UnityEngine.Events.UnityAction closeAction;

        public static FollowSuccessPopup Show(OtherPlayer _otherPlayer, int _followNum, int _followMax, UnityEngine.Events.UnityAction _action = null)
        {
            var popup = Popup.Create(500, 400, _gameObject => {
                return _gameObject.AddComponent<FollowSuccessPopup>();
            }) as FollowSuccessPopup;
            popup.SetContents(_otherPlayer, _followNum, _followMax, _action);
            return popup;
        }

        public void SetContents(OtherPlayer _otherPlayer, int _followNum, int _followMax, UnityEngine.Events.UnityAction _action = null)
        {
            // 画面組み立て.
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/FollowSuccess");
            UnityEngine.GameObject instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            instantiate.transform.Find("ButtonOK").GetComponent<Button>().onClick.AddListener(() => 
            {
                Hide();
                
                if (_action != null)
                    _action.Invoke();
                
                SoundPlayer.Instance.PlayButtonOK();
            });

            // The close button belongs to the base popup frame, so it is looked up under this
            // object rather than under the prefab instance.
            Button closeButton = this.transform.Find("Popup/CloseButton").GetComponent<Button>();
            closeButton.onClick.AddListener(() => 
            {
                Hide();
                
                if (_action != null)
                    _action.Invoke();
            });
            
            closeAction = _action;
            
            
            // コンテンツ追加.
            Text textResult = instantiate.transform.Find("ResultText").GetComponent<Text>();
            Text textStatus = instantiate.transform.Find("SatusText").GetComponent<Text>();
            
            // Placeholders are filled by plain string replacement, so the translated texts must
            // contain literal {0} and {1} markers; with a follow count of 3 and a maximum of 50,
            // '{0}/{1}' becomes '3/50'.
            textResult.text     = I18n.Instance.t("result_follow",string.Empty).Replace("{0}",_otherPlayer.name);
            textStatus.text      =I18n.Instance.t("follow_num",string.Empty).Replace("{0}", _followNum.ToString()).Replace("{1}", _followMax.ToString());
        }
        
        protected override void Hide()
        {
            base.Hide();
            if (closeAction != null)
                closeAction.Invoke();
        }
        
    }
}
