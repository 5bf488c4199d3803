// Stand-in for Unity's UnityEvents: runtime listeners added and invoked in order.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 _arg0);
	public delegate void UnityAction<T0, T1>(T0 _arg0, T1 _arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 _arg0, T1 _arg1, T2 _arg2);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();

		/// <summary>
		/// The call a prefab wires in the inspector: a method (no arguments) of a component of that class on
		/// the wired object or above it (found when called, so a component the code adds to the prefab's
		/// root is found), run before the listeners; a copy keeps it.
		/// </summary>
		internal GameObject persistentOwner;
		internal Type persistentType;
		internal string persistentMethod;

		public void RemoveAllListeners()
		{
			this.listeners.Clear();
		}

		public int GetPersistentEventCount()
		{
			return 0;
		}

		protected void Invoke(params object[] _args)
		{
			foreach (Delegate d in this.listeners.ToArray())
			{
				d.DynamicInvoke(_args);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction _call)
		{
			this.listeners.Add(_call);
		}

		public void RemoveListener(UnityAction _call)
		{
			this.listeners.Remove(_call);
		}

		public void Invoke()
		{
			Component target = this.persistentOwner != null ? Placeholders.LinkedAncestor(this.persistentType, null, this.persistentOwner) : null;
			if (target != null)
			{
				target.GetType().GetMethod(this.persistentMethod).Invoke(target, null);
			}
			foreach (Delegate d in this.listeners.ToArray())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> _call)
		{
			this.listeners.Add(_call);
		}

		public void RemoveListener(UnityAction<T0> _call)
		{
			this.listeners.Remove(_call);
		}

		public void Invoke(T0 _arg0)
		{
			foreach (Delegate d in this.listeners.ToArray())
			{
				((UnityAction<T0>)d)(_arg0);
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> _call)
		{
			this.listeners.Add(_call);
		}

		public void RemoveListener(UnityAction<T0, T1> _call)
		{
			this.listeners.Remove(_call);
		}

		public void Invoke(T0 _arg0, T1 _arg1)
		{
			foreach (Delegate d in this.listeners.ToArray())
			{
				((UnityAction<T0, T1>)d)(_arg0, _arg1);
			}
		}
	}
}
