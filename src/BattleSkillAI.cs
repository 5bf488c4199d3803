/*
 * Runs one skill activation as a timeline of sequences driven by elapsed time. The constructor
 * copies the skill's sequences and initializes them. It retimes auto-skill sequences to the
 * owner's auto animation, places effects and objects from the first matching activate sequence,
 * may add a pair of heavy-ignore sequences, and creates the skill actors. Each RunBattleWaveMain
 * call then advances totalDelta, moves due sequences from sequences to runList, runs them, and
 * moves finished ones to endList while collecting battle commands. The skill is complete once
 * sequences and runList are both empty or Cancel is called; until then non-ultimate skills hold
 * the owner's skill logic, and passive skills register with the battle model instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    /// <summary>
    /// スキル発動によって成立する処理。
    /// </summary>
    public class BattleSkillAI : ActorAI
    {
        protected Actor ownerActor;                     // スキルオーナー
        protected CharacterBaseModel ownerModel;        // スキルオーナーキャラモデル
        protected Skill skill;                          // 発動になるスキルデータ

        /// <summary>
        /// Pending sequences that have not started; each one is removed from this list when it
        /// starts, so an empty list is half of the completion test.
        /// </summary>
        public List<SkillSequence> sequences;           // シーケンス全体                

        /// <summary>
        /// When false, RunBattleWaveMain executes the collected commands on the owner itself and
        /// returns an empty list.
        /// </summary>
        protected bool isDamageEnabled = false;         // ダメージの有効、無効

        /// <summary>
        /// Sequences that have started and not yet finished, run once per RunBattleWaveMain call in
        /// start order.
        /// </summary>
        private List<SkillSequence> runList = new List<SkillSequence>();
        /// <summary>
        /// Finished and disposed sequences, kept so Cancel can still reach them.
        /// </summary>
        private List<SkillSequence> endList = new List<SkillSequence>();
        /// <summary>
        /// Targets of the most recent activate sequence run, handed to later activate sequences
        /// whose target type is PREV_TARGET.
        /// </summary>
        private List<Actor> prevTargets = null;
        /// <summary>
        /// Seconds summed from Time.deltaTime over RunBattleWaveMain calls; every startTime is
        /// compared against it.
        /// </summary>
        private float totalDelta = 0;
        private bool isComplete = false;

        //=========================================================================
        // Main Method
        //=========================================================================
        public BattleSkillAI(BattleModel _model, Actor _ownerActor, Skill _skill, bool _isDamageEnabled) : base(_model, _ownerActor.ActorId)
        {
            this.skill = _skill;

            if (_ownerActor != null)
            {
                this.ownerActor = _ownerActor;
                this.ownerModel = this.ownerActor.model as CharacterBaseModel;
            }
            this.isDamageEnabled = _isDamageEnabled;


            // Ultimate skills do not take over the owner's skill logic here.
            if (_skill.skillType != SkillConst.Type.TYPE_ULTIMATE)
            {
                SetOwnerLogic();    // オーナーにロジックをセットする
            }
            
            // シーケンスの初期化
            this.sequences = new List<SkillSequence>();
            // Only the list is new; the sequence objects are the same ones held by
            // _skill.param.sequences.
            this.sequences.AddRange(_skill.param.sequences);

            CharacterBaseController characterBaseController = null;
            CharacterBaseView characterBaseView = null;
            Animator characterBaseAnimator = null;
            if (_ownerActor != null)
            {
                characterBaseController = this.ownerActor.controller as CharacterBaseController;
                characterBaseView = this.ownerActor.view as CharacterBaseView;
                characterBaseAnimator = characterBaseView.GetComponent<Animator>();
            }

            // Fallback start time, used when no clip name contains the auto animation name or when
            // the computed value is not positive.
            float startAutoTime = 1;
            // オートスキルは「auto1」にエフェクトを合わせるので
            // auto1のアニメーションの終りに合わせる
            if (_skill.skillType == SkillConst.Type.TYPE_AUTO)
            {
                string animName = "auto1";                 //オートスキルのアニメーション
                if (_skill.animType == SkillConst.AnimType.AUTO_02)
                {
                    animName = "auto2";                 //オートスキルのアニメーション
                }
                // The first clip whose name contains animName wins, so "auto1" also matches a name
                // such as "auto10".
                AnimationClip[] animatorClips = characterBaseAnimator.runtimeAnimatorController.animationClips;
                for (int i = 0; i < animatorClips.Length; i++)
                {
                    if (animatorClips[i].name.IndexOf(animName) != -1)
                    {
                        // Clip length minus 0.3 s, converted to frames and divided by 30; for a
                        // 2.0 s clip at 60 fps this gives (2.0 - 0.3) * 60 / 30 = 3.4. A clip of
                        // 0.3 s or less gives zero or less.
                        startAutoTime = (animatorClips[i].length - 0.3f) / (1.0f / animatorClips[i].frameRate) / 30f;
                        if (startAutoTime <= 0)
                        {
                            startAutoTime = 1;
                        }
                        break;
                    }
                }
            }

            float startActorTime = startAutoTime;
            for (int i = 0; i < this.sequences.Count; i++)
            {
                var seq = this.sequences[i];
                seq.Initalize(_model, _ownerActor, _skill.skillLevel, _isDamageEnabled);

                // オートスキルのエフェクトの再生タイミングを調整する
                if (seq.startType == SkillSequence.StartType.AUTO_SKILL)
                {
                    // Retimed sequences become ordinary TIME sequences, so RunBattleWaveMain
                    // starts them once totalDelta passes their startTime.
                    seq.startType = SkillSequence.StartType.TIME;

                    SkillSeqEffect effect = seq as SkillSeqEffect;
                    SkillSeqActivate activate = seq as SkillSeqActivate;

                    if (effect != null)
                    {
                        // All retimed effect sequences share the same start time.
                        seq.startTime = startAutoTime;
                    }

                    if (activate != null)
                    {
                        seq.startTime = startActorTime;
                        // Each further retimed activate starts 0.05 s later; with startAutoTime
                        // 1.7, three activates start at 1.7, 1.75 and 1.8.
                        startActorTime += 0.05f;
                    }
                }
            }

            // シーケンス初期化処理
            // 相対位置へのエフェクトスポーン位置の設定
            float maxActivateTime = -1;
            // This loop also records in maxActivateTime the startTime of the first activate
            // sequence in list order; it stays -1 when there is none.
            for (int i = 0; i < this.sequences.Count; i++)
            {
                var seq = this.sequences[i];
                // ターゲットの原点にスポーンするエフェクトのスポーン位置設定
                SkillSeqEffect effect = seq as SkillSeqEffect;
                if (effect != null)
                {
                    // A TARGET_ROOT effect gets its target position once, here, and it is not
                    // updated later.
                    if (effect.type == SkillSeqEffect.ParentType.TARGET_ROOT)
                    {
                        SkillSeqActivate target = null;
                        // targetSequenceIdがしてされているならば、そのシーケンス番号の対象を取得
                        if (effect.targetSequenceId != -1)
                        {
                            // An id that names a missing or non-activate sequence falls through to
                            // the first activate sequence.
                            SkillSequence targetSeq = this.sequences.Find(x => x.sequenceId == effect.targetSequenceId);
                            if (targetSeq != null)
                            {
                                target = targetSeq as SkillSeqActivate;
                            }
                        }
                        // targetSequenceIdがしていされていないならば、1番最初のダメージオブジェクトを対象とする
                        if (target == null)
                        {
                            for (int j = 0; j < this.sequences.Count; j++)
                            {
                                var tmp = this.sequences[j];
                                target = tmp as SkillSeqActivate;
                                if (target != null)
                                {
                                    break;
                                }
                            }
                        }
                        if (target != null)
                        {
                            // If the skill has no activate sequence, the effect position is not
                            // set.
                            effect.SetPosition(target.GetTargetPosition());
                        }
                    }
                }

                SkillSeqObject sequenceObject = seq as SkillSeqObject;
                if (sequenceObject != null)
                {
                    // Objects flagged isTarget always use the first activate sequence's target
                    // position; targetSequenceId is not consulted here.
                    if (sequenceObject.isTarget)
                    {
                        for (int j = 0; j < this.sequences.Count; j++)
                        {
                            var tmp = this.sequences[j];
                            var target = tmp as SkillSeqActivate;
                            if (target != null)
                            {
                                sequenceObject.targetPosition = target.GetTargetPosition();
                                break;
                            }
                        }
                    }
                }

                SkillSeqActivate activate = seq as SkillSeqActivate;
                if (activate != null)
                {
                    // Damage activations of action skills shake the camera.
                    if ((this.skill.skillType == SkillConst.Type.TYPE_ACTION) && (activate.effecttype == SkillConst.EffectType.DAMAGE))
                    {
                        activate.isCameraShake = true;
                    }

                    // Only the first activate seen sets the value; later ones leave it unchanged.
                    if (maxActivateTime == -1)
                    {
                        maxActivateTime = activate.startTime;
                    }
                }

                var move = seq as SkillSeqMove;
                if (move != null)
                {
                    if (characterBaseController != null)
                    {
                        // Move sequences start from the owner's position and the view's local
                        // rotation as they are at construction time.
                        move.SetStartPosition(characterBaseController.Position);
                    }

                    if (characterBaseController != null)
                    {
                        move.SetStartRotation(characterBaseView.transform.localRotation);
                    }
                }
            }

            // 必殺技でないならば最初の発動タイミングから逆算して、それまでの間を重量状態にする
            if ((_skill.skillType != SkillConst.Type.TYPE_ULTIMATE) && (_skill.param.seqHeavy.Count <= 0) && (maxActivateTime != -1) && ((maxActivateTime - (0.5f + 0.1666667f)) > 0))
            {
                // Added only for non-ultimate skills with no configured heavy sequences whose
                // first activation comes later than 0.5 + 0.1666667 s; for a first activation at
                // 1.5 s the window runs from 0 to about 0.833 s.
                var invalidStart = new SkillSeqHeavyIgnore();
                invalidStart.type = SkillSeqHeavyIgnore.HeavyType.START;
                invalidStart.startTime = 0;
                invalidStart.Initalize(_model, _ownerActor, _skill.skillLevel, _isDamageEnabled);
                var invalidEnd = new SkillSeqHeavyIgnore();
                invalidEnd.type = SkillSeqHeavyIgnore.HeavyType.END;
                invalidEnd.startTime = maxActivateTime - (0.5f + 0.1666667f);
                invalidEnd.Initalize(_model, _ownerActor, _skill.skillLevel, _isDamageEnabled);
                // Added after the loops above, so they are neither retimed nor positioned and
                // start purely by startTime.
                this.sequences.Add(invalidStart);
                this.sequences.Add(invalidEnd);
            }

            // 生成アクターの作成
            this.CreateActor();
        }

        public SkillConst.Type GetSkillType()
        {
            return this.skill.skillType;
        }

        public bool IsDamageEnabled
        {
            get { return isDamageEnabled; }
            set { isDamageEnabled = value; }
        }
        
        //=========================================================================
        // Actor Method
        //=========================================================================
        public Actor CreateActor()
        {
            Actor actor = null;
            bool firstActor = false;

            // Every SkillSeqObject creates an actor; the first one's id becomes this AI's actorId,
            // and the last one created is returned, or null if the skill has none.
            for (int i = 0; i < this.sequences.Count; i++)
            {
                var seq = this.sequences[i];
                var sequenceObject = seq as SkillSeqObject;
                if (sequenceObject != null)
                {
                    actor = sequenceObject.CreateActor();

                    if (!firstActor)
                    {
                        this.actorId = actor.ActorId;
                        firstActor = true;
                    }
                }
            }

            return actor;
        }

        //=========================================================================
        // BattleSkillAI.ActorAI Overrides Method
        //=========================================================================
        public override List<BattleCommand> RunBattleWaveMain()
        {
            // Added before picking, so a sequence with startTime 0 starts on the first call.
            totalDelta += Time.deltaTime;

            // Due sequences are TIME or HIT ones with startTime in [0, totalDelta); a negative
            // startTime never starts by time.
            List<BattleCommand> commands = new List<BattleCommand>();

            //--------------------------
            // 即起動のシーケンスを起動させる
            //--------------------------
            List<SkillSequence> pickup = this.sequences.FindAll(obj => (obj.startTime >= 0) && (obj.startTime < totalDelta) && ((obj.startType == SkillSequence.StartType.TIME) || (obj.startType == SkillSequence.StartType.HIT)));

            // チェインイベントを確認し実行されるべきチェインシーケンスがあるならば、起動シーケンスに混ぜる
            for (int i = 0; i < this.sequences.Count; i++)
            {
                var chainSeq = this.sequences[i];

                // A CHAIN sequence starts once its parent, looked up in runList by chainId,
                // reports finished at the new totalDelta; a parent already removed from runList is
                // not found.
                if (chainSeq.startType != SkillSequence.StartType.CHAIN)
                {
                    continue;
                }

                SkillSequence parentSeq = this.runList.Find(obj => (obj.sequenceId == chainSeq.chainId));

                // 親シーケンスが止まったならば、子シーケンスも動かす
                if ((parentSeq != null) && (parentSeq.IsFinished(this.totalDelta)))
                {
                    // 終了したシーケンスのスキルアクターの位置にエフェクトの位置を合わせる
                    var chainEffect = chainSeq as SkillSeqEffect;
                    if ((chainEffect != null) && (chainEffect.type == SkillSeqEffect.ParentType.SKILL_ACTOR_ROOT))
                    {
                        // A chain effect rooted on the skill actor is moved to where the parent's
                        // skill actor stands.
                        chainEffect.SetPosition(parentSeq.skillActor.view.transform.position);
                    }
                    pickup.Add(chainSeq);
                }
            }

            for (int i = 0; i < pickup.Count; i++)
            {
                var seq = pickup[i];
                // リストから生成したシーケンスチェインは、実行タイミングを更新する
                if (seq.startType == SkillSequence.StartType.CHAIN)
                {
                    // Chain sequences get the current time as their startTime.
                    seq.startTime = this.totalDelta;
                }

                SkillSeqActivate activate = seq as SkillSeqActivate;
                if (activate != null)
                {
                    if (activate.targetType == BattleConst.Target.PREV_TARGET)
                    {
                        // prevTargets comes from earlier calls, because this loop runs before this
                        // call's Run loop.
                        activate.prevTargets = this.prevTargets;
                    }
                }

                seq.Init(commands);
                // Removal from sequences is what marks a sequence as started.
                this.sequences.Remove(seq);
            }
            // Appended after the entries already running, so newly started sequences also run
            // during this call, after the older ones.
            this.runList.AddRange(pickup);

            //-------------------------
            // シーケンスの起動
            //-------------------------
            if ((this.runList != null) && (this.runList.Count > 0))
            {
                for (int i = 0; i < this.runList.Count; i++)
                {
                    var seq = this.runList[i];
                    SkillSeqActivate activate = seq as SkillSeqActivate;

                    seq.Run(commands);

                    if (activate != null)
                    {
                        // Overwritten after every activate run, so the last activate in runList
                        // order during this call wins.
                        this.prevTargets = activate.targets;
                    }

                    if (seq.IsFinished(this.totalDelta))
                    {
                        // 終了時のシーケンスチェック
                        List<SkillSequence> pickupEndSequences = this.sequences.FindAll(obj => (obj.startType == SkillSequence.StartType.CHAIN) && (seq.sequenceId == obj.chainId));
                        // Chain children of the finished sequence are moved to its skill actor
                        // now, before Dispose; they still start only through the chain check
                        // above.
                        for (int j = 0; j < pickupEndSequences.Count; j++)
                        {
                            var endSeq = pickupEndSequences[j];
                            // 終了したシーケンスのスキルアクターの位置にエフェクトの位置を合わせる
                            var effect = endSeq as SkillSeqEffect;
                            if (effect != null)
                            {
                                if (effect.type == SkillSeqEffect.ParentType.SKILL_ACTOR_ROOT)
                                {
                                    effect.SetPosition(seq.skillActor.view.transform.position);
                                }
                            }
                        }

                        this.endList.Add(seq);

                        seq.Dispose();
                        this.runList.Remove(seq);
                    }
                }
            }

            //--------------------------
            // 終了判定
            //--------------------------
            if ((this.sequences.Count <= 0) && (this.runList.Count <= 0))
            {
                // Completion needs nothing pending and nothing running; the owner's logic is
                // released at the same moment.
                this.ResetOwnerLogic();
                this.isComplete = true;
            }


            // ダメージが無効な場合は、コマンドをその場で実行する
            if (!this.isDamageEnabled)
            {
                // With damage disabled, the owner's controller executes each command at once, in
                // order, and the caller receives an empty list.
                for (int i=0; i<commands.Count; i++)
                {
                    this.ownerActor.controller.ExecuteCommand(commands[i].method, commands[i].param);
                }
                commands.Clear();
            }
            return commands;
        }

        /// <summary>
        /// 奥義コンボの上書き
        /// </summary>
        public void SetUltimateCombo(float _combo)
        {
            // コンボスキルでないならば処理を行わない
            if (this.skill.skillId >= 20000)
            {
                return;
            }

            // Skills with id 20000 or above return early; otherwise every activate sequence not
            // yet started gets the combo value and the BURST attack type, and started ones keep
            // their values.
            for (int i = 0; i < this.sequences.Count; i++)
            {
                var seq = this.sequences[i];
                SkillSeqActivate activate = seq as SkillSeqActivate;
                if (activate != null)
                {
                    activate.combo = _combo;
                    activate.attackSkillType = BattleConst.AttackSkillType.BURST;
                }
            }
        }

        public void Cancel()
        {
            // Cancels finished, running and pending sequences in that order, then marks the skill
            // complete and releases the owner logic; the lists are not cleared.
            for (int i = 0; i < this.endList.Count; i++)
            {
                var seq = this.endList[i];
                seq.Cancel();
            }

            for (int i = 0; i < this.runList.Count; i++)
            {
                var seq = this.runList[i];
                seq.Cancel();
            }

            for (int i = 0; i < this.sequences.Count; i++)
            {
                var seq = this.sequences[i];
                seq.Cancel();
            }

            this.isComplete = true;
            this.ResetOwnerLogic();
        }

        /// <summary>
        /// スキルオーナアクター持つロジックを自分に置き換えます。
        /// </summary>
        public void SetOwnerLogic()
        {
            this.ReplaceOwnerLogic(this);
        }

        /// <summary>
        /// スキルオーナアクターにセットされているロジックを置き換えます。
        /// </summary>
        protected bool ReplaceOwnerLogic(ActorAI _logic)
        {
            // Passive skills are tracked in battleModel.passiveSkills instead of on the owner; the
            // method returns false only for a non-passive skill with no owner.
            if (this.skill.skillType == SkillConst.Type.TYPE_PASSIVE)
            {
                this.battleModel.passiveSkills.Add(this);
                return true;
            }
                
            if (this.ownerActor == null)
            {
                return false;
            }
            this.ownerActor.skillLogic = _logic;
            return true;
        }

        /// <summary>
        /// スキルオーナアクターにセットされているロジックを元に戻します。
        /// </summary>
        protected void ResetOwnerLogic()
        {
            if (this.skill.skillType == SkillConst.Type.TYPE_PASSIVE)
            {
                this.battleModel.passiveSkills.Remove(this);
            }
            else if ((this.ownerActor != null) && (this.ownerActor.skillLogic == this))
            {
                this.ownerActor.skillLogic = null;		
            }

        }

        public bool IsComplete()
        {
            // Set by the completion check in RunBattleWaveMain or by Cancel.
            return this.isComplete;
        }
    }
}
