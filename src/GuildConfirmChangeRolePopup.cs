/*
 * Asks for confirmation before a guild member's role is changed, delegating the text and buttons
 * to a GuildConfirmChangeRoleUIView that also receives this popup. The caller calls Show, then
 * SetContents, then SetOnOKAction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GuildConfirmChangeRolePopup : Popup
    {
        /// <summary>
        /// Assigned only by SetContents; calling SetOnOKAction before it leaves this null and
        /// throws.
        /// </summary>
        private GuildConfirmChangeRoleUIView view;

        public static GuildConfirmChangeRolePopup Show(float _width = 650 , float _height = 400)
        {
            var popup = Create(_width, _height, _gameObject => {
                return _gameObject.AddComponent<GuildConfirmChangeRolePopup>();
            }) as GuildConfirmChangeRolePopup;
            return popup;
        }

        public void SetContents(string _name, GuildConst.ROLE _role)
        {
            // 画面組み立て.
            var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/GuildConfirmChangeRole");

            var instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            view = instantiate.GetComponent<GuildConfirmChangeRoleUIView>();
            view.Initialize(_name, _role , this);
        }

        public void SetOnOKAction(System.Action _action)
        {
            view.SetOnOKAction(_action);
        }

        /// <summary>
        /// Public so that the view, which holds a reference to this popup, can close it.
        /// </summary>
        public void Hide()
        {
            base.Hide();
        }
    }
}
