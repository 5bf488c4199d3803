/*
 * Decides on each call which battle commands a connect-battle character issues. It returns early
 * when the character is defeated or cannot act, or when the enemy party is gone; otherwise it
 * syncs the action-skill flag with the skill points and updates charging. Then, in the idle,
 * charge or damage state with a full attack charge, it takes targets in range or else the nearest
 * one and passes them to SelectAction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace Saga
{
	//-------------------------------------
	// コネクトAI
	//-------------------------------------
	public class ConnectCharacterAI : CharacterAI
	{
		public ConnectCharacterAI(BattleModel _model, CharacterBaseModel _charaModel) : base(_model , _charaModel){}
		~ConnectCharacterAI(){ model = null; }

		//------------------------------------------------------
		// AIで判断してコマンドの生成
		//------------------------------------------------------
		public override List<BattleCommand> RunBattleWaveMain()
		{
			//コマンド生成
			List<BattleCommand>  commandList = new List<BattleCommand>();

			//敗北してたら戦闘出来ない
			if( model.IsDefeat() == true )
                return commandList;

            //現在の時間を取得
            float factTime = GetTime();

			//UBAの判定
			if( model.IsEnableAction() == false ) return commandList;

			//対象が全滅していたらスキルアクションを待機する
			if( battleModel.IsDefeatParty( CharacterConst.PartyType.ENEMY ) == true )
			{
				// With no enemies left, a pending action skill is switched off and no commands are
				// issued.
				if ( model.IsActionSkillEnable == true )
				{
					model.IsActionSkillEnable = false;
				}
				return commandList;
			}

			//スキル
			bool isActionSkill = model.IsActionSkillEnable;
			bool isActionSkillPoint = IsActionSkillEnablePoint();
			if ( isActionSkill != isActionSkillPoint )
			{
				// Written only when it differs, so after this step the flag matches
				// IsActionSkillEnablePoint.
				model.IsActionSkillEnable = isActionSkillPoint;
			}

			model.SkillGuageActive( IsActionSkillGuageEnable() );

			//チャージ
			UpdateSkillCharge( commandList, factTime );
			UpdateActionCharge( commandList, factTime );

			//攻撃対象
			List<Actor> targetList = null;



			switch( model.currentState )
			{
				case CharacterConst.CharacterState.IDLE:	//待機
				case CharacterConst.CharacterState.CHARGE:		//チャージ中
				case CharacterConst.CharacterState.DAMAGE:		//ダメージ
					{
						//攻撃対象の選定
						if( model.IsAttackFullCharge() == true )
						{
							//範囲内対象者
							targetList = GetRangeTargets();
							// An empty range list falls back to the single nearest target, if
							// there is one.
							if ( targetList.Count <= 0 ){
								//最寄りの対象者
								Actor near = this.GetNearTargets();
								if ( near != null ) targetList.Add( near );
							}

							if( targetList.Count > 0 )
							{
								//AI選択
								SelectAction( targetList , commandList );
							}
						}
					}
					break;


				//処理をしないステート
				case CharacterConst.CharacterState.NONE:			//準備前
				case CharacterConst.CharacterState.MOVE:			//移動中
				case CharacterConst.CharacterState.ATTACK:		//アタック中
				case CharacterConst.CharacterState.SKILL:			//スキル発動中
				case CharacterConst.CharacterState.DAMAGE_HEAVY:	//重ダメージ
				case CharacterConst.CharacterState.DEFEAT:		//死亡状態
				case CharacterConst.CharacterState.WIN:			//勝利パーティー生き残り
				default: return commandList;
			}

			return commandList;
		}

		//------------------------------------------------------
		//	奥義スキルの使用確認
		//------------------------------------------------------
		public override bool IsActionSkillEnablePoint()
		{
			//フルチャージの場合のみ
			if ( model.MaxSkillPoint == model.skillPoint )
			{
				Skill skill = model.info.GetActionSkill();
				// True only at full skill points, with an action skill that has params and a
				// non-zero id, while skills are usable.
				if ( skill != null && skill.param != null && skill.skillId != 0 && model.IsEnableSkill() )
				{
					return true;
				}
			}
			return false;
		}


	}
}
