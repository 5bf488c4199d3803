/*
 * Same slot and skill lookup as the shared-holder equipment, but equipment objects live in a
 * private holder filled from server parameters, so sequence IDs resolve only against items this
 * instance has received. UpdateParameter replaces the ID map and slot count, then merges the
 * "equipments" payload into the holder; lookups before that return null.
 */
using System.Collections.Generic;

namespace Saga
{
	public class CharacterEquipmentDisposable : Character.ICharacterEquipment
	{
		/// <summary>
		/// Maps sequence ID to Equipment; entries are added or updated but never removed.
		/// </summary>
		private Dictionary<int, Equipment> holder = new Dictionary<int, Equipment>();
		private Dictionary<int, List<int>> equippedSequenceIds = new Dictionary<int, List<int>>();
		private int maxCycle;

		public void UpdateParameter(Dictionary<int, List<int>> _equippedSequenceIds, int _maxCycle, Dictionary<string, object> _parameters)
		{
			equippedSequenceIds = _equippedSequenceIds;
			maxCycle = _maxCycle;

			// Without an "equipments" key the new ID map still applies, but the holder keeps its
			// previous contents.
			if (_parameters.ContainsKey("equipments") == false)
			{
				return;
			}
			UpdateHolder((Dictionary<string, object>)_parameters["equipments"]);
		}
		
		private void UpdateHolder(Dictionary<string, object> _equipmentsParameter)
		{
			// Each value must be a dictionary with a "sequence_id"; a known ID is updated in place
			// so references already handed out see the new data, and an unknown one gets a new
			// Equipment.
			foreach (object value in _equipmentsParameter.Values)
			{
				Dictionary<string, object> equipmentParameter = (Dictionary<string, object>)value;
				int sequenceId = equipmentParameter["sequence_id"].ToInt();
				
				if (holder.ContainsKey(sequenceId))
				{
					holder[sequenceId].UpdateByServerParameters(equipmentParameter);
				}
				else
				{
					holder.Add(sequenceId, Equipment.Create(equipmentParameter));
				}
			}
		}
		
		// 装備情報の取得
		public Equipment GetBySequenceId(int _sequenceId)
		{
			Equipment equipment;
			if (holder.TryGetValue(_sequenceId, out equipment))
			{
				return equipment;
			}
			return null;
		}

		// 装備情報たちの取得 //
		public List<Equipment> GetsBySequenceId(List<int> _sequenceIds)
		{
			List<Equipment> equipmentList = new List<Equipment>();
			// Always returns maxCycle entries; an ID not present in the holder yields null, just
			// like an empty slot.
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
			// Returns null both for an empty slot and for an ID the holder has not received.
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
