using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	/// <summary>
	/// Asks the player to confirm an enhancement or evolution that uses up valuable materials
	/// (a high skill level or many stars). OK runs the action set with SetOKAction.
	/// </summary>
	public class WarningEnhancePopup : Popup
	{
		public enum TYPE
		{
			ENHANCE,
			EVOLUTION,
		}

		private const string TEXT_FILE_NAME = "blacksmith";

		private GameObject content;
		private UnityAction okAction;
		private bool isHidden;

		public static WarningEnhancePopup Show()
		{
			return Popup.Create(600.0f, 450.0f, (GameObject _gameObject) => {
				return _gameObject.AddComponent<WarningEnhancePopup>();
			}) as WarningEnhancePopup;
		}

		public void SetContents(TYPE _type)
		{
			I18n.Instance.Load(TEXT_FILE_NAME);

			this.content = GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/WarningEnhance"));
			this.content.transform.SetParent(this.contents.transform, false);

			string key = (_type == TYPE.EVOLUTION) ? "warning_evolution_material" : "warning_enhance_material";
			this.content.transform.Find("Text").GetComponent<StyledText>().text = I18n.Instance.t(key, TEXT_FILE_NAME);
			this.content.transform.Find("WarningSkillLevel").gameObject.SetActive(false);
			this.content.transform.Find("WarningStar").gameObject.SetActive(false);

			this.content.transform.Find("Buttons/Button_OK").GetComponent<Button>().onClick.AddListener(() => {
				SoundPlayer.Instance.PlayButtonOK();
				if (this.okAction != null)
				{
					this.okAction();
				}
				// The action may have closed the popup already.
				this.Hide();
			});
			this.content.transform.Find("Buttons/Button_Cancel").GetComponent<Button>().onClick.AddListener(() => {
				SoundPlayer.Instance.PlayButtonCancel();
				this.Hide();
			});
		}

		public void SetOKAction(UnityAction _action)
		{
			this.okAction = _action;
		}

		/// <summary>
		/// Warns that materials of skill level _skillLevel or more are used.
		/// </summary>
		public void ShowWarningSkillLevel(int _skillLevel)
		{
			Transform warning = this.content.transform.Find("WarningSkillLevel");
			warning.gameObject.SetActive(true);
			warning.GetComponent<StyledText>().text = string.Format(I18n.Instance.t("warning_skill_level_with_num", TEXT_FILE_NAME), _skillLevel);
		}

		/// <summary>
		/// Warns that materials of _star stars or more are used.
		/// </summary>
		public void ShowWarningStar(int _star)
		{
			Transform warning = this.content.transform.Find("WarningStar");
			warning.gameObject.SetActive(true);
			warning.GetComponent<StyledText>().text = string.Format(I18n.Instance.t("warning_star_with_num", TEXT_FILE_NAME), _star);
		}

		/// <summary>
		/// Closes the popup; a second call does nothing.
		/// </summary>
		public new void Hide()
		{
			if (this.isHidden)
			{
				return;
			}
			this.isHidden = true;
			base.Hide();
		}
	}
}
