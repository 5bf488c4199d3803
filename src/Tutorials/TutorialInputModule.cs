using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga.Tutorials
{
	/// <summary>
	/// Input module of the tutorial. It replaces the pointer input modules of the event system while
	/// the tutorial runs, and can hold back all input (BlockInput) or let it reach only one target
	/// (SetRestrictTarget) while a step waits for the player.
	/// </summary>
	public class TutorialInputModule : StandaloneInputModule
	{
		/// <summary>
		/// Which input on the restriction target counts. None: any.
		/// </summary>
		public enum RestrictType
		{
			None,
		}

		private bool isBlocked = false;

		private GameObject restrictTarget = null;
		private RestrictType restrictType = RestrictType.None;
		private System.Action onTargetInput = null;

		/// <summary>
		/// Holds back all input while _isBlock is true.
		/// </summary>
		public void BlockInput(bool _isBlock)
		{
			this.isBlocked = _isBlock;
		}

		/// <summary>
		/// Lets input reach only _target (and its children); _onTargetInput is called once when the
		/// target takes it. A null target lifts the restriction.
		/// </summary>
		public void SetRestrictTarget(GameObject _target, RestrictType _type, System.Action _onTargetInput)
		{
			this.restrictTarget = _target;
			this.restrictType = _type;
			this.onTargetInput = _onTargetInput;
		}

		private bool IsRestricted
		{
			get { return this.restrictTarget != null; }
		}

		/// <summary>
		/// Whether input may reach the object: anything when not restricted, else only the target
		/// and its children.
		/// </summary>
		private bool IsAllowed(GameObject _object)
		{
			if (!this.IsRestricted)
			{
				return true;
			}
			for (Transform t = _object == null ? null : _object.transform; t != null; t = t.parent)
			{
				if (t.gameObject == this.restrictTarget)
				{
					return true;
				}
			}
			return false;
		}

		public override void Process()
		{
			if (this.isBlocked)
			{
				return;
			}

			// A selection outside the restriction target is dropped, so it takes no submit or move
			// events; a selection of the target counts as the input the restriction waits for.
			GameObject selected = this.eventSystem == null ? null : this.eventSystem.currentSelectedGameObject;
			if (selected != null && this.IsRestricted)
			{
				if (!this.IsAllowed(selected))
				{
					this.eventSystem.SetSelectedGameObject(null);
				}
				else if (this.onTargetInput != null)
				{
					System.Action callback = this.onTargetInput;
					this.onTargetInput = null;
					callback();
				}
			}

			base.Process();
		}
	}
}
