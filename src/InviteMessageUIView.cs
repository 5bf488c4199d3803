using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// Guild invitation form: the invited player's name and a message to send with the invitation.
	/// OK hands the typed message to the OK action and closes; Cancel only closes.
	/// </summary>
	public class InviteMessageUIView : MonoBehaviour
	{
		[SerializeField]
		private Text textName;

		[SerializeField]
		private InputField inputMessage;

		private Action<string> onOKAction;
		private Action onCancelAction;

		public void Initialize(string _name)
		{
			this.textName.text = _name;
			this.inputMessage.text = string.Empty;
		}

		public void SetOnOKAction(Action<string> _action)
		{
			this.onOKAction = _action;
		}

		/// <summary>
		/// The popup passes its Hide here, so this action is also what closes the form after OK.
		/// </summary>
		public void SetOnCancelAction(Action _action)
		{
			this.onCancelAction = _action;
		}

		public void OnOK()
		{
			SoundPlayer.Instance.PlayButtonOK();
			if (this.onOKAction != null)
			{
				this.onOKAction(this.inputMessage.text);
			}
			this.Close();
		}

		public void OnCancel()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			this.Close();
		}

		private void Close()
		{
			if (this.onCancelAction != null)
			{
				this.onCancelAction();
			}
		}
	}
}
