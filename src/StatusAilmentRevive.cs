/*
 * Revive ailment whose Run adds no commands and returns false.
 */
using System.Collections.Generic;

namespace Saga
{
	public class StatusAilmentRevive : Ailment
	{
		public StatusAilmentRevive (CharacterBaseModel _m, SkillConst.StatusAliment _id) : base(_m, _id)
		{}

		public override bool Run(List<BattleCommand> _commands)
		{
			return false;
		}
	}
}
