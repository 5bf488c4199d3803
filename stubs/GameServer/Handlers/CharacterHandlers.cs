// Stands in for the game server's character, item, equipment and party packets.
using System.Collections.Generic;

namespace GameServer
{
	internal static class CharacterHandlers
	{
		/// <summary>301 {} -> {characters: JSON object of the player's characters by id}</summary>
		[Packet(301)]
		private static Dictionary<string, object> CharacterList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "characters", Json.Serialize(new Dictionary<string, object>()) } };
		}

		/// <summary>501 {} -> {items: JSON object of the player's items by id}</summary>
		[Packet(501)]
		private static Dictionary<string, object> ItemList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "items", Json.Serialize(new Dictionary<string, object>()) } };
		}

		/// <summary>1702 {} -> {equipments: JSON object of the player's equipment by sequence id}</summary>
		[Packet(1702)]
		private static Dictionary<string, object> EquipmentList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "equipments", Json.Serialize(new Dictionary<string, object>()) } };
		}

		/// <summary>402 {player_id, party_id} -> the party</summary>
		[Packet(402)]
		private static Dictionary<string, object> Party(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "party_id", _request.GetInt("party_id") } };
		}
	}
}
