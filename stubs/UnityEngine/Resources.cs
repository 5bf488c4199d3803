// Stand-in for Unity's Resources, TextAsset and ScriptableObject: text assets are read from the
// folder the host names; prefabs and other art are blank placeholders (DESIGN.md rule 6).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void ClearCache()
		{
			cache.Clear();
		}

		public static Object Load(string _path)
		{
			return Load(_path, typeof(Object));
		}

		public static T Load<T>(string _path) where T : Object
		{
			return (T)Load(_path, typeof(T));
		}

		public static Object Load(string _path, Type _type)
		{
			string key = _path + "|" + _type.FullName;
			Object cached;
			if (cache.TryGetValue(key, out cached) && !Object.IsNull(cached))
			{
				return cached;
			}
			Object asset = LoadUncached(_path, _type);
			cache[key] = asset;
			return asset;
		}

		private static Object LoadUncached(string _path, Type _type)
		{
			string file = FindFile(_path);
			string name = Path.GetFileName(_path);
			if (file == null)
			{
				return Blank(_type, name);
			}
			string ext = Path.GetExtension(file);
			if (ext == PREFAB_EXTENSION)
			{
				return Blank(_type, name, new FileInfo(file).Length == 0 ? null : ReadPrefabData(file));
			}
			if (_type == typeof(TextAsset) || (_type == typeof(Object) && AssetBundle.IsTextExtension(ext)))
			{
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			return Blank(_type == typeof(Object) ? AssetBundle.TypeOfExtension(ext) : _type, name);
		}

		/// <summary>
		/// Text assets and art files (an empty file whose extension gives the engine type) are read
		/// from the Resources folder. A prefab's data file: JSON { "ComponentClass": { "field": value } } giving the values a
		/// prefab would hold where a blank is not enough (a vector as a list of numbers: a
		/// backdrop's "RectTransform": { "anchorMin": [0, 0], "anchorMax": [1, 1] }; for a field that is an array of engine
		/// objects, the value is its length, or a list of each element's own data of the same form,
		/// or for a list, of the field names of the parts it holds;
		/// for a part, "frame" when it sits in a frame of its own, the field name of the part it sits
		/// in ("field/child" for a child of that part) or of a child the data lists, or its object's own data ("in" naming where it
		/// sits, as the string does; "m_IsActive": false for an object saved inactive); for an event such as a button's "m_OnClick", the
		/// "Class.Method" the inspector wires it to). "children": [ { "name": "Label", ... } ] lists the
		/// children an object holds, each with its own data; an object inside the prefab (a part,
		/// an element, a child) carries the components its data names, the prefab's root those the
		/// code adds or asks for.
		/// A ".prefab" entry of an asset bundle is read the same way.
		/// </summary>
		private const string PREFAB_EXTENSION = ".prefab";

		private static Dictionary<string, object> ReadPrefabData(string _file)
		{
			return ReadPrefabData(File.ReadAllBytes(_file));
		}

		internal static Dictionary<string, object> ReadPrefabData(byte[] _json)
		{
			using (System.Text.Json.JsonDocument document = System.Text.Json.JsonDocument.Parse(_json))
			{
				return PrefabData(document.RootElement);
			}
		}

		private static Dictionary<string, object> PrefabData(System.Text.Json.JsonElement _element)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (System.Text.Json.JsonProperty component in _element.EnumerateObject())
			{
				if (component.Value.ValueKind != System.Text.Json.JsonValueKind.Object)
				{
					// A child's "name", an object's "children" (each child's own data).
					data[component.Name] = PrefabValue(component.Value);
					continue;
				}
				Dictionary<string, object> fields = new Dictionary<string, object>();
				foreach (System.Text.Json.JsonProperty field in component.Value.EnumerateObject())
				{
					fields[field.Name] = PrefabValue(field.Value);
				}
				data[component.Name] = fields;
			}
			return data;
		}

		/// <summary>A value of prefab data: a number, text, truth value, a vector (a list of numbers), or (in a list or alone) an object's own data.</summary>
		private static object PrefabValue(System.Text.Json.JsonElement _value)
		{
			return _value.ValueKind == System.Text.Json.JsonValueKind.Number ? (object)_value.GetDouble()
				: _value.ValueKind == System.Text.Json.JsonValueKind.String ? (object)_value.GetString()
				: _value.ValueKind == System.Text.Json.JsonValueKind.Array ? (object)_value.EnumerateArray().Select(PrefabValue).ToList()
				: _value.ValueKind == System.Text.Json.JsonValueKind.Object ? (object)PrefabData(_value)
				: (object)(_value.ValueKind == System.Text.Json.JsonValueKind.True);
		}

		/// <summary>A blank asset of the asked type: a prefab for GameObjects and components (untyped loads are prefabs).</summary>
		internal static Object Blank(Type _type, string _name)
		{
			return Blank(_type, _name, null);
		}

		internal static Object Blank(Type _type, string _name, Dictionary<string, object> _prefabData)
		{
			if (_type == typeof(TextAsset))
			{
				return new TextAsset(new byte[0]) { name = _name };
			}
			if (_type == typeof(Object) || _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))
			{
				GameObject prefab = new GameObject(_name, true);
				prefab.isPlaceholder = true;
				prefab.prefabData = _prefabData;
				Placeholders.MakeChildren(prefab, _prefabData);
				if (_type == typeof(Object) || _type == typeof(GameObject))
				{
					return prefab;
				}
				return prefab.GetComponent(_type);
			}
			return Placeholders.BlankAsset(_type, _name);
		}

		private static string FindFile(string _path)
		{
			string root = Engine.ResourcesPath;
			if (string.IsNullOrEmpty(root))
			{
				return null;
			}
			string full = Path.Combine(root, _path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string stem = Path.GetFileName(full);
			return Directory.GetFiles(dir)
				.Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta", StringComparison.Ordinal))
				.OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault();
		}

		public static ResourceRequest LoadAsync(string _path)
		{
			return new ResourceRequest(Load(_path));
		}

		public static ResourceRequest LoadAsync<T>(string _path) where T : Object
		{
			return new ResourceRequest(Load(_path, typeof(T)));
		}

		public static ResourceRequest LoadAsync(string _path, Type _type)
		{
			return new ResourceRequest(Load(_path, _type));
		}

		public static T[] LoadAll<T>(string _path) where T : Object
		{
			return LoadAll(_path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string _path)
		{
			return LoadAll(_path, typeof(Object));
		}

		public static Object[] LoadAll(string _path, Type _type)
		{
			string root = Engine.ResourcesPath;
			string dir = string.IsNullOrEmpty(root) ? null : Path.Combine(root, _path);
			if (dir == null || !Directory.Exists(dir) || !(_type == typeof(Object) || _type == typeof(TextAsset)))
			{
				return (Object[])Array.CreateInstance(_type, 0);
			}
			return Directory.GetFiles(dir)
				.Where(f => !f.EndsWith(".meta", StringComparison.Ordinal))
				.OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => (Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) })
				.ToArray();
		}

		/// <summary>The engine's built-in assets (a default font or mesh) are blank placeholders.</summary>
		public static Object GetBuiltinResource(Type _type, string _path)
		{
			return Load("builtin/" + _path, _type);
		}

		public static T GetBuiltinResource<T>(string _path) where T : Object
		{
			return (T)GetBuiltinResource(typeof(T), _path);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}

		public static void UnloadAsset(Object _asset)
		{
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset() : this(new byte[0])
		{
		}

		public TextAsset(string _text) : this(Encoding.UTF8.GetBytes(_text ?? string.Empty))
		{
		}

		internal TextAsset(byte[] _data)
		{
			this.data = _data;
		}

		public string text
		{
			get
			{
				int start = this.data.Length >= 3 && this.data[0] == 0xEF && this.data[1] == 0xBB && this.data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(this.data, start, this.data.Length - start);
			}
		}

		public byte[] bytes
		{
			get { return this.data; }
		}

		public override string ToString()
		{
			return this.text;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type _type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(_type, true);
			Placeholders.FillAsset(so);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string _className)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_className)).FirstOrDefault(t => t != null);
			return type == null ? null : CreateInstance(type);
		}
	}
}
