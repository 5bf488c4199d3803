/*
 * Holds a guild's state parsed from a SimpleJSON node and refreshes it in place on later nodes.
 * UpdateData copies only the fields present in the node. It rebuilds the per-role member index
 * from scratch, and it merges the members array into the existing dictionary: known player ids are
 * updated, new ones are created, and ids missing from the array are removed. SetRoleList then
 * reads the rebuilt role index to fill each role's member count and capacity, so it has to run
 * after the members are merged. Activity logs and cheer marks come in through separate calls, and
 * cheer marks only reach members that are already loaded.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace Saga
{
	public class GuildData
	{
		/// <summary>
		/// After construction, members and roles are never null, because UpdateData assigns them on
		/// both branches.
		/// </summary>
		public GuildData( JSONNode _guildDataNode )
		{
			UpdateData( _guildDataNode );
		}

		public int guildId { get; protected set;}
		public string name { get; protected set; }
		public string intro { get; protected set; }
		public string strategy { get; protected set; }
		public int emblemSkillId { get; protected set; }
		public int emblemEquipmentId { get; protected set; }

		public int level { get; protected set; }
		public int exp { get; protected set; }
		public int nextExp { get; protected set; }
		public int displayExp { get; protected set; }
		public int displayNextExp { get; protected set; }

		public int ranking { get; protected set; }
		public int bestRanking { get; protected set; }
		public bool isAggregatingRanking { get; protected set; }
		public bool isAggregatingBestRanking { get; protected set; }
		public GuildConst.ACTIVITY cfgActivity { get; protected set; }
		public GuildConst.CHAT cfgChat { get; protected set; }
		public GuildConst.PLAY_PEAK cfgPlayPeak { get; protected set; }
		public GuildConst.JOIN_RULE cfgJoinRule { get; protected set; }
		public int cntMembers { get; protected set; }
		public int maxMembers { get; protected set; }
		public Dictionary<int, GuildMember> members { get; protected set; }
		public Dictionary<GuildConst.ROLE, List<GuildMember>> roles { get; protected set; }

		public string masterName { get; protected set; }

		public bool hasEnrolled { get; protected set; }
		public List<int> cheerSendMembers { get; protected set; }
		public bool needChangeMaster { get; protected set; }
		public int cntEnrolls { get; protected set; }
		// ギルドを引っ張てこないといけないので、ここに持たせている
		public List<Guild.RoleData> roleList { get; protected set; }
		public List<Guild.ActivityLog> activityLogs { get; protected set; }

		public string chatRoomName { get; protected set; }

		public void UpdateData( JSONNode _guildDataNode )
		{
			// Intro and strategy are cleared on every call, so a node without these keys empties
			// them, while every other field keeps its previous value when its key is absent.
			this.intro = string.Empty;
			this.strategy = string.Empty;
			if ( _guildDataNode["guild_id"] != null ) this.guildId = _guildDataNode["guild_id"].AsInt;
			if ( _guildDataNode["name"] != null ) this.name = (string)_guildDataNode["name"];
			if ( _guildDataNode.ContainsKey("intro") ) this.intro = (string)_guildDataNode["intro"];
			if ( _guildDataNode.ContainsKey("strategy") ) this.strategy = (string)_guildDataNode["strategy"];
			if ( _guildDataNode["emblem_skill_id"] != null ) this.emblemSkillId = _guildDataNode["emblem_skill_id"].AsInt;
			if ( _guildDataNode["emblem_equipment_id"] != null ) this.emblemEquipmentId = _guildDataNode["emblem_equipment_id"].AsInt;
			if ( _guildDataNode["level"] != null ) this.level = _guildDataNode["level"].AsInt;
			if ( _guildDataNode["exp"] != null ) this.exp = _guildDataNode["exp"].AsInt;
			if ( _guildDataNode["next_exp"] != null ) this.nextExp = _guildDataNode["next_exp"].AsInt;
			if ( _guildDataNode["display_exp"] != null ) this.displayExp = _guildDataNode["display_exp"].AsInt;
			if ( _guildDataNode["display_next_exp"] != null ) this.displayNextExp = _guildDataNode["display_next_exp"].AsInt;
			if ( _guildDataNode["ranking"] != null ) this.ranking = _guildDataNode["ranking"].AsInt;
			if ( _guildDataNode["best_ranking"] != null ) this.bestRanking = _guildDataNode["best_ranking"].AsInt;
			if ( _guildDataNode["cfg_activity"] != null ) this.cfgActivity = (GuildConst.ACTIVITY)_guildDataNode["cfg_activity"].AsInt;
			if ( _guildDataNode["cfg_chat"] != null ) this.cfgChat = (GuildConst.CHAT)_guildDataNode["cfg_chat"].AsInt;
			if ( _guildDataNode["cfg_play_peak"] != null ) this.cfgPlayPeak = (GuildConst.PLAY_PEAK)_guildDataNode["cfg_play_peak"].AsInt;
			if ( _guildDataNode["cfg_join_rule"] != null ) this.cfgJoinRule = (GuildConst.JOIN_RULE)_guildDataNode["cfg_join_rule"].AsInt;
			if ( _guildDataNode["cnt_members"] != null ) this.cntMembers = _guildDataNode["cnt_members"].AsInt;
			if ( _guildDataNode["max_members"] != null ) this.maxMembers = _guildDataNode["max_members"].AsInt;
			if ( _guildDataNode["master_name"] != null ) this.masterName = (string)_guildDataNode["master_name"];
			if ( _guildDataNode["chat_room_name"] != null ) this.chatRoomName = (string)_guildDataNode["chat_room_name"];
			// Only the exact text true sets the flag; any other value, including 1, gives false.
			if ( _guildDataNode["has_enrolled"] != null ) hasEnrolled = (string)_guildDataNode["has_enrolled"] == "true";

			// The aggregating flags come from whether the key is absent. A node without ranking
			// marks it as aggregating, while the ranking property keeps its old number.
			this.isAggregatingRanking = !_guildDataNode.ContainsKey( "ranking" );
			this.isAggregatingBestRanking = !_guildDataNode.ContainsKey( "best_ranking" );

			// The role index is rebuilt on each call, so it holds only members listed in this
			// node. When the node has no members array, it stays empty.
			this.roles = new Dictionary<GuildConst.ROLE, List<GuildMember>>();
			if ( _guildDataNode["members"] != null )
			{
				if ( this.members == null ) { this.members = new Dictionary<int, GuildMember>(); }

				// Starts with every current id as a deletion candidate and strikes out each id
				// found in the node. Example: previous ids 1, 2, 3 and a node listing 2, 4 updates
				// 2, adds 4, and removes 1 and 3.
				List<GuildMember> prevMembers = GetMembers();
				List<int> deleteMemberIds = new List<int>();
				for ( int i=0; i<prevMembers.Count; i++ ) { deleteMemberIds.Add( prevMembers[i].playerId ); }

				for ( int i=0; i<_guildDataNode["members"].Count; i++ )
				{
					GuildMember member = GetMember( _guildDataNode["members"][i]["player_id"].AsInt );
					if ( member == null )
					{
						member = new GuildMember( _guildDataNode["members"][i] );
						members.Add(member.playerId, member);
					}
					else
					{
						member.UpdateData( _guildDataNode["members"][i] );
						deleteMemberIds.Remove( member.playerId );
					}

					// The role is read after the create or update, so the member is indexed under
					// its fresh role.
					if ( !roles.ContainsKey( member.role ) )
					{
						roles.Add( member.role, new List<GuildMember>() );
					}
					roles[member.role].Add( member );
				}

				// Removal waits until after the loop so that lookups during the loop still find
				// existing members.
				for ( int i=0; i<deleteMemberIds.Count; i++ ) { members.Remove( deleteMemberIds[i] ); }

			}
			else
			{
				// A node without a members array drops every member.
				this.members = new Dictionary<int, GuildMember>();
			}
			//ギルドをサーバから取ってきて更新を行う際に配列が返ってこないので、ここに持たせている
			if ( _guildDataNode["roles"] != null )
			{
				// The member counts SetRoleList writes come from the role index built above.
				SetRoleList(_guildDataNode["roles"]);
			}
		}

		/// <summary>
		/// Returns null for an unknown player id instead of throwing.
		/// </summary>
		public GuildMember GetMember( int _playerId )
		{
			return ( members.ContainsKey( _playerId ) ? members[_playerId] : null );
		}

		/// <summary>
		/// Returns a new list in dictionary enumeration order, so UpdateData can change the
		/// dictionary while walking this snapshot.
		/// </summary>
		public List<GuildMember> GetMembers()
		{
			List<GuildMember> tempMembers = new List<GuildMember>();
			foreach ( GuildMember member in members.Values )
			{
				tempMembers.Add( member );
			}

			return tempMembers;
		}

		/// <summary>
		/// Replaces any earlier logs. Each element must be a Dictionary&lt;string, object&gt;, or
		/// the cast throws.
		/// </summary>
		public void SetActicities( List<object> _params )
		{
			this.activityLogs = new List<Guild.ActivityLog>();
			for ( int i=0; i<_params.Count; ++i )
			{
				Dictionary<string,object> dicParams = (Dictionary<string,object>)_params[i];
				this.activityLogs.Add( new Guild.ActivityLog( dicParams ) );
			}
		}

		/// <summary>
		/// Replaces the id list and marks each listed member as cheered. Ids with no loaded member
		/// are still recorded, and members marked earlier are never unmarked here.
		/// </summary>
		public void SetCheerSendMembers( JSONNode _cheerSendMembers )
		{
			this.cheerSendMembers = new List<int>();
			for ( int i=0; i<_cheerSendMembers.Count; ++i )
			{
				this.cheerSendMembers.Add( _cheerSendMembers[i].AsInt );
				SetCheerSendMember( _cheerSendMembers[i].AsInt );
			}
		}

		public void SetCheerSendMember( int _playerId )
		{
			GuildMember member = GetMember( _playerId );
			if ( member != null ) { member.SetAlreadyCheered( true ); }
		}

		/// <summary>
		/// A role with no members gets a new empty list, so adding to it leaves the index
		/// unchanged. For a present role, the live list is returned.
		/// </summary>
		public List<GuildMember> GetRoleMembers( GuildConst.ROLE _role )
		{
			return ( roles.ContainsKey( _role ) ? roles[_role] : new List<GuildMember>() );
			
		}

		public void SetNeedChangeMaster( bool _bool )
		{
			this.needChangeMaster = _bool;
		}

		public void SetCntEnrolls( int _int ) { this.cntEnrolls = _int; }
		public void SetHasEnrolled( bool _bool ) { this.hasEnrolled = _bool; }

		/// <summary>
		/// The role list persists across calls. Each key is matched to an entry by its numeric
		/// roleId: a capacity above zero creates or updates the entry, and zero or less removes it.
		/// Roles missing from the node are left untouched.
		/// </summary>
		public void SetRoleList( JSONNode _node)
		{
			if (this.roleList == null)
			{
				this.roleList = new List<Guild.RoleData>();
			}

			JSONClass clazz = _node.AsObject;
			foreach (string key in clazz.GetKeys())
			{
				Guild.RoleData roleData = null;
				for (int count = 0; count < this.roleList.Count; count++)
				{
					if (this.roleList[count].roleId == key.ToInt())
					{
						roleData = this.roleList[count];
						break;
					}
				}

				if (clazz[key]["capacity"].AsInt > 0)
				{
					if (roleData == null)
					{
						roleData = new Guild.RoleData(key.ToInt(), clazz[key]["sort"].AsInt);
						this.roleList.Add(roleData);
					}
					int num = (this.roles.ContainsKey(roleData.role) ? this.roles[roleData.role].Count : 0);
					roleData.SetNum(num, clazz[key]["capacity"].AsInt);
				}
				else
				{
					if (roleData != null)
					{
						this.roleList.Remove(roleData);
					}
				}
			}

			// Orders entries by sort, descending. Example: sorts 1, 3, 2 become 3, 2, 1.
			this.roleList.Sort( ( Guild.RoleData a, Guild.RoleData b ) => { return b.sort - a.sort; } );
		}
	}
}
