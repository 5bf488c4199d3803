/*
 * Animator state behaviour that calls every action added through SetOnStateUpdateAction on each
 * update while the state is active, giving subscribers a per-frame hook.
 */
using UnityEngine;

namespace Saga
{
	public class CharacterBaseStateWinLoop : StateMachineBehaviour
	{
		public delegate void StateEnterWinLoop();
		
		public StateEnterWinLoop onStateEnterWinLoop = () => {};

		[HideInInspector]
		public float timer;
		
		public void SetOnStateUpdateAction(StateEnterWinLoop _action)
		{
			onStateEnterWinLoop += _action;
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
			if (onStateEnterWinLoop != null)
			{
				onStateEnterWinLoop();
			}
		}
	}
}
