/*
 * Replaces the regular battle camera with a scripted boss entrance for its wave, and turns off
 * automatic distance and centering. SetBossCameraId, SetBossView and SetBossModel must be called
 * before NotifyWaveInit, which picks one of two intro sequences by id. Each sequence snaps the
 * view, then starts a coroutine on the CameraView that steps through the shared phase field, with
 * tween callbacks advancing it. While the wave is initializing, Run skips the event queue and only
 * updates the view, tracking the boss hips for the NORMAL intro; after that it falls back to the
 * base behavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace Saga
{
	public class BossCameraController : BattleCameraController
	{
		
		/// <summary>
		/// Step of the running intro coroutine. Tween completion callbacks increment it, so the
		/// empty cases idle until a callback fires.
		/// </summary>
		private int phase = 0;
		/// <summary>
		/// Accumulates deltaTime for the timed waits inside the coroutines.
		/// </summary>
		private float timer;
		private BattleConst.QuestBattleBossCameraId bossCameraId;
		private CharacterBaseView bossView;
		private CharacterBaseModel bossModel;

		public BossCameraController()
		{
		}

		public void SetBossCameraId(BattleConst.QuestBattleBossCameraId _id)
		{
			bossCameraId = _id;
		}

		public void SetBossView(CharacterBaseView _view)
		{
			bossView = _view;
		}
		
		public void SetBossModel(CharacterBaseModel _model)
		{
			bossModel = _model;
		}
		
		/// <summary>
		/// Overrides the base view setup after base.Init. With LimitAngle (-20, 30, 40, 0),
		/// TouchUpdate clamps yaw to -20..40 and pitch to 0..30.
		/// </summary>
		public override void Init (BattleModel _model)
		{
			base.Init(_model);
			view.Distance = 5.0f;
			view.ZoomMin = 10.0f;
			view.ZoomMax = 14.0f;
			view.Angle = new Vector2(0.0f, 50.0f);
			view.LimitAngle = new Rect(-20.0f, 30.0f, 40.0f, 0.0f);
			view.lookTargetYtop = 1.24f;
			view.lookTargetYbottom = 1.4f;
		}
		
		public override void NotifyWaveInit ()
		{
			// Other ids leave the camera untouched and skip the base wave-init move, so
			// waveInitTime keeps its previous value.
			switch (bossCameraId) {
			case BattleConst.QuestBattleBossCameraId.MONSTAR_BIG:
				BossAppearedEvent01();
				break;
			case BattleConst.QuestBattleBossCameraId.NORMAL:
				BossAppearedEvent02();
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// ボスがカメラの中射線上に出る場合
		/// </summary>
		private void BossAppearedEvent02()
		{
			view.Angle = new Vector2(0.0f, 50.0f);
			view.Distance = 8.0f;
			view.lookTargetYtop = 0.08f;
			view.lookTargetYbottom = 0.9f;

			float time = 2.0f;
			Vector3 Position = bossView.FaceEmitter.position;
			// 顔が丁度画面中央よりズレるので、半径の 30% 分射線上からズラしておく
			float x = Position.x + (bossView.transform.localScale.x * bossView.GetCharacterController.radius * 0.3f);
			complianceView = bossView.transform;
			Vector3 toPos = new Vector3(x, 1.0f, 0.0f);
			view.SetLookTargetPosition(toPos);
			waveInitTime = time;
			// Fixed battle framing that the intro ends on.
			centerPosition = new Vector3(-12.0f, 0.9f, 1.0f);
			RemoveAllEvent();
			bossModel.SetAnimation(CharacterConst.CharacterState.BURST);
			SoundPlayer.Instance.PlayCharacterVoice((bossModel as CharacterBaseModel).info.characterId,
			                                        CharacterConst.VoiceType.BURST,
			                                        false,
			                                        bossView.gameObject
			                                        );
			// The controller is not a MonoBehaviour, so the coroutine runs on the CameraView
			// component.
			view.StartCoroutine(BossAppearedEvent02Coroutine(bossView.GetCharacterController.radius));
		}
		private IEnumerator BossAppearedEvent02Coroutine(float radius)
		{
			// Phase 0 starts a 1.2-second zoom and rotation whose callback moves 1 to 2. Phase 2
			// starts a 0.2-second spring zoom whose callback moves 3 to 4. Phase 4 waits 0.5
			// seconds, then rolls Z back to 0. Phase 5 releases bossView, which stops Run tracking
			// the hips, and returns to centerPosition. Phase 6 ends the loop.
			while(phase <= 5){
				switch(phase){
				default:
					break;
				case 0:
					view.CameraZoomInOut(4.0f, 1.2f, CameraView.EaseType.linear);
					view.CameraRotation(new Vector3(0.0f, 50.0f, 0.0f), 1.2f, CameraView.EaseType.easeOutSine, delegate() {
						phase++;
					});
					view.AngleZ = 10.0f;
					phase = 1;
					break;
				case 1:
					break;
				case 2:
					// Close-up distance from the radius: a radius of 1.5 gives 1.5 / 0.6 * 0.4 +
					// 2.5 = 3.5.
					view.CameraZoomInOut(radius/0.6f*0.4f+2.5f, 0.2f, CameraView.EaseType.spring, delegate() {
						phase++;
					}, 0.0f);
					phase = 3;
					break;
				case 3:
					break;
				case 4:
					timer += Time.deltaTime;
					if(timer >= 0.5f){
						phase++;
						view.CameraRotationZ(0.0f, 0.5f, CameraView.EaseType.easeInSine);
					}
					break;
				case 5:
					bossView = null;
					view.CameraZoomInOut(9.5f, 1, CameraView.EaseType.easeOutSine);
					view.CameraRotation(new Vector2(5f, 25.0f), 1.0f, CameraView.EaseType.easeOutSine);
					view.CameraMove(centerPosition, 1.0f, CameraView.EaseType.easeOutSine);
					phase = 6;
					break;
				}
				yield return null;
			}
		}
		
		
		/// <summary>
		/// ボスが登場するイベント
		/// </summary>
		private void BossAppearedEvent01()
		{
			view.Angle = new Vector2(0.0f, 30.0f);
			Vector3 Position = bossView.FaceEmitter.position;
			// 顔が丁度画面中央よりズレるので、半径の 30% 分射線上からズラしておく
			float x = Position.x + (bossView.transform.localScale.x * bossView.GetCharacterController.radius * 0.3f);
			Vector3 toPos = new Vector3(x, 0.6f, -1.0f);
			view.SetLookTargetPosition(toPos);
			// ウェーブ切り替えまでの時間
			waveInitTime = 3.5f;
			RemoveAllEvent();
			centerPosition = new Vector3(-11.0f, 2.5f, 0.0f);
			Vector3 bossToPos = toPos;
			bossToPos.x = x;


			// Character id 107001 uses a look height 0.4 above the face and others use 0.8 below
			// it, both floored at 2.
			if (bossView.characterBaseModel.id == 107001) {
				bossToPos.y = Mathf.Max(2.0f, Position.y + 0.4f);
			} else {
				bossToPos.y = Mathf.Max(2.0f, Position.y - 0.8f);
			}
			view.Distance =  6.0f;
			view.AngleZ = 5.0f;
			view.StartCoroutine(BossAppearedEvent01Coroutine(bossToPos, bossView.GetCharacterController.radius));
		}
		private IEnumerator BossAppearedEvent01Coroutine(Vector3 _toPos, float radius)
		{
			// Phase 0 starts a 2-second move and rotation; the move's callback later advances 2 to
			// 3. Phase 1 waits 1 second, plays the burst animation and voice, and steps to 2.
			// Phase 3 starts a shake whose callback moves 4 to 5, plus a fast zoom to 3.5. Phase 5
			// passes at once because timer was reset to 0. Phase 6 pulls back and ends the loop.
			while(phase <= 6){
				switch(phase){
				default:
					break;
				case 0:
					view.CameraRotation(new Vector3(-10f, 40.0f), 2.0f, CameraView.EaseType.easeInCirc);
					view.CameraMove(_toPos, 2.0f, CameraView.EaseType.easeOutSine, delegate() {
						phase++;
					});
					phase = 1;
					timer = 0;
					break;
				case 1:
					timer += Time.deltaTime;
					if(timer >= 1f){
						phase++;
						bossModel.SetAnimation(CharacterConst.CharacterState.BURST);
						SoundPlayer.Instance.PlayCharacterVoice((bossModel as CharacterBaseModel).info.characterId,
						                                        CharacterConst.VoiceType.BURST,
						                                        false,
						                                        bossView.gameObject
						                                        );
					}
					break;
				case 2:
					break;
				case 3:
					view.CameraShake(0.5f, 0.5f, 1.0f, 0.0f, CameraView.EaseType.easeOutSine, delegate() {
						phase++;
					});
					view.CameraRotationZ(0, 0.2f, CameraView.EaseType.easeOutSine);
					view.CameraRotation(new Vector3(0f, 40.0f), 0.0f, CameraView.EaseType.easeInCirc);
					view.CameraZoomInOut(3.5f, 0.2f, CameraView.EaseType.easeOutSine);
					phase = 4;
					timer = 0;
					break;
				case 4:
					break;
				case 5:
					timer += Time.deltaTime;
					if ( timer >= 0f) {
						phase = 6;
					}
					break;
				case 6:
					view.CameraZoomInOut(11.0f, 1, CameraView.EaseType.easeOutSine);
					view.CameraRotation(new Vector3(0.0f, 20.0f, 0.0f), 1.0f, CameraView.EaseType.easeOutSine);
					view.CameraMove(centerPosition, 1.0f, CameraView.EaseType.easeOutSine);
					bossView = null;
					phase = 7;
					break;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// During wave init the queue is not processed, so queued events wait. For the NORMAL intro
		/// the look target tracks the boss hips, at least 0.6 high, until the coroutine clears
		/// bossView.
		/// </summary>
		public override void Run ()
		{
			if (model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE) {
				if (model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT) {
					if (bossCameraId == BattleConst.QuestBattleBossCameraId.NORMAL && bossView != null) {
						Vector3 watchPosition = bossView.Hips.position;
						watchPosition.y = Mathf.Max(watchPosition.y, 0.6f);
						view.lookTarget.transform.position = watchPosition;
					}
					view.MainCameraUpdate();
				} else {
					base.Run();
				}
			} else {
				base.Run();
			}
		}
		
		
		/// <summary>
		/// キャラ攻撃イベントを追加
		/// </summary>
		public override void SetAttackEvent(Vector3 _newCameraPos, bool _isActionSkill = false)
		{
			// Same as the base version except it only rotates and never moves the camera position.
			EventPriority priority = (_isActionSkill == true) ? EventPriority.ACTION_SKILL : EventPriority.AUTO_SKILL;
			if (_isActionSkill == false) {
				// 入ってきたのが通常の場合、スキルイベントを阻止する
				if (eventList.ContainsKey(EventPriority.ACTION_SKILL) || eventList.ContainsKey(EventPriority.AUTO_SKILL)) {
					return;
				}
			}
			// 入ってきたのがスキルの場合、通常のイベントを削除する
			RemoveAllEvent();
			AddEvent(priority, 0.0f, 1.0f, delegate(UnityEngine.Events.UnityAction endCallback) {
				
				// 現在のアングルをランダムに反転させる
				Vector2 newAngle = view.Angle;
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
			});
		}
		
		/// <summary>
		/// No opening rotation; the intro coroutine handles the start.
		/// </summary>
		public override IEnumerator RunBattleStartCamera ()
		{
			yield break;
		}
		
		/// <summary>
		/// カメラの距離を更新する
		/// </summary>
		public override void UpdateCameraDistance()
		{
		}
		
		/// <summary>
		/// キャラ中心にカメラを向ける
		/// </summary>
		public override void MoveCameraCenter(bool _isUpdate = false)
		{
		}
	}
}
