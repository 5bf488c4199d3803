/*
 * Shows a confirmation for giving a guild role to a named member. Initialize resets both
 * master-only labels, sets the role display and the message, then turns the labels back on only
 * for the master role. OK runs the caller's action, and Cancel closes through the owning popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GuildConfirmChangeRoleUIView : MonoBehaviour
    {
        /// <summary>団長交代ラベルオブジェクト.</summary>
        [SerializeField]
        private GameObject goLabelChangeMaster;

        /// <summary>確認テキストのオブジェクト.</summary>
        [SerializeField]
        private Text textConfirm;

        [SerializeField]
        private GuildRole guildRole;

        [SerializeField]
        private GameObject goLabelCautionChangeMaster;

        private GuildConfirmChangeRolePopup popup;
        private Action onOKAction;

        public void Initialize(String _name, GuildConst.ROLE _role, GuildConfirmChangeRolePopup _popup)
        {
            popup = _popup;
            // Both labels are hidden first, so a view reused for a non-master role doesn't keep
            // them from an earlier master request.
            goLabelChangeMaster.SetActive(false);
            goLabelCautionChangeMaster.SetActive(false);
            guildRole.Initialize(_role);
            textConfirm.text = String.Format(I18n.Instance.t("message_give_role_with_name", "guild"), _name);
            switch (_role)
            {
                case GuildConst.ROLE.MASTER:
                    goLabelChangeMaster.SetActive(true);
                    goLabelCautionChangeMaster.SetActive(true);
                    break;
            }
        }

        public void SetOnOKAction(Action _action)
        {
            onOKAction = _action;
        }

        public void OnCancel()
        {
            SoundPlayer.Instance.PlayButtonCancel();
            popup.Hide();
        }

        public void OnOK()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // With no action set, OK only plays the sound and the popup stays open.
            if (onOKAction != null)
            {
                onOKAction();
                popup.Hide();
            }
        }
    }
}
