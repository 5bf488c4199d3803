/*
 * Holds the battle formulas: charge times from agility, accumulation of heavy-hit stagger, skill
 * points gained from damage, critical and hit rolls, and the damage value. Damage ties these
 * together. It rolls the hit, calls GetDamage, applies drain, counter, barrier and mirror effects,
 * and updates skill points and stagger. It returns BattleCommands for the queue and runs some of
 * them at once on the defender's controller. Random parts come from BattleRandom, so repeated
 * calls can differ.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// キャラクターのステータスに関わる計算
	/// </summary>
	public class CalculateCharacterBase
	{
		/// <summary>
		/// 通常攻撃可能チャージ時間 
		/// </summary>
		/// <returns>The chage time.</returns>
		/// <param name="_m">Model.</param>
		public static float AttackChageTime(CharacterBaseModel _m)
		{
			// The result is 0.03*((agi+7500)/agi) + agi^-0.02 + 1.8 + a random extra. For example,
			// agility 100 gives 0.03*76 = 2.28, plus about 0.912, plus 1.8, which is about 4.99
			// before the random part. Higher agility shrinks the first term toward 0.03.
			float ATTACK_COEFFICIENT = 0.03f;
			float ATTACK_FIXED_VALUE = 7500;
			float ATTACK_AGILITY = -0.02f;
			float ATTACK_FIXED_TIME = 1.8f;

			float agi = _m.AffectAgility ();
			// Agility of 0 or below is treated as 1, which keeps the division defined. Agility 1
			// gives about 0.03*7501 + 1 + 1.8, or roughly 227.8.
			if (agi <= 0) {
				agi = 1;
			}
			return ATTACK_COEFFICIENT * ((agi + ATTACK_FIXED_VALUE) / agi) + (float)Math.Pow (agi, ATTACK_AGILITY) + ATTACK_FIXED_TIME + BattleRandom.Next(0.0f, 0.3f);
		}

		/// <summary>
		/// スキル発動可能チャージ時間
		/// </summary>
		/// <returns>The chage time.</returns>
		/// <param name="_m">Model.</param>
		public static float SkillChageTime(CharacterBaseModel _m)
		{
			float SKILL_COEFFICIENT = 4.0f;
			float SKILL_FIXED_VALUE = 700.0f;
			float SKILL_FIXED_TIME = 17.0f;
			int agi = _m.AffectAgility ();
			if (agi <= 0) {
				agi = 1;
			}
			// For example, agility 100 gives 4*800/100 + 17 = 49. As agility grows the result
			// approaches 4 + 17 = 21, and agility 1 gives 4*701 + 17 = 2821.
			return SKILL_COEFFICIENT * (agi + SKILL_FIXED_VALUE) / agi + SKILL_FIXED_TIME;
		}

		/// <summary>
		/// ダメージアニメーション可能判定
		/// </summary>
		/// <returns><c>true</c>, if damage animation was ised, <c>false</c> otherwise.</returns>
		/// <param name="_defensive">Defensive.</param>
		/// <param name="_damage">Damage.</param>
		public static bool IsDamageAnimation(CharacterBaseModel _defensive, int _damage)
		{
			bool ret = false;

			// Damage builds up on the defender across hits, and this method changes the model.
			// When the total reaches Heavy the stagger fires and the counter resets. For example,
			// with Heavy 100, hits of 60 and then 50 return false and then true, leaving
			// heavyPoint at 0.
			_defensive.heavyPoint += _damage;
			if (_defensive.Heavy <= _defensive.heavyPoint) {
				ret = true;
				_defensive.heavyPoint = 0;
			}

			return ret;
		}

		/// <summary>
		/// 敵を倒すとスキルポイント増加値取得
		/// </summary>
		/// <returns>The defeat skill bonus.</returns>
		public static float GetDefeatBonus()
		{
			return 30;
		}

		/// <summary>
		/// ダメージ時に増加するスキルポイント計算結果取得
		/// </summary>
		/// <returns>The damage skill point base.</returns>
		/// <param name="_defParam">Def parameter.</param>
		/// <param name="_damage">Damage.</param>
		public static float GetDamageSkillPointBase(CharacterParameter _defParam, int _damage)
		{
			float add = 0.75f;
			float hp = _defParam.hp;
			if (hp <= 0) {
				return 0;
			}
			// The result is damage as a share of the hp parameter, divided by 0.75, in percent.
			// For example, 300 damage against 1000 hp gives 0.3/0.75*100 = 40. An hp of 0 or below
			// gives 0.
			return ((_damage / hp) / add) * 100f;
		}
		
		/// <summary>
		/// クリティカル判定
		/// </summary>
		/// <param name="_model">_model.</param>
		public static bool IsCritical(CharacterBaseModel _model, int _ratio = 0)
		{
			int critical = _model.Critical;

			float CRITICAL_BORDER_VALUE = 150;
			float CRITICAL_MAX_RATE = 50;

			// The int critical is divided by a float, so this is not integer division. For
			// example, critical 150 gives 150/300*50 = 25, critical 0 gives 0, and large values
			// approach 50 without reaching it.
			float criticalRate = (critical / (critical + CRITICAL_BORDER_VALUE)) * CRITICAL_MAX_RATE;
			return (criticalRate > BattleRandom.Next(0, 100));
		}
		
		/// <summary>
		/// 命中判定
		/// </summary>
		/// <returns>The hit.</returns>
		/// <param name="_atkParam">Atk parameter.</param>
		/// <param name="_defParam">Def parameter.</param>
		/// <param name="_isCritical">クリティカル判定か</param>
		/// <param name="_isBlinded">油断状態になっているか</param>
		public static bool IsHit(CharacterParameter _atkParam, CharacterParameter _defParam, bool _isCritical = false, bool _isBlinded = false)
		{
			float HIT_COEFFICIENT = 49.0f;
			float HIT_FIXED_VALUE = 39.0f;
			float HIT_MAX = 95.0f; // Hit最大

			// A critical sets a floor of 51. The formula alone is 49*(hit/dodge)+39, so the floor
			// matters only when hit/dodge is below about 0.245.
			float bonusRate = _isCritical ? 51 : 0;
			int defDodge = _defParam.dodge;
			if (defDodge <= 0) {
				defDodge = 1;
			}

			float rate = System.Math.Max (bonusRate, HIT_COEFFICIENT * (_atkParam.hit / (float)defDodge) + HIT_FIXED_VALUE);
			// For example, hit 100 and dodge 100 give 88, while hit 200 and dodge 100 give 137,
			// which is capped to 95. A blinded attacker's rate is cut to 30% and truncated, so 88
			// becomes 26.
			rate = System.Math.Min (rate, HIT_MAX);
			if (_isBlinded) {
				rate = (int)(rate * 0.3f);
			}
			return rate > BattleRandom.Next (0.0f, 100.0f);
		}

		/// <summary>
		/// 耐性属性が一致しているか判定
		/// </summary>
		/// <returns><c>true</c>, if attack type match was ised, <c>false</c> otherwise.</returns>
		/// <param name="_attackType1">Attack type1.</param>
		/// <param name="_attackType2">Attack type2.</param>
		/// <param name="_element">Element.</param>
		private static bool isAttackTypeMatch(BattleConst.AttackType _attackType1, BattleConst.AttackType _attackType2, BattleConst.Element _element)
		{
			// The first branch matches an equal type or ALL. For types ordered after AVERAGE, the
			// distance from ALL is read as an element, so a type whose int is ALL's int plus 2
			// matches element 2.
			if (_attackType1 <= BattleConst.AttackType.AVERAGE) {
				if (_attackType1 == _attackType2 || _attackType1 == BattleConst.AttackType.ALL){
					return true;
				}
				
			}
			else {
				if (_attackType1.ToInt() - BattleConst.AttackType.ALL.ToInt() == _element.ToInt()){
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// ダメージ値取得
		/// </summary>
		/// <returns>The damage.</returns>
		public static int GetDamage(CharacterBaseModel _attacker, CharacterBaseModel _defensive, AttackInformation _atkInfo, ref BattleConst.Bonus _bonus)
		{
			// When the attack carries its own parameter, it is used instead of the attacker's
			// current parameters.
			CharacterParameter def 		=  _defensive.AffectParameter();
			CharacterParameter atkParam =  _atkInfo.parameter != null ? _atkInfo.parameter :
											_attacker.AffectParameter();

			float BASE_ATTACK = 2200;
			float ATTACK_COEFFICIENT_1 = 1300;
			float ATTACK_COEFFICIENT_2 = 1100;
			float ATTACK_COEFFICIENT_3 = 1800;

			float randomeRange = BattleRandom.Next (0.9f, 1.1f);
			float criticalRate = _atkInfo.IsCritical ? 1.3f : 1.0f;

			float attackValue = 0;		//攻撃値
			float defenceValue = 0;		//防御値
			// An attack type not listed leaves attack at 0 and defence at 1 after the check below,
			// which makes the damage 0.
			switch (_atkInfo.attackType)
			{
			case BattleConst.AttackType.PHYSICAL:
				{
					attackValue = atkParam.physicalAttack;
					defenceValue = def.physicalDefense;
					break;
				}
			case BattleConst.AttackType.MAGIC:
				{
					attackValue = atkParam.magicAttack;
					defenceValue = def.magicDefense;
					break;
				}
			case BattleConst.AttackType.PHYSICAL_MAGIC:
				{
					attackValue = atkParam.physicalAttack;
					defenceValue = def.magicDefense;
					break;				
				}
			case BattleConst.AttackType.MAGIC_PHYSICAL:
				{
					attackValue = atkParam.magicAttack;
					defenceValue = def.physicalDefense;
					break;
				}
			case BattleConst.AttackType.AVERAGE:
				{
					attackValue = (atkParam.physicalAttack + atkParam.magicAttack) / 2;
					defenceValue = (def.physicalDefense + def.magicDefense) / 2;
					break;	
				}
			}
			if (defenceValue <= 0) {
				defenceValue = 1; //エラーにならないように・・・
			}
			// For example, attack 1000, defence 500, no critical and a random factor of 1.0 give
			// (1000/3200)*1300*2 = 812.5, plus (1000/2100)*1800 ≈ 857.1, for about 1669.6. The
			// random factor comes from BattleRandom.Next(0.9, 1.1), and a critical multiplies the
			// result by 1.3.
			float damage = ((((attackValue / (attackValue + BASE_ATTACK)) * ATTACK_COEFFICIENT_1 * (attackValue / defenceValue)) + (attackValue / (attackValue + ATTACK_COEFFICIENT_2)) * ATTACK_COEFFICIENT_3) * randomeRange * criticalRate);

			if (_atkInfo.IsCritical) {
				_bonus |= BattleConst.Bonus.CRITICAL;
			}

			int atr = _defensive.GetRevisionAttr (_atkInfo.element);
			if (atr < 0) {
				_bonus |= BattleConst.Bonus.ELEMENT_WEAK;
			} else if (atr > 0) {
				_bonus |= BattleConst.Bonus.ELEMENT_STRONG;
			}

			// atr is a percentage, and a negative value means weakness. For example, atr -20 gives
			// a factor of 1.2, and atr 50 halves the damage.
			float revision = 1 - atr / 100f;
			damage *= revision;

			Ailment break_ = _defensive.GetAilment (SkillConst.StatusAliment.BREAK);
			if (break_ != null) {
				// BREAK scales the damage to value percent and truncates it; a value of 150 gives
				// 1.5 times the damage.
				damage = (int)(damage * (break_.value/100f));
			}

			Ailment shield = _defensive.GetShields ();
			if (shield != null && isAttackTypeMatch (shield.attackType, _atkInfo.attackType, _atkInfo.element)) {
				// A shield whose type matches cuts the damage by value percent; a value of 30
				// leaves 70%.
				damage = (int)(damage * ((100f - shield.value) / 100f));
			}

			// 種族キラー判定
			int damagePerOpp = _attacker.IsKiller (_defensive.info.race);
			if (_atkInfo.raceType == _defensive.info.race && _atkInfo.raceRate != 0) {
				damagePerOpp += _atkInfo.raceRate;
			}
			if (damagePerOpp > 0) {
				damage += (int)(damage * damagePerOpp / 100.0f);
				_bonus |= BattleConst.Bonus.DAMAGE_UP;
			}

			// A tutorial interrupt returns its fixed damage before the aviation, invincibility,
			// debug and atkRate steps. Bonus flags already set stay set.
			if (Saga.Tutorials.Tutorial.isAvailable) {
				if (Saga.Tutorials.Tutorial.QuestInterruptTargetId == _defensive.id) {
					int interruptDamage = Saga.Tutorials.Tutorial.QuestInterruptDamage;
					if (interruptDamage != 0) {
						return interruptDamage;
					}
				}
			}

			// 対空判定
			if (_atkInfo.aviationRate != 0) {
				CharacterConst.Aviation avi = _defensive.info.aviation;
				// MOVE_AVIATION and ODIN defenders are treated as GROUND for this match. The rate
				// is added as a percent, and a negative rate lowers the damage and sets
				// DAMAGE_DOWN.
				if (avi == CharacterConst.Aviation.MOVE_AVIATION || avi == CharacterConst.Aviation.ODIN) {
					avi = CharacterConst.Aviation.GROUND;	// ミラクルとか叩き落しちゃう
				}
				if (_atkInfo.aviationType == avi ) {
					damage += (int)(damage * _atkInfo.aviationRate / 100.0f);
					if (_atkInfo.aviationRate > 0) {
						_bonus |= BattleConst.Bonus.DAMAGE_UP;
					}else if(_atkInfo.aviationRate < 0) {
						_bonus |= BattleConst.Bonus.DAMAGE_DOWN;
					}
				}
			}

			// ダメージが入らない状態なら0を返す
			if (_defensive.IsInvincible()) {
				return 0;
			}
			
			// デバックメニューで設定されたダメージ1なら1
			if (QuestBattleSetting.GetDebugDamage1() == 1) {
				return 1;
			}

			// atkRate is the last multiplier; a counter, for example, uses the ailment value
			// divided by 100. The int cast then truncates toward zero.
			damage *= _atkInfo.atkRate;

			return (int)damage;
		}
		
		//ダメージ		================================================================================================================================= ダメージ
		/// <summary>
		/// ダメージ
		/// </summary>
		/// <param name="_defensive">ダメージを受けるキャラクター</param>
		/// <param name="_atkInfo">攻撃情報</param>
		/// <param name="_isBarrie">バリアを通すか</param>
		/// <param name="_bonus">演出内でもダメージ計算を出したいので、中で攻撃種別が設定されたら入れる</param>
		public static List<BattleCommand> Damage(BattleModel _model, Actor _defensiveActor, AttackInformation _atkInfo, bool _isBarrie=true, BattleConst.Bonus _bonus=BattleConst.Bonus.NORMAL)
		{
			List<BattleCommand> commands = new List<BattleCommand>();

			// The method returns an empty command list when the defender is null, is not a
			// CharacterBaseModel, or is already defeated or invincible. It does the same when the
			// attacker's id is not found in the model.
			if (_defensiveActor == null) {
				return commands;
			}

			CharacterBaseModel _defensive = _defensiveActor.model as CharacterBaseModel;
			if (_defensive == null) {
				return commands;
			}

			if(_defensive.IsDefeat() || _defensive.IsInvincible()){	//死んでたら攻撃当たらない
				return commands;
			}

			Actor atkActor = _model.FindActor (_atkInfo.actorId);
			if (atkActor == null) {
				return commands;
			}
			CharacterBaseModel _attacker = atkActor.model as CharacterBaseModel;
			CharacterBaseController defController = _defensiveActor.controller as CharacterBaseController;

			CharacterParameter def 		=  _defensive.AffectParameter();
			CharacterParameter atkParam =  _atkInfo.parameter != null ? _atkInfo.parameter :
											_attacker.AffectParameter();

			// 命中判定
			Ailment blind = _attacker.GetAilment(SkillConst.StatusAliment.BLIND);
			// The hit is rolled only when enableDodge is set, so counters and mirrored hits always
			// land. Blindness on the attacker lowers the chance.
			bool isHit = _atkInfo.enableDodge ? IsHit(atkParam, def, _atkInfo.IsCritical, blind!=null) : true;
			int damage = 0;

			// ミス
			if (!isHit) {
				// A miss shows DODGE on the defender's view right away, or MISS when the attacker
				// is blinded, and returns without commands.
				BattleConst.DamageTextType type = BattleConst.DamageTextType.DODGE;
				if (blind != null) {
					type = BattleConst.DamageTextType.MISS;
				}
				CharacterBaseController baseController_fail = _defensiveActor.controller as CharacterBaseController;
				baseController_fail.view.NotifyShowText(type, string.Empty);
				return commands;
			}

			damage = GetDamage (_attacker, _defensive, _atkInfo, ref _bonus);
			//ここから先はダメージ0でも考慮しないといけない。
			

			if(_isBarrie)
			{//バリア系計算
				// 吸収
				if (_atkInfo.drainRate != 0)
				{
					// Drain heals the attacker by drainRate percent of the damage; for example,
					// 1000 damage at 20 heals 200. The Heal command is only queued, not run here.
					int drainHp = (int)(damage * (_atkInfo.drainRate/100.0f));
					commands.Add (new BattleCommand (_attacker.actorId, "Heal", new List<object> (){ string.Empty, drainHp }));
				}
				// カウンター
				Ailment counterAilment = _defensive.GetAilment(SkillConst.StatusAliment.COUNTER_ATTACK);
				if( counterAilment != null )
				{
					// The defender strikes back with the ailment's element, attack type and value
					// as a percent rate, with dodge off. The recursive call passes false for
					// _isBarrie, so the counter hit triggers no drain, counter or barrier of its
					// own. Its commands come before the main hit's.
					AttackInformation atkInfo_cnt = new AttackInformation();
					atkInfo_cnt.SetActorId( _defensive.actorId );
					atkInfo_cnt.element = counterAilment.element;
					atkInfo_cnt.SetAttackType( counterAilment.attackType );
					atkInfo_cnt.atkRate = counterAilment.value/100.0f;
					atkInfo_cnt.enableDodge = false;
					BattleConst.Bonus inBonus = BattleConst.Bonus.NORMAL;
					inBonus |= BattleConst.Bonus.MIRROR;
					commands.AddRange(Damage( _model, atkActor, atkInfo_cnt, false, inBonus ));
				}
				// バリアー
				StatusAilmentBarrie barrie = _defensive.GetBarrie();
				// A barrier takes part only while barrieHp is above 0 and its type matches the
				// attacker's info.actionType, not the attack's attackType.
				if( barrie != null && barrie.barrieHp > 0.0f && isAttackTypeMatch(barrie.attackType, (BattleConst.AttackType)_attacker.info.actionType, _atkInfo.element) )
					{
						CharacterBaseController barrieController = _defensiveActor.controller as CharacterBaseController;
						// Invalid and absorb barriers swallow the hit. AddDamage records the
						// damage, and a false result makes the barrier be removed, both queued and
						// run locally. The view shows "0" and the method returns. An absorb
						// barrier also heals the defender by the damage.
						if( barrie.IsInvalid() )
						{
							if( ! barrie.AddDamage( damage ) )
							{
								commands.Add (new BattleCommand (_defensive.actorId, "RemoveAilment", new List<object>(){barrie.id}));
								if (defController != null) {
									defController.ExecuteCommand ("RemoveAilment", new List<object>(){barrie.id});
								}
							}
							barrieController.view.NotifyShowText( BattleConst.DamageTextType.NORMAL, "0");
							return commands;
						}
						else if( barrie.IsAbsorb() )
						{
							commands.Add (new BattleCommand (_defensive.actorId, "Heal", new List<object>(){ string.Empty, damage }));
							if( defController != null ) {
								defController.ExecuteCommand ("Heal", new List<object>(){ string.Empty, damage });
							}
							if( ! barrie.AddDamage( damage ) )
							{
								commands.Add (new BattleCommand (_defensive.actorId, "RemoveAilment", new List<object>(){barrie.id}));
								if (defController != null) {
									defController.ExecuteCommand ("RemoveAilment", new List<object>(){barrie.id});
								}
							}
							barrieController.view.NotifyShowText( BattleConst.DamageTextType.NORMAL, "0");
							return commands;
						}
						else if( barrie.IsMirror() )
						{
							if( ! barrie.AddDamage( damage ) )
							{
								commands.Add (new BattleCommand (_defensive.actorId, "RemoveAilment", new List<object>(){barrie.id}));
								if (defController != null) {
									defController.ExecuteCommand ("RemoveAilment", new List<object>(){barrie.id});
								}
							}
							barrieController.view.NotifyShowText( BattleConst.DamageTextType.NORMAL, "0");
							// A mirror also shows "0" but does not return. The damage is capped at
							// the defender's hp parameter, and the two sides are swapped, so the
							// rest of the method damages the original attacker with the MIRROR
							// flag and dodge off.
							if( damage > def.hp ){ damage = def.hp; }
							CharacterBaseModel temp = _attacker; _attacker = _defensive; _defensive = temp;
							Actor tempActor = _defensiveActor; _defensiveActor = atkActor; atkActor = tempActor;
							// Reads the swapped _defensiveActor, so defController now refers to the
							// original attacker.
							defController = _defensiveActor.controller as CharacterBaseController;
							def = _defensive.AffectParameter();
							_bonus |= BattleConst.Bonus.MIRROR;
							_atkInfo.enableDodge = false;
						}
					}
			}



			//HP系計算

			// スキルポイント加算値
			_atkInfo.skillPoint = GetDamageSkillPointBase(def, damage);
			// The skill point is computed from the current defender's parameters.
			_atkInfo.value = damage;

			// ヘヴィ
			if (!_atkInfo.isHeavy) {
				// Unless the attack already forces a heavy hit, the damage builds toward a stagger
				// through IsDamageAnimation. A forced heavy hit resets the counter instead.
				_atkInfo.isHeavy = IsDamageAnimation(_defensive, damage);
			}else {
				_defensive.heavyPoint = 0;
			}

			// エフェクトのパスがない場合、キャラクター種別にあったエフェクトを再生
			if (_atkInfo.effectPath == null || _atkInfo.effectPath.Length <= 0) {
				// With no effect path, the effect is chosen from the attacker's formation type:
				// FRONT, MAGIC, or any other type.
				if (_attacker.info.type == CharacterConst.FormationType.FRONT) {
					_atkInfo.SetEffect("Additional/Effects/Battle/Common/Prefab/EF_Battle_0000");
				}
				else if (_attacker.info.type == CharacterConst.FormationType.MAGIC) {
					_atkInfo.SetEffect("Additional/Effects/Battle/Common/Prefab/EF_Battle_0001");
				}
				else {
					_atkInfo.SetEffect("Additional/Effects/Battle/Common/Prefab/EF_Battle_0002");
				}
			}

			// This order must match the ChangePhaseDamage case in
			// BattleLogicManager.ConvertToBattleCommand: string, int, bool, int, string, bool,
			// float, int, int. The enums are sent as ints.
			List<object> plist = new List<object> (){ 
					_atkInfo.actorId,
					_atkInfo.value,
					_atkInfo.IsCritical,
					(int)_atkInfo.attackType,
					_atkInfo.effectPath,
					_atkInfo.isHeavy,
					_atkInfo.skillPoint,
					(int)_atkInfo.element,
					(int)_bonus
				};


			// The hit is lethal when currentHp - damage is 0 or less; for example, 500 hp and 500
			// damage. Here ChangePhaseDamage runs locally whenever a controller exists, whereas
			// the non-lethal branch also needs the actor to have no logic.
			if (_defensive.currentHp - damage <= 0) {
				// 死亡判定
				commands.Add (new BattleCommand (_defensive.actorId, "ChangePhaseDamage", plist));
				if (defController != null) {
					defController.ExecuteCommand ("ChangePhaseDamage", plist);
				}
		
				//死亡判定前に蘇生判定
				Ailment revive = _defensive.GetAilment(SkillConst.StatusAliment.REVIVE);
				// Revive restores revive.value percent of the hp parameter, so 1000 hp at 50 gives
				// 500. The value is set to 0 so it cannot fire again. The commands run locally
				// only when the actor has no logic.
				if (revive != null && revive.value > 0) {
					List<object> listObj = new List<object>(){ string.Empty, (int)(def.hp * revive.value/100.0f) };

					commands.Add (new BattleCommand (_defensive.actorId, "ChangePhaseRevive", listObj));

					commands.Add (new BattleCommand (_defensive.actorId, "RemoveAilment", new List<object>(){revive.id}));

					if(_defensiveActor.logic==null && defController!=null){
						defController.ExecuteCommand("ChangePhaseRevive", listObj);
						defController.ExecuteCommand ("RemoveAilment", new List<object>(){revive.id});
					}
					revive.value = 0;

				} else {
					// Without a revive, the defeat is queued for the defender with the attacker's
					// id. The attacker counts the kill and is sent an AddSkillPoint of
					// GetDefeatBonus, which is 30.
					commands.Add (new BattleCommand (_defensive.actorId, "ChangePhaseDefeat", new List<object>(){_atkInfo.actorId}));	
					if (defController != null) {
						defController.ExecuteCommand ("ChangePhaseDefeat", new List<object>(){_atkInfo.actorId});
					}
					_attacker.DefeatEnemy ();
					float bonus = GetDefeatBonus ();
					commands.Add (new BattleCommand (_attacker.actorId, "AddSkillPoint", new List<object>() {bonus}));
					if (defController != null) {
						defController.ExecuteCommand ("AddSkillPoint", new List<object>() {bonus});
					}
				}
			} else {
				//攻撃時のモーション実行
				commands.Add (new BattleCommand (_defensive.actorId, "ChangePhaseDamage", plist));
				// A non-lethal hit runs locally only for actors without logic; for the others it
				// is only queued.
				if (_defensiveActor.logic == null && defController != null) {
					defController.ExecuteCommand ("ChangePhaseDamage", plist);
				}
			}

			// The attacker's damage is added to the tally, and the defender is registered with 0
			// if absent, so both sides appear. After a mirror these refer to the swapped roles.
			_model.AddAttackValues (_attacker.partyType, _attacker.info.characterId, _attacker.actorId, damage);
			if (!_model.isAttackValuesContain (_defensive.partyType, _defensive.info.characterId, _defensive.actorId)) {
				_model.AddAttackValues (_defensive.partyType, _defensive.info.characterId, _defensive.actorId, 0);
			}

			// 戦闘MVPの記録 合算値用
			_model.AddBattleValuesDamage (_attacker.actorId, _defensive.info.characterId + "_" + _defensive.actorId, damage, (_atkInfo.attackSkillType == BattleConst.AttackSkillType.BURST));
				
			return commands;
		}
	}
}
