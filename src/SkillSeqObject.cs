/*
 * Skill sequence step that spawns a moving effect actor. CreateActor places a new skill actor at a
 * world point or at an offset from the owner character and registers it with the battle model.
 * Init shows the effect and can aim it at the target, and Run, once the delay has passed, starts a
 * single move toward the target. With REACHING the step finishes when that move's callback fires;
 * otherwise the base one-shot counter decides. Initalize must run before CreateActor, and
 * CreateActor before Init, because each uses what the one before set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
    [System.Serializable]
    public class SkillSeqObject : SkillSequence
    {
        //! 位置の種類
        public enum PositionType
        {
            WORLD = 0,	// ワールド座標
            CHARACTER,	// キャラクター配属ローカル座標
        }

        //! 回転指定ビット
        public enum AxisRotaion
        {
            NONE = 0x00,
            X    = 0x01,
            Y    = 0x02,
            Z    = 0x04,
            XY   = 0x03,
            XZ   = 0x05,
            YZ   = 0x06,
            XYZ  = 0x07,
        }

        //! 軸の指定
        public const int AXIS_X = 1 << 0;
        public const int AXIS_Y = 1 << 1;
        public const int AXIS_Z = 1 << 2;

        // ターゲット
        public BattleConst.Target targetType = BattleConst.Target.ENEMY;

        // ターゲット数
        public BattleConst.TargetCount targetCount;

        // ターゲットの詳細条件
        public BattleConst.TargetSort targetSort = BattleConst.TargetSort.SORT_ASC;

        // 狙っているか
        public bool isTarget;

        // ターゲット表示
        public string effectPath = string.Empty;

        // 表示場所
        public Vector3 position = Vector3.zero;

        // 位置の種類
        public SkillSeqObject.PositionType positionType;

        // 動く速度
        public float speed = 0.1f;

        /// <summary>
        /// Extra distance along the line from the effect to the target, added to the destination in
        /// Run; a negative value stops short.
        /// </summary>
        public float addTargetNormalize;

        // 移動イージング
        public iTween.EaseType easeType = iTween.EaseType.linear;

        // 遅延(-1:移動しない)
        public float delay;

        // ターゲットに向けるか？
        public bool isRotationToTarget = true;

        // 向ける座標軸
        public SkillSeqObject.AxisRotaion axisRotaion = AxisRotaion.XYZ;

        // ターゲットに移動する場合の追加座標
        public Vector3 addTargetPosition = Vector3.zero;

        //  ターゲット位置
        [HideInInspector]
        public Vector3 targetPosition = new Vector3(0, 0, 0);

        // コールバックデリゲート関数
        System.Action hitCallback;

        // コールバックデリゲート関数
        private System.Action reachCallback;

        // タイマー
        float timer;

        // スキルが開始されるまで待たせる時間
        float waitStart;

        // 完了フラグ
        bool isFinished;


        public SkillSeqObject() {}

        public override void Copy(SkillSequence _base)
        {
            base.Copy (_base);

            SkillSeqObject _target = (SkillSeqObject)_base;
            if (!string.IsNullOrEmpty(_target.effectPath)) {
                effectPath = string.Copy (_target.effectPath);
            }
            // Vectors are rebuilt from their components; targetPosition and the callbacks are left
            // as they are.
            position = new Vector3 (_target.position.x, _target.position.y, _target.position.z);
            addTargetPosition = new Vector3 (_target.addTargetPosition.x, _target.addTargetPosition.y, _target.addTargetPosition.z);

            isTarget	 = _target.isTarget;
            targetCount  = _target.targetCount;
            addTargetNormalize = _target.addTargetNormalize;
            isRotationToTarget = _target.isRotationToTarget;
            delay 		 = _target.delay;
            speed 		 = _target.speed;
            targetType 	 = _target.targetType;
            targetSort   = _target.targetSort;
            easeType     = _target.easeType;
            positionType = _target.positionType;
            timer     	 = _target.timer;
            isFinished 	 = _target.isFinished;
            axisRotaion  = _target.axisRotaion;
        }

        public override string GetEffectPath()
        {
            return effectPath;
        }

        /// <summary>
        /// A HIT finish falls through to the base, which returns false for it.
        /// </summary>
        public override bool IsFinished(float _totalDelta)
        {
            if (finishType == FinishType.REACHING) {
                return isFinished;
            }
            return base.IsFinished(_totalDelta);
        }
        
        //! アクター登録
        public Actor CreateActor()
        {
            string _actorId = battleModel.CreateActorId();

            SkillActorController _controller = new SkillActorController();

            ActorModel _model = new ActorModel(_actorId);
            SkillActorView _view = SkillActorView.Create(null);
            
            Actor _actor = new Actor(_model, _view, _controller);
            
            _view.transform.position = position;

			// CHARACTER positions are offsets added to the owner view's position at spawn time.
			if( positionType == PositionType.CHARACTER )
			{
				CharacterBaseView characterView = ownerActor.view as CharacterBaseView;
				_view.transform.position += characterView.transform.position;
			}
			
            skillActor = _actor;
            battleModel.AddSkillActor(skillActor);

            return skillActor;
        }

        //! 初期化
        public override void Init(List<BattleCommand> _commandList)
        {
            // Run sets waitStart to -1 after starting the move, so the move starts once; a delay
            // of -1 means it never starts.
            waitStart  = delay;
            timer       = 0;
            isFinished  = false;

            Vector3 targetPos = GetTargetPos();

			SkillActorView effectView = skillActor.view as SkillActorView;
            effectView.ShowEffect(effectPath, Vector3.zero);

            if (isRotationToTarget) {
                effectView.SetEffectLookAt(effectPath, targetPos, axisRotaion);
            }
        }

        //! 処理実行
        public override void Run(List<BattleCommand> _commandList)
        {
            // 基底クラスの呼び出し
            base.Run(_commandList);

            timer += Time.deltaTime;
            // Example: delay 0.5 starts the move on the first frame whose accumulated time reaches
            // 0.5; delay 0 starts it on the first Run.
            if (waitStart != -1 && timer >= waitStart) {

                Vector3 targetPos = GetTargetPos();

				SkillActorView _view = skillActor.view as SkillActorView;

                if(addTargetPosition.sqrMagnitude != 0){
					targetPos += addTargetPosition;
				}
				
				if(addTargetNormalize != 0){
					// Example: effect at (0,0,0), target (10,0,0) and addTargetNormalize 2 give a
					// destination of (12,0,0).
					targetPos += (targetPos - _view.transform.position).normalized * addTargetNormalize;
				}

                _view.MoveStart(targetPos, speed, easeType, delegate()
                {
                    // 到達判定
                    if (finishType == FinishType.REACHING) {
                        isFinished = true;
                    }
                });
                waitStart = -1;
            }
        }

        //! 終了通知
        public override void Dispose()
        {
            SkillActorView _view = skillActor.view as SkillActorView;
            _view.RemoveEffect(effectPath);

            if (skillActor != null)
            {
                battleModel.RemoveSkill(skillActor.ActorId);
            }
        }

        // ターゲットの座標を返す
        private Vector3 GetTargetPos()
        {
            // isTarget uses the preset targetPosition without a search; an empty search returns
            // the world origin.
            if (isTarget) {
                return targetPosition;
            }

            List<Actor> _targetList = GetTarget(ownerActor.ActorId, targetType, targetCount, targetSort);

            if (_targetList.Count <= 0) {
                return Vector3.zero;
            }

            // Only the first actor the model returns is used.
            Vector3 targetPos = _targetList[0].controller.Position;

            return targetPos;
        }
    }
}
