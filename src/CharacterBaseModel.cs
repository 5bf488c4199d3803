namespace Saga {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	//================================================================================
	//キャラクターベースデータ
	//================================================================================
	public class CharacterBaseModel: ActorModel {
		/// <summary>
		/// Callbacks delivered to every listener registered on notify, such as the view passed to
		/// Init; in AddHp, NotifyChangeHp is sent before currentHp is overwritten, so the listener
		/// receives both the old and the new HP.
		/// </summary>
		public interface IChangeParamListener: NotifyHandler.INotifyListener {
			void NotifyPartyType(CharacterConst.PartyType type);																			//パーティー設定
			void NotifyUpdatePosition(Vector3 _position);																					//位置設定
			void NotifyLookAt(Vector3 _position);																							//視線ベクトルの設定
			void NotifySlerpLookAt(Vector3 _position);																						//補間された視線ベクトルの設定
			void NotifyStartMove(Vector3 _position);																						//移動開始
			void NotifyStartAnimation();																									//アニメーション開始
			void NotifyStartAnimationIdle();																								//アニメーション開始
			void NotifyShowEffectEmitter(string _effectPath);																				//エフェクトを配置
			void NotifyShowEffectRoot(string _effectPath);																					//エフェクトを配置（頭上）
			/// <summary>
			/// _current is the HP before the change and _result the HP after it; UpdateCharacterHP
			/// passes the same value for both with _isInstantly true.
			/// </summary>
			void NotifyChangeHp(int _max, int _current, int _result, bool _isInstantly);													//Hp変更
			void NotifyAttack(Vector3 _position);																							//攻撃
			void NotifyDamage(string _effectPath, int _value, BattleConst.AttackType _attackType, bool _isCritical, BattleConst.Element _element, BattleConst.Bonus _bonus, BattleConst.COUNTER _counter);	//ダメージ
			void NotifyHeal(HealInformation heal);																							//回復
			void NotifyDefeat();																											//戦闘不能
			void NotifyInitDefeat();																										//途中参加の戦闘不能
			void NotifyRevive();																											//復活
			void NotifyScale(float _scale);																									//スケール
			void NotifyShowText(BattleConst.DamageTextType _type, string _text);															//テキスト表示
			void NotifyChangeSkillPoint(int _max, int _current);																			//スキルポイント変更
			/// <summary>
			/// isSkillGuageMax is true only when skillPoint is exactly 100 (MaxSkillPoint).
			/// </summary>
			void NotifyEnableSkill(bool isEnable, bool isSkillGuageMax);																	//スキルが発動可能
			void NotifyEnableSkillGuage(bool isEnable);																						//スキルゲージが利用可能
			void NotifyHPDanger();																											//キャラクターHPが危険な状態
			void NotifyHPNormal();																											//キャラクターHPが危険な状態を解除
			void NotifyDefeatEnemy();																										//敵が撃破
			void NotifyRemoveStatusAilment(Ailment _ailment);																				//状態異常が解除
			void NotifyAddStatusAilment(Ailment _ailment);																					//状態異常を付与
			void NotifyAddStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type);						//ステータス修正＋
			void NotifyRemoveStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type);					//ステータス修正−
		}


		// 状態異常中の無効
		private SkillConst.Ignore ailmentIgnore = SkillConst.Ignore.NONE;

		//--------------------------------------------------------------------------------
		//エフェクト効果
		//--------------------------------------------------------------------------------
		public class EffectParams {
			/// <summary>
			/// Shared by all EffectParams instances and pre-incremented, so uniqueId values run 1,
			/// 2, 3 and so on in creation order across all characters; this lets RemoveEffectParam
			/// pick out one entry among several with the same id and type.
			/// </summary>
			private static int counter = 0;			//カウンター

			public CharacterConst.Parameter id;		//変化スキルを指定
			public BattleConst.EffectParamsType type;//一時かパッシブ化
			public int uniqueId;					//スキルを重複したときの判別用
			/// <summary>
			/// Remaining turns for a temporary entry; Run lowers it by one per call and never below
			/// 0, and UpdateEffectParams reports temporary entries at 0 for removal, while passive
			/// entries keep whatever count they were given.
			/// </summary>
			public int actionCount;					//ステータス異常の行動回数
			/// <summary>
			/// Signed percentage: positive is a buff, negative a debuff, and AddEffectParam uses
			/// the sign to cancel opposite entries of the same id and type.
			/// </summary>
			public int value;						//ステータス異常の変化率

			/// <summary>
			/// The argument order here is (id, type, count, value), unlike AddEffectParam, which
			/// takes value before count.
			/// </summary>
			public EffectParams(CharacterConst.Parameter _id, BattleConst.EffectParamsType _type, int _count, int _value) {
				id = _id;
				type = _type;
				actionCount = _count;
				value = _value;
				uniqueId = ++counter;
			}

			/// <summary>
			/// Called once per turn by UpdateEffectParams; passive entries are left untouched, so
			/// they never expire by count. Example: a count of 1 becomes 0 after one Run, and a
			/// further Run keeps it at 0.
			/// </summary>
			public void Run() {
				if(type == BattleConst.EffectParamsType.PASSIVE) return;

				this.actionCount--;
				if(actionCount < 0) this.actionCount = 0;
			}
		}

		//--------------------------------------------------------------------------------
		//データ
		//--------------------------------------------------------------------------------
		public int id;		//キャラクター固有の0からのID（ユーザー毎に固有ではない）
		/// <summary>
		/// Backing field of the currentState property; being public, it can be written without
		/// going through SetAnimation's checks or notifications.
		/// </summary>
		public CharacterConst.CharacterState _currentState; //現在のステータス
		/// <summary>
		/// Set to the old currentState right before each state change in this class, so it holds
		/// the state from just before the latest transition.
		/// </summary>
		public CharacterConst.CharacterState prevState;     //前回のステータス
		public Character info;                              //キャラクター情報
		/// <summary>
		/// Clamped to 0..AffectHP() by AddHp; ChangePhaseDefeat sets it to -1, the defeat marker
		/// read by IsDefeat.
		/// </summary>
		public int currentHp;								//現在のHP
		public int heavyPoint;								//HP=0になる前に重攻撃を受けたときに加算される値
		public float actionInterval;						//通常攻撃のインターバル
		/// <summary>
		/// Elapsed time toward the next normal attack, capped at actionInterval by AddAttackDelta;
		/// reaching actionInterval means the attack is charged.
		/// </summary>
		public float actionDeltaTime;						//通常攻撃のターン経過
		/// <summary>
		/// Gauge from 0 to 100, recomputed in AddSkillDelta from skillDeltaTime / skillInterval.
		/// </summary>
		public float skillPoint;							//スキル発動ゲージ
		public float skillInterval;							//スキル発動ゲージのインターバル
		/// <summary>
		/// Elapsed time toward a full skill gauge, capped at skillInterval; skillPoint is derived
		/// from it.
		/// </summary>
		public float skillDeltaTime;						//スキル発動ゲージのターン経過
		/// <summary>
		/// Raw flag behind IsActionSkillEnable; the property also requires IsEnableSkill, so
		/// reading this field alone ignores defeat and ailments.
		/// </summary>
		private bool isActionSkillEnable;					//スキルボタンが押下可能か
		public BattleConst.CharacterMoveType moveType;		//移動種別
		private int actionIndex;                            //行動インデックス
		/// <summary>
		/// Free-form flags and values; the keys "preview", "debug" and "dropMana" are written and
		/// read by the debug methods near the end.
		/// </summary>
		public Dictionary<string, object> parameter = new Dictionary<string, object>();					// プレビュー用パラメータ
		public AttackInformation _atkInfo;                                                                    // アタック情報
		public List<string> tresureBoxIds = new System.Collections.Generic.List<string>(); //格納された敵情報ID
		/// <summary>
		/// Changes in this class go through AddEffectParam and RemoveEffectParam, which also adjust
		/// HP and intervals and notify listeners; GetEffectParams hands out this same list.
		/// </summary>
		private List<EffectParams> effectParams = new System.Collections.Generic.List<EffectParams>();        //エフェクト効果
		public List<Ailment> ailments = new System.Collections.Generic.List<Ailment>();                      //状態異常

		//コンストラクター
		public CharacterBaseModel(string _actorId, Character _info) : base(_actorId) {
			// A null actor id marks the model as a preview before anything else runs, which lets
			// SetAnimation replay phases it would otherwise skip.
			if(_actorId == null) SetPreviewMode();
			id = _info.characterId;
			info = _info;
			// Starting HP comes from info.totalParameter.hp, while the HP and Affect* getters read
			// info.hp.
			currentHp = info.totalParameter.hp;

			// The model starts in IDLE with the previous state recorded in prevState; the
			// formation position starts at Vector3.one until SetFormationPosition is called.
			SetAnimationIdle();
			ResetFormationPosition();
		}

		//--------------------------------------------------------------------------------
		//状態取得
		//--------------------------------------------------------------------------------
		//待機状態か
		public bool IsIdle() {
			return currentState == CharacterConst.CharacterState.IDLE;
		}
		//攻撃状態か
		public bool IsAttack() {
			return currentState == CharacterConst.CharacterState.ATTACK;
		}
		//スキル状態か
		public bool IsSkill() {
			return currentState == CharacterConst.CharacterState.SKILL;
		}
		//移動状態か
		public bool IsMove() {
			// WAVE, set by ChangePhaseWaveMove, counts as moving as well as MOVE.
			return currentState == CharacterConst.CharacterState.MOVE || currentState == CharacterConst.CharacterState.WAVE;
		}
		//戦闘不能かどうか
		public bool IsDefeat() {
			// A currentHp of -1 is the marker set by ChangePhaseDefeat; AddHp alone only drives HP
			// down to 0, which by itself does not count as defeat here.
			return currentState == CharacterConst.CharacterState.DEFEAT || currentHp == -1;
		}
		//スキルが利用可能か
		public bool IsEnableSkill() {
			// Each IsEnable* check combines defeat with one bit of ailmentIgnore; any ailment
			// whose ignore mask has the SKILL bit blocks skills until that bit is cleared and no
			// remaining ailment sets it again.
			if(IsDefeat() || (ailmentIgnore & SkillConst.Ignore.SKILL) != 0) return false;
			return true;
		}
		//スキルゲージが増加可能か
		public bool IsEnableActionSkillCharge() {
			if(IsDefeat() || (ailmentIgnore & SkillConst.Ignore.SKILL_CHARGE) != 0) return false;
			return true;
		}
		//移動が利用可能か
		public bool IsEnableMove() {
			if(IsDefeat() || (ailmentIgnore & SkillConst.Ignore.MOVE) != 0) return false;
			return true;
		}
		//攻撃が利用可能か
		public bool IsEnableAttack() {
			if(IsDefeat() || (ailmentIgnore & SkillConst.Ignore.ATTACK) != 0) return false;
			return true;
		}
		//魅了状態か
		public bool IsCharm() {
			Ailment charm = GetAilment(SkillConst.StatusAliment.CHARM);
			// Having the ailment is not enough: it must still have at least one action left.
			return charm != null && 0 < charm.actionCount;
		}
		//混乱状態か
		public bool IsConfusion() {
			Ailment confusion = GetAilment(SkillConst.StatusAliment.CONFUSION);
			return confusion != null && 0 < confusion.actionCount;
		}
		//行動が利用可能か
		public bool IsEnableAnimation() {
			// Unlike the IsEnable* checks above, this one ignores defeat and reads only the
			// ANIMATION bit.
			return (ailmentIgnore & SkillConst.Ignore.ANIMATION) == 0 ? true : false;
		}
		//無敵状態か
		public bool IsInvincible() {
			return (ailmentIgnore & SkillConst.Ignore.INVINCIBLE) == 0 ? false : true;
		}
		//バフが無効常態か
		public bool IsInvalidBuff() {
			return (ailmentIgnore & SkillConst.Ignore.BUFF) == 0 ? false : true;
		}
		//デバフが無効常態か
		public bool IsInvalidDebuff() {
			// An INVALID_DEBUFF ailment blocks debuffs whatever its value or remaining count;
			// without one, only the DEBUFF bit counts.
			Ailment hasItem = GetAilment(SkillConst.StatusAliment.INVALID_DEBUFF);
			if(hasItem != null) return true;
			return (ailmentIgnore & SkillConst.Ignore.DEBUFF) == 0 ? false : true;
		}
		//ノックバックが無効常態か
		public bool IsInvalidKnockBack() {
			return (ailmentIgnore & SkillConst.Ignore.KNOCK_BACK) == 0 ? false : true;
		}
		//行動が可能か
		public bool IsEnableAction() {
			// Only defeat decides this; ailment bits are not consulted.
			return !IsDefeat();
		}

		//状態異常が無効か
		public bool IsInvalidStatusAliment(SkillConst.StatusAliment _statusAliment) {
			// Starts at NONE, so an ailment without a listed counterpart looks up an ailment with
			// id NONE before falling back to INVALID_ALL.
			SkillConst.StatusAliment check = SkillConst.StatusAliment.NONE;
			switch(_statusAliment) {
				case SkillConst.StatusAliment.DOT_POISON:       check = SkillConst.StatusAliment.INVALID_POISON;         break;
				case SkillConst.StatusAliment.CHARM:            check = SkillConst.StatusAliment.INVALID_CHARM;          break;
				case SkillConst.StatusAliment.PERTIFICATION:    check = SkillConst.StatusAliment.INVALID_PERTIFICATION;  break;
				case SkillConst.StatusAliment.DOT_FIRE:         check = SkillConst.StatusAliment.INVALID_DOT_FIRE;       break;
				case SkillConst.StatusAliment.SLEEP:            check = SkillConst.StatusAliment.INVALID_SLEEP;          break;
				case SkillConst.StatusAliment.DOT_FROZEN:       check = SkillConst.StatusAliment.INVALID_DOT_FROZEN;     break;
				case SkillConst.StatusAliment.CONFUSION:        check = SkillConst.StatusAliment.INVALID_CONFUSION;      break;
				case SkillConst.StatusAliment.MUTE:             check = SkillConst.StatusAliment.INVALID_MUTE;           break;
				case SkillConst.StatusAliment.BLIND:            check = SkillConst.StatusAliment.INVALID_BLIND;          break;
				case SkillConst.StatusAliment.CURSE:            check = SkillConst.StatusAliment.INVALID_CURSE;          break;
				case SkillConst.StatusAliment.FEAR:             check = SkillConst.StatusAliment.INVALID_FEAR;           break;
				case SkillConst.StatusAliment.PARALYZE:         check = SkillConst.StatusAliment.INVALID_PARALYZE;       break;
				case SkillConst.StatusAliment.DOT_DARKNESS:     check = SkillConst.StatusAliment.INVALID_DOT_DARKNESS;   break;
			}

			// The specific immunity is tried first and INVALID_ALL only when it is missing, so a
			// specific immunity with a low value takes precedence over a higher INVALID_ALL value.
			Ailment target = GetAilment(check);
			if(target == null) target = GetAilment(SkillConst.StatusAliment.INVALID_ALL);
			if(target != null) {
				// The immunity's value works as a threshold on a random draw from 0 to 100: with a
				// value of 30, only draws below 30 block the ailment.
				if(BattleRandom.Next(0, 100) < target.value) return true;
			}

			return false;
		}

		//--------------------------------------------------------------------------------
		//パーティー種別
		//--------------------------------------------------------------------------------
		public CharacterConst.PartyType partyType { get; private set; } //パーティーの種別

		//--------------------------------------------------------------------------------
		//メンバー位置
		//--------------------------------------------------------------------------------
		public Vector3 formationPos { get; private set; }

		//--------------------------------------------------------------------------------
		//ステータス
		//--------------------------------------------------------------------------------
		public CharacterConst.CharacterState currentState {
			// Plain pass-through to _currentState; both the property and the field are public.
			get { 
				return _currentState;
			}
			set { _currentState = value; }
		}

		//--------------------------------------------------------------------------------
		//上限
		//--------------------------------------------------------------------------------
		public int MaxSkillPoint {
			// Fixed gauge size; AddSkillDelta scales the gauge to 0..100 and clamps it to this
			// value.
			get { return 100; }
		}

		//--------------------------------------------------------------------------------
		//スキルフラグ
		//--------------------------------------------------------------------------------
		public bool IsActionSkillEnable {
			// Reads false while defeated or while an ailment sets the SKILL bit, even if the flag
			// itself was set true.
			get { return isActionSkillEnable && IsEnableSkill(); }
			set {
				isActionSkillEnable = value;
				// Every assignment notifies, even when the value does not change; the second
				// argument is true only when skillPoint equals 100.
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyEnableSkill(IsActionSkillEnable, MaxSkillPoint == skillPoint);
				});
			}
		}

		//--------------------------------------------------------------------------------
		//スキルゲージの活性化・非活性化
		//--------------------------------------------------------------------------------
		public void SkillGuageActive(bool _isActive) {
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyEnableSkillGuage(_isActive);
			});
		}
		//--------------------------------------------------------------------------------
		//スキルゲージの最大判定
		//--------------------------------------------------------------------------------
		public bool IsActionSkillPointFull() {
			// True once skillPoint reaches 100; AddSkillDelta never stores a value above that.
			return MaxSkillPoint <= skillPoint;
		}

		public int ActionIndex {
			get { return actionIndex; }
		}

		public AttackInformation atkInfo {
			get { return _atkInfo; }
			set { _atkInfo = value; }
		}

		//--------------------------------------------------------------------------------
		//格納された敵情報ID
		//--------------------------------------------------------------------------------
		public void AddTresureBoxId(string _actorId) {
			// Recreates the list if it has been set to null, since the field is public and
			// assignable.
			if(this.tresureBoxIds == null) this.tresureBoxIds = new System.Collections.Generic.List<string>();
			tresureBoxIds.Add(_actorId);
		}

		//--------------------------------------------------------------------------------
		//ステータス効果を更新
		//--------------------------------------------------------------------------------
		public void UpdateEffectParams(List<BattleCommand> commands, List<EffectParams> _effectParams = null) {
			// With no list given, the character's own modifiers are used; passing another list
			// runs the same countdown on it but still queues removals under this character's
			// actorId.
			if(_effectParams == null) _effectParams = this.effectParams;
			if(_effectParams.Count <= 0) return;

			EffectParams effectParams = null;
			// 状態異常更新
			for(int i = 0; i < _effectParams.Count; i++) {
				effectParams = _effectParams[i];
				// Every entry is advanced before removals are gathered, so an entry that reaches 0
				// on this call is reported on the same call.
				effectParams.Run();
			} 
			// 終了した状態異常の削除を通知
			List<EffectParams> remove = _effectParams.FindAll((EffectParams x) => { return x.actionCount <= 0 && x.type != BattleConst.EffectParamsType.PASSIVE; });
			for(int i = 0; i < remove.Count; i++) {
				effectParams = remove[i];
				commands.Add(new BattleCommand(actorId, "RemoveEffectParam", new List<object>() { effectParams.uniqueId }));
			}
		}
		//--------------------------------------------------------------------------------
		//ステータス効果配列を取得
		//--------------------------------------------------------------------------------
		public List<EffectParams> GetEffectParams() {
			return this.effectParams;
		}
		public List<EffectParams> GetEffectParams(Predicate<CharacterBaseModel.EffectParams> match) {
			return this.effectParams.FindAll(match);
		}

		//--------------------------------------------------------------------------------
		//ステータス効果追加
		//--------------------------------------------------------------------------------
		[CommandMethod]
		public void AddEffectParam(CharacterConst.Parameter _id, BattleConst.EffectParamsType _type, int _value, int _count) {
			// バフ・デバフを振り分け（バフはデバフを、デバフはバフを相殺するようにする）
			if(this.IsInvalidDebuff() && _value < 0) return;
			// Immunities drop the modifier with no notification at all; a value of 0 passes both
			// checks.
			if(this.IsInvalidBuff() && 0 < _value) return;
			// 同じ効果がすでに発動していたら打ち消す
			List<EffectParams> list = effectParams.FindAll((EffectParams x) => { return x.id == _id && x.type == _type; });
			if(list != null) {
				for(int i = list.Count - 1; 0 <= i; i--) {
					// A product at or below zero means opposite signs or a zero value: adding -10
					// against an existing +20 gives -200 and removes the +20, while +10 against
					// +20 gives 200 and both stay stacked. The loop walks the FindAll result, a
					// separate list, so removing from effectParams does not disturb it.
					if(_value * list[i].value <= 0) this.RemoveEffectParam(list[i].uniqueId);
				}
			}
			EffectParams data = new EffectParams(_id, _type, _count, _value);
			effectParams.Add(data);
			// Adds a share of the base HP once, at the moment of adding: base 1000 with value 10
			// gives +100 now; removing the entry later only lowers currentHp if it then exceeds
			// the new AffectHP().
			if(_id == CharacterConst.Parameter.HP) currentHp += HP * _value / 100;

			if(_id == CharacterConst.Parameter.AGILITY) {
				// 素早い調整中の挙動
				var t = actionDeltaTime;
				float attackInterval = CalculateCharacterBase.AttackChageTime(this);
				this.SetAttackInterval(attackInterval);
				actionDeltaTime = t;
				float skillInterval = CalculateCharacterBase.SkillChageTime(this);
				this.SetSkillInterval(skillInterval);
			}

			// Listeners hear about the new entry after any cancelled entries have been reported as
			// removed.
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyAddStatusEffect(data.id, data.value, data.type);
			});
		}
		//--------------------------------------------------------------------------------
		//ステータス効果削除
		//--------------------------------------------------------------------------------
		[CommandMethod]
		public void RemoveEffectParam(int _uniqueId) {
			// Unknown or already removed ids are ignored, so a queued command for an entry that
			// was cancelled earlier does nothing.
			EffectParams effectParam = effectParams.Find((EffectParams x) => { return x.uniqueId == _uniqueId; });
			if(effectParam == null) return;

			// Here the intervals are recomputed while the entry is still in the list, before the
			// Remove below.
			if(effectParam.id == CharacterConst.Parameter.AGILITY) {
				// 素早い調整中の挙動
				var t = actionDeltaTime;
				float attackInterval = CalculateCharacterBase.AttackChageTime(this);
				this.SetAttackInterval(attackInterval);
				actionDeltaTime = t;
				float skillInterval = CalculateCharacterBase.SkillChageTime(this);
				this.SetSkillInterval(skillInterval);
			}

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyRemoveStatusEffect(effectParam.id, effectParam.value, effectParam.type);
			});

			// Removing an HP modifier can lower maximum HP, so currentHp is cut down to the new
			// AffectHP(); it is never raised here.
			effectParams.Remove(effectParam);
			if(effectParam.id == CharacterConst.Parameter.HP && AffectHP() < currentHp) currentHp = AffectHP();
		}
		/// <summary>
		/// Walks backward because RemoveEffectParam deletes from the same list; with
		/// _isPassiveRemove false, passive entries survive.
		/// </summary>
		public void RemoveAllEffectParam(bool _isPassiveRemove = true) {
			for(int i = effectParams.Count - 1; 0 <= i; i--) {
				if(!_isPassiveRemove && effectParams[i].type == BattleConst.EffectParamsType.PASSIVE) continue;
				RemoveEffectParam(effectParams[i].uniqueId);
			}
		}

		//--------------------------------------------------------------------------------
		//ステータス効果の最大値と最小値の判定
		//--------------------------------------------------------------------------------
		public int GetEffectSum(CharacterConst.Parameter _id) {
			// Passive and temporary sums are limited separately and then added, so the total can
			// reach 100, and passive values have no lower limit. Example: passive +30 and +40 give
			// 70, cut to 50; temporary -80 is cut to -50; the total is 0.
			int currentVal = 0;
			int passiveVal = 0;

			List<EffectParams> list = effectParams.FindAll((EffectParams x) => { return _id == x.id; });
			for(int i = 0; i < list.Count; i++) {
				if(list[i].type == BattleConst.EffectParamsType.PASSIVE) {
					passiveVal += list[i].value;
				} else {
					currentVal += list[i].value;
				}
			}
			// パッシブバフは50を超えない
			if(50 < passiveVal) {
				passiveVal = 50;
			}
			// 最大値が50を超えない
			if(50 < currentVal) {
				currentVal = 50;
			}
			// 最小値が-50を超えない
			else if(currentVal < -50) {
				currentVal = -50;
			}
			return passiveVal + currentVal;
		}

		//--------------------------------------------------------------------------------
		//キャラクター基礎パラメータ
		//--------------------------------------------------------------------------------
		//タイプ
		public CharacterConst.FormationType Type {
			get { return info.type; }
		}
		//--------------------------------------------------------------------------------
		//修正未適用ステータス
		//--------------------------------------------------------------------------------
		public CharacterParameter AffectParameter() {
			// Builds a parameter set from the modified values for agility, dodge, hit, HP, attacks
			// and defenses, while Critical and Heavy are passed as base values.
			return new CharacterParameter(
				AffectAgility(), Critical, AffectDodge(),
				Heavy, AffectHit(), AffectHP(),
				AffectPhysicalAttack(), AffectPhysicalDefense(),
				AffectMagicAttack(), AffectMagicDefense()
			);
		}

		//HP
		public int HP {
			get { return info.hp; }
		}
		public int AffectHP() {
			// Integer arithmetic drops fractions: base 1000 with sum 25 gives 1000 + 25000/100 =
			// 1250, and with sum -50 it gives 500.
			return info.hp + info.hp * GetEffectSum(CharacterConst.Parameter.HP) / 100;
		}
		//重量
		public int Heavy {
			get { return info.heavy; }
		}
		//物理攻撃力
		public int PhysicalAttack {
			get { return info.physicalAttack; }
		}
		public int AffectPhysicalAttack() {
			// Same percentage formula as AffectHP, applied to the PHYSICAL_ATK sum.
			return info.physicalAttack + info.physicalAttack * GetEffectSum(CharacterConst.Parameter.PHYSICAL_ATK) / 100;
		}
		//物理防御力
		public int PhysicalDefense {
			get { return info.physicalDefense; }
		}
		public int AffectPhysicalDefense() {
			return info.physicalDefense + info.physicalDefense * GetEffectSum(CharacterConst.Parameter.PHYSICAL_DEF) / 100;
		}
		//魔法攻撃力
		public int MagicAttack {
			get { return info.magicAttack; }
		}
		public int AffectMagicAttack() {
			return info.magicAttack + info.magicAttack * GetEffectSum(CharacterConst.Parameter.MAGIC_ATK) / 100;
		}
		//魔法防御力
		public int MagicDefense {
			get { return info.magicDefense; }
		}
		public int AffectMagicDefense() {
			return info.magicDefense + info.magicDefense * GetEffectSum(CharacterConst.Parameter.MAGIC_DEF) / 100;
		}
		//素早さ
		public int Agility {
			get { return info.agility; }
		}
		public int AffectAgility() {
			// Example: agility 120 with sum 25 gives 120 + 3000/100 = 150, while agility 7 with
			// sum 10 stays 7 because 70/100 truncates to 0.
			return info.agility + info.agility * GetEffectSum(CharacterConst.Parameter.AGILITY) / 100;
		}
		//回避率
		public int Dodge {
			get { return info.dodge; }
		}
		public int AffectDodge() {
			return info.dodge + info.dodge * GetEffectSum(CharacterConst.Parameter.DODGE) / 100;
		}
		//命中率
		public int Hit {
			get { return info.hit; }
		}
		public int AffectHit() {
			return info.hit + info.hit * GetEffectSum(CharacterConst.Parameter.HIT) / 100;
		}
		//必殺率
		public int Critical {
			get { return info.critical; }
		}

		//無属性ダメージ耐性
		public int RevisionNone
		{
			get{ return info.revisionAttrNone; }
		}
		public int AffectRevisionNone() {
			// For the no-element case, the modifier sum is added directly as points rather than as
			// a percentage, and there is no ±100 clamp beyond GetEffectSum's own limits.
			return info.revisionAttrNone + GetEffectSum(CharacterConst.Parameter.REVISION_NONE);
		}

		//火属性ダメージ耐性
		public int RevisionFire
		{
			get{ return info.revisionAttrFire; }
		}
		public int AffectRevisionFire() {
			int val = info.revisionAttrFire;

			// 受けているダメージ軽減状態異常
			var list = ailments.FindAll((Ailment x) => { return x.id == SkillConst.StatusAliment.INVALID_FIRE; });
			foreach(var item in list) val += item.value;

			if(100 < val) val = 100;
			else if(val < -100) val = -100;
			return val;
		}
		//水属性ダメージ耐性
		public int RevisionWater
		{
			get{ return info.revisionAttrWater; }
		}
		public int AffectRevisionWater() {
			int val = info.revisionAttrWater;

			// 受けているダメージ軽減状態異常
			var list = ailments.FindAll((Ailment x) => { return x.id == SkillConst.StatusAliment.INVALID_WATER; });
			foreach(var item in list) val += item.value;

			if(100 < val) val = 100;
			else if(val < -100) val = -100;
			return val;
		}
		//地属性ダメージ耐性
		public int RevisionEarth
		{
			get{ return info.revisionAttrEarth; }
		}
		public int AffectRevisionEarth() {
			int val = info.revisionAttrEarth;

			// 受けているダメージ軽減状態異常
			var list = ailments.FindAll((Ailment x) => { return x.id == SkillConst.StatusAliment.INVALID_EARTH; });
			foreach(var item in list) val += item.value;

			if(100 < val) val = 100;
			else if(val < -100) val = -100;
			return val;
		}
		//闇属性ダメージ耐性
		public int RevisionDark
		{
			get{ return info.revisionAttrDark; }
		}
		public int AffectRevisionDark() {
			int val = info.revisionAttrDark;

			// 受けているダメージ軽減状態異常
			var list = ailments.FindAll((Ailment x) => { return x.id == SkillConst.StatusAliment.INVALID_DARK; });
			foreach(var item in list) val += item.value;

			if(100 < val) val = 100;
			else if(val < -100) val = -100;
			return val;
		}
		//光属性ダメージ耐性
		public int RevisionLight
		{
			get{ return info.revisionAttrLight; }
		}
		public int AffectRevisionLight() {
			int val = info.revisionAttrLight;

			// 受けているダメージ軽減状態異常
			var list = ailments.FindAll((Ailment x) => { return x.id == SkillConst.StatusAliment.INVALID_LIGHT; });
			foreach(var item in list) val += item.value;

			if(100 < val) val = 100;
			else if(val < -100) val = -100;
			return val;
		}

		//属性によってダメージ耐性値を返す
		public int GetRevisionAttr(BattleConst.Element _element) {
			// NONE and any element not listed in the switch fall back to the no-element
			// resistance.
			int _revisionAttr = this.AffectRevisionNone();
			switch(_element) {
				case BattleConst.Element.FIRE:  _revisionAttr = AffectRevisionFire();  break;
				case BattleConst.Element.DARK:  _revisionAttr = AffectRevisionDark();  break;
				case BattleConst.Element.LIGHT: _revisionAttr = AffectRevisionLight(); break;
				case BattleConst.Element.WATER: _revisionAttr = AffectRevisionWater(); break;
				case BattleConst.Element.EARTH: _revisionAttr = AffectRevisionEarth(); break;
			}
			return _revisionAttr;
		}

		//--------------------------------------------------------------------------------
		//状態異常
		//--------------------------------------------------------------------------------
		//状態異常更新
		public void UpdateStatusAilment(List<BattleCommand> _commandList, List<Ailment> _ailments = null) {
			// As with UpdateEffectParams, another list may be passed, but removal commands still
			// carry this character's actorId.
			if(_ailments == null) _ailments = ailments;

			int max = _ailments.Count;
			if(max <= 0) return;

			for(int i = 0; i < _ailments.Count; i++) {
				// Run receives the command list and may add its own commands; when it returns
				// true, a RemoveAilment command for that id is queued, and RemoveAilment removes
				// every ailment with that id, not only this one.
				bool isEnd = _ailments[i].Run(_commandList);
				if(isEnd) {
					// 解除
					_commandList.Add(new BattleCommand(actorId, "RemoveAilment", new List<object>() { _ailments[i].id }));
				}
			}
		}
		//--------------------------------------------------------------------------------
		//状態異常追加
		//--------------------------------------------------------------------------------
		[CommandMethod]
		public void AddAilment(SkillConst.StatusAliment _id, int _actionCount, int _value, BattleConst.AttackType _attackType, BattleConst.Element _element, BattleConst.EffectParamsType _type) {
			//========================================
			// BUSで無効可能な異常ならば無効判定を行う
			//========================================
			if(SkillConst.BusStatusGroup.Contains(_id) && IsInvalidStatusAliment(_id)) {
				notify.Notify<CharacterBaseModel.IChangeParamListener>((CharacterBaseModel.IChangeParamListener _listener) => {
					_listener.NotifyShowText(
						BattleConst.DamageTextType.INVALID,
						string.Empty
					);
				});
				return;
			}
			//========================================
			// 状態異常の特別な処理
			//========================================
			// シールド・バリエ系を追加しようとする場合は、シールド・バリエを上書きする
			if(SkillConst.ShieldsGroup.Contains(_id) || SkillConst.BarrieGroup.Contains(_id)) {
				// Adding any shield or barrier first removes every current shield and barrier, so
				// the new one replaces whichever was active.
				for(int i = 0; i < SkillConst.ShieldsGroup.Count; i++) {
					var buff = GetAilment(SkillConst.ShieldsGroup[i]);
					if(buff != null) RemoveAilment(buff.id);
				}
				for(int i = 0; i < SkillConst.BarrieGroup.Count; i++) {
					var buff = GetAilment(SkillConst.BarrieGroup[i]);
					if(buff != null) RemoveAilment(buff.id);
				}
			}
			// バフ・デバフを相殺する
			if(SkillConst.BuffDebuffGroup.Contains(_id) || SkillConst.BarrieGroup.Contains(_id)) {
				// バフ・デバフを削除する
				for(int i = 0; i < SkillConst.BuffDebuffGroup.Count; i++) {
					var buff = GetAilment(SkillConst.BuffDebuffGroup[i]);
					if(buff != null) RemoveAilment(buff.id);
				}
			}
			// 魅了・混乱はお互いを無効化して、行動選択はカオスファクターで上書きする
			if(SkillConst.CharmConfusionGroup.Contains(_id) || SkillConst.BarrieGroup.Contains(_id)) {
				for(int i = 0; i < SkillConst.CharmConfusionGroup.Count; i++) {
					var buff = GetAilment(SkillConst.CharmConfusionGroup[i]);
					if(buff != null) RemoveAilment(buff.id);
				}
			}
			//========================================
			// 状態異常データを更新・生成
			//========================================
			bool isRevisionGroup = SkillConst.RevisionGroup.Contains(_id);

			// With AttackType.NONE, this finds the id under any attack type; otherwise both id and
			// attack type must match.
			Ailment data = GetAilment(_id, _attackType);
			// Ailment.Create may return null. In that case nothing is added and the method
			// returns.
			if(data == null || isRevisionGroup) {
				// Ids in RevisionGroup always get a fresh entry, so several can stack; other ids
				// that already exist only have value and actionCount refreshed, keeping the same
				// object and its ignore bits.
				data = Ailment.Create(this, _id, _actionCount, _value, _attackType, _element, _type);
				if(data != null) {
					// BREAK entries are given priority 10 when they are created.
					if(data.id == SkillConst.StatusAliment.BREAK) data.priority = 10;
					ailments.Add(data);
					// The new ailment's ignore bits are OR-ed into the shared mask read by the
					// IsEnable* and IsInvalid* checks.
					ailmentIgnore |= data.ignore;
				}
			}else{
				data.value = _value;
				data.actionCount = _actionCount;
			}
			// Reached with null only when Create returned null for a new entry.
			if(data == null) return;
			//========================================
			// スキル無効ならスキルをキャンセル
			//========================================
			if((data.ignore & SkillConst.Ignore.SKILL) != 0) {
				// An ailment that disables skills cancels any skill in progress for this actor
				// through a global notification.
				NotificationCenter.Instance.PostNotification("GlobalNotifySkillCancel", new object[] { actorId });
			}
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyAddStatusAilment(data);
			});

			// 呪いを実行したらバフを解除
			if(data.id == SkillConst.StatusAliment.CURSE) {
				// Curse removes every positive modifier, walking backward because
				// RemoveEffectParam shrinks the list; zero and negative modifiers remain.
				for(int i = effectParams.Count - 1; 0 <= i; i--) {
					if(effectParams[i].value <= 0) continue;
					RemoveEffectParam(effectParams[i].uniqueId);
				}
			}
			// デバフ無効を実行したらデバフを解除
			if(data.id == SkillConst.StatusAliment.INVALID_DEBUFF ) {
				// Mirror of the curse case: negative modifiers are removed, while zero and
				// positive ones remain.
				for(int i = effectParams.Count - 1; 0 <= i; i--) {
					if(0 <= effectParams[i].value) continue;
					RemoveEffectParam(effectParams[i].uniqueId);
				}
			}

			// 追加時の状態異常によっては強制発動させるアニメーションがある
			if((data.ignore & SkillConst.Ignore.ANIMATION) != 0) {
				// Ailments that block animation force the CHARGE state directly, without listener
				// callbacks and without SetAnimation's checks.
				prevState = currentState;
				currentState = CharacterConst.CharacterState.CHARGE;
			}
			// 追加時の状態異常によっては強制発動させるアニメーションがある
			if(data.id == SkillConst.StatusAliment.BREAK ) {
				// BREAK forces DAMAGE_HEAVY directly and starts the animation, bypassing
				// SetAnimation's priority checks.
				prevState = currentState;
				currentState = CharacterConst.CharacterState.DAMAGE_HEAVY;
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyStartAnimation();
				});
			}
			
			//========================================
			// バースト用のチェーン数を更新
			//========================================
			NotificationCenter.Instance.PostNotification("GlobalNotifyUpdateBurstCombo", new object[] { actorId });
		}
		//--------------------------------------------------------------------------------
		//状態異常で対象を無効にする追加
		//--------------------------------------------------------------------------------
		public void AddAilmentIgnore(SkillConst.Ignore _ignore) {
			// Bits set here stay until RemoveAilmentIgnore clears them or until an ailment
			// carrying the same bits is removed.
			ailmentIgnore |= _ignore;
		}
		//--------------------------------------------------------------------------------
		//状態異常で対象を無効にする削除
		//--------------------------------------------------------------------------------
		public void RemoveAilmentIgnore(SkillConst.Ignore _ignore) {
			// Clears bits even if an active ailment still carries them; the next RemoveAilment
			// call restores the bits of the remaining ailments.
			ailmentIgnore &= ~_ignore;
		}
		//--------------------------------------------------------------------------------
		//状態異常削除
		//--------------------------------------------------------------------------------
		[CommandMethod]
		public void RemoveAilment(SkillConst.StatusAliment _id) {
			// Every ailment with this id is removed, walking backward so RemoveAt does not skip
			// entries; listeners get one remove callback per entry.
			for(int i = ailments.Count - 1; 0 <= i; i--) {
				if(ailments[i].id != _id) continue;
				ailmentIgnore &= ~ailments[i].ignore;
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyRemoveStatusAilment(ailments[i]);
				});
				ailments.RemoveAt(i);
			}
			// 完全消滅でない状態異常効果は別表示で継続させる
			for(int i = ailments.Count - 1; 0 <= i; i--) {
				ailmentIgnore |= ailments[i].ignore;
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyAddStatusAilment(ailments[i]);
				});
			}

			//========================================
			// バースト用のチェーン数を更新
			//========================================
			NotificationCenter.Instance.PostNotification("GlobalNotifyUpdateBurstCombo", new object[] { actorId });
		}
		//--------------------------------------------------------------------------------
		//状態異常削除
		//--------------------------------------------------------------------------------
		public void RemoveAllAilment(bool _isPassiveRemove = true) {
			// Only the removed ailments' bits are cleared and no burst combo update is posted;
			// with _isPassiveRemove false, passive ailments are kept.
			for(int i = ailments.Count - 1; 0 <= i; i--) {
				if(!_isPassiveRemove && ailments[i].effectParamType == BattleConst.EffectParamsType.PASSIVE) continue;
				ailmentIgnore &= ~ailments[i].ignore;
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyRemoveStatusAilment(ailments[i]);
				});
				ailments.RemoveAt(i);
			}
		}

		//ステータス異常の一覧取得
		public List<Ailment> GetAilments() {
			// Returns the live list, not a copy, so callers see and can change the same entries.
			return this.ailments;
		}

		//--------------------------------------------------------------------------------
		//現在の状態異常を取得
		//--------------------------------------------------------------------------------
		// 指定したIDと攻撃方法で状態異常を取得（攻撃方法の指定がなければIDのみで取得）
		public Ailment GetAilment(SkillConst.StatusAliment _id, BattleConst.AttackType _attackType = BattleConst.AttackType.NONE) {
			// Returns the first match in list order, or null when there is none.
			if(_attackType == BattleConst.AttackType.NONE) {
				return ailments.Find((Ailment x) => { return x.id == _id; });
			}
			return ailments.Find((Ailment x) => { return x.id == _id && x.attackType == _attackType; });
		}
		// バリエ系の触れたときに効果があるバフ取得
		public StatusAilmentBarrie GetBarrie() {
			// Checks BarrieGroup ids in order and returns the first match that is a
			// StatusAilmentBarrie; a match of another type yields null and the search goes on.
			StatusAilmentBarrie barrieAilment = null;
			for(int i = 0; i < SkillConst.BarrieGroup.Count; i++) {
				var id = SkillConst.BarrieGroup[i];
				barrieAilment = ailments.Find((Ailment x) => { return x.id == id; }) as StatusAilmentBarrie;
				if(barrieAilment != null) break;
			}
			return barrieAilment;
		}
		//シールド系のバフ取得
		public Ailment GetShields() {
			// Same order-based search over ShieldsGroup, without a type check.
			Ailment shieldsAilment = null;
			for(int i = 0; i < SkillConst.ShieldsGroup.Count; i++) {
				var id = SkillConst.ShieldsGroup[i];
				shieldsAilment = ailments.Find((Ailment x) => { return x.id == id; });
				if(shieldsAilment != null) break;
			}
			return shieldsAilment;
		}
		//指定状態異常にかかっているか
		public bool IsAilment(SkillConst.StatusAliment _id) {
			return ailments.Find((Ailment x) => { return x.id == _id; }) != null;
		}

		//殺戮者
		public int IsKiller(CharacterConst.Race _race) {
			// Maps the target race to its killer ailment and returns that ailment's value;
			// unlisted races, or a missing ailment, give 0, and only the first matching ailment
			// counts.
			SkillConst.StatusAliment id = SkillConst.StatusAliment.NONE;
			switch(_race) {
				case CharacterConst.Race.DWARF:         id = SkillConst.StatusAliment.KILLER_DWARF;         break;
				case CharacterConst.Race.ELF:           id = SkillConst.StatusAliment.KILLER_ELF;           break;
				case CharacterConst.Race.GIANT:         id = SkillConst.StatusAliment.KILLER_GIANT;        break;
				case CharacterConst.Race.GOD:           id = SkillConst.StatusAliment.KILLER_GOD;           break;
				case CharacterConst.Race.HUMAN:         id = SkillConst.StatusAliment.KILLER_HUMAN;         break;
				case CharacterConst.Race.MONSTER:       id = SkillConst.StatusAliment.KILLER_MONSTER;       break;
				case CharacterConst.Race.THERIANTHROPY: id = SkillConst.StatusAliment.KILLER_THERIANTHROPY; break;
			}
			if(id != SkillConst.StatusAliment.NONE) {
				Ailment data = ailments.Find((Ailment x) => { return x.id == id; });
				if(data != null) return data.value;
			}
			return 0;
		}

		//飛空攻撃持ちのキャラクター
		public bool aviation {
			// True only for the AVIATION setting of info.aviation.
			get { return info.aviation == CharacterConst.Aviation.AVIATION; }
		}

		//--------------------------------------------------------------------------------
		//管理
		//--------------------------------------------------------------------------------
		public override void Dispose() {
		}//データ管理しているものの後処理
		public override void Init(ActorView _view) {
			// Registers the view as a listener, so each IChangeParamListener callback from this
			// model reaches it.
			notify.AddListener(_view);
		}
		public void ResetFormationPosition() {
			// Vector3.one is the reset value until SetFormationPosition stores a real position.
			formationPos = Vector3.one;
		}
		public void SetFormationPosition(Vector3 _pos) {
			formationPos = _pos;
		}
		//--------------------------------------------------------------------------------

		public bool IsBoss() { 								//===ボスであるか
			return info.IsBoss;
		}

		//--------------------------------------------------------------------------------
		//デバッグ
		//--------------------------------------------------------------------------------
		public void SetPreviewMode() {
			// Only the presence of the key matters; isPreviewMode checks ContainsKey, not the
			// stored value.
			this.parameter["preview"] = true;
		}
		public bool isPreviewMode() {
			return this.parameter.ContainsKey("preview");
		}
		public void SetDebugMode() {
			this.SetPreviewMode();
			this.parameter["debug"] = true;
		}
		public bool isDebugMode() {
			return this.parameter.ContainsKey("preview");
		}

		public void SetParamMana(int mana){
			this.parameter["dropMana"] = mana;
		}

		/// <summary>
		/// Returns 0 until SetParamMana has stored a value.
		/// </summary>
		public int getParamMana(){
			int ret = 0;
			if( this.parameter.ContainsKey("dropMana") ){
				ret = this.parameter["dropMana"].ToInt();
			}
			return ret;
		}
		
		//--------------------------------------------------------------------------------
		//コマンド
		//--------------------------------------------------------------------------------
		//パーティー種別
		[CommandMethod]
		public void SetPartyType(CharacterConst.PartyType _type) {
			// partyType is stored before the callback, which reads it back.
			partyType = _type;
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyPartyType(partyType);
			});
		}
		//スキルインターバル
		[CommandMethod]
		public void SetSkillInterval(float _time) {
			// Only stores the value; skillDeltaTime and skillPoint are not rescaled, so the next
			// AddSkillDelta recomputes the gauge against the new interval.
			skillInterval = _time;
		}
		//通常攻撃のインターバル
		[CommandMethod]
		public void SetAttackInterval(float _time) {
			// Setting the interval also fills the attack timer, so IsAttackFullCharge turns true
			// for any nonzero interval; AddEffectParam saves and restores actionDeltaTime around
			// this call.
			actionInterval = _time;
			actionDeltaTime = actionInterval;
		}
		//アニメーション
		[CommandMethod]
		public void SetAnimation(CharacterConst.CharacterState _phase) {
			// 行動不可アニメーションなら
			if(_phase != CharacterConst.CharacterState.DEFEAT && !IsEnableAnimation()) {
				prevState = currentState;
				currentState = CharacterConst.CharacterState.CHARGE;
				return;
			}
			// 現在状態が同じであれば、再生しない
			if(!isPreviewMode() && _phase != CharacterConst.CharacterState.SKILL) {
				if(currentState == _phase) return;
				if(_phase < currentState) return;
			}
			// ダメージの装飾はボスのみないため、変更を加えています（アニメーション仕様変更につき）
			if(IsBoss() && _phase == CharacterConst.CharacterState.DAMAGE) {
				// Bosses never enter DAMAGE; the phase becomes IDLE, and because this happens
				// after the priority check, a boss hit while in a higher phase goes to IDLE.
				_phase = CharacterConst.CharacterState.IDLE;
			}
			// スキルを状態異常で無効にする
			if(currentState == CharacterConst.CharacterState.SKILL && _phase != CharacterConst.CharacterState.SKILL) {
				// Leaving SKILL for any other phase cancels the skill through a global
				// notification.
				NotificationCenter.Instance.PostNotification("GlobalNotifySkillCancel", new object[] { actorId });
			}

			prevState = currentState;
			currentState = _phase;

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyStartAnimation();
			});
		}
		[CommandMethod]
		public void SetAnimationIdle() {
			// スキルを状態異常で無効にする
			if(currentState == CharacterConst.CharacterState.SKILL) {
				// Unlike SetAnimation, this always applies, without priority or ailment checks.
				NotificationCenter.Instance.PostNotification("GlobalNotifySkillCancel", new object[] { actorId });
			}
			prevState = currentState;
			currentState = CharacterConst.CharacterState.IDLE;

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyStartAnimationIdle();
			});
		}
		public void MoveSkillCancel() {
			// Same state change as SetAnimationIdle, but no skill cancel notification is posted.
			prevState = currentState;
			currentState = CharacterConst.CharacterState.IDLE;

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyStartAnimationIdle();
			});
		}

		//位置
		[CommandMethod]
		public void SetPosition(float _x, float _y, float _z) {
			// Only forwards the position to listeners; the model keeps no position of its own
			// apart from formationPos.
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyUpdatePosition(new Vector3(_x, _y, _z));
			});
		}
		//スケール
		[CommandMethod]
		public void SetScale(float _scale) {
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyScale(_scale);
			});
		}
		//視線ベクトル
		[CommandMethod]
		public void SetLookAt(float _x, float _y, float _z) {
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				Vector3 pos = new Vector3(_x, _y, _z);
				_listener.NotifyLookAt(pos);
			});
		}
		//補間された視線ベクトル
		[CommandMethod]
		public void SetSlerpLookAt(float _x, float _y, float _z) {
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				Vector3 pos = new Vector3(_x, _y, _z);
				_listener.NotifySlerpLookAt(pos);
			});
		}

		//移動開始
		[CommandMethod]
		public void ChangePhaseMove(float _x, float _y, float _z) {
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyStartMove(new Vector3(_x, _y, _z));
			});
		}

		//移動開始
		[CommandMethod]
		public void ChangePhaseWaveMove(float _x, float _y, float _z) {
			// WAVE counts as moving in IsMove; it still goes through SetAnimation, so it may
			// become CHARGE or be ignored by the priority check.
			ChangePhaseMove(_x, _y, _z);
			SetAnimation(CharacterConst.CharacterState.WAVE);
		}

		//戦闘不能
		[CommandMethod]
		public void ChangePhaseDefeat(string _attackActorId) {
			// Prevents defeat from running twice, which would repeat drops and notifications.
			if(IsDefeat()) return;

			// AddHp down to 0 first sends HP callbacks, danger and boss threshold notifications
			// and resets the skill gauge; the -1 marker is set only afterwards.
			AddHp(-currentHp);
			currentHp = -1;

			// DEFEAT is exempt from the animation-block check, so it applies even under an ailment
			// that forces CHARGE, but it still passes through the priority check.
			SetAnimation(CharacterConst.CharacterState.DEFEAT);

			//入手情報　敵だけが対象
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyDefeat();
			});

			// 取得アイテム情報
			object[] _notify = null;
			// A treasure notification is posted only when the defeated character is an Enemy with
			// at least one drop item; it carries this actor id and the drop count.
			if(this.info is Enemy) {
				Enemy data = (Enemy)info;
				if(data.dropItems.Count > 0){
					_notify = new object[] { this.actorId, data.dropItems.Count};
					NotificationCenter.Instance.PostNotification("GlobalNotifyTresureCreate", _notify);	
				}
			}

			// 宝箱情報
			_notify = new object[] { _attackActorId, actorId };
			// Always posted, with the attacker's id first and this actor's id second.
			NotificationCenter.Instance.PostNotification("GlobalNotifyDefeatCharacter", _notify);

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				// The final HP callback reports 0 for both old and new HP against the modified
				// maximum.
				_listener.NotifyChangeHp(AffectHP(), 0, 0, false);
			});
		}

		//回復
		[CommandMethod]
		public void ChangePhaseRevive(string _actorId, int _recoverHp) {
			// Revival goes through Heal, so while a CURSE ailment is present the recovered amount
			// becomes 0.
			Heal(_actorId, _recoverHp);

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyRevive();
				SetAnimationIdle();
			});
		}

		//攻撃
		[CommandMethod]
		public void ChangePhaseAttack(float _x, float _y, float _z, List<string> _targets, bool _isCritical) {
			// A fresh AttackInformation replaces atkInfo on each attack; its attack type comes
			// from info.actionType.
			AttackInformation _attackInfo = new AttackInformation();
			_attackInfo.targets = _targets;
			_attackInfo.IsCritical = _isCritical;
			_attackInfo.SetActorId(actorId);
			_attackInfo.parameter = null;
			_attackInfo.SetAttackType((BattleConst.AttackType)info.actionType);
			atkInfo = _attackInfo;

			SetAnimation(CharacterConst.CharacterState.ATTACK);

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyAttack(new Vector3(_x, _y, _z));
			});
		}

		//回復
		[CommandMethod]
		public void Heal(string _actorId, int _value) {
			// Under CURSE the heal still happens as an event, but with amount 0 and no healer, so
			// HP does not change and no healed line is posted.
			if(this.GetAilment(SkillConst.StatusAliment.CURSE, BattleConst.AttackType.NONE)) {
				_actorId = string.Empty;
				_value = 0;
			}

			HealInformation _healInfo = new HealInformation();
			_healInfo.SetActorId(_actorId);
			_healInfo.value = _value;
			// AddHp caps the result at AffectHP(), so healing beyond the maximum is lost.
			AddHp(_healInfo.value);

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyHeal(_healInfo);
			});

			// The healed line is shown only when a character other than this one did the healing.
			if( !string.IsNullOrEmpty(_healInfo.actorId) && _healInfo.actorId.CompareTo(this.actorId) != 0 ){
				object[] _notify = new object[] { TextID.CharaSerifType.Healed, false, this.actorId };
				NotificationCenter.Instance.PostNotification("GlobalNotifyShowCharacterSerif", _notify);
			}
		}

		//ダメージ
		[CommandMethod]
		public void ChangePhaseDamage(string _actorId, int _value, bool _isCritical, int _attackType, string _effectPath, bool _isHeavy, float _skillPoint, int _element, int _bonus) {
			BattleConst.COUNTER _counter = BattleConst.COUNTER.NORMAL;
			// Damage whose actor id is the literal "1000000" changes HP and the gauge without
			// starting a damage animation.
			if(_actorId != "1000000"){
				// Heavy hits use DAMAGE_HEAVY unless knock-back is blocked; either phase goes
				// through SetAnimation, so the priority and boss rules apply.
				if(_isHeavy && !this.IsInvalidKnockBack()) {
					SetAnimation(CharacterConst.CharacterState.DAMAGE_HEAVY);
				} else {
					SetAnimation(CharacterConst.CharacterState.DAMAGE);
				}
			}

			// Mirror bonuses pick the counter kind from this character's side: ENEMY_MIRROR for
			// enemies, ALLY_MIRRLE for any other party type.
			if(BattleConst.IsBonusMirror((BattleConst.Bonus)_bonus)) {
				_counter = partyType == CharacterConst.PartyType.ENEMY ? BattleConst.COUNTER.ENEMY_MIRROR : BattleConst.COUNTER.ALLY_MIRRLE;
			}

			// HP is lowered before the gauge rises, so on a hit that brings HP to 0 the gauge is
			// first reset inside AddHp and then AddSkillPoint runs.
			AddHp(_value * -1);
			AddSkillPoint(_skillPoint);

			//眠り中なら永久眠り状態異常を解除
			if (IsAilment (SkillConst.StatusAliment.SLEEP)) RemoveAilment (SkillConst.StatusAliment.SLEEP);

			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyDamage(_effectPath, _value, (BattleConst.AttackType)_attackType, _isCritical, (BattleConst.Element)_element, (BattleConst.Bonus)_bonus, _counter);
			});
		}
		//エフェクト再生
		[CommandMethod]
		public void ShowEffectRoot(string _effectPath) {
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyShowEffectRoot(_effectPath);
			});
		}
		//HP追加
		[CommandMethod]
		public void AddHp(int _value) {
			// HP is clamped to 0..AffectHP(); reaching 0 also empties the skill gauge.
			int resultHp = currentHp + _value;
			int maxHp = AffectHP();
			if(maxHp < resultHp) {
				resultHp = maxHp;
			} else if(resultHp <= 0) {
				resultHp = 0;
				ResetSkillPoint();
			}
			//危険状態判定
			if(currentHp > (maxHp / 5) && resultHp <= (maxHp / 5)) {
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyHPDanger();
				});
				object[] _nofity = new object[] { TextID.CharaSerifType.Danger, false, this.actorId };
				NotificationCenter.Instance.PostNotification("GlobalNotifyShowCharacterSerif", _nofity);
			}
			if(currentHp <= (maxHp / 5) && resultHp > (maxHp / 5)) {
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyHPNormal();
				});
			}
			//増加もしくは減少した
			if(currentHp != resultHp) {
				// The else-if chain posts at most one boss threshold per call, checking 0 first:
				// with max 1000, a drop from 800 to 200 posts only Hp25, not Hp50 or Hp75.
				if(this.IsBoss()) {
					if(currentHp > 0 && resultHp <= 0) {
						NotificationCenter.Instance.PostNotification("GlobalNotifyBossHp0");
					} else if(currentHp > (maxHp * 0.25f) && resultHp <= (maxHp * 0.25f)) {
						NotificationCenter.Instance.PostNotification("GlobalNotifyBossHp25");
					} else if(currentHp > (maxHp * 0.50f) && resultHp <= (maxHp * 0.50f)) {
						NotificationCenter.Instance.PostNotification("GlobalNotifyBossHp50");
					} else if(currentHp > (maxHp * 0.75f) && resultHp <= (maxHp * 0.75f)) {
						NotificationCenter.Instance.PostNotification("GlobalNotifyBossHp75");
					}
				}

				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyChangeHp(maxHp, currentHp, resultHp, false);
				});
				// currentHp is written last, after the callback has received old and new values;
				// an unchanged value sends no HP callback.
				currentHp = resultHp;
			}
		}
				//キャラクター通常攻撃デルタ追加
		[CommandMethod]
		public void AddAttackDelta(float _deltaTime) {
			// The attack timer stops at actionInterval and stays there until ResetAttackDelta or
			// SetAttackInterval changes it.
			actionDeltaTime += _deltaTime;
			if(actionInterval <= actionDeltaTime) actionDeltaTime = actionInterval;
		}
		//キャラクター通常攻撃デルタリセット
		[CommandMethod]
		public void ResetAttackDelta() {
			actionDeltaTime = 0.0f;
			// Resetting the timer also clears moveType to NONE.
			moveType = BattleConst.CharacterMoveType.NONE;
		}
		public void SetAttackDeltaMax() {
			actionDeltaTime = actionInterval;
		}
		public bool IsAttackFullCharge() {
			// A zero interval never counts as charged, even though the delta would equal it.
			return (actionInterval != 0.0f && actionInterval <= actionDeltaTime);
		}

		//スキルポイント
		[CommandMethod]
		public void AddSkillPoint(float _point) {
			if(_point == 0.0f) return;
			// Points are converted to gauge time as a share of skillInterval: with an interval of
			// 10, 20 points add 2 units of delta, which AddSkillDelta turns back into +20 points.
			AddSkillDelta((skillInterval / 100) * _point);
		}
		//キャラクタースキルデルタ追加
		[CommandMethod]
		public void AddSkillDelta(float _deltaTime) {
			// Blocked while defeated or while an ailment sets the SKILL_CHARGE bit; a negative
			// delta can lower the gauge, whose stored points are floored at 0 below.
			if(!IsEnableActionSkillCharge()) return;

			skillDeltaTime += _deltaTime;
			if(skillInterval <= skillDeltaTime) skillDeltaTime = skillInterval;

			// Gauge = elapsed / interval * 100: with an interval of 8 and a delta of 6, the gauge
			// is 75.
			float _skillPoint = (skillDeltaTime / skillInterval) * 100;
			if(MaxSkillPoint < _skillPoint) {
				_skillPoint = MaxSkillPoint;
			} else if(_skillPoint <= 0) {
				_skillPoint = 0;
			}
			// Listeners are only called when the value changes, and they receive it truncated to
			// int.
			if(skillPoint != _skillPoint) {
				skillPoint = _skillPoint;
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyChangeSkillPoint(MaxSkillPoint, (int)skillPoint);
				});
			}
		}
		//キャラクタースキルデルタリセット
		[CommandMethod]
		public void ResetSkillPoint() {
			// Does nothing when the gauge is already 0, so the flag and the listeners are left
			// untouched in that case.
			if(0 < skillPoint) {
				skillPoint = 0;
				skillDeltaTime = 0;
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyChangeSkillPoint(MaxSkillPoint, (int)skillPoint);
				});

				// Going through the property notifies listeners that the skill is no longer
				// available.
				IsActionSkillEnable = false;
			}
		}

		//スキル発動
		[CommandMethod]
		public void CreateSkillNotification(int _playerId, int _skillId) {
			// Only posts a request with the player id, this actor and the skill id; the skill
			// itself is built by whatever handles that notification.
			NotificationCenter.Instance.PostNotification("GlobalNotifySkillCreateCommand", new object[] { _playerId, actorId, _skillId });
		}

		//次の行動インデックス
		[CommandMethod]
		public void SetNextAction(int _actionIndex) {
			// Only stores the index; ActionIndex reads it back.
			actionIndex = _actionIndex;
		}

		//攻撃対象選択
		[CommandMethod]
		public virtual void SetTargetPlayer(int _targetPlayerId) {
			// Posts only the target player id, not this actor's id.
			NotificationCenter.Instance.PostNotification("GlobalNotifyTargetPlayer", new object[] { _targetPlayerId });
		}

		//撃破された
		public void DefeatEnemy() {
			// Notifies listeners and posts a Defeat serif line for this actor.
			notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				_listener.NotifyDefeatEnemy();
			});
			object[] _notify = new object[] { TextID.CharaSerifType.Defeat, false, this.actorId };
			NotificationCenter.Instance.PostNotification("GlobalNotifyShowCharacterSerif", _notify);
		}

		//--------------------------------------------------------------------------------
		//ログ
		//--------------------------------------------------------------------------------
		private void Log(string str) {
		}

		// サーバー情報から更新
		//--------------------------------------------------------------------------------
		//キャラクターHP
		//--------------------------------------------------------------------------------
		public bool UpdateCharacterHP() {
			// Without server parameters nothing changes and false is returned.
			if(info.connectParameters == null) return false;
			this.currentHp = info.connectParameters.hp;
			this.notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
				// Server HP is applied as given, without clamping; listeners get the base info.hp
				// as maximum, old and new both set to the new value, and _isInstantly true.
				_listener.NotifyChangeHp(info.hp, currentHp, currentHp, true);
			});
			// Returns true, after the InitDefeat callback, when server HP is 0 or less; currentHp
			// keeps the server value rather than the -1 defeat marker.
			if(currentHp <= 0) {
				notify.Notify<IChangeParamListener>((IChangeParamListener _listener) => {
					_listener.NotifyInitDefeat();
				});
				return true;
			}
			return false;
		}

		//--------------------------------------------------------------------------------
		//キャラクタースキルポイント
		//--------------------------------------------------------------------------------
		public void UpdateCharacterSkillPoint() {
			if(info.connectParameters == null) return;
			// The interval is recomputed first because AddSkillPoint converts points to time using
			// skillInterval.
			skillInterval = CalculateCharacterBase.SkillChageTime(this);
			AddSkillPoint(info.connectParameters.skillPoint);
		}

		//--------------------------------------------------------------------------------
		//ステータス効果
		//--------------------------------------------------------------------------------
		public void UpdateEffectParams() {
			if(info.connectParameters == null) return;
			if(info.connectParameters.effects == null) return;
			// Each server effect, read from the keys "id", "type", "value" and "count", goes
			// through AddEffectParam, so cancellation, immunities, HP adjustment and notifications
			// apply as for a live effect; null entries are skipped.
			for(int i = 0; i < info.connectParameters.effects.Count; i++) {
				Dictionary<string, object> effect = info.connectParameters.effects[i];
				if(effect == null) continue;
				//ステータス異常
				AddEffectParam(
					(CharacterConst.Parameter)(effect["id"].ToInt()),
					(BattleConst.EffectParamsType)(effect["type"].ToInt()),
					effect["value"].ToInt(),
					effect["count"].ToInt()
				);
			}
		}

		//--------------------------------------------------------------------------------
		//状態異常
		//--------------------------------------------------------------------------------
		public void UpdateAilments() {
			if(info.connectParameters == null) return;
			if(info.connectParameters.ailments == null) return;
			// Server ailments are re-added as TEMPORARY through AddAilment, so the immunity roll
			// and the group cleanups run again for each one; null entries are skipped.
			for(int i = 0; i < info.connectParameters.ailments.Count; i++) {
				Dictionary<string, object> ailment = info.connectParameters.ailments[i];
				if(ailment == null) continue;

				//ステータス異常
				AddAilment(
					(SkillConst.StatusAliment)(ailment["id"].ToInt()),
					ailment["action_count"].ToInt(),
					ailment["value"].ToInt(),
					(BattleConst.AttackType)(ailment["attack_type"].ToInt()),
					(BattleConst.Element)(ailment["element"].ToInt()),
					BattleConst.EffectParamsType.TEMPORARY
				);
			}
		}
	}
}
