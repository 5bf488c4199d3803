/*
 * Drives the camera of the motion-check screen. Init sets up a close, level view, Run updates the
 * camera each frame and lifts it one unit, and drag input either orbits the camera or slides its
 * look target, depending on cameraMode. Drag amounts are scaled by screen width, so a full-width
 * drag gives the same motion at any resolution.
 */
using UnityEngine;

namespace Saga
{
    /** モーション確認画面カメラコントロールクラス */
    public class TestMotionCameraController : CameraController
    {
        /** モーション確認画面カメラ状態 */
        public enum CameraType
        {
            ROTATION = 0,
            MOVE1,
            MOVE2,
            COMPLIANCE
        }

        /// <summary>
        /// ROTATION and COMPLIANCE are handled the same way on drag.
        /// </summary>
        public CameraType cameraMode;

        /** 初期化 */
        public new void Init()
        {
            // Init is declared with new rather than override, so a call through a CameraController
            // reference runs only the base Init and skips the settings below.
            base.Init();

            // prevCameraType is inherited and is filled from the stored battle camera type.
            prevCameraType = QuestBattleSetting.GetCameraType();

            // カメラ位置・回転設定
            view.Distance = 5.0f;
            view.ZoomMin = 4.0f;
            view.ZoomMax = 7.0f;
            view.Angle = new Vector2(0.0f, 0.0f);
        }

        /**
         * @brief カメラターゲット生成
         * @param _parent 紐づけ先GameObject
         * @param _position 位置座標
         */
        public override void CreateCameraTarget(Transform _parent, Vector3 _position)
        {
            view.CreateCameraTarget(_parent, _position);
        }

        /** 更新 */
        public override void Run()
        {
            // カメラ更新
            view.MainCameraUpdate();

            // 立ち絵表示の為に強制的に移動
            view.transform.position += Vector3.up;

        }

        /** タッチ開始イベント通知 */
        public override void NotifyTouchStartEvent(Vector2 _dragDelta)
        {
            switch (cameraMode)
            {
                case CameraType.ROTATION:
                case CameraType.COMPLIANCE:
                    {
                        Vector2 angle = view.Angle;
                        // 1ピクセル動作につき角度をどのぐらい動かすか
                        float deltaDegree = 150f / Screen.width;
                        angle.y += _dragDelta.x * deltaDegree;
                        angle.x -= _dragDelta.y * deltaDegree;
                        view.CameraRotation(angle, 0.0f, "linear");
                    }
                    break;
                case CameraType.MOVE1:
                    {
                        Vector3 position = view.lookTarget.transform.position;
                        // 1ピクセル動作につきどのぐらい動かすか 5fはカメラアングル的に斜め上からの俯瞰なので
                        float deltaDegree = 150f / Screen.width;
                        // Divided by 5 again: at 1500 pixels wide, each pixel moves the target
                        // 0.02 units across the ground plane (x and z).
                        position.x += _dragDelta.x * deltaDegree / 5f;
                        position.z += _dragDelta.y * deltaDegree / 5f;
                        view.lookTarget.transform.position = position;
                    }
                    break;
                case CameraType.MOVE2:
                    {
                        Vector3 position = view.lookTarget.transform.position;
                        // 1ピクセル動作につきどのぐらい動かすか 5fはカメラアングル的に斜め上からの俯瞰なので
                        float deltaDegree = 150f / Screen.width;
                        // Same rate as MOVE1, but vertical drag moves the target along y instead
                        // of z.
                        position.x += _dragDelta.x * deltaDegree / 5f;
                        position.y += _dragDelta.y * deltaDegree / 5f;
                        view.lookTarget.transform.position = position;
                    }
                    break;
            }

            // ドラッグ判定
            isDrag = true;
        }
    }
}
