/*
 * Header of the item information view: a title, an optional held-amount text, and an anchor object
 * that the item icon is placed under.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ItemInformationHeaderUIView : MonoBehaviour
	{
		[SerializeField]
		protected I18nText	titleText = null;
		[SerializeField]
		protected I18nText	haveText = null;
		[SerializeField]
		protected GameObject itemIcon = null;
		
		public void SetTextTitle(string _title = "")
		{
			titleText.text = _title;
		}


		public void SetTextTitleAmount(string _title = "", string _have = "")
		{
			titleText.text = _title;
			// The localized have_amount pattern receives _have as its first format argument.
			haveText.text = string.Format(I18n.Instance.t("have_amount"), _have);
		}


		public GameObject icon
		{
			get { return itemIcon; }
		}
	}
}
