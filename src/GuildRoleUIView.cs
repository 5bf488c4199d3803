/*
 * Shows the details of one guild member inside a GuildRolePopup: avatar, name, total power, 3-day
 * experience, level and role. It also builds one GuildRoleListUIView row per guild role other than
 * MEMBER. The rows call back into RefreshMember, InitializeGuild and Hide, and parent their popups
 * under uiRoot. Expelling the member is handled here too: it leaves the guild, re-initialises
 * guild data, then closes through the action set by SetHideAction. Initialize must be called
 * first, since it supplies the popup, uiRoot and guild that every other method uses.
 */
namespace Saga
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using UnityEngine.UI;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class GuildRoleUIView : UIBehaviour
	{
		[SerializeField] private Transform trnIcon;
		[SerializeField] private GuildRole role;
		[SerializeField] private Text txtName;
		[SerializeField] private Text txtTotalPower;
		[SerializeField] private Text txtExp;
		[SerializeField] private Text txtLevel;
		[SerializeField] private GameObject goButtonRemove;
		[SerializeField] private GuildRoleListUIView roleListBase;
		[SerializeField] private Transform trnRoles;

		/// <summary>
		/// The member currently shown; RefreshMember looks this member up again by playerId.
		/// </summary>
		public GuildMember data;

		private List<GuildRoleListUIView> roleViews = new List<GuildRoleListUIView>();

		private GuildRolePopup popup;
		private Guild guild;
		private UnityAction hideAction;
		/// <summary>
		/// Shared parent for every popup opened by this view and its role rows.
		/// </summary>
		public Transform uiRoot;

		public void Initialize(GuildMember _data, GuildRolePopup _popup, Transform _uiRoot)
		{
			popup = _popup;
			uiRoot = _uiRoot;

			guild = GameManager.GetGuild();
			UpdateData(_data);
		}

		public void UpdateData(GuildMember _data)
		{
			data = _data;

			// A new avatar icon is created and parented under trnIcon on every call.
			AvatarIcon icon = AvatarHelper.CreateIcon(data.iconId, data.iconFrameId);
			icon.transform.SetParent(trnIcon, false);

			if (txtName != null)
			{
				txtName.text = data.name;
			}
			if (txtTotalPower != null)
			{
				txtTotalPower.text = data.totalPower.ToString();
			}
			if (txtExp != null)
			{
				txtExp.text = data.accExp3Days.ToString();
			}
			if (txtLevel != null)
			{
				txtLevel.text = string.Format(I18n.Instance.t("lv_with_param"), data.level);
			}
			if(role != null) role.Initialize(data.role);


			// A master may expel anyone but the master, and a sub-master only ordinary roles. For
			// any other local role, the button keeps whatever state it already had.
			if (guild.playerRole == GuildConst.ROLE.MASTER)
			{
				goButtonRemove.SetActive(data.role != GuildConst.ROLE.MASTER);
			}
			else if (guild.playerRole == GuildConst.ROLE.SUB_MASTER)
			{
				goButtonRemove.SetActive(data.role != GuildConst.ROLE.MASTER && data.role != GuildConst.ROLE.SUB_MASTER);
			}

			// Rows are built once, on the first call; later calls only push the new member data
			// into the existing rows.
			if (roleViews.Count == 0)
			{
				InitializeRoleList(data);
			}
			else
			{
				UpdateRoleList(data);
			}
		}

		private void InitializeRoleList(GuildMember _data)
		{
			// MEMBER gets no row because it is the role RemoveCoroutine in the row view falls back
			// to.
			foreach (var roleData in guild.playerGuild.roleList)
			{
				if(roleData.role == GuildConst.ROLE.MEMBER)continue;
				GuildRoleListUIView view = Instantiate(roleListBase);
				view.Initialize(roleData, _data);
				view.transform.SetParent(trnRoles, false);
				roleViews.Add(view);
			}
			// roleListBase is only a template to clone. It is hidden after the clones are made, so
			// they start active while the template itself never shows.
			roleListBase.gameObject.SetActive(false);
		}

		private void UpdateRoleList(GuildMember _data)
		{
			for (int i = 0; i < roleViews.Count; i++)
			{
				roleViews[i].UpdateMember(_data);
			}
		}


		/// <summary>
		/// Rebuilds from the latest guild data, so it must run after guild.UpdateData has finished,
		/// as the row coroutines do.
		/// </summary>
		public void RefreshMember()
		{
			GuildMember member = guild.playerGuild.GetMember(data.playerId);
			UpdateData(member);
			popup.RefreshMember();
		}

		public void InitializeGuild()
		{
			popup.InitializeGuild();
		}


		public void SetHideAction(UnityAction _action)
		{
			hideAction = _action;
		}

		public void OnRemoveMember()
		{
			SoundPlayer.Instance.PlayButtonOK();

			var popup = RecommendPopup.Show(600f, 350f);
			popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_REMOVE_MEMBER, null);
			popup.SetTransformParent(uiRoot);
			popup.SetOnOKAction(()=>{
				StartCoroutine(RemoveCoroutine());
			});
		}

		/// <summary>
		/// Sends LeaveGuild for the shown member, then waits for a full guild re-initialise. After
		/// that it refreshes the popup, shows the removal notice and hides the loading overlay, and
		/// finally closes this view through the hide action.
		/// </summary>
		private IEnumerator RemoveCoroutine()
		{
			LoadingManager.Instance.ShowLoading(1f);

			guild.LeaveGuild(data.playerId);
			while (guild.waiting)
			{
				yield return null;
			}
			guild.Initialize();
			while (guild.waiting)
			{
				yield return null;
			}
			this.popup.RefreshMember();
			var popup = RecommendPopup.Show(600f, 350f);
			popup.SetContents(RecommendPopup.Type.GUILD_REMOVE_MEMBER, null);
			popup.SetTransformParent(uiRoot);
			LoadingManager.Instance.HideLoading();

			Hide();
		}

		/// <summary>
		/// Does nothing until SetHideAction has supplied an action.
		/// </summary>
		public void Hide()
		{
			if (hideAction != null) hideAction();
		}
	}
}
