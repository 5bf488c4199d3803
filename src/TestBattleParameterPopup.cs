/*
 * Fills a stat breakdown table for one test-battle character, showing for each of ten stats a
 * base, a grade bonus, an orb share, an equipment share and a total. SetParameter does all the
 * work, while Open and Hide only toggle the popup, so the table shows whatever the last
 * SetParameter call wrote. The grade bonus is computed here from the constants. The base is found
 * by taking that bonus back out of the character's stored base parameter, and the orb share comes
 * from the orb percentages. The equipment and total columns are copied straight from the
 * character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	internal class TestBattleParameterPopup : MonoBehaviour
	{
		/// <summary>
		/// Fifty stat readouts, five per stat, plus the total power readout; SetParameter writes
		/// each of them in both of its branches.
		/// </summary>
		[SerializeField]
		private Text totalPowerText = null;
		[SerializeField]
		private Text hpBaseText = null;
		[SerializeField]
		private Text hpBonusText = null;
		[SerializeField]
		private Text hpOrbText = null;
		[SerializeField]
		private Text hpEquipmentText = null;
		[SerializeField]
		private Text hpTotalText = null;
		[SerializeField]
		private Text heavyBaseText = null;
		[SerializeField]
		private Text heavyBonusText = null;
		[SerializeField]
		private Text heavyOrbText = null;
		[SerializeField]
		private Text heavyEquipmentText = null;
		[SerializeField]
		private Text heavyTotalText = null;
		[SerializeField]
		private Text physicalAttackBaseText = null;
		[SerializeField]
		private Text physicalAttackBonusText = null;
		[SerializeField]
		private Text physicalAttackOrbText = null;
		[SerializeField]
		private Text physicalAttackEquipmentText = null;
		[SerializeField]
		private Text physicalAttackTotalText = null;
		[SerializeField]
		private Text magicAttackBaseText = null;
		[SerializeField]
		private Text magicAttackBonusText = null;
		[SerializeField]
		private Text magicAttackOrbText = null;
		[SerializeField]
		private Text magicAttackEquipmentText = null;
		[SerializeField]
		private Text magicAttackTotalText = null;
		[SerializeField]
		private Text physicalDefenseBaseText = null;
		[SerializeField]
		private Text physicalDefenseBonusText = null;
		[SerializeField]
		private Text physicalDefenseOrbText = null;
		[SerializeField]
		private Text physicalDefenseEquipmentText = null;
		[SerializeField]
		private Text physicalDefenseTotalText = null;
		[SerializeField]
		private Text magicDefenseBaseText = null;
		[SerializeField]
		private Text magicDefenseBonusText = null;
		[SerializeField]
		private Text magicDefenseOrbText = null;
		[SerializeField]
		private Text magicDefenseEquipmentText = null;
		[SerializeField]
		private Text magicDefenseTotalText = null;
		[SerializeField]
		private Text agilityBaseText = null;
		[SerializeField]
		private Text agilityBonusText = null;
		[SerializeField]
		private Text agilityOrbText = null;
		[SerializeField]
		private Text agilityEquipmentText = null;
		[SerializeField]
		private Text agilityTotalText = null;
		[SerializeField]
		private Text dodgeBaseText = null;
		[SerializeField]
		private Text dodgeBonusText = null;
		[SerializeField]
		private Text dodgeOrbText = null;
		[SerializeField]
		private Text dodgeEquipmentText = null;
		[SerializeField]
		private Text dodgeTotalText = null;
		[SerializeField]
		private Text hitBaseText = null;
		[SerializeField]
		private Text hitBonusText = null;
		[SerializeField]
		private Text hitOrbText = null;
		[SerializeField]
		private Text hitEquipmentText = null;
		[SerializeField]
		private Text hitTotalText = null;
		[SerializeField]
		private Text criticalBaseText = null;
		[SerializeField]
		private Text criticalBonusText = null;
		[SerializeField]
		private Text criticalOrbText = null;
		[SerializeField]
		private Text criticalEquipmentText = null;
		[SerializeField]
		private Text criticalTotalText = null;

		/// <summary>
		/// Bonus per grade step for each stat: a character gains (grade - 1) times the value, so
		/// grade 1 gains nothing and grade 3 gains 600 hp, 180 heavy and 60 of each other stat,
		/// while critical never gains.
		/// </summary>
		private const int BONUS_HP = 300;
		private const int BONUS_HEAVY = 90;
		private const int BONUS_PHYSICAL_ATTACK = 30;
		private const int BONUS_MAGIC_ATTACK = 30;
		private const int BONUS_PHYSICAL_DEFENSE = 30;
		private const int BONUS_MAGIC_DEFENSE = 30;
		private const int BONUS_AGILITY = 30;
		private const int BONUS_DODGE = 30;
		private const int BONUS_HIT = 30;
		private const int BONUS_CRITICAL = 0;

		public TestBattleParameterPopup()
		{
		}

		/// <summary>
		/// Opening does not refresh the table; SetParameter must be called to show the current
		/// character.
		/// </summary>
		public void Open()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		public void SetParameter(TestBattle.CustomCharacter _character, Dictionary<string, object> _packetDatas)
		{
			// A character id of 0 resets every readout, total power included, to 0 and returns
			// before any parameter is read.
			if (_character.characterId == 0)
			{
				totalPowerText.text = "0";
				hpBaseText.text = "0";
				hpBonusText.text = "0";
				hpOrbText.text = "0";
				hpEquipmentText.text = "0";
				hpTotalText.text = "0";
				heavyBaseText.text = "0";
				heavyBonusText.text = "0";
				heavyOrbText.text = "0";
				heavyEquipmentText.text = "0";
				heavyTotalText.text = "0";
				physicalAttackBaseText.text = "0";
				physicalAttackBonusText.text = "0";
				physicalAttackOrbText.text = "0";
				physicalAttackEquipmentText.text = "0";
				physicalAttackTotalText.text = "0";
				magicAttackBaseText.text = "0";
				magicAttackBonusText.text = "0";
				magicAttackOrbText.text = "0";
				magicAttackEquipmentText.text = "0";
				magicAttackTotalText.text = "0";
				physicalDefenseBaseText.text = "0";
				physicalDefenseBonusText.text = "0";
				physicalDefenseOrbText.text = "0";
				physicalDefenseEquipmentText.text = "0";
				physicalDefenseTotalText.text = "0";
				magicDefenseBaseText.text = "0";
				magicDefenseBonusText.text = "0";
				magicDefenseOrbText.text = "0";
				magicDefenseEquipmentText.text = "0";
				magicDefenseTotalText.text = "0";
				agilityBaseText.text = "0";
				agilityBonusText.text = "0";
				agilityOrbText.text = "0";
				agilityEquipmentText.text = "0";
				agilityTotalText.text = "0";
				dodgeBaseText.text = "0";
				dodgeBonusText.text = "0";
				dodgeOrbText.text = "0";
				dodgeEquipmentText.text = "0";
				dodgeTotalText.text = "0";
				hitBaseText.text = "0";
				hitBonusText.text = "0";
				hitOrbText.text = "0";
				hitEquipmentText.text = "0";
				hitTotalText.text = "0";
				criticalBaseText.text = "0";
				criticalBonusText.text = "0";
				criticalOrbText.text = "0";
				criticalEquipmentText.text = "0";
				criticalTotalText.text = "0";
				return;
			}
			// Total power is copied as it is and is not derived from the stats below.
			totalPowerText.text = _character.totalPower.ToString();
			// The bonuses are passed in the constructor's argument order, which differs from the
			// display order below, so a constant placed in the wrong slot would show one stat's
			// bonus under another. A grade of 0 would give negative bonuses, for example -300 hp.
			CharacterParameter characterParameter = new CharacterParameter((_character.grade - 1) * BONUS_PHYSICAL_ATTACK, (_character.grade - 1) * BONUS_CRITICAL, (_character.grade - 1) * BONUS_PHYSICAL_DEFENSE, (_character.grade - 1) * BONUS_HEAVY, (_character.grade - 1) * BONUS_AGILITY, (_character.grade - 1) * BONUS_HP, (_character.grade - 1) * BONUS_MAGIC_DEFENSE, (_character.grade - 1) * BONUS_DODGE, (_character.grade - 1) * BONUS_MAGIC_ATTACK, (_character.grade - 1) * BONUS_HIT);
			hpBonusText.text = characterParameter.hp.ToString();
			heavyBonusText.text = characterParameter.heavy.ToString();
			physicalAttackBonusText.text = characterParameter.physicalAttack.ToString();
			magicAttackBonusText.text = characterParameter.magicAttack.ToString();
			physicalDefenseBonusText.text = characterParameter.physicalDefense.ToString();
			magicDefenseBonusText.text = characterParameter.magicDefense.ToString();
			agilityBonusText.text = characterParameter.agility.ToString();
			dodgeBonusText.text = characterParameter.dodge.ToString();
			hitBonusText.text = characterParameter.hit.ToString();
			criticalBonusText.text = characterParameter.critical.ToString();
			// The base column is the stored base minus the grade bonus, so the stored base already
			// includes that bonus: a stored hp of 1600 at grade 3 shows 1000 as base and 600 as
			// bonus.
			CharacterParameter characterParameter2 = _character.baseParameter.GetClone() - characterParameter;
			hpBaseText.text = characterParameter2.hp.ToString();
			heavyBaseText.text = characterParameter2.heavy.ToString();
			physicalAttackBaseText.text = characterParameter2.physicalAttack.ToString();
			magicAttackBaseText.text = characterParameter2.magicAttack.ToString();
			physicalDefenseBaseText.text = characterParameter2.physicalDefense.ToString();
			magicDefenseBaseText.text = characterParameter2.magicDefense.ToString();
			agilityBaseText.text = characterParameter2.agility.ToString();
			dodgeBaseText.text = characterParameter2.dodge.ToString();
			hitBaseText.text = characterParameter2.hit.ToString();
			criticalBaseText.text = characterParameter2.critical.ToString();
			// The orb column is what the orb percentage adds to the stored base: the base scaled
			// by (orb + 100) / 100, minus the base itself. For a base of 1000 and an orb value of
			// 15 this gives 1000 * 115 / 100 - 1000 = 150, shown below as 150(15%). The operands
			// are clones from GetClone, not the character's own parameter objects.
			CharacterParameter characterParameter3 = _character.baseParameter.GetClone() * (_character.orbParameter.GetClone() + 100) / 100 - _character.baseParameter.GetClone();
			// Each orb cell shows the added amount, followed by the raw orb value in parentheses
			// with a percent sign.
			hpOrbText.text = string.Format("{0}({1}%)", characterParameter3.hp.ToString(), _character.orbParameter.hp.ToString());
			heavyOrbText.text = string.Format("{0}({1}%)", characterParameter3.heavy.ToString(), _character.orbParameter.heavy.ToString());
			physicalAttackOrbText.text = string.Format("{0}({1}%)", characterParameter3.physicalAttack.ToString(), _character.orbParameter.physicalAttack.ToString());
			magicAttackOrbText.text = string.Format("{0}({1}%)", characterParameter3.magicAttack.ToString(), _character.orbParameter.magicAttack.ToString());
			physicalDefenseOrbText.text = string.Format("{0}({1}%)", characterParameter3.physicalDefense.ToString(), _character.orbParameter.physicalDefense.ToString());
			magicDefenseOrbText.text = string.Format("{0}({1}%)", characterParameter3.magicDefense.ToString(), _character.orbParameter.magicDefense.ToString());
			agilityOrbText.text = string.Format("{0}({1}%)", characterParameter3.agility.ToString(), _character.orbParameter.agility.ToString());
			dodgeOrbText.text = string.Format("{0}({1}%)", characterParameter3.dodge.ToString(), _character.orbParameter.dodge.ToString());
			hitOrbText.text = string.Format("{0}({1}%)", characterParameter3.hit.ToString(), _character.orbParameter.hit.ToString());
			criticalOrbText.text = string.Format("{0}({1}%)", characterParameter3.critical.ToString(), _character.orbParameter.critical.ToString());
			// The equipment and total columns show the values the character holds; the total is
			// not recomputed here from the other columns.
			hpEquipmentText.text = _character.equipmentParameter.hp.ToString();
			heavyEquipmentText.text = _character.equipmentParameter.heavy.ToString();
			physicalAttackEquipmentText.text = _character.equipmentParameter.physicalAttack.ToString();
			magicAttackEquipmentText.text = _character.equipmentParameter.magicAttack.ToString();
			physicalDefenseEquipmentText.text = _character.equipmentParameter.physicalDefense.ToString();
			magicDefenseEquipmentText.text = _character.equipmentParameter.magicDefense.ToString();
			agilityEquipmentText.text = _character.equipmentParameter.agility.ToString();
			dodgeEquipmentText.text = _character.equipmentParameter.dodge.ToString();
			hitEquipmentText.text = _character.equipmentParameter.hit.ToString();
			criticalEquipmentText.text = _character.equipmentParameter.critical.ToString();
			hpTotalText.text = _character.totalParameter.hp.ToString();
			heavyTotalText.text = _character.totalParameter.heavy.ToString();
			physicalAttackTotalText.text = _character.totalParameter.physicalAttack.ToString();
			magicAttackTotalText.text = _character.totalParameter.magicAttack.ToString();
			physicalDefenseTotalText.text = _character.totalParameter.physicalDefense.ToString();
			magicDefenseTotalText.text = _character.totalParameter.magicDefense.ToString();
			agilityTotalText.text = _character.totalParameter.agility.ToString();
			dodgeTotalText.text = _character.totalParameter.dodge.ToString();
			hitTotalText.text = _character.totalParameter.hit.ToString();
			criticalTotalText.text = _character.totalParameter.critical.ToString();
		}

		/// <summary>
		/// Closes the popup with the cancel sound; the readouts keep their values until the next
		/// SetParameter call.
		/// </summary>
		public void OnCloneButton()
		{
			Hide();
			SoundPlayer.Instance.PlayButtonCancel();
		}
	}
}
