using System;
using System.Collections.Generic;
using UnityEngine;

namespace Toad
{
	/// <summary>
	/// A MonoBehaviour that runs, on the main thread in its Update, the actions that other threads
	/// (socket callbacks) post to it.
	/// </summary>
	public class ThreadHandlerBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Whether a packet's payload is read as encrypted or as plain data.
		/// </summary>
		public enum DecodeMode
		{
			UN_SECURE,
			SECURE,
		}

		/// <summary>
		/// Packet ids that are sent by name rather than by literal.
		/// </summary>
		public enum PacketId
		{
			INFO_ENEMY = 312,
		}

		private readonly Queue<Action> handlers = new Queue<Action>();
		private readonly object handlersLock = new object();

		/// <summary>
		/// Queues an action for the main thread; safe to call from any thread.
		/// </summary>
		protected void PostHandler(Action _handler)
		{
			lock (this.handlersLock)
			{
				this.handlers.Enqueue(_handler);
			}
		}

		protected virtual void Update()
		{
			while (true)
			{
				Action handler;
				lock (this.handlersLock)
				{
					if (this.handlers.Count == 0)
					{
						break;
					}
					handler = this.handlers.Dequeue();
				}
				handler();
			}
		}
	}
}
