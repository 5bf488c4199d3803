using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Another player as the server describes it (profile, ranking row, arena rival, mercenary
	/// owner, chat partner). Built from a JSON object, given either as a SimpleJSON node or as a
	/// MiniJSON dictionary. Keys read: player_id, name, comment, level, icon_id, icon_frame_id,
	/// is_npc, last_login_at (unix time; 0: now), total_power, latest_arena_best_ranking,
	/// total_arena_winning_count, guild_id, guild_name, guild_level, guild_emblem_equipment_id,
	/// guild_emblem_skill_id, state {follow, follower, block, follow_count, follower_count},
	/// parties (an object keyed by party id, or a list of objects carrying party_id; each party's
	/// "characters" becomes a list of dictionaries), options (any other values, e.g. damage).
	/// </summary>
	public class OtherPlayer
	{
		/// <summary>Packet that asks for one of this player's characters with its equipment.</summary>
		public const int PACKET_GET_CHARACTER = 301;

		public OtherPlayer(SimpleJSON.JSONNode _node)
			: this((_node == null) ? null : MiniJSON.Json.Deserialize(_node.ToString()) as Dictionary<string, object>)
		{
		}

		public OtherPlayer(Dictionary<string, object> _data)
		{
			this.name = string.Empty;
			this.comment = string.Empty;
			this.guildName = string.Empty;
			this.lastPlayTime = string.Empty;
			this.state = new State();
			this.parties = new Dictionary<int, object>();
			this.options = new Dictionary<string, object>();
			if (_data != null)
			{
				this.UpdateParameters(_data);
			}
		}

		public int playerId { get; private set; }
		public string name { get; private set; }
		public string comment { get; private set; }
		public int level { get; private set; }
		public int iconId { get; private set; }
		public int iconFrameId { get; private set; }
		public bool isNpcPlayer { get; private set; }
		/// <summary>Unix time of the last login (0: playing now).</summary>
		public int lastLoginTime { get; private set; }
		/// <summary>Last login as text ("x minutes ago").</summary>
		public string lastPlayTime { get; private set; }
		/// <summary>Total power; negative when the server has none to show.</summary>
		public int totalPower { get; private set; }
		public int latestArenaBestRanking { get; private set; }
		public int totalArenaWinningCount { get; private set; }
		public int guildId { get; private set; }
		public string guildName { get; private set; }
		public int guildLevel { get; private set; }
		public int guildEmblemEquipmentId { get; private set; }
		public int guildEmblemSkillId { get; private set; }
		public State state { get; private set; }
		/// <summary>Parties by party id (HeroConst.PartyCategory); each is a Dictionary&lt;string, object&gt;.</summary>
		public Dictionary<int, object> parties { get; private set; }
		/// <summary>Extra values sent with the player (e.g. "damage" in a co-op ranking).</summary>
		public Dictionary<string, object> options { get; private set; }

		private NotifyHandler notifyHandler = null;
		private SessionBase.EventHandler packetDispatchHandler = null;
		private int requestedCharacterId = 0;
		private Action<Dictionary<string, object>, Dictionary<string, object>> characterCallback = null;

		private void UpdateParameters(Dictionary<string, object> _data)
		{
			foreach (KeyValuePair<string, object> pair in _data)
			{
				switch (pair.Key)
				{
				case "player_id": this.playerId = pair.Value.ToInt(); break;
				case "name": this.name = (pair.Value == null) ? string.Empty : pair.Value.ToString(); break;
				case "comment": this.comment = (pair.Value == null) ? string.Empty : pair.Value.ToString(); break;
				case "level": this.level = pair.Value.ToInt(); break;
				case "icon_id": this.iconId = pair.Value.ToInt(); break;
				case "icon_frame_id": this.iconFrameId = pair.Value.ToInt(); break;
				case "is_npc": this.isNpcPlayer = ToBool(pair.Value); break;
				case "last_login_at": this.lastLoginTime = pair.Value.ToInt(); break;
				case "total_power": this.totalPower = pair.Value.ToInt(); break;
				case "latest_arena_best_ranking": this.latestArenaBestRanking = pair.Value.ToInt(); break;
				case "total_arena_winning_count": this.totalArenaWinningCount = pair.Value.ToInt(); break;
				case "guild_id": this.guildId = pair.Value.ToInt(); break;
				case "guild_name": this.guildName = (pair.Value == null) ? string.Empty : pair.Value.ToString(); break;
				case "guild_level": this.guildLevel = pair.Value.ToInt(); break;
				case "guild_emblem_equipment_id": this.guildEmblemEquipmentId = pair.Value.ToInt(); break;
				case "guild_emblem_skill_id": this.guildEmblemSkillId = pair.Value.ToInt(); break;
				case "state": this.state.Update(pair.Value as Dictionary<string, object>); break;
				case "parties": this.SetParties(pair.Value); break;
				default: this.options[pair.Key] = pair.Value; break;
				}
			}

			this.lastPlayTime = this.lastLoginTime > 0 ? TimeUtil.SecondsToStringTimeAgo(this.lastLoginTime, true) : I18n.Instance.t("play_time_now", string.Empty);
		}

		private void SetParties(object _parties)
		{
			Dictionary<string, object> byId = _parties as Dictionary<string, object>;
			if (byId != null)
			{
				foreach (KeyValuePair<string, object> pair in byId)
				{
					this.AddParty(pair.Key.ToInt(), pair.Value as Dictionary<string, object>);
				}
				return;
			}
			IList list = _parties as IList;
			if (list != null)
			{
				foreach (object party in list)
				{
					Dictionary<string, object> dict = party as Dictionary<string, object>;
					if (dict != null && dict.ContainsKey("party_id"))
					{
						this.AddParty(dict["party_id"].ToInt(), dict);
					}
				}
			}
		}

		private void AddParty(int _partyId, Dictionary<string, object> _party)
		{
			if (_party == null)
			{
				return;
			}
			// The party views read the members as a list of dictionaries.
			IList characters = _party.ContainsKey("characters") ? _party["characters"] as IList : null;
			if (characters != null)
			{
				List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
				foreach (object character in characters)
				{
					Dictionary<string, object> row = character as Dictionary<string, object>;
					if (row != null)
					{
						rows.Add(row);
					}
				}
				_party["characters"] = rows;
			}
			this.parties[_partyId] = _party;
		}

		private static bool ToBool(object _value)
		{
			if (_value is bool)
			{
				return (bool)_value;
			}
			if (_value is string)
			{
				bool b;
				if (bool.TryParse((string)_value, out b))
				{
					return b;
				}
			}
			return _value.ToInt() != 0;
		}

		public void AddNotifyListener(object _listener)
		{
			if (this.notifyHandler == null)
			{
				this.notifyHandler = new NotifyHandler();
			}
			this.notifyHandler.AddListener(_listener);
		}

		/// <summary>Drops every listener of this player.</summary>
		public void DisposeNotifyListener()
		{
			if (this.notifyHandler != null)
			{
				this.notifyHandler.Dispose();
				this.notifyHandler = null;
			}
		}

		private void NotifyState(Action<IChangeStateListener> _action)
		{
			if (this.notifyHandler == null)
			{
				return;
			}
			this.notifyHandler.Notify<IChangeStateListener>(delegate(IChangeStateListener _listener) {
				_action(_listener);
			});
		}

		/// <summary>
		/// Asks the server for one of this player's characters (packet 301 with other_player_id and
		/// character_id); the reply's json_characters (object keyed by character id) and
		/// json_equipments (object keyed by sequence id) go to the callback.
		/// </summary>
		public void GetCharacter(int _characterId, Action<Dictionary<string, object>, Dictionary<string, object>> _callback)
		{
			this.requestedCharacterId = _characterId;
			this.characterCallback = _callback;
			if (this.packetDispatchHandler == null)
			{
				this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			}
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_GET_CHARACTER, new Dictionary<string, object>()
			{
				{ "other_player_id", this.playerId },
				{ "character_id", _characterId },
			}, 30));
		}

		[PacketDispatch(PACKET_GET_CHARACTER)]
		public PacketResult ReceiveCharacter(IMessage _msg)
		{
			// Only the reply to GetCharacter carries json_characters; the player's own character
			// list arrives under "characters".
			if (this.characterCallback == null || !_msg.MessageData.ContainsKey("json_characters"))
			{
				return PacketResult.SUCCESS;
			}

			Action<Dictionary<string, object>, Dictionary<string, object>> callback = this.characterCallback;
			this.characterCallback = null;
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			this.packetDispatchHandler = null;

			if (!_msg.IsStateOK)
			{
				LoadingManager.Instance.HideLoading();
				return PacketResult.POPUP_FAILURE;
			}

			Dictionary<string, object> characters = MiniJSON.Json.Deserialize(_msg.MessageData["json_characters"].ToString()) as Dictionary<string, object>;
			Dictionary<string, object> equipments = null;
			if (_msg.MessageData.ContainsKey("json_equipments"))
			{
				equipments = MiniJSON.Json.Deserialize(_msg.MessageData["json_equipments"].ToString()) as Dictionary<string, object>;
			}
			callback(characters ?? new Dictionary<string, object>(), equipments ?? new Dictionary<string, object>());
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Follow and block relations between the local player and this player. Each setter
		/// tells the owner's listeners only when the value changes.
		/// </summary>
		public class State
		{
			public bool follow { get; private set; }
			public bool follower { get; private set; }
			public bool block { get; private set; }
			public int followCount { get; private set; }
			public int followerCount { get; private set; }

			public void Update(Dictionary<string, object> _state)
			{
				if (_state == null)
				{
					return;
				}
				if (_state.ContainsKey("follow")) { this.follow = ToBool(_state["follow"]); }
				if (_state.ContainsKey("follower")) { this.follower = ToBool(_state["follower"]); }
				if (_state.ContainsKey("block")) { this.block = ToBool(_state["block"]); }
				if (_state.ContainsKey("follow_count")) { this.followCount = _state["follow_count"].ToInt(); }
				if (_state.ContainsKey("follower_count")) { this.followerCount = _state["follower_count"].ToInt(); }
			}

			public void SetFollow(OtherPlayer _owner, bool _follow)
			{
				if (this.follow == _follow)
				{
					return;
				}
				this.follow = _follow;
				// The local player is one of this player's followers.
				this.followerCount = Math.Max(0, this.followerCount + (_follow ? 1 : -1));
				_owner.NotifyState(_listener => _listener.ChangeFollow(_follow));
			}

			public void SetFollower(OtherPlayer _owner, bool _follower)
			{
				if (this.follower == _follower)
				{
					return;
				}
				this.follower = _follower;
				this.followCount = Math.Max(0, this.followCount + (_follower ? 1 : -1));
				_owner.NotifyState(_listener => _listener.ChangeFollower(_follower));
			}

			public void SetBlock(OtherPlayer _owner, bool _block)
			{
				if (this.block == _block)
				{
					return;
				}
				this.block = _block;
				_owner.NotifyState(_listener => _listener.ChangeBlock(_block));
			}
		}

		public interface IChangeStateListener : NotifyHandler.INotifyListener
		{
			void ChangeFollow(bool _follow);
			void ChangeFollower(bool _follower);
			void ChangeBlock(bool _block);
		}
	}
}
