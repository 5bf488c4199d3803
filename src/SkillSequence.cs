/*
 * Base class for the timed steps of a skill. It holds the start and finish settings, the owner
 * actor and battle model given by Initalize, and a one-shot counter that makes ONE_PLAY steps
 * finish after their first Run. Subclasses override Init, Run, Dispose and IsFinished and use
 * GetTarget to pick actors.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
	[System.Serializable]
    public class SkillSequence
    {
		public enum StartType
		{
			TIME		= 0,	// 時刻開始
			CHAIN		= 1,	// 連携開始
			AUTO_SKILL	= 2,	// スキル始動開始
			HIT			= 3,	// ヒット時開始
		}

		public enum FinishType
		{
			HIT			= 0x01,	// ヒット終了
			REACHING	= 0x02,	// 到達終了
			/// <summary>
			/// Compared with ==, not tested as a bit, although 0x03 equals HIT | REACHING.
			/// </summary>
			ONE_PLAY	= 0x03,	// 一度だけ終了
		}

        /// <summary>
        /// Reset to 1 by Initalize and lowered by each Run, so a reused ONE_PLAY step again
        /// finishes after one Run.
        /// </summary>
        private int counter = 1;
        public int sequenceId;
        public int timeLineId;
        public StartType startType;
		public int chainId = -1;
		public FinishType finishType = FinishType.ONE_PLAY;
		public float startTime;

        protected int skillLevel = 1;
        protected Actor ownerActor;
        public Actor skillActor;
        protected BattleModel battleModel;
        protected bool isDamageEnabled;
		

		public SkillSequence() {}

		public virtual void Copy( SkillSequence _base )
        {
            startType  = _base.startType;
            chainId    = _base.chainId;
            sequenceId = _base.sequenceId;
            finishType = _base.finishType;
			startTime = _base.startTime;
        }

        public bool IsDamageEnabled
        {
            get { return isDamageEnabled; }
            set{ isDamageEnabled = value; }
        }

		public virtual string GetEffectPath()
		{
			return null;
		}

		public virtual void Cancel()
		{
		}

        public void Initalize(BattleModel _battleModel , Actor _ownerActor, int _skillLevel, bool _isDamageEnabled)
        {
            battleModel     = _battleModel;
            ownerActor      = _ownerActor;
            skillLevel      = _skillLevel;
            isDamageEnabled = _isDamageEnabled;

			counter = 1;
        }

        public virtual void Init(List<BattleCommand> _commandList)
        {
        }

        public virtual void Run(List<BattleCommand> _commandList)
        {
            counter--;
        }

        public virtual void Dispose()
        {
        }

		public virtual bool IsFinished(float _totalDelta)
		{
			if(finishType == FinishType.ONE_PLAY)
			{
				return counter <= 0;
			}
			
			// HIT and REACHING steps never finish here; subclasses decide.
			return false;
		}

		// ターゲットを取得する
		protected List<Actor> GetTarget( string _actorId, BattleConst.Target _targetType, BattleConst.TargetCount _targetCount, BattleConst.TargetSort _targetSort )
		{
			CharacterBaseModel parentModel = ownerActor.model as CharacterBaseModel;
			List<Actor> targetList = new List<Actor>();
			
			if (battleModel == null) {
				return targetList;
			}
			
			// Target types the switch does not list keep this PLAYER default.
			CharacterConst.PartyType partyType = CharacterConst.PartyType.PLAYER;
			switch (_targetType) {
			case BattleConst.Target.ONESELF:
				targetList.Add(ownerActor);
				return targetList;
			case BattleConst.Target.PLAYER :
				partyType = parentModel.partyType;
				break;
			case BattleConst.Target.ENEMY :
				partyType = CharacterConst.GetTargetType( parentModel.partyType );
				break;
			case BattleConst.Target.PREV_TARGET :
				partyType = CharacterConst.GetTargetType(parentModel.partyType);
				break;
			}
			
			// A charmed owner's party choice is passed through GetTargetType once more.
			if(parentModel.IsAilment(SkillConst.StatusAliment.CHARM))
			{
				partyType = CharacterConst.GetTargetType(partyType);
			}
            // 死亡していないターゲットの取得
            targetList = battleModel.GetTargets(ownerActor.controller.ActorId , partyType, _targetSort, _targetCount);
			
			return targetList;
		}
	}
}
