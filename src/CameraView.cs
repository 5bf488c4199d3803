using System;
using System.Collections;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// The battle camera on MainCamera: it orbits a look target at Angle (pitch, yaw), AngleZ (roll)
	/// and Distance, and eases moves, turns, zooms and shakes over time. MainCameraUpdate places the
	/// camera from these values.
	/// </summary>
	public class CameraView : MonoBehaviour
	{
		/// <summary>
		/// Easing curves, by the names the tween calls also accept as strings.
		/// </summary>
		public enum EaseType
		{
			linear,
			spring,
			easeInSine,
			easeOutSine,
			easeInCirc,
			easeInOutCubic,
			easeOutCubic,
			easeOutExpo,
		}

		/// <summary>注視点</summary>
		public GameObject lookTarget;

		/// <summary>Look target height at the highest pitch.</summary>
		public float lookTargetYtop = BattleConst.CAMERA_TARGET_Y_TOP;

		/// <summary>Look target height at the lowest pitch.</summary>
		public float lookTargetYbottom = BattleConst.CAMERA_TARGET_Y_BOTTOM;

		public bool isMove;
		public bool isRotation;
		public bool isZoom;
		public bool isShake;

		[SerializeField]
		private Vector2 angle = new Vector2(BattleConst.CAMERA_BOTTOM, BattleConst.CAMERA_RIGHT_MAX);
		[SerializeField]
		private float angleZ;
		[SerializeField]
		private float distance = BattleConst.CAMERA_ZOOM_DEFUALT;
		[SerializeField]
		private float zoomMin = BattleConst.CAMERA_ZOOM_MIN;
		[SerializeField]
		private float zoomMax = BattleConst.CAMERA_ZOOM_MAX;
		/// <summary>
		/// x and width are the yaw minimum and maximum, y and height the pitch maximum and minimum.
		/// </summary>
		[SerializeField]
		private Rect limitAngle = new Rect(BattleConst.CAMERA_LEFT_MAX, BattleConst.CAMERA_TOP, BattleConst.CAMERA_RIGHT_MAX, BattleConst.CAMERA_BOTTOM);

		private Vector3 shakeOffset = Vector3.zero;

		private Coroutine moveRoutine;
		private Coroutine rotationRoutine;
		private Coroutine rotationZRoutine;
		private Coroutine zoomRoutine;
		private Coroutine shakeRoutine;

		/// <summary>(pitch, yaw) in degrees.</summary>
		public Vector2 Angle
		{
			get { return this.angle; }
			set { this.angle = value; }
		}

		/// <summary>Roll in degrees.</summary>
		public float AngleZ
		{
			get { return this.angleZ; }
			set { this.angleZ = value; }
		}

		/// <summary>Distance from the look target.</summary>
		public float Distance
		{
			get { return this.distance; }
			set { this.distance = value; }
		}

		public float ZoomMin
		{
			get { return this.zoomMin; }
			set { this.zoomMin = value; }
		}

		public float ZoomMax
		{
			get { return this.zoomMax; }
			set { this.zoomMax = value; }
		}

		public Rect LimitAngle
		{
			get { return this.limitAngle; }
			set { this.limitAngle = value; }
		}

		/// <summary>
		/// Clears every running tween and shake.
		/// </summary>
		public void Init()
		{
			this.StopAllCoroutines();
			this.moveRoutine = null;
			this.rotationRoutine = null;
			this.rotationZRoutine = null;
			this.zoomRoutine = null;
			this.shakeRoutine = null;
			this.isMove = false;
			this.isRotation = false;
			this.isZoom = false;
			this.isShake = false;
			this.shakeOffset = Vector3.zero;
		}

		/// <summary>
		/// Stops the tweens and removes the look target.
		/// </summary>
		public void Dispose()
		{
			this.Init();
			if (this.lookTarget != null)
			{
				Destroy(this.lookTarget);
				this.lookTarget = null;
			}
		}

		/// <summary>
		/// Creates the look target under _parent at _position; an earlier target is replaced.
		/// </summary>
		public void CreateCameraTarget(Transform _parent, Vector3 _position)
		{
			if (this.lookTarget != null)
			{
				Destroy(this.lookTarget);
			}
			this.lookTarget = new GameObject("CameraTarget");
			this.lookTarget.transform.SetParent(_parent, false);
			this.lookTarget.transform.position = _position;
			this.MainCameraUpdate();
		}

		public Vector3 GetLookTargetPosition()
		{
			return this.lookTarget != null ? this.lookTarget.transform.position : Vector3.zero;
		}

		public void SetLookTargetPosition(Vector3 _position)
		{
			if (this.lookTarget == null)
			{
				this.CreateCameraTarget(this.transform.parent, _position);
				return;
			}
			this.lookTarget.transform.position = _position;
		}

		/// <summary>
		/// Places the camera Distance away from the look target, turned by Angle and AngleZ, plus
		/// the current shake offset.
		/// </summary>
		public void MainCameraUpdate()
		{
			if (this.lookTarget == null)
			{
				return;
			}
			Quaternion rotation = Quaternion.Euler(this.angle.x, this.angle.y, this.angleZ);
			this.transform.rotation = rotation;
			this.transform.position = this.lookTarget.transform.position + rotation * new Vector3(0f, 0f, -this.distance) + this.shakeOffset;
		}

		/// <summary>
		/// Moves the look target to _position over _time seconds.
		/// </summary>
		public void CameraMove(Vector3 _position, float _time, EaseType _easeType, Action _onComplete = null)
		{
			this.StopRoutine(ref this.moveRoutine);
			Vector3 from = this.GetLookTargetPosition();
			this.isMove = true;
			this.moveRoutine = this.StartCoroutine(this.Tween(_time, 0f, _easeType, (float _rate) =>
			{
				this.SetLookTargetPosition(Vector3.LerpUnclamped(from, _position, _rate));
			}, () =>
			{
				this.isMove = false;
				this.moveRoutine = null;
			}, _onComplete));
		}

		public void CameraMove(Vector3 _position, float _time, string _easeType, Action _onComplete = null)
		{
			this.CameraMove(_position, _time, ParseEaseType(_easeType), _onComplete);
		}

		/// <summary>
		/// Turns the camera to _angle (pitch, yaw) over _time seconds.
		/// </summary>
		public void CameraRotation(Vector2 _angle, float _time, EaseType _easeType, Action _onComplete = null)
		{
			this.StopRoutine(ref this.rotationRoutine);
			Vector2 from = this.angle;
			this.isRotation = true;
			this.rotationRoutine = this.StartCoroutine(this.Tween(_time, 0f, _easeType, (float _rate) =>
			{
				this.angle = new Vector2(Mathf.LerpUnclamped(from.x, _angle.x, _rate), Mathf.LerpUnclamped(from.y, _angle.y, _rate));
			}, () =>
			{
				this.isRotation = false;
				this.rotationRoutine = null;
			}, _onComplete));
		}

		public void CameraRotation(Vector2 _angle, float _time, string _easeType, Action _onComplete = null)
		{
			this.CameraRotation(_angle, _time, ParseEaseType(_easeType), _onComplete);
		}

		/// <summary>
		/// Rolls the camera to _angleZ over _time seconds.
		/// </summary>
		public void CameraRotationZ(float _angleZ, float _time, EaseType _easeType, Action _onComplete = null)
		{
			this.StopRoutine(ref this.rotationZRoutine);
			float from = this.angleZ;
			this.rotationZRoutine = this.StartCoroutine(this.Tween(_time, 0f, _easeType, (float _rate) =>
			{
				this.angleZ = Mathf.LerpUnclamped(from, _angleZ, _rate);
			}, () =>
			{
				this.rotationZRoutine = null;
			}, _onComplete));
		}

		/// <summary>
		/// Changes the distance to _distance over _time seconds, after _delay seconds.
		/// </summary>
		public void CameraZoomInOut(float _distance, float _time, EaseType _easeType, Action _onComplete = null, float _delay = 0f)
		{
			this.StopRoutine(ref this.zoomRoutine);
			this.isZoom = true;
			float from = this.distance;
			bool started = false;
			this.zoomRoutine = this.StartCoroutine(this.Tween(_time, _delay, _easeType, (float _rate) =>
			{
				// The start value is taken when the delay has passed.
				if (!started)
				{
					from = this.distance;
					started = true;
				}
				this.distance = Mathf.LerpUnclamped(from, _distance, _rate);
			}, () =>
			{
				this.isZoom = false;
				this.zoomRoutine = null;
			}, _onComplete));
		}

		public void CameraZoomInOut(float _distance, float _time, string _easeType, Action _onComplete = null, float _delay = 0f)
		{
			this.CameraZoomInOut(_distance, _time, ParseEaseType(_easeType), _onComplete, _delay);
		}

		/// <summary>
		/// Shakes the camera by up to _x and _y for _time seconds after _delay seconds; the shake
		/// fades out along the ease.
		/// </summary>
		public void CameraShake(float _x, float _y, float _time, float _delay, EaseType _easeType = EaseType.linear, Action _onComplete = null)
		{
			this.StopRoutine(ref this.shakeRoutine);
			this.isShake = true;
			this.shakeRoutine = this.StartCoroutine(this.Tween(_time, _delay, _easeType, (float _rate) =>
			{
				float strength = 1f - Mathf.Clamp01(_rate);
				this.shakeOffset = new Vector3(UnityEngine.Random.Range(-_x, _x) * strength, UnityEngine.Random.Range(-_y, _y) * strength, 0f);
			}, () =>
			{
				this.shakeOffset = Vector3.zero;
				this.isShake = false;
				this.shakeRoutine = null;
			}, _onComplete));
		}

		/// <summary>
		/// Turns the radial blur of the camera on or off, with its intensity and centre.
		/// </summary>
		public void CameraBlur(bool _enable, float _intensity, float _moveX, float _moveY)
		{
			CameraBlurRadial radial = this.GetComponent<CameraBlurRadial>();
			if (radial == null)
			{
				return;
			}
			CameraBlurRadial.changeValue = _intensity;
			CameraBlurRadial.changeValue2 = _moveX;
			CameraBlurRadial.changeValue3 = _moveY;
			radial.enabled = _enable;
		}

		private void StopRoutine(ref Coroutine _routine)
		{
			if (_routine != null)
			{
				this.StopCoroutine(_routine);
				_routine = null;
			}
		}

		/// <summary>
		/// Runs _update with the eased rate from 0 to 1 over _time seconds after _delay. A time of
		/// 0 applies the end value at once; the completion callback always comes on a later frame.
		/// </summary>
		private IEnumerator Tween(float _time, float _delay, EaseType _easeType, Action<float> _update, Action _finish, Action _onComplete)
		{
			if (_delay <= 0f && _time <= 0f)
			{
				_update(1f);
				_finish();
				yield return null;
			}
			else
			{
				float wait = _delay;
				while (wait > 0f)
				{
					yield return null;
					wait -= Time.deltaTime;
				}
				float elapsed = 0f;
				while (elapsed < _time)
				{
					_update(Ease(_easeType, elapsed / _time));
					yield return null;
					elapsed += Time.deltaTime;
				}
				_update(1f);
				_finish();
			}
			if (_onComplete != null)
			{
				_onComplete();
			}
		}

		private static EaseType ParseEaseType(string _easeType)
		{
			EaseType easeType;
			if (!string.IsNullOrEmpty(_easeType) && Enum.TryParse<EaseType>(_easeType, out easeType))
			{
				return easeType;
			}
			return EaseType.linear;
		}

		/// <summary>
		/// Eased progress for a linear progress _t from 0 to 1.
		/// </summary>
		private static float Ease(EaseType _easeType, float _t)
		{
			_t = Mathf.Clamp01(_t);
			switch (_easeType)
			{
				case EaseType.easeInSine:
					return 1f - Mathf.Cos(_t * Mathf.PI * 0.5f);
				case EaseType.easeOutSine:
					return Mathf.Sin(_t * Mathf.PI * 0.5f);
				case EaseType.easeInCirc:
					return 1f - Mathf.Sqrt(1f - _t * _t);
				case EaseType.easeInOutCubic:
					return _t < 0.5f ? 4f * _t * _t * _t : 1f - Mathf.Pow(-2f * _t + 2f, 3f) * 0.5f;
				case EaseType.easeOutCubic:
					return 1f - Mathf.Pow(1f - _t, 3f);
				case EaseType.easeOutExpo:
					return _t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * _t);
				case EaseType.spring:
					return (Mathf.Sin(_t * Mathf.PI * (0.2f + 2.5f * _t * _t * _t)) * Mathf.Pow(1f - _t, 2.2f) + _t) * (1f + (1.2f * (1f - _t)));
				default:
					return _t;
			}
		}
	}
}
