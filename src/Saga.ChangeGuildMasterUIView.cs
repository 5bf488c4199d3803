/*
 * Drives a confirmation dialog whose body comes from a localized template and which has one
 * checkbox. Initialize fills the text and clears both the checkbox image and the stored
 * "change_master_popup_flag" key. OnCheck keeps that key in step with the checkbox. OK runs the
 * registered action and then hides, and Close only hides. Hiding is delegated entirely to the
 * callback the owner supplied through SetHideAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
    public class ChangeGuildMasterUIView : MonoBehaviour
    {
        [SerializeField]
        private Text textBody;

        [SerializeField]
        private GameObject goCheck;

        private UnityAction hideAction;
        private UnityAction onOKAction;

        private Boolean check;

        public void Initialize()
        {
            textBody.text = String.Format(I18n.Instance.t("confirm_change_guild_master_to_you", "guild"), 14);
            goCheck.SetActive(false);
            EncryptedPlayerPrefs.DeleteKey("change_master_popup_flag");
        }

        public void OnCheck()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // The box flips on every tap; the field is not reset by Initialize, so it keeps its
            // last value if the view is reused.
            check = !check;
            goCheck.SetActive(check);
            
            if(check == true)
            {
                // While checked, the key holds today's date as text, and unchecking deletes it, so
                // the key's presence alone records a ticked box.
                EncryptedPlayerPrefs.SetString("change_master_popup_flag", DateTime.Today.ToString());
            }
            else
            {
                EncryptedPlayerPrefs.DeleteKey("change_master_popup_flag");
            }
        }

        public void OnOk()
        {
            SoundPlayer.Instance.PlayButtonOK();

            if (onOKAction != null)
            {
                onOKAction();
            }
            // Hide runs after the OK action, so the action still sees the dialog open; with no
            // action set, OK just closes.
            Hide();
        }

        public void OnClose()
        {
            SoundPlayer.Instance.PlayButtonCancel();
            Hide();
        }

        public void Hide()
        {
            if (hideAction != null)
            {
                hideAction();
            }
        }

        public void SetHideAction(UnityAction _action)
        {
            hideAction = _action;
        }

        public void SetOnOKAction(UnityAction _action)
        {
            onOKAction = _action;
        }
    }
}
