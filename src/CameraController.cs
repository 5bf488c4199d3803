/*
 * Owns the CameraView, forwards touch and zoom notifications to it and exposes its state. Init
 * finds the main camera and registers as a listener on the camera touch area, and must run before
 * any other member. Run only refreshes the view; subclasses extend it.
 */
using System;
using UnityEngine;

namespace Saga
{
	public class CameraController : IDisposable
	, NotifyHandler.INotifyListener
	, IScheduler
	, CameraUIView.ICameraTouchListener
	{
		public CameraView view;
		public Camera mainCamera;
		protected BattleConst.CameraType prevCameraType;
		/// <summary>
		/// True between touch start and touch end; BattleCameraController uses it to suppress
		/// automatic rotation.
		/// </summary>
		protected bool isDrag;
		/// <summary>
		/// Throttle for CameraMoveEvent: any positive value blocks new moves, and
		/// GlobalNotifyCameraShake resets it to 0.
		/// </summary>
		public float moveInterval;
		public float rotateInterval;
		protected Vector3 centerPosition = Vector3.zero;
		
		public virtual void Init()
		{
			mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
			view = mainCamera.gameObject.GetComponent<CameraView>();
			view.Init();
			
			// Expects UIRoot/CameraTouchArea with a CameraUIView in the scene.
			CameraUIView cameraUIView = GameObject.Find("UIRoot/CameraTouchArea").GetComponent<CameraUIView>();
			cameraUIView.notify.AddListener(this);
		}
		
		public void Dispose()
		{
			if (view != null) {
				view.Dispose();
			}
		}

		public virtual void Run()
		{
			view.MainCameraUpdate();
		}
		
		public bool IsMove()
		{
			return view.isMove;
		}

		public bool IsRotation()
		{
			return view.isRotation;
		}

		public Vector3 GetMainCameraPosition()
		{
			return view.gameObject.transform.position;
		}

		public virtual void CreateCameraTarget(Transform _parent, Vector3 _position)
		{
			view.CreateCameraTarget(_parent, _position);
		}

		public virtual Vector2 TouchUpdate(Vector2 _inputPosition)
		{
			// カメラ用アングルを取得
			Vector2 newAngle = view.Angle;
			Vector2 dragDelta = _inputPosition;
			// Degrees per pixel scale with screen width: on a 1500-pixel-wide screen, a 100-pixel
			// horizontal drag adds 10 degrees of yaw.
			float moveDistance = 150.0f / Screen.width;

			// キャラとカメラの角度を設定する
			Rect limitAngle = view.LimitAngle;

			newAngle.y += dragDelta.x * moveDistance;
			// LimitAngle is read as x = min yaw, width = max yaw, height = min pitch and y = max
			// pitch, not as a rectangle.
			newAngle.y = Mathf.Clamp(newAngle.y, limitAngle.x, limitAngle.width);
			newAngle.x -= dragDelta.y * moveDistance;
			newAngle.x = Mathf.Clamp(newAngle.x, limitAngle.height, limitAngle.y);

			// Applied with zero duration so the camera follows the finger directly.
			view.CameraRotation(newAngle, 0.0f, CameraView.EaseType.linear, null);
			return  newAngle;
		}

		public virtual void TouchPointerDown()
		{
		}

		public void CameraMoveEvent(Vector3 _pos)
		{
			if (IsMove()) {
				return;
			}
			if (moveInterval > 0.0f) {
				return;
			}
			// Any move started here blocks further calls until moveInterval is lowered again.
			moveInterval = 4f;
			view.CameraMove(_pos,0.5f,CameraView.EaseType.linear,null);
		}
		
		[GlobalNotification]
		public void GlobalNotifyCameraShake(float _x, float _y, float _time)
		{
			moveInterval = 0.0f;
			view.CameraShake(_x, _y, _time, 0.0f, CameraView.EaseType.linear, null);
		}
		
		[GlobalNotification]
		public void GlobalNotifyCameraBlur(bool _enable)
		{
			view.CameraBlur(_enable, 0.0f, 0.0f, 0.0f);
		}

		public virtual void NotifyTouchStartEvent(Vector2 _dragDelta)
		{
			// Rotates first, then marks dragging.
			TouchUpdate(_dragDelta);
			isDrag = true;
		}

		public void NotifyTouchEndEvent()
		{
			isDrag = false;
		}

		public void NotifyZoomInEvent()
		{
			float distance = view.ZoomMin;
			view.CameraZoomInOut(distance, 0.3f, CameraView.EaseType.linear, null, 0.0f);
		}

		public void NotifyZoomOutEvent()
		{
			float distance = view.ZoomMax;
			view.CameraZoomInOut(distance, 0.3f, CameraView.EaseType.linear, null, 0.0f);
		}

		public virtual void NotifyTouchPointerDown()
		{
			TouchPointerDown();
		}
	}
}
