using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One queued battle step: the actor it is for, the name of the [CommandMethod] to run on that
	/// actor's model and the arguments in the method's parameter order.
	/// </summary>
	public class BattleCommand
	{
		public string actorId;
		public string method;
		public List<object> param;

		public BattleCommand(string _actorId, string _method, List<object> _param)
		{
			this.actorId = _actorId;
			this.method = _method;
			this.param = _param;
		}
	}
}
