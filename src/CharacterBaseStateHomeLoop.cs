/*
 * Animator state behaviour that runs caller-registered actions when the state is entered and when
 * it is exited; callers subscribe through the two setters, which add to multicast delegates rather
 * than replace them.
 */
using UnityEngine;

namespace Saga
{
	public class CharacterBaseStateHomeLoop : StateMachineBehaviour
	{
		public delegate void StateEnter();
		public delegate void StateExit();
		
		/// <summary>
		/// Starting with an empty lambda keeps the delegates non-null, so added actions simply join
		/// the invocation list.
		/// </summary>
		public StateEnter onStateEnter = () => {};
		public StateExit onStateExit = () => {};
		
		public void SetOnStateEnterAction(StateEnter _action)
		{
			onStateEnter += _action;
		}
		
		public void SetOnStateExitAction(StateExit _action)
		{
			onStateExit += _action;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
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
