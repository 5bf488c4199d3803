/*
 * Animator state behaviour that sets the onWinEnd trigger once per visit, after normalizedTime
 * passes 1.0, meaning the clip has played beyond one full length; OnStateEnter clears the one-shot
 * flag.
 */
using UnityEngine;

namespace Saga
{
	public class CharacterBaseStateDamage : StateMachineBehaviour
	{
		private bool isSetTrigger;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
			isSetTrigger = false;
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (isSetTrigger == false && stateInfo.normalizedTime > 1.0f)
			{
				isSetTrigger = true;
				animator.SetTrigger("onWinEnd");
			}
		}
	}
}
