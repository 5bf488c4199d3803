/*
 * Drives the treasure box's animated child. Awake gives each box a random animation speed, a tap
 * while the box is in its Wait state triggers opening, and the fade start and end calls are passed
 * on to IAnimationListener listeners through notify.
 */
using UnityEngine;
using System;

namespace Saga
{
	public class TresureChildView : ActorView
	{
		[HideInInspector]
		public Animator animator;
		
		public interface IAnimationListener : NotifyHandler.INotifyListener
		{
			void NotifyFadeStart();
			void NotifyFadeEnd();
		}
		
		
		/// <summary>
		/// Hashes of full state paths, compared against fullPathHash.
		/// </summary>
		public static int APPEAR_STATE	 = Animator.StringToHash("Base Layer.Appear");
		public static int WAIT_STATE 	 = Animator.StringToHash("Base Layer.Wait");
		public static int OPEN_STATE 	 = Animator.StringToHash("Base Layer.Open");
		
		private void Awake()
		{
			animator = GetComponent<Animator>();
			// With speeds from 0.9 to 1.5, several boxes play out of step.
			animator.speed = UnityEngine.Random.Range(0.9f, 1.5f);
		}
		
		public void OnMouseDown()
		{
			// Taps during Appear or Open are ignored.
			if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == WAIT_STATE)
			{
				animator.SetTrigger("OnOpen");
			}
		}
		
		public void TouchUp(ref RaycastHit hit)
		{
			
		}
		
		public void OnFadeStart()
		{
			notify.Notify<IAnimationListener>( _listener => _listener.NotifyFadeStart() );
		}
		
		public void OnFadeEnd()
		{
			notify.Notify<IAnimationListener>( _listener => _listener.NotifyFadeEnd() );
		}
	}
}
