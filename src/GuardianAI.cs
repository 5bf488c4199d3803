/*
 * Generates commands for a guardian in a connect battle. Each call passes the defeat, action and
 * battle-type checks, syncs the action-skill flag, updates charging, and posts a skill-creation
 * notification when the action skill is full and enabled. On a full attack charge it draws a
 * target player and sends that player's targets to SelectAction. targetPlayerId is shared by the
 * lottery, the target lookup and GetCurrentTargetPlayerId.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Saga
{
	//-------------------------------------
	// AI
	//-------------------------------------
	public class GuardianAI : CharacterAI
	{
		/// <summary>
		/// 0 means no player chosen yet; GetTargetPlayerId seeds it with the id from
		/// GameManager.GetPlayer() before the lottery.
		/// </summary>
		private int targetPlayerId;

		public GuardianAI(BattleModel _model, CharacterBaseModel _charaModel) : base(_model , _charaModel){}
		~GuardianAI(){ model = null; }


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

			//コネクトバトルの型にキャストできない場合リターン
			ConnectBattleModel bm = battleModel as ConnectBattleModel;
			// Outside a ConnectBattleModel no commands are produced at all.
			if( bm == null ) return commandList;


			//スキル
			bool isActionSkill = model.IsActionSkillEnable;
			bool isActionSkillPoint = IsActionSkillEnablePoint();
			if ( isActionSkill != isActionSkillPoint )
			{
				model.IsActionSkillEnable = isActionSkillPoint;
			}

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
						//自動のスキル発動
						if ( model.IsActionSkillPointFull() && model.IsActionSkillEnable == true )
						{
							Skill skill = model.info.GetActionSkill();
							object[] dictionary = { this.actorId, skill };
							// Posted on every call where both conditions hold, with the actor id
							// and skill as the payload array.
							Singleton<NotificationCenter>.Instance.PostNotification( "GlobalNotifySkillCreate", dictionary );
						}

						//攻撃対象の選定
						if( model.IsAttackFullCharge() == true )
						{
							//対象プレイヤーのロッテリー
							targetPlayerId = GetTargetPlayerId();

							//対象者数
							targetList = GetTargets();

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

		
		//自分の対象プレイヤーを取得（存在するプレイヤーから抽選）
		private int GetTargetPlayerId()
		{
			//ターゲットプレイヤーIDの初期化
			if( targetPlayerId == 0 ) targetPlayerId = GameManager.GetPlayer().playerId;

			//コネクトバトルの取得
			ConnectBattleModel bm = battleModel as ConnectBattleModel;
			if( bm == null ) return targetPlayerId;

			//存在するプレイヤーからIDを抽選で返す
			return bm.LotteryTargetPlayer( targetPlayerId );
		}
		
		//対象者リストを取得
		private List<Actor> GetTargets()
		{
			//コネクトバトルではないと取得できない
			ConnectBattleModel bm = battleModel as ConnectBattleModel;
			if( bm == null ) return new List<Actor>();
			
			//混乱していたら
			if( model.IsConfusion() == true )
			{
				// A confused guardian targets only itself.
				Actor self = battleModel.FindActor( actorId );
				return new List<Actor>(){ self };
			}
			
			//魅了されていたら
			if( model.IsCharm() == true )
			{
				//対象者を取得
				List<Actor> targetList = battleModel.GetTargets( actorId, model.partyType, BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount.MAX_1 );

				//対象が2体以上いる場合
				if( targetList.Count >= 2 )
				{
					//自信の位置を除外
					Actor self = battleModel.FindActor( actorId );
					// A charmed guardian picks through battleModel.GetTargets with its own party
					// type and drops itself when at least two are found; a single result is
					// returned as is.
					targetList.Remove( self );
				}
				
				return targetList;
			}
			
			//指定したプレイヤーの対象者を取得
			return bm.GetTargetsInPlayer( targetPlayerId , actorId ,  BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount.MAX_1 );
		}
		
		//対象プレイヤーのID取得
		public int GetCurrentTargetPlayerId()
		{
			//ターゲットプレイヤーIDの初期化
			if( targetPlayerId == 0 ) return GameManager.GetPlayer().playerId;
			return targetPlayerId;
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
				if ( skill != null && skill.param != null && skill.skillId != 0 && model.IsEnableSkill() )
				{
					return true;
				}
			}
			return false;
		}
	}
}
