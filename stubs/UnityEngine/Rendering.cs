// Stand-in for Unity's rendering, physics and asset types: they hold their values; nothing is drawn
// or simulated (DESIGN.md: drawing, sound and physics have no effect).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture2D : Texture
	{
		private Color[] pixels;

		public Texture2D(int _width, int _height)
		{
			this.width = _width;
			this.height = _height;
			this.pixels = new Color[Math.Max(0, _width * _height)];
		}

		public Texture2D(int _width, int _height, TextureFormat _format, bool _mipmap) : this(_width, _height)
		{
			this.format = _format;
		}

		internal Texture2D() : this(2, 2)
		{
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		/// <summary>
		/// Unity's whiteTexture and blackTexture are white and black 4x4 textures. Here each read
		/// makes a new 4x4 texture whose pixels are all default Color, zero in every channel, for
		/// both.
		/// </summary>
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }

		public void SetPixel(int _x, int _y, Color _color)
		{
			if (_x >= 0 && _y >= 0 && _x < this.width && _y < this.height)
			{
				this.pixels[_y * this.width + _x] = _color;
			}
		}

		public Color GetPixel(int _x, int _y)
		{
			// Out-of-range coordinates give Color.clear here, while Unity clamps or repeats them
			// by the texture's wrap mode.
			return (_x >= 0 && _y >= 0 && _x < this.width && _y < this.height) ? this.pixels[_y * this.width + _x] : Color.clear;
		}

		public Color[] GetPixels()
		{
			return (Color[])this.pixels.Clone();
		}

		public void SetPixels(Color[] _colors)
		{
			Array.Copy(_colors, this.pixels, Math.Min(_colors.Length, this.pixels.Length));
		}

		/// <summary>
		/// Unity copies the rectangle from the active render target into the texture; both
		/// overloads here leave the pixels unchanged.
		/// </summary>
		public void ReadPixels(Rect _source, int _destX, int _destY)
		{
		}

		public void ReadPixels(Rect _source, int _destX, int _destY, bool _recalculateMipMaps)
		{
		}

		public void Apply()
		{
		}

		public void Apply(bool _updateMipmaps)
		{
		}

		/// <summary>
		/// Unity decodes PNG or JPG data into the texture and resizes it. Here any non-empty array
		/// returns true without touching the size or the pixels.
		/// </summary>
		public bool LoadImage(byte[] _data)
		{
			return _data != null && _data.Length > 0;
		}

		public bool Resize(int _width, int _height)
		{
			this.width = _width;
			this.height = _height;
			this.pixels = new Color[_width * _height];
			return true;
		}
	}

	public static class ImageConversion
	{
		/// <summary>A PNG signature followed by the raw size: the stand-in draws nothing, so there is no image.</summary>
		public static byte[] EncodeToPNG(this Texture2D _tex)
		{
			return new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, (byte)_tex.width, (byte)_tex.height };
		}

		public static byte[] EncodeToJPG(this Texture2D _tex)
		{
			return new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int _width, int _height, int _depth)
		{
			this.width = _width;
			this.height = _height;
			this.depth = _depth;
		}

		public RenderTexture(int _width, int _height, int _depth, RenderTextureFormat _format) : this(_width, _height, _depth)
		{
		}

		public int depth { get; set; }
		public bool enableRandomWrite { get; set; }
		public int antiAliasing { get; set; } = 1;

		public static RenderTexture active { get; set; }

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}

		public static RenderTexture GetTemporary(int _width, int _height, int _depth = 0)
		{
			return new RenderTexture(_width, _height, _depth);
		}

		public static void ReleaseTemporary(RenderTexture _temp)
		{
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32,
		Depth,
		Default = 7
	}

	public class Sprite : Object
	{
		private Texture2D spriteTexture;
		private Rect spriteRect;

		public Sprite()
		{
			this.spriteTexture = new Texture2D(2, 2);
			this.spriteRect = new Rect(0f, 0f, 2f, 2f);
		}

		public Texture2D texture
		{
			get { return this.spriteTexture; }
		}

		public Rect rect
		{
			get { return this.spriteRect; }
		}

		public Rect textureRect
		{
			get { return this.spriteRect; }
		}

		public Vector2 pivot { get; private set; }

		public Bounds bounds
		{
			// Unity derives this box from pixels per unit and the pivot. Here it is always the
			// rect divided by 100 and centred on the origin, so a 64x32 rect gives size (0.64,
			// 0.32, 0).
			get { return new Bounds(Vector3.zero, new Vector3(this.spriteRect.width / 100f, this.spriteRect.height / 100f, 0f)); }
		}

		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot)
		{
			return new Sprite { spriteTexture = _texture, spriteRect = _rect, pivot = _pivot, name = _texture == null ? string.Empty : _texture.name };
		}

		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot, float _pixelsPerUnit)
		{
			return Create(_texture, _rect, _pivot);
		}
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		/// <summary>
		/// Unity returns null for a shader it cannot find; here every name gives a new Shader with
		/// that name.
		/// </summary>
		public static Shader Find(string _name)
		{
			return new Shader { name = _name };
		}

		public static int PropertyToID(string _name)
		{
			lock (ids)
			{
				int id;
				if (!ids.TryGetValue(_name, out id))
				{
					id = ids.Count + 1;
					ids[_name] = id;
				}
				return id;
			}
		}

		public static void SetGlobalFloat(string _name, float _value)
		{
		}

		public static void SetGlobalColor(string _name, Color _value)
		{
		}
	}

	/// <summary>Holds the properties set on it, by name and by property id.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader _shader)
		{
			this.shader = _shader;
		}

		public Material(Material _source)
		{
			this.shader = _source.shader;
			foreach (KeyValuePair<string, object> p in _source.properties)
			{
				this.properties[p.Key] = p.Value;
			}
		}

		internal Material()
		{
			this.shader = new Shader();
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color
		{
			get { return this.GetColor("_Color"); }
			set { this.SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return this.GetTexture("_MainTex"); }
			set { this.SetTexture("_MainTex", value); }
		}

		/// <summary>
		/// Ids are stored under their own keys, apart from names. So a float set by name and read
		/// back through PropertyToID of that name gives the default here, where Unity sees one
		/// property.
		/// </summary>
		private static string Key(int _id)
		{
			return "#" + _id;
		}

		private T Get<T>(string _name, T _default)
		{
			object v;
			return this.properties.TryGetValue(_name, out v) && v is T ? (T)v : _default;
		}

		/// <summary>
		/// Always true here; Unity answers by whether the material's shader declares the property.
		/// </summary>
		public bool HasProperty(string _name) { return true; }
		public bool HasProperty(int _id) { return true; }
		public void SetFloat(string _name, float _value) { this.properties[_name] = _value; }
		public void SetFloat(int _id, float _value) { this.properties[Key(_id)] = _value; }
		public float GetFloat(string _name) { return this.Get(_name, 0f); }
		public float GetFloat(int _id) { return this.Get(Key(_id), 0f); }
		public void SetInt(string _name, int _value) { this.properties[_name] = _value; }
		public int GetInt(string _name) { return this.Get(_name, 0); }
		public void SetColor(string _name, Color _value) { this.properties[_name] = _value; }
		public void SetColor(int _id, Color _value) { this.properties[Key(_id)] = _value; }
		public Color GetColor(string _name) { return this.Get(_name, Color.white); }
		public Color GetColor(int _id) { return this.Get(Key(_id), Color.white); }
		public void SetVector(string _name, Vector4 _value) { this.properties[_name] = _value; }
		public void SetVector(int _id, Vector4 _value) { this.properties[Key(_id)] = _value; }
		public Vector4 GetVector(string _name) { return this.Get(_name, Vector4.zero); }
		public void SetTexture(string _name, Texture _value) { this.properties[_name] = _value; }
		public void SetTexture(int _id, Texture _value) { this.properties[Key(_id)] = _value; }
		public Texture GetTexture(string _name) { return this.Get<Texture>(_name, null); }
		public void EnableKeyword(string _keyword) { }
		public void DisableKeyword(string _keyword) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];

		public Bounds bounds
		{
			get
			{
				if (this.vertices.Length == 0)
				{
					return new Bounds(Vector3.zero, Vector3.one);
				}
				Bounds b = new Bounds(this.vertices[0], Vector3.zero);
				foreach (Vector3 v in this.vertices)
				{
					b.Encapsulate(v);
				}
				return b;
			}
		}

		/// <summary>
		/// Unity's Clear also empties colors, uv and the other vertex data; here colors and uv are
		/// kept.
		/// </summary>
		public void Clear()
		{
			this.vertices = new Vector3[0];
			this.triangles = new int[0];
		}

		public void RecalculateBounds()
		{
		}

		public void RecalculateNormals()
		{
		}
	}

	public class Font : Object
	{
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int _left, int _right, int _top, int _bottom)
		{
			this.left = _left;
			this.right = _right;
			this.top = _top;
			this.bottom = _bottom;
		}

		public int horizontal { get { return this.left + this.right; } }
		public int vertical { get { return this.top + this.bottom; } }
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector4 tangent;

		public static UIVertex simpleVert
		{
			get { return new UIVertex { color = Color.white, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f) }; }
		}
	}

	public class Renderer : Component
	{
		/// <summary>Sub-meshes of a blank (placeholder) model: a model's parts (body, face, ...) each have their material.</summary>
		private const int PLACEHOLDER_MATERIALS = 4;

		private Material[] assignedMaterials;

		private Material[] rendererMaterials
		{
			get
			{
				if (this.assignedMaterials == null)
				{
					int count = this.gameObject != null && this.gameObject.isPlaceholder ? PLACEHOLDER_MATERIALS : 1;
					this.assignedMaterials = new Material[count];
					for (int i = 0; i < count; i++)
					{
						this.assignedMaterials[i] = new Material();
					}
				}
				return this.assignedMaterials;
			}
			set { this.assignedMaterials = value; }
		}

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return this.enabled; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material material
		{
			// Unity's material hands back a per-renderer copy of the shared material. Here
			// material and sharedMaterial are the same object, so edits through either show in
			// both.
			get { return this.rendererMaterials.Length > 0 ? this.rendererMaterials[0] : null; }
			set { this.rendererMaterials = new Material[] { value }; }
		}

		public Material sharedMaterial
		{
			get { return this.material; }
			set { this.material = value; }
		}

		public Material[] materials
		{
			get { return this.rendererMaterials; }
			set { this.rendererMaterials = value ?? new Material[0]; }
		}

		public Material[] sharedMaterials
		{
			get { return this.rendererMaterials; }
			set { this.materials = value; }
		}

		public Bounds bounds
		{
			get { return new Bounds(this.transform.position, Vector3.one); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh = new Mesh();
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public int positionCount { get; set; }

		public void SetPosition(int _index, Vector3 _position)
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
		public Mesh sharedMesh { get { return this.mesh; } set { this.mesh = value; } }
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
			// Assignments are dropped, while Unity keeps a custom aspect until ResetAspect.
			set { }
		}

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		public static Camera current
		{
			get { return main; }
		}

		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType<Camera>(); }
		}

		public Vector3 WorldToScreenPoint(Vector3 _position)
		{
			// There is no projection: 100 screen pixels per local unit around the screen centre,
			// ignoring field of view and orthographic size. On 1280x720, local (1, 2, 5) gives
			// (740, 560, 5).
			Vector3 local = this.transform.InverseTransformPoint(_position);
			return new Vector3(Screen.width / 2f + local.x * 100f, Screen.height / 2f + local.y * 100f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 _position)
		{
			return this.transform.TransformPoint(new Vector3((_position.x - Screen.width / 2f) / 100f, (_position.y - Screen.height / 2f) / 100f, _position.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 _position)
		{
			Vector3 s = this.WorldToScreenPoint(_position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 _position)
		{
			return this.ScreenToWorldPoint(new Vector3(_position.x * Screen.width, _position.y * Screen.height, _position.z));
		}

		public Ray ScreenPointToRay(Vector3 _position)
		{
			return new Ray(this.ScreenToWorldPoint(_position), this.transform.forward);
		}

		public void Render()
		{
		}
	}

	public struct Ray
	{
		public Ray(Vector3 _origin, Vector3 _direction)
		{
			this.origin = _origin;
			this.direction = _direction.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }

		public Vector3 GetPoint(float _distance)
		{
			return this.origin + this.direction * _distance;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return this.collider == null ? null : this.collider.transform; } }
	}

	public enum LightType
	{
		Spot,
		Directional,
		Point
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public LightType type = LightType.Directional;
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public float planeDistance = 100f;
		public string sortingLayerName = "Default";
		public bool pixelPerfect;

		public float scaleFactor { get; set; } = 1f;

		public static void ForceUpdateCanvases()
		{
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		private float alpha = 1f;

		public void SetAlpha(float _alpha)
		{
			this.alpha = _alpha;
		}

		public float GetAlpha()
		{
			return this.alpha;
		}

		public void SetColor(Color _color)
		{
		}
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera _cam, Vector3 _worldPoint)
		{
			return _cam == null ? new Vector2(_worldPoint.x, _worldPoint.y) : (Vector2)_cam.WorldToScreenPoint(_worldPoint);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _cam, out Vector3 _worldPoint)
		{
			// Unity projects onto the rectangle's plane and returns false when the ray misses it.
			// Here the rectangle is ignored and the result is always true.
			_worldPoint = _cam == null ? new Vector3(_screenPoint.x, _screenPoint.y, 0f) : _cam.ScreenToWorldPoint(_screenPoint);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _cam, out Vector2 _localPoint)
		{
			Vector3 world;
			ScreenPointToWorldPointInRectangle(_rect, _screenPoint, _cam, out world);
			_localPoint = _rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform _rect, Vector2 _screenPoint, Camera _cam)
		{
			// Always false here; Unity tests the point against the rectangle.
			return false;
		}
	}

	public class ParticleSystem : Component
	{
		private bool playing;
		private bool paused;
		private float startedAt;

		public float duration = 1f;
		public float startDelay;
		public bool loop;

		public bool isPlaying
		{
			get { return this.playing && (this.loop || Time.time - this.startedAt < this.startDelay + this.duration); }
		}

		public bool isPaused
		{
			get { return this.paused; }
		}

		public bool isStopped
		{
			get { return !this.isPlaying && !this.paused; }
		}

		public bool IsAlive()
		{
			return this.isPlaying;
		}

		public bool IsAlive(bool _withChildren)
		{
			return this.isPlaying;
		}

		public float time
		{
			get { return this.playing ? Time.time - this.startedAt : 0f; }
			set { this.startedAt = Time.time - value; }
		}

		public void Play()
		{
			this.Play(true);
		}

		public void Play(bool _withChildren)
		{
			if (!this.paused)
			{
				this.startedAt = Time.time;
			}
			this.playing = true;
			this.paused = false;
		}

		public void Pause()
		{
			this.Pause(true);
		}

		public void Pause(bool _withChildren)
		{
			// Unity's isPlaying is false while paused; here it is unchanged. A later Play keeps
			// the old start time, so the paused span counts toward time and duration.
			this.paused = true;
		}

		public void Stop()
		{
			this.Stop(true);
		}

		public void Stop(bool _withChildren)
		{
			this.playing = false;
			this.paused = false;
		}

		public void Clear()
		{
		}

		public void Clear(bool _withChildren)
		{
		}

		public void Simulate(float _t)
		{
		}
	}

	public static class Graphics
	{
		public static void Blit(Texture _source, RenderTexture _dest)
		{
		}

		public static void Blit(Texture _source, RenderTexture _dest, Material _mat)
		{
		}
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static bool fog;
		public static Color ambientLight = Color.gray;
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 _from, Vector3 _to)
		{
		}

		public static void DrawWireCube(Vector3 _center, Vector3 _size)
		{
		}

		public static void DrawWireSphere(Vector3 _center, float _radius)
		{
		}
	}

	public struct LayerMask
	{
		private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public int value;

		public static int NameToLayer(string _layerName)
		{
			int index = Array.IndexOf(layerNames, _layerName);
			return index;
		}

		public static string LayerToName(int _layer)
		{
			return _layer >= 0 && _layer < layerNames.Length ? layerNames[_layer] : string.Empty;
		}

		public static int GetMask(params string[] _layerNames)
		{
			return _layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | (1 << i));
		}

		public static implicit operator int(LayerMask _mask)
		{
			return _mask.value;
		}

		public static implicit operator LayerMask(int _value)
		{
			return new LayerMask { value = _value };
		}
	}

	public static class Physics
	{
		public static void IgnoreLayerCollision(int _layer1, int _layer2)
		{
		}

		public static void IgnoreLayerCollision(int _layer1, int _layer2, bool _ignore)
		{
		}

		/// <summary>
		/// Nothing is ever hit: both overloads return false with a default hit, whatever colliders
		/// exist.
		/// </summary>
		public static bool Raycast(Ray _ray, out RaycastHit _hitInfo)
		{
			_hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray _ray, out RaycastHit _hitInfo, float _maxDistance)
		{
			_hitInfo = default(RaycastHit);
			return false;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
	}

	public class CharacterController : Collider
	{
		public float height = 2f;
		public float radius = 0.5f;

		/// <summary>
		/// Moves the transform by the motion. No collisions are simulated except the ground: the
		/// blank scenes' floor is the plane y = 0, which a controller at or above it does not pass.
		/// </summary>
		public CollisionFlags Move(Vector3 _motion)
		{
			Vector3 position = this.transform.position;
			Vector3 next = position + _motion;
			if (position.y >= 0f && next.y < 0f)
			{
				next.y = 0f;
				this.transform.position = next;
				return CollisionFlags.Below;
			}
			this.transform.position = next;
			return CollisionFlags.None;
		}
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public class ControllerColliderHit
	{
		public GameObject gameObject { get; set; }
		public float moveLength { get; set; }
	}
}
