/*
 * Turns an account-ban response into a message box whose only action quits the application. Show
 * picks the localized text from the state code. For code 111 it also formats a remaining time,
 * which SecondsToStringTimeRemaining scales to minutes, hours or days. Show returns whether a box
 * was shown, so a caller can tell when the code had no case or the remaining time was absent.
 */
using UnityEngine;

namespace Saga
{
    public class AccountBanMessage
    {
        private const string TEXT_FILE_NAME         = "start";
        
        public static bool Show(IMessage _msg)
        {
            bool _isShow                = false;
            
            string _messageBoxText      = null;
            
            switch (_msg.StateCode)
            {
                case 111:
                // Code 111 without "remain_limit_time" leaves the text null, so no box is shown
                // and Show returns false.
                if (_msg.MessageData.ContainsKey("remain_limit_time"))
                {
                    _messageBoxText     = string.Format(I18n.Instance.t("system_ban_limit", TEXT_FILE_NAME), SecondsToStringTimeRemaining(_msg.MessageData["remain_limit_time"].ToLong()));
                }
                break;
                case 112:
                case 113:
                    _messageBoxText    = I18n.Instance.t("system_ban", TEXT_FILE_NAME);
                break;
            }
            
            if (!string.IsNullOrEmpty(_messageBoxText))
            {
                MessageBox.Show(_messageBoxText,
                                delegate(object _sender, MessageBoxConst.MsgBoxResult _result) {
                                    Application.Quit();
                                });
                _isShow                 = true;
            }
            return _isShow;
        }
        
        private static string SecondsToStringTimeRemaining(long _second)
        {
            string _ret                 = string.Empty;
            
            // Integer division truncates. For example, 5400 s is under 86400, so it shows 1 hour,
            // and 59 s shows 0 minutes.
            if (_second < 3600)
            {
                _ret                    = string.Format(I18n.Instance.t("minutes_remain", TEXT_FILE_NAME), _second / 60);
            }
            else if (_second < 86400)
            {
                _ret                    = string.Format(I18n.Instance.t("hours_remain", TEXT_FILE_NAME), _second / 3600);
            }
            else
            {
                _ret                    = string.Format(I18n.Instance.t("days_remain", TEXT_FILE_NAME), _second / 86400);
            }
            return _ret;
        }
    }
}
