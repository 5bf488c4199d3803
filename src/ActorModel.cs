/*
 * Base model that holds the actor's id and a NotifyHandler created in the constructor; Dispose
 * releases the handler and sets it to null, and Init does nothing here.
 */
using System;
using System.Linq.Expressions;

namespace Saga
{
	public class ActorModel : IDisposable
	{
		public string actorId;
		public ActorModel(string _actorId)
		{
			this.actorId = _actorId;
			this.notify = new NotifyHandler();
		}

		public NotifyHandler notify { get; private set; }

		public virtual void Dispose()
		{
			this.notify.Dispose();
			this.notify = null;
		}
		
		virtual public void Init(ActorView _view)
	     {
	     }
	}
}
