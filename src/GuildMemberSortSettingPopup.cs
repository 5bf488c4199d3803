/*
 * Lets the player pick which field the guild member list is sorted by, using four toggles in a
 * popup. Show only creates the window, so the caller must then call SetContents with the current
 * field, the order and an optional label, and subscribe to onSort. Choosing a toggle stores that
 * field and raises onSort with the field and the unchanged order. It then rewrites the label with
 * the localized field name and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class GuildMemberSortSettingPopup : Popup
	{
		/// <summary>
		/// Raised once per selection with the chosen field and the order that was passed to
		/// SetContents.
		/// </summary>
		public event Action<GuildMembersListGenerator.OrderField, GuildMembersListGenerator.Order>		onSort = null;

		
		/// <summary>
		/// Only SetContents sets this, so onSort hands the order back exactly as it was received.
		/// </summary>
		private GuildMembersListGenerator.Order			order;
		private GuildMembersListGenerator.OrderField	orderField = GuildMembersListGenerator.OrderField.LOGIN_AT;

		private Text									textSort			= null;
		
		
		public static GuildMemberSortSettingPopup Show()
		{
			GuildMemberSortSettingPopup popup = Popup.Create(900,300, _gameObject => _gameObject.AddComponent<GuildMemberSortSettingPopup>()) as GuildMemberSortSettingPopup;
			
			return popup;
		}
		

		public void SetContents(GuildMembersListGenerator.OrderField _orderField, GuildMembersListGenerator.Order _order, Text _text = null)
		{
			orderField = _orderField;
			order = _order;
			textSort = _text;

			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/GuildMemberSortSetting"));

			obj.transform.SetParent(contents.transform, false);

			Toggle toggleTotalPower	= obj.transform.Find("Parameter/OrderByTotalPower").GetComponent<Toggle>();
			Toggle toggleRole		= obj.transform.Find("Parameter/OrderByRole").GetComponent<Toggle>();
			Toggle toggleTodayExp	= obj.transform.Find("Parameter/OrderByTodayExp").GetComponent<Toggle>();
			Toggle toggleLoginAt	= obj.transform.Find("Parameter/OrderByLoginAt").GetComponent<Toggle>();
			
			// The current field's toggle is switched on before any listener is attached, so
			// restoring the selection neither raises onSort nor closes the popup. A field matching
			// no case leaves the toggles as the prefab has them.
			switch (orderField)
			{
				case GuildMembersListGenerator.OrderField.TOTAL_POWER  : toggleTotalPower.isOn	= true; break;
				case GuildMembersListGenerator.OrderField.ROLE         : toggleRole.isOn		= true; break;
				case GuildMembersListGenerator.OrderField.TODAY_EXP    : toggleTodayExp.isOn	= true; break;
				case GuildMembersListGenerator.OrderField.LOGIN_AT     : toggleLoginAt.isOn		= true; break;
			}

			// Unity raises onValueChanged for both on and off, and ChangeField ignores the off
			// calls, so moving between toggles sorts only once.
			toggleTotalPower.onValueChanged.AddListener((_bool) =>
			{
				ChangeField(GuildMembersListGenerator.OrderField.TOTAL_POWER, _bool);
			}
			);

			toggleRole.onValueChanged.AddListener((_bool) =>
			{
				ChangeField(GuildMembersListGenerator.OrderField.ROLE, _bool);
			}
			);

			toggleTodayExp.onValueChanged.AddListener((_bool) =>
			{
				ChangeField(GuildMembersListGenerator.OrderField.TODAY_EXP, _bool);
			}
			);

			toggleLoginAt.onValueChanged.AddListener((_bool) =>
			{
				ChangeField(GuildMembersListGenerator.OrderField.LOGIN_AT, _bool);
			}
			);

		}


		private void ChangeField(GuildMembersListGenerator.OrderField _orderField, bool _bool)
		{
			// Only the toggle being turned on acts. For example, going from LOGIN_AT to ROLE fires
			// false for LOGIN_AT, which is ignored, and true for ROLE, which sorts by ROLE.
			if (_bool)
			{
				SoundPlayer.Instance.PlayButtonOK();
				orderField = _orderField;
				OnSort();
			}
		}

		private void OnSort()
		{
			if (onSort != null)
			{
				onSort(orderField, order);
			}

			// A field matching no case sets the label to an empty string.
			string sortText = string.Empty;

			switch (orderField)
			{
				case GuildMembersListGenerator.OrderField.TOTAL_POWER  : sortText = I18n.Instance.t("total_power");  break;
				case GuildMembersListGenerator.OrderField.ROLE         : sortText = I18n.Instance.t("role");         break;
				case GuildMembersListGenerator.OrderField.TODAY_EXP    : sortText = I18n.Instance.t("todays_exp");   break;
				case GuildMembersListGenerator.OrderField.LOGIN_AT     : sortText = I18n.Instance.t("order_login"); break;
			}
			
			// 決定音再生
			SoundPlayer.Instance.PlayButtonOK();

			// The label is optional; without it only the event is raised.
			if (textSort != null)
			{
				textSort.text = sortText;
			}

			Hide();
		}
		
	}
}
