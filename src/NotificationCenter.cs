using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Saga
{
	/// <summary>
	/// Marks a method that NotificationCenter.AddAllObserver registers under its own name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class GlobalNotificationAttribute : Attribute
	{
	}

	/// <summary>
	/// Global notifications by name: an observer's method of that name is called with the posted
	/// arguments.
	/// </summary>
	public class NotificationCenter : Singleton<NotificationCenter>
	{
		private readonly Dictionary<string, List<object>> observers = new Dictionary<string, List<object>>();

		/// <summary>Registers each [GlobalNotification] method of the object under its name.</summary>
		public void AddAllObserver(object _observer)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (MethodInfo method in _observer.GetType().GetMethods(flags))
			{
				if (method.IsDefined(typeof(GlobalNotificationAttribute), true))
				{
					this.AddObserver(_observer, method.Name);
				}
			}
		}

		public void AddObserver(object _observer, string _name)
		{
			List<object> list;
			if (!this.observers.TryGetValue(_name, out list))
			{
				list = new List<object>();
				this.observers[_name] = list;
			}
			if (!list.Contains(_observer))
			{
				list.Add(_observer);
			}
		}

		public void RemoveAllObserver(object _observer)
		{
			foreach (List<object> list in this.observers.Values)
			{
				list.Remove(_observer);
			}
		}

		public void PostNotification(string _name)
		{
			this.PostNotification(_name, null);
		}

		/// <summary>
		/// Calls the named method of each observer. An object[] argument is spread over the
		/// method's parameters, any other value is its one argument; parameters left over take
		/// their default values.
		/// </summary>
		public void PostNotification(string _name, object _argument)
		{
			List<object> list;
			if (!this.observers.TryGetValue(_name, out list))
			{
				return;
			}
			object[] given = _argument == null ? new object[0] : (_argument as object[] ?? new object[] { _argument });
			foreach (object observer in list.ToArray())
			{
				MethodInfo method = observer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == _name && m.GetParameters().Length >= given.Length);
				if (method == null)
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = new object[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					args[i] = i < given.Length ? given[i] : (parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null);
				}
				try
				{
					method.Invoke(observer, args);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}
}

namespace Saga.Notification
{
	/// <summary>
	/// The same mark under the notification namespace.
	/// </summary>
	public class GlobalNotificationAttribute : Saga.GlobalNotificationAttribute
	{
	}
}
