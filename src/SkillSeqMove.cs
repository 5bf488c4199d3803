/*
 * Moves the caster's view during a skill step. Each Run call either snaps the caster onto the
 * first target found, offset by addPosition and facing that target, or returns it to a stored
 * start position and rotation. Cancel also restores the start pose and tells the model the move
 * skill ended. The start pose comes only from SetStartPosition and SetStartRotation and is not
 * copied by Copy.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Saga
{
	[System.Serializable]
	public class SkillSeqMove : SkillSequence
	{
		public enum MoveType
		{
			/// <summary>
			/// TARGET starts at 1, so 0 is not a member.
			/// </summary>
			TARGET											= 1,
			RETURN_CHARA,
		};
		public MoveType							moveType								= MoveType.TARGET;
		public BattleConst.Target				targetType								= BattleConst.Target.ENEMY;
		public BattleConst.TargetSort			targetSort								= BattleConst.TargetSort.SORT_ASC;
		public Vector3							addPosition								= Vector3.zero;

		private Vector3							startPosition							= Vector3.zero;
		private Quaternion						startRotation							= new Quaternion();

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ターゲットとして設定されたキャラクター浮上時の地面の位置
		/// </summary>
		public void SetStartPosition(Vector3 position)
		{
			startPosition = position;
		}

		public void SetStartRotation(Quaternion rotation)
		{
			startRotation = rotation;
		}

		/// <summary>
		/// _base must be a SkillSeqMove; the start pose is left as it was.
		/// </summary>
		public override void Copy(SkillSequence _base)
		{
			base.Copy(_base);
			SkillSeqMove move = (SkillSeqMove)_base;
			moveType										= move.moveType;
			targetType										= move.targetType;
			targetSort										= move.targetSort;
			addPosition										= new Vector3(move.addPosition.x, move.addPosition.y, move.addPosition.z);
		}
		public override void Cancel()
		{
			// Cancel always restores the start pose, whichever move type is set.
			Vector3 pos							= startPosition;
			CharacterBaseView view				= ownerActor.view as CharacterBaseView;
			view.NotifyUpdatePosition(pos + addPosition);
			view.transform.localRotation		= startRotation;

			// スキル終了時の処理
			CharacterBaseModel model			= ownerActor.model as CharacterBaseModel;
			model.MoveSkillCancel();
		}
		public override void Init(List<BattleCommand> _commandList)
		{
		}
		public override bool IsFinished(float _totalDelta)
		{
			return base.IsFinished(_totalDelta);
		}
		public override void Run(List<BattleCommand> _commands)
		{
			base.Run(_commands);

			CharacterBaseView view = ownerActor.view as CharacterBaseView;

			Vector3 pos;

			switch (moveType)
			{
				case MoveType.TARGET:
					{
						// Searched again on every Run, so the caster follows the target; with no
						// target the view stays where it is.
						List<Actor> actors = GetTarget(ownerActor.ActorId, targetType, BattleConst.TargetCount.MAX_1, targetSort);
						if (actors.Count >= 1)
						{
							CharacterBaseController character = actors[0].controller as CharacterBaseController;
							pos = character.Position;
							view.NotifyUpdatePosition(pos + addPosition);
							view.NotifyLookAt(pos);
						}
					}
					break;
				case MoveType.RETURN_CHARA:
					pos = startPosition;
					view.NotifyUpdatePosition(pos + addPosition);
					// Rotation is restored directly on the view transform, while position goes
					// through NotifyUpdatePosition.
					view.transform.localRotation = startRotation;
					break;
			}
		}
		public override void Dispose()
		{
		}
	}
}
