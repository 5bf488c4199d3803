/*
 * Hosts the guild role view for one member and relays callbacks from that view back to the popup's
 * owner. Owners register refresh actions and one guild-initialize action. The view receives this
 * popup and calls RefreshMember, InitializeGuild or Hide through it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class GuildRolePopup : Popup
	{
		private Action refreshAction = null;

		private Action initializeGuildAction = null;

		public static GuildRolePopup Show()
		{
			GuildRolePopup popup = Popup.Create(980, 600, _gameObject => _gameObject.AddComponent<GuildRolePopup>()) as GuildRolePopup;

			return popup;
		}

		public void SetContents(GuildMember _member, Transform _uiRoot)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/GuildRole"));
			
			obj.transform.SetParent(contents.transform, false);

			GuildRoleUIView view = obj.GetComponent<GuildRoleUIView>();

			view.Initialize(_member, this, _uiRoot);

			view.SetHideAction(Hide);
		}

		public void AddRefreshAction(Action _action)
		{
			// Actions accumulate, so each registration adds one more call to RefreshMember.
			refreshAction += _action;
		}

		public void RefreshMember()
		{
			if(refreshAction != null)
			{
				refreshAction();
			}
		}

		public void SetInitializeGuildAction(Action _action)
		{
			// Replaces any earlier action instead of adding to it.
			initializeGuildAction = _action;
		}

		public void InitializeGuild()
		{
			if(initializeGuildAction != null)
			{
				initializeGuildAction();
			}
		}

		/// <summary>
		/// Makes the base close callable from outside; it is also given to the view as its hide
		/// action.
		/// </summary>
		public void Hide()
		{
			base.Hide();
		}
	}
}
