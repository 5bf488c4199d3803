using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	/// <summary>
	/// Picker for one guild setting (activity, chat, play time or join rule). Each value gets a
	/// button labelled like the guild screens label it; the current value is marked, and a tap hands
	/// the value and its label to the caller, then closes.
	/// </summary>
	public class GuildSettingParamUIView : MonoBehaviour
	{
		/// <summary>The setting that the picker offers.</summary>
		public enum TYPE
		{
			/// <summary>GuildConst.ACTIVITY</summary>
			ACTIVITY,
			/// <summary>GuildConst.CHAT</summary>
			CHAT,
			/// <summary>GuildConst.PLAY_PEAK</summary>
			PLAY_PEAK,
			/// <summary>GuildConst.JOIN_RULE</summary>
			JOIN_RULE,
		}

		/// <summary>Value of the "not specified" choice that a search filter offers.</summary>
		private const int VALUE_NONE = -1;

		/// <summary>Parent of the choice buttons.</summary>
		[SerializeField]
		private Transform content;

		/// <summary>One choice; it is cloned for every value and stays hidden itself.</summary>
		[SerializeField]
		private Button buttonTemplate;

		private UnityAction<int, string> onSelectAction;
		private UnityAction hideAction;

		private List<Button> buttons = new List<Button>();
		private List<int> values = new List<int>();

		/// <summary>The value marked as chosen; VALUE_NONE when nothing is.</summary>
		private int selected;

		/// <summary>
		/// Builds the choices of _type with _num marked. With _showNone a "not specified" choice
		/// (value -1) comes first.
		/// </summary>
		public void Initilize(TYPE _type, UnityAction<int, string> _action, int _num, bool _showNone = false)
		{
			this.onSelectAction = _action;
			this.selected = _num;

			foreach (Button button in this.buttons)
			{
				Destroy(button.gameObject);
			}
			this.buttons.Clear();
			this.values.Clear();
			this.buttonTemplate.gameObject.SetActive(false);

			if (_showNone)
			{
				this.AddChoice(VALUE_NONE, I18n.Instance.t("type_none", "guild"));
			}
			foreach (int value in Enum.GetValues(GetEnumType(_type)))
			{
				this.AddChoice(value, GetLabel(_type, value));
			}
			this.UpdateSelectedFrame();
		}

		public void SetHideAction(UnityAction _action)
		{
			this.hideAction = _action;
		}

		public void OnClose()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			this.Hide();
		}

		/// <summary>
		/// Chooses the value at _index of the shown choices.
		/// </summary>
		public void OnSelect(int _index)
		{
			if (_index < 0 || this.values.Count <= _index)
			{
				return;
			}

			SoundPlayer.Instance.PlayButtonOK();
			this.selected = this.values[_index];
			this.UpdateSelectedFrame();

			if (this.onSelectAction != null)
			{
				this.onSelectAction(this.selected, this.buttons[_index].GetComponentInChildren<Text>().text);
			}
			this.Hide();
		}

		private void Hide()
		{
			if (this.hideAction != null)
			{
				this.hideAction();
			}
		}

		private void AddChoice(int _value, string _label)
		{
			Button button = Instantiate(this.buttonTemplate, this.content, false);
			button.gameObject.SetActive(true);
			button.GetComponentInChildren<Text>().text = _label;

			int index = this.buttons.Count;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => this.OnSelect(index));

			this.buttons.Add(button);
			this.values.Add(_value);
		}

		/// <summary>
		/// A choice is marked by a child named "SelectedFrame", as the chat channel rows mark theirs.
		/// </summary>
		private void UpdateSelectedFrame()
		{
			for (int i = 0; i < this.buttons.Count; i++)
			{
				Transform frame = this.buttons[i].transform.Find("SelectedFrame");
				if (frame != null)
				{
					frame.gameObject.SetActive(this.values[i] == this.selected);
				}
			}
		}

		private static Type GetEnumType(TYPE _type)
		{
			switch (_type)
			{
				case TYPE.ACTIVITY:
					return typeof(GuildConst.ACTIVITY);
				case TYPE.CHAT:
					return typeof(GuildConst.CHAT);
				case TYPE.PLAY_PEAK:
					return typeof(GuildConst.PLAY_PEAK);
				default:
					return typeof(GuildConst.JOIN_RULE);
			}
		}

		/// <summary>
		/// The same keys as the guild screens: the value padded to two digits, e.g. "guild_chat_02".
		/// </summary>
		private static string GetLabel(TYPE _type, int _value)
		{
			string format;
			switch (_type)
			{
				case TYPE.ACTIVITY:
					format = "guild_activity_{0:D2}";
					break;
				case TYPE.CHAT:
					format = "guild_chat_{0:D2}";
					break;
				case TYPE.PLAY_PEAK:
					format = "guild_play_peak_{0:D2}";
					break;
				default:
					format = "guild_join_rule_{0:D2}";
					break;
			}
			return I18n.Instance.t(string.Format(format, _value), "guild");
		}
	}
}
