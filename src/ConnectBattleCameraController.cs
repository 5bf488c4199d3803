/*
 * Drives a battle camera through timed events keyed by priority, on top of the base
 * CameraController. Each Set...Event method clears the event list, points the view at a character
 * and registers one event whose action tweens the camera and then calls back; a normal attack
 * returns first if a skill event is running. Run then advances every event each frame, pulls the
 * look target's height toward the followed transform, and queues a side-to-side auto rotation when
 * none is pending and no drag is in progress. CreateCameraTarget sets the angle limits and the
 * centerPosition that events return to, and Init looks up the result target and two camera paths,
 * one of which BattleWinCameraEvent plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


namespace Saga
{
    public class ConnectBattleCameraController : CameraController
    {
        /// <summary>
        /// カメラの距離オフセット
        /// </summary>
        private const float DISTANCE_OFFSET     = 9.5f;


        /// <summary>
        /// Serves both as the first component of the standard camera angles and as the height of
        /// LimitAngle; CreateCameraTarget subtracts that height from Angle.x, so an angle at this
        /// elevation gives an interpolation rate of 0.
        /// </summary>
        private const float ANGLE_ELEVATION = -1;



        /// <summary>
        /// ゲーム開始時のカメラパス用
        /// </summary>
        private CameraPathAnimator[] cameraPathAnimators = new CameraPathAnimator[2];

        /// <summary>
        /// リザルト用のカメラターゲット
        /// </summary>
        private GameObject resultTarget = null;

        /// <summary>
        /// While non-null, FollowObjectHeight moves the look target's height toward this transform
        /// each frame; the events set it to the target's hips and set it back to null when the
        /// camera returns to centerPosition.
        /// </summary>
        protected Transform complianceView;

        /// <summary>
        /// 各イベント
        /// </summary>
        protected Dictionary<BattleCameraController.EventPriority, BattleCameraController.CameraEvent> eventList = new Dictionary<BattleCameraController.EventPriority, BattleCameraController.CameraEvent>();



        /// <summary>
        /// Keeps the horizontal angle the camera had before SetActionSkillEvent turns it to 220.
        /// </summary>
        private float actionSkillAngleY;


        //------------------------------------------------------------------------------------------
        /// <summary> 初期化 </summary>
        //------------------------------------------------------------------------------------------
        public override void Init()
        {
            // Base initialisation runs before the scene lookups below.
            base.Init();

            //リザルト専用のカメラターゲット
            resultTarget = GameObject.Find("ResultCameraTarget");
            //リザルト専用のカメラパス
            cameraPathAnimators[0] = GameObject.Find("ResultCamera01").GetComponent<CameraPathAnimator>();
            cameraPathAnimators[1] = GameObject.Find("ResultCamera02").GetComponent<CameraPathAnimator>();
        }

        //------------------------------------------------------------------------------------------
        /// <summary> イベントの追加 </summary>
        //------------------------------------------------------------------------------------------
        private bool AddEvent(BattleCameraController.EventPriority _priority, float _startInterval, float _endInterval, UnityAction<UnityAction> _action)
        {
            //同じ優先度のイベントがあったら追加しない
            if (eventList.ContainsKey(_priority)) return false;
            //優先度が「オート」で追加しようとしている場合
            if (_priority < BattleCameraController.EventPriority.AUTO_ROTATION)
            {
                //オート機能を参照
                List<BattleCameraController.EventPriority> keyList = new List<BattleCameraController.EventPriority>(eventList.Keys);
                // List.Find returns the enum's default value when no key is at or above
                // AUTO_ROTATION, so the comparison with 0 below reads as "none found"; when one is
                // found, an event with a lower-valued priority is refused and the method returns
                // false.
                BattleCameraController.EventPriority find = keyList.Find(x => x >= BattleCameraController.EventPriority.AUTO_ROTATION);
                //オートがなければ追加
                if (find != 0) return false;
            }

            //イベントを追加
            BattleCameraController.CameraEvent eventData = new BattleCameraController.CameraEvent(_startInterval, _endInterval, _action);
            // A new event starts in state 0 and waits startInterval seconds before its action
            // runs; true tells the caller it was registered.
            eventList.Add(_priority, eventData);
            return true;
        }

        //------------------------------------------------------------------------------------------
        /// <summary> イベントを全て除外する </summary>
        //------------------------------------------------------------------------------------------
        public void RemoveAllEvent()
        {
            //イベントを全て除外する
            eventList.Clear();
            //カメラ関係のアニメーション停止
            if (view.gameObject.GetComponent<iTween>() != null) iTween.Stop(view.gameObject);
            // Stopping these tweens keeps a cleared event's animations from moving the view or
            // look target after the event list is empty.
            if (view.lookTarget != null)
            {
                if (view.lookTarget.GetComponent<iTween>() != null) iTween.Stop(view.lookTarget);
            }
        }

        //------------------------------------------------------------------------------------------
        /// <summary> イベント実行 </summary>
        //------------------------------------------------------------------------------------------
        private void ExecEvent()
        {
            //イベントリストを回す
            List<BattleCameraController.EventPriority> keyList = new List<BattleCameraController.EventPriority>(eventList.Keys);
            // Walks a copy of the keys, so removing an entry from eventList inside the loop does
            // not disturb the iteration.
            for (int i = keyList.Count - 1; i >= 0; i--)
            {
                BattleCameraController.CameraEvent data = eventList[keyList[i]];
                // State 0 counts down the start delay, state 1 waits for the action to call back,
                // and state 2 counts down the end delay; state 1 has no case, so an event stays
                // there until its callback fires. Example: SetTransEvent's event (start 0.2, end
                // 1) runs its action on the first frame where accumulated deltaTime reaches 0.2
                // and is removed about one second after its callback.
                switch (data.state)
                {
                    //イベント処理前
                    case 0:
                        {
                            data.startInterval -= Time.deltaTime;
                            if (data.startInterval <= 0)
                            {
                                //0秒以下になったらイベント実行、ステートを「イベント中」に変更
                                data.startInterval = 0;
                                data.state = 1;
                                if (data.action != null)
                                {
                                    // The callback passed to the action is what moves the event to
                                    // state 2; the actions call it when their last tween
                                    // completes.
                                    data.action(() =>
                                    {
                                        data.state = 2;
                                    });
                                }
                            }
                        }
                        break;

                    //イベント終了
                    case 2:
                        {
                            data.endInterval -= Time.deltaTime;
                            if (data.endInterval <= 0)
                            {
                                //0秒以下になったらイベントリストから除外
                                data.endInterval = 0;
                                // Once removed, the priority is free again, so a later AddEvent
                                // with the same priority can succeed.
                                eventList.Remove(keyList[i]);
                            }
                        }
                        break;
                }
            }
        }

        //------------------------------------------------------------------------------------------
        /// <summary> オート回転 </summary>
        //------------------------------------------------------------------------------------------
        private void EventAutoRotation()
        {
            //ドラッグ中はオートしない
            if (isDrag) return;

            //実行
            AddEvent(BattleCameraController.EventPriority.AUTO_ROTATION, 0, 0, (endCallback) =>
            {
                //約30secぐらいで移動する速度
                int speed = 14;
                //カメラ最大上回転か、最下段だったら最下段に向くように
                Vector2 ang = new Vector2(ANGLE_ELEVATION, view.LimitAngle.xMin);
                // With the limits from CreateCameraTarget (xMin -20, width 20), the target is 20
                // while the horizontal angle is below 20 and -20 otherwise, so successive events
                // swing the camera back and forth between the two.
                if (view.Angle.y < view.LimitAngle.width) ang = new Vector2(ANGLE_ELEVATION, view.LimitAngle.width);



                // The completion callback moves the event to state 2; with an end interval of 0 it
                // is removed on the next ExecEvent, and only then can Run queue the next swing,
                // since AddEvent refuses a duplicate AUTO_ROTATION.
                view.CameraRotation(ang, speed, "easeOutCubic", delegate ()
                {
                    endCallback();
                });
            });
        }

        //------------------------------------------------------------------------------------------
        /// <summary> アクター紹介のイベント </summary>
        //------------------------------------------------------------------------------------------
        public void SetStartEvent(CharacterBaseView _targetView)
        {
            //ターゲットの顔のy座標
            Vector3 targetPos = _targetView.FaceEmitter.position;
            // The camera aims 2.5 units below the face emitter while keeping its x and z.
            targetPos.y = _targetView.FaceEmitter.gameObject.transform.position.y - 2.5f;

            //イベント初期化
            RemoveAllEvent();

            //該当アクターに向く
            complianceView = _targetView.Hips;
            // Duration 0 places the camera on the actor at once; RemoveAllEvent has already
            // emptied eventList, so the WAVE_INIT event below cannot be refused as a duplicate.
            view.CameraMove(targetPos, 0, "easeOutSine");
            view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 0, "easeOutSine");
            view.CameraZoomInOut(19, 0, "easeOutSine");

            //すぐに指定したアクターをアップで表示する
            AddEvent(BattleCameraController.EventPriority.WAVE_INIT, 0, 1, (endCallback) =>
            {
                //対象をアップで表示
                view.CameraZoomInOut(17.75f - DISTANCE_OFFSET, 0.5f, "easeOutSine", () =>
                {
                    //カメラシェイク
                    view.CameraShake(0, 0.5f, 1, 0);
                });

                //1.8秒かけて元に戻す
                view.CameraRotation(new Vector3(ANGLE_ELEVATION, 10), 1.8f, "easeOutSine", () =>
                {
                    //各プロパティの初期化
                    view.isShake = false;
                    complianceView = null;
                    // After the 1.8-second turn, shake and following are switched off and zoom,
                    // position and angle head back to distance 19 and centerPosition over one
                    // second; endCallback is called right away, so the event is removed about one
                    // second later rather than when these tweens finish.
                    view.CameraZoomInOut(19, 1, "easeOutSine");
                    view.CameraMove(centerPosition, 1, "easeOutSine");
                    view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 1, "easeOutSine");

                    //終了通知
                    endCallback();
                });
            });
        }


        public void SetTransEvent(CharacterBaseView _targetView)
        {
            //ターゲットの顔のy座標
            Vector3 targetPos = _targetView.FaceEmitter.position;
            targetPos.y = _targetView.FaceEmitter.gameObject.transform.position.y - 2.5f;

            //イベント初期化
            RemoveAllEvent();

            view.isShake = true;

            //該当アクターに向く
            view.CameraMove(targetPos, 0, "easeOutSine");
            view.CameraRotation(new Vector2(-5, view.LimitAngle.width - 20), 0, "easeOutSine");
            // Starts close at 16.75 - 9.5 = 7.25 with the first angle at -5; after 0.2 seconds the
            // event pulls back to 33 - 9.5 = 23.5 over 0.8 seconds while turning to (5, 0).
            view.CameraZoomInOut(16.75f - DISTANCE_OFFSET, 0, "easeOutSine");

            complianceView = _targetView.Hips;

            //0.2秒後に実行する
            AddEvent(BattleCameraController.EventPriority.WAVE_INIT, 0.2f, 1, (endCallback) =>
            {
                //対象を遠景にする
                view.CameraZoomInOut(33f - DISTANCE_OFFSET, 0.8f, "easeOutSine");

                //1秒かけて元に戻す
                view.CameraRotation(new Vector3(5, 0), 1, "easeOutSine", () =>
                {
                    //各プロパティの初期化
                    complianceView = null;
                    // Same return to distance 19, centerPosition and the standard angle as in
                    // SetStartEvent, reached over one second.
                    view.CameraZoomInOut(19, 1, "easeOutSine");
                    view.CameraMove(centerPosition, 1, "easeOutSine");
                    view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 1, "easeOutSine");

                    //終了通知
                    endCallback();
                });
            });
        }


        //------------------------------------------------------------------------------------------
        /// <summary> 攻撃のカメライベント </summary>
        //------------------------------------------------------------------------------------------
        public void SetAttackEvent(CharacterBaseView _targetView, bool _isActionSkill = false)
        {
            BattleCameraController.EventPriority priority = !_isActionSkill ? BattleCameraController.EventPriority.AUTO_SKILL : BattleCameraController.EventPriority.ACTION_SKILL;

            // A normal attack never interrupts a running skill event, while an action skill always
            // clears the list and takes over.
            if (!_isActionSkill)
            {
                //スキル・アクションスキルが実行されていたらリターン
                if (eventList.ContainsKey(BattleCameraController.EventPriority.ACTION_SKILL) || eventList.ContainsKey(BattleCameraController.EventPriority.AUTO_SKILL)) return;
            }

            RemoveAllEvent();

            //キャラクターの位置から
            var charController = _targetView.GetCharacterController;
            Vector3 newCameraPos = _targetView.transform.position;
            // The camera moves to the character's x and z but keeps the standard height of
            // centerPosition.
            newCameraPos.y = centerPosition.y;

            //すぐに指定したアクターをアップで表示する
            AddEvent(priority, 0, 1, (endCallback) =>
            {
                //対象をアップで表示
                view.CameraMove(newCameraPos, 0.5f, "easeOutSine");
                // Zoom grows with the character controller radius: radius 0.6 gives 0.4 + 7.5 =
                // 7.9, and radius 0.3 gives 7.7.
                view.CameraZoomInOut(charController.radius / 0.6f * 0.4f + 7.5f, 0.5f, "easeOutSine");
                view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 0.5f, "easeOutSine", () =>
                {
                    //戻す
                    view.CameraZoomInOut(19, 1.0f, "easeOutSine");
                    // Only zoom and position are restored here; the angle stays where the
                    // 0.5-second turn left it.
                    view.CameraMove(centerPosition, 1, "easeOutSine");
                    //終了通知
                    endCallback();
                });
            });
        }
        //------------------------------------------------------------------------------------------
        /// <summary> アクションスキル発動 </summary>
        //------------------------------------------------------------------------------------------
        public void SetActionSkillEvent(CharacterBaseView _targetView)
        {
            var charController = _targetView.GetCharacterController;
            Vector3 newPos = _targetView.transform.position;
            newPos.y = _targetView.Hips.position.y;

            // Integer arguments select the int overload, so the first angle is a whole number from
            // 5 to 19.
            float _rndAngleX = UnityEngine.Random.Range(5, 20);
            float _rndAngleY = 220;

            // The angle is recorded only when the camera is not already at 220, so repeated action
            // skills keep the angle from before the first one.
            if (view.Angle.y != _rndAngleY)
                actionSkillAngleY = view.Angle.y;


            //イベント初期化
            RemoveAllEvent();

            view.isShake = true;

            view.CameraMove(newPos, 0, "easeOutSine");
            view.CameraRotation(new Vector3(_rndAngleX, _rndAngleY), 0, "easeOutSine");
            // Closer than the attack shot: radius 0.6 gives 0.4 + 4 = 4.4, applied at once.
            view.CameraZoomInOut(charController.radius / 0.6f * 0.4f + 4, 0, "easeOutSine");

            complianceView = _targetView.Hips;

            //1秒後に実行
            AddEvent(BattleCameraController.EventPriority.ACTION_SKILL, 1, 0, (endCallback) =>
            {
                // The action calls back as soon as the 1-second start delay ends and the end
                // interval is 0, so the ACTION_SKILL entry lives for about one second plus a
                // frame; while it exists a normal SetAttackEvent returns early and
                // EndActionSkillEvent acts.
                endCallback();
            });
        }
        /// <summary>
        /// ボス専用アクションスキルイベント
        /// </summary>
        /// <param name="_targetView"></param>
        public void SetBossActionSkillEvent(CharacterBaseView _targetView)
        {
            //ターゲットの顔のy座標
            Vector3 targetPos = _targetView.FaceEmitter.position;
            // Aims 2.0 units below the face emitter, half a unit higher than the other close-ups.
            targetPos.y = _targetView.FaceEmitter.gameObject.transform.position.y - 2.0f;

            //イベント初期化
            RemoveAllEvent();

            //ブレ発生
            view.isShake = true;

            //注視オブジェクト
            complianceView = _targetView.Hips;

            //一応初期位置
            view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 0, "easeOutSine");

            //0.0秒後に実行
            AddEvent(BattleCameraController.EventPriority.ACTION_SKILL, 0, 1, delegate (UnityAction endCallback)
            {
                //対象をアップで表示
                view.CameraMove(targetPos, 0.8f, "easeOutSine");
                view.CameraRotation(new Vector3(-5f, 0), 0.8f, "easeOutSine");
                // The event calls back when the 0.8-second zoom to 7.25 completes and is removed
                // one second later; the camera stays close with shake on until a later reset call
                // such as EndActionSkillEvent or CancelActionSkillAttackEvent.
                view.CameraZoomInOut(16.75f - DISTANCE_OFFSET, 0.8f, "easeOutSine", delegate ()
                {
                    //終了通知
                    endCallback();
                });
            });
        }

        //------------------------------------------------------------------------------------------
        /// <summary> アクションスキル攻撃中に取消 </summary>
        //------------------------------------------------------------------------------------------
        public void CancelActionSkillAttackEvent()
        {
            //スキル攻撃中カメライベント破棄
            RemoveAllEvent();

            //ブレを止める
            view.isShake = false;

            // Unlike EndActionSkillEvent, this resets unconditionally and also clears all events;
            // duration 0 snaps zoom, position and angle straight back to the standard view.
            complianceView = null;
            view.CameraZoomInOut(19, 0f, "easeOutExpo");
            view.CameraMove(centerPosition, 0f, "easeOutExpo");
            view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 0f, "easeOutExpo");
        }

        //------------------------------------------------------------------------------------------
        /// <summary> アクションスキル攻撃終了イベント(全ての攻撃アニメ終了後) </summary>
        //------------------------------------------------------------------------------------------
        public void EndActionSkillEvent()
        {

            // Does nothing unless an ACTION_SKILL event is still registered; it resets the view
            // but leaves eventList untouched, so that entry expires through ExecEvent as usual.
            if (!eventList.ContainsKey(BattleCameraController.EventPriority.ACTION_SKILL)) return;

            //ブレを止める
            view.isShake = false;

            complianceView = null;
            view.CameraZoomInOut(19, 0f, "easeOutExpo");
            view.CameraMove(centerPosition, 0f, "easeOutExpo");
            view.CameraRotation(new Vector2(ANGLE_ELEVATION, view.LimitAngle.width - 20), 0f, "easeOutExpo");
        }
        //------------------------------------------------------------------------------------------
        /// <summary> オーディエンスの高さを、ターゲットの高さに合わせる </summary>
        //------------------------------------------------------------------------------------------
        private void FollowObjectHeight()
        {
            //イベント中なら
            if (complianceView != null)
            {
                Vector3 followTargetPos = view.lookTarget.transform.position;
                Vector3 complianceTargetPos = complianceView.position;
                // The goal height is the followed transform's height, never below 0.5; x and z
                // stay those of the look target.
                followTargetPos.y = Mathf.Max(complianceTargetPos.y, 0.5f);

                Vector3 _followTargetPos = view.lookTarget.transform.position;

                //到達位置より低ければ
                if (_followTargetPos.y < followTargetPos.y)
                {
                    // Steps toward the goal at 0.5 units per second. The second branch takes the
                    // downward step.
                    followTargetPos.y = Mathf.Max(followTargetPos.y += Time.smoothDeltaTime * 0.5f, 0.5f);
                    // The new height is computed from the goal, not from the current height, so
                    // the look target lands just past the goal. Example: goal 1.2, look target at
                    // 0.8, smoothDeltaTime 0.02: it is set to 1.21, and on the next frame, now
                    // above 1.2, it is set to 1.19.
                    view.lookTarget.transform.position = followTargetPos;
                }
                //到達位置より高ければ
                else if (view.lookTarget.transform.position.y > followTargetPos.y)
                {
                    // Mathf.Max keeps the result at or above 0.5 on the way down as well.
                    followTargetPos.y = Mathf.Max(followTargetPos.y -= Time.smoothDeltaTime * 0.5f, 0.5f);
                    view.lookTarget.transform.position = followTargetPos;
                }
            }
        }



        public override void Run()
        {
            // Events advance before the height follow, and the auto rotation is queued last, so a
            // rotation added in this frame first runs on the next ExecEvent.
            base.Run();

            //イベント実行
            ExecEvent();

            //オーディエンスの位置を、ターゲットキャラのhipsに追従
            FollowObjectHeight();

            //オート回転
            EventAutoRotation();
        }


        //------------------------------------------------------------------------------------------
        /// <summary> カメラターゲット生成 </summary>
        //------------------------------------------------------------------------------------------
        public override void CreateCameraTarget(Transform _parent, Vector3 _position)
        {
            //カメラ設置
            view.Distance = 19;
            // Zoom is bounded between 16 and 20.5 around the starting distance of 19.
            view.ZoomMax = 20.5f;
            view.ZoomMin = 16;
            view.Angle = new Vector2(ANGLE_ELEVATION, 0);
            // The Rect fields here are x -20, y 20, width 20 and height ANGLE_ELEVATION;
            // EventAutoRotation reads xMin and width as the horizontal swing limits, and the
            // height is the lowest elevation in the rate below.
            view.LimitAngle = new Rect(-20, 20, 20, ANGLE_ELEVATION);

            view.lookTargetYbottom = 1.5f;

            Vector3 pos = _position;
            if (view.Angle.x >= 23.5f)
            {
                //注視座標
                pos.y = view.lookTargetYtop;
            }
            else
            {
                // With the angle just set, Angle.x equals LimitAngle.height, so rate is (-1 -
                // (-1)) / 24.5 = 0 and the height is lookTargetYbottom, 1.5; only at 23.5 or above
                // does it reach lookTargetYtop.
                float rate = (view.Angle.x - view.LimitAngle.height) / (23.5f - view.LimitAngle.height);
                pos.y = Mathf.Lerp(view.lookTargetYbottom, view.lookTargetYtop, rate);
            }

            // centerPosition is the point the events return the camera to.
            centerPosition = pos;

            base.CreateCameraTarget(_parent, pos);
        }

        //------------------------------------------------------------------------------------------
        /// <summary> カメラ操作の更新(引数は入力位置) </summary>
        //------------------------------------------------------------------------------------------
        public override Vector2 TouchUpdate(Vector2 _inputPosition)
        {
            // Returns the base result without extra handling.
            Vector2 ret = base.TouchUpdate(_inputPosition);
            return ret;
        }

        //------------------------------------------------------------------------------------------
        /// <summary> カメラの回転位置を変更 </summary>
        //------------------------------------------------------------------------------------------
        public void UpdateCameraAngle(int _position)
        {
            // Each position step is 90 degrees, wrapped once, so 4 gives 0.
            float offset = 90 * _position;
            if (offset >= 360) offset -= 360;


            if (_position == 0)
            {
                view.LimitAngle = new Rect(-20, 20, 20, ANGLE_ELEVATION);
                view.Angle = new Vector2(ANGLE_ELEVATION, 0);
            }
            else if (_position == 1)
            {
                // Position 1: 90 - 30 = 60, giving limits 40 to 80 and a start angle of 60.
                offset -= 30;
                float _xmin = offset + -20;
                float _xmax = offset + 25 - 5;

                view.LimitAngle = new Rect(_xmin, 20, _xmax, ANGLE_ELEVATION);
                view.Angle = new Vector2(ANGLE_ELEVATION, offset);
            }
            else
            {
                // Any other value subtracts 330: position 2 gives -150 with limits -170 to -130,
                // position 3 gives -60 with limits -80 to -40; negative positions also land here.
                offset += -330;
                float _xmin = offset + -20;
                float _xmax = offset + 25 - 5;

                view.LimitAngle = new Rect(_xmin, 20, _xmax, ANGLE_ELEVATION);
                view.Angle = new Vector2(ANGLE_ELEVATION, offset);
            }

            // Duration 0 applies the new angle at once.
            view.CameraRotation(view.Angle, 0, "linear", null);
        }

        public Vector3 BattleWinCameraEvent(Vector3 _lookTarget)
        {
            // When the result target was not found, nothing is played and Vector3.zero is
            // returned.
            if (resultTarget != null)
            {
                Vector3 _pos = _lookTarget;
                // The result target is placed at the given point with its height fixed at 0.7.
                _pos.y = 0.7f;
                resultTarget.transform.position = _pos;

                int _index = 0;
                // Random.Range with ints excludes the upper bound, so each path has an even
                // chance.
                if (UnityEngine.Random.Range(0, 2) != 0) _index = 1;
                cameraPathAnimators[_index].gameObject.transform.position = _lookTarget;
                cameraPathAnimators[_index].Play();

                CameraPathPointList pointList = cameraPathAnimators[_index].GetComponent<CameraPathPointList>();
                // The last point's worldPosition plus _lookTarget is returned to the caller.
                var path = pointList[pointList.numberOfPoints - 1];
                return path.worldPosition + _lookTarget;
            }

            return Vector3.zero;
        }
    }

}  // namespace Saga
