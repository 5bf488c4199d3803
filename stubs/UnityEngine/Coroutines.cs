// Stand-in for Unity's coroutines and yield instructions: nested iterators, WaitForSeconds on the
// stand-in clock, WaitForEndOfFrame, Coroutine and AsyncOperation waits.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float _seconds)
		{
			this.Seconds = _seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Coroutine.IsReady has no case for this instruction, so it resumes on the next frame like a
	/// null yield, unlike Unity, which resumes after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return this.keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float until;

		public WaitForSecondsRealtime(float _seconds)
		{
			this.until = Time.realtimeSinceStartup + _seconds;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < this.until; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> _predicate)
		{
			this.predicate = _predicate;
		}

		public override bool keepWaiting
		{
			get { return !this.predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitWhile(Func<bool> _predicate)
		{
			this.predicate = _predicate;
		}

		public override bool keepWaiting
		{
			get { return this.predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private bool done;

		public AsyncOperation()
		{
		}

		internal AsyncOperation(bool _done)
		{
			this.done = _done;
		}

		public virtual bool isDone
		{
			get { return this.done; }
		}

		public float progress
		{
			get { return this.isDone ? 1f : 0f; }
		}

		/// <summary>
		/// Only stored: isDone never depends on it, unlike Unity, where false holds a scene load at
		/// 0.9 progress until it is set back to true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }

		internal void Complete()
		{
			this.done = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		private readonly Object loaded;
		private readonly int frame;

		/// <summary>As in Unity, the load is done on a later frame, never within the call that asks for it.</summary>
		internal ResourceRequest(Object _asset) : base(true)
		{
			this.loaded = _asset;
			this.frame = Time.frameCount;
		}

		public override bool isDone
		{
			get { return Time.frameCount > this.frame; }
		}

		public Object asset
		{
			get { return this.loaded; }
		}
	}

	/// <summary>A running coroutine: a stack of iterators stepped by the frame loop.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		internal bool Done;
		private object waitingOn;
		private float resumeTime;
		private int resumeFrame;

		private Coroutine(MonoBehaviour _owner, IEnumerator _routine, string _methodName)
		{
			this.Owner = _owner;
			this.Root = _routine;
			this.MethodName = _methodName;
			this.stack.Push(_routine);
		}

		internal static Coroutine Start(MonoBehaviour _owner, IEnumerator _routine, string _methodName)
		{
			Coroutine c = new Coroutine(_owner, _routine, _methodName);
			_owner.Coroutines.Add(c);
			Engine.AddCoroutine(c);
			c.Step();
			return c;
		}

		internal void Stop()
		{
			if (this.Done)
			{
				return;
			}
			this.Done = true;
			this.Owner.Coroutines.Remove(this);
		}

		/// <summary>True when the coroutine may run in the current phase of the frame.</summary>
		internal bool IsReady(bool _endOfFrame)
		{
			if (this.Done)
			{
				return false;
			}
			object w = this.waitingOn;
			if (w is WaitForEndOfFrame)
			{
				return _endOfFrame;
			}
			if (_endOfFrame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= this.resumeTime;
			}
			Coroutine other = w as Coroutine;
			if (other != null)
			{
				return other.Done;
			}
			AsyncOperation op = w as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			return Time.frameCount >= this.resumeFrame;
		}

		internal void Step()
		{
			while (!this.Done)
			{
				IEnumerator top = this.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					this.Stop();
					return;
				}
				if (!moved)
				{
					this.stack.Pop();
					if (this.stack.Count == 0)
					{
						this.Stop();
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					this.stack.Push(nested);
					continue;
				}
				Coroutine other = current as Coroutine;
				if (other != null && other.Done)
				{
					continue;
				}
				AsyncOperation op = current as AsyncOperation;
				if (op != null && op.isDone)
				{
					this.waitingOn = null;
					this.resumeFrame = Time.frameCount + 1;
					return;
				}
				this.waitingOn = current;
				this.resumeFrame = Time.frameCount + 1;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
				{
					this.resumeTime = Time.time + wait.Seconds;
				}
				return;
			}
		}
	}
}
