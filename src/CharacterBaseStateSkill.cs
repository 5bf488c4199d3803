/*
 * Animator state behaviour whose onStateEnter delegate is invoked from OnStateUpdate, so actions
 * added through SetOnStateUpdateAction run on every update of the state, while onStateExit actions
 * run once on exit.
 */
using UnityEngine;

namespace Saga
{
	public class CharacterBaseStateSkill : StateMachineBehaviour
	{
		public delegate void StateEnter();
		public delegate void StateExit();
		
		public StateEnter onStateEnter = () => {};
		public StateExit onStateExit = () => {};
		
		/// <summary>
		/// Adding the same action twice makes it run twice per update.
		/// </summary>
		public void SetOnStateUpdateAction(StateEnter _action)
		{
			onStateEnter += _action;
		}
		
		public void SetOnStateExitAction(StateExit _action)
		{
			onStateExit += _action;
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
			if (onStateEnter != null)
			{
				onStateEnter();
			}
		}
		
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
			if (onStateExit != null)
			{
				onStateExit();
			}
		}
	}
}
