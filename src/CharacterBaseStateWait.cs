/*
 * Animator state behaviour that runs every action added through SetOnStateEnterWaitAction when the
 * state is entered; exiting does nothing.
 */
using UnityEngine;

namespace Saga
{
	public class CharacterBaseStateWait : StateMachineBehaviour
	{
		public delegate void StateEnterWait();
		
		public StateEnterWait onStateEnterWait = () => {};
		
		/// <summary>
		/// Actions accumulate with +=, and no removal method exists here.
		/// </summary>
		public void SetOnStateEnterWaitAction(StateEnterWait _action)
		{
			onStateEnterWait += _action;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
			if (onStateEnterWait != null)
			{
				onStateEnterWait();
			}
		}
		
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
		}
	}
}
