/*
 * Represents one connect battle participant, which is either local, an NPC or a remote player,
 * together with its party characters and the actors spawned for it. Actors live in a dictionary
 * keyed by actor id, mirrored into an array that is rebuilt on each add and used for all
 * iteration. Each frame Update advances ultimate time and runs actor logic. AutoPlay then fires
 * ultimate bursts and action skills automatically for the local player in auto mode and for NPCs.
 * Remote players only run their actors' skill logic.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

namespace Saga {
	/// <summary>
	/// 連戦バトル時に生成されるPlayer情報
	/// </summary>
    public class ConnectBattlePlayer {
		#region Public Field
		/// <summary>プレイヤーID</summary>
		private int playerIdField = -1;
		/// <summary>名前</summary>
		private string nameField = string.Empty;
		/// <summary>レベル</summary>
		private int levelField = 1;
		/// <summary>フォーメーションの位置</summary>
		private int placementField = 0;
		/// <summary>アイコンのID</summary>
		private int iconIdField = -1;
		/// <summary>フレームのID</summary>
		private int frameIdField = -1;
		/// <summary>準備状態</summary>
		private BattleConst.ConnectBattlePlayerState stateField = BattleConst.ConnectBattlePlayerState.LOADING;
		/// <summary>ローカルかどうか</summary>
		public readonly bool IsLocal = false;
		#endregion //Public Field

		#region Private Field
        /// <summary>パーティに所属しているキャラクターのリスト</summary>
        protected List<Character> characters = new List<Character>();

        /// <summary>アクターの配列のコピー。playerId/actorId/lastCachedPos</summary>
        protected Dictionary<string, Actor> actors = new Dictionary<string, Actor>();
        /// <summary>アクターの配列のコピー</summary>
        protected Actor[] actorListCopy = new Actor[0];

		private int maxHp = 1;
		private int currentHp = 0;
		private int totalPower = 0;
		private bool isNpc;
		/// <summary>
		/// 使用中のスキルかどうか
		/// </summary>
		private bool isUsingSkill = false;
		/// <summary>
		/// 極限バーストポイント
		/// </summary>
		private int ultimatePoint;
		/// <summary>
		/// 極限状態になる間隔
		/// </summary>
		private float ultimateInterval;
		private float ultimateDeltaTime;
		/// <summary>
		/// オート発動用
		/// </summary>
		private IEnumerator autoSkillIntervalCoroutime;
		public float autoUltimateCounter = 0f;
		public float autoSkillCounter = 0f;
		#endregion //Private Field
        
        #region Accessor
		public int PlayerId { get { return playerIdField; } }
		public string Name { get { return nameField; } }
		public int Level { get { return levelField; } }
		public int Placement { get { return placementField; } }
		public int IconId { get { return iconIdField; } }
		public int IconFrameId { get { return frameIdField; } }
        public Actor[] Actors { get { return actorListCopy; } }
        public int ActorCount { get { if (this.Actors != null) return this.Actors.Length; return 0; } }
        public int MaxHP { get { return maxHp; } }
        public int CurrentHP { get { return currentHp; } }
        /// <summary>
        /// Setting the power also recomputes ultimateInterval, the time CalcNpcUltimateDelta treats
        /// as a full 100 points.
        /// </summary>
        public int TotalPower { get { return totalPower; } set { totalPower = value; ultimateInterval = CalculateBattle.UltimateburstChageTime(); } }
		public bool IsReady { get { return stateField == BattleConst.ConnectBattlePlayerState.READY; } }
		public bool OnBattle { get { return stateField == BattleConst.ConnectBattlePlayerState.ON_BATTLE; } }
		public BattleConst.ConnectBattlePlayerState State { get { return stateField; } }
		public bool IsUsingSkill { get { return isUsingSkill; } set { isUsingSkill = value; } }
		public int UltimatePoint { get { return ultimatePoint; } set { ultimatePoint = value; } }
        #endregion //accessor

        #region Accessor (Character)
		public List<Character> Party { get { return characters; } }
		public bool IsNpc { get { return this.isNpc; } }
		#endregion //accessor (Character)

		#region Public (General)
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_isLocal">プレイヤーかどうか</param>
		/// <param name="_playerId">プレイヤーID</param>
		/// <param name="_name">名前</param>
		/// <param name="_level">レベル</param>
		/// <param name="_placement">フォーメーションの位置</param>
		/// <param name="_iconId">アイコンのID</param>
		/// <param name="_frameId">フレームのID</param>
		/// <param name="_isReady">準備状態</param>
		/// <param name="_isNpc">NPCかどうか</param>
		public ConnectBattlePlayer(bool _isLocal, int _playerId, string _name, int _level, int _placement, int _iconId, int _frameId, bool _isReady, bool _isNpc = false) {
			this.IsLocal = _isLocal;
			this.playerIdField = _playerId;
			this.nameField = _name;
			this.levelField = _level;
			this.placementField = _placement;
			this.iconIdField = _iconId;
			this.frameIdField = _frameId;
			// A ready flag only reaches LOADING_READY here; READY is set later through
			// ChangeState.
			if (_isReady) {
				this.stateField = BattleConst.ConnectBattlePlayerState.LOADING_READY;
			} else {
				this.stateField = BattleConst.ConnectBattlePlayerState.LOADING;
			}
			this.isNpc = _isNpc;
			this.isUsingSkill = false;
		}
		#endregion //Public

        #region Public (Character)
        public void ChangeState(BattleConst.ConnectBattlePlayerState _state) {
			this.stateField = _state;
		}
		/// <summary>
		/// Add character to party.
		/// </summary>
		/// <param name="_character">Character.</param>
		public void AddNewCharacter(Character _character) {
			if (_character != null) {
				characters.Add(_character);
			}
		}
		#endregion //Public (Character)

        #region Public (Actor)
        /// <summary>
        /// プレイヤーが持つActorの追加
        /// </summary>
        public void AddNewActor(string _actorId, Actor _actor) {
            // An id already present is ignored, so the first actor registered under it stays and
            // the array is not rebuilt.
            if (!this.actors.ContainsKey(_actorId)) {
                this.actors[_actorId] = _actor;
                this.RebuildActorListCopies();
            }
        }
        /// <summary>
        /// RebuildActorListCopies
        /// </summary>
        private void RebuildActorListCopies() {
            // CopyTo fills an existing array and throws if it is too short, so a new array sized
            // to the current count is needed; its order is the dictionary's enumeration order.
            this.actorListCopy = new Actor[actors.Count];    // 消してからでないと駄目
            this.actors.Values.CopyTo(this.actorListCopy, 0);
        }
        /// <summary>
        /// プレイヤーがもっている指定アクターを返す
        /// </summary>
        public Actor GetActor(string _actorId) {
            return (this.actors != null && this.actors.ContainsKey(_actorId)) ? this.actors[_actorId] : null;
        }
        /// <summary>
        /// プレイヤー生成のアクターを全て破棄する
        /// </summary>
        public void RemoveAllActor() {
            for (int i = 0; i < this.actorListCopy.Length; ++i) {
                var view = this.actorListCopy[i].view as CharacterBaseView;
                if (view != null) {
                    view.Dispose(false);
                }
            }
        }
        #endregion //Public (Actor)
		
		#region Public (Updatable)
		/// <summary>
		/// プレイヤーのスペック
		/// </summary>
		/// <remarks>
		/// 計算もする。
		/// </remarks>
        public bool CalcPlayerLife() {
            // Sums maximum and current HP over actors whose model is a CharacterBaseModel. It
            // returns true only when either total differs from the stored one. Example: hp 500 and
            // 300 with current 500 and 100 give 800 and 600. The first call returns true because
            // the fields start at 1 and 0, and a repeat with no damage returns false.
            int calcMaxHp = 0;
            int calcCurrentHp = 0;
            for (int i = 0;i < this.actorListCopy.Length;i ++) {
                var model = this.actorListCopy[i].model as CharacterBaseModel;
                if (model != null) {
                    calcMaxHp += model.info.hp;
                    calcCurrentHp += model.currentHp;
                }
            }
            if (calcMaxHp != this.maxHp || calcCurrentHp != this.currentHp) {
                this.maxHp = calcMaxHp;
                this.currentHp = calcCurrentHp;
                return true;
            }
			return false;
        }
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="_model">ConnectBattleModelクラス</param>
		public void Update(ConnectBattleModel _model) {
			if (this.IsLocal && _model.currentPhase == BattleConst.QuestBattlePhase.ULTIMATE_BURST) {
				return;
			}
			// Relies on the enum order: states declared before LOADING_READY, such as LOADING,
			// mean the player is still loading.
			if (this.State < BattleConst.ConnectBattlePlayerState.LOADING_READY) {
				//準備未完了
				return;
			}
			// READY turns into ON_BATTLE on the first Update call after it is set.
			if (this.State == BattleConst.ConnectBattlePlayerState.READY) {
				this.stateField = BattleConst.ConnectBattlePlayerState.ON_BATTLE;
			}
			// Ultimate time accrues in the shared model for the local player and in this object's
			// own counter for an NPC. It does not accrue for a remote player.
			if (this.IsLocal) {
				_model.AddUltimateDelta(Time.deltaTime);
			} else if (this.IsNpc) {
				this.CalcNpcUltimateDelta(Time.deltaTime);
			}
			for (int i = 0;i < this.ActorCount;i ++) {
				Actor actor = this.Actors[i];
				if (actor == null) {
					continue;
				}
				// AI output for local and NPC actors is queued on the BattleLogicManager, while a
				// remote actor's skill logic runs without its result being collected.
				if (this.IsLocal || this.IsNpc) {	//ローカルとNPCは計算する
					ActorAI ai = actor.CurrentLogic;
					if (ai != null) {
						Singleton<BattleLogicManager>.Instance.AddRange(ai.RunBattleWaveMain());
					}
				} else {	//相手プレイヤーはデータから演算する
					if (actor.skillLogic != null) {
						actor.skillLogic.RunBattleWaveMain();
					}
				}
			}
		}
		/// <summary>
		/// Counts autoSkillCounter down by the frame time, one step per MoveNext. AutoPlay steps it
		/// by hand rather than Unity running it, so it only advances while AutoPlay is called for
		/// this player.
		/// </summary>
		private IEnumerator AutoSkillInterval() {
			while (this.autoSkillCounter > 0f) {
				this.autoSkillCounter -= Time.deltaTime;
				yield return null;
			}
			this.autoSkillCounter = 0f;
		}
		/// <summary>
		/// オート
		/// </summary>
		/// <param name="_controller">Controller.</param>
		public void AutoPlay(ConnectBattleController _controller, ConnectBattleModel _model) {
			if (this.IsLocal) { //ローカル
				if (!_model.autoPlay) {	//オートモードOFF
					return;
				}
				if (_model.currentPhase == BattleConst.QuestBattlePhase.ULTIMATE_BURST) {	//極限状態中
					return;
				}
				// With full points and no countdown running, the local player enters ultimate mode
				// at once and a one-second countdown starts; the burst fires when the countdown
				// ends, about 60 calls at a deltaTime of 0.0167.
				if (this.autoUltimateCounter == 0f && _model.ultimatePoint >= _model.MaxUltimatePoint) {
					_controller.AutoUltimateMode();
					this.autoUltimateCounter = 1f;
				}
			} else if (this.IsNpc) {	//NPC
				// NPCs skip the mode switch and compare their own points, capped at 100, with the
				// model's maximum.
				if (this.autoUltimateCounter == 0f && this.ultimatePoint >= _model.MaxUltimatePoint) {
					this.autoUltimateCounter = 1f;
				}
			} else {	//コンタクトプレイヤー（サーバから受信）
				return;
			}
			// No auto skill starts while an ultimate countdown runs. The counter is reset to
			// exactly 0 so the zero checks above can start the next countdown.
			if (this.autoUltimateCounter > 0f) {
				this.autoUltimateCounter -= Time.deltaTime;
				if (this.autoUltimateCounter <= 0f) {
					_controller.AutoUltimateBurst(this);
					this.autoUltimateCounter = 0f;
				}
			} else if (this.autoSkillCounter <= 0f) {
				// Only the first enabled actor with a CharacterBaseModel, a full gauge, an enabled
				// action skill and a non-null skill fires, so at most one skill starts per call.
				for (int i = 0;i < this.ActorCount;i ++) {
					Actor actor = this.Actors[i];
					if (actor == null) {
						continue;
					}
					if (!actor.controller.IsEnable()) {//生きているか？
						continue;
					}
					CharacterBaseModel model = actor.model as CharacterBaseModel;
					if (model == null) {
						continue;
					}
					if (model.IsActionSkillPointFull() && model.IsActionSkillEnable) {
						Skill skill = model.info.GetActionSkill();
						if (skill == null) {
							continue;
						}
						_controller.GlobalNotifySkillCreate(model.actorId, skill);
						this.autoSkillIntervalCoroutime = AutoSkillInterval();
						// Starts a one-second wait before the next auto skill; the new coroutine
						// is stepped below in this same call, so the first frame's time is removed
						// at once.
						this.autoSkillCounter = 1f;
						break;
					}
				}
			}
			// When the countdown loop ends, MoveNext returns false and the coroutine is dropped,
			// leaving autoSkillCounter at 0 so the skill search can run again.
			if (this.autoSkillIntervalCoroutime != null) {
				if (!this.autoSkillIntervalCoroutime.MoveNext()) {
					this.autoSkillIntervalCoroutime = null;
				}
			}
		}
		#endregion //Public (Updatable)

		#region Public (NPC)
		/// <summary>
		/// ウルトラポイントをリセットする。
		/// </summary>
		public void ResetNpcUltimatePoint() {
			this.ultimatePoint = 0;
			this.ultimateDeltaTime = 0f;
		}
		/// <summary>
		/// ウルトラポイントをセットする。
		/// </summary>
		public void SetNpcUltimatePoint() {
			// Converts the stored percentage back to elapsed time and adds it to the accumulator.
			// Example: an interval of 20 seconds with 50 points adds 10 seconds, which from an
			// empty accumulator gives 50 points again.
			this.CalcNpcUltimateDelta(this.ultimateInterval / 100f * this.ultimatePoint);
		}
		/// <summary>
		/// ウルトラポイント算出
		/// </summary>
		/// <param name="_deltaTime"></param>
		private void CalcNpcUltimateDelta(float _deltaTime) {
			// Time accrues up to the interval, and the points are its whole percentage, truncated
			// and kept within 0 to 100. Example: interval 20 with 7.5 seconds accrued gives
			// (int)37.5 = 37, and 25 seconds are clamped to 20 and give 100.
			this.ultimateDeltaTime += _deltaTime;
			if (this.ultimateInterval <= this.ultimateDeltaTime) {
				this.ultimateDeltaTime = this.ultimateInterval;
			}
			int newUltimatePoint = (int)(this.ultimateDeltaTime / this.ultimateInterval * 100);
			if (100 <= newUltimatePoint) {
				newUltimatePoint = 100;
			} else if (newUltimatePoint <= 0) {
				newUltimatePoint = 0;
			}
			if (this.ultimatePoint != newUltimatePoint) {
				this.ultimatePoint = newUltimatePoint;
			}
		}
		#endregion //Public (NPC)
    }
}
