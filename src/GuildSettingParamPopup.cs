/*
 * Hosts a view for editing one guild setting value of the given TYPE. SetContents instantiates the
 * view and wires its hide action to close this popup. It then hands the view the callback that
 * receives the chosen int and string, the starting number, and whether a none option is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class GuildSettingParamPopup : Popup
	{
		public static GuildSettingParamPopup Show(float _width = 900, float _height = 300)
		{
			GuildSettingParamPopup popup = Popup.Create(_width, _height, _gameObject => _gameObject.AddComponent<GuildSettingParamPopup>()) as GuildSettingParamPopup;
			
			return popup;
		}

		public void SetContents(GuildSettingParamUIView.TYPE _type, UnityEngine.Events.UnityAction<int, string> _action, int _num, bool _showNone = false)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/GuildSettingParam"));
			
			obj.transform.SetParent(contents.transform, false);

			GuildSettingParamUIView view = obj.GetComponent<GuildSettingParamUIView>();

			view.SetHideAction(() =>
			{
				Hide();
			});

			view.Initilize(_type, _action, _num, _showNone);
		}
	}
}
