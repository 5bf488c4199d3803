// Stands in for the game server's co-op lobby packets: open co-op requests, matching, the
// suspended battle, the battle's information, the co-op server's address, and the co-op history.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class CoopLobbyHandlers
	{
		/// <summary>5514 {} -> {count}: co-op requests (rooms with a free seat) the player could join.</summary>
		[Packet(5514)]
		private static Dictionary<string, object> Notification(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				return new Dictionary<string, object> { { "count", coop.OpenRooms(_session.Player, DateTime.UtcNow).Count } };
			}
		}

		/// <summary>
		/// 5513 {} -> {room: {server_addr, server_port, room_id, connectbattle_id, difficulty,
		/// is_rejoin}} of the running co-op battle the player's party was suspended in; {} when none.
		/// </summary>
		[Packet(5513)]
		private static Dictionary<string, object> JoiningRoom(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room = coop.SuspendedRoom(_session.Player);
				if (room == null) {
					return new Dictionary<string, object>();
				}
				return new Dictionary<string, object> {
					{ "room", new Dictionary<string, object> {
						{ "server_addr", StandInServers.HOST },
						{ "server_port", _session.Servers.BattlePort },
						{ "room_id", room.Id },
						{ "connectbattle_id", room.Battle.Id },
						{ "difficulty", room.Battle.Difficulty },
						{ "is_rejoin", true },
					} },
				};
			}
		}

		/// <summary>
		/// 5501 {} -> {room}: the oldest co-op request the player can join (the row of 5505, with the
		/// co-op server's address); {room: {}} when there is none.
		/// </summary>
		[Packet(5501)]
		private static Dictionary<string, object> Matching(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				CoopRoom room = coop.OpenRooms(_session.Player, now).FirstOrDefault(r => r.Battle.UnlockLevel <= _session.Player.Level);
				return new Dictionary<string, object> {
					{ "room", room != null ? room.RequestWire(_session.Servers, _session.Player, now) : new Dictionary<string, object>() },
				};
			}
		}

		/// <summary>5505 {} -> {rooms: [request rows]}: every co-op request the player can join, oldest first.</summary>
		[Packet(5505)]
		private static Dictionary<string, object> RequestList(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				DateTime now = DateTime.UtcNow;
				return new Dictionary<string, object> {
					{ "rooms", coop.OpenRooms(_session.Player, now).ConvertAll<object>(r => r.RequestWire(_session.Servers, _session.Player, now)) },
				};
			}
		}

		/// <summary>
		/// 5002 {connectbattle_id, difficulty} -> {stage_id, enemies (the first boss step, with
		/// connect_parameters), boss_step_hp: [max, first, second]}; state 2 for no such battle.
		/// </summary>
		[Packet(5002)]
		private static Dictionary<string, object> BattleInformation(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopBattle battle;
				if (!coop.Battles.TryGetValue(_request.GetInt("connectbattle_id"), out battle) || battle.Difficulty != _request.GetInt("difficulty")) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no such co-op battle" } };
				}
				CoopRoom template = new CoopRoom { Battle = battle };
				template.SetStep(0);
				return new Dictionary<string, object> {
					{ "stage_id", battle.StageId },
					{ "enemies", template.EnemiesWire() },
					{ "boss_step_hp", battle.BossStepHp() },
				};
			}
		}

		/// <summary>5001 {} -> {server_addr, server_port} of the co-op battle server.</summary>
		[Packet(5001)]
		private static Dictionary<string, object> DistributeServer(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> {
				{ "server_addr", StandInServers.HOST },
				{ "server_port", _session.Servers.BattlePort },
			};
		}

		/// <summary>
		/// 5502 {} -> {history: [{server_id, room_id, room_created_at, resources_id, boss_*,
		/// creator_*, difficulty, state_party, state_room}]}: the player's co-op battles, newest first.
		/// </summary>
		[Packet(5502)]
		private static Dictionary<string, object> Histories(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				List<object> history = new List<object>();
				foreach (CoopHistory entry in _session.Player.CoopHistories) {
					CoopRoom room = entry.Room;
					Dictionary<string, object> row = RoomSummary(room, entry.PartyState);
					row["creator_name"] = room.CreatorName;
					row["creator_level"] = room.CreatorLevel;
					row["creator_icon_id"] = room.CreatorIconId;
					row["creator_icon_frame_id"] = room.CreatorIconFrameId;
					history.Add(row);
				}
				return new Dictionary<string, object> { { "history", history } };
			}
		}

		/// <summary>
		/// 5503 (from the history) and 5506 (from the result) {server_id, room_id, room_created_at} ->
		/// {detail: {the room's summary, player: {name, icon_id, icon_frame_id, damage}, ranking:
		/// [players by damage]}}; state 2 for a room the player was not in.
		/// </summary>
		[Packet(5503)]
		[Packet(5506)]
		private static Dictionary<string, object> HistoryDetail(Session _session, Dictionary<string, object> _request)
		{
			CoopWorld coop = CoopWorld.Of(_session.World);
			lock (coop.Gate) {
				CoopRoom room = coop.FindRoom(_request.GetInt("room_id"));
				CoopRoomPlayer seat = room != null ? room.Find(_session.Player.PlayerId) : null;
				if (seat == null || seat.History == null || room.CreatedAt != _request.GetString("room_created_at")) {
					return new Dictionary<string, object> { { "state_code", 2 }, { "error", "not one of the player's co-op battles" } };
				}
				Dictionary<string, object> detail = RoomSummary(room, seat.History.PartyState);
				detail["player"] = new Dictionary<string, object> {
					{ "name", seat.Player.Name },
					{ "icon_id", seat.Player.IconId },
					{ "icon_frame_id", seat.Player.IconFrameId },
					{ "damage", seat.Damage },
				};
				detail["ranking"] = room.Players
					.Where(p => p.History != null)
					.OrderByDescending(p => p.Damage)
					.Select(p => (object)new Dictionary<string, object> {
						{ "player_id", p.PlayerId },
						{ "name", p.Player.Name },
						{ "level", p.Player.Level },
						{ "icon_id", p.Player.IconId },
						{ "icon_frame_id", p.Player.IconFrameId },
						{ "damage", p.Damage },
					})
					.ToList();
				return new Dictionary<string, object> { { "detail", detail } };
			}
		}

		/// <summary>What the history row and its detail show of a room.</summary>
		private static Dictionary<string, object> RoomSummary(CoopRoom _room, int _partyState)
		{
			Dictionary<string, object> boss = _room.Battle.Boss;
			return new Dictionary<string, object> {
				{ "server_id", CoopRoom.SERVER_ID },
				{ "room_id", _room.Id },
				{ "room_created_at", _room.CreatedAt },
				{ "resources_id", _room.Battle.ResourcesId },
				{ "boss_character_id", boss.GetInt("character_id") },
				{ "boss_star", boss.GetInt("star") },
				{ "boss_level", boss.GetInt("level") },
				{ "boss_grade", boss.GetInt("grade") },
				{ "difficulty", _room.Battle.Difficulty },
				{ "state_party", _partyState },
				{ "state_room", _room.IsFinished ? _room.FinishState : _room.State },
			};
		}
	}
}
