/*
 * Base controller with do-nothing defaults: no id, the zero position, never enabled, and commands
 * ignored; subclasses override these.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	public class ActorController : IDisposable
	{
		virtual public void Dispose()
		{
		}
		virtual public void Init(ActorModel _model, ActorView _view)
		{
		}
		virtual public string ActorId
		{
			get { return string.Empty;}
		}
		virtual public Vector3 Position
		{
			get{return Vector3.zero;}
		}
		virtual public bool IsEnable()
		{
			return false;
		}
		virtual public void ExecuteCommand(string method, List<object> _param)
		{
		}
	}

	/// <summary>
	/// Marks the model methods that CharacterBaseController gathers by name in Init and calls from
	/// ExecuteCommand.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
	public class CommandMethod : Attribute {}
}
