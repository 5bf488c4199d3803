/*
 * Fills the detail panel of one equipment and, on request, a second column with the values it
 * would have after an enhancement or evolution. Initilize must run first, because it stores the
 * evolution flag that GetLevelText and SetDataAfter read. It also clears both icon roots and hides
 * the after column until SetDataAfter shows it. The caller supplies icons and button actions
 * separately through SetIcon, SetIconAfter and the Set…Action methods. The serialized references
 * are used without null checks, so each must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Saga
{
	/// <summary>
	/// Detail of one equipment: name, level, skill and stats, and, on the blacksmith, the same
	/// values after the enhancement or evolution being prepared.
	/// </summary>
	public class EquipmentDetailUIView : MonoBehaviour
	{
		[SerializeField] private Transform iconRoot;
		[SerializeField] private Transform iconAfterRoot;
		[SerializeField] private Text textName;
		[SerializeField] private Text textLevel;
		[SerializeField] private Text textSkillName;
		[SerializeField] private Text textSkillLevel;
		[SerializeField] private Text textSkillDetail;
		[SerializeField] private Text textRestriction;
		[SerializeField] private Text[] textParameterNames;
		[SerializeField] private Text[] textParameterValues;
		[SerializeField] private GameObject goAfter;
		[SerializeField] private Text textLevelAfter;
		[SerializeField] private Text textSkillLevelAfter;
		[SerializeField] private Text textSkillLevelUpRate;
		[SerializeField] private Text[] textParameterValuesAfter;
		[SerializeField] private Button buttonEnhance;
		[SerializeField] private Button buttonEvolution;
		[SerializeField] private Button buttonFavorite;
		[SerializeField] private GameObject goFavoriteOn;

		private Equipment data;
		/// <summary>
		/// True for the evolution view, where levels show only the max level and the skill up rate
		/// is blank.
		/// </summary>
		private bool isEvolution;
		/// <summary>
		/// Kept in a field and read only when the favourite button is pressed.
		/// </summary>
		private Action favoriteAction;

		/// <summary>
		/// Shows _equipment. Another player's equipment has no enhance, evolve or favourite
		/// buttons; the evolution view shows max levels rather than levels.
		/// </summary>
		public void Initilize(Equipment _equipment, bool _isOtherPlayer = false, bool _isEvolution = false)
		{
			this.data = _equipment;
			this.isEvolution = _isEvolution;

			// Old icons are destroyed; the caller adds new ones afterwards with SetIcon and
			// SetIconAfter.
			this.ClearChildren(this.iconRoot);
			this.ClearChildren(this.iconAfterRoot);

			this.textName.text = _equipment.itemName;
			this.textLevel.text = this.GetLevelText(_equipment);

			// A skill id of 0 counts as no skill, and all three skill texts are blanked.
			if (_equipment.skill != null && _equipment.skill.skillId != 0)
			{
				this.textSkillName.text = _equipment.skill.skillName;
				this.textSkillLevel.text = _equipment.skillLevel + "/" + _equipment.maxSkillLevel;
				this.textSkillDetail.text = Skill.GetAutoSkillDetail(_equipment.skill.skillId, _equipment.skillLevel);
			}
			else
			{
				this.textSkillName.text = string.Empty;
				this.textSkillLevel.text = string.Empty;
				this.textSkillDetail.text = string.Empty;
			}

			// The restriction lists arrive only with the master data of the equipment.
			bool hasRestrictionData = _equipment.raceRestrictions != null && _equipment.typeRestrictions != null && _equipment.genderRestrictions != null;
			// Restriction text shows only when all three restriction lists are present and
			// IsRestrictions() returns false; otherwise it is blank.
			this.textRestriction.text = (!hasRestrictionData || _equipment.IsRestrictions()) ? string.Empty : this.GetRestrictionText(_equipment);

			// Walks the shorter of the two text arrays and blanks the slots past the displayed key
			// count: 4 slots and 2 keys leave slots 2 and 3 empty.
			for (int i = 0; i < this.textParameterNames.Length && i < this.textParameterValues.Length; i++)
			{
				bool isShown = i < _equipment.displayParameterKeys.Count;
				this.textParameterNames[i].text = isShown ? I18n.Instance.t(_equipment.displayParameterKeys[i], string.Empty) : string.Empty;
				this.textParameterValues[i].text = isShown ? _equipment.GetDisplayParameter(i).ToString() : string.Empty;
			}

			// The after column stays hidden until SetDataAfter gets a non-null equipment.
			this.goAfter.SetActive(false);

			this.buttonEnhance.gameObject.SetActive(!_isOtherPlayer);
			this.buttonEvolution.gameObject.SetActive(!_isOtherPlayer);
			this.buttonFavorite.gameObject.SetActive(!_isOtherPlayer);
			this.SetFavoriteStatus(_equipment.favorite);
		}

		/// <summary>
		/// Puts the icon of the equipment shown.
		/// </summary>
		public void SetIcon(GameObject _icon)
		{
			this.ClearChildren(this.iconRoot);
			// SetParent with false keeps the icon's local layout instead of its world position.
			_icon.transform.SetParent(this.iconRoot, false);
		}

		/// <summary>
		/// Puts the icon of the equipment after the evolution.
		/// </summary>
		public void SetIconAfter(GameObject _icon)
		{
			this.ClearChildren(this.iconAfterRoot);
			_icon.transform.SetParent(this.iconAfterRoot, false);
		}

		/// <summary>
		/// Shows the values after the enhancement or evolution; null hides them. For an
		/// enhancement, _skillLevelUpRate is the chance in percent that the skill level rises.
		/// </summary>
		public void SetDataAfter(Equipment _after, int _skillLevelUpRate = 0)
		{
			if (_after == null)
			{
				this.goAfter.SetActive(false);
				return;
			}

			this.goAfter.SetActive(true);
			this.textLevelAfter.text = this.GetLevelText(_after);
			this.textSkillLevelAfter.text = _after.skillLevel + "/" + _after.maxSkillLevel;
			// The rate is blank in the evolution view; for an enhancement, 25 shows as 25%.
			this.textSkillLevelUpRate.text = this.isEvolution ? string.Empty : _skillLevelUpRate + "%";

			// The key count of _after decides which of the after slots are filled; the others are
			// blanked.
			for (int i = 0; i < this.textParameterValuesAfter.Length; i++)
			{
				bool isShown = i < _after.displayParameterKeys.Count;
				this.textParameterValuesAfter[i].text = isShown ? _after.GetDisplayParameter(i).ToString() : string.Empty;
			}
		}

		public void SetEnhanceAction(UnityAction _action)
		{
			this.buttonEnhance.onClick.RemoveAllListeners();
			this.buttonEnhance.onClick.AddListener(_action);
		}

		public void SetEvolutionAction(UnityAction _action)
		{
			this.buttonEvolution.onClick.RemoveAllListeners();
			this.buttonEvolution.onClick.AddListener(_action);
		}

		/// <summary>
		/// Runs _action when the favourite button is pressed.
		/// </summary>
		public void SetFavoriteAction(Action _action)
		{
			this.favoriteAction = _action;
			this.buttonFavorite.onClick.RemoveAllListeners();
			// The button sound plays even when no action is set.
			this.buttonFavorite.onClick.AddListener(() => {
				SoundPlayer.Instance.PlayButtonOK();
				if (this.favoriteAction != null)
				{
					this.favoriteAction();
				}
			});
		}

		public void SetFavoriteStatus(bool _isFavorite)
		{
			this.goFavoriteOn.SetActive(_isFavorite);
		}

		private string GetLevelText(Equipment _equipment)
		{
			string format = I18n.Instance.t("lv_with_param", string.Empty);
			// Level 12 of max 40 gives 12/40 in the enhancement view and 40 in the evolution view,
			// put in place of {0} in the localized format.
			string level = this.isEvolution ? _equipment.maxLevel.ToString() : _equipment.level + "/" + _equipment.maxLevel;
			return format.Replace("{0}", level);
		}

		private string GetRestrictionText(Equipment _equipment)
		{
			string text = string.Empty;
			Equipment.EquipableState[] states = new Equipment.EquipableState[] {
				Equipment.EquipableState.RESTRICT_CHARACTER_ID,
				Equipment.EquipableState.RESTRICT_RACE,
				Equipment.EquipableState.RESTRICT_FORMATION_TYPE,
				Equipment.EquipableState.RESTRICT_GENDER,
			};
			foreach (Equipment.EquipableState state in states)
			{
				string restrict = _equipment.GetRestrictions(state);
				// A character restriction of 0 means none, so its text is skipped even if one is
				// returned.
				if (!string.IsNullOrEmpty(restrict) && !(state == Equipment.EquipableState.RESTRICT_CHARACTER_ID && _equipment.characterRestrictions == 0))
				{
					// Restrictions are joined one per line in the fixed order of states, with no
					// leading newline.
					text += (text.Length == 0 ? string.Empty : "\n") + restrict;
				}
			}
			return text;
		}

		private void ClearChildren(Transform _parent)
		{
			// Destroy takes effect at the end of the frame, so iterating the children while
			// destroying them does not disturb the loop.
			foreach (Transform child in _parent)
			{
				Destroy(child.gameObject);
			}
		}
	}
}
