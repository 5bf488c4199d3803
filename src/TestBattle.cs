/*
 * Builds a test-battle setup screen with four unit groups, one player group and three enemy
 * groups, each holding five CustomCharacter slots. Each slot stores a level, star, grade, six orb
 * flags and gear and accessory slots whose count depends on the grade. Init waits for the base
 * scene, the localisation tables and the icon bundles, then wires the picker popups and fills in
 * default data. Edits go through Update methods that clamp ranged values, store them in
 * characterLists, refresh widgets only when the edited unit is the selected one, and send a
 * parameter request whose reply is routed back by the unit_type and unit_id it carried. The
 * selecting fields, shared by the views, popups and per-slot listeners, decide which character and
 * slot an edit lands on.
 */
namespace Saga
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Derives from SceneMainBase, whose readyForStart flag gates Init and whose Dispose is
	/// extended here to show the chat window again.
	/// </summary>
	public class TestBattle : SceneMainBase
	{
		/// <summary>
		/// ResetCharacterData adds one list per value in this enum's order and indexes them through
		/// ToInt, so the declared order fixes each group's list position; the left and right
		/// buttons also wrap using the value count.
		/// </summary>
		public enum UnitType
		{
			PLAYER,
			BATTLE1,
			BATTLE2,
			BATTLE3
		}

		/// <summary>
		/// SetParameters casts 0 and 1 to this enum when splitting the flat equipment arrays, so
		/// GEAR must stay first and ACCESSORY second.
		/// </summary>
		public enum EquipmentType
		{
			GEAR,
			ACCESSORY
		}

		/// <summary>
		/// One equipment slot of a character; equipmentId 0 marks it empty, originalSkillId holds
		/// the auto skill reported by the server, and customSkillId the skill actually used, with
		/// -1 meaning not yet known or not chosen.
		/// </summary>
		[Serializable]
		public class CustomEquipment
		{
			public EquipmentType equipmentType;
			public int slotId;
			public int equipmentId;
			public int level;
			public int star;
			public int originalSkillId;
			public int customSkillId;
			public int skillLevel;

			/// <summary>
			/// Every new slot starts empty with level, star and skill level at 1 and both skill ids
			/// at -1.
			/// </summary>
			public CustomEquipment(EquipmentType _equipmentType, int _slotId)
			{
				equipmentType = _equipmentType;
				slotId = _slotId;
				ResetParameters();
			}

			/// <summary>
			/// Only customSkillId is sent, as skill_id; the original skill is not part of the
			/// request.
			/// </summary>
			public Dictionary<string, object> GetPacketParameters()
			{
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("equipment_type", equipmentType.ToInt());
				data.Add("slot_id", slotId);
				data.Add("equipment_id", equipmentId);
				data.Add("level", level);
				data.Add("star", star);
				data.Add("skill_id", customSkillId);
				data.Add("skill_level", skillLevel);
				return data;
			}

			/// <summary>
			/// Leaves equipmentType and slotId alone, so the slot keeps its place in its list while
			/// its contents return to the empty defaults.
			/// </summary>
			public void ResetParameters()
			{
				equipmentId = 0;
				level = 1;
				star = 1;
				originalSkillId = -1;
				customSkillId = -1;
				skillLevel = 1;
			}

			/// <summary>
			/// originalSkillId is not among the parameters, so callers that copy a slot must carry
			/// it over themselves, as DeepClone does.
			/// </summary>
			public void SetParameters(EquipmentType _equipmentType, int _slotId, int _equipmentId, int _level, int _star, int _skillId, int _skillLevel)
			{
				this.equipmentType = _equipmentType;
				this.slotId = _slotId;
				this.equipmentId = _equipmentId;
				this.level = _level;
				this.star = _star;
				this.customSkillId = _skillId;
				this.skillLevel = _skillLevel;
			}
		}

		/// <summary>
		/// Because it extends Enemy, the battle button can place the same object in a
		/// List&lt;Enemy&gt; for enemy groups and in a List&lt;Character&gt; for the player group.
		/// </summary>
		public class CustomCharacter : Enemy
		{
			public int characterId { get; set; }
			public int level { get; set; }
			public int star { get; set; }
			public int grade { get; set; }
			/// <summary>
			/// One 0/1 flag per orb, indexed the same way as orbToggles.
			/// </summary>
			public int[] isOrbs = new int[6];

			/// <summary>
			/// unitType and unitId record this character's own position in characterLists; they go
			/// out in every packet so replies can be routed back to it.
			/// </summary>
			private UnitType unitType;
			private int unitId;
			/// <summary>
			/// Indexed as [equipment type][slot id]; the slot count per type is set from
			/// GetEquipmentCount on reset and resized by CreateEquipmentView when the grade
			/// changes.
			/// </summary>
			public List<List<CustomEquipment>> equipmentLists = new List<List<CustomEquipment>>();

			public CustomCharacter(UnitType _unitType, int _unitId)
			{
				unitType = _unitType;
				unitId = _unitId;
				ResetParameters();
			}

			/// <summary>
			/// Produces an independent snapshot for change detection. SetParameters receives the
			/// live isOrbs array through GetPacketParameters, so without the separate array clone
			/// the copy would share orb flags with the original and never see them differ.
			/// </summary>
			public CustomCharacter Clone()
			{
				CustomCharacter copy = new CustomCharacter(unitType, unitId);
				copy.SetParameters(GetPacketParameters());
				copy.isOrbs = (int[])isOrbs.Clone();
				copy.equipmentLists = DeepClone(equipmentLists);
				return copy;
			}

			/// <summary>
			/// Builds new lists and new CustomEquipment objects so later edits to the source slots
			/// cannot leak into the copy.
			/// </summary>
			private List<List<CustomEquipment>> DeepClone(List<List<CustomEquipment>> target)
			{
				List<List<CustomEquipment>> result = new List<List<CustomEquipment>>();
				foreach (var equipmentList in target)
				{
					List<CustomEquipment> list = new List<CustomEquipment>();
					foreach (var equipment in equipmentList)
					{
						var copy = new CustomEquipment(equipment.equipmentType, equipment.slotId);
						copy.SetParameters(equipment.equipmentType, equipment.slotId, equipment.equipmentId, equipment.level, equipment.star, equipment.customSkillId, equipment.skillLevel);
						copy.originalSkillId = equipment.originalSkillId;
						list.Add(copy);
					}
					result.Add(list);
				}
				return result;
			}

			/// <summary>
			/// An overload rather than an override of object.Equals. The six array entries are
			/// compared element by element and removed first, because the closing dictionary
			/// SequenceEqual would compare int[] values by reference and call two equal arrays
			/// different. The remaining scalar pairs are then compared in insertion order, which
			/// both dictionaries share because GetPacketParameters builds them the same way.
			/// </summary>
			public bool Equals(CustomCharacter _character)
			{
				Dictionary<string, object> firstParameters = GetPacketParameters();
				Dictionary<string, object> secondParameters = _character.GetPacketParameters();
				if (!SequenceEqual("orbs", firstParameters, secondParameters)) { return false; }
				if (!SequenceEqual("equipment_ids", firstParameters, secondParameters)) { return false; }
				if (!SequenceEqual("equipment_levels", firstParameters, secondParameters)) { return false; }
				if (!SequenceEqual("equipment_stars", firstParameters, secondParameters)) { return false; }
				if (!SequenceEqual("equipment_skill_ids", firstParameters, secondParameters)) { return false; }
				if (!SequenceEqual("equipment_skill_levels", firstParameters, secondParameters)) { return false; }
				return firstParameters.SequenceEqual(secondParameters);
			}
			/// <summary>
			/// Removes the key from both dictionaries whether or not the arrays match. This is
			/// harmless because Equals works on fresh dictionaries from GetPacketParameters, not on
			/// the characters' own data.
			/// </summary>
			private bool SequenceEqual(string key, Dictionary<string, object> firstParameters, Dictionary<string, object> secondParameters)
			{
				int[] first = (int[])firstParameters[key];
				int[] second = (int[])secondParameters[key];
				firstParameters.Remove(key);
				secondParameters.Remove(key);
				if (first.Length != second.Length) { return false; }
				for (int i = 0; i < first.Length; i++)
				{
					if (first[i] != second[i]) { return false; }
				}
				return true;
			}

			/// <summary>
			/// Each equipment array lists every gear slot first and then every accessory slot, so
			/// with two slots per type index 2 is accessory slot 0. orbs is the live isOrbs array,
			/// not a copy.
			/// </summary>
			public Dictionary<string, object> GetPacketParameters()
			{
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("unit_type", unitType.ToInt());
				data.Add("unit_id", unitId);
				data.Add("character_id", characterId);
				data.Add("level", level);
				data.Add("star", star);
				data.Add("grade", grade);
				data.Add("orbs", isOrbs);
				data.Add("equipment_ids", GetEquipmentIds());
				data.Add("equipment_levels", GetEquipmentLevels());
				data.Add("equipment_stars", GetEquipmentStars());
				data.Add("equipment_skill_ids", GetEquipmentSkillIds());
				data.Add("equipment_skill_levels", GetEquipmentSkillLevels());
				return data;
			}

			/// <summary>
			/// Save data has the same shape as a request, so a saved entry can be read back through
			/// SetParameters(Dictionary).
			/// </summary>
			public Dictionary<string, object> GetSaveParameters()
			{
				return GetPacketParameters();
			}

			/// <summary>
			/// grade is reset before the slots are rebuilt so GetEquipmentCount sizes the equipment
			/// lists for grade 1.
			/// </summary>
			public void ResetParameters()
			{
				characterId = 0;
				level = 1;
				star = 1;
				grade = 1;
				for (int i = 0; i < 6; i++) { isOrbs[i] = 0; }
				equipmentLists.Clear();
				foreach (EquipmentType equipmentType in Enum.GetValues(typeof(EquipmentType)))
				{
					equipmentLists.Add(new List<CustomEquipment>());
					for (int i = 0; i < GetEquipmentCount(); i++)
					{
						equipmentLists[equipmentType.ToInt()].Add(new CustomEquipment(equipmentType, i));
					}
				}
			}

			/// <summary>
			/// Rebuilds both equipment lists from flat arrays whose first half is gear and second
			/// half accessories. With six ids, half is 3, so index 4 becomes ACCESSORY with slot id
			/// 4 % 3 = 1. An empty id array leaves both lists empty.
			/// </summary>
			public void SetParameters(UnitType _unitType, int _unitId, int _characterId, int _level, int _star, int _grade, int[] _isOrbs, int[] _equipmentIds, int[] _equipmentLevels, int[] _equipmentStars, int[] _equipmentSkillIds, int[] _equipmentSkillLevels)
			{
				unitType = _unitType;
				unitId = _unitId;
				characterId = _characterId;
				level = _level;
				star = _star;
				grade = _grade;
				// A null orb array is replaced by six cleared flags rather than kept as null.
				isOrbs = _isOrbs != null ? _isOrbs : new int[6];
				equipmentLists.Clear();
				foreach (EquipmentType equipmentType in Enum.GetValues(typeof(EquipmentType)))
				{
					equipmentLists.Add(new List<CustomEquipment>());
				}
				for (int i = 0; i < _equipmentIds.Count(); i++)
				{
					EquipmentType equipmentType = (EquipmentType)(i < _equipmentIds.Count() / 2 ? 0 : 1);
					int slotId = i % (_equipmentIds.Count() / 2);
					var equipment = new CustomEquipment(equipmentType, slotId);
					equipment.SetParameters(equipmentType, slotId, _equipmentIds[i], _equipmentLevels[i], _equipmentStars[i], _equipmentSkillIds[i], _equipmentSkillLevels[i]);
					equipmentLists[equipmentType.ToInt()].Add(equipment);
				}
			}

			/// <summary>
			/// Accepts a dictionary decoded from JSON, where arrays arrive as List&lt;object&gt;,
			/// and converts each one to int[] in place; values that are already int[] pass through.
			/// Missing array keys are filled with new arrays. The caller's dictionary is mutated.
			/// The scalar keys unit_type, unit_id, character_id, level, star and grade must be
			/// present.
			/// </summary>
			public void SetParameters(Dictionary<string, object> _data)
			{
				if (!_data.ContainsKey("orbs")) { _data["orbs"] = new int[6]; }
				else if (_data["orbs"] is List<object>) { _data["orbs"] = ((List<object>)_data["orbs"]).ConvertAll(x => x.ToInt()).ToArray(); }
				if (!_data.ContainsKey("equipment_ids")) { _data["equipment_ids"] = new int[0]; }
				else if (_data["equipment_ids"] is List<object>) { _data["equipment_ids"] = ((List<object>)_data["equipment_ids"]).ConvertAll(x => x.ToInt()).ToArray(); }
				if (!_data.ContainsKey("equipment_levels")) { _data["equipment_levels"] = new int[_data.Count]; }
				else if (_data["equipment_levels"] is List<object>) { _data["equipment_levels"] = ((List<object>)_data["equipment_levels"]).ConvertAll(x => x.ToInt()).ToArray(); }
				if (!_data.ContainsKey("equipment_stars")) { _data["equipment_stars"] = new int[_data.Count]; }
				else if (_data["equipment_stars"] is List<object>) { _data["equipment_stars"] = ((List<object>)_data["equipment_stars"]).ConvertAll(x => x.ToInt()).ToArray(); }
				if (!_data.ContainsKey("equipment_skill_ids")) { _data["equipment_skill_ids"] = new int[_data.Count]; }
				else if (_data["equipment_skill_ids"] is List<object>) { _data["equipment_skill_ids"] = ((List<object>)_data["equipment_skill_ids"]).ConvertAll(x => x.ToInt()).ToArray(); }
				if (!_data.ContainsKey("equipment_skill_levels")) { _data["equipment_skill_levels"] = new int[_data.Count]; }
				else if (_data["equipment_skill_levels"] is List<object>) { _data["equipment_skill_levels"] = ((List<object>)_data["equipment_skill_levels"]).ConvertAll(x => x.ToInt()).ToArray(); }
				SetParameters((UnitType)_data["unit_type"].ToInt(), _data["unit_id"].ToInt(), _data["character_id"].ToInt(), _data["level"].ToInt(), _data["star"].ToInt(), _data["grade"].ToInt(), (int[])_data["orbs"], (int[])_data["equipment_ids"], (int[])_data["equipment_levels"], (int[])_data["equipment_stars"], (int[])_data["equipment_skill_ids"], (int[])_data["equipment_skill_levels"]);
			}

			/// <summary>
			/// Counts the keys of CharacterConst.GRADE_TO_BORDER_COLOR in enumeration order until
			/// one exceeds the grade. If the keys enumerated as 1, 2 and 5, grade 3 would give 2
			/// slots per type and grade 5 would give 3.
			/// </summary>
			public int GetEquipmentCount()
			{
				int count = 0;
				foreach(int border in CharacterConst.GRADE_TO_BORDER_COLOR.Keys)
				{
					if(grade < border)
					{
						break;
					}
					count++;
				}
				return count;
			}

			/// <summary>
			/// This and the four methods after it flatten one field of every slot, gear list first
			/// and then accessory list, matching the split that SetParameters expects.
			/// </summary>
			private int[] GetEquipmentIds()
			{
				List<int> list = new List<int>();
				foreach (var equipmentList in equipmentLists)
				{
					foreach (var equipment in equipmentList)
					{
						list.Add(equipment.equipmentId);
					}
				}
				return list.ToArray();
			}

			private int[] GetEquipmentLevels()
			{
				List<int> list = new List<int>();
				foreach (var equipmentList in equipmentLists)
				{
					foreach (var equipment in equipmentList)
					{
						list.Add(equipment.level);
					}
				}
				return list.ToArray();
			}

			private int[] GetEquipmentStars()
			{
				List<int> list = new List<int>();
				foreach (var equipmentList in equipmentLists)
				{
					foreach (var equipment in equipmentList)
					{
						list.Add(equipment.star);
					}
				}
				return list.ToArray();
			}

			private int[] GetEquipmentSkillIds()
			{
				List<int> list = new List<int>();
				foreach (var equipmentList in equipmentLists)
				{
					foreach (var equipment in equipmentList)
					{
						list.Add(equipment.customSkillId);
					}
				}
				return list.ToArray();
			}

			private int[] GetEquipmentSkillLevels()
			{
				List<int> list = new List<int>();
				foreach (var equipmentList in equipmentLists)
				{
					foreach (var equipment in equipmentList)
					{
						list.Add(equipment.skillLevel);
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Set by the asset bundle callback; Init polls it before fading in.
		/// </summary>
		private bool isLoadedResource = false;
		/// <summary>
		/// The selecting fields name the character and equipment slot that the widgets, popups and
		/// slot listeners act on. Popup callbacks and listeners read them when they fire, not when
		/// they were created.
		/// </summary>
		private UnitType selectingUnitType = UnitType.PLAYER;
		private int selectingUnitId = 0;
		private EquipmentType selectingEquipmentType = EquipmentType.GEAR;
		private int selectingEquipmentSlotId = 0;
		/// <summary>
		/// Snapshot of the last character sent to the server, used to skip resending an unchanged
		/// state. Only one is kept, so switching between characters resends.
		/// </summary>
		private CustomCharacter beforeSendPacketCharacter = null;

		/// <summary>
		/// Five options; dropdown index = star - 1.
		/// </summary>
		public static List<Dropdown.OptionData> starList = new List<Dropdown.OptionData>()
		{
			new Dropdown.OptionData("☆"),
			new Dropdown.OptionData("☆☆"),
			new Dropdown.OptionData("☆☆☆"),
			new Dropdown.OptionData("☆☆☆☆"),
			new Dropdown.OptionData("☆☆☆☆☆")
		};
		/// <summary>
		/// Eighteen options; dropdown index = grade - 1, and ChangeGradeLimit shows only the first
		/// grade-limit entries.
		/// </summary>
		public static List<Dropdown.OptionData> gradeList = new List<Dropdown.OptionData>()
		{
			new Dropdown.OptionData("グレー"),
			new Dropdown.OptionData("みどり"),
			new Dropdown.OptionData("みどり+1"),
			new Dropdown.OptionData("みどり+2"),
			new Dropdown.OptionData("青"),
			new Dropdown.OptionData("青+1"),
			new Dropdown.OptionData("青+2"),
			new Dropdown.OptionData("パープル"),
			new Dropdown.OptionData("パープル+1"),
			new Dropdown.OptionData("パープル+2"),
			new Dropdown.OptionData("パープル+3"),
			new Dropdown.OptionData("パープル+4"),
			new Dropdown.OptionData("オレンジ"),
			new Dropdown.OptionData("オレンジ+1"),
			new Dropdown.OptionData("オレンジ+2"),
			new Dropdown.OptionData("オレンジ+3"),
			new Dropdown.OptionData("オレンジ+4"),
			new Dropdown.OptionData("赤")
		};

		/// <summary>
		/// Put into slot 0 of each enemy group by InitializeCharacterData so the enemy groups pass
		/// the battle button's check without setup.
		/// </summary>
		private const int DEFAULT_ENEMY_CHARACTER_ID = 107901;

		/// <summary>
		/// The popups report picks through onClickCallback delegates that Init assigns; the save
		/// and config popups also hold the save slots and the configDatas limits.
		/// </summary>
		[SerializeField]
		private TestBattleCharacterPopup testBattleCharacterPopup = null;
		[SerializeField]
		private TestBattleEquipmentPopup testBattleEquipmentPopup = null;
		[SerializeField]
		private TestBattleSkillPopup testBattleSkillPopup = null;
		[SerializeField]
		private TestBattleParameterPopup testBattleParameterPopup = null;
		[SerializeField]
		private TestBattleSavePopup testBattleSavePopup = null;
		[SerializeField]
		private TestBattleConfigPopup testBattleConfigPopup = null;

		[SerializeField]
		private Text unitTypeText = null;
		/// <summary>
		/// Indexed by unit id; each entry needs an Image for the icon and a child named SelectFlame
		/// for the selection frame.
		/// </summary>
		[SerializeField]
		private List<Transform> unitTransforms;
		[SerializeField]
		private Button strongestButton = null;
		[SerializeField]
		private Button unsetCharacterButton = null;
		[SerializeField]
		private Text selectCharacterName = null;
		[SerializeField]
		private Image selectCharacterImage = null;
		[SerializeField]
		private Sprite defaultCharacterSprite = null;
		[SerializeField]
		private Slider levelSlider = null;
		[SerializeField]
		private InputField levelInputField = null;
		[SerializeField]
		private Dropdown starDropdown = null;
		[SerializeField]
		private Dropdown gradeDropdown = null;
		/// <summary>
		/// Indexed by orb id, six entries as used by the orb loops.
		/// </summary>
		[SerializeField]
		private List<Toggle> orbToggles;
		[SerializeField]
		private Button orbAllOnButton = null;
		[SerializeField]
		private Button orbAllOffButton = null;
		/// <summary>
		/// Its height is set by CreateEquipmentView so the scroll area fits the equipment rows.
		/// </summary>
		[SerializeField]
		private Transform scrollContentsTransform = null;
		/// <summary>
		/// Holds an inactive template child named Equipment plus the active rows cloned from it.
		/// </summary>
		[SerializeField]
		private Transform equipmentsTransform = null;
		[SerializeField]
		private Text typeText = null;
		[SerializeField]
		private Text raceText = null;
		[SerializeField]
		private Text genderText = null;
		[SerializeField]
		private Text totalPowerText = null;
		[SerializeField]
		private Text hpText = null;
		[SerializeField]
		private Text heavyText = null;
		[SerializeField]
		private Text physicalAttackText = null;
		[SerializeField]
		private Text magicAttackText = null;
		[SerializeField]
		private Text physicalDefenseText = null;
		[SerializeField]
		private Text magicDefenseText = null;
		[SerializeField]
		private Text agilityText = null;
		[SerializeField]
		private Text dodgeText = null;
		[SerializeField]
		private Text hitText = null;
		[SerializeField]
		private Text criticalText = null;

		[SerializeField]
		private Button parameterDetailButton = null;

		/// <summary>
		/// Indexed as [unit type][unit id], four groups of five after ResetCharacterData; every
		/// view and handler reaches characters through it.
		/// </summary>
		private List<List<CustomCharacter>> characterLists = new List<List<CustomCharacter>>();
		/// <summary>
		/// Pool for RandomCharacterData, filled in Init with only the characters that have text and
		/// an icon.
		/// </summary>
		private List<int> randomCharacterIds = new List<int>();
		/// <summary>
		/// Widget rows indexed as [equipment type][slot id] for the selected character only;
		/// rebuilt by CreateEquipmentView.
		/// </summary>
		private List<List<Transform>> equipmentTransformLists = new List<List<Transform>>();

		public override string GetTutorialName()
		{
			return "none";
		}

		protected override void Start()
		{
			base.Start();
			// Init runs as a coroutine because it has to poll several loading steps across frames.
			StartCoroutine(Init());
		}

		/// <summary>
		/// The order matters: localisation keys are needed to list the assets, assets are needed
		/// before icons can be fetched for the random pool, and the config must be loaded before
		/// the limits are applied.
		/// </summary>
		private IEnumerator Init()
		{
			// Waits for the base scene to be ready before touching any shared services.
			while (!readyForStart)
			{
				yield return null;
			}

			I18n.Instance.Load("characters");
			I18n.Instance.Load("equipment");
			I18n.Instance.Load("skills");
			I18n.Instance.Load("skills_auto");

			// All four tables must be loaded because their keys are enumerated next.
			while (!I18n.Instance.IsLoaded("characters") || !I18n.Instance.IsLoaded("equipment") || !I18n.Instance.IsLoaded("skills") || !I18n.Instance.IsLoaded("skills_auto"))
			{
				yield return null;
			}

			// Collects one sprite sheet path per character and equipment id, taken from keys
			// containing name_; the ContainsKey checks drop ids that share a path.
			Dictionary<string, AssetType> assetMap = new Dictionary<string, AssetType>();
			foreach (var name in I18n.Instance.Keys("characters"))
			{
				if (name.IndexOf("name_") == -1)
				{
					continue;
				}

				int characterId = name.Replace("name_", string.Empty).ToInt();
				var path = ResourceManager.GetCharacterAssetPath(characterId, 1);
				if (!assetMap.ContainsKey(path))
				{
					assetMap.Add(path, AssetType.SPRITESHEET);
				}
			}
			foreach (var name in I18n.Instance.Keys("equipment"))
			{
				if (name.IndexOf("name_") == -1)
				{
					continue;
				}

				int equipmentId = name.Replace("name_", string.Empty).ToInt();
				var path = ResourceManager.GetItemAssetPath(equipmentId);
				if (!assetMap.ContainsKey(path))
				{
					assetMap.Add(path, AssetType.SPRITESHEET);
				}
			}

			// Skill ids come from keys containing skill_name_ in both skill tables and are turned
			// into icon paths below.
			var skillIdList = new List<int>();
			foreach (var name in I18n.Instance.Keys("skills"))
			{
				if (name.IndexOf("skill_name_") == -1)
				{
					continue;
				}

				int skillId = name.Replace("skill_name_", string.Empty).ToInt();
				skillIdList.Add(skillId);
			}
			foreach (var name in I18n.Instance.Keys("skills_auto"))
			{
				if (name.IndexOf("skill_name_") == -1)
				{
					continue;
				}

				int skillId = name.Replace("skill_name_", string.Empty).ToInt();
				skillIdList.Add(skillId);
			}
			// For skill id 20050: elementType = 2, then (20050 - 20000 - 1) / 49 = 1, giving the
			// path suffix 2_001; ids sharing a path are added once.
			foreach (var skillId in skillIdList)
			{
				int elementType = skillId / 10000;
				int category = (skillId - (elementType * 10000) - 1) / 49;
				var path = $"Additional/Images/Skill/icon_skill_{elementType}_{category:D3}";
				if (!assetMap.ContainsKey(path))
				{
					assetMap.Add(path, AssetType.SPRITESHEET);
				}
			}

			// With nothing to load, the flag is set directly so the wait below does not hang.
			if (assetMap.Count > 0)
			{
				ResourceManager.Instance.GetAssetBundle(assetMap, false, (_cb) =>
				{
					isLoadedResource = true;
				});
			}
			else
			{
				isLoadedResource = true;
			}

			while (!isLoadedResource)
			{
				yield return null;
			}

			LoadingManager.Instance.FadeIn();

			// A character enters the random pool only if its cv_ text is non-empty and its icon
			// could be fetched, so random picks always show an icon.
			randomCharacterIds.Clear();
			foreach (var name in I18n.Instance.Keys("characters"))
			{
				if (name.IndexOf("cv_") == -1)
				{
					continue;
				}

				int characterId = name.Replace("cv_", string.Empty).ToInt();
				if (I18n.Instance.t(name, "characters") == string.Empty)
				{
					continue;
				}
				if (ResourceManager.Instance.FetchCharacterIcon(characterId, 1) == null)
				{
					continue;
				}

				randomCharacterIds.Add(characterId);
			}

			// Hidden while this scene is open; Dispose shows it again.
			ChatRoot.Instance.ChatWindow.SetVisible(false);

			// Picking a character stores its id in the selected slot and refreshes the inputs,
			// which also sends the parameter request.
			testBattleCharacterPopup.onClickCallback = (characterId) =>
			{
				characterLists[selectingUnitType.ToInt()][selectingUnitId].characterId = characterId;
				UpdateInputView();
				SendCharacterGetParameters(characterLists[selectingUnitType.ToInt()][selectingUnitId]);
			};
			// A new equipment id clears both skill ids, so UpdateEquipmentView asks the server for
			// the new item's auto skill, and the reply then adopts it as the custom skill.
			testBattleEquipmentPopup.onClickCallback = (equipmentId) =>
			{
				characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[selectingEquipmentType.ToInt()][selectingEquipmentSlotId].equipmentId = equipmentId;
				characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[selectingEquipmentType.ToInt()][selectingEquipmentSlotId].originalSkillId = -1;
				characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[selectingEquipmentType.ToInt()][selectingEquipmentSlotId].customSkillId = -1;
				UpdateEquipmentView();
			};
			// The skill popup reports -1 to mean revert to the equipment's original skill.
			testBattleSkillPopup.onClickCallback = (skillId) =>
			{
				if (skillId == -1)
				{
					skillId = characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[selectingEquipmentType.ToInt()][selectingEquipmentSlotId].originalSkillId;
				}
				UpdateEquipmentSkill(selectingUnitType, selectingUnitId, selectingEquipmentType, selectingEquipmentSlotId, skillId);             
			};

			testBattleConfigPopup.LoadData();

			// Must run before the limits below, which read the selected character from
			// characterLists.
			InitializeCharacterData();
			ChangeLevelLimit(testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.LEVEL_LIMIT.ToString()].ToInt());
			starDropdown.options = starList;
			starDropdown.value = 0;
			ChangeGradeLimit(testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.GRADE_LIMIT.ToString()].ToInt());

			selectingUnitType = UnitType.PLAYER;

			// When the scene data carries is_load_history, the screen is restored from save slot
			// 98, the same slot OnBattleButton writes; otherwise the fresh defaults are shown.
			var sceneData = (Dictionary<string, object>)SceneManager.Instance.LoadSceneData(SceneManager.SceneId.TEST_BATTLE);
			if (sceneData != null && sceneData.ContainsKey("is_load_history"))
			{
				testBattleSavePopup.LoadData(98);
			}
			else
			{
				SelectUnitType(selectingUnitType);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			ChatRoot.Instance.ChatWindow.SetVisible(true);
		}

		/// <summary>
		/// Returns early for an empty slot and skips the send when the character equals the last
		/// snapshot, so replaying unchanged values from the views causes no traffic. The snapshot
		/// is a Clone so later edits to the live character don't change it.
		/// </summary>
		private void SendCharacterGetParameters(CustomCharacter _character)
		{
			if (_character.characterId == 0)
			{
				return;
			}

			if (beforeSendPacketCharacter == null || !beforeSendPacketCharacter.Equals(_character))
			{
				beforeSendPacketCharacter = _character.Clone();
				Network.Instance.GameServer.Send2(PacketMessage.Create(100029, _character.GetPacketParameters(), 30));
			}
		}
		/// <summary>
		/// Routes the reply by the unit_type and unit_id echoed from the request. The character and
		/// equipment JSON are merged under equipments and passed to the character's inherited
		/// Initialize. The views refresh only if that unit is still the selected one.
		/// </summary>
		[PacketDispatch(100029)]
		public PacketResult ReceiveCharacterGetParameters(IMessage _msg)
		{
			if (_msg.IsStateOK)
			{
				int unitType = _msg.MessageData["unit_type"].ToInt();
				int unitId = _msg.MessageData["unit_id"].ToInt();
				var characterData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_msg.MessageData["character"].ToString());
				characterData["equipments"] = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_msg.MessageData["equipment"].ToString());
				characterLists[unitType][unitId].Initialize(characterData, new CharacterEquipmentDisposable());

				// デフォルトで表示していた情報を更新
				if (selectingUnitType.ToInt() == unitType && selectingUnitId == unitId)
				{
					UpdateParameterView();

					// 詳細パラメータの情報を送る
					testBattleParameterPopup.SetParameter(characterLists[unitType][unitId], characterData);
				}
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Skips empty slots; unit_type and unit_id are added so the reply can find the character,
		/// since the equipment packet alone names only the type and slot.
		/// </summary>
		private void SendEquipmentGetParameters(UnitType _unitType, int _unitId, CustomEquipment _equipment)
		{
			if (_equipment.equipmentId == 0)
			{
				return;
			}

			var data = _equipment.GetPacketParameters();
			data.Add("unit_type", _unitType.ToInt());
			data.Add("unit_id", _unitId);
			Network.Instance.GameServer.Send2(PacketMessage.Create(100031, data, 30));
		}
		/// <summary>
		/// Stores the reported auto skill as originalSkillId. A slot without a custom skill adopts
		/// it; otherwise the custom skill is applied again so its name colour is re-checked against
		/// the new original.
		/// </summary>
		[PacketDispatch(100031)]
		public PacketResult ReceiveEquipmentGetParameters(IMessage _msg)
		{
			if (_msg.IsStateOK)
			{
				int unitType = _msg.MessageData["unit_type"].ToInt();
				int unitId = _msg.MessageData["unit_id"].ToInt();
				int equipmentType = _msg.MessageData["equipment_type"].ToInt();
				int slotId = _msg.MessageData["slot_id"].ToInt();
				var parameters = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_msg.MessageData["parameter"].ToString());

				characterLists[unitType][unitId].equipmentLists[equipmentType][slotId].originalSkillId = parameters["auto_skill_id"].ToInt();
				if(characterLists[unitType][unitId].equipmentLists[equipmentType][slotId].customSkillId == -1)
				{
					UpdateEquipmentSkill((UnitType)unitType, unitId, (EquipmentType)equipmentType, slotId, parameters["auto_skill_id"].ToInt());
				}
				else
				{
					UpdateEquipmentSkill((UnitType)unitType, unitId, (EquipmentType)equipmentType, slotId, characterLists[unitType][unitId].equipmentLists[equipmentType][slotId].customSkillId);
				}
			}

			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Flattens every group in unit-type order and then unit-id order into one JSON list of
		/// save dictionaries.
		/// </summary>
		public string SerializeSaveData()
		{
			var characterDatas = new List<Dictionary<string, object>>();
			foreach (var characterList in characterLists)
			{
				foreach (var character in characterList)
				{
					characterDatas.Add(character.GetSaveParameters());
				}
			}
			return MiniJSON.Json.Serialize(characterDatas);
		}

		/// <summary>
		/// Rebuilds fresh groups first, then applies each entry to the character at its saved
		/// unit_type and unit_id; entries with character id 0 are simply reset. Requests for empty
		/// characters return early inside SendCharacterGetParameters.
		/// </summary>
		public void DeserializeSaveData(string _json)
		{
			ResetCharacterData();
			var list = (IList<object>)MiniJSON.Json.Deserialize(_json);
			foreach (var data in list.Cast<Dictionary<string, object>>())
			{
				if (data["character_id"].ToInt() == 0)
				{
					characterLists[data["unit_type"].ToInt()][data["unit_id"].ToInt()].ResetParameters();
				}
				else
				{
					characterLists[data["unit_type"].ToInt()][data["unit_id"].ToInt()].SetParameters(data);
				}
				SendCharacterGetParameters(characterLists[data["unit_type"].ToInt()][data["unit_id"].ToInt()]);
			}

			SelectUnitType(selectingUnitType);
		}

		public void OnHomeButton()
		{
			MessageBox.Show("ホームに戻りますか？", (_, result) =>
			{
				if (result == MessageBoxConst.MsgBoxResult.YES) { PressHomeButton(); }
			}, MessageBoxConst.MsgBoxButton.YES_NO);

			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Every group, including each enemy group, must have at least one character set before the
		/// confirmation is shown; the first empty group stops the check.
		/// </summary>
		public void OnBattleButton()
		{
			SoundPlayer.Instance.PlayButtonOK();

			foreach (UnitType unitType in Enum.GetValues(typeof(UnitType)))
			{
				var characters = characterLists[unitType.ToInt()].FindAll(x => x.characterId != 0);
				if (characters.Count <= 0)
				{
					MessageBox.Show($"{unitType.ToString()}が未設定です。");
					return;
				}
			}

			MessageBox.Show("バトルを実行しますか？", (_, result) =>
			{
				if (result == MessageBoxConst.MsgBoxResult.YES)
				{
					// 戦闘のたびに内容更新。保存してからバトル行かないと設定途中のデータが残る可能性あり。
					testBattleSavePopup.SaveData(98);

					// プレイヤー
					var characterIds = new List<Character>();
					// Only set characters are passed on, ordered by their inherited sort value.
					foreach (var character in characterLists[UnitType.PLAYER.ToInt()].FindAll(x => x.characterId != 0))
					{
						characterIds.Add(character);
					}
					characterIds.Sort((Character a, Character b) => a.sort - b.sort);

					// エネミー達
					var enemies = new List<List<Enemy>>();
					// One enemy list per non-player group, in enum order, so BATTLE1 comes first.
					foreach (UnitType unitType in Enum.GetValues(typeof(UnitType)))
					{
						if (unitType == UnitType.PLAYER)
						{
							continue;
						}

						var characters = new List<Enemy>();
						foreach (var character in characterLists[unitType.ToInt()].FindAll(x => x.characterId != 0))
						{
							characters.Add(character);
						}
						enemies.Add(characters);
					}

					// battleId -1 and the config dictionary are handed to the battle scene
					// together with the chosen units.
					Dictionary<string, object> sceneData = new Dictionary<string, object>()
					{
						{"battleId", -1},
						{"characterIds", characterIds},
						{"enemies", enemies},
						{"config", testBattleConfigPopup.configDatas}
					};
					SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_BATTLE, sceneData);
				}
			}, MessageBoxConst.MsgBoxButton.YES_NO);
		}

		public void OnSaveButton()
		{
			testBattleSavePopup.Open();
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnConfigButton()
		{
			testBattleConfigPopup.Open();
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Decrementing PLAYER gives -1, which wraps to the last value, BATTLE3; the selected unit
		/// id is kept across groups.
		/// </summary>
		public void OnUnitLeftButton()
		{
			selectingUnitType -= 1;
			if (selectingUnitType.ToInt() < 0)
			{
				selectingUnitType = (UnitType)(Enum.GetValues(typeof(UnitType)).Length - 1);
			}

			UpdateUnitView();
			SelectUnit(selectingUnitType, selectingUnitId);

			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Incrementing BATTLE3 gives 4, past the last index 3, so it wraps back to PLAYER.
		/// </summary>
		public void OnUnitRightButton()
		{
			selectingUnitType += 1;
			if (selectingUnitType.ToInt() > Enum.GetValues(typeof(UnitType)).Length - 1)
			{
				selectingUnitType = UnitType.PLAYER;
			}

			UpdateUnitView();
			SelectUnit(selectingUnitType, selectingUnitId);

			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnUnitButton(int _unitId)
		{
			SelectUnit(selectingUnitType, _unitId);
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Raises a set character to the configured level and grade limits, 5 stars and all orbs
		/// on. Each filled equipment slot gets star 5, level 50 and skill level 5. UpdateInputView
		/// then replays the values, and its UpdateGrade rebuilds the equipment rows for the new
		/// grade's slot count.
		/// </summary>
		public void OnStrongestButton()
		{
			var character = characterLists[selectingUnitType.ToInt()][selectingUnitId];
			if (character.characterId != 0)
			{
				character.level = testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.LEVEL_LIMIT.ToString()].ToInt();
				character.star = 5;
				character.grade = testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.GRADE_LIMIT.ToString()].ToInt();

				for (int i = 0; i < 6; i++)
				{
					character.isOrbs[i] = 1;
				}

				foreach (var equipmentList in character.equipmentLists)
				{
					foreach (var equipment in equipmentList)
					{
						if (equipment.equipmentId != 0)
						{
							equipment.star = 5;
							equipment.level = equipment.star * 10;
							equipment.skillLevel = equipment.star;
						}
					}
				}

				UpdateInputView();
			}

			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnSelectCharacterButton()
		{
			testBattleCharacterPopup.Open();
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// ResetParameters also clears the equipment and sets the grade back to 1, so both views
		/// fall back to the empty-slot display.
		/// </summary>
		public void OnUnsetCharacterButton()
		{
			characterLists[selectingUnitType.ToInt()][selectingUnitId].characterId = 0;
			characterLists[selectingUnitType.ToInt()][selectingUnitId].ResetParameters();
			UpdateInputView();
			UpdateParameterView();
			SoundPlayer.Instance.PlayButtonCancel();
		}

		/// <summary>
		/// The slider value is a float and is rounded before being clamped by UpdateLevel.
		/// </summary>
		public void OnLevelSlider()
		{
			UpdateLevel(selectingUnitType, selectingUnitId, Mathf.RoundToInt(levelSlider.value));
		}

		public void OnLevelInputField()
		{
			UpdateLevel(selectingUnitType, selectingUnitId, levelInputField.text.ToInt());
		}

		/// <summary>
		/// Dropdown indices are zero-based, so index 0 is star 1; the grade dropdown below works
		/// the same way.
		/// </summary>
		public void OnStarDropdown()
		{
			UpdateStar(selectingUnitType, selectingUnitId, starDropdown.value + 1);
		}

		public void OnGradeDropdown()
		{
			UpdateGrade(selectingUnitType, selectingUnitId, gradeDropdown.value + 1);
		}

		public void OnOrbToggle(int _orbId)
		{
			UpdateOrb(selectingUnitType, selectingUnitId, _orbId, orbToggles[_orbId].isOn);
		}

		/// <summary>
		/// Each UpdateOrb call goes through SendCharacterGetParameters, so every flag that actually
		/// changes sends its own request.
		/// </summary>
		public void OnOrbAllOnButton()
		{
			for (int i = 0; i < 6; i++)
			{
				UpdateOrb(selectingUnitType, selectingUnitId, i, true);
			}
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnOrbAllOffButton()
		{
			for (int i = 0; i < 6; i++)
			{
				UpdateOrb(selectingUnitType, selectingUnitId, i, false);
			}
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnParameterDetailButton()
		{
			testBattleParameterPopup.Open();
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Creates five empty characters per group, each knowing its own unit type and id,
		/// discarding all previous data.
		/// </summary>
		private void ResetCharacterData()
		{
			characterLists.Clear();
			foreach (UnitType unitType in Enum.GetValues(typeof(UnitType)))
			{
				characterLists.Add(new List<CustomCharacter>());
				for (int i = 0; i < 5; i++)
				{
					characterLists[unitType.ToInt()].Add(new CustomCharacter(unitType, i));
				}
			}
		}

		/// <summary>
		/// Leaves the player group empty, gives each enemy group the default enemy in slot 0 and
		/// requests its parameters.
		/// </summary>
		public void InitializeCharacterData()
		{
			ResetCharacterData();

			foreach (UnitType unitType in Enum.GetValues(typeof(UnitType)))
			{
				if (unitType == UnitType.PLAYER)
				{
					continue;
				}

				characterLists[unitType.ToInt()][0].characterId = DEFAULT_ENEMY_CHARACTER_ID;
				SendCharacterGetParameters(characterLists[unitType.ToInt()][0]);
			}

			SelectUnitType(selectingUnitType);
		}

		/// <summary>
		/// Orders the pool by fresh GUIDs to shuffle it, then fills all five slots of the given
		/// group with the first five ids.
		/// </summary>
		public void RandomCharacterData(UnitType _unitType)
		{
			var characterIds = randomCharacterIds.OrderBy(x => Guid.NewGuid()).Take(5).ToList();

			for (int i = 0; i < 5; i++)
			{
				characterLists[_unitType.ToInt()][i].characterId = characterIds[i];
				SendCharacterGetParameters(characterLists[_unitType.ToInt()][i]);
			}

			SelectUnitType(selectingUnitType);
		}

		/// <summary>
		/// Lowers any level above the new limit, re-applies the selected character's level without
		/// a message to refresh its widgets, then sets the slider maximum.
		/// </summary>
		public void ChangeLevelLimit(int _levelLimit)
		{
			foreach(var characterList in characterLists)
			{
				foreach(var character in characterList)
				{
					if (character.level > _levelLimit) { character.level = _levelLimit; }
				}
			}
			UpdateLevel(selectingUnitType, selectingUnitId, characterLists[selectingUnitType.ToInt()][selectingUnitId].level, false);
			levelSlider.maxValue = _levelLimit;
		}

		/// <summary>
		/// Clamps every grade to the new limit and narrows the dropdown to the first _gradeLimit
		/// grade options.
		/// </summary>
		public void ChangeGradeLimit(int _gradeLimit)
		{
			foreach (var characterList in characterLists)
			{
				foreach (var character in characterList)
				{
					if (character.grade > _gradeLimit) { character.grade = _gradeLimit; }
				}
			}
			UpdateGrade(selectingUnitType, selectingUnitId, characterLists[selectingUnitType.ToInt()][selectingUnitId].grade, false);

			gradeDropdown.options = gradeList.Take(_gradeLimit).ToList();
		}

		private void SelectUnitType(UnitType _unitType)
		{
			selectingUnitType = _unitType;
			UpdateUnitView();
			SelectUnit(selectingUnitType, selectingUnitId);
		}

		/// <summary>
		/// Refreshes both views for the new selection, then lights only that unit's selection
		/// frame.
		/// </summary>
		private void SelectUnit(UnitType _unitType, int _unitId)
		{
			selectingUnitId = _unitId;
			UpdateInputView();
			UpdateParameterView();

			foreach(var unitTransform in unitTransforms)
			{
				unitTransform.Find("SelectFlame").gameObject.SetActive(false);
			}
			unitTransforms[selectingUnitId].Find("SelectFlame").gameObject.SetActive(true);
		}

		/// <summary>
		/// Shows each of the five slots of the selected group, using the default sprite for empty
		/// ones.
		/// </summary>
		private void UpdateUnitView()
		{
			unitTypeText.text = selectingUnitType.ToString();

			for(int i = 0; i < 5; i++)
			{
				if(characterLists[selectingUnitType.ToInt()][i].characterId == 0)
				{
					unitTransforms[i].GetComponent<Image>().sprite = defaultCharacterSprite;
				}
				else
				{
					unitTransforms[i].GetComponent<Image>().sprite = ResourceManager.Instance.FetchCharacterIcon(characterLists[selectingUnitType.ToInt()][i].characterId, 1);
				}
			}
		}

		/// <summary>
		/// Widgets are enabled only for a set character. The trailing Update calls run with
		/// messages off to push the stored values into the widgets; the UpdateGrade call also
		/// rebuilds the equipment rows.
		/// </summary>
		private void UpdateInputView()
		{
			var character = characterLists[selectingUnitType.ToInt()][selectingUnitId];
			if (character.characterId == 0)
			{
				unitTransforms[selectingUnitId].GetComponent<Image>().sprite = defaultCharacterSprite;
				selectCharacterName.text = "未選択";
				selectCharacterImage.sprite = defaultCharacterSprite;
				strongestButton.interactable = false;
				unsetCharacterButton.interactable = false;
				levelSlider.interactable = false;
				levelInputField.interactable = false;
				starDropdown.interactable = false;
				gradeDropdown.interactable = false;
				foreach (var orbToggle in orbToggles) { orbToggle.interactable = false; }
				orbAllOnButton.interactable = false;
				orbAllOffButton.interactable = false;
			}
			else
			{
				selectCharacterName.text = I18n.Instance.t($"name_{character.characterId}", "characters");
				unitTransforms[selectingUnitId].GetComponent<Image>().sprite = ResourceManager.Instance.FetchCharacterIcon(character.characterId, 1);
				selectCharacterImage.sprite = ResourceManager.Instance.FetchCharacterIcon(character.characterId, 1);
				strongestButton.interactable = true;
				unsetCharacterButton.interactable = true;
				levelSlider.interactable = true;
				levelInputField.interactable = true;
				starDropdown.interactable = true;
				gradeDropdown.interactable = true;
				foreach (var orbToggle in orbToggles) { orbToggle.interactable = true; }
				orbAllOnButton.interactable = true;
				orbAllOffButton.interactable = true;
			}

			UpdateLevel(selectingUnitType, selectingUnitId, character.level, false);
			UpdateStar(selectingUnitType, selectingUnitId, character.star, false);
			UpdateGrade(selectingUnitType, selectingUnitId, character.grade, false);
			for (int i = 0; i < 6; i++) { UpdateOrb(selectingUnitType, selectingUnitId, i, (character.isOrbs[i] == 0) ? false : true); }
		}

		/// <summary>
		/// Stat texts come from the character's inherited fields filled by
		/// ReceiveCharacterGetParameters; an empty slot shows placeholder text and zeros.
		/// </summary>
		private void UpdateParameterView()
		{
			var character = characterLists[selectingUnitType.ToInt()][selectingUnitId];
			if (character.characterId == 0)
			{
				typeText.text = "なし";
				raceText.text = "なし";
				genderText.text = "なし";
				totalPowerText.text = "0";
				hpText.text = "0";
				heavyText.text = "0";
				physicalAttackText.text = "0";
				magicAttackText.text = "0";
				physicalDefenseText.text = "0";
				magicDefenseText.text = "0";
				agilityText.text = "0";
				dodgeText.text = "0";
				hitText.text = "0";
				criticalText.text = "0";
				parameterDetailButton.interactable = false;
			}
			else
			{
				typeText.text = I18n.Instance.t($"position_{character.type.ToInt()}", "characters");
				// The race number is padded to two digits, so race 3 looks up race_03.
				raceText.text = I18n.Instance.t($"race_{character.race.ToInt():00}", "characters");
				genderText.text = I18n.Instance.t($"gender_{character.gender.ToInt()}", "characters");
				totalPowerText.text = character.totalPower.ToString();
				hpText.text = character.hp.ToString();
				heavyText.text = character.heavy.ToString();
				physicalAttackText.text = character.physicalAttack.ToString();
				magicAttackText.text = character.magicAttack.ToString();
				physicalDefenseText.text = character.physicalDefense.ToString();
				magicDefenseText.text = character.magicDefense.ToString();
				agilityText.text = character.agility.ToString();
				dodgeText.text = character.dodge.ToString();
				hitText.text = character.hit.ToString();
				criticalText.text = character.critical.ToString();
				parameterDetailButton.interactable = true;
			}
		}

		/// <summary>
		/// Clamps to 1 through the configured level limit; 0 or a non-numeric input becomes 1.
		/// Widgets refresh only for the selected unit, and the request is sent in any case.
		/// </summary>
		private void UpdateLevel(UnitType _unitType, int _unitId, int _level, bool isShowMessage = true)
		{
			// min level
			if (_level < 1)
			{
				_level = 1;
				if (isShowMessage) { MessageBox.Show($"レベルの値が不正です。\n{1}～{ testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.LEVEL_LIMIT.ToString()].ToInt()}までの数値を入力して下さい。"); }
			}
			else if (_level > testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.LEVEL_LIMIT.ToString()].ToInt()) // max level
			{
				_level = testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.LEVEL_LIMIT.ToString()].ToInt();
				if (isShowMessage) { MessageBox.Show($"レベルの値が不正です。\n{1}～{testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.LEVEL_LIMIT.ToString()].ToInt()}までの数値を入力して下さい。"); }
			}

			characterLists[_unitType.ToInt()][_unitId].level = _level;

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				levelSlider.value = characterLists[_unitType.ToInt()][_unitId].level;
				levelInputField.text = characterLists[_unitType.ToInt()][_unitId].level.ToString();
            }

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}

		/// <summary>
		/// Clamps to 1 through 5, showing a message only for user input.
		/// </summary>
		private void UpdateStar(UnitType _unitType, int _unitId, int _star, bool isShowMessage = true)
		{
			// min star
			if (_star < 1)
			{
				_star = 1;
				if (isShowMessage) { MessageBox.Show($"レアリティの値が不正です。\n{1}～{5}までの数値を入力して下さい。"); }
			}
			else if (_star > 5) // max star
			{
				_star = 5;
				if (isShowMessage) { MessageBox.Show($"レアリティの値が不正です。\n{1}～{5}までの数値を入力して下さい。"); }
			}

			characterLists[_unitType.ToInt()][_unitId].star = _star;

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				starDropdown.value = characterLists[_unitType.ToInt()][_unitId].star - 1;
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}

		/// <summary>
		/// Clamps to 1 through the configured grade limit. Because the grade fixes the slot count,
		/// CreateEquipmentView is then called; it works on the currently selected character
		/// whatever unit is passed.
		/// </summary>
		private void UpdateGrade(UnitType _unitType, int _unitId, int _grade, bool isShowMessage = true)
		{
			// min grade
			if (_grade < 1)
			{
				_grade = 1;
				if (isShowMessage) { MessageBox.Show($"グレードの値が不正です。\n{1}～{testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.GRADE_LIMIT.ToString()].ToInt()}までの数値を入力して下さい。"); }
			}
			else if (_grade > testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.GRADE_LIMIT.ToString()].ToInt()) // max grade
			{
				_grade = testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.GRADE_LIMIT.ToString()].ToInt();
				if (isShowMessage) { MessageBox.Show($"グレードの値が不正です。\n{1}～{testBattleConfigPopup.configDatas[TestBattleConfigPopup.ConfigType.GRADE_LIMIT.ToString()].ToInt()}までの数値を入力して下さい。"); }
			}

			characterLists[_unitType.ToInt()][_unitId].grade = _grade;

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				gradeDropdown.value = characterLists[_unitType.ToInt()][_unitId].grade - 1;
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
			CreateEquipmentView(characterLists[_unitType.ToInt()][_unitId].GetEquipmentCount());
		}

		/// <summary>
		/// Stores the flag as 0 or 1 and syncs the matching toggle only for the selected unit.
		/// </summary>
		private void UpdateOrb(UnitType _unitType, int _unitId, int _orbId, bool _isEnable)
		{
			characterLists[_unitType.ToInt()][_unitId].isOrbs[_orbId] = _isEnable.ToInt();

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				orbToggles[_orbId].isOn = _isEnable;
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}

		/// <summary>
		/// Rebuilds the equipment rows for the selected character and resizes its equipment lists
		/// to _equipmentCount slots per type.
		/// </summary>
		private void CreateEquipmentView(int _equipmentCount)
		{
			// Clear
			foreach (Transform transform in equipmentsTransform)
			{
				// Only active rows are destroyed, so the inactive Equipment template survives to
				// be cloned again.
				if (transform.gameObject.activeSelf)
				{
					Destroy(transform.gameObject);
				}
			}

			// Initialize
			equipmentTransformLists.Clear();
			foreach (EquipmentType equipmentType in Enum.GetValues(typeof(EquipmentType)))
			{
				equipmentTransformLists.Add(new List<Transform>());
			}

			// null character
			if(characterLists[selectingUnitType.ToInt()][selectingUnitId].characterId == 0)
			{
				// An empty character gets no rows and a fixed 280 content height;
				// equipmentTransformLists stays empty.
				RectTransform scrollContentsTransformRectTransform = scrollContentsTransform.GetComponent<RectTransform>();
				Vector2 scrollContentsTransformRectTransformSizeDelta = scrollContentsTransform.GetComponent<RectTransform>().sizeDelta;
				scrollContentsTransformRectTransform.sizeDelta = new Vector2(scrollContentsTransformRectTransformSizeDelta.x, 280);
				return;
			}

			// Add, Remove
			foreach (EquipmentType equipmentType in Enum.GetValues(typeof(EquipmentType)))
			{
				// Positive means too many slots, negative too few; for example 2 existing slots
				// and a count of 3 gives -1, so one slot is added.
				int diffEquipmentCount = characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[equipmentType.ToInt()].Count - _equipmentCount;
				if (diffEquipmentCount < 0)
				{
					for (int i = 0; i < -diffEquipmentCount; i++)
					{
						// The new slot's id is the list's current count, keeping each slot id
						// equal to its list index, which UpdateEquipmentView relies on.
						characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[equipmentType.ToInt()].Add(new CustomEquipment(equipmentType, characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[equipmentType.ToInt()].Count));
					}
				}
				else if(diffEquipmentCount > 0)
				{
					// Trims from the end, so lower slots keep their equipment when the grade
					// drops.
					characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[equipmentType.ToInt()].RemoveRange(characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[equipmentType.ToInt()].Count - diffEquipmentCount, diffEquipmentCount);
				}
			}

			var equipmentTransform = equipmentsTransform.Find("Equipment");
			foreach (EquipmentType equipmentType in Enum.GetValues(typeof(EquipmentType)))
			{
				for (int i = 0; i < _equipmentCount; i++)
				{
					var transform = Instantiate(equipmentTransform);
					transform.SetParent(equipmentsTransform, false);
					transform.gameObject.SetActive(true);
					equipmentTransformLists[equipmentType.ToInt()].Add(transform);

					// 装備テキスト
					transform.Find("Image/EquipmentTypeText").GetComponent<Text>().text = ((equipmentType == EquipmentType.GEAR ? "武器防具" : "アクセサリー")) + (i + 1);
					// 装備選択ボタンテキスト
					transform.Find("SelectButton/Text").GetComponent<Text>().text = ((equipmentType == EquipmentType.GEAR ? "武器防具" : "アクセサリー")) + "選択";

					// The loop variable is copied so each row's listeners capture their own type
					// and slot instead of the final value of i.
					var type = equipmentType;
					var slotId = i;
					// ボタン更新追加
					transform.Find("SelectButton").GetComponent<Button>().onClick.AddListener(() =>
					{
						selectingEquipmentType = type;
						selectingEquipmentSlotId = slotId;
						testBattleEquipmentPopup.Open(type);
						SoundPlayer.Instance.PlayButtonOK();
					});
					// The unit being edited is read from the selecting fields when the listener
					// fires; the rows are rebuilt whenever the selected character's grade is
					// applied.
					transform.Find("UnsetButton").GetComponent<Button>().onClick.AddListener(() =>
					{
						characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[type.ToInt()][slotId].equipmentId = 0;
						characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[type.ToInt()][slotId].ResetParameters();
						UpdateEquipmentView();
						SoundPlayer.Instance.PlayButtonCancel();
					});
					transform.Find("Level/LevelSlider").GetComponent<Slider>().onValueChanged.AddListener((float value) =>
					{
						UpdateEquipmentLevel(selectingUnitType, selectingUnitId, type, slotId, Mathf.RoundToInt(value), characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[type.ToInt()][slotId].star);
					});
					transform.Find("Level/LevelInputField").GetComponent<InputField>().onEndEdit.AddListener((string value) =>
					{
						UpdateEquipmentLevel(selectingUnitType, selectingUnitId, type, slotId, value.ToInt(), characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[type.ToInt()][slotId].star);
					});
					transform.Find("Star/StarDropdown").GetComponent<Dropdown>().onValueChanged.AddListener((int value) =>
					{
						UpdateEquipmentStar(selectingUnitType, selectingUnitId, type, slotId, value + 1);
					});
					transform.Find("SkillChangeButton").GetComponent<Button>().onClick.AddListener(() =>
					{
						selectingEquipmentType = type;
						selectingEquipmentSlotId = slotId;
						testBattleSkillPopup.Open();
						SoundPlayer.Instance.PlayButtonOK();
					});
					transform.Find("SkillLevel/SkillLevelSlider").GetComponent<Slider>().onValueChanged.AddListener((float value) =>
					{
						UpdateEquipmentSkillLevel(selectingUnitType, selectingUnitId, type, slotId, Mathf.RoundToInt(value), characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[type.ToInt()][slotId].star);
					});
					transform.Find("SkillLevel/SkillLevelInputField").GetComponent<InputField>().onEndEdit.AddListener((string value) =>
					{
						UpdateEquipmentSkillLevel(selectingUnitType, selectingUnitId, type, slotId, value.ToInt(), characterLists[selectingUnitType.ToInt()][selectingUnitId].equipmentLists[type.ToInt()][slotId].star);
					});
					transform.Find("Star/StarDropdown").GetComponent<Dropdown>().options = starList;
				}
			}

			// Two rows per slot count at 260 each plus 370; for 3 slots that is 3 * 2 * 260 + 370
			// = 1930.
			scrollContentsTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContentsTransform.GetComponent<RectTransform>().sizeDelta.x, _equipmentCount * 2 * 260 + 370);
			UpdateEquipmentView();
		}

		/// <summary>
		/// Looks up each slot's row by its type and slot id, so the lists must match the rows
		/// CreateEquipmentView built.
		/// </summary>
		private void UpdateEquipmentView()
		{
			var character = characterLists[selectingUnitType.ToInt()][selectingUnitId];
			foreach (var equipmentList in character.equipmentLists)
			{
				foreach (var equipment in equipmentList)
				{
					var transform = equipmentTransformLists[equipment.equipmentType.ToInt()][equipment.slotId];

					if (character.characterId == 0 || equipment.equipmentId == 0)
					{
						transform.Find("EquipmentNameText").GetComponent<Text>().text = "未装備";
						transform.Find("EquipmentImage").GetComponent<Image>().sprite = defaultCharacterSprite;
						transform.Find("SkillNameText").GetComponent<Text>().text = "スキルなし";
						transform.Find("SkillNameText").GetComponent<Text>().color = new Color(50 / 255f, 50 / 255f, 50 / 255f);
						transform.Find("SkillImage").GetComponent<Image>().sprite = defaultCharacterSprite;
						transform.Find("UnsetButton").GetComponent<Button>().interactable = false;
						transform.Find("Level/LevelSlider").GetComponent<Slider>().interactable = false;
						transform.Find("Level/LevelInputField").GetComponent<InputField>().interactable = false;
						transform.Find("Star/StarDropdown").GetComponent<Dropdown>().interactable = false;
						transform.Find("SkillChangeButton").GetComponent<Button>().interactable = false;
						transform.Find("SkillLevel/SkillLevelSlider").GetComponent<Slider>().interactable = false;
						transform.Find("SkillLevel/SkillLevelInputField").GetComponent<InputField>().interactable = false;
					}
					else
					{
						transform.Find("EquipmentNameText").GetComponent<Text>().text = I18n.Instance.t($"name_{equipment.equipmentId}", "equipment");
						transform.Find("EquipmentImage").GetComponent<Image>().sprite = ResourceManager.Instance.FetchItemIcon(equipment.equipmentId);
						transform.Find("UnsetButton").GetComponent<Button>().interactable = true;
						transform.Find("Level/LevelSlider").GetComponent<Slider>().interactable = true;
						transform.Find("Level/LevelInputField").GetComponent<InputField>().interactable = true;
						transform.Find("Star/StarDropdown").GetComponent<Dropdown>().interactable = true;
						transform.Find("SkillChangeButton").GetComponent<Button>().interactable = true;
						transform.Find("SkillLevel/SkillLevelSlider").GetComponent<Slider>().interactable = true;
						transform.Find("SkillLevel/SkillLevelInputField").GetComponent<InputField>().interactable = true;
					}

					// Level is clamped against the stored star before the star itself is
					// re-applied.
					UpdateEquipmentLevel(selectingUnitType, selectingUnitId, equipment.equipmentType, equipment.slotId, equipment.level, equipment.star, false);
					UpdateEquipmentStar(selectingUnitType, selectingUnitId, equipment.equipmentType, equipment.slotId, equipment.star, false);
					// An unknown original skill triggers a request; empty slots are skipped inside
					// SendEquipmentGetParameters.
					if (equipment.originalSkillId == -1) { SendEquipmentGetParameters(selectingUnitType, selectingUnitId, equipment); }
					if(equipment.customSkillId != -1) { UpdateEquipmentSkill(selectingUnitType, selectingUnitId, equipment.equipmentType, equipment.slotId, equipment.customSkillId); }
					UpdateEquipmentSkillLevel(selectingUnitType, selectingUnitId, equipment.equipmentType, equipment.slotId, equipment.skillLevel, equipment.star, false);
				}
			}
		}

		/// <summary>
		/// The level cap is ten per star, so star 3 allows 1 to 30; the slider maximum follows the
		/// same cap.
		/// </summary>
		private void UpdateEquipmentLevel(UnitType _unitType, int _unitId, EquipmentType _equipmentType, int _slotId, int _level, int _star, bool _isShowMessage = true)
		{
			// min level
			if (_level < 1)
			{
				_level = 1;
				if (_isShowMessage)
				{
					MessageBox.Show($"装備のレベルの値が不正です。\n{1}～{_star * 10}までの数値を入力して下さい。");
				}
			}
			else if (_level > _star * 10) // max level
			{
				_level = _star * 10;
				if (_isShowMessage)
				{
					MessageBox.Show($"装備のレベルの値が不正です。\n{1}～{_star * 10}までの数値を入力して下さい。");
				}
			}

			characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].level = _level;

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("Level/LevelSlider").GetComponent<Slider>().maxValue = _star * 10;
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("Level/LevelSlider").GetComponent<Slider>().value = characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].level;
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("Level/LevelInputField").GetComponent<InputField>().text = characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].level.ToString();
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}

		/// <summary>
		/// Besides clamping to 1 through 5, it moves the level cap to star * 10 and the skill level
		/// cap to star on the sliders; the stored level and skill level are not re-clamped here.
		/// </summary>
		private void UpdateEquipmentStar(UnitType _unitType, int _unitId, EquipmentType _equipmentType, int _slotId, int _star, bool _isShowMessage = true)
		{
			// min star
			if (_star < 1)
			{
				_star = 1;
				if (_isShowMessage)
				{
					MessageBox.Show($"レアリティの値が不正です。\n{1}～{5}までの数値を入力して下さい。");
				}
			}
			else if (_star > 5) // max star
			{
				_star = 5;
				if (_isShowMessage)
				{
					MessageBox.Show($"レアリティの値が不正です。\n{1}～{5}までの数値を入力して下さい。");
				}
			}

			characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].star = _star;

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("Star/StarDropdown").GetComponent<Dropdown>().value = characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].star - 1;

				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("Level/LevelSlider").GetComponent<Slider>().maxValue = _star * 10;

				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillLevel/SkillLevelSlider").GetComponent<Slider>().maxValue = _star;
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}

		/// <summary>
		/// Skill id 0 shows the no-skill placeholder, and any other id shows its name and icon
		/// through the Skill helpers.
		/// </summary>
		private void UpdateEquipmentSkill(UnitType _unitType, int _unitId, EquipmentType _equipmentType, int _slotId, int _skillId)
		{
			characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].customSkillId = _skillId;
			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				if (_skillId == 0)
				{
					equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillNameText").GetComponent<Text>().text = "スキルなし";
					equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillImage").GetComponent<Image>().sprite = defaultCharacterSprite;
				}
				else
				{
                    equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillNameText").GetComponent<Text>().text = Skill.GetSkillName(_skillId);
                    Skill.GetSkillIconSprite(equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillImage").GetComponent<Image>(), _skillId);
                }

				// The name turns red when the chosen skill differs from the equipment's original
				// skill, and is dark grey otherwise.
				if (characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].originalSkillId != characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].customSkillId)
				{
					equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillNameText").GetComponent<Text>().color = Color.red;
				}
				else
				{
					equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillNameText").GetComponent<Text>().color = new Color(50 / 255f, 50 / 255f, 50 / 255f);
				}
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}

		/// <summary>
		/// The skill level cap equals the star count, so a 3-star item allows 1 to 3.
		/// </summary>
		private void UpdateEquipmentSkillLevel(UnitType _unitType, int _unitId, EquipmentType _equipmentType, int _slotId, int _skillLevel, int _star, bool _isShowMessage = true)
		{
			// min skill level
			if (_skillLevel < 1)
			{
				_skillLevel = 1;
				if (_isShowMessage)
				{
					MessageBox.Show($"装備のスキルレベルの値が不正です。\n{1}～{_star}までの数値を入力して下さい。");
				}
			}
			else if (_skillLevel > _star) // max skill level
			{
				_skillLevel = _star;
				if (_isShowMessage)
				{
					MessageBox.Show($"装備のスキルレベルの値が不正です。\n{1}～{_star}までの数値を入力して下さい。");
				}
			}

			characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].skillLevel = _skillLevel;

			if (selectingUnitType == _unitType && selectingUnitId == _unitId)
			{
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillLevel/SkillLevelSlider").GetComponent<Slider>().maxValue = _star;
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillLevel/SkillLevelSlider").GetComponent<Slider>().value = characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].skillLevel;
				equipmentTransformLists[_equipmentType.ToInt()][_slotId].Find("SkillLevel/SkillLevelInputField").GetComponent<InputField>().text = characterLists[_unitType.ToInt()][_unitId].equipmentLists[_equipmentType.ToInt()][_slotId].skillLevel.ToString();
			}

			SendCharacterGetParameters(characterLists[_unitType.ToInt()][_unitId]);
		}
	}
}
