using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// The logged-in player, built from the server's "player" JSON (packet 201 and every OK reply
	/// that carries a "player" key, see GameManager.UpdateGameModels). Each update compares the new
	/// values with the old ones and tells the registered listeners what changed.
	/// Keys read: player_id, name, comment, level, exp, current_exp, mana, gem_free, gem_paid (or
	/// gem), stamina, stamina_max, stamina_recover_interval, stamina_recover_remain_time (seconds
	/// until stamina is full), equipment_max, follow_limit, follow_num, icon_id, icon_frame_id,
	/// guild_id. A missing key leaves its value unchanged.
	/// </summary>
	public class Player
	{
		public Player()
		{
			this.notify = new NotifyHandler();
			this.name = string.Empty;
			this.comment = string.Empty;
			this.guildChatRoom = string.Empty;
			this.staminaRecoverEndTime = DateTime.MinValue;
		}

		public NotifyHandler notify { get; private set; }

		public int playerId { get; private set; }
		public string name { get; private set; }
		public string comment { get; private set; }
		public int level { get; private set; }
		/// <summary>Total experience earned since level 1.</summary>
		public int exp { get; private set; }
		/// <summary>Experience earned inside the current level.</summary>
		public int currentExp { get; private set; }
		public int mana { get; private set; }
		public int gemFree { get; private set; }
		public int gemPaid { get; private set; }
		public int gem { get { return this.gemFree + this.gemPaid; } }
		public int stamina { get; private set; }
		public int staminaMax { get; private set; }
		/// <summary>Seconds for one stamina point to recover.</summary>
		public int staminaRecoverInterval { get; private set; }
		/// <summary>Time (UTC, on the server clock) at which stamina is full again.</summary>
		public DateTime staminaRecoverEndTime { get; private set; }
		public int equipmentMax { get; private set; }
		public int followLimit { get; private set; }
		public int followNum { get; private set; }
		public int iconId { get; private set; }
		public int iconFrameId { get; private set; }
		public int guildId { get; private set; }
		public string guildChatRoom { get; private set; }

		/// <summary>
		/// Level before the last battle or quest; it follows level until a snapshot is taken, and
		/// ResetPrevLevel brings it back in line after the level-up popup.
		/// </summary>
		public int prevLevel { get; private set; }
		public bool isLevelup { get { return this.prevLevel < this.level; } }
		/// <summary>Values before a level-up, taken by SetPlayerParameterBeforeLevelUp.</summary>
		public PlayerParameterBeforeLevelUp parameterBeforeLevelUp { get; private set; }

		private bool isUpdated = false;

		public void UpdateParameters(Dictionary<string, object> _params)
		{
			if (_params == null)
			{
				return;
			}

			string prevName = this.name;
			string prevComment = this.comment;
			int prevIconId = this.iconId;
			int prevIconFrameId = this.iconFrameId;
			int prevExp = this.currentExp;
			int prevLv = this.level;
			int prevToNext = this.toNextExp(0);
			DateTime prevEndTime = this.staminaRecoverEndTime;

			if (_params.ContainsKey("player_id")) { this.playerId = _params["player_id"].ToInt(); }
			if (_params.ContainsKey("name")) { this.name = ToText(_params["name"]); }
			if (_params.ContainsKey("comment")) { this.comment = ToText(_params["comment"]); }
			if (_params.ContainsKey("level")) { this.level = _params["level"].ToInt(); }
			if (_params.ContainsKey("exp")) { this.exp = _params["exp"].ToInt(); }
			if (_params.ContainsKey("mana")) { this.mana = _params["mana"].ToInt(); }
			if (_params.ContainsKey("gem_free")) { this.gemFree = _params["gem_free"].ToInt(); }
			if (_params.ContainsKey("gem_paid")) { this.gemPaid = _params["gem_paid"].ToInt(); }
			if (_params.ContainsKey("gem") && !_params.ContainsKey("gem_free") && !_params.ContainsKey("gem_paid"))
			{
				this.gemFree = _params["gem"].ToInt();
				this.gemPaid = 0;
			}
			if (_params.ContainsKey("stamina_max")) { this.staminaMax = _params["stamina_max"].ToInt(); }
			if (_params.ContainsKey("stamina_recover_interval")) { this.staminaRecoverInterval = _params["stamina_recover_interval"].ToInt(); }
			if (_params.ContainsKey("equipment_max")) { this.equipmentMax = _params["equipment_max"].ToInt(); }
			if (_params.ContainsKey("follow_limit")) { this.followLimit = _params["follow_limit"].ToInt(); }
			if (_params.ContainsKey("follow_num")) { this.followNum = _params["follow_num"].ToInt(); }
			if (_params.ContainsKey("icon_id")) { this.iconId = _params["icon_id"].ToInt(); }
			if (_params.ContainsKey("icon_frame_id")) { this.iconFrameId = _params["icon_frame_id"].ToInt(); }
			if (_params.ContainsKey("guild_id")) { this.guildId = _params["guild_id"].ToInt(); }

			if (_params.ContainsKey("current_exp"))
			{
				this.currentExp = _params["current_exp"].ToInt();
			}
			else if (_params.ContainsKey("exp") || _params.ContainsKey("level"))
			{
				this.currentExp = this.exp - this.GetAccumulatedExp(this.level);
			}

			if (_params.ContainsKey("stamina"))
			{
				this.stamina = _params["stamina"].ToInt();
				if (_params.ContainsKey("stamina_recover_remain_time"))
				{
					this.staminaRecoverEndTime = TimeUtil.UtcNow.AddSeconds(_params["stamina_recover_remain_time"].ToInt());
				}
				else
				{
					this.UpdateStaminaRecoverEndTime();
				}
			}

			// The first update only fills the values: there is no earlier level to compare with.
			if (!this.isUpdated)
			{
				this.isUpdated = true;
				this.prevLevel = this.level;
				this.NotifyAll();
				return;
			}

			if (prevName != this.name) { this.NotifyChangePlayerName(); }
			if (prevIconId != this.iconId) { this.NotifyChangeIconId(); }
			if (prevIconFrameId != this.iconFrameId) { this.NotifyChangeIconFrameId(); }
			if (prevComment != this.comment) { this.NotifyChangeComment(); }
			if (prevLv != this.level) { this.NotifyChangeLevel(); }
			if (prevExp != this.currentExp) { this.NotifyChangeCurrentExp(); }
			if (prevToNext != this.toNextExp(0)) { this.NotifyChangeToNextExp(); }
			if (prevEndTime != this.staminaRecoverEndTime) { this.NotifyChangeStaminaMaxTime(); }
			this.NotifyChangeParameter();
		}

		/// <summary>
		/// Experience needed to go from _level to the next level; 0 asks for the current level.
		/// 0 or less means the level cap (no next level).
		/// </summary>
		public int toNextExp(int _level)
		{
			int lv = (_level <= 0) ? this.level : _level;
			List<PlayerMaster.Level> levels = GetLevels();
			if (levels == null || lv < 1 || levels.Count < lv)
			{
				return 0;
			}
			return levels[lv - 1].exp;
		}

		public void SetPlayerParameterBeforeLevelUp()
		{
			this.SetPlayerParameterBeforeLevelUp(0);
		}

		/// <summary>
		/// Takes the snapshot shown by the level-up popup; _offsetStamina is added to the stamina
		/// (stamina that a quest start has already spent, for example).
		/// </summary>
		public void SetPlayerParameterBeforeLevelUp(int _offsetStamina)
		{
			this.parameterBeforeLevelUp = new PlayerParameterBeforeLevelUp(this, _offsetStamina);
			this.prevLevel = this.level;
		}

		public void ResetPrevLevel()
		{
			this.prevLevel = this.level;
		}

		public void SetStamina(int _stamina)
		{
			if (this.stamina == _stamina)
			{
				return;
			}
			this.stamina = _stamina;
			this.NotifyChangeParameter();
		}

		/// <summary>
		/// Applies the points that came back since the last reply, counted as the stamina charge
		/// popup counts them: the points still missing are the time left to full recovery over the
		/// interval, rounded up.
		/// </summary>
		public void UpdateStaminaRecovery()
		{
			if (this.staminaRecoverInterval <= 0 || this.stamina >= this.staminaMax)
			{
				return;
			}
			int missing = Math.Max(0, (int)Math.Ceiling(Math.Ceiling((this.staminaRecoverEndTime - TimeUtil.UtcNow).TotalSeconds) / this.staminaRecoverInterval));
			if (this.staminaMax - missing > this.stamina)
			{
				this.SetStamina(this.staminaMax - missing);
			}
		}

		public void SetGuildId(int _guildId)
		{
			if (this.guildId == _guildId)
			{
				return;
			}
			this.guildId = _guildId;
			this.notify.Notify<IChangeGuildListener>(delegate(IChangeGuildListener _listener) {
				_listener.ChangeGuildId(this.guildId);
			});
		}

		/// <summary>
		/// Keeps the chat room of the player's guild (empty without a guild) and tells the chat
		/// listeners to switch to it.
		/// </summary>
		public void ChangeGuildChatRoom(string _roomName)
		{
			string room = _roomName ?? string.Empty;
			if (this.guildChatRoom == room)
			{
				return;
			}
			this.guildChatRoom = room;
			this.notify.Notify<IChangeGuildListener>(delegate(IChangeGuildListener _listener) {
				_listener.ChangeGuildChatRoom(this.guildChatRoom);
			});
		}

		/// <summary>
		/// Sends every current value to every listener (a newly registered header, for example).
		/// </summary>
		public void NotifyAll()
		{
			this.NotifyChangePlayerName();
			this.NotifyChangeIconId();
			this.NotifyChangeIconFrameId();
			this.NotifyChangeComment();
			this.NotifyChangeLevel();
			this.NotifyChangeCurrentExp();
			this.NotifyChangeToNextExp();
			this.NotifyChangeStaminaMaxTime();
			this.NotifyChangeParameter();
		}

		private void NotifyChangePlayerName()
		{
			this.notify.Notify<IChangeSymbolListener>(delegate(IChangeSymbolListener _listener) {
				_listener.ChangePlayerName(this.name);
			});
		}

		private void NotifyChangeIconId()
		{
			this.notify.Notify<IChangeSymbolListener>(delegate(IChangeSymbolListener _listener) {
				_listener.ChangeIconId(this.iconId);
			});
		}

		private void NotifyChangeIconFrameId()
		{
			this.notify.Notify<IChangeSymbolListener>(delegate(IChangeSymbolListener _listener) {
				_listener.ChangeIconFrameId(this.iconFrameId);
			});
		}

		private void NotifyChangeComment()
		{
			this.notify.Notify<IChangeCommentListener>(delegate(IChangeCommentListener _listener) {
				_listener.ChangeCommentText(this.comment);
			});
		}

		private void NotifyChangeLevel()
		{
			this.notify.Notify<IChangeExpListener>(delegate(IChangeExpListener _listener) {
				_listener.ChangeLevel(this.level);
			});
		}

		private void NotifyChangeCurrentExp()
		{
			this.notify.Notify<IChangeExpListener>(delegate(IChangeExpListener _listener) {
				_listener.ChangeCurrentExp(this.currentExp);
			});
		}

		private void NotifyChangeToNextExp()
		{
			this.notify.Notify<IChangeExpListener>(delegate(IChangeExpListener _listener) {
				_listener.ChangeToNextExp(this.toNextExp(0));
			});
		}

		private void NotifyChangeStaminaMaxTime()
		{
			int seconds = Math.Max(0, (int)Math.Ceiling((this.staminaRecoverEndTime - TimeUtil.UtcNow).TotalSeconds));
			this.notify.Notify<IChangeStaminaMaxTimeListener>(delegate(IChangeStaminaMaxTimeListener _listener) {
				_listener.ChangeStaminaMaxTime(seconds);
			});
		}

		private void NotifyChangeParameter()
		{
			this.notify.Notify<IChangeParameterListener>(delegate(IChangeParameterListener _listener) {
				_listener.ChangeStamina(this.stamina, this.staminaMax);
				_listener.ChangeMana(this.mana);
				_listener.ChangeGem(this.gem);
			});
		}

		/// <summary>
		/// Full recovery time from the missing points and the recovery interval, for replies that
		/// carry no remaining time.
		/// </summary>
		private void UpdateStaminaRecoverEndTime()
		{
			int missing = this.staminaMax - this.stamina;
			if (missing <= 0 || this.staminaRecoverInterval <= 0)
			{
				this.staminaRecoverEndTime = TimeUtil.UtcNow;
				return;
			}
			this.staminaRecoverEndTime = TimeUtil.UtcNow.AddSeconds(missing * this.staminaRecoverInterval);
		}

		private int GetAccumulatedExp(int _level)
		{
			List<PlayerMaster.Level> levels = GetLevels();
			int total = 0;
			if (levels == null)
			{
				return 0;
			}
			for (int i = 0; i < _level - 1 && i < levels.Count; i++)
			{
				total += levels[i].exp;
			}
			return total;
		}

		private static List<PlayerMaster.Level> GetLevels()
		{
			Master master = GameManager.Instance.master;
			if (master == null || master.PlayerMaster == null || master.PlayerMaster.Data == null)
			{
				return null;
			}
			return master.PlayerMaster.Data.levels;
		}

		private static string ToText(object _value)
		{
			return (_value == null) ? string.Empty : _value.ToString();
		}

		/// <summary>Name and avatar changes.</summary>
		public interface IChangeSymbolListener : NotifyHandler.INotifyListener
		{
			void ChangePlayerName(string _param);
			void ChangeIconId(int _param);
			void ChangeIconFrameId(int _param);
		}

		public interface IChangeCommentListener : NotifyHandler.INotifyListener
		{
			void ChangeCommentText(string _param);
		}

		/// <summary>Level and experience changes (experience inside the level, and to the next).</summary>
		public interface IChangeExpListener : NotifyHandler.INotifyListener
		{
			void ChangeCurrentExp(int _param);
			void ChangeToNextExp(int _param);
			void ChangeLevel(int _param);
		}

		/// <summary>Seconds until stamina is full.</summary>
		public interface IChangeStaminaMaxTimeListener : NotifyHandler.INotifyListener
		{
			void ChangeStaminaMaxTime(int _param);
		}

		/// <summary>Stamina, mana and gem changes (the global header).</summary>
		public interface IChangeParameterListener : NotifyHandler.INotifyListener
		{
			void ChangeStamina(int _stamina, int _staminaMax);
			void ChangeMana(int _mana);
			void ChangeGem(int _gem);
		}

		/// <summary>Guild membership and guild chat room changes.</summary>
		public interface IChangeGuildListener : NotifyHandler.INotifyListener
		{
			void ChangeGuildId(int _guildId);
			void ChangeGuildChatRoom(string _roomName);
		}
	}
}
