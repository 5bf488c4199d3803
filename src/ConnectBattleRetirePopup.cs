/*
 * Asks the player to confirm retiring from a connect battle. Show sizes the popup by stamina: 450
 * tall when stamina is positive, 400 otherwise. SetContents makes the same split: with stamina it
 * shows the amount and the experience note and raises the description, and without stamina it
 * hides them. The description text is chosen from four keys by stamina and _toGuild. OK reports OK
 * and closes through base.Hide; Cancel and any other close through the override report CANCEL.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	//クエストボス撤退
	public class ConnectBattleRetirePopup : Popup
	{
		/// <summary>
		/// Receives one result per close: OK from PressButtonCallback or CANCEL from the Hide
		/// override.
		/// </summary>
		private Action<MessageBoxConst.MsgBoxResult> resultCallback;
		
		public static ConnectBattleRetirePopup Show(Transform _parent, int _stamina, bool _toGuild, Action<MessageBoxConst.MsgBoxResult> _resultCallback)
		{
			int height = 450;
			// For example, stamina 0 or -1 gives a 400-high popup, and stamina 10 gives 450.
			if(_stamina <= 0)
			{
				height = 400;
			}
			
			var component = Popup.Create(600.0f, height, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConnectBattleRetirePopup>();
			});
			
			var popup = component as ConnectBattleRetirePopup;
			
			popup.SetContents(_stamina, _toGuild);
			
			popup.resultCallback = _resultCallback;
			
			popup.transform.SetParent(_parent, false);
			
			return popup;
		}
		
		public void SetContents(int _stamina, bool _toGuild)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/Popup/ConnectBattleRetire");
			UnityEngine.Object view = GameObject.Instantiate(prefab);
			GameObject obj = view as GameObject;
			obj.transform.SetParent(this.contents.transform, false);
			
			// The description sits at y 110 above the stamina row when that row is shown, and at
			// 40 when it is hidden.
			if(_stamina > 0)
			{
				StyledText textDescription = obj.transform.Find("Description").GetComponent<StyledText>();
				textDescription.text = _toGuild ? I18n.Instance.t("retire_and_move_guild", "connectbattle") : I18n.Instance.t("confirm_connectbattle_retire");
				
				RectTransform rectTransform = obj.transform.Find("Description").GetComponent<RectTransform>();
				if(rectTransform != null)
				{
					rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 110.0f);
				}
				
				obj.transform.Find("ExpDescription").gameObject.SetActive(true);
				
				StyledText textStamina = obj.transform.Find("Stamina/TextStamina").GetComponent<StyledText>();
				textStamina.text = _stamina.ToString();
				
				obj.transform.Find("Stamina").gameObject.SetActive(true);
			}
			else
			{
				StyledText textDescription = obj.transform.Find("Description").GetComponent<StyledText>();
				textDescription.text = _toGuild ? I18n.Instance.t("join_retire_and_move_guild", "connectbattle") : I18n.Instance.t("confirm_connectbattle_join_retire");
				
				RectTransform rectTransform = obj.transform.Find("Description").GetComponent<RectTransform>();
				if(rectTransform != null)
				{
					rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 40.0f);
				}
				
				obj.transform.Find("ExpDescription").gameObject.SetActive(false);
				
				obj.transform.Find("Stamina").gameObject.SetActive(false);
			}
			
			Button okButton = obj.transform.Find("OkButton").GetComponent<Button>();
			okButton.onClick.AddListener(() => {
				SoundPlayer.Instance.PlayButtonOK();
				
				this.PressButtonCallback(MessageBoxConst.MsgBoxResult.OK);
			});
			
			Button cancelButton = obj.transform.Find("CancelButton").GetComponent<Button>();
			cancelButton.onClick.AddListener(() => {
				SoundPlayer.Instance.PlayButtonCancel();
				
				this.Hide();
			});
		}
		
		/// <summary>
		/// Calls base.Hide directly, skipping the override, so the callback does not also receive
		/// CANCEL after OK.
		/// </summary>
		private void PressButtonCallback(MessageBoxConst.MsgBoxResult _result)
		{
			if(this.resultCallback != null)
			{
				this.resultCallback(_result);
			}
			
			base.Hide();
		}
		
		#region Object And Popup Destructor
		/// <summary>
		/// Reached from the Cancel button and from any close that goes through the override; it
		/// reports CANCEL before closing.
		/// </summary>
		protected override void Hide()
		{
			if(this.resultCallback != null)
			{
				this.resultCallback(MessageBoxConst.MsgBoxResult.CANCEL);
			}
			
			base.Hide();
		}
		#endregion
	}
}
