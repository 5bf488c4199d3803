/*
 * A debug panel that shows and edits the account stored on the device. It reads the volatile and
 * involatile copies of the account and prints them one after the other. Its buttons clear the
 * resource cache, delete PlayerPrefs, reset both copies to a new Account, or overwrite the player
 * ID in both copies. Each button that changes settings or account data rereads both copies
 * afterwards, so the text shows what is stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class AccountDebugWindow : MonoBehaviour
    {
        [SerializeField]
        private InputField playerIDText;
        [SerializeField]
        private Text infoText;

        void Awake()
        {
            LoadPID();
        }
        
        void OnEnable()
        {
            // Reloading on every enable discards an unsaved edit in the PID field when the panel
            // is reopened.
            LoadPID();
            RefreshInfoText();
        }
        
        void OnDisable()
        {
            
        }
        
        private void LoadPID()
        {
            Account account     = Account.LoadFromVolatileStorage();
            
            this.playerIDText.text = account.playerId.ToString();
        }
        
        private void RefreshInfoText()
        {
            Account va       = Account.LoadFromVolatileStorage();
            Account it       = Account.LoadFromInvolatileStorage();
            
            this.infoText.text  = string.Format("[揮発] PID:{0}\nAccount:{1}\nhash:{2}, tz:{3}",
                                                va.playerId, va.accountId, va.hash, va.timeZone);
            this.infoText.text += "\n";
            this.infoText.text += string.Format("[不揮発] PID:{0}\nAccount:{1}\nhash:{2}, tz:{3}",
                                                it.playerId, it.accountId, it.hash, it.timeZone);
        }
        
        public void OnCacheClearButton()
        {
            Singleton<ResourceManager>.Instance.CacheClear();
            Singleton<ResourceManager>.Instance.ResetState();
        }
        
        public void OnSettingClearButton()
        {
            // RefreshInfoText then shows what the two storages hold after the deletion.
            PlayerPrefs.DeleteAll();
            
            RefreshInfoText();
        }
        
        public void OnAccountClearButton()
        {
            // Saving a fresh Account to both storages clears the volatile and involatile records
            // together.
            Account account     = new Account();
            account.SaveForVolatileStorage(true);
            account.SaveForInvolatileStorage(true);
            
            RefreshInfoText();
        }
        
        public void OnPIDChangeButton()
        {
            Account account     = Account.LoadFromVolatileStorage();

            // Convert.ToInt32 throws FormatException on empty or non-numeric input, before either
            // save runs, so both stored copies stay unchanged.
            account.playerId    = Convert.ToInt32(playerIDText.text);
            account.SaveForVolatileStorage(true);
            account.SaveForInvolatileStorage(true);
            
            RefreshInfoText();
        }
    }
}
