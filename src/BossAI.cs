/*
 * Drives a boss character in a ConnectBattleModel battle and turns each tick into a list of
 * BattleCommand objects for the caller. RunBattleWaveMain stops early if the boss is defeated,
 * cannot act or sits in another kind of battle model. Otherwise it syncs the action-skill flag,
 * advances charges and acts by character state. The boss keeps one targeted player id, where 0
 * means unset and falls back to the local player's id. A changed lottery result, or a new id from
 * SetCurrentTargetPlayerId, emits SetTargetPlayer and, when that player has a target, SetLookAt.
 */
using System.Collections.Generic;

namespace Saga
{
    public class BossAI : CharacterAI
    {
        /// <summary>
        /// プレイヤー連携時のみ使用。誰を狙っているか
        /// </summary>
        private int targetPlayerId;
        /// <summary>
        /// Set while the state is ATTACK and cleared on the first IDLE, CHARGE or DAMAGE tick after
        /// it, so the target lottery runs once per finished attack rather than every tick.
        /// </summary>
        private bool isAttaking;

        public BossAI(BattleModel _model, CharacterBaseModel _charaModel)
            : base(_model, _charaModel)
        {
        }

        /// <summary>
        /// Raw access with no fallback: it returns 0 while no target is set, and the setter emits
        /// no commands, unlike SetCurrentTargetPlayerId.
        /// </summary>
        public int TargetPlayerId
        {
            get { return this.targetPlayerId; }
            set { targetPlayerId = value; }
        }

        /// <summary>
        /// Finalizer run by the garbage collector; it only drops the reference to the character
        /// model.
        /// </summary>
        ~BossAI()
        {
            model = null;
        }

        /// <summary>
        /// Returns an empty list on defeat, when IsEnableAction is false or when battleModel is not
        /// a ConnectBattleModel. Otherwise commands from charging, the target lottery and
        /// SelectAction collect in one list, in that order. Only IDLE, CHARGE and DAMAGE can start
        /// actions, and ATTACK just records that an attack happened.
        /// </summary>
        public override List<BattleCommand> RunBattleWaveMain()
        {
            var commands = new List<BattleCommand>();

            if(model.IsDefeat())
            {
                return commands;
            }

            float deltaTime = GetTime();

            //行動可能でないならスルー
            if(!model.IsEnableAction())
            {
                return commands;
            }

            var battleModel = this.battleModel as ConnectBattleModel;

            if(battleModel == null)
            {
                return commands;
            }

            //アクションスキル（仮）
            var beforeState = model.IsActionSkillEnable;
            var afterState = IsActionSkillEnablePoint();
            // The flag is written only when IsActionSkillEnablePoint disagrees with it, so it
            // follows the skill point gauge each tick.
            if(beforeState != afterState)
            {
                model.IsActionSkillEnable = afterState;
            }

            // Both charges advance ahead of the state switch, so they run in every state, ATTACK
            // and SKILL included, once the early returns above are passed.
            UpdateSkillCharge(commands, deltaTime);
            UpdateActionCharge(commands, deltaTime);

            List<Actor> targets = null;            

            switch(this.model.currentState)
            {
                case CharacterConst.CharacterState.IDLE:
                case CharacterConst.CharacterState.CHARGE:
                case CharacterConst.CharacterState.DAMAGE:
                    // First non-attack tick after an attack: the target player is drawn again,
                    // which may add SetTargetPlayer and SetLookAt before any new action.
                    if(isAttaking)
                    {
                        GetTargetPlayerId(commands);
                        this.isAttaking = false;
                    }

                    // Posts a skill-creation notification with this actor id and the action skill
                    // data. It repeats on every idle-type tick while both conditions hold.
                    if(model.IsActionSkillPointFull() && model.IsActionSkillEnable)
                    {
                        var skillData = model.info.GetActionSkill();
                        var value = new object[]{this.actorId, skillData};
                        Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifySkillCreate", value);
                    }

                    // Attacks only at full attack charge. Targets come from GetTargets, and the
                    // battle model's using-skill target is cleared after SelectAction.
                    if(model.IsAttackFullCharge())
                    {
                        targets = GetTargets();
                        SelectAction(targets, commands);

                        battleModel.ClearUsingSkillTarget();
                    }
                    break;
                case CharacterConst.CharacterState.ATTACK:
                    this.isAttaking = true;
                    return commands;                    
                case CharacterConst.CharacterState.NONE:
                case CharacterConst.CharacterState.MOVE:
                case CharacterConst.CharacterState.SKILL:
                case CharacterConst.CharacterState.DAMAGE_HEAVY:
                case CharacterConst.CharacterState.DEFEAT:
                case CharacterConst.CharacterState.WIN:
                    return commands;
                default:
                    return commands;
            }

            return commands;
        }

        /// <summary>
        /// Draws the next target player through LotteryTargetPlayer, seeded with the current id.
        /// Commands are added only when the draw changes the id: if the current id is 5 and the
        /// draw returns 5, nothing is added. A draw of 8 stores 8 and adds SetTargetPlayer with 8,
        /// then SetLookAt at the first actor found for player 8, if there is one.
        /// </summary>
        private void GetTargetPlayerId(List<BattleCommand> _commands)
        {
            if(this.targetPlayerId == 0)
            {
                this.targetPlayerId = GameManager.GetPlayer().playerId;
            }

            var battleModel = this.battleModel as ConnectBattleModel;

            if(battleModel == null)
            {
                return;
            }

            var newPlayerId = battleModel.LotteryTargetPlayer(this.targetPlayerId, model.info.characterName);
            if(newPlayerId != this.targetPlayerId)
            {
                this.targetPlayerId = newPlayerId;
                _commands.Add(new BattleCommand(
                                              this.actorId,
                                              "SetTargetPlayer",
                                              new List<object>()
                    {
                        this.targetPlayerId
                    }));

                var newTargetBattleModel = this.battleModel as ConnectBattleModel;

                if(newTargetBattleModel != null)
                {
                    var targetList = newTargetBattleModel.GetTargetsInPlayer(this.targetPlayerId, 
                                                                             this.actorId,
                                                                             BattleConst.TargetSort.SORT_ASC,
                                                                             BattleConst.TargetCount.MAX_1);
                    if(targetList.Count > 0)
                    {
                        _commands.Add(new BattleCommand(
                                                      this.actorId,
                                                      "SetLookAt",
                                                      new List<object>()
                            {
                                targetList[0].controller.Position.x,
                                targetList[0].controller.Position.y,
                                targetList[0].controller.Position.z
                            }
                                                     )
                        );                        
                    }
                }
            }
        }

        /// <summary>
        /// Picks attack targets by status. Confusion returns the boss alone, and charm queries by
        /// the boss's own party type. Otherwise GetTargetsInPlayer is asked for the targeted
        /// player. If the battle model is not a ConnectBattleModel, the list is empty.
        /// </summary>
        private List<Actor> GetTargets()
        {
            var battleModel = this.battleModel as ConnectBattleModel;
            if(battleModel == null)
            {
                return new List<Actor>();
            }

            if(model.IsConfusion())
            {
                var actor = battleModel.FindActor(this.actorId);
                return new List<Actor>()
                {
                    actor
                };
            }
            else if(model.IsCharm())
            {
				var targets = battleModel.GetTargets(this.actorId, model.partyType, BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount.MAX_1);

				// With two or more results the boss removes itself. A single result is returned as
				// is, even when it is the boss.
				if (targets.Count >= 2)
				{
					var actor = battleModel.FindActor(this.actorId);
					targets.Remove (actor);
				}

				return targets;
            }
            else
            {
                // Unlike GetCurrentTargetPlayerId, this stores the fallback, so the local player's
                // id becomes the lasting target.
                if(this.targetPlayerId == 0)
                {
                    this.targetPlayerId = GameManager.GetPlayer().playerId;
                }

                return battleModel.GetTargetsInPlayer(this.targetPlayerId,
                                                                              this.actorId,
                                                                              BattleConst.TargetSort.SORT_ASC,
                                                                              BattleConst.TargetCount.MAX_1);
            }
        }

        /// <summary>
        /// Sets the target from outside the tick. An unchanged id returns at once, so no duplicate
        /// commands are queued.
        /// </summary>
        public void SetCurrentTargetPlayerId(int _playerId)
        {
            if(this.targetPlayerId == _playerId)
            {
                return;
            }
            
            this.targetPlayerId = _playerId;
            
            // Commands go straight to BattleLogicManager because there is no tick list here. The
            // order matches GetTargetPlayerId: SetTargetPlayer first, then SetLookAt when a target
            // exists.
            Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(
                this.actorId,
                "SetTargetPlayer",
                new List<object>()
                {
                    this.targetPlayerId
                }));

            var battleModel = this.battleModel as ConnectBattleModel;

            if(battleModel != null)
            {
                var targetList = battleModel.GetTargetsInPlayer(this.targetPlayerId, 
                                                                                              this.actorId,
                                                                                              BattleConst.TargetSort.SORT_ASC,
                                                                                              BattleConst.TargetCount.MAX_1);
                if(targetList.Count > 0)
                {
                    Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(
                                                                  this.actorId,
                                                                  "SetLookAt",
                                                                  new List<object>()
                    {
                        targetList[0].controller.Position.x,
                        targetList[0].controller.Position.y,
                        targetList[0].controller.Position.z
                    }
                                                                 )
                    );                    
                }
            }
        }

        /// <summary>
        /// While no target is set it reports the local player's id but leaves the field at 0.
        /// </summary>
        public int GetCurrentTargetPlayerId()
        {
            if(this.targetPlayerId == 0)
            {
                return GameManager.GetPlayer().playerId;
            }
            else
            {
                return this.targetPlayerId;
            }
        }

        /// <summary>
        /// True only when skill points equal the maximum exactly and the action skill exists with
        /// param data, a non-zero skillId and IsEnableSkill passing. For example, 99 of 100 points
        /// gives false.
        /// </summary>
        public override bool IsActionSkillEnablePoint()
        {
            if(this.model.MaxSkillPoint == this.model.skillPoint)
            {
                var skill = this.model.info.GetActionSkill();
                if(skill != null &&
                    skill.param != null &&
                    skill.skillId != 0 &&
                    this.model.IsEnableSkill())
                {
                    return true;
                }                
            }
            return false;
        }
    }
}
