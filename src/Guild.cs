/*
 * Keeps the player's guild state in step with the game server through paired request and response
 * methods. Each request method sets waiting, sends a numbered packet and may save a callback; the
 * PacketDispatch method for that number stores the StateCode in state, clears waiting and hands
 * converted data to that callback. ReceiveGuildHome is the central path: it fills playerGuild and
 * playerRole and, for a master or sub-master, chains into the enroll list before isInitialized
 * turns true. Initialize must register the packet handler before replies can arrive, and Kill
 * removes it. The listener methods relay scene requests to registered IGuildListener objects.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

namespace Saga
{
/// <summary>
/// One instance holds a single slot per callback kind, so only the latest caller of each kind
/// receives the matching reply.
/// </summary>
public class Guild : GameManager.IStateChange {

	/// <summary>
	/// Entry of a guild activity feed built from a loosely typed dictionary; any key that is absent
	/// leaves its property at 0 or null.
	/// </summary>
	public class ActivityLog
	{
		public static string COLOR_PLAYER = "#cc0000";

		public ActivityLog(Dictionary<string, object> _params)
		{
			if(_params.ContainsKey("type")) logType = _params["type"].ToInt();
			if(_params.ContainsKey("guild_id")) guildId = _params["guild_id"].ToInt();
			if(_params.ContainsKey("guild_name")) guildName = _params["guild_name"].ToString();
			if(_params.ContainsKey("player_id")) playerId = _params["player_id"].ToInt();
			if(_params.ContainsKey("player_name")) playerName = _params["player_name"].ToString();
			if(_params.ContainsKey("guild_level")) guildLevel = _params["guild_level"].ToInt();
			if(_params.ContainsKey("role")) roleId = _params["role"].ToInt();
			if(_params.ContainsKey("elapse_time")) elapseTime = _params["elapse_time"].ToInt();
			
			// Integer division by 1000 drops the remainder before formatting, so an elapse_time of
			// 61500 is passed as 61; a missing key formats from 0.
			elapseTimeString = TimeUtil.SecondsToStringTimeAgo( elapseTime / 1000, false );
		}
		
		public int		logType			{ get; private set; }
		public int		playerId		{ get; private set; }
		public int		roleId			{ get; private set; }
		public int		guildId			{ get; private set; }
		public int		guildLevel		{ get; private set; }
		public int		elapseTime		{ get; private set; }
		public string	guildName		{ get; private set; }
		public string	playerName		{ get; private set; }
		public string	elapseTimeString{ get; private set; }
		
		/// <summary>
		/// Rebuilt on every read from the guild translation table under "activity_" plus logType
		/// (logType 3 reads "activity_3"), with the four brace placeholders replaced by role name,
		/// guild level, player name and guild name.
		/// </summary>
		public string	message
		{
			get {
				var replaceParams = new Dictionary<string, string>() {
					{ "{role_name}", Guild.GetRoleName( (GuildConst.ROLE)roleId ) },
					{ "{guild_level}", guildLevel.ToString() },
					{ "{player_name}", playerName },
					{ "{guild_name}", guildName },
				};
				
				return I18n.Instance.t( "activity_"+logType, replaceParams, "guild" );
			}
		}

	}

	// ロール情報
	public class RoleData
	{
		/// <summary>
		/// role is cast once from roleId, so the two always agree; num and max stay 0 until SetNum
		/// is called.
		/// </summary>
		public RoleData(int _roleId, int _sort)
		{
			roleId = _roleId;
			sort = _sort;
			role = (GuildConst.ROLE)roleId;
		}

		public GuildConst.ROLE	role	{ get; private set; }
		public int	roleId	{ get; private set; }
		public int	sort	{ get; private set; }
		public int	num		{ get; private set; }
		public int	max		{ get; private set; }

		/// <summary>
		/// Looked up again on each read under "role_detail_" plus roleId, so roleId 2 reads
		/// "role_detail_2".
		/// </summary>
		public string	detail {
			get { return I18n.Instance.t( "role_detail_" + roleId, "guild" ); }
		}

		public void SetNum(int _num, int _max)
		{
			num = _num;
			max = _max;
		}
	}

	/// <summary>
	/// Stays null until Initialize registers it; Kill unregisters and nulls it so a later
	/// Initialize registers afresh.
	/// </summary>
	private SessionBase.EventHandler	packetDispatchHandler;	// パケット受け取りのため

	/// <summary>
	/// Last StateCode from any response handler, overwritten by every reply whatever its packet
	/// number; starts at 1.
	/// </summary>
	public int state = 1;
	private NotifyHandler	notifyHandler;
	
	/// 現在の状態
	public bool	waiting;

	/// <summary>
	/// Null before the first home reply, when the player has no guild, and after a successful leave
	/// or break-up.
	/// </summary>
	public GuildData	playerGuild { get; private set; }
	public GuildConst.ROLE playerRole { get; private set; }
	public int			cheerReceive { get; private set; }
	/// <summary>
	/// Count of pending enroll requests, set only by ReceiveEnrollList and added to the member
	/// count by IsEnrollMax.
	/// </summary>
	public int			enrollNum { get; private set; }

	private UnityAction<GuildData>			actionForGuild;
	/// <summary>
	/// Shared by GetEnrollGuilds, GetRecommend and SearchGuild, so starting one replaces the
	/// callback of another still waiting, and the next reply of any of the three goes to the latest
	/// caller.
	/// </summary>
	private UnityAction<List<GuildData>> 	actionForGuilds;
	private UnityAction<List<GuildMember>> 	actionForMembers;
	private bool 							isInitialized;

	public bool IsEnrollMax()
	{
		// Needs playerGuild to be set. With 25 members and 4 pending enrolls the sum is 29 and the
		// result is true; with 25 and 3 it is false.
		return playerGuild.members.Count + enrollNum >= 29;
	}

/// 初期化確認
	public bool IsInitialized()
	{
		return isInitialized;
	}

/// 初期化
	public void Initialize()
	{
		// パケット紐付け
		if(packetDispatchHandler == null)
		{
			// Registered only once; a repeated Initialize reuses the existing handler and just
			// reloads the data.
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
		}
		// Cleared first so the reply builds a new GuildData instead of updating the old one, and a
		// failed reply leaves it null.
		playerGuild = null;
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1901 ) );
	}

/// 最新情報に更新
	public void UpdateData()
	{
		// Unlike Initialize, keeps playerGuild, so the reply updates the existing object in place.
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1901 ) );
	}

/// ギルドホーム
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1901 )]
	public PacketResult ReceiveGuildHome(IMessage _msg)
	{
		state = _msg.StateCode;
		
		// On a non-OK reply ConvertGuildData returns the guild passed in, so the earlier value
		// stays.
		playerGuild = ConvertGuildData(_msg, playerGuild);

		if (playerGuild != null) {
			// Looks for the local player's id; if no member matches, playerRole keeps its previous
			// value.
			foreach (GuildMember member in playerGuild.GetMembers()) {
				if(member.playerId == GameManager.GetPlayer().playerId) {
					playerRole = member.role;
					break;
				}
			}

			switch(playerRole)
			{
			case GuildConst.ROLE.MASTER:
			case GuildConst.ROLE.SUB_MASTER:
				// For these roles waiting stays true until the enroll list reply arrives, and
				// isInitialized is set only inside that callback.
				GetEnrollList( (List<GuildMember> _members) => {
					isInitialized = true;
				});
				break;
			default:
				waiting = false;
				isInitialized = true;
				break;
			}
			
			// Points the player's guild id and guild chat room at the loaded guild; without a
			// guild the chat room is set to an empty name.
			GameManager.GetPlayer().SetGuildId( playerGuild.guildId );
			GameManager.GetPlayer().ChangeGuildChatRoom( playerGuild.chatRoomName );
		} else {
			waiting = false;
			isInitialized = true;
			GameManager.GetPlayer().ChangeGuildChatRoom( string.Empty );
		}
		
		return PacketResult.SUCCESS;
	}


/// ギルド情報を取得
	public void GetGuildData(int _guildId, UnityAction<GuildData> _actionForGuild)
	{
		// Replaces any earlier guild callback, so only the latest caller gets the 1905 reply.
		actionForGuild = _actionForGuild;

		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1905, new Dictionary<string, object>(){
			{ "guild_id", _guildId },
		}));
	}

	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1905 )]
	public PacketResult ReceiveGuildDetail(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		// The callback always runs, receiving null when the reply is not OK or has no json_guild.
		actionForGuild( ConvertGuildData(_msg) );
		
		return PacketResult.SUCCESS;
	}

/// ギルドリスト
	public void GetEnrollGuilds( UnityAction<List<GuildData>> _actionForGuilds )
	{
		waiting = true;
		actionForGuilds = _actionForGuilds;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1917 ) );
	}

	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1917 )]
	public PacketResult ReceiveEnrollGuilds(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		// The callback gets an empty list when the reply fails or carries no json_guilds.
		actionForGuilds( ConvertGuildDatas(_msg) );
		
		return PacketResult.SUCCESS;
	}

/// ギルド情報を変更
	public void GuildUpdate( Dictionary<string, object> _datas )
	{
		waiting = true;
		// The reply only updates state and waiting, so callers read state to learn the outcome.
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1906, _datas ) );
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1906 )]
	public PacketResult ReceiveGuildUpdate(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		return PacketResult.SUCCESS;
	}

/// ギルド推薦
	public void GetRecommend( UnityAction<List<GuildData>> actionForGuilds )
	{
		this.actionForGuilds = actionForGuilds;
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1903 ) );
	}

	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1903 )]
	public PacketResult ReceiveGuildRecommend(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		actionForGuilds( ConvertGuildDatas(_msg) );
		
		return PacketResult.SUCCESS;
	}

/// ギルド検索
	public void SearchGuild( Dictionary<string, object> _datas, UnityAction<List<GuildData>> actionForGuilds )
	{
		this.actionForGuilds = actionForGuilds;
		waiting = true;
		// _datas is forwarded unchanged as the packet body.
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1902, _datas ) );
	}

	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1902 )]
	public PacketResult ReceiveSearchGuild(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		actionForGuilds( ConvertGuildDatas(_msg) );
		
		return PacketResult.SUCCESS;
	}

/// ギルドメンバーの応援
	public void Cheer( int _playerId )
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1913, new Dictionary<string, object>(){
			{ "target_player_id", _playerId },
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1913 )]
	public PacketResult ReceiveCheer(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		// Codes 1913, 1914 and 1 count as success; any other code returns a failure popup with a
		// scene reload.
		switch(state)
		{
		case 1913:
		case 1914:
		case 1:
			ConvertGuildData(_msg);
			return PacketResult.SUCCESS;
		default:
			// NGの処理
			return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
		}
	}
	
	
/// ギルドデータコンバータ
	private GuildData ConvertGuildData(IMessage _msg, GuildData _guildData = null)
	{
		// Starts from the guild passed in, so a caller with an existing object gets it updated in
		// place, and one without gets a new object or null.
		GuildData guildData = _guildData;

		// On a non-OK reply nothing is parsed and the input guild comes back unchanged.
		if(_msg.IsStateOK == true)
		{
			if(_msg.MessageData.ContainsKey("json_guild") == true)
			{
				JSONNode json = JSONNode.Parse(_msg.MessageData["json_guild"].ToString());
				
				if(json != null)
				{
					if(guildData == null)
					{
						guildData = new GuildData(json);
					}
					else
					{
						guildData.UpdateData(json);
					}
				}
			}
			
			// Each optional field is applied only when a guild object exists, so these keys are
			// ignored if json_guild was absent and no guild was passed in.
			if(guildData != null && _msg.MessageData.ContainsKey("json_cheer_send_members")) {
				guildData.SetCheerSendMembers( JSONNode.Parse( _msg.MessageData["json_cheer_send_members"].ToString()) );
			}
			
			if(guildData != null && _msg.MessageData.ContainsKey("need_change_master")) {
				// True only for the value 1; 0 or any other value gives false.
				guildData.SetNeedChangeMaster( _msg.MessageData["need_change_master"].ToInt() == 1 );
			}

			if(guildData != null && _msg.MessageData.ContainsKey("cnt_enrolls")) {
				guildData.SetCntEnrolls( _msg.MessageData["cnt_enrolls"].ToInt() );
			}
            
			if (guildData != null && _msg.MessageData.ContainsKey("topics")) {
                guildData.SetActicities((List<object>)_msg.MessageData["topics"]);
			}
		}
		
		return guildData;
	}
	
//ギルド配列データコンバータ
	private List<GuildData> ConvertGuildDatas(IMessage _msg)
	{
		List<GuildData> guildDatas = new List<GuildData>();
		
		// Any failure gives an empty list, never null, so callers can iterate without a check.
		if(_msg.IsStateOK == true && _msg.MessageData.ContainsKey("json_guilds") == true)
		{
			JSONNode json = JSONNode.Parse(_msg.MessageData["json_guilds"].ToString());
			
			// Each element of the json_guilds array becomes its own GuildData, in array order.
			for(int i = 0; i < json.Count; ++i)
			{
				guildDatas.Add(new GuildData(json[i]));
			}
		}
		
		return guildDatas;
	}
	

	private List<GuildMember> ConvertMembers(IMessage _msg)
	{
		List<GuildMember> members = new List<GuildMember>();
		
		// On failure or a missing json_enrolls key the list is empty, which later sets enrollNum
		// to 0.
		if(_msg.IsStateOK == true && _msg.MessageData.ContainsKey("json_enrolls") == true)
		{
			JSONNode json = JSONNode.Parse(_msg.MessageData["json_enrolls"].ToString());
			
			for(int i = 0; i < json.Count; ++i)
			{
				GuildMember member = new GuildMember(json[i]);
				members.Add(member);
			}
		}
		
		return members;
	}
	

/// 家入申請
	public void JoinRequest( int _guildId, int _inviteFlag = 0 )
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1907, new Dictionary<string, object>(){
			{ "guild_id", _guildId },
			{ "invite_flag", _inviteFlag }
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1907 )]
	public PacketResult ReceiveJoinRequest(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		return PacketResult.SUCCESS;
	}
	
	/// <summary>
	/// Remembers whose removal was requested so ReceiveLeaveGuild can tell the player's own leave
	/// from removing someone else; null means the player.
	/// </summary>
	private int? leaveTargetId;

/// 脱退
	public void LeaveGuild(int? player_id = null)
	{
		waiting = true;
		leaveTargetId = player_id;
		Dictionary<string, object> data = new Dictionary<string, object>();
		// Without a target the packet body is empty.
		if (player_id != null)
		{
			data.Add("target_player_id", player_id);
		}
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1910, data ) );
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1910 )]
	public PacketResult ReceiveLeaveGuild(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		// Local guild state is cleared only on state 1 when the player left; any other code, or
		// removing another member, leaves the guild untouched.
		if(state == 1 && (leaveTargetId == null || leaveTargetId == GameManager.GetPlayer().playerId))
		{
			playerRole = GuildConst.ROLE.MEMBER;
			playerGuild = null;
			
			GameManager.GetPlayer().SetGuildId(0);
		}

		return PacketResult.SUCCESS;
	}

/// 解散
	public void BreakUp()
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1916 ) );
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1916 )]
	public PacketResult ReceiveBreakUp(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		// Only state 1 clears the local guild; other codes keep it.
		if(state == 1)
		{
			playerRole = GuildConst.ROLE.MEMBER;
			playerGuild = null;
			
			GameManager.GetPlayer().SetGuildId(0);
		}

		return PacketResult.SUCCESS;
	}
		
/// 加入申請キャンセル
	public void CancelEnrollWithPlayerId( int _playerId )
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1915, new Dictionary<string, object>(){
			{ "target_player_id", _playerId }
		}));
	}
	/// <summary>
	/// Sends the same packet 1915 as CancelEnrollWithPlayerId, told apart by carrying guild_id
	/// instead of target_player_id.
	/// </summary>
	public void CancelEnrollWithGuildId( int _guildId )
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1915, new Dictionary<string, object>(){
			{ "guild_id", _guildId }
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1915 )]
	public PacketResult ReceiveCancelEnroll(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		return PacketResult.SUCCESS;
	}

/// 家入申請承認
	public void ApproveEnroll( int _playerId )
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1909, new Dictionary<string, object>(){
			{ "target_player_id", _playerId }
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1909 )]
	public PacketResult ReceiveApproveEnroll(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		// Codes 1 and 1904 count as success; any other code returns a failure popup without a
		// scene reload.
		switch(state)
		{
		case 1:
		case 1904:
			return PacketResult.SUCCESS;
		default:
			return PacketResult.POPUP_FAILURE;
		}
	}

/// 加入申請リスト
	public void GetEnrollList( UnityAction<List<GuildMember>> actionForMembers )
	{
		this.actionForMembers = actionForMembers;
		waiting = true;
		// Reads playerGuild.guildId, so it must only run once playerGuild is set.
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1908, new Dictionary<string, object>(){
			{ "guild_id", playerGuild.guildId }
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1908 )]
	public PacketResult ReceiveEnrollList(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		List<GuildMember> members = ConvertMembers(_msg);
		
		// Stored before the callback runs, so IsEnrollMax already sees the new count inside it.
		enrollNum = members.Count;

		actionForMembers(members);
		
		return PacketResult.SUCCESS;
	}
	
/// ロールの付与
	public void GiveRole( int _playerId, GuildConst.ROLE _role )
	{
		waiting = true;
		// The role enum is sent as its integer value.
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1912, new Dictionary<string, object>(){
			{ "target_player_id", _playerId },
			{ "role", (int)_role },
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1912 )]
	public PacketResult ReceiveGiveRole(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		return PacketResult.SUCCESS;
	}
	
/// マスター権限を譲る
	public void ChangeMaster( int _playerId )
	{
		waiting = true;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1911, new Dictionary<string, object>(){
			{ "target_player_id", _playerId },
		}));
	}
	
	//=====================================================================
	// コールバック
	//=====================================================================
	[PacketDispatch( 1911 )]
	public PacketResult ReceiveChangeMaster(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		return PacketResult.SUCCESS;
	}

/// 参考装備一覧取得
	private System.Action<List<int>, List<int>>	callbackGetRefBook;	





	public void GetRefBook( System.Action<List<int>, List<int>> _action )
	{
		// The loading overlay shown here is hidden in ReceiveRefBook after the callback.
		LoadingManager.Instance.ShowLoading( 1f );
		waiting = true;

		callbackGetRefBook = _action;
		Network.Instance.GameServer.Send2( PacketMessage.Create( 1914 ) );
	}



	[PacketDispatch( 1914 )]
	public PacketResult ReceiveRefBook(IMessage _msg)
	{
		state = _msg.StateCode;
		waiting = false;
		
		List<int>	emblems		= new List<int>();
		List<int>	skills		= new List<int>();

		// Both lists are read whatever the state code; a missing key leaves that list empty.
		if(_msg.MessageData.ContainsKey("emblem_equipments") == true)
		{
			List<object> work = (List<object>)_msg.MessageData["emblem_equipments"];
			
			for(int i = 0; i < work.Count; i++) emblems.Add( work[i].ToInt() );
		}
		if(_msg.MessageData.ContainsKey("emblem_skills") == true)
		{
			List<object> work = (List<object>)_msg.MessageData["emblem_skills"];
			
			for(int i = 0; i < work.Count; i++) skills.Add( work[i].ToInt() );
		}

		// A null callback is skipped, but the overlay is still hidden.
		if( callbackGetRefBook != null )
		{
			callbackGetRefBook( emblems, skills );
		}
		LoadingManager.Instance.HideLoading();

		return PacketResult.SUCCESS;
	}

		
	
/// 破棄
	public void Kill()
	{
		// パケット紐付け解除
		Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		packetDispatchHandler = null;
	}
	
	public void AddListener( object _listener )
	{
		// Created lazily when the first listener is added.
		if(notifyHandler == null)
		{
			notifyHandler = new NotifyHandler();
		}
		
		notifyHandler.AddListener( _listener );
	}
	
	public void RemoveListener( object _listener )
	{
		if(notifyHandler != null)
		{
			notifyHandler.RemoveListener( _listener );
		}
	}
	
	public interface IGuildListener : NotifyHandler.INotifyListener
	{
		void NotifyRequestEnrollGuild( int _inviteGuildId );
		void NotifyRequestGuildScene();
		void NotifyRequestOtherGuildScene( int _guildId );
	}
	public void RequestEnrollGuild( int _inviteGuildId )
	{
		// With no listener ever added, the request is dropped silently.
		if(notifyHandler == null) return;
		
		notifyHandler.Notify<IGuildListener>( delegate( IGuildListener _listener ){
			_listener.NotifyRequestEnrollGuild( _inviteGuildId );
		});
	}
	
	public void RequestGuildScene()
	{
		if(notifyHandler == null) return;
		
		notifyHandler.Notify<IGuildListener>( delegate( IGuildListener _listener ){
			_listener.NotifyRequestGuildScene();
		});
	}
	
	public void RequestOtherGuildScene( int _guildId )
	{
		if(notifyHandler == null) return;
		
		notifyHandler.Notify<IGuildListener>( delegate( IGuildListener _listener ){
			_listener.NotifyRequestOtherGuildScene( _guildId );
		});
	}

	public interface IChangeGuildListener : NotifyHandler.INotifyListener
	{
		void ChangeGuildId( int _param );
	}
	
	
/// ロール名取得
	public static string GetRoleName( GuildConst.ROLE _role )
	{
		// The key is "role_" plus the enum's integer, so a role with value 1 reads "role_1" from
		// the guild table.
		string roleName = I18n.Instance.t( "role_" + (int)_role, "guild" );
		return roleName;
	}
	

}
}
