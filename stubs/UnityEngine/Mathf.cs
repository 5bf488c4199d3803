// Stand-in for Unity's Mathf, Random, Color, Color32, Rect and Bounds: plain math and values.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = 0.0174532924f;
		public const float Rad2Deg = 57.29578f;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float _f) { return (float)Math.Sin(_f); }
		public static float Cos(float _f) { return (float)Math.Cos(_f); }
		public static float Tan(float _f) { return (float)Math.Tan(_f); }
		public static float Asin(float _f) { return (float)Math.Asin(_f); }
		public static float Acos(float _f) { return (float)Math.Acos(_f); }
		public static float Atan(float _f) { return (float)Math.Atan(_f); }
		public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
		public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
		public static float Abs(float _f) { return Math.Abs(_f); }
		public static int Abs(int _value) { return Math.Abs(_value); }
		public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
		/// <summary>
		/// An empty array throws IndexOutOfRangeException here, unlike Unity, which returns 0 for
		/// an empty list; the other params overloads of Min and Max behave the same way.
		/// </summary>
		public static float Min(params float[] _values) { float m = _values[0]; foreach (float v in _values) { m = Math.Min(m, v); } return m; }
		public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
		public static int Min(params int[] _values) { int m = _values[0]; foreach (int v in _values) { m = Math.Min(m, v); } return m; }
		public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
		public static float Max(params float[] _values) { float m = _values[0]; foreach (float v in _values) { m = Math.Max(m, v); } return m; }
		public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
		public static int Max(params int[] _values) { int m = _values[0]; foreach (int v in _values) { m = Math.Max(m, v); } return m; }
		public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
		public static float Exp(float _power) { return (float)Math.Exp(_power); }
		public static float Log(float _f) { return (float)Math.Log(_f); }
		public static float Log(float _f, float _p) { return (float)Math.Log(_f, _p); }
		public static float Log10(float _f) { return (float)Math.Log10(_f); }
		public static float Ceil(float _f) { return (float)Math.Ceiling(_f); }
		public static float Floor(float _f) { return (float)Math.Floor(_f); }
		public static float Round(float _f) { return (float)Math.Round(_f, MidpointRounding.ToEven); }
		public static int CeilToInt(float _f) { return (int)Math.Ceiling(_f); }
		public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
		public static int RoundToInt(float _f) { return (int)Math.Round(_f, MidpointRounding.ToEven); }
		public static float Sign(float _f) { return _f >= 0f ? 1f : -1f; }
		public static float Clamp(float _value, float _min, float _max) { return _value < _min ? _min : (_value > _max ? _max : _value); }
		public static int Clamp(int _value, int _min, int _max) { return _value < _min ? _min : (_value > _max ? _max : _value); }
		public static float Clamp01(float _value) { return Clamp(_value, 0f, 1f); }
		public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
		public static float LerpUnclamped(float _a, float _b, float _t) { return _a + (_b - _a) * _t; }
		public static float LerpAngle(float _a, float _b, float _t)
		{
			float delta = Repeat(_b - _a, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return _a + delta * Clamp01(_t);
		}
		public static float InverseLerp(float _a, float _b, float _value) { return _a != _b ? Clamp01((_value - _a) / (_b - _a)) : 0f; }
		public static float MoveTowards(float _current, float _target, float _maxDelta)
		{
			return Math.Abs(_target - _current) <= _maxDelta ? _target : _current + Sign(_target - _current) * _maxDelta;
		}
		public static float Repeat(float _t, float _length) { return Clamp(_t - Floor(_t / _length) * _length, 0f, _length); }
		public static float PingPong(float _t, float _length) { _t = Repeat(_t, _length * 2f); return _length - Math.Abs(_t - _length); }
		public static float DeltaAngle(float _current, float _target)
		{
			float delta = Repeat(_target - _current, 360f);
			return delta > 180f ? delta - 360f : delta;
		}
		public static bool Approximately(float _a, float _b)
		{
			return Math.Abs(_b - _a) < Math.Max(1E-06f * Math.Max(Math.Abs(_a), Math.Abs(_b)), 1.17549435E-38f * 8f);
		}
		public static float SmoothStep(float _from, float _to, float _t)
		{
			_t = Clamp01(_t);
			_t = -2f * _t * _t * _t + 3f * _t * _t;
			return _to * _t + _from * (1f - _t);
		}
		public static float SmoothDamp(float _current, float _target, ref float _velocity, float _smoothTime)
		{
			return SmoothDamp(_current, _target, ref _velocity, _smoothTime, float.PositiveInfinity, Time.deltaTime);
		}
		public static float SmoothDamp(float _current, float _target, ref float _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
		{
			_smoothTime = Math.Max(0.0001f, _smoothTime);
			float omega = 2f / _smoothTime;
			float x = omega * _deltaTime;
			float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = Clamp(_current - _target, -_maxSpeed * _smoothTime, _maxSpeed * _smoothTime);
			float target = _current - change;
			float temp = (_velocity + omega * change) * _deltaTime;
			_velocity = (_velocity - omega * temp) * e;
			float output = target + (change + temp) * e;
			if ((_target - _current > 0f) == (output > _target))
			{
				output = _target;
				_velocity = (output - _target) / Math.Max(_deltaTime, 1E-06f);
			}
			return output;
		}
		public static bool IsPowerOfTwo(int _value) { return _value > 0 && (_value & (_value - 1)) == 0; }
		public static int NextPowerOfTwo(int _value) { int p = 1; while (p < _value) { p <<= 1; } return p; }
		/// <summary>
		/// Always returns 0.5 whatever the coordinates, unlike Unity, whose Perlin noise varies
		/// smoothly with x and y; terrain or patterns built from it come out flat here.
		/// </summary>
		public static float PerlinNoise(float _x, float _y) { return 0.5f; }
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static int seed
		{
			set { generator = new System.Random(value); }
		}

		public static void InitState(int _seed)
		{
			// Seeds a System.Random, so a given seed yields a different sequence than the same
			// seed gives in Unity; runs repeat only against this stub, and the seed setter above
			// behaves the same way.
			generator = new System.Random(_seed);
		}

		/// <summary>Unity's int range excludes the maximum; the float range includes it.</summary>
		public static int Range(int _min, int _max)
		{
			return _max <= _min ? _min : generator.Next(_min, _max);
		}

		public static float Range(float _min, float _max)
		{
			return _min + (float)generator.NextDouble() * (_max - _min);
		}

		public static float value
		{
			get { return (float)generator.NextDouble(); }
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do
				{
					v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}
	}

	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _r, float _g, float _b, float _a)
		{
			this.r = _r;
			this.g = _g;
			this.b = _b;
			this.a = _a;
		}

		public Color(float _r, float _g, float _b) : this(_r, _g, _b, 1f)
		{
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return gray; } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color _a, Color _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
		}

		public static Color operator *(Color _a, float _f) { return new Color(_a.r * _f, _a.g * _f, _a.b * _f, _a.a * _f); }
		public static Color operator *(Color _a, Color _b) { return new Color(_a.r * _b.r, _a.g * _b.g, _a.b * _b.b, _a.a * _b.a); }
		public static Color operator +(Color _a, Color _b) { return new Color(_a.r + _b.r, _a.g + _b.g, _a.b + _b.b, _a.a + _b.a); }
		public static Color operator -(Color _a, Color _b) { return new Color(_a.r - _b.r, _a.g - _b.g, _a.b - _b.b, _a.a - _b.a); }
		public static Color operator /(Color _a, float _f) { return new Color(_a.r / _f, _a.g / _f, _a.b / _f, _a.a / _f); }
		/// <summary>
		/// Compares the four floats exactly, unlike Unity, whose Color equality goes through
		/// Vector4 and treats colors within a small distance as equal; colors built by different
		/// arithmetic can differ here yet match in Unity.
		/// </summary>
		public static bool operator ==(Color _a, Color _b) { return _a.Equals(_b); }
		public static bool operator !=(Color _a, Color _b) { return !_a.Equals(_b); }
		public static implicit operator Color(Color32 _c) { return new Color(_c.r / 255f, _c.g / 255f, _c.b / 255f, _c.a / 255f); }
		public static implicit operator Vector4(Color _c) { return new Vector4(_c.r, _c.g, _c.b, _c.a); }

		public bool Equals(Color _other) { return this.r.Equals(_other.r) && this.g.Equals(_other.g) && this.b.Equals(_other.b) && this.a.Equals(_other.a); }
		public override bool Equals(object _other) { return _other is Color && this.Equals((Color)_other); }
		public override int GetHashCode() { return this.r.GetHashCode() ^ (this.g.GetHashCode() << 2) ^ (this.b.GetHashCode() >> 2) ^ (this.a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a); }
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte _r, byte _g, byte _b, byte _a)
		{
			this.r = _r;
			this.g = _g;
			this.b = _b;
			this.a = _a;
		}

		public static implicit operator Color32(Color _c)
		{
			return new Color32(ToByte(_c.r), ToByte(_c.g), ToByte(_c.b), ToByte(_c.a));
		}

		private static byte ToByte(float _f)
		{
			return (byte)Math.Round(Mathf.Clamp01(_f) * 255f);
		}

		public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", this.r, this.g, this.b, this.a); }
	}

	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float _x, float _y, float _width, float _height)
		{
			this.x = _x;
			this.y = _y;
			this.width = _width;
			this.height = _height;
		}

		public Rect(Vector2 _position, Vector2 _size) : this(_position.x, _position.y, _size.x, _size.y)
		{
		}

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }
		public float xMin { get { return this.x; } set { this.width += this.x - value; this.x = value; } }
		public float yMin { get { return this.y; } set { this.height += this.y - value; this.y = value; } }
		public float xMax { get { return this.x + this.width; } set { this.width = value - this.x; } }
		public float yMax { get { return this.y + this.height; } set { this.height = value - this.y; } }
		public Vector2 position { get { return new Vector2(this.x, this.y); } set { this.x = value.x; this.y = value.y; } }
		public Vector2 size { get { return new Vector2(this.width, this.height); } set { this.width = value.x; this.height = value.y; } }
		public Vector2 center { get { return new Vector2(this.x + this.width / 2f, this.y + this.height / 2f); } }
		public Vector2 min { get { return new Vector2(this.xMin, this.yMin); } }
		public Vector2 max { get { return new Vector2(this.xMax, this.yMax); } }

		public bool Contains(Vector2 _point)
		{
			return _point.x >= this.xMin && _point.x < this.xMax && _point.y >= this.yMin && _point.y < this.yMax;
		}

		public bool Contains(Vector3 _point)
		{
			return this.Contains(new Vector2(_point.x, _point.y));
		}

		public bool Overlaps(Rect _other)
		{
			return _other.xMax > this.xMin && _other.xMin < this.xMax && _other.yMax > this.yMin && _other.yMin < this.yMax;
		}

		public static bool operator ==(Rect _a, Rect _b) { return _a.x == _b.x && _a.y == _b.y && _a.width == _b.width && _a.height == _b.height; }
		public static bool operator !=(Rect _a, Rect _b) { return !(_a == _b); }
		public override bool Equals(object _other) { return _other is Rect && this == (Rect)_other; }
		public override int GetHashCode() { return this.x.GetHashCode() ^ (this.width.GetHashCode() << 2) ^ (this.y.GetHashCode() >> 2) ^ (this.height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height); }
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 _center, Vector3 _size)
		{
			this.center = _center;
			this.extents = _size * 0.5f;
		}

		public Vector3 size { get { return this.extents * 2f; } set { this.extents = value * 0.5f; } }
		public Vector3 min { get { return this.center - this.extents; } }
		public Vector3 max { get { return this.center + this.extents; } }

		public void Encapsulate(Vector3 _point)
		{
			Vector3 lo = Vector3.Min(this.min, _point);
			Vector3 hi = Vector3.Max(this.max, _point);
			this.center = (lo + hi) * 0.5f;
			this.extents = (hi - lo) * 0.5f;
		}

		public void Encapsulate(Bounds _bounds)
		{
			this.Encapsulate(_bounds.min);
			this.Encapsulate(_bounds.max);
		}

		public bool Contains(Vector3 _point)
		{
			Vector3 lo = this.min, hi = this.max;
			return _point.x >= lo.x && _point.x <= hi.x && _point.y >= lo.y && _point.y <= hi.y && _point.z >= lo.z && _point.z <= hi.z;
		}
	}
}
