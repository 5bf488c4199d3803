// Stands in for the game server's player packets: 201 player info, and the player JSON that
// every reply that changes the player carries.
using System;
using System.Collections.Generic;

namespace GameServer
{
	internal static class PlayerHandlers
	{
		/// <summary>The player as the client's Player model reads it (the "player" JSON).</summary>
		public static string PlayerJson(Player _player)
		{
			return Json.Serialize(new Dictionary<string, object> {
				{ "player_id", _player.PlayerId },
				{ "name", _player.Name },
				{ "comment", _player.Comment },
				{ "level", _player.Level },
				{ "exp", _player.Exp },
				{ "mana", _player.Mana },
				{ "gem_free", _player.GemFree },
				{ "gem_paid", _player.GemPaid },
				{ "stamina", _player.Stamina },
				{ "stamina_max", _player.StaminaMax },
				{ "stamina_recover_interval", _player.StaminaRecoverInterval },
				{ "stamina_recover_remain_time", Math.Max(0, _player.StaminaMax - _player.Stamina) * _player.StaminaRecoverInterval },
				{ "equipment_max", _player.EquipmentMax },
				{ "follow_limit", _player.FollowLimit },
				{ "follow_num", _player.Follows.Count },
				{ "icon_id", _player.IconId },
				{ "icon_frame_id", _player.IconFrameId },
				{ "guild_id", _player.GuildId },
			});
		}

		/// <summary>201 {} -> {player}</summary>
		[Packet(201)]
		private static Dictionary<string, object> PlayerInfo(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "player", PlayerJson(_session.Player) } };
		}
	}
}
