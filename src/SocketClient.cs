using System;
using System.Collections.Generic;
using System.Threading;
using WebSocketSharp;

namespace Saga
{
	/// <summary>
	/// A received packet.
	/// </summary>
	public class SocketMessageEventArgs : EventArgs
	{
		public SocketMessageEventArgs(IMessage _message)
		{
			this.Message = _message;
		}

		public IMessage Message { get; private set; }
	}

	/// <summary>
	/// A socket failure.
	/// </summary>
	public class SocketErrorEventArgs : EventArgs
	{
		public SocketErrorEventArgs(string _message, Exception _exception)
		{
			this.Message = _message;
			this.Exception = _exception;
		}

		public string Message { get; private set; }

		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// A WebSocket connection that carries packets as binary MessagePack frames. Its events are
	/// raised on the socket's own thread. Sends are queued and written in order by a sender
	/// thread; a message that timed out is dropped from the queue (OnMessageSendAbort).
	/// A close asked for by the client raises no Closed event; while the app is in the background
	/// the connection's loss raises none either.
	/// </summary>
	public class SocketClient
	{
		public const int SEND_STATE_CREATED = 0;
		public const int SEND_STATE_QUEUED = 1;
		public const int SEND_STATE_SENT = 2;
		public const int SEND_STATE_ABORTED = 3;
		public const int SEND_STATE_FAILED = -1;

		private readonly WebSocket socket;
		private readonly Queue<IMessage> sendQueue = new Queue<IMessage>();
		private readonly object sendLock = new object();
		private bool sending;
		private volatile bool closing;

		public event EventHandler Opened;
		public event EventHandler<SocketMessageEventArgs> Message;
		public event EventHandler Closed;
		public event EventHandler<SocketErrorEventArgs> Error;

		public SocketClient(string _url)
		{
			this.socket = new WebSocket(_url);
			this.socket.Log.Output = (data, file) => { };
			this.socket.OnMessage += this.OnSocketMessage;
			this.socket.OnClose += (sender, e) => {
				if (!this.closing && !this.IsBackgroundPaused)
				{
					this.Raise(this.Closed);
				}
			};
			this.socket.OnError += (sender, e) => {
				EventHandler<SocketErrorEventArgs> handler = this.Error;
				if (handler != null && !this.closing && !this.IsBackgroundPaused)
				{
					handler(this, new SocketErrorEventArgs(e.Message, e.Exception));
				}
			};
		}

		public bool IsConnected
		{
			get { return this.socket.ReadyState == WebSocketState.Open; }
		}

		public bool IsBackgroundPaused { get; set; }

		public void Connect()
		{
			this.closing = false;
			// Opened is raised once Connect has returned, when the socket has finished opening: a
			// reply that arrived while it opened would be handed to a path that .NET does not
			// support (a delegate's BeginInvoke), and the socket would deliver no message after it.
			System.Threading.Tasks.Task.Run(() => {
				this.socket.Connect();
				if (this.socket.ReadyState == WebSocketState.Open)
				{
					this.Raise(this.Opened);
				}
			});
		}

		public void Close()
		{
			this.closing = true;
			lock (this.sendLock)
			{
				this.sendQueue.Clear();
			}
			if (this.socket.ReadyState == WebSocketState.Open || this.socket.ReadyState == WebSocketState.Connecting)
			{
				System.Threading.Tasks.Task.Run(() => this.socket.Close());
			}
		}

		/// <summary>Writes the message at once, on the caller's thread.</summary>
		public void Send(IMessage _msg)
		{
			this.Write(_msg);
		}

		/// <summary>Queues the message; the sender thread writes the queue in order.</summary>
		public void Send2(IMessage _msg)
		{
			lock (this.sendLock)
			{
				_msg.SendState = SEND_STATE_QUEUED;
				this.sendQueue.Enqueue(_msg);
				if (this.sending)
				{
					return;
				}
				this.sending = true;
			}
			ThreadPool.QueueUserWorkItem(_ => this.DrainQueue());
		}

		/// <summary>A message given up for (timed out) is not sent if it is still waiting.</summary>
		public void OnMessageSendAbort(IMessage _msg)
		{
			lock (this.sendLock)
			{
				if (_msg.SendState == SEND_STATE_QUEUED)
				{
					_msg.SendState = SEND_STATE_ABORTED;
				}
			}
		}

		private void DrainQueue()
		{
			while (true)
			{
				IMessage msg;
				lock (this.sendLock)
				{
					if (this.sendQueue.Count == 0)
					{
						this.sending = false;
						return;
					}
					msg = this.sendQueue.Dequeue();
					if (msg.SendState == SEND_STATE_ABORTED)
					{
						continue;
					}
				}
				this.Write(msg);
			}
		}

		private void Write(IMessage _msg)
		{
			Message message = _msg as Message;
			if (message == null || !this.IsConnected)
			{
				_msg.SendState = SEND_STATE_FAILED;
				return;
			}
			try
			{
				this.socket.Send(message.Packet);
				_msg.SendState = SEND_STATE_SENT;
			}
			catch (Exception e)
			{
				_msg.SendState = SEND_STATE_FAILED;
				EventHandler<SocketErrorEventArgs> handler = this.Error;
				if (handler != null)
				{
					handler(this, new SocketErrorEventArgs(e.Message, e));
				}
			}
		}

		private void OnSocketMessage(object _sender, MessageEventArgs _e)
		{
			if (!_e.IsBinary)
			{
				return;
			}
			IMessage msg;
			try
			{
				msg = Saga.Message.Factory(_e.RawData);
			}
			catch (Exception e)
			{
				EventHandler<SocketErrorEventArgs> error = this.Error;
				if (error != null)
				{
					error(this, new SocketErrorEventArgs(e.Message, e));
				}
				return;
			}
			EventHandler<SocketMessageEventArgs> handler = this.Message;
			if (handler != null)
			{
				handler(this, new SocketMessageEventArgs(msg));
			}
		}

		private void Raise(EventHandler _handler)
		{
			if (_handler != null)
			{
				_handler(this, EventArgs.Empty);
			}
		}
	}
}
