/*
 * Holds the state of one battle and routes most battle events through it. Actors are registered in
 * a dictionary under string ids taken from a counter, and removal is normally deferred: ids are
 * queued and RemoveActorUpdate disposes them later. InitBattle fills battleParam from a source
 * table, and the typed properties and WaveInit read it back, so InitBattle must run before any key
 * that is read without a fallback. Ultimate gauges store elapsed charge time and derive a 0 to 100
 * point from it. Pause levels are kept as a bitmask pushed onto every registered actor, and UI
 * listeners are reached through the NotifyHandler.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Owns partyManager and notify and releases them in Dispose; actorList is not cleared there,
	/// so actors still registered at that point are not disposed by this class.
	/// </summary>
	public class BattleModel : System.IDisposable
	{
		// バトル状態事通知.
		public interface IBattleStateListener : NotifyHandler.INotifyListener
		{
			/// <summary>
			/// Raised by WaveInit once waveTimer has been chosen for the current waveCount and
			/// before the per-wave battle values are reset.
			/// </summary>
			void NotifyWaveInit();
			/// <summary>
			/// Raised by WaveStart with no arguments; the model changes no state of its own when a
			/// wave starts.
			/// </summary>
			void NotifyWaveStart();
			void NotifyWaveEnd();
		}

		// UIステータス変更通知.
		public interface IChangeUIStatusListener : NotifyHandler.INotifyListener
		{
			/// <summary>
			/// Raised by AddMana after dropMana has been written; it carries no arguments.
			/// </summary>
			void NotifyAddMana();
			/// <summary>
			/// Receives MaxUltimatePoint (100) and the current player point in the range 0 to 100.
			/// ResetUltimetePoint raises it every time, AddUltimateDelta raises it only when the
			/// integer point changes, and the enemy gauge never raises it.
			/// </summary>
			void NotifyAddUltimateGuage(int _max, int _current);
		}

		// バトルフェイズ.
		public BattleConst.QuestBattlePhase currentPhase = BattleConst.QuestBattlePhase.DEFAULT;
		public BattleConst.QuestBattlePhase nextPhase = BattleConst.QuestBattlePhase.DEFAULT;

		// バトルウェイブフェイズ.
		public BattleConst.QuestBattleWavePhase currentWavePhase = BattleConst.QuestBattleWavePhase.DEFAULT;
		public BattleConst.QuestBattleWavePhase nextWavePhase = BattleConst.QuestBattleWavePhase.DEFAULT;

		// プレイヤー情報.
		public Player player;


		// パーティ管理.
		public BattlePartyManager partyManager = null;

		// 配置座標.
		Vector3[] wavePositions = new Vector3[3];


		// 宝箱獲得.
		public int dropTreasure = 0;
		// 防衛ミッション獲得マナ
		public int dropMana = 0;

		// 撃破した数
		public int defeatEnemies = 0;

		// UI通知.
		public NotifyHandler notify { get; private set; }

		// 高速再生.
		private bool highSpeedPlay = false;
		/// <summary>
		/// The getter returns the cached flag, not Time.timeScale, so a scale changed elsewhere is
		/// not reflected here.
		/// </summary>
		public bool HighSpeedPlay
		{
			get { return highSpeedPlay; }
			set
			{
				highSpeedPlay = value;
				// Time.timeScale is global in Unity, so high speed doubles every time-scaled
				// update in the scene, not only this battle's.
				Time.timeScale = (highSpeedPlay) ? 2.0f : 1.0f;
			}
		}

		// オート再生.
		public bool autoPlay = false;

		// ウェーブの制限時間
		public float waveTimer = 90;

		// ウェーブの種類数
		public int waveCount = 1;


		// ユニバースギアの最大チャージ.
		public int MaxUltimatePoint
		{
			// Fixed at 100 so that a gauge point equals the percentage of the charge interval that
			// has elapsed.
			get { return 100; }
		}
		/// <summary>
		/// Time needed for a full player charge. It is the divisor in AddUltimateDelta, so it must
		/// be set to a positive value before any charge is added.
		/// </summary>
		public float ultimateInterval;	// チャージ間隔
		/// <summary>
		/// Accumulated player charge time, capped at ultimateInterval; ultimatePoint is derived
		/// from it.
		/// </summary>
		public float ultimateDeltaTime;	// チャージ時間
		/// <summary>
		/// Derived from ultimateDeltaTime in AddUltimateDelta and kept within 0 to
		/// MaxUltimatePoint.
		/// </summary>
		public int ultimatePoint;		// 現在のチャージ量.

		// 敵のチャージ量.
		public int ultimatePointEnemy;
		/// <summary>
		/// Enemy counterpart of ultimateInterval, used as the divisor in AddUltimateDeltaEnemy, so
		/// it must also be positive before enemy charge is added.
		/// </summary>
		public float ultimateIntervalEnemy;	// チャージ間隔
		public float ultimateDeltaTimeEnemy;	// チャージ時間

		// ストーリー再生中かどうか.
		public bool isStoryPalying = false;

		// セリフ再生中かどうか.
		protected bool isSerfPalying = false;

		// 発動スキル.
		public List<string> skillUsers = new List<string>();
		public List<BattleSkillAI> passiveSkills = new List<BattleSkillAI>();


		/// <summary>
		/// アクター用ID.
		/// </summary>
		private int actorIdResource = 1;

		/// <summary>
		/// アクター管理ハッシュ.
		/// </summary>
		private Dictionary<string, Actor> actorList = new Dictionary<string, Actor>();

		/// <summary>
		/// アクター破棄リスト.
		/// </summary>
		private List<string> removeActorList = new List<string>();

		/// <summary>
		/// ポーズ処理中かどうか.
		/// </summary>
		private Actor.PauseLevel currentPauseLevel = Actor.PauseLevel.NONE;

		/// <summary>
		/// 与ダメージを集計.
		/// </summary>
		private Dictionary<CharacterConst.PartyType, AttackValuesTotalize> attackValuesTotals;

		/// <summary>
		/// バトル用
		/// </summary>
		public Dictionary<string, object> battleParam = new Dictionary<string, object>();

		/// <summary>
		/// バトル値. 分析用
		/// </summary>
		public BattleValuesTotalize battleValuesTotals;

		/// <summary>
		/// battleParam starts empty. Properties that check ContainsKey return their fallbacks until
		/// InitBattle runs, while those that index directly throw KeyNotFoundException.
		/// </summary>
		public BattleModel ()
		{
			// The party manager gets a back reference to this model.
			partyManager = new BattlePartyManager(this);
			notify = new NotifyHandler();
			attackValuesTotals = new Dictionary<CharacterConst.PartyType, AttackValuesTotalize>();
			battleValuesTotals = new BattleValuesTotalize();
		}

		/// <summary>
		/// アクターのユニークIDを作成します.
		/// </summary>
		/// <returns>The actor I.</returns>
		public string CreateActorId()
		{
			// Ids are decimal strings of a counter that starts at 1 and is never reset, so
			// characters, arrows and treasure boxes share one sequence ("1", "2", "3", ...) and
			// stay unique for the life of this model.
			string result = actorIdResource.ToString();
			actorIdResource++;

			return result;
		}

		/// <summary>
		/// アクターを追加します.
		/// </summary>
		/// <param name="_actor">Actor.</param>
		public void AddActor(Actor _actor)
		{
			// A second actor with an already registered id is silently ignored, so the first
			// registration wins.
			if (!actorList.ContainsKey(_actor.ActorId))
			{
				actorList.Add(_actor.ActorId, _actor);
			}
		}

		/// <summary>
		/// 指定アクターを削除予定リストへ追加.
		/// </summary>
		/// <param name="_actorId">Actor identiifer.</param>
		public void RemoveActorWithId(string _actorId)
		{
			// A null or unknown id is ignored because FindActor returns null for it.
			Actor targetActor = FindActor(_actorId);
			if (targetActor != null)
			{
				// RemoveActor only queues the id. The actor stays in actorList and can still be
				// found with FindActor until RemoveActorUpdate runs.
				RemoveActor(targetActor);
			}
		}

		/// <summary>
		/// 指定アクターを削除予定リストへ追加.
		/// </summary>
		/// <param name="_actor">Actor.</param>
		public void RemoveActor(Actor _actor)
		{
			// 削除予定リストへ追加.
			removeActorList.Add(_actor.ActorId);
		}

		/// <summary>
		/// キャラクターの破棄チェックを行わず強制削除
		/// mono behaviourはregister解除のため即時削除に.
		/// </summary>
		public void ForceRemoveActor(Actor _actor)
		{
			// Bypasses the queue and acts at once. It assumes the controller is a
			// CharacterBaseController, since the cast result is dereferenced directly. An actor
			// removed here should not also be in the removal queue, because RemoveActorUpdate
			// indexes actorList without a check.
			CharacterBaseController characterBaseController = _actor.controller as CharacterBaseController;
			GameObject.Destroy(characterBaseController.view.gameObject);
			
			string id = _actor.ActorId;
			_actor.Dispose(false);

			// The guard lets an actor that was never registered still be destroyed and disposed
			// without an exception.
			if (actorList.ContainsKey(id))
			{
				actorList.Remove(id);
			}
		}


		/// <summary>
		/// Finds the actor.
		/// </summary>
		/// <returns>The actor.</returns>
		/// <param name="_id">Identifier.</param>
		public Actor FindActor(string _id)
		{
			// The null check is needed because Dictionary.ContainsKey throws ArgumentNullException
			// on a null key.
			if (_id != null && actorList.ContainsKey(_id))
			{
				return actorList[_id];
			}
			return null;
		}

		/// <summary>
		/// アクターの削除を処理.
		/// </summary>
		public void RemoveActorUpdate()
		{
			if (removeActorList.Count <= 0)
			{
				return;
			}

			// Every queued id must still be registered, because the indexer throws
			// KeyNotFoundException for an absent id. Callers should therefore queue an id at most
			// once between updates.
			for (int i = 0; i < removeActorList.Count; i++)
			{
				string targetActorId = removeActorList[i];

				Actor targetActor = actorList[targetActorId];
				targetActor.Dispose(false);

				actorList.Remove(targetActorId);
			}

			// Count is re-read on each pass, so ids queued while an actor is being disposed are
			// handled in the same pass before the list is cleared.
			removeActorList.Clear();
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public virtual void Dispose()
		{
			// After this, partyManager, notify and both totals are null. Anything that notifies,
			// such as waves, mana or the player gauge, or that uses the party, would dereference
			// null, so Dispose must be the last call.
			partyManager.Dispose();
			partyManager = null;
			notify.Dispose();
			notify = null;

			attackValuesTotals = null;
			battleValuesTotals = null;
		}

		/// <summary>
		/// Gets the battle identifier.
		/// </summary>
		/// <value>The battle identifier.</value>
		public virtual int BattleId
		{
			get
			{
				// Falls back to 1 when the key is absent. A stored value must be a boxed int,
				// because unboxing to int from another numeric type throws InvalidCastException.
				int result = 1;
                if (battleParam.ContainsKey("battleId"))
                {
                    result = (int)battleParam["battleId"];
                }
                return result;
			}
		}

		/// <summary>
		/// Gets the stage identifier.
		/// </summary>
		/// <value>The stage identifier.</value>
		public int StageId
		{
			get
			{
                // Falls back to 701 when the key is absent. InitBattle stores its own fallback of
                // 701 when battleData has no stageId.
                int result = 701;
                if (battleParam.ContainsKey("stageId"))
                {
                    result = (int)battleParam["stageId"];
                }
                return result;
			}
		}

		/// <summary>
		/// Gets the quest identifier.
		/// </summary>
		/// <value>The quest identifier.</value>
		public int QuestId
		{
			get
			{
                int result = 1010;
                // A stored 0 counts as missing too. InitBattle writes 0 when the source lacks
                // questId, and that case also yields 1010.
                if (battleParam.ContainsKey("questId") && (int)battleParam["questId"] != 0)
                {
                    result = (int)battleParam["questId"];
                }
                return result;
			}
		}

		/// <summary>
		/// Gets the total enemies number.
		/// </summary>
		/// <value>The total enemies number.</value>
		public int TotalEnemiesNum
		{
			get
			{
				// Gives 0 before InitBattle. Afterwards it is the sum of the enemy counts across
				// all waves.
				int total = 0;
                if (battleParam.ContainsKey("totalEnemiesNum"))
                {
                    total = (int)battleParam["totalEnemiesNum"];
                }
                return total;
			}
		}

		/// <summary>
		/// Gets the wave max count.
		/// </summary>
		/// <value>The wave max count.</value>
		public int WaveMaxCount
		{
			get
			{
				// Falls back to 1 when the key is absent.
				return (battleParam.ContainsKey("waveMaxCount")) ? (int)battleParam["waveMaxCount"] : 1;
			}
		}

		/// <summary>
		/// Gets the reward mana.
		/// </summary>
		/// <value>The reward mana.</value>
		public int RewardMana
		{
			get
			{
				return (battleParam.ContainsKey("rewardMana")) ? (int)battleParam["rewardMana"] : 0;
			}
		}

		/// <summary>
		/// Gets the party units.
		/// </summary>
		/// <value>The party units.</value>
		public List<Character> PartyUnits
		{
			get
			{
				// No fallback. Before InitBattle this throws KeyNotFoundException. The list is the
				// same instance taken from InitBattle's source, not a copy.
				return (List<Character>)battleParam["party"];
			}
		}


		/// <summary>
		/// プレイヤー経験値.
		/// Gets the reward experience player.
		/// </summary>
		/// <value>The reward experience player.</value>
		public int ResultExpPlayer
		{
			get
			{
				// InitBattle does not write this key, so another step must store it in battleParam
				// before it is read.
				return (int)battleParam["resultExpPlayer"];
			}
		}

		/// <summary>
		/// リザルト時のプレイヤー経験値.
		/// Gets the reward experience player.
		/// </summary>
		/// <value>The reward experience player.</value>
		public int RewardExpPlayer
		{
			get
			{
				return (int)battleParam["rewardExpPlayer"];
			}
			set
			{
				// Overwrites the value that InitBattle copied from the source table.
				battleParam["rewardExpPlayer"] = value;
			}
		}

		/// <summary>
		/// 本体の経験値.
		/// Gets the current experience player.
		/// </summary>
		/// <value>The current experience player.</value>
		public int CurrentExpPlayer
		{
			get
			{
				// A snapshot of the player's experience taken when InitBattle ran, not a live
				// value.
				return (int)battleParam["currentExpPlayer"];
			}
		}

		/// <summary>
		/// ユニット経験値.
		///  Gets the reward experience character.
		/// </summary>
		/// <value>The reward experience character.</value>
		public int RewardExpCharacter
		{
			get
			{
				return (int)battleParam["rewardExpCharacter"];
			}
		}

		/// <summary>
		/// Gets the reward items.
		/// </summary>
		/// <value>The reward items.</value>
		public List<int> RewardItems
		{
			get
			{
				// May be null when the source table had no rewardItems.
				return (List<int>)battleParam["rewardItems"];
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is retry.
		/// </summary>
		/// <value><c>true</c> if this instance is retry; otherwise, <c>false</c>.</value>
		public bool IsRetry
		{
			get
			{
				return (bool)battleParam["retry"];
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is result star.
		/// </summary>
		/// <value><c>true</c> if this instance is result star; otherwise, <c>false</c>.</value>
		public bool IsResultStar
		{
			get
			{
				return (bool)battleParam["isResultStar"];
			}
		}

		/// <summary>
		/// Like IsRetry and IsResultStar, this throws until InitBattle has stored the key.
		/// </summary>
		public bool IsAutoEnable
		{
			get
			{
				return (bool)battleParam["isAutoEnable"];
			}
		}

		/// <summary>
		/// Initializes the quest battle parameter.
		/// </summary>
		/// <param name="_obj">Object.</param>
		public void InitBattle(Dictionary<string, object> _obj)
		{
			// Utility.GetTableData is given a fallback as its third argument, so each of these
			// keys is optional in the source.
			battleParam["battleId"] = Utility.GetTableData<int>(_obj, "battleId", 1);
			battleParam["questId"] = Utility.GetTableData<int>(_obj, "questId", 0);
			battleParam["rewardMana"] = Utility.GetTableData<int>(_obj, "rewardMana", 0);


			// battleData and party are required. A missing key throws KeyNotFoundException and a
			// wrong type throws InvalidCastException.
			var battle_data = (Dictionary<string, object>)_obj["battleData"];
			battleParam["party"] = (List<Character>)_obj["party"];

			int totalenemey_num = 0;
			int wave_count = 0; // WAVE数カウント.
			// Waves are read as wave1, wave2, ... until the first missing key. With wave1, wave2
			// and wave4 present, only two waves are counted and wave4 is ignored.
			for (int i = 1; ; ++i)
			{
				if (!battle_data.ContainsKey("wave" + i))
				{
					break;
				}
				var list_enemy = (List<Enemy>)battle_data["wave" + i];
				// Sorts ascending by each enemy's sort field in place, which also reorders the
				// list inside the caller's battleData. When battleId is 2 the source order is
				// kept.
				if (Extensions.ToInt(battleParam["battleId"]) != 2)
				{
					list_enemy.Sort((a, b) =>
					{
						return a.sort - b.sort;
					});
				}

				// Each wave is re-stored as enemy1, enemy2, ... For example, wave1 with 3 enemies
				// and wave2 with 5 gives waveMaxCount 2 and totalEnemiesNum 8.
				battleParam["enemy" + i] = list_enemy;
				totalenemey_num += list_enemy.Count;
				wave_count++;
			}

			// stageId is read from battleData, not from the outer table like the other keys.
			battleParam["stageId"] = Utility.GetTableData<int>(battle_data, "stageId", 701);

			battleParam["waveMaxCount"] = wave_count;
			battleParam["totalEnemiesNum"] = totalenemey_num;

			battleParam["rewardExpPlayer"] = Utility.GetTableData<int>(_obj, "rewardExpPlayer", 0);
			// Reads the current player through GameManager, so a player must exist when InitBattle
			// runs.
			battleParam["currentExpPlayer"] = GameManager.GetPlayer().currentExp;
			battleParam["rewardExpCharacter"] = Utility.GetTableData<int>(_obj, "rewardExpCharacter", 0);
			battleParam["rewardItems"] = Utility.GetTableData<List<int>>(_obj, "rewardItems", null);
			battleParam["retry"] = Utility.GetTableData<bool>(_obj, "retry", false);
			battleParam["isResultStar"] = Utility.GetTableData<bool>(_obj, "isResultStar", false);
			battleParam["isAutoEnable"] = Utility.GetTableData<bool>(_obj, "isAutoEnable", false);

			// Only three wave time keys exist; WaveInit chooses among them by waveCount.
			battleParam["wave1Time"] = Utility.GetTableData<int>(_obj, "wave1Time", 90);
			battleParam["wave2Time"] = Utility.GetTableData<int>(_obj, "wave2Time", 90);
			battleParam["wave3Time"] = Utility.GetTableData<int>(_obj, "wave3Time", 90);

			battleParam["retireStumina"] = Utility.GetTableData<int>(_obj, "retireStumina", 1);

			// Resets a static LifeCanvas flag, which affects every LifeCanvas user and not only
			// this model.
			LifeCanvas.isBalloonDisp = false;
		}

		/// <summary>
		/// ユニバースギアのチャージをリセット.
		/// </summary>
		public void ResetUltimetePoint()
		{
			// Always notifies, unlike AddUltimateDelta, so the UI is redrawn at 0/100 even when
			// the gauge was already empty.
			ultimatePoint = 0;
			ultimateDeltaTime = 0;

			notify.Notify<IChangeUIStatusListener>(_listener => _listener.NotifyAddUltimateGuage(MaxUltimatePoint, ultimatePoint));
		}

		/// <summary>
		/// ユニバースギアのポイントを加算.
		/// [ULTIMATEGUAGE]の方は毎秒？現在はTOTALつかってる.
		/// </summary>
		/// <param name="_point">加算ポイント.</param>
		public void AddUltimatePoint(float _point)
		{
			// A zero point is skipped. A negative point still passes through and lowers the stored
			// charge time.
			if (_point == 0)
			{
				return;
			}

			// Converts percentage points into charge time. With ultimateInterval 20 and _point 25,
			// 5 is added, and 5 / 20 * 100 gives 25 points.
			AddUltimateDelta(ultimateInterval / 100 * _point);
		}

		/// <summary>
		/// ユニバースギアのポイントを加算.
		/// </summary>
		/// <param name="_deltaTime">加算時間.</param>
		public void AddUltimateDelta(float _deltaTime)
		{
			// The stored time is capped only at the top. A negative total keeps the point at 0,
			// but later additions must first make up the deficit.
			ultimateDeltaTime += _deltaTime;

			// 最大値.
			if (ultimateInterval <= ultimateDeltaTime)
			{
				ultimateDeltaTime = ultimateInterval;
			}

			// 100分率.
			int nowUltimatePoint = (int)((ultimateDeltaTime / ultimateInterval) * 100);
			// The cast truncates toward zero. With interval 30 and delta 10, 10 / 30 * 100 = 33.3,
			// which becomes 33.
			if (MaxUltimatePoint <= nowUltimatePoint)
			{
				nowUltimatePoint = MaxUltimatePoint;
			}
			else if (nowUltimatePoint <= 0)
			{
				nowUltimatePoint = 0;
			}

			// Notifying only on a change means many small per-frame additions produce a UI update
			// only when the integer percentage moves.
			if (ultimatePoint != nowUltimatePoint)
			{
				ultimatePoint = nowUltimatePoint;

				notify.Notify<IChangeUIStatusListener>(_listener => _listener.NotifyAddUltimateGuage(MaxUltimatePoint, ultimatePoint));
			}
		}


		/// <summary>
		/// 敵のユニバースギアのチャージをリセット.
		/// </summary>
		public void ResetUltimetePointEnemy()
		{
			// Unlike the player reset, this sends no UI notification.
			ultimatePointEnemy = 0;
			ultimateDeltaTimeEnemy = 0;
		}
		
		/// <summary>
		/// 敵のユニバースギアのポイントを加算.
		/// [ULTIMATEGUAGE]の方は毎秒？現在はTOTALつかってる.
		/// </summary>
		/// <param name="_point">加算ポイント.</param>
		public void AddUltimatePointEnemy(float _point)
		{
			if (_point == 0)
			{
				return;
			}
			
			// Same percentage-to-time conversion as the player gauge, using the enemy interval.
			AddUltimateDeltaEnemy(ultimateIntervalEnemy / 100 * _point);
		}
		
		/// <summary>
		/// 敵のユニバースギアのポイントを加算.
		/// </summary>
		/// <param name="_deltaTime">加算時間.</param>
		public void AddUltimateDeltaEnemy(float _deltaTime)
		{
			ultimateDeltaTimeEnemy += _deltaTime;
			
			// 最大値.
			if (ultimateIntervalEnemy <= ultimateDeltaTimeEnemy)
			{
				ultimateDeltaTimeEnemy = ultimateIntervalEnemy;
			}
			
			// 100分率.
			int nowUltimatePoint = (int)((ultimateDeltaTimeEnemy / ultimateIntervalEnemy) * 100);
			if (MaxUltimatePoint <= nowUltimatePoint)
			{
				nowUltimatePoint = MaxUltimatePoint;
			}
			else if (nowUltimatePoint <= 0)
			{
				nowUltimatePoint = 0;
			}
			
			// The enemy point is updated silently; no listener is told.
			if (ultimatePointEnemy != nowUltimatePoint)
			{
				ultimatePointEnemy = nowUltimatePoint;
			}
		}

		/// <summary>
		/// キャラクターのユニバースギアを実行.
		/// </summary>
		/// <param name="_path">Path.</param>
		public virtual void NotifyExecuteUltimateburst(string _path, Vector3 _position, Quaternion _rotation)
		{
			
		}

		/// <summary>
		/// 生存者を全回復のユニバースギア.
		/// </summary>
		/// <param name="_value">Value.</param>
		public virtual List<BattleCommand> UltimateburstCureAll(float _value)
		{
			// Builds Heal commands without running them, and the caller decides what to do with
			// the list. Only enabled player characters are included.
			var listCommand = new List<BattleCommand>();
			string id = null;
			for (int i = 0; i < partyManager.playerParty.Count; ++i)
			{
				Actor actor = partyManager.playerParty[i];
				var character = actor.controller as CharacterBaseController;
				if (character == null)
				{
					continue;
				}

				if (!character.IsEnable())
				{
					continue;
				}

				// The amount is a fraction of the model's HP, truncated. For example, _value 0.3
				// with HP 1200 gives 360.
				int cureValue = (int)(_value * character.model.HP);
				listCommand.Add(new BattleCommand(id, "Heal", new List<object> { "-1", cureValue }));
			}
			return listCommand;
		}

		/// <summary>
		/// 有効なキャラクター勢力のユニバースギアゲージが溜まっているか.
		/// </summary>
		/// <returns><c>true</c>, if ultimate enabled was achieved, <c>false</c> otherwise.</returns>
		/// <param name="_type">Type.</param>
		public bool IsUltimateEnable(CharacterConst.PartyType _type)
		{
			// Any party type other than PLAYER selects the enemy party. An empty party returns
			// false.
			List<Actor> party = (_type == CharacterConst.PartyType.PLAYER) ? partyManager.playerParty : partyManager.enemyParty;

			// Actorのみで判定しないと前のウェーブのデッドキャラが可能性がある
			for (int i = 0; i < party.Count; ++i)
			{
				if (!party[i].controller.IsEnable())
				{
					continue;
				}
                // Assumes each enabled actor's model is a CharacterBaseModel, since a failed
                // as-cast would make the next call throw NullReferenceException.
                var character = party[i].model as CharacterBaseModel; // ModelがCharって変な感じだけど
                if (character.IsEnableSkill())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ターゲットを取得.
		/// </summary>
		/// <returns>The target.</returns>
		/// <param name="_actorId">Actor identifier.</param>
		/// <param name="_type">Type.</param>
		/// <param name="_sortType">Sort type.</param>
		/// <param name="_count">Count.</param>
		public virtual List<Actor> GetTargets(string _actorId, CharacterConst.PartyType _type, BattleConst.TargetSort _sortType = BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount _count = BattleConst.TargetCount.MAX_1)
		{
			// ToArray hands partyManager a snapshot, so party changes during target selection do
			// not affect it. Any type other than PLAYER selects the enemies.
			Actor[] targets = ((_type == CharacterConst.PartyType.PLAYER) ? partyManager.playerParty.ToArray() : partyManager.enemyParty.ToArray());
			return partyManager.GetTargets(targets, _sortType, _count);
		}
		
		
		/// <summary>
		/// 一番近いターゲットを取得.
		/// </summary>
		/// <returns>The target.</returns>
		/// <param name="_actorId">Actor identifier.</param>
		/// <param name="_type">Type.</param>
		public virtual Actor GetNearTarget(string _actorId, CharacterConst.PartyType _type)
		{
			return partyManager.GetNearTarget(_actorId, _type);
		}

		/// <summary>
		/// Adds the crusade parameter.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public void AddCrusadeParam(ref Dictionary<string, object> param)
		{
			// For each character with either damage taken or skill points, adds an entry keyed by
			// characterId holding damage = info.hp - currentHp and skill_point. For example, hp
			// 1000 and currentHp 750 give damage 250.
			Actor actor = null;
			Dictionary<string, object> struct_character = new Dictionary<string, object>();
			Dictionary<string, object> struct_enemy = new Dictionary<string, object>();

			var allCharacter = partyManager.AllCharacterList();
			for (int i = 0; i < allCharacter.Count; ++i)
			{
				actor = allCharacter[i];
				var character = actor.model as CharacterBaseModel;
				

				// オプションが無ければ送信しない. うまいやり方見つからなかった
				if (character.info.hp - character.currentHp == 0 && character.skillPoint == 0)
				{
					continue;
				}

				// Dictionary.Add throws ArgumentException if two characters on one side share a
				// characterId. Adding the two result keys to param also throws if it already holds
				// them, so call this once per param.
				var struct_party = (CharacterConst.IsPartyTypePlayer(character.partyType)) ? struct_character : struct_enemy;
				struct_party.Add(character.info.characterId.ToString(), new Dictionary<string, object>
					{
						{"damage", (int)(character.info.hp - character.currentHp)},
						{"skill_point", (int)character.skillPoint},
					});

			}
			
			param.Add("player_damages", struct_character);
			param.Add("enemy_damages", struct_enemy);
		}

		/// <summary>
		/// ウェーブの初期化.
		/// </summary>
		public void WaveInit()
		{
			// waveCount 2 or 3 picks that wave's time, and any other value, including 1, 0 or 4,
			// uses wave1Time. The int value is stored into the float timer.
			waveTimer = (int)battleParam["wave1Time"];
			if (waveCount == 2)
			{
				waveTimer = (int)battleParam["wave2Time"];
			}
			else if (waveCount == 3)
			{
				waveTimer = (int)battleParam["wave3Time"];

			}
			// Listeners are notified before InitBattleValues, so during the callback
			// battleValuesTotals still holds the previous wave's data.
			notify.Notify<IBattleStateListener>(_listener => _listener.NotifyWaveInit());

			// ログ用集計
			InitBattleValues();
		}

		/// <summary>
		/// ウェーブの開始.
		/// </summary>
		public void WaveStart()
		{
			notify.Notify<IBattleStateListener>(_listener => _listener.NotifyWaveStart());
		}

		/// <summary>
		/// ウェーブの終了.
		/// </summary>
		public void WaveEnd()
		{
			notify.Notify<IBattleStateListener>(_listener => _listener.NotifyWaveEnd());
		}

		/// <summary>
		/// 宝箱.
		/// </summary>
		/// <param name="_addTreasure">Add treasure.</param>
		public void AddTreasure(int _addTreasure)
		{
			// Accumulates the amount; a negative amount lowers the total.
			dropTreasure += _addTreasure;
		}

		[GlobalNotification]
		public virtual void GlobalNotifyShowCharacterSerif(int key, bool _isOnePlay, string _actorId = null)
		{
            
			// Nothing is shown while a story is playing. Otherwise either the named player actor
			// or a shuffled copy of the whole player party is tried in turn.
			if (isStoryPalying)
			{
				return;
			}

			Actor actor = null;
			List<Actor> randomActor = new List<Actor>();
			if (!string.IsNullOrEmpty(_actorId))
			{
				// 指定キャラ
				actor = partyManager.playerParty.Find(x => x.ActorId.Contains(_actorId));
				if (actor == null)
				{
					return;
				}

				randomActor.Add(actor);
			}
			else
			{
				// 不指定キャラ
				randomActor.AddRange(partyManager.playerParty);
				// Shuffle's result replaces the list, so the randomized order is whatever Shuffle
				// returns.
				randomActor = ListExtentions.Shuffle(randomActor);

			}

			CharacterBaseView characterBaseView = null;
			for (int i = 0; i < randomActor.Count; i++)
			{
				actor = randomActor[i];
				characterBaseView = actor.view as CharacterBaseView;
				// Unity's bool conversion is false for null or destroyed views. The loop stops at
				// the first view that accepts the line.
				if (characterBaseView && characterBaseView.ShowSerifText(key, _isOnePlay))
				{
					// セリフ表示.
					break;
				}
			}

            
			// 1回再生し終わったらデータ削除.
			if (_isOnePlay && actor && characterBaseView)
			{
				// For one-shot lines, the text is removed from the view the loop stopped on.
				characterBaseView.RemoveSerifText(key);
			}
            
		}


		/// <summary>
        /// 指定キャラのセリフを表示
        /// </summary>
        /// <param name="_text">セリフ</param>
        /// <param name="_actor">Actor.</param>
		public void ShowCharacterSerif(string _text, Actor _actor) {

            // Uses the ShowSerifText overload that takes explicit text, with 1 as its first
            // argument, and skips actors whose view is not a CharacterBaseView.
            if (isStoryPalying) {
				return;
			}

			CharacterBaseView characterBaseView = null;
            characterBaseView = _actor.view as CharacterBaseView;
            if (characterBaseView)
            {
                characterBaseView.ShowSerifText(1, _text);
            }

		}

		[GlobalNotification]
		public void GlobalNotifyTresureCreate(string _ownerActorId, int _count)
		{
			// The owner must be registered and have a CharacterBaseController, since both are
			// dereferenced. Each box comes from the pool built by CreateTresureBox; none are
			// created here.
			Actor owneractor = FindActor(_ownerActorId);
			var ownerModel = owneractor.controller as CharacterBaseController;
			for (int i = 0; i < _count; ++i)
			{
				// 箱得る
				Actor actorTreasureBox = GetTresutreBox();
				var treasureBoxView = actorTreasureBox.view as TresureView;
				treasureBoxView.gameObject.SetActive(true);
				// Places the box at the owner's view root position at the moment of the call.
				treasureBoxView.SetPosition(ownerModel.view.Root.transform.position);
			}
		}
		
		[GlobalNotification]
		public void GlobalNotifyTresureRemove(string _actorId)
		{
			// Only the box whose id equals _actorId is dropped from the pool.
			partyManager.tresureBoxs.RemoveAll(x => x.ActorId == _actorId);
			// The box leaves the pool first, then is queued for disposal, so GetTresutreBox cannot
			// hand it out again before RemoveActorUpdate.
			RemoveActorWithId(_actorId);
		}
		
		/// <summary>
		/// 使用中の宝箱の数.
		/// </summary>
		/// <returns>The tresure count.</returns>
		public int UseTresureCount()
		{
			// 当たり判定を発動中の宝箱の数.
			List<Actor> activeBox = partyManager.tresureBoxs.FindAll(x =>
			                                                         {
				// Boxes whose GameObject is activeSelf are counted as in use, and inactive ones
				// are counted as free.
				bool activeState = true;
				return x.view.gameObject.activeSelf == activeState;
			});
			return activeBox.Count;
		}
		
		/// <summary>
		/// 未使用の宝箱を取得.
		/// </summary>
		/// <returns>The tresure box.</returns>
		public Actor GetTresutreBox()
		{
			// Returns the first box whose GameObject is inactive, and an empty pool gives null.
			Actor actor = null;
			for (int i = 0; i < partyManager.tresureBoxs.Count; ++i)
			{
				actor = partyManager.tresureBoxs[i];
				if (actor.view.gameObject.activeSelf == false)
				{
					break;
				}
			}
			return actor;
		}

		/// <summary>
		/// 弓の生成
		/// 現状MoveLinearにしか対応していない.
		/// </summary>
		/// <param name="_attackActorId">Attack actor identifier.</param>
		/// <param name="_defenceActorId">Defence actor identifier.</param>
		[GlobalNotification]
		public virtual void GlobalNotifyArrowCreate(string _attackActorId, string _defenceActorId)
		{
			// 発射元.
			Actor attackActor = FindActor(_attackActorId);
			// The attacker must be registered with a CharacterBaseController. A missing defender
			// or an effect that cannot be fetched ends the call with no arrow and no registered
			// actor.
			var attackCharacter = attackActor.controller as CharacterBaseController;
			
			// 狙う的.
			Actor defenceActor = FindActor(_defenceActorId);
			if (defenceActor == null)
			{
				return;
			}
			var defenceCharacter = defenceActor.controller as CharacterBaseController;
			
			GameObject arrow = Singleton<EffectManager>.Instance.Get(attackCharacter.view.GetAttackEffectPath());
			if (arrow == null)
			{
				return;
			}
			
			arrow.transform.localPosition = attackCharacter.view.Emitter.position;
			
			// Reuses a MoveLinear already on the pooled effect and adds one only if it is missing.
			MoveLinear arrowMoveLinear = arrow.GetComponent<MoveLinear>();
			if (arrowMoveLinear == null)
			{
				arrowMoveLinear = arrow.AddComponent<MoveLinear>();
			}
			
			// The arrow gets its own id from the shared counter and is built without a controller.
			ActorModel arrowModel = new ActorModel(CreateActorId());
			Actor arrowActor = new Actor(arrowModel, arrowMoveLinear, null);
			
			AttackInformation atkInfo = attackCharacter.model.atkInfo;
			// The attack's parameters are refreshed from the attacker's model at launch, before
			// the arrival callback captures atkInfo.
			atkInfo.parameter = attackCharacter.model.AffectParameter();
			
			arrowMoveLinear.SetTarget(defenceCharacter.view.transform);
			
			NotifyUpdateArrowEnd(arrowMoveLinear, arrowActor, atkInfo);


			// Only MAGIC and REAR attackers override the speed, to 1 and 2. Other types keep
			// whatever Speed the MoveLinear already had.
			if (attackCharacter.model.info.type == CharacterConst.FormationType.MAGIC)
			{
				arrowMoveLinear.Speed = 1f;
			}

			if (attackCharacter.model.info.type == CharacterConst.FormationType.REAR)
			{
				arrowMoveLinear.Speed = 2f;
			}

			// Registering the arrow puts it in actorList, so Pause, Resume and SkillEffect reach
			// it while it flies.
			AddActor(arrowActor);
		}
		
		/// <summary>
		/// 矢系の攻撃が終わったら発行.
		/// </summary>
		/// <param name="_moveLinear">Move linear.</param>
		/// <param name="_actor">Actor.</param>
		/// <param name="_atkInfo">Atk info.</param>
		private void NotifyUpdateArrowEnd(MoveLinear _moveLinear, Actor _actor, AttackInformation _atkInfo)
		{
			// Assignment replaces any earlier end callback on this MoveLinear. The hit check is
			// posted first, and the actor is only queued, so it is disposed at the next
			// RemoveActorUpdate.
			_moveLinear.OnUpdateEndDelegate = () =>
			{
				if (_atkInfo != null)
				{
					Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyAttackHitCheck", new object[] { _atkInfo });
				}

				// 最後に破棄する.
				if (_actor != null)
				{
					RemoveActorWithId(_actor.ActorId);
				}
			};

		}

		/// <summary>
		/// マナを加算.
		/// </summary>
		/// <param name="_mana">Mana.</param>
		public void AddMana(int _mana)
		{
			dropMana = _mana;

			notify.Notify<IChangeUIStatusListener>(_listener => _listener.NotifyAddMana());
		}

		/// <summary>
		/// キャラクターのアクターを生成して登録.
		/// </summary>
		/// <returns>The character.</returns>
		/// <param name="_info">Info.</param>
		/// <param name="_type">Type.</param>
		public Actor CreateActor(Character _info, CharacterConst.PartyType _type, bool useCache = false)
		{
			// The new actor is registered in actorList only. Adding it to a party list is left to
			// the caller.
			string actorId = CreateActorId();
			Actor actor = Actor.CreateCharacterBase(actorId, _info, useCache);

			var characterBaseController = actor.controller as CharacterBaseController;
			characterBaseController.model.SetPartyType(_type);

			AddActor(actor);

			// The AI is attached after registration and is given the character model directly.
			actor.logic = new CharacterAI(this, characterBaseController.model);
			return actor;
		}

		/// <summary>
		/// スキルの生成.
		/// </summary>
		/// <param name="_ownerActorId">Owner actor identifier.</param>
		/// <param name="_skillId">Skill identifier.</param>
		public virtual void CreateSkillWithId(string _ownerActorId, int _skillId = 0)
		{
			// The owner must be registered with a CharacterBaseController. A missing skill for the
			// id, or one with a null param, returns without creating anything.
			Actor ownerActor = FindActor(_ownerActorId);
			var ownerCharacter = ownerActor.controller as CharacterBaseController;

			var skill = ownerCharacter.model.info.GetSkill(_skillId);

			if (skill == null || skill.param == null)
			{
				return;
			}
			
			BattleSkillAI skillAI = new BattleSkillAI(this, ownerActor, skill, true);
		}


		/// <summary>
		/// Skills the create.
		/// </summary>
		/// <param name="_ownerActor">Owner actor.</param>
		/// <param name="_skill">Skill.</param>
		public virtual void CreateSkill(Actor _ownerActor, Skill _skill)
		{
			BattleSkillAI skillAI = new BattleSkillAI(this, _ownerActor, _skill, true);
		}

		/// <summary>
		/// Skills the actor create.
		/// </summary>
		/// <param name="skillActor">Skill actor.</param>
		public virtual void AddSkillActor(Actor skillActor)
		{
			// A skill actor is tracked in both actorList and skillActors. RemoveSkill undoes both,
			// the list at once and the registration through the removal queue.
			AddActor(skillActor);
			partyManager.skillActors.Add(skillActor);
		}

		/// <summary>
		/// アクターを削除して参照切る
		/// </summary>
		/// <param name="_actorId">Actor identifier.</param>
		public virtual void RemoveSkill(string _actorId)
		{
			// アクター.
			partyManager.skillActors.RemoveAll(x => x.ActorId == _actorId);

			// 削除予定リスト.
			RemoveActorWithId(_actorId);
		}
		
		/// <summary>
		/// Creates the treasure box.
		/// </summary>
		/// <returns>The treasure box.</returns>
		/// <param name="_treasureBoxAsset">Treasure box asset.</param>
		public Actor CreateTresureBox(Object _treasureBoxAsset)
		{
			// Builds a pooled treasure box from a TresureController, a fresh ActorModel and a view
			// created from the asset.
			string actorId = CreateActorId();
			
			TresureController controller = new TresureController();
			ActorModel model = new ActorModel(actorId);
			
			// 生成
			TresureView treasureboxView = TresureView.Create(_treasureBoxAsset);
			
			// view
			Actor actor = new Actor(model, treasureboxView, controller);
			
			AddActor(actor);
			partyManager.tresureBoxs.Add(actor);
			// The box is deactivated after registration, and inactivity is what GetTresutreBox and
			// UseTresureCount treat as free.
			treasureboxView.gameObject.SetActive(false);
			return actor;

		}

		/// <summary>
		/// キャラクター側の敗北者演出終了
		/// 勝敗決定演出.
		/// </summary>
		/// <returns><c>true</c>, if defeat party was ised, <c>false</c> otherwise.</returns>
		/// <param name="_type">Type.</param>
		public bool IsDefeatParty(CharacterConst.PartyType _type)
		{
			// True only when every view reports isDefeatEnd, and an empty party gives true. Each
			// view is assumed to be a CharacterBaseView.
			List<Actor> party = (_type == CharacterConst.PartyType.PLAYER) ? partyManager.playerParty : partyManager.enemyParty;
			for (int i = 0; i < party.Count; ++i)
			{
				Actor actor = party[i];
				var character = actor.view as CharacterBaseView;
				if (character.isDefeatEnd == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 負け演出が再生中かどうかを簡易判定
		/// </summary>
		/// <returns><c>true</c>, if active defeat effect was ised, <c>false</c> otherwise.</returns>
		public bool IsActiveDefeatEffect()
		{
			// Searches the whole scene by the "Finish" tag on every call and returns true as soon
			// as one active object is found.
			GameObject[] finishes = GameObject.FindGameObjectsWithTag("Finish");
			if (finishes != null && finishes.Length > 0)
			{
				for (int i = 0; i < finishes.Length; ++i)
				{
					if (finishes[i].activeSelf)
					{
						// 再生中.
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 指定勢力の倒されていないキャラ数を取得.
		/// </summary>
		/// <returns>The active count.</returns>
		/// <param name="_type">Type.</param>
		public int GetActiveCount(CharacterConst.PartyType _type)
		{
			// Counts characters whose model is not defeated; any type other than PLAYER counts the
			// enemies.
			List<Actor> party = (_type == CharacterConst.PartyType.PLAYER) ? partyManager.playerParty : partyManager.enemyParty;

			int score = 0;
			for (int i = 0; i < party.Count; ++i)
			{
				Actor actor = party[i];
				var model = actor.model as CharacterBaseModel;
				if (model.IsDefeat() == false)
				{
					++score;
				}
			}
			return score;
		}

		/// <summary>
		/// 配置座標を設定.
		/// </summary>
		/// <param name="_transform">Transform.</param>
		public void SetWavePositions(Transform _transform)
		{
			// Transform.Find without a path searches direct children only, so wave1 to wave3 must
			// sit directly under _transform. The world positions are copied at call time and do
			// not follow later movement.
			wavePositions[0] = _transform.Find("wave1").gameObject.transform.position;
			wavePositions[1] = _transform.Find("wave2").gameObject.transform.position;
			wavePositions[2] = _transform.Find("wave3").gameObject.transform.position;
		}

		/// <summary>
		/// すべての配置座標を取得.
		/// </summary>
		/// <returns>The wave positions.</returns>
		public Vector3[] GetWavePositions()
		{
			// Returns the internal array itself, so writes by the caller change the stored
			// positions.
			return wavePositions;
		}

		/// <summary>
		/// 指定のウェーブレベルの配置座標を取得.
		/// </summary>
		/// <returns>The wave position.</returns>
		/// <param name="_index">Index.</param>
		public Vector3 GetWavePosition(int _index)
		{
			return wavePositions[_index];
		}

		/// <summary>
		/// 現在のウェーブレベルの配置座標を取得.
		/// </summary>
		/// <returns>The now wave position.</returns>
		public Vector3 GetNowWavePosition()
		{
			// waveCount is 1-based, so wave 1 reads index 0. A waveCount outside 1 to 3 throws
			// IndexOutOfRangeException.
			return wavePositions[waveCount - 1];
		}

		/// <summary>
		/// プレイヤーのキャラクタータイプ一覧を取得.
		/// </summary>
		/// <returns>The player character types.</returns>
		public List<int> GetPlayerCharacterTypes(bool _isEnableCheck = false)
		{
			// Keeps party order and duplicates, so two characters of one type add that type twice.
			// With the check on, characters that are not enabled are skipped.
			List<int> result = new List<int>();

			for (int i = 0; i < partyManager.playerParty.Count; ++i)
			{
				Actor actor = partyManager.playerParty[i];
				var character = actor.controller as CharacterBaseController;

				// 死んでいるキャラかもチェックする場合.
				if (_isEnableCheck && character.IsEnable() == false)
				{
					continue;
				}

				result.Add((int)character.model.info.type);
			}
			return result;
		}

		/// <summary>
		/// Returns the first enemy whose model reports IsBoss, or null when there is none or the
		/// models are not CharacterBaseModel.
		/// </summary>
		public Actor GetBossActor()
		{
			for (int i = 0; i < partyManager.enemyParty.Count; i++)
			{
				var actor = partyManager.enemyParty[i];
				var model = actor.model as CharacterBaseModel;
				if (model != null && model.IsBoss())
				{
					return actor;
				}
			}

			return null;
		}

		/// <summary>
		/// 現在のポーズレベルを取得.
		/// </summary>
		/// <returns>The current pause.</returns>
		public Actor.PauseLevel GetCurrentPause()
		{
			return currentPauseLevel;
		}

		/// <summary>
		/// 現在のポーズレベルに指定のレベルが含まれているか判定.
		/// </summary>
		/// <returns><c>true</c>, if current pause was ised, <c>false</c> otherwise.</returns>
		/// <param name="_pauseLevel">Pause level.</param>
		public bool IsCurrentPause(Actor.PauseLevel _pauseLevel)
		{
			// True when any bit of the given level is set in the accumulated level.
			return (0 != (currentPauseLevel & _pauseLevel));
		}

		/// <summary>
		/// Actor全体のポーズ処理.
		/// </summary>
		/// <param name="_pauseLevel">Pause level.</param>
		public void Pause(Actor.PauseLevel _pauseLevel, Actor _ignore = null)
		{
			// Levels are OR-ed in, so pauses of different levels stack, and Resume clears only the
			// bits it is given.
			currentPauseLevel |=  _pauseLevel;

			if (_ignore != null)
			{
				// The ignored actor is marked before the loop so that the loop gives it resume
				// colors and OnResume instead of pausing it.
				_ignore.SetIgnorePause(_pauseLevel);
			}

			Color bgColor = Color.black;
			// The background dims to translucent grey whenever the SKILL bit is set in the
			// accumulated level, even when this call pauses another level; otherwise it is black.
			if ((currentPauseLevel & Actor.PauseLevel.SKILL) == Actor.PauseLevel.SKILL)
			{
				bgColor = new Color(0.3f, 0.3f, 0.3f, 0.4f);
			}

			ShaderSetting.SetBGMulColor(bgColor);

			foreach (var pair in actorList)
			{
				var actor = pair.Value;
				if (actor.IsIgnorePause(_pauseLevel))
				{
					actor.SetResumeColor(_pauseLevel);
					actor.OnResume();
				}
				else
				{
					actor.SetPauseColor(_pauseLevel);
					actor.SetPause(_pauseLevel);
					actor.OnPause();
				}
			}
		}

		/// <summary>
		/// Actor全体のポーズ処理を解除.
		/// </summary>
		/// <param name="_pauseLevel">Pause level.</param>
		public void Resume(Actor.PauseLevel _pauseLevel)
		{
			// Clears only the given bits, but then removes that level from every actor, calls
			// OnResume on each, and sets the background to white.
			currentPauseLevel &= ~_pauseLevel;
			foreach (var pair in actorList)
			{
				var actor = pair.Value;
				actor.RemovePause(_pauseLevel);
				actor.SetResumeColor(_pauseLevel);
				actor.OnResume();
			}

			ShaderSetting.SetBGMulColor( Color.white );
		}


		public void SkillEffect(Actor _ignore = null) {

			// Applies the SKILL pause flag and colors like Pause(SKILL), but calls neither OnPause
			// nor OnResume on any actor.
			currentPauseLevel |= Actor.PauseLevel.SKILL;
			if (_ignore != null)
			{
				_ignore.SetIgnorePause(Actor.PauseLevel.SKILL);
			}

			Color bgColor = Color.black;
			if ((currentPauseLevel & Actor.PauseLevel.SKILL) == Actor.PauseLevel.SKILL)
			{
				bgColor = new Color(0.3f, 0.3f, 0.3f, 0.4f);
			}
			
			ShaderSetting.SetBGMulColor(bgColor);
			
			foreach (var pair in actorList)
			{
				var actor = pair.Value;
				if (actor.IsIgnorePause(Actor.PauseLevel.SKILL))
				{
					actor.SetResumeColor(Actor.PauseLevel.SKILL);
				}
				else
				{
					actor.SetPauseColor(Actor.PauseLevel.SKILL);
					actor.SetPause(Actor.PauseLevel.SKILL);
				}
			}
			
		}

		/// <summary>
		/// スキル時のAction群のPauseを解除.
		/// </summary>
		public void ResumeSkillEffect() {

			// An actor is resumed only when removing SKILL leaves it with no pause level, so
			// actors still paused at another level keep their paused state and color.
			currentPauseLevel &= ~Actor.PauseLevel.SKILL;

			foreach (var pair in actorList)
			{
				var actor = pair.Value;
				if (actor.RemovePause(Actor.PauseLevel.SKILL) != Actor.PauseLevel.NONE)
				{
					// 他でもPauseしてる場合はそっちに任せる
				}
				else
				{
					actor.SetResumeColor(Actor.PauseLevel.SKILL);
					actor.OnResume();
				}
			}
			ShaderSetting.SetBGMulColor( Color.white );
		}

		/// <summary>
		/// 結果星を取得.
		/// </summary>
		/// <returns>The result star.</returns>
		public int GetResultStar()
		{
			// Starts at 3 and loses one star per player character that is not enabled, never going
			// below 1. One down gives 2, and two or more down give 1. Null actors and
			// non-character controllers are skipped.
			List<Actor> party = partyManager.playerParty;
			int result = 3;
			for (int i = 0; i < party.Count; ++i)
			{
				Actor actor = party[i];
				if (actor == null)
				{
					continue;
				}

				var character = actor.controller as CharacterBaseController;
				if (character == null)
				{
					continue;
				}

				if (false == character.IsEnable())
				{
					--result;
					if (result <= 1)
					{
						return 1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// クエスト終了時の集計UIのため与ダメージを蓄積.
		/// </summary>
		/// <param name="_partyType">Party type.</param>
		/// <param name="_characterId">Character identifier.</param>
		/// <param name="_actorId">Actor identifier.</param>
		/// <param name="_attackValue">Attack value.</param>
		public void AddAttackValues(CharacterConst.PartyType _partyType, int _characterId, string _actorId, int _attackValue)
		{
			// The virtual filter can skip a party type entirely. Each party's totals are created
			// on first use.
			if (!IsAddAttackValues(_partyType))
			{
				return;
			}

			if (attackValuesTotals.ContainsKey(_partyType) == false)
			{
				attackValuesTotals.Add(_partyType, new AttackValuesTotalize());
			}

			AttackValuesTotalize target = attackValuesTotals[_partyType];
			target.Add(_characterId, _actorId, _attackValue);
		}

		/// <summary>
		/// 指定情報がすべて存在するかチェック
		/// </summary>
		/// <returns><c>true</c>, if attack values contain was ised, <c>false</c> otherwise.</returns>
		/// <param name="_partyType">Party type.</param>
		/// <param name="_characterId">Character identifier.</param>
		/// <param name="_actorId">Actor identifier.</param>
		public bool isAttackValuesContain(CharacterConst.PartyType _partyType, int _characterId, string _actorId)
		{
			// A party with no totals yet, or an IndexOf result of -1, counts as absent.
			if (!attackValuesTotals.ContainsKey(_partyType))
			{
				return false;
			}
			else if (attackValuesTotals[_partyType].IndexOf(_characterId, _actorId) == -1)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 蓄積した与ダメージを取得.
		/// </summary>
		/// <returns>The attack values.</returns>
		public Dictionary<CharacterConst.PartyType, AttackValuesTotalize> GetAttackValues()
		{
			// Returns the live dictionary rather than a copy.
			return attackValuesTotals;
		}

		/// <summary>
		/// 敵の与ダメージ集計をクリア.
		/// </summary>
		public void ResetEnemyWaveCount() 
		{
			// Requires an ENEMY entry, which exists only after AddAttackValues has recorded an
			// enemy value, since the indexer throws otherwise.
			attackValuesTotals[CharacterConst.PartyType.ENEMY].Clear();
		}

		/// <summary>
		/// 貯めるかどうかの判定 報酬UIでforがいっぱい回るので、仕方なく
		/// </summary>
		/// <returns><c>true</c>, if add attack values was ised, <c>false</c> otherwise.</returns>
		/// <param name="_partyType">Party type.</param>
		protected virtual bool IsAddAttackValues(CharacterConst.PartyType _partyType)
		{
			// The base class collects for every party type, and overriding this to return false
			// stops collection for a type.
			return true;
		}

		/// <summary>
		/// These forwarders write straight into battleValuesTotals, which is null after Dispose.
		/// </summary>
		public void AddBattleValuesDamage(string _atkActorId, string _defActorId, int _value, bool _isBurst)
		{
			battleValuesTotals.AddDamage(_atkActorId, _defActorId, _value, _isBurst);
		}

		public void AddBattleValuesActionSkill(string _actorId, int _value)
		{
			battleValuesTotals.AddActionSkill(_actorId, _value);
		}

		public void AddBattleValuesAutoSkill(string _actorId, int _value)
		{
			battleValuesTotals.AddAutoSkill(_actorId, _value);
		}

		public void AddBattleValuesAttack(string _actorId, int _value)
		{
			battleValuesTotals.AddAttack(_actorId, _value);
		}

		public void AddBattleValuesBurst(string _actorId, int _value)
		{
			battleValuesTotals.AddBurst(_actorId, _value);
		}


		public void AddBattleValuesDefeat(string _atkActorId, string _defActorId)
		{
			// ID
			Actor atkActor = FindActor(_atkActorId);
			Actor defActor = FindActor(_defActorId);
			// Both actors must still be registered with CharacterBaseModel models. Queued removals
			// still resolve here until RemoveActorUpdate runs.
			var atkModel = atkActor.model as CharacterBaseModel;
			var defModel = defActor.model as CharacterBaseModel;

            // プレイヤー編成.
            List<Dictionary<string, object>> player_datas = new List<Dictionary<string, object>>();
            // Takes a CharacterLog snapshot of every player and enemy character at this moment,
            // skipping null actors and non-character models.
            for (int i = 0; i < partyManager.playerParty.Count; ++i)
            {
                var targetActor = partyManager.playerParty[i];
                if (targetActor == null)
                {
                    continue;
                }
                CharacterBaseModel character = targetActor.model as CharacterBaseModel;
                if (character == null)
                {
                    continue;
                }

                var log = new CharacterLog(character);
                player_datas.Add(log.data);

            }

            // 敵編成.
            List<Dictionary<string, object>> enemy_datas = new List<Dictionary<string, object>>();
            for (int i = 0; i < partyManager.enemyParty.Count; ++i)
            {
                var targetActor = partyManager.enemyParty[i];
                if (targetActor == null)
                {
                    continue;
                }
                CharacterBaseModel character = targetActor.model as CharacterBaseModel;
                if (character == null)
                {
                    continue;
                }

                var log = new CharacterLog(character);
                enemy_datas.Add(log.data);

            }


            // The active counts are computed now, so a defeated character whose model already
            // reports IsDefeat is left out of them.
            var eventParam = new Dictionary<string, object>
            {
				{"atk_character_id", atkModel.info.characterId},
				{"def_character_id", defModel.info.characterId},
                {"atk_player_id", atkModel.info.ownerPlayerId},
                {"characters", player_datas }, // 自軍キャラクターのステータス
                {"enemies", enemy_datas }, // 敵軍キャラクターのステータス
                {"active_characters", GetActiveCount(CharacterConst.PartyType.PLAYER)}, // 自軍の生存キャラ数
                {"active_enemies", GetActiveCount(CharacterConst.PartyType.ENEMY)}, // 敵軍の生存キャラ数
			};

			battleValuesTotals.AddDefeatEnemy(eventParam);
		}

		public void InitBattleValues()
		{
			// Clears the totals and registers each character by characterId and actor id. WaveInit
			// calls this, so the totals cover one wave at a time.
			battleValuesTotals.Clear();
			List<Actor> allCharacter = partyManager.AllCharacterList();
			for (int i = 0; i < allCharacter.Count; i++)
			{
				// Assumes every actor from AllCharacterList has a CharacterBaseModel, since the
				// cast result is dereferenced.
				CharacterBaseModel character = allCharacter[i].model as CharacterBaseModel;
				battleValuesTotals.AddCharacter(character.info.characterId, allCharacter[i].ActorId);
			}
		}
	}
}
