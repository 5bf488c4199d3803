/*
 * Base view component whose NotifyHandler is created in Init rather than at construction, so it
 * stays null until Init runs; the pause and color hooks are left empty for subclasses to fill.
 */
using UnityEngine;

namespace Saga
{
	public class ActorView : MonoBehaviour
	{
		public delegate void ViewEventDelegate();

		public NotifyHandler notify { get; private set; }

		/// <summary>
		/// The null check makes a repeated call, or a call before Init, do nothing.
		/// </summary>
		public virtual void Dispose(bool _isSpawn=false)
		{
			if ( notify != null )
			{
				notify.Dispose();
				notify = null;
			}
		}

		public virtual void Init(ActorModel _model, ActorController _contoller)
		{
			notify = new NotifyHandler();
		}

		public virtual void SetPauseColor( int _state )
		{
		}
			
		public virtual void SetResumeColor( int _state )
		{	
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnResume()
		{
		}
	}
}
