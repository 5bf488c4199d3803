/*
 * Plays the home UI intro. StartAnimation picks the long or short version, disables the event
 * system and stores a callback. OnEndAnimation waits one frame, passes control from the main
 * animator to the child animators and runs that callback. SetActiveEventSystem restores input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public class HomeUIAnimationController : MonoBehaviour
	{
		[SerializeField] private Animator homeUIAnimator = null;
		[SerializeField] private List<Animator> childrenAnimators = new List<Animator>();
		[SerializeField] private GameObject eventSystem = null;
		public bool isLongAnimation { get; private set; }

		/// <summary>
		/// Consumed by the next StartAnimation, which resets it, so only one entry per setting
		/// plays the long In.
		/// </summary>
		public static bool FromStartScene = false;

		private Action OnEndAction;

		public void StartAnimation(Action _onEnd = null)
		{
			OnEndAction = _onEnd;
			if (FromStartScene)
			{
				homeUIAnimator.SetTrigger("In");
				FromStartScene = false;
				isLongAnimation = true;
			}
			else
			{
				homeUIAnimator.SetTrigger("FastIn");
				isLongAnimation = false;
			}

			eventSystem.SetActive(false);
		}

		public void WaitState()
		{
			homeUIAnimator.SetTrigger("Wait");
		}

		public void SetActiveEventSystem()
		{
			eventSystem.SetActive(true);
		}

		public void OnEndAnimation()
		{
			StartCoroutine(WaitActionForNextFrame(() =>
			{
				homeUIAnimator.enabled = false;

				for (int i = 0; i < childrenAnimators.Count; i++)
				{
					childrenAnimators[i].enabled = true;
				}

				if (OnEndAction != null)
					OnEndAction();
			}));
		}

		private IEnumerator WaitActionForNextFrame(Action _callback)
		{
			yield return null;

			if (_callback != null)
				_callback();
		}

		public void StartChatLineAnimation()
		{
			if( ChatRoot.Instance.ChatWindow != null )
			{
				ChatRoot.Instance.ChatWindow.SetVisibleWithAnimation( true );
			}
		}
	}
}
