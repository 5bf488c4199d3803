/*
 * Shows one row of a guild's role list for the member picked in GuildRoleUIView: how many players
 * hold the role against its cap, plus the give, change-master and remove buttons the local player
 * may use on that member. Each button opens one or two confirmation popups. On OK, a coroutine
 * sends the guild request and waits on guild.waiting frame by frame. If guild.state is 1 it
 * reloads guild data and has the owning GuildRoleUIView refresh; any other state shows the error
 * code. Initialize must run before UpdateMember or any button handler, because it sets guild and
 * roleData, which they all read.
 */
namespace Saga
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using UnityEngine.UI;
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class GuildRoleListUIView : UIBehaviour
	{
		[SerializeField] private GuildRoleUIView roleUIView;
		[SerializeField] private Image imageBase;
		[SerializeField] private GuildRole guildRole;
		[SerializeField] private Text textNum;
		[SerializeField] private Text textDetail;
		[SerializeField] private GameObject goButtonGive;
		[SerializeField] private GameObject goButtonChange;
		[SerializeField] private GameObject goButtonRemove;
	
		private Guild.RoleData roleData;
		private GuildMember member;
		private Guild guild;

		/// <summary>
		/// Rich-text colour that marks the holder count once the role is full.
		/// </summary>
		protected const string COLOR_MAX_MEMBER = "#FF0000";

		/// <summary>
		/// Caches the guild and the role row's data and colours the role badge, then lays out the
		/// row for the given member.
		/// </summary>
		public void Initialize(Guild.RoleData _roleData, GuildMember _member)
		{
			guild = GameManager.GetGuild();
			roleData = _roleData;
			if (guildRole != null) guildRole.Initialize(roleData.role);
			UpdateMember(_member);
		}

		public void UpdateMember(GuildMember _member)
		{
			member = _member;
			string numString = roleData.num.ToString();
			// Full means the count equals the cap exactly: num 3 with max 3 turns the count red,
			// greys the row and later hides Give; num 2 with max 3 leaves all three normal.
			bool isMax = roleData.num == roleData.max;
			if(isMax) numString = "<color=" + COLOR_MAX_MEMBER + ">" + numString + "</color>";
			// Result reads as the localised label followed by e.g. "2/3", with the numerator
			// wrapped in a colour tag when full.
			textNum.text = I18n.Instance.t("player_num", "guild") + numString + "/" + roleData.max;
			textDetail.text = roleData.detail;

			imageBase.color = isMax ? new Color(0.5f, 0.5f, 0.5f) : new Color(1f, 1f, 1f);

			bool activeGive = false;
			bool activeChange = false;
			bool activeRemove = false;

			// On the local player's own row, all three flags stay false, so no buttons show.
			if (member.playerId != GameManager.GetPlayer().playerId)
			{
				// The master row offers only Change (hand over mastership), and only to a local
				// player who is master.
				if (roleData.role == GuildConst.ROLE.MASTER)
				{
					activeChange = guild.playerRole == GuildConst.ROLE.MASTER;
				}
				else
				{
					// A master may manage every other role. A sub-master may do so only when
					// neither the target member nor this row's role is sub-master. For example, a
					// sub-master can't appoint anyone to sub-master or touch another sub-master.
					if (guild.playerRole == GuildConst.ROLE.MASTER || (guild.playerRole == GuildConst.ROLE.SUB_MASTER && 
						member.role != GuildConst.ROLE.SUB_MASTER && roleData.role != GuildConst.ROLE.SUB_MASTER))
					{
						// Remove shows when the member already holds this row's role, and Give
						// only when they don't and a slot is free, so the two never show together.
						activeRemove = member.role == roleData.role;
						activeGive = !isMax && !activeRemove;
					}
				}
			}

			goButtonChange.SetActive(activeChange);
			goButtonRemove.SetActive(activeRemove);
			goButtonGive.SetActive(activeGive);
		}

		public void OnGive()
		{
			SoundPlayer.Instance.PlayButtonOK();

			// The popup is re-parented under the shared uiRoot with worldPositionStays false, so
			// it keeps its local layout.
			var popup = GuildConfirmChangeRolePopup.Show(650f, 400f);
			popup.SetContents(member.name, roleData.role);
			popup.SetOnOKAction(()=>{
				StartCoroutine(GiveCoroutine());
			});
			popup.transform.SetParent(roleUIView.uiRoot, false);
		}

		/// <summary>
		/// Sends GiveRole, then polls until the request finishes. A state of 1 is treated as
		/// success and triggers a second request and wait for fresh guild data. Only after that,
		/// RefreshMember re-reads this member from it. The loading overlay is hidden on both the
		/// success and error paths.
		/// </summary>
		private IEnumerator GiveCoroutine()
		{
			LoadingManager.Instance.ShowLoading(1f);

			guild.GiveRole(member.playerId, roleData.role);
			while (guild.waiting)
			{
				yield return null;
			}
			if (guild.state == 1)
			{
				guild.UpdateData();
				while (guild.waiting)
				{
					yield return null;
				}

				roleUIView.RefreshMember();

				var popup = RecommendPopup.Show(600f, 350f);
				popup.SetContents(RecommendPopup.Type.GUILD_APPOINTMENT_ROLE, null);
				popup.SetTransformParent(roleUIView.uiRoot);
			}
			else
			{
				MessageBox.Show("Error Code : " + guild.state);
			}

			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Changing the master needs two confirmations in a row: the role confirmation, then an
		/// "are you sure" popup, whose OK starts the request.
		/// </summary>
		public void OnChange()
		{
			SoundPlayer.Instance.PlayButtonOK();

			var popup = GuildConfirmChangeRolePopup.Show(650f, 400f);
			popup.SetContents(member.name, roleData.role);
			popup.SetOnOKAction(()=>{
				var recommend = RecommendPopup.Show(600f, 350f);
				recommend.SetContents(RecommendPopup.Type.ARE_YOU_SURE, null);
				recommend.SetTransformParent(roleUIView.uiRoot);
				recommend.SetOnOKAction(()=>{
					StartCoroutine(ChangeCoroutine());
				});
			});
			popup.transform.SetParent(roleUIView.uiRoot, false);
		}

		private IEnumerator ChangeCoroutine()
		{
			LoadingManager.Instance.ShowLoading(1f);

			guild.ChangeMaster(member.playerId);
			while (guild.waiting)
			{
				yield return null;
			}
			if (guild.state == 1)
			{
				guild.UpdateData();
				while (guild.waiting)
				{
					yield return null;
				}
				// After a master change, the whole popup is re-initialised through InitializeGuild
				// instead of the per-member RefreshMember.
				roleUIView.InitializeGuild();

				var popup = RecommendPopup.Show(600f, 350f);
				popup.SetContents(RecommendPopup.Type.GUILD_CHANGE_ROLE, null);
				popup.SetTransformParent(roleUIView.uiRoot);

				// Closing the success notice also closes the member's role view via its hide
				// action.
				popup.SetOnOKAction(()=>{
					roleUIView.Hide();
				});
			}
			else
			{
				MessageBox.Show("Error Code : " + guild.state);
			}

			LoadingManager.Instance.HideLoading();
		}

		public void OnRemove()
		{
			SoundPlayer.Instance.PlayButtonOK();

			var popup = RecommendPopup.Show(600f, 350f);
			// The member's name goes to the confirmation text under the "name" key.
			Dictionary<string, object> dict = new Dictionary<string, object>(){
				{"name", member.name}
			};
			popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_REMOVE_ROLE, dict);
			popup.SetTransformParent(roleUIView.uiRoot);
			popup.SetOnOKAction(()=>{
				StartCoroutine(RemoveCoroutine());
			});
		}

		private IEnumerator RemoveCoroutine()
		{
			LoadingManager.Instance.ShowLoading(1f);

			// Removing a role is done by giving the member the MEMBER role; the success path
			// mirrors GiveCoroutine.
			guild.GiveRole(member.playerId, GuildConst.ROLE.MEMBER);
			while (guild.waiting)
			{
				yield return null;
			}
			if (guild.state == 1)
			{
				guild.UpdateData();
				while (guild.waiting)
				{
					yield return null;
				}

				roleUIView.RefreshMember();

				var popup = RecommendPopup.Show(600f, 350f);
				popup.SetContents(RecommendPopup.Type.GUILD_REMOVE_ROLE, null);
				popup.SetTransformParent(roleUIView.uiRoot);
			}
			else
			{
				MessageBox.Show("Error Code : " + guild.state);
			}

			LoadingManager.Instance.HideLoading();
		}
	}
}
