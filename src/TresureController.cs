/*
 * Connects a treasure actor model to its TresureView and listens for the box's fade events. When
 * the fade starts it posts the box position and hides the view, and when the fade ends it posts
 * the actor id for removal. TresureBoxEffectEnd opens the box just as a tap would.
 */
using UnityEngine;

namespace Saga
{
	public class TresureController : ActorController, NotifyHandler.INotifyListener, TresureChildView.IAnimationListener
	{
		public ActorModel model;
		public TresureView view;
		
		public override string ActorId { get { return model.actorId; } }
		public override Vector3 Position { get { return view.transform.position; } }
		
		public override void Init( ActorModel _model, ActorView _view )
		{
			model = _model;
			// Throws InvalidCastException if the view is not a TresureView.
			view = (TresureView)_view;
		}
		
		public override void Dispose()
		{
			model = null;
			view = null;
		}

		public override bool IsEnable()
		{
			return true;
		}
		
		public void TresureBoxEffectEnd()
		{
			// Opens the box only if the child is in its Wait state.
			view.childView.OnMouseDown();
		}

		public void NotifyFadeStart()
		{
			// The position is read before SetDisable deactivates the view.
			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyShowTresureItem", new object[]{ view.transform.position });
			view.SetDisable();
		}
		
		public void NotifyFadeEnd()
		{
			object[] datas = new object[]{ model.actorId };
			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyTresureRemove", datas);
		}
	}
}
