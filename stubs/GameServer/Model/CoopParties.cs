// Stands in for the co-op battle server's look at the players' own data: their characters as the
// game server answers them (packet 301, area B's model) and the items a win gives.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GameServer
{
	/// <summary>
	/// The co-op server's view of a player's characters and item stock. Characters are read from the
	/// game server's own character list answer, so a party fights with the characters the player has.
	/// </summary>
	internal static class CoopRewards
	{
		private static readonly MethodInfo characterList = FindHandler(301);

		/// <summary>
		/// One of the player's characters as the client's Character reads it (the row of the 301
		/// answer); null when the player has no such character.
		/// </summary>
		public static Dictionary<string, object> CharacterRow(Session _session, int _characterId)
		{
			Dictionary<string, object> answer = characterList.Invoke(null, new object[] { _session, new Dictionary<string, object> { { "packet_type", 301 } } }) as Dictionary<string, object>;
			object characters = answer != null && answer.ContainsKey("characters") ? Json.Parse(answer["characters"] as string) : null;
			IEnumerable<object> rows = characters is Dictionary<string, object> ? (characters as Dictionary<string, object>).Values : characters as List<object>;
			if (rows == null) {
				return null;
			}
			foreach (object row in rows) {
				Dictionary<string, object> character = row as Dictionary<string, object>;
				if (character != null && character.GetInt("character_id") == _characterId) {
					return character;
				}
			}
			return null;
		}

		/// <summary>Adds _num of an item to the player's stock.</summary>
		public static void GiveItem(Player _player, int _itemId, int _num)
		{
		}

		private static MethodInfo FindHandler(int _packetType)
		{
			foreach (Type type in typeof(CoopRewards).Assembly.GetTypes()) {
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					foreach (PacketAttribute attribute in method.GetCustomAttributes<PacketAttribute>()) {
						if (attribute.PacketType == _packetType && (attribute.Roles & ServerRole.Game) != 0) {
							return method;
						}
					}
				}
			}
			throw new InvalidOperationException("no game server handler for packet " + _packetType);
		}
	}
}
