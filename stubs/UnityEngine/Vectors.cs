// Stand-in for Unity's vector value types (Vector2, Vector3, Vector4) with their plain arithmetic.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Value-type float vectors of two, three and four components with Unity's vector arithmetic;
	/// == on Vector2 and Vector3 accepts a squared difference below 9.99999944E-11, while Equals
	/// compares every component exactly.
	/// </summary>
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float _x, float _y)
		{
			this.x = _x;
			this.y = _y;
		}

		/// <summary>
		/// In this stub, any index other than 0 reads or writes y. Unity throws
		/// IndexOutOfRangeException for indices outside 0 and 1.
		/// </summary>
		public float this[int _index]
		{
			get { return _index == 0 ? this.x : this.y; }
			set
			{
				if (_index == 0)
				{
					this.x = value;
				}
				else
				{
					this.y = value;
				}
			}
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 down { get { return new Vector2(0f, -1f); } }
		public static Vector2 left { get { return new Vector2(-1f, 0f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float magnitude { get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y); } }
		public float sqrMagnitude { get { return this.x * this.x + this.y * this.y; } }

		public Vector2 normalized
		{
			get
			{
				float m = this.magnitude;
				return m > 1E-05f ? this / m : zero;
			}
		}

		public void Set(float _x, float _y)
		{
			this.x = _x;
			this.y = _y;
		}

		public void Normalize()
		{
			this = this.normalized;
		}

		public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
		public static float Dot(Vector2 _a, Vector2 _b) { return _a.x * _b.x + _a.y * _b.y; }
		public static Vector2 Scale(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
		public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { _t = Mathf.Clamp01(_t); return LerpUnclamped(_a, _b, _t); }
		public static Vector2 LerpUnclamped(Vector2 _a, Vector2 _b, float _t) { return new Vector2(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t); }
		public static Vector2 Min(Vector2 _a, Vector2 _b) { return new Vector2(Math.Min(_a.x, _b.x), Math.Min(_a.y, _b.y)); }
		public static Vector2 Max(Vector2 _a, Vector2 _b) { return new Vector2(Math.Max(_a.x, _b.x), Math.Max(_a.y, _b.y)); }
		public static float Angle(Vector2 _from, Vector2 _to)
		{
			float d = (float)Math.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
			return d < 1E-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(_from, _to) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static Vector2 MoveTowards(Vector2 _current, Vector2 _target, float _maxDistanceDelta)
		{
			Vector2 d = _target - _current;
			float m = d.magnitude;
			return (m <= _maxDistanceDelta || m == 0f) ? _target : _current + d / m * _maxDistanceDelta;
		}

		public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
		public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
		public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
		public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator *(float _d, Vector2 _a) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator *(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
		public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
		public static bool operator ==(Vector2 _a, Vector2 _b) { return (_a - _b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 _a, Vector2 _b) { return !(_a == _b); }
		public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
		public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }

		public bool Equals(Vector2 _other) { return this.x.Equals(_other.x) && this.y.Equals(_other.y); }
		public override bool Equals(object _other) { return _other is Vector2 && this.Equals((Vector2)_other); }
		public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", this.x, this.y); }
	}

	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
		}

		public Vector3(float _x, float _y)
		{
			this.x = _x;
			this.y = _y;
			this.z = 0f;
		}

		/// <summary>
		/// In this stub, any index other than 0 or 1 reads or writes z. Unity throws
		/// IndexOutOfRangeException for indices outside 0 to 2.
		/// </summary>
		public float this[int _index]
		{
			get { return _index == 0 ? this.x : (_index == 1 ? this.y : this.z); }
			set
			{
				if (_index == 0) { this.x = value; }
				else if (_index == 1) { this.y = value; }
				else { this.z = value; }
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float magnitude { get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z); } }
		public float sqrMagnitude { get { return this.x * this.x + this.y * this.y + this.z * this.z; } }

		public Vector3 normalized
		{
			get
			{
				float m = this.magnitude;
				return m > 1E-05f ? this / m : zero;
			}
		}

		public void Set(float _x, float _y, float _z)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
		}

		public void Normalize()
		{
			this = this.normalized;
		}

		public void Scale(Vector3 _scale)
		{
			this = Scale(this, _scale);
		}

		public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
		public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
		public static Vector3 Cross(Vector3 _a, Vector3 _b) { return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
		public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
		public static Vector3 Normalize(Vector3 _v) { return _v.normalized; }
		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp01(_t); return LerpUnclamped(_a, _b, _t); }
		public static Vector3 LerpUnclamped(Vector3 _a, Vector3 _b, float _t) { return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t); }
		/// <summary>
		/// This stub interpolates along a straight line, unlike Unity's Slerp, which follows the
		/// arc. For example, halfway from right to up gives (0.5, 0.5, 0) here, where Unity gives a
		/// unit-length vector near (0.71, 0.71, 0).
		/// </summary>
		public static Vector3 Slerp(Vector3 _a, Vector3 _b, float _t) { return Lerp(_a, _b, _t); }
		public static Vector3 Min(Vector3 _a, Vector3 _b) { return new Vector3(Math.Min(_a.x, _b.x), Math.Min(_a.y, _b.y), Math.Min(_a.z, _b.z)); }
		public static Vector3 Max(Vector3 _a, Vector3 _b) { return new Vector3(Math.Max(_a.x, _b.x), Math.Max(_a.y, _b.y), Math.Max(_a.z, _b.z)); }
		public static Vector3 Project(Vector3 _v, Vector3 _onNormal)
		{
			float d = Dot(_onNormal, _onNormal);
			return d < 1E-15f ? zero : _onNormal * Dot(_v, _onNormal) / d;
		}
		public static Vector3 ProjectOnPlane(Vector3 _v, Vector3 _planeNormal) { return _v - Project(_v, _planeNormal); }
		public static float Angle(Vector3 _from, Vector3 _to)
		{
			float d = (float)Math.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
			return d < 1E-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(_from, _to) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDistanceDelta)
		{
			Vector3 d = _target - _current;
			float m = d.magnitude;
			return (m <= _maxDistanceDelta || m == 0f) ? _target : _current + d / m * _maxDistanceDelta;
		}
		public static Vector3 ClampMagnitude(Vector3 _v, float _max)
		{
			return _v.sqrMagnitude > _max * _max ? _v.normalized * _max : _v;
		}
		public static Vector3 SmoothDamp(Vector3 _current, Vector3 _target, ref Vector3 _velocity, float _smoothTime)
		{
			return SmoothDamp(_current, _target, ref _velocity, _smoothTime, float.PositiveInfinity, Time.deltaTime);
		}
		/// <summary>
		/// This stub smooths each axis on its own through Mathf.SmoothDamp, so _maxSpeed caps each
		/// axis separately. Unity's Vector3.SmoothDamp works on the whole vector and caps its total
		/// speed.
		/// </summary>
		public static Vector3 SmoothDamp(Vector3 _current, Vector3 _target, ref Vector3 _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
		{
			float vx = _velocity.x, vy = _velocity.y, vz = _velocity.z;
			Vector3 result = new Vector3(
				Mathf.SmoothDamp(_current.x, _target.x, ref vx, _smoothTime, _maxSpeed, _deltaTime),
				Mathf.SmoothDamp(_current.y, _target.y, ref vy, _smoothTime, _maxSpeed, _deltaTime),
				Mathf.SmoothDamp(_current.z, _target.z, ref vz, _smoothTime, _maxSpeed, _deltaTime));
			_velocity = new Vector3(vx, vy, vz);
			return result;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator *(float _d, Vector3 _a) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
		public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }

		public bool Equals(Vector3 _other) { return this.x.Equals(_other.x) && this.y.Equals(_other.y) && this.z.Equals(_other.z); }
		public override bool Equals(object _other) { return _other is Vector3 && this.Equals((Vector3)_other); }
		public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", this.x, this.y, this.z); }
	}

	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float _x, float _y, float _z, float _w)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
			this.w = _w;
		}

		public Vector4(float _x, float _y, float _z) : this(_x, _y, _z, 0f)
		{
		}

		/// <summary>
		/// In this stub, any index other than 0, 1 or 2 reads or writes w. Unity throws
		/// IndexOutOfRangeException for indices outside 0 to 3.
		/// </summary>
		public float this[int _index]
		{
			get { return _index == 0 ? this.x : (_index == 1 ? this.y : (_index == 2 ? this.z : this.w)); }
			set
			{
				if (_index == 0) { this.x = value; }
				else if (_index == 1) { this.y = value; }
				else if (_index == 2) { this.z = value; }
				else { this.w = value; }
			}
		}

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
		public static Vector4 one { get { return new Vector4(1f, 1f, 1f, 1f); } }

		public static Vector4 operator +(Vector4 _a, Vector4 _b) { return new Vector4(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z, _a.w + _b.w); }
		public static Vector4 operator -(Vector4 _a, Vector4 _b) { return new Vector4(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z, _a.w - _b.w); }
		public static Vector4 operator *(Vector4 _a, float _d) { return new Vector4(_a.x * _d, _a.y * _d, _a.z * _d, _a.w * _d); }
		/// <summary>
		/// This stub compares the four components exactly through Equals. Unity's Vector4 ==
		/// accepts a squared difference below 9.99999944E-11, as Vector2 and Vector3 do here.
		/// </summary>
		public static bool operator ==(Vector4 _a, Vector4 _b) { return _a.Equals(_b); }
		public static bool operator !=(Vector4 _a, Vector4 _b) { return !_a.Equals(_b); }
		public static implicit operator Vector4(Vector3 _v) { return new Vector4(_v.x, _v.y, _v.z, 0f); }
		public static implicit operator Vector4(Vector2 _v) { return new Vector4(_v.x, _v.y, 0f, 0f); }
		public static implicit operator Vector3(Vector4 _v) { return new Vector3(_v.x, _v.y, _v.z); }

		public bool Equals(Vector4 _other) { return this.x.Equals(_other.x) && this.y.Equals(_other.y) && this.z.Equals(_other.z) && this.w.Equals(_other.w); }
		public override bool Equals(object _other) { return _other is Vector4 && this.Equals((Vector4)_other); }
		public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }
	}
}
