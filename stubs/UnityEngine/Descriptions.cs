// The stand-in's described objects (no Unity type): what a Unity prefab or scene file would hold
// (components and their serialized values) where a data file exists for it. A prefab (a ".prefab"
// bundle entry or Resources file that is not empty) is one object description; a scene description
// (Descriptions.ApplyScene, which the host calls after a scene's builder) lists objects at scene
// paths. What a description leaves out stays blank, as rule 6 says.
//
// An object description (JSON):
//
//	{
//	  "name": "Row",                            // a prefab's root or a child's name
//	  "path": "UIRoot",                         // scene descriptions: the object at this scene path (made blank if missing)
//	  "active": false,                          // optional
//	  "components": {                           // full type names; an existing component of the type is reused
//	    "Saga.GachaButton": { "buttonId": 1 }   // serialized fields (or settable properties) by name
//	  },
//	  "children": [ { "name": "Label", ... } ]
//	}
//
// Field values: numbers, strings (enums by name or number), booleans; an object for a GameObject or
// component field is an object description (the blank the field already holds, else a new child
// named after the field); an array fills an array or List field; "@path" refers to another object
// ("@/A/B" a scene path, "@A/B" a path under the description's root, "@" the root itself), giving
// the field's component of that object. Fields are set (and the rest filled with blanks) before the
// new components wake (Awake), as Unity loads serialized values first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
	public static class Descriptions
	{
		private sealed class Context
		{
			public GameObject Root;
			public readonly List<Component> Added = new List<Component>();
			public readonly List<Action> References = new List<Action>();
		}

		/// <summary>Applies a scene description file ({"objects": [...]}) if it exists.</summary>
		public static void ApplySceneFile(string _path)
		{
			if (File.Exists(_path))
			{
				ApplyScene(File.ReadAllText(_path));
			}
		}

		/// <summary>Applies a scene description: each object at its scene path gets its components, values and children.</summary>
		public static void ApplyScene(string _json)
		{
			using (JsonDocument document = JsonDocument.Parse(_json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				Context context = new Context();
				foreach (JsonElement description in document.RootElement.GetProperty("objects").EnumerateArray())
				{
					GameObject target;
					JsonElement path;
					if (description.TryGetProperty("path", out path))
					{
						target = GameObject.Find(path.GetString());
					}
					else
					{
						target = new GameObject(description.GetProperty("name").GetString());
						target.isPlaceholder = true;
					}
					Apply(target, description, context);
				}
				Finish(context);
			}
		}

		/// <summary>A prefab asset built from its description.</summary>
		internal static GameObject BuildPrefab(string _name, byte[] _data)
		{
			using (JsonDocument document = JsonDocument.Parse(_data, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				GameObject prefab = new GameObject(_name, true);
				prefab.isPlaceholder = true;
				Context context = new Context { Root = prefab };
				Apply(prefab, document.RootElement, context);
				Finish(context);
				return prefab;
			}
		}

		private static void Finish(Context _context)
		{
			foreach (Action resolve in _context.References)
			{
				resolve();
			}
			// Blanks only for what the description left empty, then the new components wake.
			foreach (Component added in _context.Added)
			{
				Placeholders.Fill(added, 1);
			}
			foreach (Component added in _context.Added)
			{
				Lifecycle.ComponentAdded(added);
			}
		}

		private static void Apply(GameObject _target, JsonElement _description, Context _context)
		{
			JsonElement value;
			if (_description.TryGetProperty("active", out value))
			{
				if (_target.isAsset || !value.GetBoolean())
				{
					_target.SetActiveSilently(value.GetBoolean());
				}
				else
				{
					_target.SetActive(true);
				}
			}
			if (_description.TryGetProperty("children", out value))
			{
				foreach (JsonElement child in value.EnumerateArray())
				{
					string name = child.GetProperty("name").GetString();
					Transform existing = _target.transform.FindExisting(name);
					Apply(existing != null ? existing.gameObject : NewChild(_target, name), child, _context);
				}
			}
			if (_description.TryGetProperty("components", out value))
			{
				foreach (JsonProperty component in value.EnumerateObject())
				{
					Type type = FindType(component.Name);
					Component found = _target.ComponentList.FirstOrDefault(c => !Object.IsNull(c) && type.IsInstanceOfType(c));
					if (found == null)
					{
						found = (Component)Activator.CreateInstance(type, true);
						found.Attach(_target);
						_target.ComponentList.Add(found);
						_context.Added.Add(found);
					}
					foreach (JsonProperty field in component.Value.EnumerateObject())
					{
						SetMember(found, field.Name, field.Value, _context);
					}
				}
			}
		}

		private static GameObject NewChild(GameObject _parent, string _name)
		{
			GameObject child = new GameObject(_name, _parent.isAsset);
			child.isPlaceholder = true;
			child.transform.SetParentSilently(_parent.transform);
			return child;
		}

		private static Type FindType(string _name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(_name, false);
				if (type != null)
				{
					return type;
				}
			}
			throw new ArgumentException("Described component type not found: " + _name);
		}

		private static void SetMember(Component _component, string _name, JsonElement _value, Context _context)
		{
			for (Type t = _component.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					Convert(_value, field.FieldType, _component.gameObject, _name, field.GetValue(_component), _context, v => field.SetValue(_component, v));
					return;
				}
			}
			PropertyInfo property = _component.GetType().GetProperty(_name, BindingFlags.Instance | BindingFlags.Public);
			if (property == null || !property.CanWrite)
			{
				throw new ArgumentException("Described member not found: " + _component.GetType().FullName + "." + _name);
			}
			Convert(_value, property.PropertyType, _component.gameObject, _name, null, _context, v => property.SetValue(_component, v));
		}

		/// <summary>Converts a described value to the member's type and hands it to _set (at once, or once references resolve).</summary>
		private static void Convert(JsonElement _value, Type _type, GameObject _owner, string _name, object _current, Context _context, Action<object> _set)
		{
			if (_value.ValueKind == JsonValueKind.String && _value.GetString().StartsWith("@", StringComparison.Ordinal) && IsObjectType(_type))
			{
				string path = _value.GetString().Substring(1);
				_context.References.Add(() => _set(ObjectOf(Resolve(path, _context), _type)));
				return;
			}
			if (_value.ValueKind == JsonValueKind.Object && IsObjectType(_type))
			{
				GameObject target = null;
				Component current = _current as Component;
				GameObject currentObject = _current as GameObject;
				if (current != null && !Object.IsNull(current) && current.gameObject != _owner)
				{
					target = current.gameObject;
				}
				else if (currentObject != null && !Object.IsNull(currentObject) && currentObject != _owner)
				{
					target = currentObject;
				}
				else
				{
					JsonElement name;
					target = NewChild(_owner, _value.TryGetProperty("name", out name) ? name.GetString() : _name);
				}
				Apply(target, _value, _context);
				_set(ObjectOf(target, _type));
				return;
			}
			if (_value.ValueKind == JsonValueKind.Array)
			{
				Type element = _type.IsArray ? _type.GetElementType() : _type.GetGenericArguments()[0];
				JsonElement[] items = _value.EnumerateArray().ToArray();
				object[] values = new object[items.Length];
				int pending = items.Length;
				Action done = () =>
				{
					if (_type.IsArray)
					{
						Array array = Array.CreateInstance(element, values.Length);
						for (int i = 0; i < values.Length; i++)
						{
							array.SetValue(values[i], i);
						}
						_set(array);
					}
					else
					{
						IList list = (IList)Activator.CreateInstance(_type);
						foreach (object v in values)
						{
							list.Add(v);
						}
						_set(list);
					}
				};
				if (pending == 0)
				{
					done();
				}
				for (int i = 0; i < items.Length; i++)
				{
					int index = i;
					Convert(items[i], element, _owner, _name + i, null, _context, v =>
					{
						values[index] = v;
						if (--pending == 0)
						{
							done();
						}
					});
				}
				return;
			}
			_set(Plain(_value, _type));
		}

		private static object Plain(JsonElement _value, Type _type)
		{
			if (_value.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			if (_type == typeof(string))
			{
				return _value.ValueKind == JsonValueKind.String ? _value.GetString() : _value.GetRawText();
			}
			if (_type == typeof(bool))
			{
				return _value.GetBoolean();
			}
			if (_type.IsEnum)
			{
				return _value.ValueKind == JsonValueKind.String ? Enum.Parse(_type, _value.GetString()) : Enum.ToObject(_type, _value.GetInt64());
			}
			if (_type.IsPrimitive || _type == typeof(decimal))
			{
				return System.Convert.ChangeType(_value.GetDouble(), _type, System.Globalization.CultureInfo.InvariantCulture);
			}
			throw new ArgumentException("Described value of an unsupported type: " + _type.FullName);
		}

		private static bool IsObjectType(Type _type)
		{
			return _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type);
		}

		private static GameObject Resolve(string _path, Context _context)
		{
			if (_path.StartsWith("/", StringComparison.Ordinal) || _context.Root == null)
			{
				return GameObject.Find(_path.TrimStart('/'));
			}
			if (_path.Length == 0)
			{
				return _context.Root;
			}
			Transform found = _context.Root.transform.Find(_path);
			if (found == null)
			{
				throw new ArgumentException("Described reference not found: @" + _path);
			}
			return found.gameObject;
		}

		private static object ObjectOf(GameObject _target, Type _type)
		{
			if (_type == typeof(GameObject))
			{
				return _target;
			}
			if (typeof(Transform).IsAssignableFrom(_type))
			{
				return _target.transform;
			}
			return _target.GetComponent(_type);
		}
	}
}
