/*
 * Shows a title and a scrollable body of help text in a fixed 900 by 600 popup. Unlike the other
 * popups here, Show fills the contents itself, so callers need not call SetContents.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class HelpPopup : Popup
	{
		public static HelpPopup Show(string _title, string _info)
		{
			HelpPopup popup = Popup.Create(900.0f, 600.0f, _gameObject => _gameObject.AddComponent<HelpPopup>()) as HelpPopup;

			popup.SetContents(_title, _info);

			return popup;
		}
		
		
		public void SetContents(string _title, string _info)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/HelpPopup"));

			obj.transform.SetParent(contents.transform, false);


			// Both paths must exist in the HelpPopup prefab, because Find returns null otherwise
			// and GetComponent on it would fail.
			Text	textTitle	= obj.transform.Find("TitleBase/Title").GetComponent<Text>();

			Text	textInfo	= obj.transform.Find("InfoScroll/Info").GetComponent<Text>();

			textTitle.text	= _title;

			textInfo.text	= _info;
		}


		protected override void Hide()
		{
			base.Hide();
		}
	}
}
