using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Logic of one actor in a battle: each wave frame it returns the commands the actor issues.
	/// </summary>
	public abstract class ActorAI
	{
		protected BattleModel battleModel;
		protected string actorId;

		protected ActorAI(BattleModel _battleModel, string _actorId)
		{
			this.battleModel = _battleModel;
			this.actorId = _actorId;
		}

		public abstract List<BattleCommand> RunBattleWaveMain();
	}
}
