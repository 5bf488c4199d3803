/*
 * Drives the battle camera through a queue of timed camera events keyed by EventPriority, plus
 * immediate moves for wave changes, attacks, action skills and the victory shot. NotifyWaveInit,
 * SetAttackEvent, UpdateCameraDistance and MoveCameraCenter queue events through AddEvent. Run is
 * called each frame; it counts down an event's start delay, invokes its action with a completion
 * callback, then counts down its end delay and removes it. Priorities at or above CANCEL_BORDER
 * block lower ones from being queued, so the wave, attack and action-skill paths call
 * RemoveAllEvent first. Init must run before Run, which reads model and view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public class BattleCameraController : CameraController
		, NotifyHandler.INotifyListener
		, BattleModel.IBattleStateListener
	{
		/// <summary>
		/// Keys of eventList. The numeric order matters because AddEvent compares against
		/// CANCEL_BORDER: AUTO_ROTATION through AUTO_UPDATE_DISTANCE (1 to 3) are blockable
		/// automatic moves, and AUTO_SKILL, ACTION_SKILL and WAVE_INIT (11 to 13) block them. No
		/// member is 0, which AddEvent relies on.
		/// </summary>
		public enum EventPriority
		{
			/// <summary>自動カメラ回転</summary>
			AUTO_ROTATION = 0x01,
			/// <summary>自動カメラ移動</summary>
			AUTO_UPDATE_CENTER,
			/// <summary>自動カメラ距離更新</summary>
			AUTO_UPDATE_DISTANCE,
			/// <summary>これ以上の優先度は下位イベントの追加を止める</summary>
			CANCEL_BORDER = 0x0A,
			/// <summary>攻撃時カメラ</summary>
			AUTO_SKILL,
			/// <summary>アクションスキル中カメラ</summary>
			ACTION_SKILL,
			/// <summary>ウェーブ初期化時</summary>
			WAVE_INIT,
		}

		// タイミング管理用
		public class CameraEvent
		{
			/// <summary>
			/// Leaves both intervals at 0, so the action starts on the first Run tick and the event
			/// is dropped on the tick after it signals completion.
			/// </summary>
			public CameraEvent(UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> _action)
			{
				action = _action;
			}

			public CameraEvent(float _startInterval, float _endInterval, UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> _action)
			{
				action = _action;
				startInterval = _startInterval;
				endInterval = _endInterval;
			}

			public UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> action;
			public float startInterval;
			public float endInterval;
			/// <summary>
			/// 0 while startInterval counts down, 1 while the action runs, 2 after the action calls
			/// its completion callback and endInterval counts down.
			/// </summary>
			public int state;
			public EventPriority priority;
		}
		
		public BattleModel model;
		/// <summary>
		/// Holds at most one event per priority; a second AddEvent with the same key is rejected
		/// rather than replacing the first.
		/// </summary>
		protected Dictionary<EventPriority, CameraEvent> eventList = new Dictionary<EventPriority, CameraEvent>();
		/// <summary>
		/// Two result-shot path animators, filled in Init and picked at random by BattleWinEvent.
		/// </summary>
		protected CameraPathAnimator[] cameraPathAnimators = new CameraPathAnimator[2];
		protected GameObject resultTarget;
		/// <summary>
		/// Transform the camera tracks during an action skill or boss intro; SetActionSkillEvent
		/// sets it and EndActionSkillEvent clears it.
		/// </summary>
		protected Transform complianceView = null;
		/// <summary>
		/// Duration of the latest wave-change camera move, set by NotifyWaveInit or a subclass and
		/// exposed for callers.
		/// </summary>
		public float waveInitTime = 0.0f;
		
		/// <summary>
		/// Runs the base Init first so view exists. Expects scene objects named ResultCamera01 and
		/// ResultCamera02 that carry a CameraPathAnimator; ResultCameraTarget may be absent, which
		/// BattleWinEvent checks.
		/// </summary>
		public virtual void Init(BattleModel _model)
		{
			Init();
			model = _model;

			// カメラ設定を復帰する前にタイプも記録して、後ほどカメラ設定と一緒に復帰する、
			// 上記の動作しないと、カメラ更新前に団長スキルの初期化を行っているので、団長スキルで使うカメラ設定を反映しない。

			// カメラタイプ記憶する
			prevCameraType = QuestBattleSetting.GetCameraType();
			
			// リザルトカメラ用のターゲットを取得
			resultTarget = GameObject.Find("ResultCameraTarget");
			// リザルトカメラを２種類使用して、ランダムで変えていく。
			cameraPathAnimators[0] = GameObject.Find("ResultCamera01").GetComponent<CameraPathAnimator>();
			cameraPathAnimators[1] = GameObject.Find("ResultCamera02").GetComponent<CameraPathAnimator>();
		}
				
		/// <summary>
		/// カメライベント追加
		/// </summary>
		protected bool AddEvent(EventPriority _priority , float _startInterval, float _endInterval, UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> _action)
		{
			// A priority already queued or running is never replaced, so per-frame requests such
			// as auto rotation keep only the first.
			if (eventList.ContainsKey(_priority)) {
				return false;
			}
			// A low-priority event is refused while any event at or above CANCEL_BORDER is queued.
			// List.Find returns default(EventPriority), which is 0, when nothing matches; since no
			// member is 0, a nonzero result means a blocking event exists.
			if (_priority < EventPriority.CANCEL_BORDER) {
				List<EventPriority> check = new List<EventPriority>(eventList.Keys);
				EventPriority find = check.Find((EventPriority x) => { return x >= EventPriority.CANCEL_BORDER; });
				if (find != 0) {
					return false;
				}
			}
			if (_priority < EventPriority.CANCEL_BORDER) {
				List<EventPriority> check = new List<EventPriority>(eventList.Keys);
				EventPriority find = check.Find((EventPriority x) => { return x >= EventPriority.CANCEL_BORDER; });
				if (find != 0) {
					return false;
				}
			}
			// Returns true only when the event was stored; MoveCameraCenter uses this to decide
			// whether to commit centerPosition.
			CameraEvent data = new CameraEvent(_startInterval, _endInterval, _action);
			eventList.Add(_priority, data);
			return true;
		}

		/// <summary>
		/// カメライベント追加
		/// </summary>
		protected void AddEvent(EventPriority _priority, UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> _action)
		{
			// With both intervals at 0 the action starts on the next tick; the bool result is
			// dropped.
			AddEvent(_priority, 0.0f, 0.0f, _action);
		}

		/// <summary>
		/// カメライベント削除
		/// </summary>
		protected void RemoveEvent(EventPriority _priority)
		{
			eventList.Remove(_priority);
		}

		/// <summary>
		/// カメライベント全削除
		/// </summary>
		public void RemoveAllEvent()
		{
			// Also stops any iTween tweens on the camera object and its look target, so a new shot
			// is not fought by an old tween.
			eventList.Clear();
			if (view.gameObject.GetComponent<iTween>() != null) {
				iTween.Stop(view.gameObject);
			}
			if (view.lookTarget != null) {
				if (view.lookTarget.GetComponent<iTween>() != null) {
					iTween.Stop(view.lookTarget);
				}
			}
		}

		public override void Run()
		{
			// Outside the wave, burst and arena-start phases nothing updates, not even
			// MainCameraUpdate, and queued events keep their remaining time.
			if (model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE
				&& model.currentPhase != BattleConst.QuestBattlePhase.ULTIMATE_BURST
				&& model.currentPhase != BattleConst.QuestBattlePhase.ARENA_BATTLE_START
				) {
				return;
			}
			view.MainCameraUpdate();
			// Iterates a copy of the keys, backwards, so entries can be removed from eventList
			// inside the loop.
			List<EventPriority> getKeys = new List<EventPriority>(eventList.Keys);
			for (int iI = getKeys.Count-1; iI >= 0; --iI) {
				CameraEvent data = eventList[getKeys[iI]];
				// State 1 has no branch; the event waits until its action calls the completion
				// callback, which may be many frames later. An event with a null action stays in
				// state 1 until it is removed.
				if (data.state == 0) {
					data.startInterval -= Time.deltaTime;
					if (data.startInterval <= 0.0f) {
						data.startInterval = 0.0f;
						data.state = 1;
						if (data.action != null) {
							data.action(delegate() {
								data.state = 2;
							});
						}
					}
				}
				else if (data.state == 2) {
					// With endInterval 1.0 at 60 fps this takes about 60 ticks. Until then the
					// event holds its slot, and a priority at or above CANCEL_BORDER keeps
					// automatic events out.
					data.endInterval -= Time.deltaTime;
					if (data.endInterval <= 0.0f) {
						data.endInterval = 0.0f;
						eventList.Remove(getKeys[iI]);
					}
				}
			}
			// Auto rotation is requested on every eligible frame while the player is not dragging.
			// AddEvent keeps only one at a time and refuses it while a skill or wave event is
			// queued.
			if (!isDrag) {
				if (model.currentWavePhase != BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT)
				{
					if (model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE) {
						// カメラ自動回転
						AddEvent(EventPriority.AUTO_ROTATION, (UnityEngine.Events.UnityAction endCallback) => {
							// Rotation duration passed to CameraRotation; the int Random.Range
							// overload gives a pitch of 5 to 19.
							int time = 0x0E;
							float canX = UnityEngine.Random.Range(5, 20);
							Vector2 newAngle = new Vector2(
								canX
								, -20.0f);
							// Swings to the opposite side: a negative yaw goes to 25, anything
							// else to -20.
							if (view.Angle.y < 0.0f) {
								newAngle = new Vector2(
									canX
									, 25.0f);
							}
							view.CameraRotation(newAngle, time, CameraView.EaseType.easeOutCubic, delegate() {
								endCallback();
							});
						});
					}
				}
			}
		}

		/// <summary>
		/// ウェーブ初期化通知受取
		/// </summary>
		public virtual void NotifyWaveInit()
		{
			// GetUnitAverageVector must return a value here, because Value on a null Nullable
			// throws InvalidOperationException.
			Vector3? averagePosition = model.partyManager.GetUnitAverageVector(true);
			Vector3 targetPosition = averagePosition.Value;
			// Distance is measured before y and z are copied from the current look point, so
			// height and depth differences still lengthen the move.
			float time = Vector3.Distance(view.GetLookTargetPosition(), targetPosition) / 20.0f;
			// 現在の位置
			Vector3 nowLookPosition = view.GetLookTargetPosition();
			// 予備に高さと奥行を設定する。
			targetPosition.z = nowLookPosition.z;
			targetPosition.y = nowLookPosition.y;


			// Only x changes, so the camera slides along the battle line. EndActionSkillEvent and
			// CancelActionSkillAttackEvent return the camera to centerPosition.
			centerPosition = targetPosition;

			// Example: 8 units gives 8 / 20 * 5.5 = 2.2 seconds, which takes the slower branch
			// below; the first wave always uses 1 second.
			time *= 5.5f;
			if (model.waveCount == 1) {
				time = 1.0f;
			}
			waveInitTime = time;
			// イベント初期化
			RemoveAllEvent();
			// ウェーブ切り替え演出
			AddEvent(EventPriority.WAVE_INIT, (UnityEngine.Events.UnityAction endCallback) => {
				
				// Moves of 2 seconds or less end when the fixed 2-second rotation finishes. Longer
				// moves end when the slide finishes, while the yaw turns to a random 25 or -25.
				if (time <= 2.0f) {
					// 近い距離なら急かすなー
					view.CameraMove(targetPosition, time, CameraView.EaseType.linear, null);
					view.CameraRotation(new Vector2((float)5.0f, (float)25.0f), 2, CameraView.EaseType.linear, delegate() {
						endCallback();
					});
				} else {
					int randPlusMinus = UnityEngine.Random.Range(0, 2) == 0 ? 25 : -25;
					view.CameraMove(targetPosition, time, CameraView.EaseType.linear, delegate() {
						endCallback();
					});
					view.CameraRotation(new Vector2((float)5.0f, (float)randPlusMinus), 2, CameraView.EaseType.linear, null);
				}
			});
		}

		/// <summary>
		/// Starts the 1.5-second rotation and returns at once, so a caller yielding on this
		/// coroutine does not wait for the rotation.
		/// </summary>
		public virtual IEnumerator RunBattleStartCamera()
		{
			view.CameraRotation(new Vector2((float)23.5f, (float)0.0f), 1.5f, CameraView.EaseType.easeOutSine, null);
			yield break;
		}

		/// <summary>
		/// ウェーブ開始通知受取
		/// </summary>
		public void NotifyWaveStart()
		{
		}

		/// <summary>
		/// ウェーブ終了通知受取
		/// </summary>
		public void NotifyWaveEnd()
		{
		}
		/// <summary>
		/// キャラ攻撃イベントを追加
		/// </summary>
		public virtual void SetAttackEvent(Vector3 _newCameraPos, bool _isActionSkill = false)
		{
			// Both priorities are above CANCEL_BORDER, so either one blocks automatic events while
			// it is queued.
			EventPriority priority = (_isActionSkill == true) ? EventPriority.ACTION_SKILL : EventPriority.AUTO_SKILL;
			if (_isActionSkill == false) {
				// 入ってきたのが通常の場合、スキルイベントを阻止する
				if (eventList.ContainsKey(EventPriority.ACTION_SKILL) || eventList.ContainsKey(EventPriority.AUTO_SKILL)) {
					return;
				}
			}
			// 入ってきたのがスキルの場合、通常のイベントを削除する
			RemoveAllEvent();
			// Clearing first lets an action skill replace any current event, including another
			// skill. The 1-second end interval keeps the slot, and so blocks later normal attacks,
			// after the rotation ends.
			AddEvent(priority, 0.0f, 1.0f, delegate(UnityEngine.Events.UnityAction endCallback) {

				// 現在のアングルをランダムに反転させる
				Vector2 newAngle = view.Angle;
				// Flips sides deterministically: a yaw of 0 or more goes to -20 and a negative yaw
				// goes to 25; only the pitch, 5 to 19, is random.
				if (newAngle.y >= 0.0f) {
					newAngle.y = -20;
				}
				else {
					newAngle.y = 25;
				}
				newAngle.x = UnityEngine.Random.Range(5, 20);
				view.CameraRotation(newAngle, 0.8f, CameraView.EaseType.easeOutCubic, delegate() {
					endCallback();
				});
				// A zero vector means no position move. Otherwise the camera slides at its current
				// look height, subject to the CameraMoveEvent throttle.
				if (_newCameraPos != default(Vector3)){
					_newCameraPos.y = view.GetLookTargetPosition().y;
					CameraMoveEvent(_newCameraPos);
				}
			});
		}

		/// <summary>
		/// アクションスキルのイベント
		/// </summary>
		public void SetActionSkillEvent(CharacterBaseView _targetView)
		{
			CharacterController characterController = _targetView.GetCharacterController;
			Vector3 newCameraPos = _targetView.transform.position;
			newCameraPos.y = _targetView.Hips.position.y;
			
			float angleX = 10.0f;
			float angleY =  0.0f;
			
			RemoveAllEvent();
			view.isShake = true;
			// All three moves have zero duration, so the camera snaps onto the character.
			view.CameraMove(newCameraPos ,0.0f, CameraView.EaseType.easeOutSine, null);
			view.CameraRotation(new Vector3(angleX, angleY), 0.0f, CameraView.EaseType.easeOutSine, null);
			// Zoom grows with the collider radius: a radius of 0.3 gives 0.3 / 0.6 * 0.4 + 3 =
			// 3.2.
			view.CameraZoomInOut(characterController.radius/0.6f*0.4f+3.0f, 0.0f, CameraView.EaseType.easeOutSine, null,0.0f);
			complianceView = _targetView.Hips;
			Vector3 pos = view.lookTarget.transform.position;
			// Look height follows the hips, floored at 0.5. One step of smoothDeltaTime * 0.5 is
			// added or subtracted, depending on which side of that height the look target is.
			pos.y = Mathf.Max(complianceView.position.y, 0.5f);
			if (view.lookTarget.transform.position.y < pos.y)
			{
				pos.y = Mathf.Max(pos.y += Time.smoothDeltaTime * 0.5f, 0.5f);
				view.lookTarget.transform.position = pos;
			}
			else
			{
				if (view.lookTarget.transform.position.y > pos.y)
				{
					pos.y = Mathf.Max(pos.y -= Time.smoothDeltaTime * 0.5f, 0.5f);
					view.lookTarget.transform.position = pos;
				}
			}
			// Holds the ACTION_SKILL slot for about one second of Run ticks: a start delay of 1,
			// an action that completes at once, and an end delay of 0. During that time normal
			// attacks and automatic events are refused.
			AddEvent(EventPriority.ACTION_SKILL, 1.0f, 0.0f, delegate(UnityEngine.Events.UnityAction endCallback) {
				endCallback();
			});
		}

		/// <summary>
		/// アクションスキル終了
		/// </summary>
		public void EndActionSkillEvent()
		{
			// Once Run has expired the ACTION_SKILL entry, this returns without restoring zoom,
			// center, rotation or shake.
			if (eventList.ContainsKey(EventPriority.ACTION_SKILL) == false) {
				return;
			}
			RemoveEvent(EventPriority.ACTION_SKILL);
			complianceView = null;
			// Snaps back to distance 9.5, the stored centerPosition and yaw -30, then applies it
			// at once with MainCameraUpdate.
			view.CameraZoomInOut(9.5f, 0, CameraView.EaseType.easeOutExpo, null, 0);
			view.CameraMove(centerPosition, 0, CameraView.EaseType.easeOutExpo, null);
			view.CameraRotation(new Vector2(5.0f, -30), 0, CameraView.EaseType.easeOutExpo, null);
			view.isShake = false;
			view.MainCameraUpdate();
		}

		/// <summary>
		/// アクションスキルキャンセル
		/// </summary>
		public void CancelActionSkillAttackEvent()
		{
			// Unlike EndActionSkillEvent, this runs whatever is queued, clears every event, and
			// leaves view.isShake and complianceView unchanged.
			RemoveAllEvent();
			view.CameraZoomInOut(9.5f, 0, CameraView.EaseType.easeOutExpo, null, 0);
			view.CameraMove(centerPosition, 0, CameraView.EaseType.easeOutExpo, null);
			view.CameraRotation(new Vector2(5.0f, -30), 0, CameraView.EaseType.easeOutExpo, null);
			view.MainCameraUpdate();
		}
		/// <summary>
		/// カメラの距離を更新する
		/// </summary>
		public virtual void UpdateCameraDistance()
		{
			// A user-requested zoom takes precedence over automatic distance.
			if (view.isZoom) {
				return;
			}
			Camera mainSceneCamera = view.GetComponent<Camera>();
			// The factor 1.3 adds a margin around the farthest units; a result of 0 or less means
			// there is nothing to frame.
			float unitAroundMaxDistance = model.partyManager.GetUnitFarDistance() * 1.3f;

			if (unitAroundMaxDistance <= 0.0f) {
				return;
			}
			// 画面横幅用にパースで再計算
			float calcUnitDistance = unitAroundMaxDistance / mainSceneCamera.aspect;
			// カメラ距離
			float calcCameraDistance = calcUnitDistance * 0.5f / Mathf.Tan(mainSceneCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			// ズーム距離外は無視する
			if (calcCameraDistance >= 11.0f || calcCameraDistance <= 9.5f ) {
				return;
			}

			// 両距離の差
			float calcLength = Mathf.Abs(calcCameraDistance - view.Distance);
			// 差がある場合更新
			if (calcLength > 1.0f) {
				AddEvent(EventPriority.AUTO_UPDATE_DISTANCE, 0.0f, 1.0f, delegate(UnityEngine.Events.UnityAction endCallback) {
					view.CameraZoomInOut(calcCameraDistance, calcLength * 0.5f, CameraView.EaseType.linear, delegate(){
						endCallback();
					}, 0.0f);
				});
			}
		}

		/// <summary>
		/// キャラ中心にカメラを向ける
		/// </summary>
		public virtual void MoveCameraCenter(bool _isUpdate = false)
		{
			// Distance is checked before centering, so both automatic events can be queued in the
			// same call.
			UpdateCameraDistance();
			float newCenterPosition = model.partyManager.GetUnitAverage(_isUpdate);
			// A result of -1 is treated as no center being available.
			if (newCenterPosition == -1)
			{
				return;
			}
			Vector3 nowLookPosition = view.GetLookTargetPosition();
			float moveRange = Mathf.Abs(nowLookPosition.x - newCenterPosition);

			// ずれすぎてたらどうにかする
			// ある程度移動してたら移動を開始する。
			// その場合、自動追従を実行する。
			if (moveRange <= 0.1f) {
				return;
			}
			Vector3 pos = nowLookPosition;
			pos.x = newCenterPosition;
			// Duration scales with the offset: a 2-unit shift takes 6 seconds.
			float time = moveRange * 3.0f;
			bool isAdd = AddEvent(EventPriority.AUTO_UPDATE_CENTER, 0.0f, 1.0f, delegate(UnityEngine.Events.UnityAction endCallback) {
				view.CameraMove(pos, time, CameraView.EaseType.easeInOutCubic, delegate() {
					endCallback();
				});
			});
			// centerPosition changes only when the event was actually queued, so it matches the
			// move that runs.
			if (isAdd) {
				centerPosition = pos;
			}
		}
		/// <summary>
		/// カメラの位置をリザルト仕様に変える。
		/// 返り値はリザルト用キャラクターをこのカメラに向ける場合のターゲット座標。
		/// </summary>
		public Vector3 BattleWinEvent(Vector3 _lookTarget)
		{
			// Without a ResultCameraTarget in the scene, nothing moves and Vector3.zero is
			// returned.
			if (resultTarget != null) {
				
				BoxCollider boxCollider = view.GetComponent<BoxCollider>();
				boxCollider.size = new Vector3(2.5f, 2.5f, 2.5f);

				Vector3 watchPoint = _lookTarget;
				// The watch point keeps the character's x and z at a fixed height of 0.7.
				watchPoint.y = 0.7f;
				resultTarget.transform.position = watchPoint;
				int resultCameraKind = 0;
				// Random.Range(0, 2) with ints returns 0 or 1, so each path animator is chosen
				// with equal odds.
				if (UnityEngine.Random.Range(0, 2) != 0 ) {
					resultCameraKind = 1;
				}
				cameraPathAnimators[resultCameraKind].gameObject.transform.position =  _lookTarget;
				cameraPathAnimators[resultCameraKind].Play();
				// 移動先の座標を
				CameraPathPointList pointList = cameraPathAnimators[resultCameraKind].GetComponent<CameraPathPointList>();
				CameraPathPoint lastPoint =pointList[pointList.numberOfPoints-1];
				// Adds _lookTarget to the last path point's worldPosition to give the returned
				// target.
				Vector3 resultPosition = lastPoint.worldPosition + _lookTarget;
				return resultPosition;
			}
			return Vector3.zero;
		}
		
	}
}
