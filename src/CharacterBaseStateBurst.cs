using UnityEngine;
using System;

namespace Saga
{
	public class CharacterBaseStateBurst : StateMachineBehaviour
	{
		private bool isSetTrigger;

		/// <summary>
		/// Clips whose name contains "burst" count as already triggered, so only other clips fire
		/// onAttack. The flag is reset to false on each entry before this check, so every entry
		/// starts fresh.
		/// </summary>
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
		{
			string animationName = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
			isSetTrigger = false;
			
			if (animationName.Contains("burst"))
			{
				isSetTrigger = true;
			}
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Fires onAttack once, when 30% of the state has played.
			if (isSetTrigger == false && stateInfo.normalizedTime >= 0.3f)
			{
				isSetTrigger = true;
				animator.SetTrigger("onAttack");
			}
		}
	}
}
