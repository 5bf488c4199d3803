// Stand-in for Unity's GameObject: components, active flags, tags, lookup by name and path.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Holds an object's components in order, along with its active flag and tag, and answers
	/// component lookups and Find calls. A new object gets a RectTransform and is registered with
	/// the engine unless it is an asset. Adding a component first adds the types it requires, fills
	/// its empty fields with blanks, then starts its life cycle. On placeholder objects, a lookup
	/// adds the asked component instead of failing.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> ComponentList = new List<Component>();
		private Transform transformComponent;
		private bool activeSelfFlag = true;
		internal bool dontDestroyOnLoad;
		/// <summary>An asset (a loaded prefab): not in the scene, so its behaviours get no messages.</summary>
		internal bool isAsset;
		/// <summary>A blank placeholder (missing scene wiring or art): lookups on it answer with blanks.</summary>
		internal bool isPlaceholder;
		/// <summary>For a blank that stands for what a field of a component was linked to: that component and field.</summary>
		internal Component blankOwner;
		internal System.Reflection.FieldInfo blankField;
		/// <summary>The values of the prefab data file this object (or the prefab it was copied from) was loaded with.</summary>
		internal Dictionary<string, object> prefabData;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string _name) : this(_name, false)
		{
		}

		public GameObject(string _name, params Type[] _components) : this(_name, false)
		{
			foreach (Type t in _components)
			{
				this.AddComponent(t);
			}
		}

		internal GameObject(string _name, bool _asset)
		{
			this.name = _name;
			this.isAsset = _asset;
			// Every object gets a RectTransform here, whereas Unity gives a plain Transform unless
			// a UI component asks for one.
			this.transformComponent = new RectTransform();
			this.transformComponent.Attach(this);
			this.ComponentList.Add(this.transformComponent);
			if (!_asset)
			{
				Engine.Register(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return this.transformComponent; }
		}

		public Scene scene
		{
			get { return SceneManager.GetActiveScene(); }
		}

		public bool activeSelf
		{
			get { return this.activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (this.destroyed || this.isAsset || !this.activeSelfFlag)
				{
					return false;
				}
				Transform parent = this.transformComponent.parent;
				return parent == null ? true : parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool _value)
		{
			if (this.activeSelfFlag == _value)
			{
				return;
			}
			bool wasActive = this.activeInHierarchy;
			this.activeSelfFlag = _value;
			bool isActive = this.activeInHierarchy;
			if (wasActive != isActive)
			{
				Lifecycle.HierarchyActiveChanged(this, isActive);
			}
		}

		internal void SetActiveSilently(bool _value)
		{
			this.activeSelfFlag = _value;
		}

		public bool CompareTag(string _tag)
		{
			return this.tag == _tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type _type)
		{
			return this.AddComponent(_type, 1);
		}

		/// <summary>Adds the component; its empty fields are filled with blanks from the given depth.</summary>
		internal Component AddComponent(Type _type, int _fillDepth)
		{
			if (_type == typeof(Transform) || _type == typeof(RectTransform))
			{
				return this.transformComponent;
			}
			if (_type.IsAbstract || _type.IsInterface)
			{
				Debug.LogError("AddComponent: cannot add an abstract type " + _type.Name);
				return null;
			}
			foreach (Type required in Wiring.RequiredBy(_type))
			{
				if (this.GetComponents(required).Length == 0)
				{
					this.AddComponent(required, _fillDepth);
				}
			}
			Component component = (Component)Activator.CreateInstance(_type, true);
			component.Attach(this);
			this.ComponentList.Add(component);
			Placeholders.Fill(component, _fillDepth);
			Placeholders.ApplyPrefabData(component, this.prefabData);
			Lifecycle.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)this.GetComponent(typeof(T));
		}

		public Component GetComponent(Type _type)
		{
			foreach (Component c in this.ComponentList)
			{
				if (!Object.IsNull(c) && _type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			// Unity returns null for a missing component, but a placeholder adds the component and
			// returns it.
			if (this.isPlaceholder && Placeholders.CanAdd(_type))
			{
				return this.AddComponent(_type);
			}
			return this.AddRowComponent(_type);
		}

		/// <summary>On a blank row, the row component that the asked interface stands for (see Wiring.RowComponent); else null.</summary>
		private Component AddRowComponent(Type _interface)
		{
			Type row = this.isPlaceholder ? Wiring.RowComponent(_interface, this) : null;
			return row == null ? null : this.AddComponent(row);
		}

		public Component GetComponent(string _typeName)
		{
			foreach (Component c in this.ComponentList)
			{
				if (!Object.IsNull(c) && c.GetType().Name == _typeName)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return this.GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type _type)
		{
			Component[] found = this.ComponentList.Where(c => !Object.IsNull(c) && _type.IsInstanceOfType(c)).ToArray();
			if (found.Length == 0 && this.AddRowComponent(_type) != null)
			{
				found = this.ComponentList.Where(c => !Object.IsNull(c) && _type.IsInstanceOfType(c)).ToArray();
			}
			return found;
		}

		public T GetComponentInChildren<T>()
		{
			return this.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool _includeInactive)
		{
			return (T)(object)this.GetComponentInChildren(typeof(T), _includeInactive);
		}

		public Component GetComponentInChildren(Type _type)
		{
			return this.GetComponentInChildren(_type, false);
		}

		public Component GetComponentInChildren(Type _type, bool _includeInactive)
		{
			foreach (GameObject go in this.Descendants(_includeInactive))
			{
				foreach (Component c in go.ComponentList)
				{
					if (!Object.IsNull(c) && _type.IsInstanceOfType(c))
					{
						return c;
					}
				}
			}
			if (this.isPlaceholder && Placeholders.CanAdd(_type))
			{
				return this.AddComponent(_type);
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			return this.GetComponentsInChildren(typeof(T), _includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type _type, bool _includeInactive = false)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in this.Descendants(_includeInactive))
			{
				found.AddRange(go.ComponentList.Where(c => !Object.IsNull(c) && _type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			Transform t = this.transformComponent;
			while (t != null)
			{
				foreach (Component c in t.gameObject.ComponentList)
				{
					if (!Object.IsNull(c) && c is T)
					{
						return (T)(object)c;
					}
				}
				t = t.parent;
			}
			return default(T);
		}

		/// <summary>
		/// The flag is ignored, so inactive parents are searched too; Unity skips them unless
		/// asked.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool _includeInactive = false)
		{
			List<T> found = new List<T>();
			Transform t = this.transformComponent;
			while (t != null)
			{
				found.AddRange(t.gameObject.ComponentList.Where(c => !Object.IsNull(c) && c is T).Cast<T>());
				t = t.parent;
			}
			return found.ToArray();
		}

		/// <summary>This object and its children, depth first; inactive ones only when asked.</summary>
		internal IEnumerable<GameObject> Descendants(bool _includeInactive)
		{
			if (!_includeInactive && !this.activeSelfFlag && !this.isAsset)
			{
				yield break;
			}
			yield return this;
			foreach (Transform child in this.transformComponent.Children.ToArray())
			{
				foreach (GameObject go in child.gameObject.Descendants(_includeInactive))
				{
					yield return go;
				}
			}
		}

		public void SendMessage(string _methodName)
		{
			this.SendMessage(_methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string _methodName, object _value)
		{
			this.SendMessage(_methodName, _value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string _methodName, SendMessageOptions _options)
		{
			this.SendMessage(_methodName, null, _options);
		}

		public void SendMessage(string _methodName, object _value, SendMessageOptions _options)
		{
			// The options are ignored, so nothing is logged when there is no receiver. Unity logs
			// an error under RequireReceiver.
			foreach (Component c in this.ComponentList.ToArray())
			{
				if (c is MonoBehaviour)
				{
					Messages.Invoke(c, _methodName, _value);
				}
			}
		}

		public void BroadcastMessage(string _methodName, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
		{
			foreach (GameObject go in this.Descendants(false).ToArray())
			{
				go.SendMessage(_methodName, _value, _options);
			}
		}

		public static GameObject Find(string _name)
		{
			if (string.IsNullOrEmpty(_name))
			{
				return null;
			}
			string path = _name.TrimStart('/');
			string[] parts = path.Split('/');
			foreach (GameObject root in Engine.RootGameObjects())
			{
				if (!root.activeSelf || root.name != parts[0])
				{
					continue;
				}
				if (parts.Length == 1)
				{
					return root;
				}
				Transform found = root.transform.FindExisting(string.Join("/", parts, 1, parts.Length - 1));
				if (found != null && found.gameObject.activeInHierarchy)
				{
					return found.gameObject;
				}
			}
			if (parts.Length == 1)
			{
				foreach (GameObject go in Engine.AllGameObjects())
				{
					if (go.name == _name && go.activeInHierarchy)
					{
						return go;
					}
				}
			}
			// The scene itself is not written: what it would hold is answered with a blank.
			return Placeholders.BlankAtPath(path);
		}

		public static GameObject FindWithTag(string _tag)
		{
			return FindGameObjectWithTag(_tag);
		}

		public static GameObject FindGameObjectWithTag(string _tag)
		{
			GameObject found = Engine.AllGameObjects().FirstOrDefault(go => go.tag == _tag && go.activeInHierarchy);
			if (found == null)
			{
				// Unity returns null when no active object has the tag, but this gives a blank
				// that carries the tag.
				found = Placeholders.BlankAtPath(_tag);
				found.tag = _tag;
			}
			return found;
		}

		public static GameObject[] FindGameObjectsWithTag(string _tag)
		{
			return Engine.AllGameObjects().Where(go => go.tag == _tag && go.activeInHierarchy).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType _type)
		{
			GameObject go = new GameObject(_type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad
	}
}
