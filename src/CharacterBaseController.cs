/*
 * Controller that dispatches named commands to a character model by reflection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	public class CharacterBaseController : ActorController
	{
		private Dictionary<string, MethodInfo> methodInfoList;

		public CharacterBaseModel model;
		public CharacterBaseView view;

		override public string ActorId
		{
			get { return model.actorId;}
		}
		override public Vector3 Position
		{
			get{return view.Root.transform.position;}
		}

		override public void Init(ActorModel _model, ActorView _view)
		{
			model = _model as CharacterBaseModel;
			view = _view as CharacterBaseView;
			
			// Collects the public methods of the model's runtime type that carry CommandMethod,
			// keyed by name. The names must be unique, because Dictionary.Add throws on a repeated
			// key such as two overloads.
			methodInfoList = new Dictionary<string, MethodInfo>();
			Type modelType = model.GetType();
			MethodInfo[] methods = modelType.GetMethods();
			for ( int i = 0;i < methods.Length;++i )
			{
				if ( Attribute.IsDefined( methods[i], typeof( CommandMethod ) ) )
				{
					methodInfoList.Add( methods[i].Name, methods[i] );
				}
			}
		}

		override public void Dispose()
		{
			model = null;
			view = null;
		}
		
		override public bool IsEnable()
		{
			return !model.IsDefeat();
		}

		override public void ExecuteCommand(string _method, List<object> _param)
		{
			// A defeated character ignores every command except ChangePhaseRevive.
			if ( !IsEnable() && !"ChangePhaseRevive".Equals( _method ) )
			{
				return;
			}
			object[] param = new object[_param.Count];
			int i = 0;
			for ( int ix = 0;ix < _param.Count;++ix )
			{
				param[i] = _param[ix];
				i++;
			}
			MethodInfo methodInfo = null;
			// Unknown command names are ignored.
			if ( !methodInfoList.TryGetValue( _method, out methodInfo ) )
			{
				return;
			}
			// Any exception from the call, including a mismatch between the parameters and the
			// method's signature, is caught and dropped.
			try
			{
				methodInfo.Invoke( model, param );
			}
			catch ( Exception )
			{
			}
		}
	}
}
