// Stands in for the co-op battle server (the Battle role's port, named by the game server's 5001):
// seat reservations, rooms and their players, the relay of each player's battle commands to the
// others, the notifications of the room, the room clock and the results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// The co-op battle server. Every client runs its own party (and the master client the enemies)
	/// and sends the commands that result with 5012; the server relays them to the other players,
	/// keeps the enemies' hp, the break gauge and who is defeated from them, and ends the room on a
	/// win, a defeat of every party or the end of its time.
	/// </summary>
	internal static class CoopBattleHandlers
	{
		/// <summary>State codes the client tells apart (PacketResponse).</summary>
		public const int STATE_BATTLE_FINISHED = 5001;
		public const int STATE_INVALID_ROOM = 5002;
		public const int STATE_EXCEED_ENTRY_LIMIT = 5009;
		public const int STATE_STAMINA_NOT_ENOUGH = 202;
		public const int STATE_LEVEL_NOT_ENOUGH = 5012;

		/// <summary>How often the room clock runs (real time).</summary>
		private const int CLOCK_MILLISECONDS = 200;

		/// <summary>First-meet bonuses a player can receive in all.</summary>
		public const int FIRST_MEET_LIMIT = 5;

		private static readonly ConditionalClock clocks = new ConditionalClock();

		#region Reservation (5003, 5004, 5005)

		/// <summary>
		/// 5003 {room_id} -> a seat: {connectbattle_id, difficulty, room_id, time_reserve (seconds to
		/// form the party)}; a party suspended in the running room comes back with {..., cached_actors}
		/// instead. 5002 no such room, 5001 finished, 5009 full.
		/// </summary>
		[Packet(5003, ServerRole.Battle)]
		private static Dictionary<string, object> EntryReservation(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				CoopRoom room = coop.FindRoom(_request.GetInt("room_id"));
				if (room == null) {
					return State(STATE_INVALID_ROOM);
				}
				Tick(_session.Servers, room, now);
				if (room.IsFinished) {
					return State(STATE_BATTLE_FINISHED);
				}
				CoopRoomPlayer seat = room.Find(_session.Player.PlayerId);
				if (seat != null && seat.HasParty && (seat.PartyState == CoopPartyState.SUSPENDED || seat.PartyState == CoopPartyState.IN_BATTLE)) {
					return new Dictionary<string, object> {
						{ "connectbattle_id", room.Battle.Id },
						{ "difficulty", room.Battle.Difficulty },
						{ "room_id", room.Id },
						{ "cached_actors", seat.Actors.ConvertAll<object>(a => a.ToWire(room.BossStep)) },
					};
				}
				if (seat == null || !room.HoldsSeat(seat, now)) {
					if (!room.HasFreeSeat(now)) {
						return State(STATE_EXCEED_ENTRY_LIMIT);
					}
					if (seat != null) {
						room.Players.Remove(seat);
					}
					seat = new CoopRoomPlayer { Player = _session.Player, PartyState = CoopPartyState.RESERVED };
					room.Players.Add(seat);
				}
				seat.ReservedUntil = now.AddSeconds(room.Battle.TimeReserve);
				return new Dictionary<string, object> {
					{ "connectbattle_id", room.Battle.Id },
					{ "difficulty", room.Battle.Difficulty },
					{ "room_id", room.Id },
					{ "time_reserve", room.Battle.TimeReserve },
				};
			}
		}

		/// <summary>5004 {room_id} -> {}: gives the reserved seat up.</summary>
		[Packet(5004, ServerRole.Battle)]
		private static Dictionary<string, object> ReserveCancel(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room = coop.FindRoom(_request.GetInt("room_id"));
				CoopRoomPlayer seat = room != null ? room.Find(_session.Player.PlayerId) : null;
				if (seat != null && seat.PartyState == CoopPartyState.RESERVED) {
					room.Players.Remove(seat);
				}
				return new Dictionary<string, object>();
			}
		}

		/// <summary>5005 {room_id} -> {}: the party is formed; the seat waits for the party's entry (5008). State 2 when the reservation has run out.</summary>
		[Packet(5005, ServerRole.Battle)]
		private static Dictionary<string, object> ReserveFixing(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				CoopRoom room = coop.FindRoom(_request.GetInt("room_id"));
				if (room == null) {
					return State(STATE_INVALID_ROOM);
				}
				Tick(_session.Servers, room, now);
				if (room.IsFinished) {
					return State(STATE_BATTLE_FINISHED);
				}
				CoopRoomPlayer seat = room.Find(_session.Player.PlayerId);
				if (seat == null || seat.PartyState != CoopPartyState.RESERVED || !room.HoldsSeat(seat, now)) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no reservation in this room" } };
				}
				seat.Fixed = true;
				return new Dictionary<string, object>();
			}
		}

		#endregion

		#region Entering (5006, 5007, 5008, 5009, 5010)

		/// <summary>
		/// 5006 {event_id, connectbattle_id, difficulty, characters} -> a new room with the sender as
		/// its creator and master on seat 0: {room_id, room_created_at, server_id, actors,
		/// require_stamina_fail, player}. The creator pays the battle's stamina (202 when short; 5012
		/// below the battle's level).
		/// </summary>
		[Packet(5006, ServerRole.Battle)]
		private static Dictionary<string, object> CreateRoom(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopBattle battle;
				if (!coop.Battles.TryGetValue(_request.GetInt("connectbattle_id"), out battle)) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no such co-op battle" } };
				}
				Player player = _session.Player;
				if (player.Level < battle.UnlockLevel) {
					return State(STATE_LEVEL_NOT_ENOUGH);
				}
				if (player.Stamina < battle.Stamina) {
					return State(STATE_STAMINA_NOT_ENOUGH);
				}
				List<CoopActor> actors = PartyActors(_session, _request["characters"] as List<object>);
				if (actors == null) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "not the player's characters" } };
				}
				player.Stamina -= battle.Stamina;

				DateTime now = DateTime.UtcNow;
				CoopRoom room = coop.CreateRoom(battle, now);
				room.CreatorPlayerId = player.PlayerId;
				room.CreatorName = player.Name;
				room.CreatorLevel = player.Level;
				room.CreatorIconId = player.IconId;
				room.CreatorIconFrameId = player.IconFrameId;
				CoopRoomPlayer seat = new CoopRoomPlayer { Player = player, Position = 0 };
				seat.Actors.AddRange(actors);
				room.Players.Add(seat);
				Enter(_session, room, seat, now);
				return new Dictionary<string, object> {
					{ "room_id", room.Id },
					{ "room_created_at", room.CreatedAt },
					{ "server_id", CoopRoom.SERVER_ID },
					{ "actors", seat.Actors.ConvertAll<object>(a => a.ToWire(room.BossStep)) },
					{ "require_stamina_fail", battle.RequireStaminaFail },
					{ "player", PlayerHandlers.PlayerJson(player) },
				};
			}
		}

		/// <summary>
		/// 5008 {room_id, characters} -> the room with its parties: {players: {player id: {actors,
		/// name, level, position, icon_id, frame_id, is_ready_ok}}, room_created_at, server_id,
		/// master_player_id}. Needs a reserved seat, or the player's party already in the room (a
		/// rejoin). 5001 finished, 5009 full.
		/// </summary>
		[Packet(5008, ServerRole.Battle)]
		private static Dictionary<string, object> JoinRoom(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				CoopRoom room = coop.FindRoom(_request.GetInt("room_id"));
				if (room == null) {
					return State(STATE_INVALID_ROOM);
				}
				Tick(_session.Servers, room, now);
				if (room.IsFinished) {
					return State(STATE_BATTLE_FINISHED);
				}
				CoopRoomPlayer seat = room.Find(_session.Player.PlayerId);
				if (seat == null || !room.HoldsSeat(seat, now)) {
					return State(room.HasFreeSeat(now) ? STATE_INVALID_ROOM : STATE_EXCEED_ENTRY_LIMIT);
				}
				if (!seat.HasParty) {
					List<CoopActor> actors = PartyActors(_session, _request["characters"] as List<object>);
					if (actors == null) {
						return new Dictionary<string, object> { { "state_code", 2 }, { "error", "not the player's characters" } };
					}
					seat.Position = room.FreePosition(now);
					seat.Actors.AddRange(actors);
				}
				Enter(_session, room, seat, now);

				Dictionary<string, object> players = new Dictionary<string, object>();
				foreach (CoopRoomPlayer other in room.Players) {
					if (other.HasParty && other.PartyState == CoopPartyState.IN_BATTLE) {
						players[other.PlayerId.ToString()] = other.ActorsWire(room.BossStep);
					}
				}
				return new Dictionary<string, object> {
					{ "players", players },
					{ "room_created_at", room.CreatedAt },
					{ "server_id", CoopRoom.SERVER_ID },
					{ "master_player_id", room.MasterPlayerId },
				};
			}
		}

		/// <summary>5007 {room_id} -> the creator's battle is built: {time_interval, time_battle, max_break_point}.</summary>
		[Packet(5007, ServerRole.Battle)]
		private static Dictionary<string, object> BattleStart(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				CoopRoom room;
				CoopRoomPlayer seat;
				Dictionary<string, object> error = FindSeat(_session, _request, out room, out seat);
				if (error != null) {
					return error;
				}
				seat.Loaded = true;
				return new Dictionary<string, object> {
					{ "time_interval", room.IntervalLeft(now) },
					{ "time_battle", room.BattleLeft(now) },
					{ "max_break_point", room.Battle.MaxBreakPoint },
				};
			}
		}

		/// <summary>
		/// 5009 (join) and 5010 (rejoin) {room_id} -> the room as it stands: {time_interval,
		/// time_battle, ultimate_point, max_break_point, break_point, boss_step, master_player_id,
		/// players: {"0": {actors: enemies}, player id: {actors}}}; the others get 5016 with the
		/// newcomer.
		/// </summary>
		[Packet(5009, ServerRole.Battle)]
		[Packet(5010, ServerRole.Battle)]
		private static Dictionary<string, object> JoinBattleStart(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				CoopRoom room;
				CoopRoomPlayer seat;
				Dictionary<string, object> error = FindSeat(_session, _request, out room, out seat);
				if (error != null) {
					return error;
				}
				seat.Loaded = true;
				if (room.State == CoopRoomState.ON_BATTLE) {
					seat.IsReady = true;
				}

				Dictionary<string, object> players = new Dictionary<string, object> {
					{ "0", new Dictionary<string, object> { { "actors", room.EnemiesWire() } } },
				};
				foreach (CoopRoomPlayer other in room.Players) {
					if (other.HasParty && other.PartyState == CoopPartyState.IN_BATTLE) {
						players[other.PlayerId.ToString()] = new Dictionary<string, object> {
							{ "actors", other.Actors.ConvertAll<object>(a => a.ToWire(room.BossStep)) },
						};
					}
				}
				PushAll(room, JoinNotification(room, seat, false), seat.PlayerId);
				return new Dictionary<string, object> {
					{ "time_interval", room.IntervalLeft(now) },
					{ "time_battle", room.BattleLeft(now) },
					{ "ultimate_point", seat.UltimatePoint },
					{ "max_break_point", room.Battle.MaxBreakPoint },
					{ "break_point", room.BreakPoint },
					{ "boss_step", room.BossStep },
					{ "master_player_id", room.MasterPlayerId },
					{ "players", players },
				};
			}
		}

		#endregion

		#region Waiting and fighting (5011, 5012, 5014, 5015, 5038)

		/// <summary>5038 {room_id, is_ok} -> no answer; everyone in the room (the sender too) gets 5039 {player_id, is_ok}.</summary>
		[Packet(5038, ServerRole.Battle)]
		private static Dictionary<string, object> SendReady(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				if (FindSeat(_session, _request, out room, out seat) != null) {
					return null;
				}
				seat.IsReady = Convert.ToBoolean(_request["is_ok"]);
				PushAll(room, new Dictionary<string, object> {
					{ "packet_type", 5039 },
					{ "player_id", seat.PlayerId },
					{ "is_ok", seat.IsReady },
				}, 0);
				return null;
			}
		}

		/// <summary>5014 {room_id} -> {}: the master ends the interval; everyone gets 5019 and the fight starts. State 2 from a player who is not the master.</summary>
		[Packet(5014, ServerRole.Battle)]
		private static Dictionary<string, object> FinishTimeInterval(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				Dictionary<string, object> error = FindSeat(_session, _request, out room, out seat);
				if (error != null) {
					return error;
				}
				if (room.MasterPlayerId != seat.PlayerId) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "only the master starts the battle" } };
				}
				if (room.State == CoopRoomState.ON_READY) {
					StartFight(room, DateTime.UtcNow);
				}
				return new Dictionary<string, object>();
			}
		}

		/// <summary>
		/// 5012 {room_id, commands: [{actorId, method, param}], skill_points, ultimate_point} -> no
		/// answer; the other players get 5012 {player_id, commands}. Damage to the enemies, defeats
		/// and boss hits are counted: the boss breaks (5023), changes step (5022) and the room ends
		/// (5043) as they say; a party whose characters are all defeated is out (5017 party_state 3).
		/// </summary>
		[Packet(5012, ServerRole.Battle)]
		private static Dictionary<string, object> Bridge(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				if (FindSeat(_session, _request, out room, out seat) != null) {
					return null;
				}
				DateTime now = DateTime.UtcNow;
				Tick(_session.Servers, room, now);
				List<object> commands = _request["commands"] as List<object>;
				if (commands == null) {
					return null;
				}
				Dictionary<string, object> skillPoints = _request.ContainsKey("skill_points") ? _request["skill_points"] as Dictionary<string, object> : null;
				if (skillPoints != null) {
					foreach (KeyValuePair<string, object> point in skillPoints) {
						CoopActor actor = seat.Actors.Find(a => a.ActorId == point.Key);
						if (actor != null) {
							actor.SkillPoint = Convert.ToInt32(point.Value);
						}
					}
				}
				if (_request.ContainsKey("ultimate_point")) {
					seat.UltimatePoint = _request.GetInt("ultimate_point");
				}
				if (room.State == CoopRoomState.ON_BATTLE) {
					PushAll(room, new Dictionary<string, object> {
						{ "packet_type", 5012 },
						{ "player_id", seat.PlayerId },
						{ "commands", commands },
					}, seat.PlayerId);
					foreach (object command in commands) {
						if (room.State != CoopRoomState.ON_BATTLE) {
							break;
						}
						ApplyCommand(room, seat, command as Dictionary<string, object>, now);
					}
				}
				return null;
			}
		}

		/// <summary>5011 {room_id, commands} -> no answer; the others get 5011 {player_id, commands} (the ultimate burst staging).</summary>
		[Packet(5011, ServerRole.Battle)]
		private static Dictionary<string, object> Ultimate(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				if (FindSeat(_session, _request, out room, out seat) == null) {
					PushAll(room, new Dictionary<string, object> {
						{ "packet_type", 5011 },
						{ "player_id", seat.PlayerId },
						{ "commands", _request["commands"] },
					}, seat.PlayerId);
				}
				return null;
			}
		}

		/// <summary>5015 {room_id, id, msg} -> no answer; everyone in the room (the sender too) gets 5021 {id: sender's player id, msg}.</summary>
		[Packet(5015, ServerRole.Battle)]
		private static Dictionary<string, object> Emoji(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				if (FindSeat(_session, _request, out room, out seat) == null) {
					PushAll(room, new Dictionary<string, object> {
						{ "packet_type", 5021 },
						{ "id", seat.PlayerId },
						{ "msg", _request.GetString("msg", string.Empty) },
					}, 0);
				}
				return null;
			}
		}

		#endregion

		#region Leaving (5013)

		/// <summary>
		/// 5013 {room_id, party_state: 4 leave or 5 pause} -> {party_state}; the others get 5017
		/// {player_id, party_state}, and 5018 when the master changes. A paused party keeps its seat
		/// for a rejoin.
		/// </summary>
		[Packet(5013, ServerRole.Battle)]
		private static Dictionary<string, object> LeaveRoom(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				Dictionary<string, object> error = FindSeat(_session, _request, out room, out seat);
				// A finished room is always left: only a seat not the sender's is refused.
				if (error != null && (seat == null || seat.Session != _session)) {
					return error;
				}
				int state = _request.GetInt("party_state", CoopPartyState.LEFT) == CoopPartyState.SUSPENDED ? CoopPartyState.SUSPENDED : CoopPartyState.LEFT;
				if (seat.PartyState == CoopPartyState.IN_BATTLE) {
					SetPartyState(room, seat, state);
					seat.Loaded = false;
					PushAll(room, new Dictionary<string, object> {
						{ "packet_type", 5017 },
						{ "player_id", seat.PlayerId },
						{ "party_state", state },
					}, seat.PlayerId);
					ChooseMaster(room);
				}
				return new Dictionary<string, object> { { "party_state", state } };
			}
		}

		#endregion

		#region Synchronising (5045, 5046, 5047)

		/// <summary>5045 {room_id, position} -> no answer; the sender gets 5016 (from_sync) with the party on that seat.</summary>
		[Packet(5045, ServerRole.Battle)]
		private static Dictionary<string, object> SyncJoin(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				if (FindSeat(_session, _request, out room, out seat) == null) {
					int position = _request.GetInt("position");
					CoopRoomPlayer other = room.Players.Find(p => p.HasParty && p.PartyState == CoopPartyState.IN_BATTLE && p.Position == position);
					if (other != null) {
						_session.Push(JoinNotification(room, other, true));
					}
				}
				return null;
			}
		}

		/// <summary>5046 {room_id} -> 5046 {boss_step, enemies}: the enemies as the server has them.</summary>
		[Packet(5046, ServerRole.Battle)]
		private static Dictionary<string, object> SyncEnemies(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				Dictionary<string, object> error = FindSeat(_session, _request, out room, out seat);
				if (error != null) {
					return error;
				}
				return new Dictionary<string, object> {
					{ "boss_step", room.BossStep },
					{ "enemies", room.EnemiesWire() },
				};
			}
		}

		/// <summary>5047 {room_id} -> 5047 {enemies: {actor id: hp}}.</summary>
		[Packet(5047, ServerRole.Battle)]
		private static Dictionary<string, object> SyncEnemiesHp(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room;
				CoopRoomPlayer seat;
				Dictionary<string, object> error = FindSeat(_session, _request, out room, out seat);
				if (error != null) {
					return error;
				}
				Dictionary<string, object> hps = new Dictionary<string, object>();
				foreach (CoopActor enemy in room.Enemies) {
					hps[enemy.ActorId] = enemy.Defeated ? 0 : enemy.Hp;
				}
				return new Dictionary<string, object> { { "enemies", hps } };
			}
		}

		#endregion

		#region Result (5504)

		/// <summary>
		/// 5504 {room_id, room_created_at} -> {rewards: {level, reward_exp, mvp_actor_id, reward_items:
		/// [{content_type, item_id, amount, reward_flag}], remain_first_meet: {is_valid, remains}},
		/// player}. A win gives the battle's exp, mana and items, and a present of the first-meet gems
		/// when it met a player for the first time; a defeat or a time-out gives nothing. Given once; state 2
		/// while the party's battle is not over.
		/// </summary>
		[Packet(5504, ServerRole.Battle)]
		private static Dictionary<string, object> Result(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room = coop.FindRoom(_request.GetInt("room_id"));
				CoopRoomPlayer seat = room != null ? room.Find(_session.Player.PlayerId) : null;
				if (seat == null || room.CreatedAt != _request.GetString("room_created_at")) {
					return State(STATE_INVALID_ROOM);
				}
				Tick(_session.Servers, room, DateTime.UtcNow);
				Player player = _session.Player;
				bool won = room.FinishState == CoopRoomState.ON_FINISH_WIN && seat.PartyState == CoopPartyState.FINISHED;
				bool lost = seat.PartyState == CoopPartyState.DEFEATED || (room.IsFinished && !won);
				if (!won && !lost) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "the battle is not over" } };
				}

				List<object> items = new List<object>();
				Dictionary<string, object> firstMeet = new Dictionary<string, object> { { "is_valid", false }, { "remains", FirstMeetRemains(player) } };
				int exp = 0;
				if (won && !seat.RewardTaken) {
					seat.RewardTaken = true;
					exp = room.Battle.RewardExp;
					player.Exp += exp;
					player.Mana += room.Battle.RewardMana;
					items.Add(RewardItem(1, 0, room.Battle.RewardMana, 1));
					foreach (object row in room.Battle.RewardItems) {
						Dictionary<string, object> item = row as Dictionary<string, object>;
						if (CoopParties.GiveItem(player, item.GetInt("item_id"), item.GetInt("num"))) {
							items.Add(RewardItem(3, item.GetInt("item_id"), item.GetInt("num"), 1));
						}
					}
					int met = 0;
					foreach (CoopRoomPlayer other in room.Players) {
						if (other.PlayerId != player.PlayerId && other.HasParty && other.PartyState != CoopPartyState.RESERVED && player.CoopMetPlayers.Add(other.PlayerId)) {
							met++;
						}
					}
					if (met > 0 && FirstMeetRemains(player) > 0) {
						player.CoopFirstMeetsReceived++;
						player.AddPresent(new Content { Type = Content.GEM, Amount = room.Battle.FirstMeetGem }, HomeHandlers.COMMENT_FIRST_MEET, null, DateTimeOffset.UtcNow.AddDays(PlayerCoreData.PRESENT_DAYS).ToUnixTimeSeconds());
						items.Add(RewardItem(2, 0, room.Battle.FirstMeetGem, 3));
						firstMeet["is_valid"] = true;
						firstMeet["remains"] = FirstMeetRemains(player);
					}
				}

				string mvpActorId = string.Empty;
				long best = 0;
				foreach (KeyValuePair<string, long> damage in room.ActorDamage) {
					if (damage.Value > best) {
						best = damage.Value;
						mvpActorId = damage.Key;
					}
				}
				return new Dictionary<string, object> {
					{ "rewards", new Dictionary<string, object> {
						{ "level", player.Level },
						{ "reward_exp", exp },
						{ "mvp_actor_id", mvpActorId },
						{ "reward_items", items },
						{ "remain_first_meet", firstMeet },
					} },
					{ "player", PlayerHandlers.PlayerJson(player) },
				};
			}
		}

		private static int FirstMeetRemains(Player _player)
		{
			return Math.Max(0, FIRST_MEET_LIMIT - _player.CoopFirstMeetsReceived);
		}

		private static Dictionary<string, object> RewardItem(int _contentType, int _itemId, int _amount, int _rewardFlag)
		{
			return new Dictionary<string, object> {
				{ "content_type", _contentType },
				{ "item_id", _itemId },
				{ "amount", _amount },
				{ "reward_flag", _rewardFlag },
			};
		}

		#endregion

		#region Room logic

		/// <summary>The party's characters by id, as room actors; null when one is not the player's.</summary>
		private static List<CoopActor> PartyActors(Session _session, List<object> _characterIds)
		{
			Player player = _session.Player;
			if (_characterIds == null || _characterIds.Count == 0) {
				return null;
			}
			List<CoopActor> actors = new List<CoopActor>();
			foreach (object id in _characterIds) {
				int characterId = Convert.ToInt32(id);
				Dictionary<string, object> row = CoopParties.CharacterRow(player, characterId);
				if (row == null) {
					return null;
				}
				int hp = CoopParties.MaxHp(player, characterId);
				actors.Add(new CoopActor {
					ActorId = string.Format("P{0}_{1}", player.PlayerId, actors.Count + 1),
					Row = row,
					Hp = hp,
					MaxHp = hp,
				});
			}
			return actors;
		}

		/// <summary>The party enters: it is in the battle, its history entry is made, the interval starts with the first party.</summary>
		private static void Enter(Session _session, CoopRoom _room, CoopRoomPlayer _seat, DateTime _now)
		{
			_seat.Session = _session;
			_seat.Loaded = false;
			SetPartyState(_room, _seat, CoopPartyState.IN_BATTLE);
			if (_room.State == CoopRoomState.ON_READY && _room.IntervalEnd == null) {
				_room.IntervalEnd = _now.AddSeconds(_room.Battle.TimeInterval);
			}
			if (_seat.History == null) {
				_seat.History = new CoopHistory { Room = _room };
				_seat.Player.CoopHistories.Insert(0, _seat.History);
			}
			_seat.History.PartyState = _seat.PartyState;
			ChooseMaster(_room);
			EnsureClock(_session.Servers);
		}

		private static void SetPartyState(CoopRoom _room, CoopRoomPlayer _seat, int _state)
		{
			_seat.PartyState = _state;
			if (_seat.History != null) {
				_seat.History.PartyState = _state;
			}
		}

		private static Dictionary<string, object> FindSeat(Session _session, Dictionary<string, object> _request, out CoopRoom _room, out CoopRoomPlayer _seat)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			_room = coop.FindRoom(_request.GetInt("room_id"));
			_seat = _room != null ? _room.Find(_session.Player.PlayerId) : null;
			if (_seat == null || _seat.Session != _session) {
				return State(STATE_INVALID_ROOM);
			}
			if (_room.IsFinished && _seat.PartyState != CoopPartyState.IN_BATTLE) {
				return State(STATE_BATTLE_FINISHED);
			}
			return null;
		}

		private static Dictionary<string, object> JoinNotification(CoopRoom _room, CoopRoomPlayer _seat, bool _fromSync)
		{
			return new Dictionary<string, object> {
				{ "packet_type", 5016 },
				{ "joined_player_id", _seat.PlayerId },
				{ "joined_player_name", _seat.Player.Name },
				{ "joined_player_level", _seat.Player.Level },
				{ "joined_player_position", _seat.Position },
				{ "joined_player_icon_id", _seat.Player.IconId },
				{ "joined_player_frame_id", _seat.Player.IconFrameId },
				{ "joined_actors", _seat.Actors.ConvertAll<object>(a => a.ToWire(_room.BossStep)) },
				{ "from_sync", _fromSync ? "true" : "false" },
			};
		}

		/// <summary>Sends to every connected party of the room that has built its battle, but the one with _exceptPlayerId.</summary>
		private static void PushAll(CoopRoom _room, Dictionary<string, object> _message, int _exceptPlayerId)
		{
			foreach (CoopRoomPlayer player in _room.Players) {
				if (player.PlayerId == _exceptPlayerId || !player.Loaded || player.PartyState != CoopPartyState.IN_BATTLE && player.PartyState != CoopPartyState.DEFEATED && player.PartyState != CoopPartyState.FINISHED) {
					continue;
				}
				if (player.Session != null) {
					player.Session.Push(new Dictionary<string, object>(_message));
				}
			}
		}

		/// <summary>The master runs the enemies: the first party in the battle; 5018 tells the room of a change.</summary>
		private static void ChooseMaster(CoopRoom _room)
		{
			CoopRoomPlayer master = _room.Find(_room.MasterPlayerId);
			if (master != null && master.PartyState == CoopPartyState.IN_BATTLE) {
				return;
			}
			CoopRoomPlayer next = _room.Players.Where(p => p.HasParty && p.PartyState == CoopPartyState.IN_BATTLE).OrderBy(p => p.Position).FirstOrDefault();
			_room.MasterPlayerId = next != null ? next.PlayerId : 0;
			if (next != null) {
				PushAll(_room, new Dictionary<string, object> { { "packet_type", 5018 }, { "master_player_id", next.PlayerId } }, 0);
			}
		}

		/// <summary>The interval is over: the fight starts and its time runs (5019).</summary>
		private static void StartFight(CoopRoom _room, DateTime _now)
		{
			_room.State = CoopRoomState.ON_BATTLE;
			_room.BattleEnd = _now.AddSeconds(_room.Battle.TimeBattle);
			foreach (CoopRoomPlayer player in _room.Players) {
				if (player.PartyState == CoopPartyState.IN_BATTLE) {
					player.IsReady = true;
				}
			}
			PushAll(_room, new Dictionary<string, object> { { "packet_type", 5019 } }, 0);
		}

		/// <summary>Ends the room: the parties still in it have finished; everyone gets 5043 with the end.</summary>
		private static void Finish(CoopRoom _room, int _finishState)
		{
			_room.State = CoopRoomState.ON_FINISH;
			_room.FinishState = _finishState;
			foreach (CoopRoomPlayer player in _room.Players) {
				if (player.PartyState == CoopPartyState.IN_BATTLE || player.PartyState == CoopPartyState.SUSPENDED) {
					SetPartyState(_room, player, player.PartyState == CoopPartyState.IN_BATTLE ? CoopPartyState.FINISHED : CoopPartyState.LEFT);
				}
			}
			PushAll(_room, new Dictionary<string, object> {
				{ "packet_type", 5043 },
				{ "cur_room_state", CoopRoomState.ON_FINISH },
				{ "pre_room_state", _finishState },
			}, 0);
		}

		/// <summary>Counts one command of a party: hp changes and defeats of the enemies and of the parties' characters.</summary>
		private static void ApplyCommand(CoopRoom _room, CoopRoomPlayer _sender, Dictionary<string, object> _command, DateTime _now)
		{
			if (_command == null) {
				return;
			}
			string actorId = _command.GetString("actorId");
			string method = _command.GetString("method");
			List<object> param = _command.ContainsKey("param") ? _command["param"] as List<object> : new List<object>();
			CoopActor enemy = _room.FindEnemy(actorId);
			CoopRoomPlayer owner = enemy == null ? _room.OwnerOf(actorId) : null;
			CoopActor actor = enemy ?? (owner != null ? owner.Actors.Find(a => a.ActorId == actorId) : null);
			if (actor == null) {
				return;
			}
			switch (method) {
			case "ChangePhaseDamage":
				if (param.Count > 1 && !actor.Defeated) {
					int damage = Math.Max(0, Convert.ToInt32(param[1]));
					actor.Hp = Math.Max(0, actor.Hp - damage);
					if (enemy != null) {
						string attackerId = Convert.ToString(param[0]);
						CoopRoomPlayer attacker = _room.OwnerOf(attackerId) ?? _sender;
						attacker.Damage += damage;
						long total;
						_room.ActorDamage.TryGetValue(attackerId, out total);
						_room.ActorDamage[attackerId] = total + damage;
						if (enemy.IsBoss) {
							HitBoss(_room, enemy, attacker, _now);
						}
					}
				}
				break;
			case "AddHp":
			case "Heal":
				if (param.Count > 0 && !actor.Defeated) {
					actor.Hp = Math.Min(actor.MaxHp, Math.Max(0, actor.Hp + Convert.ToInt32(param[param.Count - 1])));
				}
				break;
			case "ChangePhaseRevive":
				if (param.Count > 1) {
					actor.Defeated = false;
					actor.Hp = Math.Min(actor.MaxHp, Math.Max(1, Convert.ToInt32(param[1])));
				}
				break;
			case "ChangePhaseDefeat":
				actor.Defeated = true;
				actor.Hp = 0;
				if (enemy != null && enemy.IsBoss) {
					CheckBossStep(_room, enemy);
				}
				else if (owner != null && owner.PartyState == CoopPartyState.IN_BATTLE && owner.Actors.All(a => a.Defeated)) {
					SetPartyState(_room, owner, CoopPartyState.DEFEATED);
					PushAll(_room, new Dictionary<string, object> {
						{ "packet_type", 5017 },
						{ "player_id", owner.PlayerId },
						{ "party_state", CoopPartyState.DEFEATED },
					}, 0);
					ChooseMaster(_room);
					if (!_room.Players.Exists(p => p.PartyState == CoopPartyState.IN_BATTLE || p.PartyState == CoopPartyState.SUSPENDED)) {
						Finish(_room, CoopRoomState.ON_FINISH_DEFEAT);
					}
				}
				break;
			}
		}

		/// <summary>A hit on the boss takes a break point; the last one breaks it for a while (5023).</summary>
		private static void HitBoss(CoopRoom _room, CoopActor _boss, CoopRoomPlayer _attacker, DateTime _now)
		{
			if (_room.BreakEnd == null && _room.BreakPoint > 0) {
				_room.BreakPoint--;
				if (_room.BreakPoint == 0) {
					_room.BreakEnd = _now.AddSeconds(_room.Battle.BreakSeconds);
				}
				PushAll(_room, new Dictionary<string, object> {
					{ "packet_type", 5023 },
					{ "break_point", _room.BreakPoint },
					{ "breaker_player_id", _attacker.PlayerId },
					{ "actor_id", _boss.ActorId },
				}, 0);
			}
			CheckBossStep(_room, _boss);
		}

		/// <summary>The boss fell to its step's hp: the next step comes (5022), or, at the last, the room is won.</summary>
		private static void CheckBossStep(CoopRoom _room, CoopActor _boss)
		{
			int last = _room.Battle.Steps.Count - 1;
			if (_room.BossStep < last && _boss.Hp <= _room.Battle.StepUntilHp(_room.BossStep)) {
				_boss.Defeated = false;
				_room.SetStep(_room.BossStep + 1);
				PushAll(_room, new Dictionary<string, object> {
					{ "packet_type", 5022 },
					{ "boss_step", _room.BossStep },
					{ "is_final", _room.BossStep == last },
					{ "enemies", _room.EnemiesWire() },
				}, 0);
			}
			else if (_room.BossStep == last && (_boss.Hp <= 0 || _boss.Defeated)) {
				Finish(_room, CoopRoomState.ON_FINISH_WIN);
			}
		}

		/// <summary>
		/// The room's clock: reservations run out, lost connections suspend their party, the interval
		/// ends (5019), a break ends (5023) and the fight's time runs out (5043).
		/// </summary>
		private static void Tick(StandInServers _servers, CoopRoom _room, DateTime _now)
		{
			_room.Players.RemoveAll(p => p.PartyState == CoopPartyState.RESERVED && !_room.HoldsSeat(p, _now));
			if (_room.IsFinished) {
				return;
			}
			List<Session> connected = _servers.GetSessions(ServerRole.Battle);
			foreach (CoopRoomPlayer player in _room.Players.ToList()) {
				if (player.PartyState == CoopPartyState.IN_BATTLE && player.Session != null && !connected.Contains(player.Session)) {
					SetPartyState(_room, player, CoopPartyState.SUSPENDED);
					player.Loaded = false;
					PushAll(_room, new Dictionary<string, object> {
						{ "packet_type", 5017 },
						{ "player_id", player.PlayerId },
						{ "party_state", CoopPartyState.SUSPENDED },
					}, player.PlayerId);
					ChooseMaster(_room);
				}
			}
			if (_room.State == CoopRoomState.ON_READY && _room.IntervalEnd != null && _now >= _room.IntervalEnd.Value) {
				StartFight(_room, _now);
			}
			if (_room.BreakEnd != null && _now >= _room.BreakEnd.Value) {
				_room.BreakEnd = null;
				_room.BreakPoint = _room.Battle.MaxBreakPoint;
				CoopActor boss = _room.Boss;
				PushAll(_room, new Dictionary<string, object> {
					{ "packet_type", 5023 },
					{ "break_point", _room.BreakPoint },
					{ "actor_id", boss != null ? boss.ActorId : string.Empty },
				}, 0);
			}
			if (_room.State == CoopRoomState.ON_BATTLE && _room.BattleEnd != null && _now >= _room.BattleEnd.Value) {
				Finish(_room, CoopRoomState.ON_FINISH_TIMEOUT);
			}
		}

		/// <summary>Runs the room clock while some party is in a room; it stops when none is.</summary>
		private static void EnsureClock(StandInServers _servers)
		{
			clocks.Ensure(_servers, CLOCK_MILLISECONDS, () => {
				CoopWorld coop = CoopWorld.Of(_servers.World);
				lock (coop.Gate) {
					DateTime now = DateTime.UtcNow;
					bool busy = false;
					foreach (CoopRoom room in coop.Rooms.Values) {
						Tick(_servers, room, now);
						busy |= !room.IsFinished && room.Players.Exists(p => p.PartyState == CoopPartyState.IN_BATTLE);
					}
					return busy;
				}
			});
		}

		private static Dictionary<string, object> State(int _stateCode)
		{
			return new Dictionary<string, object> { { "state_code", _stateCode } };
		}

		#endregion

		/// <summary>One timer per server set, running while its step answers true.</summary>
		private sealed class ConditionalClock
		{
			private readonly Dictionary<StandInServers, Timer> timers = new Dictionary<StandInServers, Timer>();

			public void Ensure(StandInServers _servers, int _milliseconds, Func<bool> _step)
			{
				lock (this.timers) {
					if (this.timers.ContainsKey(_servers)) {
						return;
					}
					Timer timer = null;
					timer = new Timer(_ => {
						bool busy;
						try {
							busy = _step();
						}
						catch (Exception e) {
							_servers.LogLine("[Battle] room clock: " + e);
							busy = false;
						}
						if (!busy) {
							lock (this.timers) {
								this.timers.Remove(_servers);
								timer.Dispose();
							}
						}
					}, null, _milliseconds, _milliseconds);
					this.timers[_servers] = timer;
				}
			}
		}
	}
}
