// Stand-in for Unity's UnityEngine.Object: identity, Unity's "fake null" for destroyed objects,
// Instantiate (clone), Destroy at the end of the frame, DontDestroyOnLoad and object lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId = 1;
		private int instanceId;
		private string objectName;
		internal bool destroyed;

		public Object()
		{
			this.instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
			this.objectName = string.Empty;
		}

		public virtual string name
		{
			get { return this.objectName; }
			set { this.objectName = value ?? string.Empty; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return this.instanceId;
		}

		internal static bool IsNull(Object _obj)
		{
			return ReferenceEquals(_obj, null) || _obj.destroyed;
		}

		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = IsNull(_a);
			bool bNull = IsNull(_b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		public static implicit operator bool(Object _obj)
		{
			return !IsNull(_obj);
		}

		public override bool Equals(object _other)
		{
			Object other = _other as Object;
			if (ReferenceEquals(_other, null))
			{
				return IsNull(this);
			}
			return other != null ? this == other : false;
		}

		public override int GetHashCode()
		{
			return this.instanceId;
		}

		public override string ToString()
		{
			return this.objectName + " (" + this.GetType().FullName + ")";
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)this.MemberwiseClone();
			copy.instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
			copy.destroyed = false;
			return copy;
		}

		public static T Instantiate<T>(T _original) where T : Object
		{
			return (T)Cloner.Clone(_original, null, false);
		}

		public static T Instantiate<T>(T _original, Transform _parent) where T : Object
		{
			return (T)Cloner.Clone(_original, _parent, false);
		}

		public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(_original, _parent, _worldPositionStays);
		}

		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
		{
			T clone = (T)Cloner.Clone(_original, null, false);
			Cloner.Place(clone, _position, _rotation);
			return clone;
		}

		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation, Transform _parent) where T : Object
		{
			T clone = (T)Cloner.Clone(_original, _parent, true);
			Cloner.Place(clone, _position, _rotation);
			return clone;
		}

		public static Object Instantiate(Object _original)
		{
			return Cloner.Clone(_original, null, false);
		}

		public static Object Instantiate(Object _original, Transform _parent)
		{
			return Cloner.Clone(_original, _parent, false);
		}

		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			Object clone = Cloner.Clone(_original, null, false);
			Cloner.Place(clone, _position, _rotation);
			return clone;
		}

		public static void Destroy(Object _obj)
		{
			Destroy(_obj, 0f);
		}

		public static void Destroy(Object _obj, float _t)
		{
			if (IsNull(_obj))
			{
				return;
			}
			Engine.ScheduleDestroy(_obj, _t);
		}

		public static void DestroyImmediate(Object _obj)
		{
			DestroyImmediate(_obj, false);
		}

		/// <summary>
		/// The asset flag is ignored and any live object is destroyed at once, unlike Unity, which
		/// refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object _obj, bool _allowDestroyingAssets)
		{
			if (IsNull(_obj))
			{
				return;
			}
			Engine.DestroyNow(_obj);
		}

		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject go = _target as GameObject;
			if (go == null && _target is Component)
			{
				go = ((Component)_target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type _type)
		{
			return FindObjectsOfType(_type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type _type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (_type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.ComponentList)
				{
					if (_type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}
}
