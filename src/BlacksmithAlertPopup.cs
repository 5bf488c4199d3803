/*
 * Shows a 500 by 350 alert under the UI/PopupRoot root, with one OK button that closes it and
 * plays the cancel sound. The alert type picks a text key from the blacksmith file and fills its
 * placeholder from the option dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Saga
{
	public class BlacksmithAlertPopup : Popup
	{
		public enum AlertType : int
		{
			CHOOSE_LIMIT = 0,
		}
		private const string TEXT_FILE_NAME = "blacksmith";

		public static BlacksmithAlertPopup Show(BlacksmithAlertPopup.AlertType _alertType, Dictionary <string, object> _optionParam)
		{
			BlacksmithAlertPopup popup = Create (500f, 350f,
				_gameObject => { return _gameObject.AddComponent <BlacksmithAlertPopup> (); }, 
				"UI/PopupRoot") as BlacksmithAlertPopup;
			popup.SetContents (_alertType, _optionParam);
			return popup;
		}

		private void SetContents(BlacksmithAlertPopup.AlertType _alertType, Dictionary <string, object> _optionParam)
		{
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject> ("UI/Popup/BlacksmithAlert"));
			content.transform.SetParent (contents.transform, false);
			content.transform.Find ("Buttons/Button_OK").
			GetComponent <Button> ().onClick.AddListener (
				() => {
					//  ポップアップを終了
					Hide();
					SoundPlayer.Instance.PlayButtonCancel ();
				}
			);


			I18n.Instance.Load (TEXT_FILE_NAME);
			string alertText = string.Empty;
			// Only CHOOSE_LIMIT is handled; any other value leaves the body text as the prefab has
			// it.
			switch (_alertType) {
			case BlacksmithAlertPopup.AlertType.CHOOSE_LIMIT:
				alertText = "alert_chose_limit_equipment_with_num";
				// _optionParam must contain limit_num, or the indexer throws KeyNotFoundException;
				// the value fills placeholder {0} of the localized format string.
				content.transform.Find ("Text").GetComponent <StyledText>().text = string.Format (I18n.Instance.t (alertText, TEXT_FILE_NAME), _optionParam ["limit_num"]);
				break;
			}

			content.transform.Find ("Buttons/Button_OK/Text").GetComponent<StyledText> ().text = I18n.Instance.t ("ok", string.Empty);
		}
	}
}
