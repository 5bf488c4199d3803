/*
 * Represents a status effect attached to one character model and counts it down once per Run call.
 * Create picks a subclass from the effect id, copies the shared fields onto it and fills priority
 * and ignore from SkillConst.statusAilmentParam. Run on the base class spends one action and
 * disposes the effect when the count reaches zero. The damage-over-time and regeneration
 * subclasses first append a BattleCommand to the caller's list and then defer to that countdown,
 * so one list collects everything queued for the turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    /// <summary>
    /// 状態異常
    /// </summary>
    public class Ailment
    {
        /// <summary>
        /// Placed as the first entry of the parameter list that StatusAilmentDOT.Run queues with
        /// its damage command.
        /// </summary>
        public const string DOT_ACTOR = "1000000";

        /// <summary>持ち主モデル</summary>
        public CharacterBaseModel model;

        /// <summary>状態異常ID</summary>
        public SkillConst.StatusAliment id;

        /// <summary>残りアクション回数</summary>
        public int actionCount = 0;

        /// <summary>優先度</summary>
        public int priority = 10;

        /// <summary>変動する可能性がある値</summary>
        public int value = 0;

        /// <summary>攻撃種別</summary>
        public BattleConst.AttackType attackType;

        public BattleConst.Element element;

        /// <summary>影響を受けない状態異常を指定</summary>
        public SkillConst.Ignore ignore;

        /// <summary>効果データの種類</summary>
        public BattleConst.EffectParamsType effectParamType = BattleConst.EffectParamsType.TEMPORARY;

        public Ailment(CharacterBaseModel _m, SkillConst.StatusAliment _id)
        {
            model = _m;

            id = _id;
        }

        /// <summary>
        /// The five DOT ids, REGEN, REVIVE and the barrier group each get their own subclass; any
        /// other id falls through to a plain Ailment that only counts down.
        /// </summary>
        public static Ailment Create(CharacterBaseModel _m, SkillConst.StatusAliment _id, int _actionCount, int _value, BattleConst.AttackType _attackType, BattleConst.Element _element, BattleConst.EffectParamsType _type)
        {
            Ailment ailment = null;

            // 状態異常の種別によって処理を分岐
            if (
                _id == SkillConst.StatusAliment.DOT_DARKNESS ||
                _id == SkillConst.StatusAliment.DOT_FIRE ||
                _id == SkillConst.StatusAliment.DOT_FROZEN ||
                _id == SkillConst.StatusAliment.DOT_IVY ||
                _id == SkillConst.StatusAliment.DOT_POISON)
            {
                // 闇火氷風毒の継続ダメージ
                ailment = new StatusAilmentDOT(_m, _id);
            }
            else if (
                // 再生
                _id == SkillConst.StatusAliment.REGEN)
            {
                // 自動回復
                ailment = new StatusAilmentRegen(_m, _id);
            }
            else if (
                // 蘇生
                _id == SkillConst.StatusAliment.REVIVE)
            {
                // 蘇生
                ailment = new StatusAilmentRevive(_m, _id);
            }
            else if (SkillConst.BarrieGroup.Contains(_id))
            {
                // バリア
                ailment = new StatusAilmentBarrie(_m, _id, _value);
            }
            else
            {
                // 共通のメンバだけを扱った状態異常
                ailment = new Ailment(_m, _id);
            }

            // The shared fields are set after construction, so every subclass ends up with the
            // caller's values; barrier effects receive _value twice, once through their
            // constructor and again here.
            ailment.value = _value;

            ailment.actionCount = _actionCount;

            ailment.attackType = _attackType;

            ailment.element = _element;

            ailment.effectParamType = _type;

            // Ids without a table entry keep the default priority of 10 and the default ignore
            // value.
            if (SkillConst.statusAilmentParam.ContainsKey(_id))
            {
                SkillConst.AilmentParam data = SkillConst.statusAilmentParam[_id];
                ailment.priority = data.priority;
                ailment.ignore = data.ignore;
            }
            return ailment;
        }

        /// <summary>
        /// 毎ターンの開始時に状態異常を更新する
        /// </summary>
        /// <param name="_commands"></param>
        public virtual void Init(List<BattleCommand> _commands)
        {
        }

        /// <summary>
        /// 状態異常の開放
        /// </summary>
        /// <param name="_commands"></param>
        public virtual void Dispose(List<BattleCommand> _commands)
        {
        }

        /// <summary>
        /// 状態異常が付与しているとき呼ばれる処理
        /// </summary>
        /// <param name="_commands"></param>
        /// <returns>true：バッドステータスが消えた,false：バッドステータスが消えていない</returns>
        public virtual bool Run(List<BattleCommand> _commands)
        {
            // パッシブスキルの効果の場合は処理を返す
            if (BattleConst.EffectParamsType.PASSIVE == this.effectParamType)
            {
                // Passive effects never count down, so they stay attached and this path always
                // reports that nothing was removed.
                return false;
            }

            // アクションの状態異常減らす
            actionCount--;

            // 状態異常が消える
            if (actionCount <= 0)
            {
                // Worked example: with actionCount 2 the first call leaves 1 and returns false,
                // and the second reaches 0, disposes and returns true. A count already at 0 drops
                // to -1, is clamped back to 0 and is disposed on that same call.
                actionCount = 0;
                // Dispose receives the same command list, so an override can add its removal
                // commands to this turn's batch.
                Dispose(_commands);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 状態異常の存在確認
        /// </summary>
        /// <param name="exists"></param>
        public static implicit operator bool(Ailment exists)
        {
            // Lets callers test a reference with if (ailment); ReferenceEquals keeps the test on
            // the reference alone, without any overloaded equality.
            return !System.Object.ReferenceEquals(exists, null);
        }
    }

    /// <summary>
    /// 毎ターン定数ダメージを受ける状態異常
    /// </summary>
    public class StatusAilmentDOT : Ailment
    {
        public StatusAilmentDOT(CharacterBaseModel _m, SkillConst.StatusAliment _id) : base(_m, _id)
        {
        }

        /// <summary>
        /// 毎ターンの開始時にダメージを与える
        /// </summary>
        /// <param name="_commands"></param>
        public override bool Run(List<BattleCommand> _commands)
        {
            // The count is read before base.Run decrements it, so damage is still queued on the
            // turn the effect expires. With a count of 0 nothing is queued, but base.Run still
            // disposes the effect.
            var actionCount = this.actionCount;
            if (actionCount > 0)
            {
                // Positional arguments for the ChangePhaseDamage command; attackType and element
                // are cast to int.
                object[] parameters =
                {
                    DOT_ACTOR,
                    value,
                    false,
                    (int)attackType,
                    "Additional/Effects/Battle/Common/Prefab/EF_Battle_0000",
                    false,
                    0,
                    (int)element,
                    0,
                };
                _commands.Add(new BattleCommand(model.actorId, "ChangePhaseDamage", new List<object>(parameters)));
            }
            // For a passive effect the damage is queued on every call while the count is positive,
            // because base.Run returns false without decrementing.
            return base.Run(_commands);
        }
    }

    /// <summary>
    /// 回復
    /// </summary>
    public class StatusAilmentRegen : Ailment
    {
        public StatusAilmentRegen(CharacterBaseModel _m, SkillConst.StatusAliment _id) : base(_m, _id)
        {
        }

        /// <summary>
        /// 毎ターンの開始時にheal.
        /// </summary>
        /// <param name="_commands"></param>    
        public override bool Run(List<BattleCommand> _commands)
        {
            // Same order as the damage subclass: the heal is queued while the count is positive,
            // then base.Run counts down and may dispose the effect.
            if (this.actionCount > 0)
            {
                object[] parameters = { string.Empty, value };
                _commands.Add(new BattleCommand(model.actorId, "Heal", new List<object>(parameters)));
            }
            return base.Run(_commands);
        }
    }
}
