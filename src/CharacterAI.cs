/*
 * Decides once per frame what a battle character does, returning it as a list of BattleCommand
 * objects instead of acting directly. RunBattleWaveMain checks whether the actor may act, updates
 * the action skill flag and gauge, and advances skill and attack charge by the frame time. It then
 * branches on the character's state to move to a formation slot, face a target or attack through
 * SelectAction. Ailments and effects captured when an attack is chosen are reapplied on a later
 * charging frame. GetRangeTargets and GetNearTargets apply confusion and charm when picking
 * targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Saga
{
    public class CharacterAI : ActorAI
    {
        protected CharacterBaseModel			model;
        /// <summary>
        /// Set when a target is chosen in IDLE and used once in CHARGE or DAMAGE to turn the model
        /// toward it.
        /// </summary>
        protected Actor							moveTargetActor;
        /// <summary>
        /// Filled by SelectAction and emptied by UpdateActionCharge after it passes them to the
        /// model.
        /// </summary>
        protected List<Ailment>					ailmentsBackup = new List<Ailment>();
        protected List<CharacterBaseModel.EffectParams> statusEffectBackup = new List<CharacterBaseModel.EffectParams>();

		public CharacterAI(BattleModel _model, CharacterBaseModel charaModel) : base(_model, charaModel.actorId)
		{
            this.actorId = charaModel.actorId;
            this.model = charaModel;
        }

		~CharacterAI()
		{
			this.model = null;
		}

		public Actor CreateActor()
		{
			return null;
		}

		/// <summary>
		/// Returns an empty list when the actor is defeated, may not act, or the enemy party is
		/// already defeated; in the last case the skill gauge is turned off and the action skill
		/// flag cleared.
		/// </summary>
		public override List<BattleCommand> RunBattleWaveMain()
		{
            List<BattleCommand> commands = new List<BattleCommand>();

            if (model.IsDefeat( ))
            {
                return commands;
            }

			float time = GetTime();

			if (!this.model.IsEnableAction())
			{
				return commands;
			}

            string id = model.actorId;
            List<Actor> targets = null;				

			if (battleModel.IsDefeatParty(CharacterConst.PartyType.ENEMY))
			{
                model.SkillGuageActive( false );

                if (model.IsActionSkillEnable)
                {
                    model.IsActionSkillEnable = false;
                }

                return commands;
            }

            // The flag is written only when its value changes.
            bool isPrevEnable = model.IsActionSkillEnable;
            bool isEnable = IsActionSkillEnablePoint( );

            if (isPrevEnable != isEnable)
            {
                model.IsActionSkillEnable = isEnable;
            }

            model.SkillGuageActive( IsActionSkillGuageEnable( ) );

            // Both charges advance before the state switch acts on them.
            UpdateSkillCharge(commands, time);
            UpdateActionCharge(commands, time);

			BattlePartyManager partyManager = battleModel.partyManager;

			switch (this.model.currentState)
			{
				case CharacterConst.CharacterState.IDLE:
					// A formation position of exactly (1,1,1) counts as unassigned. Only then, and
					// only if the model can animate and move, is a position fetched from the party
					// manager and a move started.
					if (model.formationPos == Vector3.one && (model.IsEnableAnimation( ) && model.IsEnableMove()))
					{
                        model.SetFormationPosition(partyManager.GetFormationPosition(this.actorId, this.model.partyType, this.model.info.type));
						commands.Add(new BattleCommand(id, "ChangePhaseMove", new List<object>{ this.model.formationPos.x, this.model.formationPos.y, this.model.formationPos.z }));
					}
					else
					{
                        Actor formationActor = partyManager.GetFormationActor(model.partyType, model.info.type);

                        // With STOP_COLLISION movement and no formation actor, the first range
                        // target is used instead.
                        if (formationActor == null && model.moveType == BattleConst.CharacterMoveType.STOP_COLLISION)
                        {
                            targets = GetRangeTargets();
                            if (targets.Count > 0)
                            {
                                formationActor = targets[0];
                            }
                        }

                        // Choosing a target switches to the CHARGE animation and starts turning
                        // toward the target's current position.
                        if (formationActor != null)
                        {
                            moveTargetActor = formationActor;
                            commands.Add(new BattleCommand(id, "SetAnimation", new List<object>{ CharacterConst.CharacterState.CHARGE }));
                            commands.Add(new BattleCommand(id, "SetSlerpLookAt", new List<object>{ formationActor.controller.Position.x, formationActor.controller.Position.y, formationActor.controller.Position.z }));
                        }
                        else if (battleModel.GetActiveCount(CharacterConst.PartyType.ENEMY) > 0)
                        {
                            // While enemies remain, the party manager is asked to update the
                            // formation; when it returns false, the first range target is taken as
                            // above.
                            bool result = partyManager.UpdateFormationPos(model.partyType, model.info.type);
                            if (result == false)
                            {
                                targets = GetRangeTargets();
                                if (targets.Count > 0)
                                {
                                    formationActor = targets[0];
                                    moveTargetActor = formationActor;
                                    commands.Add(new BattleCommand(id, "SetAnimation", new List<object> { CharacterConst.CharacterState.CHARGE }));
                                    commands.Add(new BattleCommand(id, "SetSlerpLookAt", new List<object> { formationActor.controller.Position.x, formationActor.controller.Position.y, formationActor.controller.Position.z }));
                                }
                            }
                        }
					}
					break;

				case CharacterConst.CharacterState.CHARGE:
				case CharacterConst.CharacterState.DAMAGE:
					// The remembered target is faced once, using its view's world position, and
					// then cleared.
					if (moveTargetActor != null)
					{
						Vector3 moveTargetPos = moveTargetActor.view.transform.position;
						model.SetLookAt(moveTargetPos.x, moveTargetPos.y, moveTargetPos.z);
						moveTargetActor = null;
					}
                    // Once the attack is charged, range targets are used, with the nearest target
                    // as a fallback. SelectAction is called even with an empty list, so the charge
                    // is still reset.
                    if (model.IsAttackFullCharge())
                    {
                        targets = GetRangeTargets();

                        if (targets.Count <= 0)
                        {
                            Actor target = GetNearTargets();
                            if (target != null)
                            {
                                targets.Add(target);
                            }
                        }

                        SelectAction(targets, commands);
                    }
                    else
                    {
                        // エネミーが射程内にいなかったとき用の判定
                        if (model.IsEnableMove() && model.formationPos == Vector3.one)
                        {
                            model.SetFormationPosition(partyManager.GetFormationPosition(this.actorId, this.model.partyType, this.model.info.type));
                            commands.Add(new BattleCommand(id, "ChangePhaseMove", new List<object> { model.formationPos.x, model.formationPos.y, model.formationPos.z }));
                        }
                    }
					break;
				case CharacterConst.CharacterState.MOVE:
					{
						break;
					}
				// These states add nothing more this frame, but the commands from charging are
				// still returned.
				case CharacterConst.CharacterState.NONE:
				case CharacterConst.CharacterState.ATTACK:
				case CharacterConst.CharacterState.SKILL:
				case CharacterConst.CharacterState.DAMAGE_HEAVY:
				case CharacterConst.CharacterState.DEFEAT:
				case CharacterConst.CharacterState.WIN:
					{
						return commands;
					}
			}

			return commands;
		}

	    /// <summary>
	    /// A skill interval of 0 means none is set yet. In that case a SetSkillInterval command
	    /// carrying SkillChageTime is emitted and no time is added this frame; otherwise the frame
	    /// time is added to the skill delta.
	    /// </summary>
	    public void UpdateSkillCharge(List<BattleCommand> _commands, float _time)
        {
            if (this.model.skillInterval == 0.0f)
            {
                float interval = CalculateCharacterBase.SkillChageTime(model);
                _commands.Add(new BattleCommand(this.actorId, "SetSkillInterval", new List<object>{interval}));
            }
            else
            {
				this.model.AddSkillDelta(_time);
            }
	    }

		/// <summary>
		/// Attack charge advances only in IDLE, CHARGE or MOVE. With no interval yet, a
		/// SetAttackInterval command is emitted. Otherwise the backups from SelectAction are passed
		/// to the model once and cleared before the frame time is added.
		/// </summary>
		public void UpdateActionCharge(List<BattleCommand> _commands, float _time)
		{
            CharacterConst.CharacterState currentState = this.model.currentState;
            if ((currentState == CharacterConst.CharacterState.IDLE) || (currentState == CharacterConst.CharacterState.CHARGE) || (currentState == CharacterConst.CharacterState.MOVE))
            {
                if (this.model.actionInterval == 0.0f)
                {
                    float interval = CalculateCharacterBase.AttackChageTime(this.model);
                    _commands.Add(new BattleCommand(this.actorId, "SetAttackInterval", new List<object> { interval }));
                }
                else
                {
                    if (this.ailmentsBackup.Count > 0)
                    {
                        model.UpdateStatusAilment(_commands, this.ailmentsBackup);
                        this.ailmentsBackup.Clear();
                    }

                    if (this.statusEffectBackup.Count > 0)
                    {
                        model.UpdateEffectParams(_commands, this.statusEffectBackup);
                        this.statusEffectBackup.Clear();
                    }
                    
                    this.model.AddAttackDelta(_time);
                }
            }
		}

        /// <summary>
        /// The gauge shows only outside WAVE and MOVE, when skills are enabled and at least one
        /// range target exists.
        /// </summary>
        public virtual bool IsActionSkillGuageEnable( )
        {
            if (model.currentState == CharacterConst.CharacterState.WAVE ||
                model.currentState == CharacterConst.CharacterState.MOVE ||
                !model.IsEnableSkill( ))
            {
                return false;
            }

            List<Actor> targets = GetRangeTargets();
            if (targets.Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only outside WAVE, MOVE and IDLE, with skill points exactly at maximum, an action
        /// skill with parameters and a non-zero id, and skills enabled; 99 of 100 points gives
        /// false.
        /// </summary>
        public virtual bool IsActionSkillEnablePoint( )
        {
            if (model.currentState != CharacterConst.CharacterState.WAVE &&
                model.currentState != CharacterConst.CharacterState.MOVE &&
                model.currentState != CharacterConst.CharacterState.IDLE &&
                model.MaxSkillPoint == model.skillPoint)
            { 
                Skill skill = model.info.GetActionSkill();
                if (skill != null && skill.param != null && skill.skillId != 0 && model.IsEnableSkill())
                {
                    return true;
                }
            }

            return false;
        }

		protected float GetTime()
		{
			// Frame time in seconds, so charges advance with real time.
			float time = UnityEngine.Time.deltaTime;
			return time;
		}

		/// <summary>
		/// Confusion makes the actor target itself. Charm targets the nearest actor of its own
		/// party, falling back to itself. Otherwise at most one target of the target party type is
		/// returned in ascending order, with the actor itself removed when that type is its own.
		/// </summary>
		protected List<Actor> GetRangeTargets()
		{
			CharacterConst.PartyType targetPartyType = CharacterConst.GetTargetType(this.model.partyType);
            if (model.IsConfusion())
			{
				Actor myActor = this.battleModel.FindActor(this.actorId);
                return new List<Actor>() { myActor };
			}

            if (model.IsCharm())
            {
                targetPartyType = this.model.partyType;
                Actor target = this.battleModel.GetNearTarget(this.actorId, targetPartyType);
                if (target == null && model.IsCharm())
                {
                    target = this.battleModel.FindActor(this.actorId);
                }

                return new List<Actor>( ) { target };                
            }

            List<Actor> targets = this.battleModel.GetTargets(this.actorId, targetPartyType, BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount.MAX_1);
			if (targetPartyType == model.partyType && !model.IsCharm())
			{
				Actor myActor = this.battleModel.FindActor(this.actorId);
				targets.Remove(myActor);
			}

			return targets;
		}

		/// <summary>
		/// Follows the same confusion and charm rules but returns only the nearest actor, which is
		/// null when none is found and no charm applies.
		/// </summary>
		protected Actor GetNearTargets()
		{
			Actor result = null;
			CharacterConst.PartyType targetPartyType = CharacterConst.GetTargetType(this.model.partyType);

			if (model.IsConfusion())
			{
				Actor myActor = this.battleModel.FindActor(this.actorId);
				return myActor;
			}

			if (model.IsCharm())
			{
				targetPartyType = this.model.partyType;
			}

			result = this.battleModel.GetNearTarget(this.actorId, targetPartyType);

			if (result == null && model.IsCharm())
			{
				result = this.battleModel.FindActor(this.actorId);
			}

			return result;
		}

		/// <summary>
		/// The backups and the attack delta reset come before any check. With no targets, or with
		/// attacking disabled, the charge still restarts and the method returns without a voice or
		/// a next action.
		/// </summary>
		public void SelectAction(List<Actor> _targets, List<BattleCommand> _commands)
        {
            ailmentsBackup.AddRange(model.ailments);
            statusEffectBackup.AddRange(model.GetEffectParams( ));

			// クールタイムをリセット
            model.ResetAttackDelta();

			if (_targets == null || _targets.Count <= 0)
			{
				return;
			}
            if (!model.IsEnableAttack( ))
            {
                return;
            }

			int actionIndex = model.ActionIndex;
			// Drawn from BattleRandom, which the arena seeds from the server. The auto skill for
			// the current index is used when skills are enabled and the roll is below its
			// skillRate; with skillRate 30, a roll of 25 picks the skill and a roll of 30 a normal
			// attack.
			float rnd = BattleRandom.Next(0, 100);
			Skill autoSkill = model.info.GetAutoSkill(actionIndex);
            if (autoSkill != null && model.IsEnableSkill() && rnd < autoSkill.skillRate && autoSkill.param != null)
			{
                // The skill is not run here but announced through GlobalNotifySkillCreate with the
                // actor id and the skill.
                object[] eventParam = new object[]{ model.actorId, autoSkill };
                NotificationCenter.Instance.PostNotification("GlobalNotifySkillCreate", eventParam);
			}
			else
			{
				bool isCritical = CalculateCharacterBase.IsCritical(model, 0);
				// Only the first target is attacked; its id goes into a new list together with its
				// position and the critical flag.
				List<string> targetId = new List<string>(){ string.Copy(_targets[0].ActorId) };
                CharacterBaseController targetController = _targets[0].controller as CharacterBaseController;
				Vector3 targetPosition = targetController.Position;        

				_commands.Add(new BattleCommand(this.model.actorId, "ChangePhaseAttack", new List<object>(){ targetPosition.x, targetPosition.y, targetPosition.z, targetId, isCritical}));
				battleModel.AddBattleValuesAttack(this.model.actorId, 1);
			}
            Actor action = this.battleModel.FindActor(actorId);
            CharacterBaseView actionView = action.view as CharacterBaseView;
            SoundPlayer.Instance.PlayCharacterVoice(model.info.characterId, CharacterConst.VoiceType.ATTACK, false, actionView.gameObject);

			// The index cycles through maxSkillCycle slots; with 3 it runs 0, 1, 2, then back to
			// 0, and is applied through SetNextAction.
			actionIndex ++;
			if (actionIndex >= model.info.maxSkillCycle)
			{
				actionIndex = 0;
			}

			_commands.Add(new BattleCommand(model.actorId, "SetNextAction", new List<object>(){ actionIndex }));
		}
	}
}
