/*
 * Decides what a boss-battle character does on each tick and returns the result as commands for
 * BattleLogicManager's queue. It updates skill and attack charges, keeps the model's skill-enable
 * flag in step with IsActionSkillEnablePoint, and posts a skill-creation notification for
 * enemy-side characters. When the attack charge is full it picks a normal attack on targets in
 * range, or else on the nearest one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// ボスバトル用キャラクターAI
	/// </summary>
	public class BossBattleCharacterAI : CharacterAI
	{
		/// <summary>
		/// キャラAI初期化
		/// </summary>
		/// <param name="_model">Model.</param>
		/// <param name="charaModel">Character base model.</param>
		public BossBattleCharacterAI( BattleModel _model, CharacterBaseModel charaModel ) : base( _model, charaModel )
		{
			actorId = charaModel.actorId;
			model = (CharacterBaseModel)charaModel;
		}
		
		/// <summary>
		/// キャラAI終了処理
		/// </summary>
		~BossBattleCharacterAI()
		{
			model = null;
		}

		/// <summary>
		/// ウェーブ毎の処理
		/// </summary>
		/// <returns>コマンドリスト</returns>
		public override List<BattleCommand> RunBattleWaveMain()
		{
			List<BattleCommand> result = new List<BattleCommand>();

			// 死んでたら何もしない
			if (model.IsDefeat()) {
				return result;
			}

			float deltaTime = GetTime();

			// アクションが可能な状態でない場合は、何もしない
			if (!model.IsEnableAction()) {
				return result;
			}

			List<Actor> targets = null;

			//敵が全滅していたら何もしない_モデル	
			if (battleModel.IsDefeatParty( CharacterConst.PartyType.ENEMY) ) {
				// When the enemy party is wiped out, the skill flag is switched off and the method
				// returns before any charge is updated.
				if (model.IsActionSkillEnable) {
					model.IsActionSkillEnable = false;
				}
				return result;
			}

			bool before = model.IsActionSkillEnable;
			bool now = IsActionSkillEnablePoint();

			// The model's flag is written only when its value changes.
			if (before != now) {
				model.IsActionSkillEnable = now;
			}

			model.SkillGuageActive(IsActionSkillGuageEnable());

			// スキルのチャージ計算
			UpdateSkillCharge(result, deltaTime);

			// 行動のチャージ計
			UpdateActionCharge(result, deltaTime);

			switch (model.currentState) {
			case CharacterConst.CharacterState.DAMAGE:
			case CharacterConst.CharacterState.IDLE:
			case CharacterConst.CharacterState.CHARGE:
			{
				// Only ENEMY-side characters post "GlobalNotifySkillCreate", with the actor id and
				// the action skill as arguments. They do so only while the skill point is full and
				// the flag is set.
				if (model.partyType == CharacterConst.PartyType.ENEMY && model.IsActionSkillPointFull() && model.IsActionSkillEnable) {
					Skill skill = model.info.GetActionSkill();
					object[] args = {actorId,skill};
					Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifySkillCreate", args);
				}

				// 通常攻撃
				if (model.IsAttackFullCharge()) { 
					// Targets in range are preferred, and the single nearest target is the
					// fallback. With no target at all, no attack is chosen and only the charge
					// commands are returned.
					targets = GetRangeTargets();
					if(targets.Count<=0)
					{//取得できなかったら
						Actor target = GetNearTargets();
						if(target!=null)
						{//もっとも近しいUnitをあてるん
							targets.Add(target);
						}
					}
					if (targets.Count > 0) {
						SelectAction (targets, result);
						break;
					}
				}
				break;
			}

			// In any other state, the charge commands already gathered above are still returned.
			default:
				return result;
			}

			return result;
		}

		/// <summary>
		/// スキルを実行できるか判定
		/// </summary>
		/// <returns><c>true</c> if this instance is action skill enable point; otherwise, <c>false</c>.</returns>
		public override bool IsActionSkillEnablePoint() {

			// スキルを発動できる状況か
			if( model.currentState == CharacterConst.CharacterState.WAVE
			 || model.currentState == CharacterConst.CharacterState.MOVE
			 || model.MaxSkillPoint != model.skillPoint ) {
				return false;
			}
			
			// スキルを持っているか
			Skill skill = model.info.GetActionSkill();
			// The skill point must equal MaxSkillPoint exactly, as checked above. A skill with
			// skillId 0 or a null param counts as no skill at all.
			if( skill == null || skill.param == null || skill.skillId == 0 || ! model.IsEnableSkill() ) {
				return false;
			}

			return true;
		}
	}
}
