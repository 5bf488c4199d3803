using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// Asks a new player for a name during the tutorial story and sends it (202). The popup stays
	/// open until the server accepts a name; then the callback runs and the popup closes.
	/// </summary>
	public class TutorialDecideNamePopup : Popup
	{
		private InputField inputName;
		private Action decidedCallback;
		private SessionBase.EventHandler packetDispatchHandler;
		private bool isDecided;

		/// <summary>
		/// Opens the popup under _parent; _decided runs once a name is accepted.
		/// </summary>
		public static TutorialDecideNamePopup Show(Transform _parent, Action _decided)
		{
			TutorialDecideNamePopup popup = Popup.Create(640, 400, _gameObject => {
				return _gameObject.AddComponent<TutorialDecideNamePopup>();
			}) as TutorialDecideNamePopup;
			popup.transform.SetParent(_parent, false);
			popup.SetContents(_decided);
			return popup;
		}

		private void SetContents(Action _decided)
		{
			this.decidedCallback = _decided;

			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/TutorialDecideName"));
			obj.transform.SetParent(this.contents.transform, false);

			this.inputName = obj.transform.Find("InputName").GetComponent<InputField>();
			this.inputName.characterLimit = PlayerConst.CHARACTER_NAME_MAX;
			this.inputName.text = GameManager.GetPlayer().name;
			obj.transform.Find("ButtonOK").GetComponent<Button>().onClick.AddListener(this.Decide);

			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
		}

		/// <summary>
		/// Sends the entered name after the same checks as the profile's name change.
		/// </summary>
		public void Decide()
		{
			SoundPlayer.Instance.PlayButtonOK();
			string playerName = this.inputName.text;
			if (!Utility.CheckCharacters(playerName, PlayerConst.CHARACTER_NAME_MAX))
			{
				MessageBox.Show(string.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), PlayerConst.CHARACTER_NAME_MAX));
				return;
			}
			if (string.IsNullOrEmpty(playerName))
			{
				MessageBox.Show(I18n.Instance.t("error_space_only", "error"));
				return;
			}

			LoadingManager.Instance.ShowLoading(1f);
			Network.Instance.GameServer.Send2(PacketMessage.Create(202, new Dictionary<string, object>
			{
				{ "name", playerName },
			}, 30));
		}

		[PacketDispatch(202)]
		public PacketResult ReceiveChangePlayerName(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			switch (_msg.StateCode)
			{
			case MessageState.OK:
			case MessageState.ERROR_ALERADY_USING_NAME: // 同じ名前のままでも決定とする
				this.isDecided = true;
				break;
			case MessageState.NG_CHARACTER_LIMIT_NAME:
				MessageBox.Show(string.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), PlayerConst.CHARACTER_NAME_MAX));
				break;
			case MessageState.NG_CONTAIN_NGWORDS:
				MessageBox.Show(I18n.Instance.t("error_ng_word", "error"));
				break;
			case MessageState.INVALID_CHAR:
				MessageBox.Show(I18n.Instance.t("error_invalid_character", "error"));
				break;
			case MessageState.SPACE_ONLY:
				MessageBox.Show(I18n.Instance.t("error_space_only", "error"));
				break;
			default:
				MessageBox.Show(string.Format(I18n.Instance.t("update_error"), _msg.StateCode));
				break;
			}

			if (this.isDecided)
			{
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				if (this.decidedCallback != null)
				{
					this.decidedCallback();
				}
				base.Hide();
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// The mask, close button and back key do not close it: a name must be decided.
		/// </summary>
		protected override void Hide()
		{
		}
	}
}
