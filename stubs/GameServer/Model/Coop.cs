// Stands in for the co-op battle's server state: the co-op battles of Data/coop.json, the rooms of
// the co-op battle server with their players, enemies and timers, and each player's co-op history.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace GameServer
{
	/// <summary>A player's part of the co-op battle.</summary>
	public sealed partial class Player
	{
		/// <summary>The co-op battles the player took part in, newest first.</summary>
		[System.Text.Json.Serialization.JsonIgnore]
		public List<CoopHistory> CoopHistories { get; } = new List<CoopHistory>();

		/// <summary>Players this player has fought beside; a first meeting earns the first-meet bonus.</summary>
		public HashSet<int> CoopMetPlayers { get; } = new HashSet<int>();

		/// <summary>First-meet bonuses received so far.</summary>
		public int CoopFirstMeetsReceived { get; set; }
	}

	/// <summary>A player's state in a room ("party_state" on the wire).</summary>
	public static class CoopPartyState
	{
		/// <summary>Reserved a seat and is forming the party.</summary>
		public const int RESERVED = 0;
		public const int IN_BATTLE = 1;
		/// <summary>The battle ended with the party in it.</summary>
		public const int FINISHED = 2;
		public const int DEFEATED = 3;
		/// <summary>Left the room (retire, or home).</summary>
		public const int LEFT = 4;
		/// <summary>Paused the app or lost the connection: the seat is kept for a rejoin.</summary>
		public const int SUSPENDED = 5;
	}

	/// <summary>A room's state ("cur_room_state", "pre_room_state", "state_room").</summary>
	public static class CoopRoomState
	{
		public const int ON_READY = 1;
		public const int ON_BATTLE = 2;
		public const int ON_FINISH_WIN = 3;
		public const int ON_FINISH_DEFEAT = 4;
		public const int ON_FINISH_TIMEOUT = 5;
		public const int ON_FINISH = 7;
	}

	/// <summary>One co-op battle of Data/coop.json: its boss steps, times and rewards.</summary>
	public sealed class CoopBattle
	{
		private readonly Dictionary<string, object> row;

		public CoopBattle(Dictionary<string, object> _row)
		{
			this.row = _row;
			this.Id = _row.GetInt("connectbattle_id");
			this.EventId = _row.GetInt("event_id");
			this.ResourcesId = _row.GetInt("resources_id");
			this.Difficulty = _row.GetInt("difficulty");
			this.UnlockLevel = _row.GetInt("unlock_level");
			this.StageId = _row.GetInt("stage_id");
			this.MaxPlayers = _row.GetInt("max_players", 4);
			this.Stamina = _row.GetInt("stamina");
			this.RequireStaminaFail = _row.GetInt("require_stamina_fail");
			this.TimeReserve = _row.GetInt("time_reserve");
			this.TimeInterval = _row.GetInt("time_interval");
			this.TimeBattle = _row.GetInt("time_battle");
			this.MaxBreakPoint = _row.GetInt("max_break_point");
			this.BreakSeconds = _row.GetInt("break_seconds");
			Dictionary<string, object> reward = _row["reward"] as Dictionary<string, object>;
			this.RewardExp = reward.GetInt("exp");
			this.RewardMana = reward.GetInt("mana");
			this.RewardItems = reward["items"] as List<object>;
			this.FirstMeetGem = (_row["first_meet"] as Dictionary<string, object>).GetInt("gem");
		}

		public int Id { get; }
		public int EventId { get; }
		public int ResourcesId { get; }
		public int Difficulty { get; }
		public int UnlockLevel { get; }
		public int StageId { get; }
		public int MaxPlayers { get; set; }
		/// <summary>Stamina the creator of a room pays.</summary>
		public int Stamina { get; set; }
		/// <summary>Stamina a retire costs the creator (shown before retiring).</summary>
		public int RequireStaminaFail { get; }
		/// <summary>Seconds a reserved seat waits for its party.</summary>
		public int TimeReserve { get; set; }
		/// <summary>Seconds of the waiting interval before the fight.</summary>
		public int TimeInterval { get; set; }
		/// <summary>Seconds of the fight.</summary>
		public int TimeBattle { get; set; }
		/// <summary>Hits on the boss that break it.</summary>
		public int MaxBreakPoint { get; set; }
		/// <summary>Seconds a break lasts.</summary>
		public int BreakSeconds { get; set; }
		public int RewardExp { get; }
		public int RewardMana { get; }
		/// <summary>[{item_id, num}] every winner gets.</summary>
		public List<object> RewardItems { get; }
		/// <summary>Gems for fighting beside a player for the first time.</summary>
		public int FirstMeetGem { get; }

		/// <summary>The boss steps: {enemies: [character rows], until_hp: boss hp at which the next step starts}.</summary>
		public List<object> Steps { get { return this.row["steps"] as List<object>; } }

		public List<object> StepEnemies(int _step)
		{
			return (this.Steps[_step] as Dictionary<string, object>)["enemies"] as List<object>;
		}

		/// <summary>Boss hp at which step _step gives way to the next; 0 for the last step.</summary>
		public int StepUntilHp(int _step)
		{
			return (this.Steps[_step] as Dictionary<string, object>).GetInt("until_hp");
		}

		/// <summary>The boss row of the first step.</summary>
		public Dictionary<string, object> Boss
		{
			get
			{
				foreach (object enemy in this.StepEnemies(0)) {
					Dictionary<string, object> row = enemy as Dictionary<string, object>;
					if (row.GetInt("boss_flag") == 1) {
						return row;
					}
				}
				return this.StepEnemies(0)[0] as Dictionary<string, object>;
			}
		}

		/// <summary>The boss's full hp and the hp of each step change, as the boss icon shows them ([max, first, second]).</summary>
		public List<object> BossStepHp()
		{
			List<object> hps = new List<object> { EnemyHp(this.Boss) };
			for (int i = 0; i + 1 < this.Steps.Count; i++) {
				hps.Add(this.StepUntilHp(i));
			}
			return hps;
		}

		public static int EnemyHp(Dictionary<string, object> _row)
		{
			return (_row["base_parameters"] as Dictionary<string, object>).GetInt("hp");
		}
	}

	/// <summary>One character in a room: an enemy or a player's character, with the actor id every client knows it by.</summary>
	public sealed class CoopActor
	{
		public string ActorId { get; set; }
		/// <summary>The character row as the client's Character reads it (without connect_parameters).</summary>
		public Dictionary<string, object> Row { get; set; }
		public bool IsBoss { get; set; }
		public int Hp { get; set; }
		public int MaxHp { get; set; }
		public int SkillPoint { get; set; }
		public bool Defeated { get; set; }

		/// <summary>The row with its connect_parameters, for the client.</summary>
		public Dictionary<string, object> ToWire(int _step)
		{
			Dictionary<string, object> wire = new Dictionary<string, object>(this.Row);
			wire["connect_parameters"] = new Dictionary<string, object> {
				{ "actor_id", this.ActorId },
				{ "is_npc", "false" },
				{ "hp", this.Defeated ? 0 : this.Hp },
				{ "skill_point", this.SkillPoint },
				{ "active_step", _step },
				{ "is_boss", this.IsBoss ? "true" : "false" },
				{ "boss_scale_rate", this.Row.GetInt("scale_rate", 100) },
				{ "effects", new List<object>() },
				{ "ailments", new List<object>() },
			};
			return wire;
		}
	}

	/// <summary>A player's seat in a room.</summary>
	public sealed class CoopRoomPlayer
	{
		public Player Player { get; set; }
		public int PlayerId { get { return this.Player.PlayerId; } }
		/// <summary>The co-op server connection of the player; null before 5008.</summary>
		public Session Session { get; set; }
		/// <summary>Seat 0-3.</summary>
		public int Position { get; set; }
		public int PartyState { get; set; }
		/// <summary>The reservation waits until then for its party (5005, 5008).</summary>
		public DateTime ReservedUntil { get; set; }
		public bool Fixed { get; set; }
		/// <summary>The client has built the battle (5007, 5009, 5010).</summary>
		public bool Loaded { get; set; }
		public bool IsReady { get; set; }
		public List<CoopActor> Actors { get; } = new List<CoopActor>();
		public int UltimatePoint { get; set; }
		/// <summary>Damage dealt to the enemies.</summary>
		public long Damage { get; set; }
		public bool RewardTaken { get; set; }
		public CoopHistory History { get; set; }

		public bool HasParty { get { return this.Actors.Count > 0; } }

		public bool IsIn { get { return this.PartyState == CoopPartyState.IN_BATTLE || this.PartyState == CoopPartyState.RESERVED; } }

		public Dictionary<string, object> ActorsWire(int _step)
		{
			Dictionary<string, object> wire = new Dictionary<string, object> {
				{ "actors", this.Actors.ConvertAll<object>(a => a.ToWire(_step)) },
				{ "name", this.Player.Name },
				{ "level", this.Player.Level },
				{ "position", this.Position },
				{ "icon_id", this.Player.IconId },
				{ "frame_id", this.Player.IconFrameId },
				{ "is_ready_ok", this.IsReady ? "true" : "false" },
			};
			return wire;
		}
	}

	/// <summary>One entry of a player's co-op history (5502); the room keeps it up to date.</summary>
	public sealed class CoopHistory
	{
		public CoopRoom Room { get; set; }
		public int PartyState { get; set; }
	}

	/// <summary>A room of the co-op battle server.</summary>
	public sealed class CoopRoom
	{
		public const int SERVER_ID = 1;

		public int Id { get; set; }
		public CoopBattle Battle { get; set; }
		/// <summary>"yyyy-MM-dd HH:mm:ss", sent back with the result and history requests.</summary>
		public string CreatedAt { get; set; }
		public DateTime Created { get; set; }
		public int CreatorPlayerId { get; set; }
		public string CreatorName { get; set; }
		public int CreatorLevel { get; set; }
		public int CreatorIconId { get; set; }
		public int CreatorIconFrameId { get; set; }
		public int State { get; set; } = CoopRoomState.ON_READY;
		/// <summary>The finish state (ON_FINISH_WIN, ...), once finished.</summary>
		public int FinishState { get; set; }
		/// <summary>Set when the first party enters: the interval runs until then.</summary>
		public DateTime? IntervalEnd { get; set; }
		public DateTime? BattleEnd { get; set; }
		public int BossStep { get; set; }
		public List<CoopActor> Enemies { get; } = new List<CoopActor>();
		public int BreakPoint { get; set; }
		public DateTime? BreakEnd { get; set; }
		public List<CoopRoomPlayer> Players { get; } = new List<CoopRoomPlayer>();
		public int MasterPlayerId { get; set; }
		/// <summary>Damage to the enemies by the actor that dealt it (the MVP has the most).</summary>
		public Dictionary<string, long> ActorDamage { get; } = new Dictionary<string, long>();

		public bool IsFinished { get { return this.State == CoopRoomState.ON_FINISH; } }

		public CoopRoomPlayer Find(int _playerId)
		{
			return this.Players.Find(p => p.PlayerId == _playerId);
		}

		/// <summary>Seats taken: reservations and parties still in the room (a suspended party keeps its seat).</summary>
		public int SeatsTaken(DateTime _now)
		{
			int seats = 0;
			foreach (CoopRoomPlayer player in this.Players) {
				if (this.HoldsSeat(player, _now)) {
					seats++;
				}
			}
			return seats;
		}

		public bool HoldsSeat(CoopRoomPlayer _player, DateTime _now)
		{
			if (_player.PartyState == CoopPartyState.RESERVED) {
				return _player.Fixed || _player.ReservedUntil > _now;
			}
			return _player.PartyState == CoopPartyState.IN_BATTLE || _player.PartyState == CoopPartyState.SUSPENDED;
		}

		public bool HasFreeSeat(DateTime _now)
		{
			return this.SeatsTaken(_now) < this.Battle.MaxPlayers;
		}

		/// <summary>The lowest seat no party in the room sits on.</summary>
		public int FreePosition(DateTime _now)
		{
			for (int position = 0; ; position++) {
				if (!this.Players.Exists(p => p.HasParty && p.Position == position && this.HoldsSeat(p, _now))) {
					return position;
				}
			}
		}

		public CoopActor FindEnemy(string _actorId)
		{
			return this.Enemies.Find(e => e.ActorId == _actorId);
		}

		public CoopActor Boss
		{
			get { return this.Enemies.Find(e => e.IsBoss); }
		}

		/// <summary>The room's player whose character has this actor id.</summary>
		public CoopRoomPlayer OwnerOf(string _actorId)
		{
			return this.Players.Find(p => p.Actors.Exists(a => a.ActorId == _actorId));
		}

		/// <summary>Builds the enemies of a boss step; a boss of the same character keeps its hp.</summary>
		public void SetStep(int _step)
		{
			CoopActor oldBoss = this.Boss;
			this.BossStep = _step;
			this.Enemies.Clear();
			List<object> rows = this.Battle.StepEnemies(_step);
			for (int i = 0; i < rows.Count; i++) {
				Dictionary<string, object> row = rows[i] as Dictionary<string, object>;
				CoopActor enemy = new CoopActor {
					ActorId = string.Format(CultureInfo.InvariantCulture, "E{0}_{1}", _step + 1, i + 1),
					Row = row,
					IsBoss = row.GetInt("boss_flag") == 1,
					Hp = CoopBattle.EnemyHp(row),
					MaxHp = CoopBattle.EnemyHp(row),
				};
				if (enemy.IsBoss && oldBoss != null && oldBoss.Row.GetInt("character_id") == row.GetInt("character_id") && oldBoss.Row.GetInt("star") == row.GetInt("star")) {
					enemy.ActorId = oldBoss.ActorId;
					enemy.Hp = Math.Min(oldBoss.Hp, enemy.MaxHp);
				}
				this.Enemies.Add(enemy);
			}
		}

		public List<object> EnemiesWire()
		{
			return this.Enemies.ConvertAll<object>(e => e.ToWire(this.BossStep));
		}

		/// <summary>Seconds left of the interval (0 once the fight is on).</summary>
		public int IntervalLeft(DateTime _now)
		{
			if (this.State != CoopRoomState.ON_READY || this.IntervalEnd == null) {
				return this.State == CoopRoomState.ON_READY ? this.Battle.TimeInterval : 0;
			}
			return Math.Max(1, (int)Math.Ceiling((this.IntervalEnd.Value - _now).TotalSeconds));
		}

		/// <summary>Seconds left of the fight (its whole length before it starts).</summary>
		public int BattleLeft(DateTime _now)
		{
			if (this.State == CoopRoomState.ON_READY) {
				return this.Battle.TimeBattle;
			}
			if (this.State != CoopRoomState.ON_BATTLE || this.BattleEnd == null) {
				return 0;
			}
			return Math.Max(0, (int)Math.Ceiling((this.BattleEnd.Value - _now).TotalSeconds));
		}

		/// <summary>The room as a co-op request row (5505) or a matching answer (5501).</summary>
		public Dictionary<string, object> RequestWire(StandInServers _servers, Player _viewer, DateTime _now)
		{
			Dictionary<string, object> boss = this.Battle.Boss;
			bool firstMeet = this.CreatorPlayerId != 0 && this.CreatorPlayerId != _viewer.PlayerId && !_viewer.CoopMetPlayers.Contains(this.CreatorPlayerId);
			return new Dictionary<string, object> {
				{ "server_addr", StandInServers.HOST },
				{ "server_port", _servers.BattlePort },
				{ "room_id", this.Id },
				{ "connectbattle_id", this.Battle.Id },
				{ "event_id", this.Battle.EventId },
				{ "resources_id", this.Battle.ResourcesId },
				{ "difficulty", this.Battle.Difficulty },
				{ "unlock_level", this.Battle.UnlockLevel },
				{ "boss_character_id", boss.GetInt("character_id") },
				{ "boss_star", boss.GetInt("star") },
				{ "boss_level", boss.GetInt("level") },
				{ "boss_grade", boss.GetInt("grade") },
				{ "creator_player_name", this.CreatorName },
				{ "creator_icon_id", this.CreatorIconId },
				{ "creator_icon_frame_id", this.CreatorIconFrameId },
				{ "room_elapsed_at", (int)(_now - this.Created).TotalSeconds },
				{ "from_first_time", new Dictionary<string, object> { { "gem", this.Battle.FirstMeetGem }, { "is_valid", firstMeet } } },
			};
		}
	}

	/// <summary>
	/// The co-op state of one World: the battles, and the rooms of its co-op battle server. A room
	/// whose players are all gone stays open (a request for help) until its time is up.
	/// </summary>
	public sealed class CoopWorld
	{
		private static readonly ConditionalWeakTable<World, CoopWorld> worlds = new ConditionalWeakTable<World, CoopWorld>();

		private int nextRoomId = 1;

		private CoopWorld(World _world)
		{
			Dictionary<string, object> data = _world.ReadData("coop.json") as Dictionary<string, object>;
			foreach (object row in data["battles"] as List<object>) {
				CoopBattle battle = new CoopBattle(row as Dictionary<string, object>);
				this.Battles[battle.Id] = battle;
			}
			DateTime now = DateTime.UtcNow;
			foreach (object row in data["requests"] as List<object>) {
				Dictionary<string, object> request = row as Dictionary<string, object>;
				CoopRoom room = this.CreateRoom(this.Battles[request.GetInt("connectbattle_id")], now.AddSeconds(-request.GetInt("elapsed_seconds")));
				room.CreatorName = request.GetString("creator_name");
				room.CreatorLevel = request.GetInt("creator_level");
				room.CreatorIconId = request.GetInt("creator_icon_id");
				room.CreatorIconFrameId = request.GetInt("creator_icon_frame_id");
			}
		}

		/// <summary>Guards the rooms: handlers and the room clock both take it.</summary>
		public object Gate { get; } = new object();

		public Dictionary<int, CoopBattle> Battles { get; } = new Dictionary<int, CoopBattle>();

		public Dictionary<int, CoopRoom> Rooms { get; } = new Dictionary<int, CoopRoom>();

		public static CoopWorld Of(World _world)
		{
			return worlds.GetValue(_world, w => new CoopWorld(w));
		}

		public CoopRoom CreateRoom(CoopBattle _battle, DateTime _created)
		{
			CoopRoom room = new CoopRoom {
				Id = this.nextRoomId++,
				Battle = _battle,
				Created = _created,
				CreatedAt = _created.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				BreakPoint = _battle.MaxBreakPoint,
			};
			room.SetStep(0);
			this.Rooms[room.Id] = room;
			return room;
		}

		public CoopRoom FindRoom(int _roomId)
		{
			CoopRoom room;
			return this.Rooms.TryGetValue(_roomId, out room) ? room : null;
		}

		/// <summary>Rooms the player could join: not finished, a free seat, the player not in it.</summary>
		public List<CoopRoom> OpenRooms(Player _player, DateTime _now)
		{
			List<CoopRoom> rooms = new List<CoopRoom>();
			foreach (CoopRoom room in this.Rooms.Values) {
				if (room.IsFinished || room.CreatorPlayerId == _player.PlayerId || !room.HasFreeSeat(_now)) {
					continue;
				}
				CoopRoomPlayer seat = room.Find(_player.PlayerId);
				if (seat != null && room.HoldsSeat(seat, _now)) {
					continue;
				}
				if (seat != null && seat.PartyState != CoopPartyState.RESERVED) {
					continue;
				}
				rooms.Add(room);
			}
			rooms.Sort((a, b) => a.Id.CompareTo(b.Id));
			return rooms;
		}

		/// <summary>The running room where the player's party waits to come back (paused or dropped).</summary>
		public CoopRoom SuspendedRoom(Player _player)
		{
			foreach (CoopRoom room in this.Rooms.Values) {
				CoopRoomPlayer seat = room.Find(_player.PlayerId);
				if (!room.IsFinished && seat != null && seat.PartyState == CoopPartyState.SUSPENDED) {
					return room;
				}
			}
			return null;
		}
	}
}
