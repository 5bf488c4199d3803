/*
 * Carries out the effect part of a skill: it picks targets, builds battle commands for damage,
 * healing, buffs or debuffs and status ailments, and appends them to the shared command list. Init
 * resolves the targets. In hit mode it also queues one delayed hit per target, timed by distance.
 * Run then fires either those queued hits one per call or a single pass over all targets. SkillAll
 * drops invincible opposing targets and dispatches on effecttype to one of four builders, each of
 * which reads the targets field and scales GetPower by combo. GetTargetPosition also overwrites
 * the targets field.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------------------------
/// <summary>
/// 発動データ
/// </summary>
//--------------------------------------------------------------------------
namespace Saga
{
	/// <summary>
	/// Serializable so Unity can store each step's settings inside the lists of a SkillSeqData
	/// asset.
	/// </summary>
	[System.Serializable]
	public class SkillSeqActivate : SkillSequence
	{
		public SkillConst.EffectType		effecttype				= SkillConst.EffectType.DAMAGE;
		public BattleConst.Target			targetType				= BattleConst.Target.ENEMY;
		public BattleConst.TargetCount		targetCount				= BattleConst.TargetCount.MAX_1;
		public BattleConst.TargetSort		targetSort				= BattleConst.TargetSort.SORT_ASC;
		public CharacterConst.Parameter		parameter				= CharacterConst.Parameter.PHYSICAL_ATK;
		public BattleConst.AttackType		attackType				= BattleConst.AttackType.PHYSICAL;
		public BattleConst.Element			element					= BattleConst.Element.NONE;
		/// <summary>
		/// A percentage, so 100 means 1.0x; grow is added once per skill level above 1 (see
		/// GetPower).
		/// </summary>
		public int							power					= 0;
		public int							grow					= 0;
		public int							rate					= 100;
		public int							rateGrow				= 0;
		public SkillConst.StatusAliment		alimentId				= SkillConst.StatusAliment.NONE;
		/// <summary>
		/// Passed unchanged as the count argument of the AddAilment and AddEffectParam commands.
		/// </summary>
		public int							actionCount				= 2;
		/// <summary>
		/// Passed unchanged with ailment and buff/debuff commands.
		/// </summary>
		public BattleConst.EffectParamsType	effectParamsType		= BattleConst.EffectParamsType.TEMPORARY;
		/// <summary>
		/// Seconds accumulated by hit-mode Run calls; compared against the delay of the first
		/// queued hit.
		/// </summary>
		private float						timer					= 0f;
		/// <summary>
		/// Pending hits in hit mode; null until Init builds it, and IsFinished treats null or empty
		/// as done.
		/// </summary>
		private List<HitActor>				hitTargets				= null;
		public bool							isCameraShake			= false;
		public string						hitEffectPath			= string.Empty;
		public BattleConst.AttackSkillType	attackSkillType			= BattleConst.AttackSkillType.NORMAL;
		public CharacterConst.Aviation		aviationType			= CharacterConst.Aviation.GROUND;
		public int							aviationRate 			= 0;
		public CharacterConst.Race			raceType				= CharacterConst.Race.MONSTER;
		public int							raceRate 				= 0;
		public int							drainRate 				= 0;
		/// <summary>
		/// Multiplier applied to every amount only when above 1; values of 1 or less leave amounts
		/// unchanged.
		/// </summary>
		public float						combo					= 1f;
		public bool							isHeavy					= false;
		/// <summary>
		/// Used instead of a fresh search when targetType is PREV_TARGET and this list is not null.
		/// </summary>
		public List<Actor>					prevTargets				= new List<Actor>();
		/// <summary>
		/// The list the effect builders read; reassigned by hit-mode Run, non-hit Run and
		/// GetTargetPosition, and pruned by SkillAll.
		/// </summary>
		public List<Actor>					targets					= new List<Actor>();
		
		/// <summary>
		/// Flag mask tested by IsRaceOrAviationTarget; only the ailment builder filters on it.
		/// </summary>
		public SkillConst.RaceOrAviationTarget raceOrAviationTarget = SkillConst.RaceOrAviationTarget.ALL;

		/// <summary>
		/// One queued hit: the actor to strike and the timer value, in seconds, at which it is
		/// struck.
		/// </summary>
		private class HitActor
		{
			public float time = 0;
			public Actor actor = null;
		}

		/// <summary>
		/// _base must be a SkillSeqActivate or the cast throws. Runtime state such as timer,
		/// hitTargets and targets is not copied.
		/// </summary>
		public override void Copy(SkillSequence _base)
		{
			base.Copy(_base);
			SkillSeqActivate seqActivate = (SkillSeqActivate)_base;
			
			effecttype			= seqActivate.effecttype;		// 技の効果
			targetType			= seqActivate.targetType;
			targetCount			= seqActivate.targetCount;
			targetSort			= seqActivate.targetSort;
			parameter			= seqActivate.parameter;
			attackType			= seqActivate.attackType;
			element				= seqActivate.element;
			power				= seqActivate.power;
			grow				= seqActivate.grow;
			rate				= seqActivate.rate;
			rateGrow			= seqActivate.rateGrow;
			alimentId			= seqActivate.alimentId;
			actionCount			= seqActivate.actionCount;

			// An empty source path leaves this step's hitEffectPath as it was.
			if (!string.IsNullOrEmpty(seqActivate.hitEffectPath))
			{
				hitEffectPath	= string.Copy(seqActivate.hitEffectPath);
			}
			effectParamsType	= seqActivate.effectParamsType;

			aviationType		= seqActivate.aviationType;
			aviationRate		= seqActivate.aviationRate;
			raceType			= seqActivate.raceType;
			raceRate			= seqActivate.raceRate;

			drainRate			= seqActivate.drainRate;
			isHeavy				= seqActivate.isHeavy;

			raceOrAviationTarget = seqActivate.raceOrAviationTarget;
		}

		/// <summary>
		/// For ailment steps, returns the effect registered for the ailment, falling back to
		/// hitEffectPath when none is registered or its path is empty.
		/// </summary>
		public override string GetEffectPath()
		{
			if(effecttype == SkillConst.EffectType.AILMENTS)
			{
				// Resolves the shield or barrier variant first so the lookup uses the typed id.
				UpdateShieldBarrieId();
				if (SkillConst.statusAilmentParam.ContainsKey(alimentId))
				{
					SkillConst.AilmentParam ailmentParam = SkillConst.statusAilmentParam[alimentId];
					string effectPath = ailmentParam.effectPath;
					if (!string.IsNullOrEmpty(effectPath))
					{
						return effectPath;
					}
				}
			}
			return hitEffectPath;
		}

		/// <summary>
		/// Hit mode ends once every queued hit is consumed, or if the queue was never built; other
		/// modes use the base timing.
		/// </summary>
		public override bool IsFinished(float _totalDelta)
		{
			if (this.finishType == FinishType.HIT)
			{
				return hitTargets == null || hitTargets.Count <= 0;
			}
			
			return base.IsFinished(_totalDelta);
		}

		/// <summary>
		/// Shifts a shield or barrier id by an offset chosen by attackType: MAGIC adds 1, FIRE adds
		/// 2, ALL adds 7. PHYSICAL and unlisted types keep the id. The field is changed in place.
		/// </summary>
		private void UpdateShieldBarrieId()
		{
			switch (alimentId)
			{
				case SkillConst.StatusAliment.SHIELDS:
				case SkillConst.StatusAliment.BARRIE_INVALID:
				case SkillConst.StatusAliment.BARRIE_MIRROR:
				case SkillConst.StatusAliment.BARRIE_ABSORB:
					switch (attackType)
					{
						default:
						case BattleConst.AttackType.PHYSICAL:				break;
						case BattleConst.AttackType.MAGIC:					alimentId = alimentId + 1;				break;
						case BattleConst.AttackType.ALL:					alimentId = alimentId + 7;				break;
						case BattleConst.AttackType.FIRE:					alimentId = alimentId + 2;				break;
						case BattleConst.AttackType.WATER:					alimentId = alimentId + 3;				break;
						case BattleConst.AttackType.EARTH:					alimentId = alimentId + 4;				break;
						case BattleConst.AttackType.LIGHT:					alimentId = alimentId + 5;				break;
						case BattleConst.AttackType.DARK:					alimentId = alimentId + 6;				break;
					}
					break;
			}
		}
		public override void Init(List<BattleCommand> _commandList)
		{
			UpdateShieldBarrieId();
			
			CharacterBaseModel model = ownerActor.model as CharacterBaseModel;
			// Counter-attack ailments are always aimed at the caster.
			if (alimentId == SkillConst.StatusAliment.COUNTER_ATTACK)
			{
				this.targetType = BattleConst.Target.ONESELF;
			}

			if (this.finishType == FinishType.HIT)
			{
				// This local list starts null, so unless PREV_TARGET supplies prevTargets, a fresh
				// GetTarget search runs here.
				List<Actor> targets = null;
				if (targetType == BattleConst.Target.PREV_TARGET && prevTargets != null)
				{
					targets = prevTargets;
				}
				else if (targetSort != BattleConst.TargetSort.RANDOM || targets == null || targets.Count < 1)
				{
					targets = GetTarget(ownerActor.ActorId, targetType, targetCount, targetSort);
				}

				hitTargets = new List<HitActor>();
				for (int i = 0; i < targets.Count; ++i)
				{
					// Delay is distance divided by 10. For example, a target 25 units away is
					// struck once timer reaches 2.5 seconds.
					float dis = (targets[i].controller.Position - ownerActor.controller.Position).magnitude;
					HitActor d = new HitActor();
					d.time = dis / 10f;
					d.actor = targets[i];
					hitTargets.Add(d);
				}
			}
			else
			{
				this.finishType = FinishType.ONE_PLAY;		// 回数が決まってないのにHIT以外の場合はONE_PLAYで回す
			}
		}
		/// <summary>
		/// In hit mode each call advances timer and fires at most one hit, the head of the queue,
		/// so hits land in the order GetTarget returned them, not sorted by delay.
		/// </summary>
		public override void Run(List<BattleCommand> _commandList)
		{
			if (this.finishType == FinishType.HIT)
			{
				if (hitTargets.Count <= 0)
				{
					return;
				}

				timer += Time.deltaTime;
				if (timer >= hitTargets[0].time)
				{
					base.Run(_commandList);

					// With damage disabled, the hit is still consumed and targets set to it, but
					// no commands are built.
					if (isDamageEnabled == false)
					{
						targets = new List<Actor>() { hitTargets[0].actor };
						hitTargets.RemoveAt(0);
						return ;
					}

					targets = new List<Actor>(){hitTargets[0].actor};
					SkillAll(_commandList);
					hitTargets.RemoveAt(0);
				}
			}
			else
			{
				base.Run(_commandList);

				if (isDamageEnabled == false)
				{
					return;
				}

				// With RANDOM sort an already filled targets list is kept, so repeated Runs keep
				// hitting the same random pick.
				if (targetType == BattleConst.Target.PREV_TARGET && prevTargets != null)
				{
					targets = prevTargets;
				}
				else if (targetSort != BattleConst.TargetSort.RANDOM || targets == null || targets.Count < 1)
				{
					targets = GetTarget(ownerActor.ActorId, targetType, targetCount, targetSort);
				}
				SkillAll(_commandList);
			}
		}
		public override void Dispose()
		{
		}

		/// <summary>
		/// ターゲットの座標のみ取得
		/// 基本的にカメラ演出で使うから、演出上問題ありそうだったら、Prev_targetに保持させれいるターゲットをチェックすること
		/// </summary>
		public Vector3 GetTargetPosition()
		{
			// Runs a fresh search and stores it in targets; returns Vector3.zero when nothing is
			// found.
			targets = GetTarget(ownerActor.ActorId, targetType, targetCount, targetSort);
			if (targets != null && targets.Count >= 1)
			{
				return targets[0].controller.Position;
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Filters the current targets and then builds commands for the configured effect type.
		/// </summary>
		public void SkillAll(List<BattleCommand> commands)
		{
			CharacterBaseModel myModel = ownerActor.model as CharacterBaseModel;

			// Walks backwards so RemoveAt does not skip the next entry. Null targets and
			// non-character models stay in the list and are skipped by the builders.
			for (int i = targets.Count - 1; i >= 0; --i)
			{
				if (targets[i] == null)
				{
					continue;
				}

				CharacterBaseModel targetModel = targets[i].model as CharacterBaseModel;
				if (targetModel == null)
				{
					continue;
				}

				Ailment invincible = targetModel.GetAilment(SkillConst.StatusAliment.INVINCIBLE);
				// Only invincible targets from the other party are dropped, so invincible allies
				// can still be healed or buffed.
				if (invincible != null && targetModel.partyType != myModel.partyType)
				{
					targets.RemoveAt(i);
				}
			}

			// Effect types not listed here produce no commands.
			switch (effecttype)
			{
				case SkillConst.EffectType.DAMAGE:						Attack(commands);						break;
				case SkillConst.EffectType.RECOVERY:					Heal(commands);							break;
				case SkillConst.EffectType.BUFF:						BuffDebuff(commands);					break;
				case SkillConst.EffectType.DEBUFF:						BuffDebuff(commands);					break;
				case SkillConst.EffectType.AILMENTS:					Ailment(commands);						break;
			}
		}

		/// <summary>
		/// Level 1 or below adds no growth. For example, power 120, grow 5 and skillLevel 3 give
		/// 120 + 5 * 2 = 130.
		/// </summary>
		protected int GetPower()
		{
			int lv = Mathf.Max(0, skillLevel - 1);
			int p = power + (grow * lv);
			return p;
		}

		protected void Attack(List<BattleCommand> _commands)
		{
			// Power as a fraction: 130 gives 1.3, and a combo of 1.5 raises it to 1.95.
			float atkRate = GetPower() / 100f;
			AttackInformation atkInfo = new AttackInformation();
			atkInfo.SetActorId(ownerActor.ActorId);
			atkInfo.attackSkillType = attackSkillType;
			atkInfo.aviationRate    = aviationRate;
			atkInfo.aviationType    = aviationType;
			atkInfo.raceRate        = raceRate;
			atkInfo.raceType        = raceType;
			atkInfo.drainRate       = drainRate;
			atkInfo.isHeavy         = isHeavy;
			atkInfo.atkRate			= atkRate;
			if (combo > 1f)
			{
				atkInfo.atkRate		*= combo;
			}
			atkInfo.enableDodge		= false;
			
			if (hitEffectPath != null)
			{
				atkInfo.SetEffect(hitEffectPath);
			}
			atkInfo.element = element;
			atkInfo.SetAttackType(attackType);

			CharacterBaseModel attacker = ownerActor.model as CharacterBaseModel;
			// Set at most once, then used after the loop, so the camera shakes a single time
			// however many targets were hit.
			bool cameraShake = false;
			for (int i = 0; i < targets.Count; ++i)
			{
				if (targets[i] == null)
				{
					continue;
				}
				
				List<BattleCommand> any = CalculateCharacterBase.Damage(this.battleModel, targets[i], atkInfo, true);
				if (any.Count > 0)
				{
					_commands.AddRange(any);
					// Requires a target that produced commands and an attacker in the player's
					// party.
					if (isCameraShake && attacker.partyType == CharacterConst.PartyType.PLAYER)
					{
						cameraShake = true;
					}
				}
			}

			if (cameraShake)
			{
				CameraView cameraView = GameObject.Find("MainCamera").GetComponent<CameraView>();
				// The shake runs only in the quest battle scene.
				if (cameraView != null && SceneManager.Instance.CurrentScene == SceneManager.SceneId.QUEST_BATTLE)
				{
					cameraView.CameraShake(0f, 0.5f, 0.3f, 0f);
				}
			}
		}

		protected void Heal(List<BattleCommand> _commands)
		{
			float healRate = GetPower() / 100f;
			for (int i = 0; i < targets.Count; ++i)
			{
				if (targets[i] == null)
				{
					continue;
				}
				
				CharacterBaseModel model = targets[i].model as CharacterBaseModel;
				if (model == null)
				{
					continue;
				}

				// Healing scales with each target's own hp. For example, hp 2000 at power 30 heals
				// 600, or 900 with combo 1.5.
				int heal = (int) (model.info.hp * healRate);
				if (combo > 1f)
				{
					heal = (int)(heal * combo);
				}

				_commands.Add(new BattleCommand(targets[i].ActorId, "Heal", new List<object>()
				{
					ownerActor.ActorId,
					heal
				}));
			}
		}

		protected void Ailment(List<BattleCommand> _commands)
		{
			CharacterBaseModel attacker = ownerActor.model as CharacterBaseModel;

			for (int i = 0; i < targets.Count; ++i)
			{
				if (targets[i] == null)
				{
					continue;
				}

				CharacterBaseModel model = targets[i].model as CharacterBaseModel;
				if (model == null)
				{
					continue;
				}

				// Targets outside the raceOrAviationTarget mask get no ailment.
				if (!IsRaceOrAviationTarget(model.info))
				{
					continue;
				}

				// Default strength is GetPower; DOT and REGEN ailments replace it with a computed
				// amount.
				int pow = GetPower();

				switch (alimentId)
				{
					case SkillConst.StatusAliment.DOT_FIRE:
					case SkillConst.StatusAliment.DOT_FROZEN:
					case SkillConst.StatusAliment.DOT_POISON:
					case SkillConst.StatusAliment.DOT_IVY:
					{
						AttackInformation atkInfo = new AttackInformation();
						atkInfo.SetActorId(ownerActor.ActorId);
						atkInfo.element = element;
						atkInfo.SetAttackType(attackType);
						BattleConst.Bonus bonus = BattleConst.Bonus.NORMAL;
						int damage = CalculateCharacterBase.GetDamage(attacker, model, atkInfo, ref bonus);
						// A DOT tick is a share of a normal hit. For example, a damage of 400 at
						// power 25 gives 100 per tick.
						pow = (int)(damage * (GetPower() / 100f));
						if (combo > 1f)
						{
							pow = (int)(pow * combo);
						}
						break;
					}
					case SkillConst.StatusAliment.REGEN:
						// REGEN strength scales with the caster's hp, not the target's.
						pow = (int) (attacker.info.hp * (GetPower() / 100f));
						if (combo > 1f)
						{
							pow = (int)(pow * combo);
						}
						break;
				}
				

				// Arguments are positional: ailment id, count, strength, attack type, element,
				// params type.
				_commands.Add(new BattleCommand(targets[i].ActorId, "AddAilment", new List<object>()
				{
					alimentId,
					actionCount,
					pow,
					attackType,
					element,
					effectParamsType
				}));
			}
		}

		protected void BuffDebuff(List<BattleCommand> _commands)
		{
			for (int i = 0; i < targets.Count; ++i)
			{
				if (targets[i] == null)
				{
					continue;
				}
				
				int pow = GetPower();
				if (effecttype == SkillConst.EffectType.DEBUFF)
				{
					// Debuffs are negated before combo. For example, power 20 becomes -20, then
					// -30 with combo 1.5.
					pow *= -1;
				}
				
				if (combo > 1f)
				{
					pow = (int)(pow * combo);
				}

				_commands.Add(new BattleCommand(targets[i].ActorId, "AddEffectParam", new List<object>()
				{
					parameter,
					effectParamsType,
					pow,
					actionCount
				}));
			}
		}

		/// <summary>
		/// Builds a flag set from the character's race and ground or air state and passes if it
		/// shares any flag with the mask. For example, a flying ELF gives ELF | AVIATION, which a
		/// GROUND-only mask rejects.
		/// </summary>
		private bool IsRaceOrAviationTarget(Character _character)
		{
			SkillConst.RaceOrAviationTarget race = SkillConst.RaceOrAviationTarget.NONE;

			// The motion test scene skips filtering.
			if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.TEST_MOTION)
			{
				return true;
			}

			switch (_character.race)
			{
			case CharacterConst.Race.GOD:           race |= SkillConst.RaceOrAviationTarget.GOD;            break;
			case CharacterConst.Race.HUMAN:         race |= SkillConst.RaceOrAviationTarget.HUMAN;          break;
			case CharacterConst.Race.ELF:           race |= SkillConst.RaceOrAviationTarget.ELF;            break;
			case CharacterConst.Race.DWARF:         race |= SkillConst.RaceOrAviationTarget.DWARF;          break;
			case CharacterConst.Race.THERIANTHROPY: race |= SkillConst.RaceOrAviationTarget.THERIANTHROPY;  break;
			case CharacterConst.Race.GIANT:         race |= SkillConst.RaceOrAviationTarget.GIANT;          break;
			case CharacterConst.Race.MONSTER:       race |= SkillConst.RaceOrAviationTarget.MONSTER;        break;
			}

			CharacterConst.Aviation aviation = _character.aviation;
			switch (aviation)
			{
			case CharacterConst.Aviation.GROUND:	race |= SkillConst.RaceOrAviationTarget.GROUND;		    break;
			// Any aviation value other than GROUND counts as airborne.
			default:								race |= SkillConst.RaceOrAviationTarget.AVIATION;		break;
			}

			return ((raceOrAviationTarget & race) != 0);
		}
	}
}
