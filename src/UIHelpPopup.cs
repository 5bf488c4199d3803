/*
 * Fills a help popup's title and body texts, found by child path under this object, and shows the
 * popup. Hide simply deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class UIHelpPopup : MonoBehaviour
	{
		public void Show(string _title, string _text)
		{
			Text textTitle = transform.Find("BG/TitleBase/Title").GetComponent<Text>();
			Text textInfo = transform.Find("BG/InfoScroll/Info").GetComponent<Text>();
			textTitle.text = _title;
			textInfo.text = _text;
			this.gameObject.SetActive(true);
		}
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
