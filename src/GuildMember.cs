/*
 * Holds one guild member's profile parsed from a SimpleJSON node. UpdateData overwrites only the
 * fields whose key is present, which lets GuildData refresh an existing member in place from a
 * partial node. No JSON key sets isAlreadyCheered: only SetAlreadyCheered changes it, so a cheer
 * mark survives later UpdateData calls.
 */
using SimpleJSON;

namespace Saga
{
	public class GuildMember
	{
		public GuildMember( JSONNode _guildDataNode )
		{
			UpdateData( _guildDataNode );
		}

		public int lastLoginAt { get; protected set; }
		public string lastPlayTime { get; protected set; }
		public int totalPower { get; protected set; }
		public int level { get; protected set; }
		public int guildLevel { get; protected set; }
		public int iconId { get; protected set; }
		public int guildEmblemId { get; protected set; }
		public int iconFrameId { get; protected set; }
		public int playerId { get; protected set; }
		public string guildName { get; protected set; }
		public string name { get; protected set; }
		public int guildId { get; protected set; }
		public string comment { get; protected set; }

		public bool follower { get; protected set; }
		public bool block { get; protected set; }
		public bool follow { get; protected set; }

		public GuildConst.ROLE role { get; protected set; }
		public int accExp { get; protected set; }
		public int accExpDaily { get; protected set; }
		public int accExp3Days { get; protected set; }

		public bool isAlreadyCheered { get; protected set; }


		public void UpdateData( JSONNode _guildDataNode )
		{
			if ( _guildDataNode["last_login_at"] != null )
			{
				this.lastLoginAt = _guildDataNode["last_login_at"].AsInt;
				// A positive timestamp becomes relative text from TimeUtil. Zero or less uses the
				// localized play_time_now text. The text is only recomputed when last_login_at is
				// present.
				this.lastPlayTime = this.lastLoginAt > 0 ? TimeUtil.SecondsToStringTimeAgo(this.lastLoginAt, true) : I18n.Instance.t("play_time_now", string.Empty);
			}
			if ( _guildDataNode["total_parameter"] != null ) this.totalPower = _guildDataNode["total_parameter"].AsInt;
			if ( _guildDataNode["level"] != null ) this.level = _guildDataNode["level"].AsInt;
			if ( _guildDataNode["guild_level"] != null ) this.guildLevel = _guildDataNode["guild_level"].AsInt;
			if ( _guildDataNode["icon_id"] != null ) this.iconId = _guildDataNode["icon_id"].AsInt;
			if ( _guildDataNode["guild_emblem_id"] != null ) this.guildEmblemId = _guildDataNode["guild_emblem_id"].AsInt;
			if ( _guildDataNode["icon_frame_id"] != null ) this.iconFrameId = _guildDataNode["icon_frame_id"].AsInt;

			// GuildData keys its member dictionary and merge logic on this id.
			if ( _guildDataNode["player_id"] != null ) this.playerId = _guildDataNode["player_id"].AsInt;
			if ( _guildDataNode["guild_name"] != null ) this.guildName = (string)_guildDataNode["guild_name"];
			if ( _guildDataNode["name"] != null ) this.name = (string)_guildDataNode["name"];
			if ( _guildDataNode["guild_id"] != null ) this.guildId = _guildDataNode["guild_id"].AsInt;

			if ( _guildDataNode["comment"] != null ) this.comment = (string)_guildDataNode["comment"];

			// The raw integer is cast to the enum without a range check, so an unknown number is
			// kept as is. GuildData indexes members by this value.
			if ( _guildDataNode["role"] != null ) this.role = (GuildConst.ROLE)_guildDataNode["role"].AsInt;
			if ( _guildDataNode["acc_exp"] != null ) this.accExp = _guildDataNode["acc_exp"].AsInt;
			if ( _guildDataNode["acc_exp_daily"] != null ) this.accExpDaily = _guildDataNode["acc_exp_daily"].AsInt;
			if ( _guildDataNode["acc_exp_3days"] != null ) this.accExp3Days = _guildDataNode["acc_exp_3days"].AsInt;

			// Each state flag is true only when its value is exactly 1; 2 or 0 gives false.
			if ( _guildDataNode["state"] != null )
			{
				if ( _guildDataNode["state"]["follower"] != null ) this.follower = _guildDataNode["state"]["follower"].AsInt == 1;
				if ( _guildDataNode["state"]["block"] != null ) this.block = _guildDataNode["state"]["block"].AsInt == 1;
				if ( _guildDataNode["state"]["follow"] != null ) this.follow = _guildDataNode["state"]["follow"].AsInt == 1;
			}


		}

		/// <summary>
		/// Called by GuildData when a member appears in the cheer-sent list.
		/// </summary>
		public void SetAlreadyCheered( bool _bool )
		{
			this.isAlreadyCheered = _bool;
		}
	}
}
