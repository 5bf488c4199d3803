using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Sends a notification to one listener.
	/// </summary>
	public delegate void SendNotify<T>(T _listener);

	/// <summary>
	/// A list of listeners; Notify calls each listener that implements the asked interface.
	/// </summary>
	public class NotifyHandler : IDisposable
	{
		/// <summary>
		/// The base of every listener interface a NotifyHandler notifies.
		/// </summary>
		public interface INotifyListener
		{
		}

		private List<object> listeners = new List<object>();

		public void AddListener(object _listener)
		{
			if (_listener != null && !this.listeners.Contains(_listener))
			{
				this.listeners.Add(_listener);
			}
		}

		public void RemoveListener(object _listener)
		{
			this.listeners.Remove(_listener);
		}

		/// <summary>
		/// Calls the function for each listener of type T, in the order they were added; a
		/// listener added or removed during the call takes effect from the next Notify.
		/// </summary>
		public void Notify<T>(SendNotify<T> _notify)
		{
			foreach (object listener in this.listeners.ToArray())
			{
				if (listener is T)
				{
					_notify((T)listener);
				}
			}
		}

		public void Dispose()
		{
			this.listeners.Clear();
		}
	}
}
