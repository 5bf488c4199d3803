/*
 * Resolves a character's equipped items and their skills from sequence IDs grouped by equipment
 * type, looking each one up in the game-wide equipment holder. UpdateParameter must run first,
 * since it supplies the ID map and the slot count maxCycle that every list method uses. Slot
 * lookups treat a missing type, an out-of-range slot or an ID of 0 as empty and return null.
 */
using System.Collections.Generic;

namespace Saga
{
	public class CharacterEquipment : Character.ICharacterEquipment
	{
		/// <summary>
		/// Keyed by equipment type cast to int; each list holds sequence IDs by slot, with 0
		/// meaning nothing equipped.
		/// </summary>
		private Dictionary<int, List<int>> equippedSequenceIds;
		private int maxCycle;

		public void UpdateParameter(Dictionary<int, List<int>> _equippedSequenceIds, int _maxCycle, Dictionary<string, object> _parameters)
		{
			equippedSequenceIds = _equippedSequenceIds;
			maxCycle = _maxCycle;
		}

		public Equipment GetBySequenceId(int _sequenceId)
		{
			return GameManager.Instance.equipmentHolder.Get(_sequenceId);
		}

		public List<Equipment> GetsBySequenceId(List<int> _sequenceIds)
		{
			List<Equipment> equipmentList = new List<Equipment>();
			// The result always has exactly maxCycle entries: with maxCycle 3 and IDs [5, 0] it is
			// [item 5, null, null], and IDs beyond maxCycle are dropped.
			for (int i = 0; i < maxCycle; ++i)
			{
				if (i < _sequenceIds.Count && _sequenceIds[i] != 0)
				{
					equipmentList.Add(GetBySequenceId(_sequenceIds[i]));
				}
				else
				{
					equipmentList.Add(null);
				}
			}
			return equipmentList;
		}

		private int GetSequenceIdByIndex(int _CommonConst_EQUIPMENT_TYPE, int _slotIndex)
		{
			List<int> equippedSequenceIdList;
			if (equippedSequenceIds.TryGetValue(_CommonConst_EQUIPMENT_TYPE, out equippedSequenceIdList) == false)
			{
				return 0;
			}
			if (equippedSequenceIdList.Count > _slotIndex)
			{
				return equippedSequenceIdList[_slotIndex];
			}
			return 0;
		}

		private Skill GetSkillByIndex(int _CommonConst_EQUIPMENT_TYPE, int _slotIndex)
		{
			int sequenceId = GetSequenceIdByIndex(_CommonConst_EQUIPMENT_TYPE, _slotIndex);
			if (sequenceId == 0)
			{
				return null;
			}
			Equipment equipment = GetBySequenceId(sequenceId);
			if (equipment == null)
			{
				return null;
			}
			
			return equipment.skill;
		}
	
		public Skill GetAutoSkill(int _slotIndex)
		{
			return GetSkillByIndex((int)CommonConst.EQUIPMENT_TYPE.AUTO_SKILL, _slotIndex);
		}
	
		public List<Skill> GetsAutoSkill()
		{
			List<Skill> AutoSkillList = new List<Skill>();
			for (int i = 0; i < maxCycle; ++i)
			{
				AutoSkillList.Add(GetAutoSkill(i));
			}
			return AutoSkillList;
		}
	
		public Skill GetPassiveSkill(int _slotIndex)
		{
			return GetSkillByIndex((int)CommonConst.EQUIPMENT_TYPE.PASSIVE_SKILL, _slotIndex);
		}
		
		public List<Skill> GetsPassiveSkill()
		{
			List<Skill> passiveSkillList = new List<Skill>();
			for (int i = 0; i < maxCycle; ++i)
			{
				passiveSkillList.Add(GetPassiveSkill(i));
			}
			return passiveSkillList;
		}
	}
}
