// The stand-in's blank placeholders (no Unity type): the scene wiring and art that a Unity scene or
// prefab would hold are answered with blank objects, and Instantiate clones as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
	internal static class Placeholders
	{
		/// <summary>How deep blank components are filled in under a component that is added.</summary>
		private const int MAX_DEPTH = 3;

		private static readonly Dictionary<Type, Type> concreteFor = new Dictionary<Type, Type>
		{
			{ typeof(UI.Graphic), typeof(UI.Image) },
			{ typeof(UI.MaskableGraphic), typeof(UI.Image) },
			{ typeof(UI.Selectable), typeof(UI.Button) },
			{ typeof(Renderer), typeof(MeshRenderer) },
			{ typeof(Collider), typeof(BoxCollider) },
		};

		internal static bool IsEngineType(Type _type)
		{
			return _type.Assembly == typeof(Object).Assembly;
		}

		internal static bool IsSerialized(FieldInfo _field)
		{
			if (_field.IsStatic || _field.IsInitOnly || _field.IsLiteral || _field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return _field.IsPublic || _field.IsDefined(typeof(SerializeField), false);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type _type)
		{
			for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
					{
						yield return f;
					}
				}
			}
		}

		internal static bool CanAdd(Type _type)
		{
			return typeof(Component).IsAssignableFrom(_type) && !_type.IsAbstract && !_type.IsInterface && !typeof(Transform).IsAssignableFrom(_type);
		}

		/// <summary>Gives each empty serialized field of a project component a blank value, as a scene would have wired it.</summary>
		internal static void Fill(Component _component, int _depth)
		{
			if (IsEngineType(_component.GetType()))
			{
				return;
			}
			FillObject(_component, _component.GetType(), _component.gameObject, _depth);
		}

		internal static void FillAsset(Object _asset)
		{
			if (!IsEngineType(_asset.GetType()))
			{
				FillObject(_asset, _asset.GetType(), null, 1);
			}
		}

		private static void FillObject(object _target, Type _type, GameObject _owner, int _depth)
		{
			foreach (FieldInfo field in SerializedFields(_type))
			{
				if (IsEngineType(field.DeclaringType))
				{
					continue;
				}
				object current = field.GetValue(_target);
				if (current != null)
				{
					// A sized array of Unity objects (new Image[5]) gets a blank in each empty slot, as
					// a scene would have filled every element.
					Array array = current as Array;
					if (array != null && array.Rank == 1 && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
					{
						for (int i = 0; i < array.Length; i++)
						{
							if (array.GetValue(i) == null)
							{
								array.SetValue(Blank(field.FieldType.GetElementType(), field.Name + i, _owner, _depth), i);
							}
						}
					}
					continue;
				}
				Component linked = LinkedAncestor(field.FieldType, _target, _owner);
				object value = linked ?? Blank(field.FieldType, field.Name, _owner, _depth);
				if (value != null)
				{
					field.SetValue(_target, value);
					GameObject blank = value is Component ? ((Component)value).gameObject : value as GameObject;
					if (linked == null && blank != null && _target is Component)
					{
						blank.blankOwner = (Component)_target;
						blank.blankField = field;
						Engine.TrackBlank(blank);
					}
				}
			}
		}

		/// <summary>
		/// A scene wires a view's link to the project component that holds it (a list row's
		/// generator, a panel's scene main) to that object: an empty field of a project component
		/// type is linked to the nearest such component on the owner or its parents.
		/// </summary>
		internal static Component LinkedAncestor(Type _type, object _target, GameObject _owner)
		{
			if (_owner == null || !typeof(Component).IsAssignableFrom(_type) || IsEngineType(_type))
			{
				return null;
			}
			for (Transform t = _owner.transform; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.ComponentList)
				{
					if (!Object.IsNull(c) && c != _target && _type.IsInstanceOfType(c))
					{
						return c;
					}
				}
			}
			return null;
		}

		private static object Blank(Type _type, string _name, GameObject _owner, int _depth)
		{
			if (_type == typeof(string))
			{
				return string.Empty;
			}
			if (_type.IsArray)
			{
				return Array.CreateInstance(_type.GetElementType(), 0);
			}
			if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(_type);
			}
			if (typeof(Object).IsAssignableFrom(_type))
			{
				// The depth bounds the filling of project components; engine objects are leaves and
				// get a blank at any depth.
				if ((_depth > MAX_DEPTH && !IsEngineType(_type)) || (_owner == null && (_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))))
				{
					return null;
				}
				if (_type == typeof(GameObject))
				{
					return BlankChild(_owner, _name).gameObject;
				}
				if (typeof(Component).IsAssignableFrom(_type))
				{
					Type concrete = _type;
					if (concrete.IsAbstract && !concreteFor.TryGetValue(concrete, out concrete))
					{
						return null;
					}
					Transform child = BlankChild(_owner, _name);
					if (typeof(Transform).IsAssignableFrom(concrete))
					{
						return child;
					}
					Component blank = child.gameObject.AddComponent(concrete, _depth + 1);
					UI.Selectable selectable = blank as UI.Selectable;
					if (selectable != null && selectable.targetGraphic == null)
					{
						// As a button made in the editor: its own image is what it tints.
						selectable.targetGraphic = child.gameObject.GetComponent<UI.Image>() ?? child.gameObject.AddComponent<UI.Image>();
					}
					return blank;
				}
				return BlankAsset(_type, _name);
			}
			if (typeof(UnityEventBase).IsAssignableFrom(_type) && !_type.IsAbstract)
			{
				return Activator.CreateInstance(_type);
			}
			if (_type.IsClass && !_type.IsAbstract && _type.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(_type) && !typeof(IEnumerable).IsAssignableFrom(_type)
				&& _type.GetConstructor(Type.EmptyTypes) != null && _depth <= MAX_DEPTH)
			{
				object value = Activator.CreateInstance(_type);
				FillObject(value, _type, _owner, _depth + 1);
				return value;
			}
			return null;
		}

		/// <summary>
		/// Sets the component's fields that the prefab's data file names (for an array or list of
		/// engine objects, its length, or for a list the parts it holds by field name; for a part,
		/// "frame" when the part sits in a frame of its own, the field name of the part it sits in,
		/// or the part's own data; for an event, "Class.Method").
		/// </summary>
		internal static void ApplyPrefabData(Component _component, Dictionary<string, object> _data)
		{
			object values;
			if (_data == null || !_data.TryGetValue(_component.GetType().Name, out values) || !(values is Dictionary<string, object>))
			{
				return;
			}
			foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)values)
			{
				FieldInfo field = SerializedFields(_component.GetType()).FirstOrDefault(f => f.Name == pair.Key);
				if (field == null)
				{
					continue;
				}
				Type type = field.FieldType;
				if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
				{
					// The length, or each element's own data (its components' values).
					List<object> elements = pair.Value as List<object>;
					Array array = Array.CreateInstance(type.GetElementType(), elements != null ? elements.Count : Convert.ToInt32(pair.Value));
					for (int i = 0; i < array.Length; i++)
					{
						object element = Blank(type.GetElementType(), field.Name + i, _component.gameObject, 1);
						GameObject elementObject = element is Component ? ((Component)element).gameObject : element as GameObject;
						if (elements != null && elementObject != null)
						{
							ApplyObjectData(elementObject, (Dictionary<string, object>)elements[i]);
						}
						array.SetValue(element, i);
					}
					field.SetValue(_component, array);
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
				{
					// The length, or the parts (by field name) it lists.
					IList list = (IList)Activator.CreateInstance(type);
					List<object> parts = pair.Value as List<object>;
					Type element = type.GetGenericArguments()[0];
					for (int i = 0; i < (parts != null ? parts.Count : Convert.ToInt32(pair.Value)); i++)
					{
						list.Add(parts == null ? Blank(element, field.Name + i, _component.gameObject, 1)
							: element == typeof(GameObject) ? PartObject(_component, (string)parts[i]) : PartObject(_component, (string)parts[i]).GetComponent(element));
					}
					field.SetValue(_component, list);
				}
				else if ((typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) && pair.Value is Dictionary<string, object>)
				{
					object part = field.GetValue(_component);
					GameObject partObject = part is Component ? ((Component)part).gameObject : part as GameObject;
					if (partObject != null)
					{
						ApplyObjectData(partObject, (Dictionary<string, object>)pair.Value);
					}
					object holder;
					if (((Dictionary<string, object>)pair.Value).TryGetValue(IN, out holder))
					{
						SitPart(_component, field, (string)holder);
					}
				}
				else if ((typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) && pair.Value is string)
				{
					SitPart(_component, field, (string)pair.Value);
				}
				else if (typeof(UnityEventBase).IsAssignableFrom(type) && pair.Value is string)
				{
					// A call wired in the inspector, "Class.Method": a method of that component on the object or above it.
					string[] call = ((string)pair.Value).Split('.');
					UnityEventBase unityEvent = (UnityEventBase)field.GetValue(_component);
					unityEvent.persistentOwner = _component.gameObject;
					unityEvent.persistentType = ComponentType(call[0]);
					unityEvent.persistentMethod = call[1];
				}
				else if (type == typeof(Vector2))
				{
					List<object> xy = (List<object>)pair.Value;
					field.SetValue(_component, new Vector2(Convert.ToSingle(xy[0]), Convert.ToSingle(xy[1])));
				}
				else
				{
					field.SetValue(_component, type.IsEnum ? Enum.ToObject(type, Convert.ToInt64(pair.Value)) : Convert.ChangeType(pair.Value, type, System.Globalization.CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// The prefab holds this part inside a frame of its own ("frame": the code shows and hides the
		/// part's parent), or inside another part (that part's field name, or "field/child" for a child
		/// of it), or inside a child that the prefab data lists (its name): its blank moves there.
		/// </summary>
		private static void SitPart(Component _component, FieldInfo _field, string _holder)
		{
			object value = _field.GetValue(_component);
			Transform part = value is Component ? ((Component)value).transform : value is GameObject ? ((GameObject)value).transform : null;
			if (part != null && part.parent == _component.transform)
			{
				Transform holder;
				if (FRAME.Equals(_holder))
				{
					GameObject frame = new GameObject(_field.Name + "Frame", _component.gameObject.isAsset);
					frame.isPlaceholder = true;
					frame.transform.SetParent(_component.transform, false);
					holder = frame.transform;
				}
				else
				{
					string[] path = _holder.Split(new[] { '/' }, 2);
					holder = !SerializedFields(_component.GetType()).Any(f => f.Name == path[0]) ? _component.transform.Find(_holder)
						: path.Length > 1 ? PartObject(_component, path[0]).transform.Find(path[1]) : PartObject(_component, path[0]).transform;
				}
				part.SetParent(holder, false);
			}
		}

		/// <summary>The object of the component's part that the field of that name holds.</summary>
		private static GameObject PartObject(Component _component, string _field)
		{
			object part = SerializedFields(_component.GetType()).First(f => f.Name == _field).GetValue(_component);
			return part is Component ? ((Component)part).gameObject : (GameObject)part;
		}

		/// <summary>The prefab data value that puts a part field's blank in a frame of its own.</summary>
		private const string FRAME = "frame";

		/// <summary>The key of a part's own data that names the part it sits in, as the string form does.</summary>
		private const string IN = "in";

		/// <summary>The key of an object's own data that sets it inactive (false), as the prefab saves it.</summary>
		private const string IS_ACTIVE = "m_IsActive";

		/// <summary>The prefab data key of the children an object holds: a list of each child's own data, with its "name".</summary>
		private const string CHILDREN = "children";

		private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		/// <summary>
		/// Gives an object inside a prefab (a part, an element, a child) its own data: its components
		/// take their values, it carries the components its data names, and its children are made.
		/// </summary>
		private static void ApplyObjectData(GameObject _object, Dictionary<string, object> _data)
		{
			Component[] existing = _object.ComponentList.ToArray();
			_object.prefabData = _data;
			foreach (Component c in existing)
			{
				ApplyPrefabData(c, _data);
			}
			foreach (string name in _data.Keys)
			{
				Type type = ComponentType(name);
				if (type != null && !_object.ComponentList.Any(c => !Object.IsNull(c) && c.GetType() == type))
				{
					_object.AddComponent(type);
				}
			}
			MakeChildren(_object, _data);
			object active;
			if (_data.TryGetValue(IS_ACTIVE, out active))
			{
				_object.SetActive((bool)active);
			}
		}

		/// <summary>Makes the children the prefab data names under an object, each from its own data.</summary>
		internal static void MakeChildren(GameObject _object, Dictionary<string, object> _data)
		{
			object children;
			if (_data != null && _data.TryGetValue(CHILDREN, out children) && children is List<object>)
			{
				foreach (Dictionary<string, object> child in (List<object>)children)
				{
					ApplyObjectData(BlankChild(_object, (string)child["name"]).gameObject, child);
				}
			}
		}

		/// <summary>The component class a prefab data key names (an engine or project class, by its short name).</summary>
		private static Type ComponentType(string _name)
		{
			Type type;
			if (!componentTypes.TryGetValue(_name, out type))
			{
				type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Object).Assembly.GetName().Name))
					.SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => t.Name == _name && CanAdd(t));
				componentTypes[_name] = type;
			}
			return type;
		}

		/// <summary>A blank engine asset (a sprite, material, clip, ...) of the asked type.</summary>
		internal static Object BlankAsset(Type _type, string _name)
		{
			if (_type.IsAbstract || typeof(Component).IsAssignableFrom(_type) || _type == typeof(GameObject))
			{
				return null;
			}
			Object asset = typeof(ScriptableObject).IsAssignableFrom(_type)
				? ScriptableObject.CreateInstance(_type)
				: (Object)Activator.CreateInstance(_type, true);
			asset.name = _name;
			return asset;
		}

		private static Transform BlankChild(GameObject _owner, string _name)
		{
			GameObject child = new GameObject(_name, _owner.isAsset);
			child.isPlaceholder = true;
			child.transform.SetParent(_owner.transform, false);
			return child.transform;
		}

		internal static Transform BlankChildAtPath(Transform _parent, string _path)
		{
			Transform current = _parent;
			foreach (string part in _path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = current.FindExisting(part);
				if (next == null)
				{
					next = BlankChild(current.gameObject, part);
				}
				current = next;
			}
			return current;
		}

		/// <summary>A blank object at a scene path (the scene is not written).</summary>
		internal static GameObject BlankAtPath(string _path)
		{
			string[] parts = _path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
			{
				return null;
			}
			GameObject root = Engine.RootGameObjects().FirstOrDefault(go => go.name == parts[0] && go.activeSelf);
			if (root == null)
			{
				root = new GameObject(parts[0]);
				root.isPlaceholder = true;
			}
			if (parts.Length == 1)
			{
				return root;
			}
			return BlankChildAtPath(root.transform, string.Join("/", parts, 1, parts.Length - 1)).gameObject;
		}
	}

	/// <summary>Unity's Instantiate: copies the serialized state, maps references inside the copied hierarchy, then wakes the copy.</summary>
	internal static class Cloner
	{
		internal static Object Clone(Object _original, Transform _parent, bool _worldPositionStays)
		{
			if (Object.IsNull(_original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = _original as GameObject;
			Component component = _original as Component;
			if (go == null && component == null)
			{
				Object copy = _original.ShallowCopy();
				copy.name = _original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? component.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyHierarchy(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				Component from = pair.Key as Component;
				if (from != null)
				{
					CopyFields(from, (Component)pair.Value, map);
				}
				// A copied blank stands for its field in the copied owner (one outside the copy links the original).
				GameObject blank = pair.Value as GameObject;
				if (blank != null && blank.blankOwner != null)
				{
					Object owner;
					blank.blankOwner = map.TryGetValue(blank.blankOwner, out owner) ? (Component)owner : null;
					Engine.TrackBlank(blank);
				}
			}
			if (_parent != null)
			{
				clone.transform.SetParent(_parent, _worldPositionStays);
			}
			if (clone.activeInHierarchy)
			{
				Lifecycle.HierarchyActiveChanged(clone, true);
			}
			return go != null ? (Object)clone : map[component];
		}

		internal static void Place(Object _clone, Vector3 _position, Quaternion _rotation)
		{
			Transform t = _clone is GameObject ? ((GameObject)_clone).transform : (_clone is Component ? ((Component)_clone).transform : null);
			if (t != null)
			{
				t.position = _position;
				t.rotation = _rotation;
			}
		}

		private static GameObject CopyHierarchy(GameObject _source, Transform _parent, Dictionary<Object, Object> _map)
		{
			GameObject copy = new GameObject(_source.name, false);
			copy.SetActiveSilently(_source.activeSelf);
			copy.tag = _source.tag;
			copy.layer = _source.layer;
			copy.isPlaceholder = _source.isPlaceholder;
			copy.blankOwner = _source.blankOwner;
			copy.blankField = _source.blankField;
			copy.prefabData = _source.prefabData;
			_map[_source] = copy;
			_map[_source.transform] = copy.transform;
			Transform t = copy.transform;
			t.localPosition = _source.transform.localPosition;
			t.localRotation = _source.transform.localRotation;
			t.localScale = _source.transform.localScale;
			RectTransform rs = (RectTransform)_source.transform;
			RectTransform rc = (RectTransform)t;
			rc.anchorMin = rs.anchorMin;
			rc.anchorMax = rs.anchorMax;
			rc.pivot = rs.pivot;
			rc.sizeDelta = rs.sizeDelta;
			if (_parent != null)
			{
				copy.transform.SetParentSilently(_parent);
			}
			foreach (Component c in _source.ComponentList)
			{
				if (c is Transform || Object.IsNull(c))
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.Attach(copy);
				copy.ComponentList.Add(cc);
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)cc).SetEnabledSilently(b.enabled);
				}
				_map[c] = cc;
			}
			foreach (Transform child in _source.transform.Children)
			{
				CopyHierarchy(child.gameObject, copy.transform, _map);
			}
			return copy;
		}

		private static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
		{
			foreach (FieldInfo field in Placeholders.SerializedFields(_from.GetType()))
			{
				if (field.DeclaringType == typeof(Component) || field.DeclaringType == typeof(Behaviour))
				{
					continue;
				}
				field.SetValue(_to, MapValue(field.GetValue(_from), _map));
			}
		}

		private static object MapValue(object _value, Dictionary<Object, Object> _map)
		{
			if (_value == null)
			{
				return null;
			}
			Object obj = _value as Object;
			if (obj != null)
			{
				Object mapped;
				return _map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			UnityEventBase unityEvent = _value as UnityEventBase;
			if (unityEvent != null)
			{
				UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(_value.GetType());
				copy.persistentOwner = (GameObject)MapValue(unityEvent.persistentOwner, _map);
				copy.persistentType = unityEvent.persistentType;
				copy.persistentMethod = unityEvent.persistentMethod;
				return copy;
			}
			Array array = _value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					object element = copy.GetValue(i);
					if (element is Object)
					{
						copy.SetValue(MapValue(element, _map), i);
					}
				}
				return copy;
			}
			Type type = _value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)_value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object element in source)
				{
					copy.Add(MapValue(element, _map));
				}
				return copy;
			}
			return _value;
		}
	}
}
