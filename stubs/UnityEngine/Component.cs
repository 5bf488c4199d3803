// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the life-cycle messages, coroutines
// and Invoke are driven by the stand-in's frame loop (UnityEngine.StandIn.Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject owner;

		internal virtual void Attach(GameObject _owner)
		{
			this.owner = _owner;
		}

		public GameObject gameObject
		{
			get { return this.owner; }
		}

		public Transform transform
		{
			get { return this.owner == null ? null : this.owner.transform; }
		}

		public override string name
		{
			get { return this.owner == null ? base.name : this.owner.name; }
			set
			{
				if (this.owner != null)
				{
					this.owner.name = value;
				}
			}
		}

		public string tag
		{
			get { return this.owner.tag; }
			set { this.owner.tag = value; }
		}

		public bool CompareTag(string _tag)
		{
			return this.owner.CompareTag(_tag);
		}

		public T GetComponent<T>()
		{
			return this.owner.GetComponent<T>();
		}

		public Component GetComponent(Type _type)
		{
			return this.owner.GetComponent(_type);
		}

		public Component GetComponent(string _type)
		{
			return this.owner.GetComponent(_type);
		}

		public T[] GetComponents<T>()
		{
			return this.owner.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return this.owner.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool _includeInactive)
		{
			return this.owner.GetComponentInChildren<T>(_includeInactive);
		}

		public Component GetComponentInChildren(Type _type)
		{
			return this.owner.GetComponentInChildren(_type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.owner.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			return this.owner.GetComponentsInChildren<T>(_includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return this.owner.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool _includeInactive = false)
		{
			return this.owner.GetComponentsInParent<T>(_includeInactive);
		}

		public void SendMessage(string _methodName, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
		{
			this.owner.SendMessage(_methodName, _value, _options);
		}

		public void BroadcastMessage(string _methodName, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
		{
			this.owner.BroadcastMessage(_methodName, _value, _options);
		}
	}

	public class Behaviour : Component
	{
		private bool enabledFlag = true;

		public bool enabled
		{
			get { return this.enabledFlag; }
			set
			{
				if (this.enabledFlag == value)
				{
					return;
				}
				this.enabledFlag = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		internal void SetEnabledSilently(bool _value)
		{
			this.enabledFlag = _value;
		}

		public bool isActiveAndEnabled
		{
			get { return this.enabledFlag && this.gameObject != null && this.gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;

		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			if (_routine == null)
			{
				return null;
			}
			if (!this.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + this.name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, _routine, null);
		}

		public Coroutine StartCoroutine(string _methodName)
		{
			return this.StartCoroutine(_methodName, null);
		}

		public Coroutine StartCoroutine(string _methodName, object _value)
		{
			object result = Messages.Invoke(this, _methodName, _value);
			IEnumerator routine = result as IEnumerator;
			// On an inactive game object this returns null without a log, unlike Unity and the
			// IEnumerator overload above, which log the "game object is inactive" error.
			if (routine == null || !this.gameObject.activeInHierarchy)
			{
				return null;
			}
			return Coroutine.Start(this, routine, _methodName);
		}

		public void StopCoroutine(IEnumerator _routine)
		{
			foreach (Coroutine c in this.Coroutines.ToArray())
			{
				if (c.Root == _routine)
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine _routine)
		{
			if (_routine != null)
			{
				_routine.Stop();
			}
		}

		public void StopCoroutine(string _methodName)
		{
			foreach (Coroutine c in this.Coroutines.ToArray())
			{
				if (c.MethodName == _methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in this.Coroutines.ToArray())
			{
				c.Stop();
			}
		}

		public void Invoke(string _methodName, float _time)
		{
			Engine.ScheduleInvoke(this, _methodName, _time, -1f);
		}

		public void InvokeRepeating(string _methodName, float _time, float _repeatRate)
		{
			Engine.ScheduleInvoke(this, _methodName, _time, _repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string _methodName)
		{
			Engine.CancelInvoke(this, _methodName);
		}

		public bool IsInvoking(string _methodName)
		{
			return Engine.IsInvoking(this, _methodName);
		}

		public static void print(object _message)
		{
			Debug.Log(_message);
		}
	}
}
