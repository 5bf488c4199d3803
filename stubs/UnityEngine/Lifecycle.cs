// The stand-in's life-cycle rules (no Unity type): Awake inside AddComponent/Instantiate when the
// object is active, OnEnable/OnDisable with the active and enabled flags, OnDestroy, and messages
// found by name (private ones included) with exceptions logged as Unity logs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Drives Awake, OnEnable, OnDisable, Start and OnDestroy on MonoBehaviours as objects are
	/// added, activated, enabled or destroyed. The awoken and onEnableCalled flags keep Awake to
	/// once and pair each OnEnable with an OnDisable. Messages are found by name through
	/// reflection, private ones included, nearest class first, and cached per type. Call logs an
	/// exception and goes on, while Invoke rethrows the unwrapped inner exception.
	/// </summary>
	internal static class Lifecycle
	{
		internal static void ComponentAdded(Component _component)
		{
			MonoBehaviour mb = _component as MonoBehaviour;
			if (mb != null && mb.gameObject.activeInHierarchy)
			{
				Activate(mb);
			}
		}

		/// <summary>Awake once, then OnEnable when enabled.</summary>
		internal static void Activate(MonoBehaviour _mb)
		{
			if (!_mb.awoken)
			{
				_mb.awoken = true;
				Messages.Call(_mb, "Awake");
			}
			if (_mb.enabled && !_mb.onEnableCalled && !Object.IsNull(_mb) && _mb.gameObject.activeInHierarchy)
			{
				_mb.onEnableCalled = true;
				Messages.Call(_mb, "OnEnable");
			}
		}

		internal static void Deactivate(MonoBehaviour _mb)
		{
			if (_mb.onEnableCalled)
			{
				_mb.onEnableCalled = false;
				Messages.Call(_mb, "OnDisable");
			}
		}

		internal static void HierarchyActiveChanged(GameObject _go, bool _active)
		{
			foreach (GameObject go in _go.Descendants(true).ToArray())
			{
				if (!go.activeInHierarchy && _active)
				{
					continue;
				}
				foreach (Component c in go.ComponentList.ToArray())
				{
					if (c is Animator && !_active)
					{
						((Animator)c).ResetOnDeactivate();
					}
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || Object.IsNull(mb))
					{
						continue;
					}
					if (_active)
					{
						Activate(mb);
					}
					else
					{
						Deactivate(mb);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour _behaviour)
		{
			MonoBehaviour mb = _behaviour as MonoBehaviour;
			if (mb == null || !mb.gameObject.activeInHierarchy)
			{
				return;
			}
			if (mb.enabled)
			{
				Activate(mb);
			}
			else
			{
				Deactivate(mb);
			}
		}

		internal static void CallStart(MonoBehaviour _mb)
		{
			object result = Messages.Call(_mb, "Start");
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				_mb.StartCoroutine(routine);
			}
		}

		internal static void DestroyGameObject(GameObject _go)
		{
			GameObject[] all = _go.Descendants(true).ToArray();
			foreach (GameObject go in all)
			{
				foreach (Component c in go.ComponentList.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						Deactivate(mb);
						mb.StopAllCoroutines();
					}
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.ComponentList.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken)
					{
						Messages.Call(mb, "OnDestroy");
					}
					c.destroyed = true;
				}
			}
			// By reference: the transform is marked destroyed already, and a destroyed object equals no other.
			Transform parent = _go.transform.parent;
			if (parent != null)
			{
				parent.Children.RemoveAll(t => ReferenceEquals(t, _go.transform));
			}
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				Engine.Forget(go);
			}
		}

		internal static void DestroyComponent(Component _component)
		{
			MonoBehaviour mb = _component as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb);
				mb.StopAllCoroutines();
				if (mb.awoken)
				{
					Messages.Call(mb, "OnDestroy");
				}
			}
			_component.destroyed = true;
			_component.gameObject.ComponentList.Remove(_component);
		}
	}

	internal static class Messages
	{
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type _type, string _name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!cache.TryGetValue(_type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				cache[_type] = methods;
			}
			MethodInfo found;
			if (methods.TryGetValue(_name, out found))
			{
				return found;
			}
			for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == _name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length)
					.FirstOrDefault();
				if (found != null)
				{
					break;
				}
			}
			methods[_name] = found;
			return found;
		}

		/// <summary>Calls a message; an exception is logged (as Unity does) and the loop goes on.</summary>
		internal static object Call(Component _target, string _name, object _arg = null)
		{
			try
			{
				return Invoke(_target, _name, _arg);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		internal static object Invoke(Component _target, string _name, object _arg)
		{
			MethodInfo method = Find(_target.GetType(), _name);
			if (method == null)
			{
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { _arg };
			try
			{
				return method.Invoke(_target, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
