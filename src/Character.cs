/*
 * Builds a game character from loosely typed dictionaries, keeps its state, and derives stats,
 * skills, progression checks and asset paths from that state. The static Create methods go through
 * a generic factory, which constructs the instance and calls Initialize; Initialize runs
 * UpdateParameters and then UpdateOptionalParameters. Later data from the server is merged through
 * UpdateByServerParameters, which overwrites only the fields whose keys are present. Equipment is
 * resolved through equippedSequenceIds and an ICharacterEquipment provider. totalParameter lazily
 * combines base, orb and equipment parameters, and each update clears that cache. Level and
 * evolution math reads tables from GameManager's master data, and the standing-image helpers build
 * resource paths and fill materials once asset bundles load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Saga
{
		public class Character
		{
				/// <summary>
				/// Generic factory behind the static Create methods. The new() constraint lets it
				/// construct any Character subtype through the parameterless constructor, then
				/// Initialize fills the instance, so a subtype can reuse the same two-step
				/// construction by passing its own type.
				/// </summary>
				protected class InstanceFactory<T> where T : Character, new()
				{
						public static T Create (Dictionary<string, object> _data, ICharacterEquipment _disposable)
						{
								var v = new T ();
								v.Initialize (_data, _disposable);
								return v;
						}
				}

				/// <summary>
				/// Decouples a character from where its equipment and skills live. Character keeps
				/// only sequence ids per equipment type and asks this provider to turn them into
				/// Equipment and Skill objects.
				/// </summary>
				public interface ICharacterEquipment
				{
						/// <summary>
						/// Receives the freshly parsed sequence ids keyed by equipment type, the
						/// skill cycle derived from max grade, and the whole raw parameter
						/// dictionary of the same update.
						/// </summary>
						void UpdateParameter (Dictionary<int, List<int>> _equippedSequenceIds, int _maxCycle, Dictionary<string, object> _parameters);

						Equipment GetBySequenceId (int _sequenceId);

						List<Equipment> GetsBySequenceId (List<int> _sequenceIds);

						Skill GetAutoSkill (int _slotIndex);

						List<Skill> GetsAutoSkill ();

						Skill GetPassiveSkill (int _slotIndex);

						List<Skill> GetsPassiveSkill ();
				}

				/// <summary>
				/// Per-slot orb status returned by GetOrbState. UpdateParameters stores only NONE
				/// or EQUIPED; the other values are computed from the orb item's make state and the
				/// character level.
				/// </summary>
				public enum OrbState
				{
						NONE = 0,
						CAN_ONLY_CRAFT = 1,
						CRAFT = 2,
						NOT_EQUIP = 3,
						EQUIP = 4,
						EQUIPED = 5,
				}
			
				/// <summary>
				/// Cache behind totalParameter, where null means it must be rebuilt.
				/// UpdateParameters resets it, so changes to base, orb or equipment data show up on
				/// the next read.
				/// </summary>
				private CharacterParameter _totalParameter;


				/// <summary>
				/// Defaults that hold until the first UpdateParameters call. Grade and star start
				/// at 1. The empty equipped-id map makes equipment lookups return null or empty
				/// lists, rather than fail, before any equipment data arrives.
				/// </summary>
				public Character ()
				{
						equippedSequenceIds = new Dictionary<int, List<int>> ();
						baseParameter = new CharacterParameter ();
						orbParameter = new CharacterParameter ();
						_totalParameter = null;
						grade = 1;
						star = 1;
						isNew = false;
				}

				public int characterId { get; protected set; }

				/// <summary>
				/// Looked up on every read with a key built from characterId; for example, id 101
				/// reads name_101 from the characters table. Nothing is cached, so a changed id
				/// takes effect at once.
				/// </summary>
				public string characterName {
						get {
								return I18n.Instance.t ("name_" + characterId, "characters");
						}
				}

				public string characterStory {
						get {
								return I18n.Instance.t ("story_" + characterId, "characters");
						}
				}

				public string characterDetail {
						get {
								return I18n.Instance.t ("detail_" + characterId, "characters");
						}
				}

				public int ownerPlayerId{ get; protected set; }

				public string ownerPlayerName{ get; protected set; }

				public int level { get; protected set; }

				public int grade { get; protected set; }

				public int maxGrade { get; protected set; }

				public int maxSkillCycle { get; protected set; }

				public int initStar { get; protected set; }

				public int star { get; protected set; }

				public int exp { get; protected set; }

				public CharacterConst.GenderType gender { get; protected set; }

				public CharacterConst.FormationType type { get; protected set; }

				public CharacterConst.Aviation aviation { get; protected set; }

				public CharacterConst.Race race { get; protected set; }

				public int sort { get; protected set; }

				public int totalPower{ get; protected set; }

				public int actionType{ get; protected set; }

				public int actionSkillId { get; protected set; }

				public int ultimeteSkillId { get; protected set; }

				public int soul { get; protected set; }

				/// <summary>
				/// Set only by UpdateParameters from soul_item_id. It is exposed through
				/// GetEvolutionItemId and read by IsEvolutionable to find the stone count.
				/// </summary>
				protected int soulItemId { get; private set; }

				public int revisionAttrNone { get; protected set; }

				public int revisionAttrLight { get; protected set; }

				public int revisionAttrWater { get; protected set; }

				public int revisionAttrEarth { get; protected set; }

				public int revisionAttrDark { get; protected set; }

				public int revisionAttrFire { get; protected set; }

				public CharacterParameter baseParameter { get; protected set; }

				public CharacterParameter orbParameter { get; protected set; }

				public CharacterParameter equipmentParameter{ get; protected set; }

				/// <summary>
				/// Built on the first read after each update. A fresh equipmentParameter is summed
				/// from all gears and then all accessories, and CalcTotalParameter merges it with
				/// the base and orb parameters. The result is cached until the next
				/// UpdateParameters call, so an equipment change made only through the provider is
				/// not seen until the character is updated again.
				/// </summary>
				public CharacterParameter totalParameter {
						get {
								if (_totalParameter == null) {
										this.equipmentParameter = new CharacterParameter ();
					
										var gears = GetsGear ();
										// Gears and accessories are summed in one pass. Null
										// entries stand for empty slots and add nothing.
										gears.AddRange (GetsAccessory ());
										for (var i = 0; i < gears.Count; i++) {
												if (gears [i] == null) {
														continue;
												}
						
												this.equipmentParameter += gears [i].parameter;
										}
					
										_totalParameter = CharacterParameter.CalcTotalParameter (baseParameter, orbParameter, equipmentParameter);
								}
								return _totalParameter;
						}
				}

				public ConnectBattleParameters connectParameters{ get; protected set; }

				/// <summary>
				/// Compared in UpdateParameters with the incoming has value to detect the first
				/// time the character becomes owned.
				/// </summary>
				protected CharacterConst.HasStatus hasStatus;

				public bool Has {
						get { return hasStatus == CharacterConst.HasStatus.TRUE; }
				}

				public bool isNew{ get; protected set; }

				private bool _isBoss = false;

				public bool IsBoss {
						get { return _isBoss; }
				}

				public float scale { get; protected set; }

				/// <summary>
				/// Each stat shortcut reads through totalParameter, so the first stat read after an
				/// update triggers the cache rebuild.
				/// </summary>
				public int agility {
						get { return totalParameter.agility; }
				}

				public int critical {
						get { return totalParameter.critical; }
				}

				public int dodge {
						get { return totalParameter.dodge; }
				}

				public int heavy {
						get { return totalParameter.heavy; }
				}

				public int hit {
						get { return totalParameter.hit; }
				}

				public int hp {
						get { return totalParameter.hp; }
				}

				public int physicalAttack {
						get { return totalParameter.physicalAttack; }
				}

				public int physicalDefense {
						get { return totalParameter.physicalDefense; }
				}

				public int magicAttack {
						get { return totalParameter.magicAttack; }
				}

				public int magicDefense {
						get { return totalParameter.magicDefense; }
				}

				public Skill actionSkill { get; protected set; }

				public int damage { get; protected set; }

				public int currentSkillPoint { get; protected set; }

				/// <summary>
				/// Equals 2 only at star 5 and 1 otherwise. This value picks the model, icon and
				/// standing-image variants.
				/// </summary>
				public int DisplayLevel {
						get {
								return GetDisplayLevel (star);
						}
				}

				/// <summary>
				/// Compares accumulated damage with total hp. For example, with hp 1200, a damage
				/// of 1200 or more counts as defeated and 1199 does not.
				/// </summary>
				public bool IsDefeat {
						get { return totalParameter.hp - damage <= 0; }
				}

				/// <summary>
				/// Filled from the orbs list in UpdateParameters and null until that key arrives.
				/// The orb checks below read slots 0 to 5.
				/// </summary>
				protected Orb[] orbs;

				/// <summary>
				/// One orb slot: the orb's id and the state stored from server data, both set
				/// together through UpdateParameters.
				/// </summary>
				public class Orb
				{

						public Orb ()
						{
						}

						public int orbId { get; protected set; }

						public OrbState orbState { get; protected set; }

						public void UpdateParameters (int _id, OrbState _state)
						{
								orbId = _id;
								orbState = _state;
						}
				}

				/// <summary>
				/// Keyed by equipment type, with 1 for gear and 2 for accessory. Each list holds
				/// one sequence id per slot, and 0 means the slot is empty.
				/// </summary>
				protected Dictionary<int, List<int>> equippedSequenceIds;

				/// <summary>
				/// Taken from the first UpdateParameters call that carries equipped_sequence_ids.
				/// Later calls keep this provider and ignore the one they pass.
				/// </summary>
				protected ICharacterEquipment iEquipment;

				#region Update

				/// <summary>
				/// Uses CharacterEquipmentDisposable as the provider when the caller supplies none.
				/// </summary>
				public static Character Create (Dictionary<string, object> _parameters)
				{
						return InstanceFactory<Character>.Create (_parameters, new CharacterEquipmentDisposable ());
				}

				public static Character Create (Dictionary<string, object> _parameters, ICharacterEquipment _iEquipment)
				{
						return InstanceFactory<Character>.Create (_parameters, _iEquipment);
				}


				/// <summary>
				/// Builds a minimal character for display, holding only the id, the stars and the
				/// soul item id. The soul item id comes from the character already held by
				/// charactersHolder, so that holder must have an entry for this id.
				/// </summary>
				public static Character CreateFor3DModel (int _characterId, int _star, int _initStar)
				{
						return Create (
								new Dictionary<string, object> () {
										{ "character_id", _characterId },
										{ "star", _star },
										{ "init_star", _initStar },
										{ "soul_item_id", GetEvolutionItemId (_characterId) },
								}
						);
				}

				/// <summary>
				/// UpdateOptionalParameters runs second, so its player_id and user_name values
				/// override what UpdateParameters set from player_id and player_name.
				/// </summary>
				public void Initialize (Dictionary<string, object> _parameters, ICharacterEquipment _iEquipment)
				{
						UpdateParameters (_parameters, _iEquipment);
						UpdateOptionalParameters (_parameters);
				}

				private string uniqueId = string.Empty;

				/// <summary>
				/// Formed once from the owner and character ids and then cached; for example, owner
				/// 42 and character 1001 give 42_1001. While the owner id is 0 it returns an empty
				/// string and tries again on the next call.
				/// </summary>
				public string UniqueId ()
				{
						if (ownerPlayerId != 0 && string.IsNullOrEmpty(uniqueId)) {
								uniqueId = string.Format ("{0}_{1}", ownerPlayerId, characterId);
						}
						return uniqueId;
				}

				/// <summary>
				/// Merges a partial update: a field changes only when its key is present, so
				/// missing keys keep their old values. Order matters. max_grade sets maxSkillCycle
				/// before the equipment provider receives it, and the boss flag and scale are set
				/// before action_skill_id reads them.
				/// </summary>
				protected void UpdateParameters (Dictionary<string, object> _parameters, ICharacterEquipment _iEquipment)
				{
						// Strips null values from the caller's own dictionary first, so a key that
						// is present with a null value behaves as if it were absent.
						RejectNullParameters (_parameters);

						//パラメータキャッシュはクリア
						_totalParameter = null;
			
						if (_parameters.ContainsKey ("aviation")) {
								aviation = (CharacterConst.Aviation)_parameters ["aviation"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("character_id")) {
								characterId = _parameters ["character_id"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("player_id")) {
								ownerPlayerId = _parameters ["player_id"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("player_name")) {
								ownerPlayerName = _parameters ["player_name"].ToString ();
						}
				
						if (_parameters.ContainsKey ("exp")) {
								exp = _parameters ["exp"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("gender")) {
								gender = (CharacterConst.GenderType)_parameters ["gender"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("grade")) {
								grade = _parameters ["grade"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("max_grade")) {
								maxGrade = _parameters ["max_grade"].ToInt ();
								// maxSkillCycle becomes the numeric value of the border-color band
								// that the max grade falls into.
								maxSkillCycle = GetFrameColor (maxGrade).ToInt ();
						}
			
						if (_parameters.ContainsKey ("has")) {
								CharacterConst.HasStatus status = (CharacterConst.HasStatus)_parameters ["has"].ToInt ();
								// isNew is raised only when the status changes from NONE to TRUE,
								// and only after charactersHolder has finished initializing, so
								// the first bulk load does not flag every owned character as new.
								// Nothing in this method clears isNew.
								if (hasStatus == CharacterConst.HasStatus.NONE && status == CharacterConst.HasStatus.TRUE && GameManager.Instance.charactersHolder.IsInitialized ()) {
										isNew = true;
								}
								hasStatus = status;
						}
			
						if (_parameters.ContainsKey ("soul")) {
								soul = _parameters ["soul"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("soul_item_id")) {
								soulItemId = _parameters ["soul_item_id"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("ultimate_id")) {
								ultimeteSkillId = _parameters ["ultimate_id"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("attack_type")) {
								actionType = _parameters ["attack_type"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("scale_rate")) {
								// Sent as a percentage: 150 becomes 1.5f. Dividing by a float
								// literal keeps the fractional part.
								scale = _parameters ["scale_rate"].ToInt () / 100f;
						}
			
						if (_parameters.ContainsKey ("boss_flag")) {
								// A value of 1 marks a boss; any other value clears the flag.
								_isBoss = _parameters ["boss_flag"].ToInt () == 1;
						}
			
						if (_parameters.ContainsKey ("level")) {
								level = _parameters ["level"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("base_parameters")) {
								baseParameter = new CharacterParameter ();
								baseParameter.UpdateParameters ((Dictionary<string, object>)_parameters ["base_parameters"]);
						}
			
						if (_parameters.ContainsKey ("orb_parameters")) {
								orbParameter = new CharacterParameter ();
								orbParameter.UpdateParameters ((Dictionary<string, object>)_parameters ["orb_parameters"]);
						}
			
						if (_parameters.ContainsKey ("orbs")) {
								// The array is rebuilt to the list's length. Any nonzero orb_state
								// is stored as EQUIPED and 0 as NONE; the states in between are
								// computed later by GetOrbState.
								List<object> dat = (List<object> ) _parameters ["orbs"];
								orbs = new Orb[dat.Count];
								for (var i = 0; i < dat.Count; i++) {
										Dictionary<string, object> orbDat = (Dictionary<string, object> ) dat [i];
										orbs [i] = new Orb ();
										orbs [i].UpdateParameters (orbDat ["orb_id"].ToInt (), (OrbState)(orbDat ["orb_state"].ToInt () == 0 ? OrbState.NONE : OrbState.EQUIPED));
								}
						}
			
						//通信対戦時
						if (_parameters.ContainsKey ("connect_parameters")) {
								// The same ConnectBattleParameters instance is reused across
								// updates so that it can merge partial data.
								if (connectParameters == null) {
										connectParameters = new ConnectBattleParameters ();
								}
				
								var param = _parameters ["connect_parameters"] as Dictionary<string, object>;

								// These keys are read after boss_flag and scale_rate, so in a
								// connected battle they override those values from the same
								// dictionary. is_boss goes through its string form into
								// Convert.ToBoolean, which accepts True or False in any casing and
								// throws FormatException on other text.
								if (param.ContainsKey ("is_boss")) {
										_isBoss = Convert.ToBoolean (param ["is_boss"].ToString ());
								}

								if (param.ContainsKey ("boss_scale_rate")) {
										scale = param ["boss_scale_rate"].ToInt () / 100f;
								}
				
								connectParameters.UpdateParameters (param);
						}
			
						if (_parameters.ContainsKey ("action_skill_id")) {
								actionSkillId = _parameters ["action_skill_id"].ToInt ();
								// Example: a boss with scale 1.5 and action_skill_id 1203 ends up
								// with 201203, while a boss at scale 1 keeps 1203.
								if (IsBoss && scale != 1) {//新連携ボスキャラのアクションスキルは、200番台のスキルで固定。
										actionSkillId += 200000;
								}

								// An id of 0 means the character has no action skill, so
								// actionSkill is cleared.
								if (actionSkillId != 0) {
										var skill = new Skill ();
										skill.SkillUpdate (actionSkillId, 1, SkillConst.Type.TYPE_ACTION);
										actionSkill = skill;
								} else {
										actionSkill = null;
								}
						}
				
						//装備
						if (_parameters.ContainsKey ("equipped_sequence_ids")) {
								// The map is replaced, not merged, so a type missing from this
								// update loses its slots. Only types 1 and 2 are read, and their
								// keys arrive as strings.
								equippedSequenceIds = new Dictionary<int, List<int>> ();
								
								Dictionary<string, object> sIds = (Dictionary<string, object> )_parameters ["equipped_sequence_ids"];
								foreach (int typeInt in new int[2]{ 1, 2 }) {
										if (sIds.ContainsKey (typeInt.ToString ())) {
												List<object> dat = (List<object> ) sIds [typeInt.ToString ()];
												equippedSequenceIds [typeInt] = new List<int> ();
												for (var i = 0; i < dat.Count; i++) {
														equippedSequenceIds [typeInt].Add (dat [i].ToInt ());
												}
										}
								}
				
								// UpdateByServerParameters passes null here and relies on the
								// provider set when the character was created.
								if (iEquipment == null) 
										iEquipment = _iEquipment;
				
								// maxSkillCycle comes from this update or, when max_grade is
								// absent, from an earlier one.
								iEquipment.UpdateParameter (equippedSequenceIds, maxSkillCycle, _parameters);


						}
			
						if (_parameters.ContainsKey ("sort")) {
								sort = _parameters ["sort"].ToInt ();
						}
						if (_parameters.ContainsKey ("star")) {
								star = _parameters ["star"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("init_star")) {
								initStar = _parameters ["init_star"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("total_parameter")) {
								totalPower = _parameters ["total_parameter"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("type")) {
								type = (CharacterConst.FormationType)_parameters ["type"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("race")) {
								race = (CharacterConst.Race)_parameters ["race"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("revision_attr_none")) {
								revisionAttrNone = _parameters ["revision_attr_none"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("revision_attr_light")) {
								revisionAttrLight = _parameters ["revision_attr_light"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("revision_attr_water")) {
								revisionAttrWater = _parameters ["revision_attr_water"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("revision_attr_earth")) {
								revisionAttrEarth = _parameters ["revision_attr_earth"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("revision_attr_dark")) {
								revisionAttrDark = _parameters ["revision_attr_dark"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("revision_attr_fire")) {
								revisionAttrFire = _parameters ["revision_attr_fire"].ToInt ();
						}
				}

				/// <summary>
				/// Same two-step merge as Initialize, but without supplying a new equipment
				/// provider.
				/// </summary>
				public void UpdateByServerParameters (Dictionary<string, object> _parameters)
				{
						UpdateParameters (_parameters, null);
						UpdateOptionalParameters (_parameters);
				}

				/// <summary>
				/// Searches in order: the action skill, then gears, then accessories, and returns
				/// the first match by autoSkillId. Passive skills are not searched, and null comes
				/// back when nothing matches.
				/// </summary>
				public virtual Skill GetSkill (int _skillId)
				{
						// actionSkill is null when the skill id was 0 or never set, so it is
						// checked before use.
						if (actionSkill != null && actionSkill.skillId == _skillId) {
								return actionSkill;
						}
			
						var aGears = GetsEquipment (1);
						Equipment aGear = aGears.Find (e => {
								return e != null && e.autoSkillId == _skillId;
						});
						if (aGear != null) {
								return aGear.skill;
						}
			
						var aAccessorys = GetsEquipment (2);
						Equipment aAccessory = aAccessorys.Find (e => {
								return e != null && e.autoSkillId == _skillId;
						});
						if (aAccessory != null) {
								return aAccessory.skill;
						}
			
						return null;
				}

				/// <summary>
				/// Collects the action, auto and passive skills in that order, then drops nulls so
				/// empty slots never appear. The provider lists are fetched again on each loop
				/// pass.
				/// </summary>
				public virtual List<Skill> GetsSkill ()
				{
						var result = new List<Skill> ();
						if (actionSkill != null) {
								result.Add (actionSkill);
						}

						for (var i = 0; i < GetsAutoSkill().Count; i++) {
								result.Add (GetsAutoSkill () [i]);
						}
			
						for (var i = 0; i < GetsPassiveSkill().Count; i++) {
								result.Add (GetsPassiveSkill () [i]);
						}

						result.RemoveAll (x => {
								return x == null;
						});

						return result;
				}

				public virtual Skill GetActionSkill ()
				{
						return actionSkill;
				}

				/// <summary>
				/// All auto and passive skill lookups delegate to the provider, so iEquipment must
				/// be set before they are called.
				/// </summary>
				public virtual Skill GetAutoSkill (int _index)
				{
						return iEquipment.GetAutoSkill (_index);
				}

				public virtual List<Skill> GetsAutoSkill ()
				{
						return iEquipment.GetsAutoSkill ();
				}

				public virtual Skill GetPassiveSkill (int _index)
				{
						return iEquipment.GetPassiveSkill (_index);
				}

				public virtual List<Skill> GetsPassiveSkill ()
				{
						return iEquipment.GetsPassiveSkill ();
				}

				/// <summary>
				/// Keys are copied into an array first, because removing entries from a Dictionary
				/// while enumerating its Keys throws InvalidOperationException.
				/// </summary>
				private void RejectNullParameters (Dictionary<string, object> _parameters)
				{
						var keys = new string[_parameters.Keys.Count];
						_parameters.Keys.CopyTo (keys, 0);			
						foreach (var key in keys) {
								if (_parameters [key] != null) {
										continue;
								}
				
								_parameters.Remove (key);
						}
				}

				/// <summary>
				/// damage and skill_point use direct casts rather than conversion, so they must
				/// arrive as boxed int, and user_name must arrive as a string; any other type
				/// throws InvalidCastException.
				/// </summary>
				protected void UpdateOptionalParameters (Dictionary<string, object> _parameters)
				{
			
						if (_parameters.ContainsKey ("player_id")) {
								ownerPlayerId = _parameters ["player_id"].ToInt ();
						}
			
						if (_parameters.ContainsKey ("user_name")) {
								ownerPlayerName = (string)_parameters ["user_name"];
						}
			
						if (_parameters.ContainsKey ("damage")) {
								damage = (int)_parameters ["damage"];
						}
			
						if (_parameters.ContainsKey ("skill_point")) {
								currentSkillPoint = (int)_parameters ["skill_point"];
						}
				}

				#endregion

				#region Method

				/// <summary>
				/// Adds exp, caps it at the total for the owning player's level, then raises the
				/// level while exp reaches levels[level], which is the total needed to leave that
				/// level. It returns the number of levels gained. Example: at level 3 with
				/// levels[3]=300, levels[4]=600 and levels[5]=900, reaching 650 steps to level 4
				/// and then level 5, and returns 2.
				/// </summary>
				public int AddExp (int _exp)
				{
						var beforeLevel = level;
						exp += _exp;

						if (GetMaxLevelTotalExp () < exp) {
								exp = GetMaxLevelTotalExp ();
						}

						// Each step also stops when the next level would pass the player's level.
						while (exp >= GameManager.Instance.master.CharacterMaster.Data.levels [level].expAccumulated) {
								int nextLevel = level + 1;			
								if (GameManager.GetPlayer ().level < nextLevel) {
										break;
								}		
								level++;
						}

						return level - beforeLevel;
				}

				public int GetCurrentExp ()
				{
						return GetCurrentExp (exp, level);
				}

				/// <summary>
				/// levels[L-1] is the total needed to reach level L, so subtracting it gives the
				/// progress inside the current level. Example: exp 650 at level 5 with
				/// levels[4]=600 gives 50. At level 1 the raw exp is returned.
				/// </summary>
				public int GetCurrentExp (int _exp, int _level)
				{
						if (_level == 1) {
								return _exp;
						}

						return _exp - GameManager.Instance.master.CharacterMaster.Data.levels [_level - 1].expAccumulated;
				}

				public int GetToNextLevelExp ()
				{
						return GetToNextLevelExp (level);
				}

				/// <summary>
				/// Width of the current level band, levels[L] minus levels[L-1]; for example, 900 -
				/// 600 = 300 at level 5. At level 1 it is levels[1] itself. It returns 0 once L
				/// reaches the end of the table.
				/// </summary>
				public static int GetToNextLevelExp (int _level)
				{
						if (_level == 1) {
								return GameManager.Instance.master.CharacterMaster.Data.levels [_level].expAccumulated;
						}

						if (GameManager.Instance.master.CharacterMaster.Data.levels.Count <= _level) {
								return 0;
						}
			
						return GameManager.Instance.master.CharacterMaster.Data.levels [_level].expAccumulated - GameManager.Instance.master.CharacterMaster.Data.levels [_level - 1].expAccumulated;
				}

				public int GetToMaxLevelExp ()
				{
						return GetMaxLevelTotalExp () - exp;
				}

				/// <summary>
				/// A character cannot pass the owning player's level, so the cap is the accumulated
				/// exp stored at that level's index.
				/// </summary>
				private int GetMaxLevelTotalExp ()
				{
						return GameManager.Instance.master.CharacterMaster.Data.levels [GameManager.GetPlayer ().level].expAccumulated;
				}

				/// <summary>
				/// Returns null for an unknown type, for a slot past the end of the list, or for a
				/// slot id of 0. Only a real id is resolved through the provider.
				/// </summary>
				public Equipment GetEquipment (int _equipType, int _equipSlotIndex)
				{
						if (!equippedSequenceIds.ContainsKey (_equipType)) {
								return null;
						}
			
						if (equippedSequenceIds [_equipType].Count <= _equipSlotIndex) {
								return null;
						}
			
						int sequenceId = equippedSequenceIds [_equipType] [_equipSlotIndex];
			
						if (sequenceId == 0) {
								return null;
						}
			
						return iEquipment.GetBySequenceId (sequenceId);
				}

				/// <summary>
				/// An unknown type gives an empty list, so totalParameter and GetSkill can iterate
				/// without checking for null.
				/// </summary>
				private List<Equipment> GetsEquipment (int _equipType)
				{
						if (equippedSequenceIds.ContainsKey (_equipType)) {
								return iEquipment.GetsBySequenceId (equippedSequenceIds [_equipType]);
						}
			
						return new List<Equipment> ();
				}

				public Equipment GetGear (int _slotIndex)
				{
						return GetEquipment (1, _slotIndex);
				}

				public List<Equipment> GetsGear ()
				{
						return GetsEquipment (1);
				}

				/// <summary>
				/// Searches the resolved gear list and returns -1 when the item is not found.
				/// </summary>
				public int GetGearIndexOf (Equipment _equipment)
				{
						return GetsGear ().IndexOf (_equipment);
				}

				public Equipment GetAccessory (int _slotIndex)
				{
						return GetEquipment (2, _slotIndex);
				}

				public List<Equipment> GetsAccessory ()
				{
						return GetsEquipment (2);
				}

				public int GetAccessoryIndexOf (Equipment _equipment)
				{
						return GetsAccessory ().IndexOf (_equipment);
				}

				/// <summary>
				/// Requires orbs to be filled and the index to be in range.
				/// </summary>
				public int GetOrbId (int _orbIndex)
				{		
						return orbs [_orbIndex].orbId;
				}

				/// <summary>
				/// An orb stored as equipped always wins. Otherwise the state comes from the orb's
				/// item and from whether the character meets its required level. Example: a
				/// CRAFTABLE item needing level 30 gives CRAFT at level 30 and CAN_ONLY_CRAFT at
				/// level 29. A missing item or orb detail gives NONE.
				/// </summary>
				public OrbState GetOrbState (int _orbIndex)
				{
						Orb orb = orbs [_orbIndex];
			
						if (orb.orbState == OrbState.EQUIPED) {
								return OrbState.EQUIPED;
						}
			
						Item item = GameManager.Instance.itemHolder.Get (orb.orbId);
						if (item == null || item.orbDetail == null) {
								return OrbState.NONE;
						}
			
						bool isMeetLevel = item.orbDetail.necessityLevel <= level;
						switch (item.makeState) {
						case Item.MakeStatus.NONE:
								return OrbState.NONE;

						case Item.MakeStatus.CRAFTABLE:
								if (isMeetLevel) {
										return OrbState.CRAFT;
								} else {
										return OrbState.CAN_ONLY_CRAFT;
								}
			
						case Item.MakeStatus.HAVE:
								if (isMeetLevel) {
										return OrbState.EQUIP;
								} else {
										return OrbState.NOT_EQUIP;
								}

						// DISABLE and unknown make states fall back to the owned count: any amount
						// above zero behaves like HAVE.
						case Item.MakeStatus.DISABLE:
						default:
								if (0 < item.amount) {
										return isMeetLevel ? OrbState.EQUIP : OrbState.NOT_EQUIP;
								}
				
								return OrbState.NONE;
						}
				}

				/// <summary>
				/// True only for an owned character with at least one of the six slots in CRAFT or
				/// EQUIP, that is, with an orb action the player can take right now.
				/// </summary>
				public bool IsOrbsEquipable ()
				{		
						if (!Has) {
								return false;
						}

						for (int orbIndex = 0; orbIndex < 6; orbIndex++) {
								OrbState state = GetOrbState (orbIndex);
				
								if (state == OrbState.CRAFT || state == OrbState.EQUIP) {
										return true;
								}
						}
			
						return false;
				}

				public int GetEvolutionItemId ()
				{
						return soulItemId;
				}

				/// <summary>
				/// Reads the soul item id from the character held by charactersHolder, which must
				/// return one for this id.
				/// </summary>
				public static int GetEvolutionItemId (int _characterId)
				{
						Character chara = GameManager.Instance.charactersHolder.Get (_characterId, false);
						return chara.GetEvolutionItemId ();
				}

				public bool IsMaxEvolution ()
				{
						return IsMaxEvolution (star);
				}

				/// <summary>
				/// Star 5 is the top evolution step; this test also drives DisplayLevel.
				/// </summary>
				public static bool IsMaxEvolution (int _star)
				{		
						return _star == 5;
				}

				/// <summary>
				/// Compares the stones needed with the owned amount of the soul item, so itemHolder
				/// must return an item for soulItemId.
				/// </summary>
				public bool IsEvolutionable ()
				{							
						if (IsMaxEvolution ())	
								return false;

						int needItems = GetNeedEvolutionItemAmount ();
						Item item = GameManager.Instance.itemHolder.Get (soulItemId);			
						return needItems <= item.amount;
				}

				/// <summary>
				/// For an owned character it returns the cost of the next step, evolutions[star],
				/// and 0 at star 5 or above. For a character not yet owned it sums steps 0 to
				/// initStar-1, the cost of unlocking it at its starting star. Example: initStar 2
				/// with step costs 10 and 30 needs 40.
				/// </summary>
				public int GetNeedEvolutionItemAmount ()
				{
						int needSouls = 0;
						if (Has) {
								if (5 <= star)
										needSouls = 0;
								else
										needSouls = GameManager.Instance.master.CharacterMaster.Data.evolutions [star].needSoulStones;
			} else {
								for (int i = 0; i < initStar; i++) {
										needSouls += GameManager.Instance.master.CharacterMaster.Data.evolutions [i].needSoulStones;
								}
						}
						return needSouls;
				}

				public int GetConvertSoulAmount ()
				{
						return GetConverSoulAmount (initStar);
				}

				public static int GetConverSoulAmount (int _initStar)
				{		
						// The table is zero-based, so initStar 1 reads entry 0.
						return GameManager.Instance.master.CharacterMaster.Data.convertSoulStones [_initStar - 1].souls;
				}

				public int GetNeedManaForEvolution ()
				{		
						// Indexed by the current star, the same entry GetNeedEvolutionItemAmount
						// uses for an owned character.
						return GameManager.Instance.master.CharacterMaster.Data.evolutions [star].useMana;
				}

				public int GetNeedManaForGradeUp ()
				{
						return GameManager.Instance.master.CharacterMaster.Data.gradeUp [grade].mana;
				}

				/// <summary>
				/// Requires the grade to be below max and all six orb slots to be in EQUIPED state.
				/// </summary>
				public bool UpGradable ()
				{
						if (IsMaxGrade ())
								return false;
			
						for (int i = 0; i < 6; i++) {
								if (GetOrbState (i) != OrbState.EQUIPED) {
										return false;
								}
						}

						return true;
				}
				
				public bool IsMaxGrade ()
				{
						return maxGrade <= grade;
				}

				/// <summary>
				/// The badge shows when evolution, orb equipping or a grade-up is available. The
				/// checks run in that order and stop at the first true.
				/// </summary>
				public bool IsNotifyBadge ()
				{
						bool isActive = false;
						if (IsEvolutionable ()) {//進化可能
								isActive = true;
						} else if (IsOrbsEquipable ()) {//オーブ装着可能
								isActive = true;
						} else if (UpGradable ()) {//グレードアップ可能
								isActive = true;
						}
						return isActive;
				}
				#endregion


				#region static METHOD

				#region Model

				public static string GetModelPrefabPath (Character _chara)
				{
						return GetModelPrefabPath (_chara.characterId, _chara.DisplayLevel);
				}

				/// <summary>
				/// A display level of 0 is treated as 1.
				/// </summary>
				public static string GetModelPrefabPath (int _characterId, int _displayLevel)
				{
						if (_displayLevel == 0) {
								_displayLevel = 1;
						}
						return string.Format ("Additional/Characters/Prefab/chr{1}_{2}", _characterId, _characterId, _displayLevel);
				}

				public static int GetDisplayLevel (Character _chara)
				{
						return GetDisplayLevel (_chara.star);
				}

				public static int GetDisplayLevel (int _star)
				{
						if (IsMaxEvolution (_star)) {
								return 2;
						}
			
						return 1;
				}

				public static string GetFramePath (Character _chara)
				{
						return GetFramePath (_chara.grade);
				}

				public static string GetFramePath (int _grade)
				{
						return ResourceManager.GetCharacterFrameAssetPath ();
				}

				/// <summary>
				/// Walks GRADE_TO_BORDER_COLOR in enumeration order and keeps the color of the last
				/// threshold at or below the grade, so the map must be ordered by rising grade.
				/// Example with thresholds 1 gray and 4 green: grade 5 gives green, and grade 0
				/// gives NONE.
				/// </summary>
				public static CharacterConst.GradeBorderColor GetFrameColor (int _grade)
				{
						CharacterConst.GradeBorderColor color = CharacterConst.GradeBorderColor.NONE;

						foreach (KeyValuePair<int, CharacterConst.GradeBorderColor> kvp in CharacterConst.GRADE_TO_BORDER_COLOR) {
								var gradeToBorderColor = kvp.Key;

								if (_grade < gradeToBorderColor) {
										break;
								}
				
								color = kvp.Value;
						}
			
						return color;
				}

				public static int GetEquipIndex (CharacterConst.GradeBorderColor _borderColor)
				{
						switch (_borderColor) {
						case CharacterConst.GradeBorderColor.GRAY:
								return CharacterConst.EQUIP_INDEX_GRAY;
			
						case CharacterConst.GradeBorderColor.GREEN:
								return CharacterConst.EQUIP_INDEX_GREEN;

						case CharacterConst.GradeBorderColor.BLUE:
								return CharacterConst.EQUIP_INDEX_BLUE;
			
						case CharacterConst.GradeBorderColor.PURPLE:
								return CharacterConst.EQUIP_INDEX_PURPLE;
			
						case CharacterConst.GradeBorderColor.ORANGE:
								return CharacterConst.EQUIP_INDEX_ORANGE;
			
						case CharacterConst.GradeBorderColor.RED:
								return CharacterConst.EQUIP_INDEX_RED;

						case CharacterConst.GradeBorderColor.NONE:
						default:
								return CharacterConst.EQUIP_INDEX_NONE;
						}
				}

				/// <summary>
				/// How far the grade is into its color band: the grade minus the threshold where
				/// that band starts. The loop stops at the first color ranked above the grade's
				/// color. Example with thresholds 1 gray, 4 green and 7 blue: grade 5 is green and
				/// gives 5 - 4 = 1.
				/// </summary>
				public static int GetGradeColorIndex (int _grade)
				{
						CharacterConst.GradeBorderColor color = GetFrameColor (_grade);
						int border = 0;
			
						foreach (KeyValuePair<int, CharacterConst.GradeBorderColor> kvp in CharacterConst.GRADE_TO_BORDER_COLOR) {
								var gradeToBorderColor = kvp.Key;
				
								if (kvp.Value.ToInt () > color.ToInt ()) {
										break;
								}
				
								border = gradeToBorderColor;
						}
			
						return _grade - border;
				}

				/// <summary>
				/// 現在適応される色グレード段階を取得
				/// </summary>
				/// <returns>The grade color index count.</returns>
				/// <param name="_grade">Grade.</param>
				public static int GetGradeColorIndexCount (int _grade)
				{
						CharacterConst.GradeBorderColor color = GetFrameColor (_grade);
						return GetGradeColorIndexCount (color);
				}

				/// <summary>
				/// その色における現在の段階を取得
				/// </summary>
				/// <returns>The grade color index count.</returns>
				/// <param name="_boderColor">Color.</param>
				public static int GetGradeColorIndexCount (CharacterConst.GradeBorderColor _boderColor)
				{
						int lowerGrade = 0;
						int upperGrade = 0;
			
						foreach (KeyValuePair<int, CharacterConst.GradeBorderColor> kvp in CharacterConst.GRADE_TO_BORDER_COLOR) {
								var gradeToBorderColor = kvp.Key;
				
								if (kvp.Value.ToInt () > _boderColor.ToInt ()) {
										upperGrade = gradeToBorderColor;
										break;
								}
				
								lowerGrade = gradeToBorderColor;
						}
			
						return upperGrade - lowerGrade;
				}

				public static string GetIconPath (Character _chara)
				{
						return GetIconPath (_chara.characterId, _chara.DisplayLevel);
				}

				public static string GetIconPath (int _characterId, int _displayLevel)
				{
						return ResourceManager.GetCharacterAssetPath (_characterId, _displayLevel);
				}

				public static string GetTypePath (Character _chara)
				{
						return GetTypePath ((int)_chara.type);
				}

				public static string GetTypePath (int _type)
				{
						return ResourceManager.GetCharacterFrameAssetPath ();
				}

				public static string GetStarPath (Character _chara)
				{
						return GetStarPath (_chara.star);
				}

				public static string GetStarPath (int _star)
				{
						return ResourceManager.GetCharacterFrameAssetPath ();
				}

				#endregion

				#region MaterialPath

				public enum StandingPath
				{
						BASE_IMAGE,
						MASK_IMAGE,
						OUTLINE_IMAGE,
				}

				[Obsolete ("_displayLevelの省略は非推奨です")]
				public static List<string> GetStandingImagePaths (int _characterId)
				{
						return GetStandingImagePaths (_characterId, 1, false, 0);
				}

				/// <summary>
				/// The base and mask paths always come first; the outline and cutout paths are
				/// appended only when requested, so the list holds two to four entries.
				/// </summary>
				public static List<string> GetStandingImagePaths (int _characterId, int _displayLevel, bool _isOutline = false, int _cutoutMask = 0)
				{
						List<string> path = new List<string> { GetStandingImagePath (_characterId, _displayLevel), GetStandingMaskImagePath (_characterId, _displayLevel) };
						if (_isOutline) {
								path.Add (GetStandingOutlineImagePath (_characterId, _displayLevel));
						}
						if (_cutoutMask > 0) {
								path.Add (GetStandingCutoutImagePath (_cutoutMask));
						}
						return path;
				}

				/// <summary>
				/// キャラクターの立ち絵リソースを取得
				/// </summary>
				/// <returns>The standing image path.</returns>
				/// <param name="_characterId">Character identifier.</param>
				public static string GetStandingImagePath (int _characterId, int _displayLevel)
				{
						// The variant name joins the id and display level; for example, 1001 and 2
						// give 1001_2, which the string overload turns into a path.
						string characterName = _characterId + "_" + _displayLevel;			
						return GetStandingImagePath (characterName);
				}

				public static string GetStandingImagePath (string _characterName)
				{
						return string.Format ("Additional/Characters/Standing/img_character_{0}_base", _characterName);
				}

				/// <summary>
				/// キャラクターの立ち絵リソースを取得
				/// </summary>
				/// <returns>The standing mask image path.</returns>
				/// <param name="_characterId">Character identifier.</param>
				public static string GetStandingMaskImagePath (int _characterId, int _displayLevel)
				{
						string characterName = _characterId + "_" + _displayLevel;			
						return GetStandingMaskImagePath (characterName);
				}

				public static string GetStandingMaskImagePath (string _characterName)
				{
						return string.Format ("Additional/Characters/Standing/img_character_{0}_mask", _characterName);
				}

				private static string GetStandingOutlineImagePath (int _characterId, int _displayLevel)
				{
						return string.Format ("Additional/Characters/Outline/outline_character_{0}_{1}", _characterId, _displayLevel);
				}

				private static string GetStandingCutoutImagePath (int _maskType)
				{
						return "Additional/Characters/Mask/character_mask_" + _maskType;
				}

				/// <summary>
				/// Joins the id and display level into the variant name, then defers to the
				/// string-based overload that loads the textures.
				/// </summary>
				public static Material CreateStandingMaterial (int _characterId, int _displayLevel, Action _callBack = null, Material _mat = null, int _mask = 0)
				{
						return CreateStandingMaterial (_characterId + "_" + _displayLevel, _callBack, _mat, _mask);
				}

				public static Material CreateStandingMaterial (string _characterId, int _displayLevel, Action _callBack = null, Material _mat = null, int _mask = 0)
				{
						return CreateStandingMaterial (_characterId + "_" + _displayLevel, _callBack, _mat, _mask);
				}

				/// <summary>
				/// Releases only the base and mask textures; outline and cutout textures loaded by
				/// other helpers stay cached.
				/// </summary>
				public static void UnloadStandingImages (int _characterId, int _displayLevel, Action _callBack = null)
				{
						//パスを取得
						string characterId = _characterId + "_" + _displayLevel;
						string pathMain = GetStandingImagePath (characterId);
						string pathMask = GetStandingMaskImagePath (characterId);

		
						//キャッシュクリア
						Singleton<ResourceManager>.Instance.Unload (pathMain, true);
						Singleton<ResourceManager>.Instance.Unload (pathMask, true);
				}

				/// <summary>
				/// Returns the material immediately, before its textures are set. They are assigned
				/// in the asset bundle callback, which also invokes _callBack, so callers that need
				/// the textures should wait for it. A passed material is reused; otherwise the
				/// character_mask material is instantiated. With _mask 0 the cutout path is built
				/// but not loaded, and _MaskTex2 is cleared so a reused material drops any earlier
				/// cutout.
				/// </summary>
				public static Material CreateStandingMaterial (string _characterString, Action _callBack = null, Material _mat = null, int _mask = 0)
				{
						//パスを取得
						string pathMain = GetStandingImagePath (_characterString);
						string pathMask = GetStandingMaskImagePath (_characterString);
						string pathMask2 = GetStandingCutoutImagePath (_mask);
		
						//データのロード
						Dictionary<string, AssetType> path = new Dictionary<string, AssetType> ();
						path.Add (pathMain, AssetType.COMMON);
						path.Add (pathMask, AssetType.COMMON);
						if (_mask > 0) {
								path.Add (pathMask2, AssetType.COMMON);
						}

						if (_mat == null) {
								_mat = GameObject.Instantiate (UnityEngine.Resources.Load<UnityEngine.Material> ("QuestBattle/CharacterOutline/character_mask"));
						}
		
						Singleton<ResourceManager>.Instance.GetAssetBundle (path, false, (string[] _pathes) => {
								_mat.SetTexture (Shader.PropertyToID ("_MainTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMain));
								_mat.SetTexture (Shader.PropertyToID ("_MaskTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMask));
								if (_mask > 0) {
										_mat.SetTexture (Shader.PropertyToID ("_MaskTex2"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMask2));
								} else {
										_mat.SetTexture (Shader.PropertyToID ("_MaskTex2"), null);
								}
						
								if (_callBack != null) {
										_callBack.Invoke ();
								}
						});
						return _mat;
				}

				/// <summary>
				/// True only when the resource manager reports both the base and mask paths as
				/// existing; the outline is not checked.
				/// </summary>
				public static bool IsExistStandingMaterial (string _characterString)
				{			
						string pathMain = GetStandingImagePath (_characterString);
						string pathMask = GetStandingMaskImagePath (_characterString);
						return Singleton<ResourceManager>.Instance.IsExist (pathMain) && Singleton<ResourceManager>.Instance.IsExist (pathMask);			
				}

				/// <summary>
				/// Follows the same deferred pattern as CreateStandingMaterial, adding the outline
				/// texture and defaulting to the outline material. The returned material is bare
				/// until the callback runs.
				/// </summary>
				public static Material CreateStandingOutlineMaterial (int _characterId, int _displayLevel, Action _callBack = null, Material _mat = null)
				{
						//パスを取得
						string pathMain = GetStandingImagePath (_characterId, _displayLevel);
						string pathMask = GetStandingMaskImagePath (_characterId, _displayLevel);
						string pathOutline = GetStandingOutlineImagePath (_characterId, _displayLevel);
		
						//データのロード
						Dictionary<string, AssetType> path = new Dictionary<string, AssetType> ();
						path.Add (pathMain, AssetType.COMMON);
						path.Add (pathMask, AssetType.COMMON);
						path.Add (pathOutline, AssetType.COMMON);

						if (_mat == null) {
								_mat = CreateStandingOutlineMaterialInstance ();
						}

						Singleton<ResourceManager>.Instance.GetAssetBundle (path, false, (string[] _pathes) => {			
								_mat.SetTexture (Shader.PropertyToID ("_MainTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMain));
								_mat.SetTexture (Shader.PropertyToID ("_MaskTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMask));
								_mat.SetTexture (Shader.PropertyToID ("_OutlineTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathOutline));
						
								if (_callBack != null) {
										_callBack.Invoke ();
								}
						});
			
						return _mat;
				}

				/// <summary>
				/// 立ち絵の処理に使うマテリアルのインスタンスを新規作成する
				/// </summary>
				/// <returns>The standing outline material instance.</returns>
				public static Material CreateStandingOutlineMaterialInstance ()
				{
						return CreateStandingMaterialInstance ("QuestBattle/CharacterOutline/character_outline");
				}

				/// <summary>
				/// new Material(source) creates a copy, so textures set on it do not change the
				/// shared asset loaded from Resources.
				/// </summary>
				public static Material CreateStandingMaterialInstance (string _path = "QuestBattle/CharacterOutline/character_mask")
				{
						return new Material (UnityEngine.Resources.Load<UnityEngine.Material> (_path));
				}

				/// <summary>
				/// マテリアルの生成
				/// </summary>
				/// <returns>The icon story.</returns>
				/// <param name="_characterId">Character identifier.</param>
				/// <param name="_displayLevel">Display level.</param>
				/// <param name="_callBack">Call back.</param>
				/// <param name="_mat">Mat.</param>
				public static Material CreateIconStory (int _characterId, int _displayLevel, Action _callBack = null, Material _mat = null)
				{
						//パスを取得
						string pathMain = string.Format ("Additional/Characters/IconStory/img_character_story_{0}_{1}_base", _characterId, _displayLevel);
						string pathMask = string.Format ("Additional/Characters/IconStory/img_character_story_{0}_{1}_mask", _characterId, _displayLevel);
		
						//データのロード
						Dictionary<string, AssetType> path = new Dictionary<string, AssetType> ();
						path.Add (pathMain, AssetType.COMMON);
						path.Add (pathMask, AssetType.COMMON);
		
						if (_mat == null) {
								_mat = new Material (UnityEngine.Resources.Load<UnityEngine.Material> ("QuestBattle/CharacterOutline/character_mask"));
						}

						Singleton<ResourceManager>.Instance.GetAssetBundle (path, false, (string[] _pathes) => {			
								_mat.SetTexture (Shader.PropertyToID ("_MainTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMain));
								_mat.SetTexture (Shader.PropertyToID ("_MaskTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(pathMask));
						
								if (_callBack != null) {
										_callBack.Invoke ();
								}
						});
			
						return _mat;
				}

				#endregion

				/// <summary>
				/// Reads the per-character standing-image offset from the offset master data.
				/// </summary>
				public static CharacterOffset GetStandingImageOffset (int _characterId)
				{
						return GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset (_characterId);
				}

				#endregion
		}
}
