// Stand-in for Unity's Quaternion and Matrix4x4: rotations and transforms as plain math.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float _x, float _y, float _z, float _w)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
			this.w = _w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			float x2 = _q.x * 2f, y2 = _q.y * 2f, z2 = _q.z * 2f;
			float xx = _q.x * x2, yy = _q.y * y2, zz = _q.z * z2;
			float xy = _q.x * y2, xz = _q.x * z2, yz = _q.y * z2;
			float wx = _q.w * x2, wy = _q.w * y2, wz = _q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * _v.x + (xy - wz) * _v.y + (xz + wy) * _v.z,
				(xy + wz) * _v.x + (1f - (xx + zz)) * _v.y + (yz - wx) * _v.z,
				(xz - wy) * _v.x + (yz + wx) * _v.y + (1f - (xx + yy)) * _v.z);
		}

		public static bool operator ==(Quaternion _a, Quaternion _b) { return Dot(_a, _b) > 0.999999f; }
		public static bool operator !=(Quaternion _a, Quaternion _b) { return !(_a == _b); }

		public static float Dot(Quaternion _a, Quaternion _b)
		{
			return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w;
		}

		public static Quaternion Inverse(Quaternion _q)
		{
			float n = Dot(_q, _q);
			if (n < 1E-12f)
			{
				return identity;
			}
			return new Quaternion(-_q.x / n, -_q.y / n, -_q.z / n, _q.w / n);
		}

		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			Vector3 a = _axis.normalized;
			float half = _angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half);
			return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(half));
		}

		/// <summary>Unity's order: rotate about z, then x, then y.</summary>
		public static Quaternion Euler(float _x, float _y, float _z)
		{
			return AngleAxis(_y, Vector3.up) * AngleAxis(_x, Vector3.right) * AngleAxis(_z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 _euler)
		{
			return Euler(_euler.x, _euler.y, _euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalize(this);
				float sinX = 2f * (q.w * q.x - q.y * q.z);
				float ex;
				float ey;
				float ez;
				if (Math.Abs(sinX) >= 0.99999f)
				{
					ex = (float)(Math.Sign(sinX) * Math.PI / 2);
					ey = (float)Math.Atan2(-2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z));
					ez = 0f;
				}
				else
				{
					ex = (float)Math.Asin(sinX);
					ey = (float)Math.Atan2(2f * (q.w * q.y + q.x * q.z), 1f - 2f * (q.x * q.x + q.y * q.y));
					ez = (float)Math.Atan2(2f * (q.w * q.z + q.x * q.y), 1f - 2f * (q.x * q.x + q.z * q.z));
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		private static float Wrap(float _degrees)
		{
			_degrees %= 360f;
			return _degrees < 0f ? _degrees + 360f : _degrees;
		}

		public static Quaternion Normalize(Quaternion _q)
		{
			float m = (float)Math.Sqrt(Dot(_q, _q));
			return m < 1E-12f ? identity : new Quaternion(_q.x / m, _q.y / m, _q.z / m, _q.w / m);
		}

		public Quaternion normalized { get { return Normalize(this); } }

		public static Quaternion LookRotation(Vector3 _forward)
		{
			return LookRotation(_forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 _forward, Vector3 _upwards)
		{
			Vector3 f = _forward.normalized;
			if (f.sqrMagnitude < 1E-12f)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(_upwards, f).normalized;
			if (r.sqrMagnitude < 1E-12f)
			{
				return FromToRotation(Vector3.forward, f);
			}
			Vector3 u = Vector3.Cross(f, r);
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 _from, Vector3 _to)
		{
			Vector3 a = _from.normalized;
			Vector3 b = _to.normalized;
			float d = Vector3.Dot(a, b);
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(Vector3.right, a);
				if (axis.sqrMagnitude < 1E-6f)
				{
					axis = Vector3.Cross(Vector3.up, a);
				}
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion Slerp(Quaternion _a, Quaternion _b, float _t)
		{
			return SlerpUnclamped(_a, _b, Mathf.Clamp01(_t));
		}

		public static Quaternion SlerpUnclamped(Quaternion _a, Quaternion _b, float _t)
		{
			float d = Dot(_a, _b);
			if (d < 0f)
			{
				_b = new Quaternion(-_b.x, -_b.y, -_b.z, -_b.w);
				d = -d;
			}
			if (d > 0.9995f)
			{
				return LerpUnclamped(_a, _b, _t);
			}
			float theta = (float)Math.Acos(d);
			float s = (float)Math.Sin(theta);
			float wa = (float)Math.Sin((1f - _t) * theta) / s;
			float wb = (float)Math.Sin(_t * theta) / s;
			return new Quaternion(_a.x * wa + _b.x * wb, _a.y * wa + _b.y * wb, _a.z * wa + _b.z * wb, _a.w * wa + _b.w * wb);
		}

		public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t)
		{
			return LerpUnclamped(_a, _b, Mathf.Clamp01(_t));
		}

		public static Quaternion LerpUnclamped(Quaternion _a, Quaternion _b, float _t)
		{
			if (Dot(_a, _b) < 0f)
			{
				_b = new Quaternion(-_b.x, -_b.y, -_b.z, -_b.w);
			}
			return Normalize(new Quaternion(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t, _a.w + (_b.w - _a.w) * _t));
		}

		public static float Angle(Quaternion _a, Quaternion _b)
		{
			float d = Math.Min(Math.Abs(Dot(_a, _b)), 1f);
			return d > 0.999999f ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion RotateTowards(Quaternion _from, Quaternion _to, float _maxDegreesDelta)
		{
			float angle = Angle(_from, _to);
			return angle == 0f ? _to : SlerpUnclamped(_from, _to, Math.Min(1f, _maxDegreesDelta / angle));
		}

		public bool Equals(Quaternion _other) { return this.x.Equals(_other.x) && this.y.Equals(_other.y) && this.z.Equals(_other.z) && this.w.Equals(_other.w); }
		public override bool Equals(object _other) { return _other is Quaternion && this.Equals((Quaternion)_other); }
		public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }
	}

	[Serializable]
	public struct Matrix4x4
	{
		private readonly float[] m;

		private Matrix4x4(float[] _values)
		{
			this.m = _values;
		}

		private float[] Values { get { return this.m ?? new float[16]; } }

		/// <summary>
		/// Read-only here, unlike Unity's Matrix4x4, whose indexer can also set an element.
		/// </summary>
		public float this[int _row, int _column]
		{
			get { return this.Values[_row * 4 + _column]; }
		}

		public static Matrix4x4 identity
		{
			get
			{
				float[] v = new float[16];
				v[0] = v[5] = v[10] = v[15] = 1f;
				return new Matrix4x4(v);
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(new float[16]); } }

		public static Matrix4x4 TRS(Vector3 _position, Quaternion _rotation, Vector3 _scale)
		{
			Vector3 c0 = _rotation * new Vector3(_scale.x, 0f, 0f);
			Vector3 c1 = _rotation * new Vector3(0f, _scale.y, 0f);
			Vector3 c2 = _rotation * new Vector3(0f, 0f, _scale.z);
			return new Matrix4x4(new float[] {
				c0.x, c1.x, c2.x, _position.x,
				c0.y, c1.y, c2.y, _position.y,
				c0.z, c1.z, c2.z, _position.z,
				0f, 0f, 0f, 1f });
		}

		public static Matrix4x4 operator *(Matrix4x4 _a, Matrix4x4 _b)
		{
			float[] a = _a.Values, b = _b.Values, r = new float[16];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++)
					{
						s += a[i * 4 + k] * b[k * 4 + j];
					}
					r[i * 4 + j] = s;
				}
			}
			return new Matrix4x4(r);
		}

		public Vector3 MultiplyPoint3x4(Vector3 _p)
		{
			float[] v = this.Values;
			return new Vector3(
				v[0] * _p.x + v[1] * _p.y + v[2] * _p.z + v[3],
				v[4] * _p.x + v[5] * _p.y + v[6] * _p.z + v[7],
				v[8] * _p.x + v[9] * _p.y + v[10] * _p.z + v[11]);
		}

		public Vector3 MultiplyPoint(Vector3 _p)
		{
			float[] v = this.Values;
			Vector3 r = this.MultiplyPoint3x4(_p);
			float w = v[12] * _p.x + v[13] * _p.y + v[14] * _p.z + v[15];
			// A zero w returns the point undivided, unlike Unity, which divides by w anyway and
			// gives infinite or NaN coordinates.
			return w == 0f ? r : r / w;
		}

		public Vector3 MultiplyVector(Vector3 _d)
		{
			float[] v = this.Values;
			return new Vector3(
				v[0] * _d.x + v[1] * _d.y + v[2] * _d.z,
				v[4] * _d.x + v[5] * _d.y + v[6] * _d.z,
				v[8] * _d.x + v[9] * _d.y + v[10] * _d.z);
		}

		public Matrix4x4 inverse
		{
			get
			{
				float[] a = (float[])this.Values.Clone();
				float[] inv = identity.Values;
				for (int c = 0; c < 4; c++)
				{
					int pivot = c;
					for (int r = c + 1; r < 4; r++)
					{
						if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[pivot * 4 + c]))
						{
							pivot = r;
						}
					}
					if (Math.Abs(a[pivot * 4 + c]) < 1E-12f)
					{
						return zero;
					}
					for (int k = 0; k < 4; k++)
					{
						float t = a[c * 4 + k]; a[c * 4 + k] = a[pivot * 4 + k]; a[pivot * 4 + k] = t;
						t = inv[c * 4 + k]; inv[c * 4 + k] = inv[pivot * 4 + k]; inv[pivot * 4 + k] = t;
					}
					float d = a[c * 4 + c];
					for (int k = 0; k < 4; k++)
					{
						a[c * 4 + k] /= d;
						inv[c * 4 + k] /= d;
					}
					for (int r = 0; r < 4; r++)
					{
						if (r == c)
						{
							continue;
						}
						float f = a[r * 4 + c];
						for (int k = 0; k < 4; k++)
						{
							a[r * 4 + k] -= f * a[c * 4 + k];
							inv[r * 4 + k] -= f * inv[c * 4 + k];
						}
					}
				}
				return new Matrix4x4(inv);
			}
		}
	}
}
