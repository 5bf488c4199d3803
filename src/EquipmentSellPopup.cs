/*
 * Final confirmation for selling equipment. Show only creates the popup; SetContents then takes
 * the token holder, price, icon objects and sell action. The icons are moved into the scroll area
 * and their marks reset. The price and the held amount are shown, each with a token icon. Cancel
 * closes the popup, while OK runs sellAction and plays a sound without closing it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// 装備売却の最終確認ポップアップ
	/// </summary>
	public class EquipmentSellPopup : Popup
	{
		protected UnityEngine.Events.UnityAction sellAction = null;

		public static EquipmentSellPopup Show()
		{
			var component = Popup.Create(800.0f, 650.0f, (GameObject _gameObject) => {
                return _gameObject.AddComponent<EquipmentSellPopup>();
            });
			var popup = component as EquipmentSellPopup;

			return popup;
		}

		public void SetContents(Token _token, int _price, List<GameObject> _gameObjects, UnityEngine.Events.UnityAction _sellAction)
		{
			this.sellAction = _sellAction;
			
			GameObject prefab = Resources.Load<GameObject>("UI/Popup/EquipmentSell");
			UnityEngine.Object view = GameObject.Instantiate(prefab);
			GameObject obj = view as GameObject;
			obj.transform.SetParent(this.contents.transform, false);

			Transform parent = obj.transform.Find("Equipment/Scroll/EquipmentArea");
			
			// The caller's objects are reparented, not copied, and each must carry an
			// EquipmentIcon. Their selection, enhance and disabled marks are cleared for display.
			for(int i = 0; i < _gameObjects.Count; i++)
			{
				GameObject gameObject = _gameObjects[i];
				gameObject.transform.SetParent(parent, false);
				
				EquipmentIcon equipmentIcon = gameObject.GetComponent<EquipmentIcon>();
				equipmentIcon.HideSelectIcon();
				equipmentIcon.SetStateEnhanceTarget(false);
				equipmentIcon.SetStateDisable(false);
			}

			Text textAcquisition = obj.transform.Find("Acquisition/TextAcquisition").GetComponent<Text>();
			textAcquisition.text = _price.ToString();
			
			// 取得するリソース
			Transform acquisitionContent = obj.transform.Find("Acquisition/Token");
			
			// The same content pair is read below for the held amount, so both rows show the same
			// token.
			ItemIcon itemIconForAcquisition = ItemHelper.CreateIcon(5, 5002, 0);
			itemIconForAcquisition.ChangeScale(0.45f);
			itemIconForAcquisition.transform.SetParent(acquisitionContent, false);
			
			int haveAmount = _token.Get(5002);
			Text textHaveAmount = obj.transform.Find("HaveToken/HaveAmount").GetComponent<Text>();
			// A held amount of -1 is shown as 0.
			textHaveAmount.text = string.Format(I18n.Instance.t("have_amount"), (haveAmount == -1 ? 0 : haveAmount));
			
			// 現在のリソース
			Transform resourceContent = obj.transform.Find("HaveToken/Token");
			
			ItemIcon itemIconForHaveAmount = ItemHelper.CreateIcon(5, 5002, 0);
			itemIconForHaveAmount.ChangeScale(0.45f);
			itemIconForHaveAmount.transform.SetParent(resourceContent, false);
			
			Button cancelButton = obj.transform.Find("ButtonCancel").GetComponent<Button>();
			cancelButton.onClick.AddListener(() => {
				this.Hide();
				SoundPlayer.Instance.PlayButtonCancel();
			});
			
			Button okButton = obj.transform.Find("ButtonOK").GetComponent<Button>();
			// OK does not close the popup; it stays open unless the action closes it through the
			// public Hide.
			okButton.onClick.AddListener(() => {
				if(this.sellAction != null)
				{
					this.sellAction();
				}
				
				SoundPlayer.Instance.PlayButtonOK();
			});
		}

		/// <summary>
		/// Public so code outside the popup, such as a sell action, can close it through the base
		/// close.
		/// </summary>
		public void Hide()
		{
			base.Hide();
		}
	}
}
