/*
 * Shows a visual effect as a skill step. Init either attaches the effect to the caster's view at a
 * chosen anchor or takes it from the shared EffectManager at a world position. It then sets the
 * layer and turns the effect's child camera on or off. IsFinished waits for both the base timing
 * and the effect's own EffectCore flags, and Cancel hides the effect. SetPosition and EnableCamera
 * are read by Init, so they take effect only when called before it.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------------------------
/// <summary>
/// エフェクトデータ
/// </summary>
//--------------------------------------------------------------------------
namespace Saga
{
	[System.Serializable]
	public class SkillSeqEffect : SkillSequence
	{
		/// <summary>
		/// Stored as integers. WORLD is pinned to 6, so 5 is unused and later members follow from
		/// 7; inserting a member would renumber those after it.
		/// </summary>
		public enum ParentType
		{
			CHARA_ROOT,
			CHARA_EMITTER,
			CHARA_HIPS,
			CHARA_PATH,
			SKILL_ACTOR_ROOT,
			WORLD = 6,
			TARGET_ROOT,
			ULTIMATE_1,
			CHARA_HEAD,
			CHARA_BODY,
			CHARA_HEAD_HIPS,
			CHARA_FACE_HIPS,
			CHARA_ROOT_HIPS,
			CHARA_EMITTER_HIPS,
			CHARA_BODY_HIPS,
		};
		public ParentType					type								= ParentType.CHARA_ROOT;

		public string						effectPath							= string.Empty;
		[HideInInspector]
		public GameObject					effect								= null;
		public string						bonePath							= string.Empty;
		public Vector3						addPosition							= Vector3.zero;

		/// <summary>
		/// World position used by SKILL_ACTOR_ROOT, WORLD and TARGET_ROOT; set through SetPosition.
		/// </summary>
		private Vector3						position							= Vector3.zero;

		public int							targetSequenceId 					= -1;
		
		/// <summary>
		/// Whether the effect's child camera is active; ULTIMATE_1 can switch it off during Init.
		/// </summary>
		bool								isEnableCamra						= true;

		/// <summary>
		/// エフェクトのカメラの有効無効設定
		/// </summary>
		public bool EnableCamera
		{
			set
			{
				isEnableCamra = value;
			}

			get
			{
				return isEnableCamra;
			}
		}

		/// <summary>
		/// 座標を直接指定する場合
		/// ※ワールド座標で指定する
		/// </summary>
		/// <param name="_pos"></param>
		public void SetPosition( Vector3 _pos )
		{
			position = _pos;
		}

		/// <summary>
		/// _base must be a SkillSeqEffect. Empty paths in the source leave this step's paths as
		/// they were, and the live effect and camera flag are not copied.
		/// </summary>
		public override void Copy(SkillSequence _base)
		{
			base.Copy(_base);
			SkillSeqEffect seqEffect = (SkillSeqEffect)_base;
			if (!string.IsNullOrEmpty(seqEffect.effectPath))
			{
				effectPath = string.Copy(seqEffect.effectPath);
			}
			if (!string.IsNullOrEmpty(seqEffect.bonePath))
			{
				bonePath = string.Copy(seqEffect.bonePath);
			}
			addPosition	= new Vector3(seqEffect.addPosition.x, seqEffect.addPosition.y, seqEffect.addPosition.z);
			type							= seqEffect.type;
			position						= new Vector3(seqEffect.position.x, seqEffect.position.y, seqEffect.position.z);
			targetSequenceId				= seqEffect.targetSequenceId;
		}

		public override string GetEffectPath()
		{
			return effectPath;
		}

		/// <summary>
		/// Only deactivates the effect; the object is kept.
		/// </summary>
		public override void Cancel()
		{
			if (effect != null)
			{
				effect.SetActive(false);
			}
		}

		public override void Init(List<BattleCommand> _commandList)
		{
			// No path means no effect: effect stays null and IsFinished falls back to base timing.
			if (string.IsNullOrEmpty(effectPath))
			{
				return ;
			}

			string resPath = effectPath;			// リソースのパスと、キャラクターにつけるエフェクト名は違う場合がある
			CharacterBaseView view = ownerActor.view as CharacterBaseView;
			switch (type)
			{
				case ParentType.CHARA_ROOT:				effect = view.ShowEffect(CharacterConst.EffectType.ROOT,         resPath, addPosition);    break;
				case ParentType.CHARA_EMITTER:			effect = view.ShowEffect(CharacterConst.EffectType.EMITTER,      resPath, addPosition);    break;
				case ParentType.CHARA_HIPS:				effect = view.ShowEffect(CharacterConst.EffectType.HIPS,         resPath, addPosition);    break;
				// Only CHARA_PATH uses bonePath, to attach to a named bone.
				case ParentType.CHARA_PATH:				effect = view.ShowEffect(CharacterConst.EffectType.BONE,         resPath, addPosition, bonePath);    break;
				case ParentType.CHARA_HEAD:				effect = view.ShowEffect(CharacterConst.EffectType.HEAD,         resPath, addPosition);    break;
				case ParentType.CHARA_BODY:				effect = view.ShowEffect(CharacterConst.EffectType.BODY,         resPath, addPosition);    break;
				case ParentType.CHARA_HEAD_HIPS:		effect = view.ShowEffect(CharacterConst.EffectType.HEAD_HIPS,    resPath, addPosition);    break;
				case ParentType.CHARA_FACE_HIPS:		effect = view.ShowEffect(CharacterConst.EffectType.FACE_HIPS,    resPath, addPosition);    break;
				case ParentType.CHARA_ROOT_HIPS:		effect = view.ShowEffect(CharacterConst.EffectType.ROOT_HIPS,    resPath, addPosition);    break;
				case ParentType.CHARA_EMITTER_HIPS:		effect = view.ShowEffect(CharacterConst.EffectType.EMITTER_HIPS, resPath, addPosition);    break;
				case ParentType.CHARA_BODY_HIPS:		effect = view.ShowEffect(CharacterConst.EffectType.BODY_HIPS,    resPath, addPosition);    break;
				case ParentType.SKILL_ACTOR_ROOT:		
				case ParentType.WORLD:					
				case ParentType.TARGET_ROOT:
														// Placed at position + addPosition and turned about
														// the vertical axis only, facing along the line from
														// the caster to the effect.
														effect = Singleton<EffectManager>.Instance.Get(resPath);
														if (effect != null)
														{
															effect.transform.position = position + addPosition;
															Vector3 angle = Quaternion.LookRotation(effect.transform.position - ownerActor.controller.Position).eulerAngles;
															angle.x = 0;
															angle.z = 0;
															effect.transform.rotation = Quaternion.Euler(angle);
														}															break;
				case ParentType.ULTIMATE_1:
					CharacterBaseModel ownerModel = ownerActor.model as CharacterBaseModel;
					// Centres of the caster's party and of the opposing party.
					Vector3 average  = this.battleModel.partyManager.GetPartyUnitAverage(ownerModel.partyType);
					Vector3 target   = this.battleModel.partyManager.GetPartyUnitAverage(CharacterConst.GetTargetType(ownerModel.partyType));

					effect = Singleton<EffectManager>.Instance.Get(resPath);
					if (effect != null)
					{
						// Placed at the opposing party's centre plus the offset.
						effect.transform.position = target + addPosition;

						// In battle 6, an ultimate cast by an actor outside the player party runs
						// with its child camera off.
						if (battleModel.BattleId == 6 &&
							!battleModel.partyManager.playerParty.Contains(ownerActor))
						{
							isEnableCamra = false;
						}
					}

					// Rotation is set only when the effect has loaded.
					if (effect != null)
					{
						// Unlike the world types, this keeps full 3D facing from the caster's
						// party centre toward the opposing one, and reports the effect to the
						// battle model.
						Vector3 angle2    = Quaternion.LookRotation(target - average).eulerAngles;
						effect.transform.rotation = Quaternion.Euler(angle2);
						this.battleModel.NotifyExecuteUltimateburst(resPath, effect.transform.position, effect.transform.rotation);
					}
					break;
			};

			if (effect != null)
			{
				effect.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
				Camera cam = null;
				if (effect != null)
				{
					// Passing true includes inactive children, so a camera disabled in the prefab
					// is still found.
					cam = effect.GetComponentInChildren<Camera>(true);
					if (cam != null)
					{
						cam.gameObject.SetActive(isEnableCamra);
					}
				}
			}
		}
		/// <summary>
		/// With a live effect, both the base timing and an EffectCore finish or lifetime flag are
		/// required.
		/// </summary>
		public override bool IsFinished(float _totalDelta)
		{
			if (effect != null)
			{
				EffectCore effectCore = effect.GetComponent<EffectCore>();
				if (base.IsFinished(_totalDelta))
				{
					if (effectCore.isFinish || effectCore.isLifetimeDesable)
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				return base.IsFinished(_totalDelta);
			}
		}
		public override void Run(List<BattleCommand> _commandList)
		{
			base.Run(_commandList);
		}
		public override void Dispose()
		{
		}
	}
}
