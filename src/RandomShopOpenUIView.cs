/*
 * Fills the shop notice texts from the shop text file and handles two buttons. OK loads the shop
 * scene for the stored id. Cancel closes the popup through BaseHide, which does nothing until the
 * popup is ready.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class RandomShopOpenUIView : MonoBehaviour
	{
		private const string TEXT_FILE_NAME = "shop";

		[SerializeField] private Text textCancel;
		[SerializeField] private Text textOk;
		[SerializeField] private Text textBody;
		[SerializeField] private Text textTitle;

		private int shopId;
		private RandomShopOpenPopup popup;

		public void Initialize(int _shopId, RandomShopOpenPopup _popup)
		{
			shopId = _shopId;
			popup = _popup;
			
			// The shop id picks the name key, so 3 gives "shop_name_3"; that name fills the title,
			// body and OK-button formats.
			string shopName = I18n.Instance.t("shop_name_" + _shopId, TEXT_FILE_NAME);

			textTitle.text = string.Format(I18n.Instance.t("appear_shop_with_name", TEXT_FILE_NAME), shopName);
			textBody.text = string.Format(I18n.Instance.t("appear_shop_detail_with_name", TEXT_FILE_NAME), shopName);
			textOk.text = string.Format(I18n.Instance.t("button_to_shop_with_name", TEXT_FILE_NAME), shopName);
			textCancel.text = I18n.Instance.t("button_later", TEXT_FILE_NAME);
		}

		public void OnOk()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.SHOP, shopId);
		}

		public void OnCancel()
		{
			popup.BaseHide();
		}
	}
}
