/*
 * Controller for a skill actor that reads its id from the model and its position from the view's
 * transform, so Init must run before either property is read.
 */
using System;
using UnityEngine;

namespace Saga
{
	public class SkillActorController : ActorController
	{
		public ActorModel model; 
		
		public SkillActorView view;
		
		public SkillActorController () : base()
		{
		}
		
		public override string ActorId
		{
			get { return this.model.actorId;	}
		}

		public override Vector3 Position
		{
			get { return this.view.transform.position; }
		}

		//---------------------
		// 初期化
		//---------------------
		public override void Init (ActorModel _model, ActorView _view)
		{
			this.model = (ActorModel)_model;
			this.view = (SkillActorView)_view;
		}
		
		//---------------------
		// 破棄
		//---------------------
		public override void Dispose()
		{
			// Destroy receives the view component, and both references are then cleared, so
			// reading ActorId or Position after Dispose throws.
			UnityEngine.Object.Destroy (view);
			this.model = null;
			this.view = null;
		}
		
		public override bool IsEnable()
		{
			return true;
		}

		public void SetPosition(Vector3 _pos)
		{
			this.view.transform.position = _pos;
		}
	}
}
