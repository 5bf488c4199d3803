// Stands in for the co-op battle server's look at the players' own data (Model/Characters.cs): the
// characters a party is formed of, their hp, and the items a win gives.
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>The co-op server's view of a player's characters and item stock.</summary>
	internal static class CoopParties
	{
		/// <summary>One of the player's characters as the client's Character reads it; null when the player does not hold it.</summary>
		public static Dictionary<string, object> CharacterRow(Player _player, int _characterId)
		{
			return _player.Characters.ContainsKey(_characterId) ? CharacterRows.CharacterRow(_player, _characterId) : null;
		}

		/// <summary>The character's full hp: its base hp raised by its orbs, plus its equipment's.</summary>
		public static int MaxHp(Player _player, int _characterId)
		{
			CharacterState state = _player.Characters[_characterId];
			int hp = CharacterRows.BaseParameters(_player.Catalog.Character(_characterId), state)["hp"] * (100 + CharacterRows.OrbParameters(_player, state)["hp"]) / 100;
			foreach (long[] slots in state.Equipped.Values) {
				foreach (long sequenceId in slots) {
					EquipmentState piece;
					if (sequenceId != 0 && _player.Equipments.TryGetValue(sequenceId, out piece)) {
						hp += CharacterRows.EquipmentParameters(_player.Catalog, piece)["hp"];
					}
				}
			}
			return hp;
		}

		/// <summary>Adds _num of an item to the player's stock; false (nothing given) past the item's limit.</summary>
		public static bool GiveItem(Player _player, int _itemId, int _num)
		{
			return _player.AddItem(_itemId, _num);
		}
	}
}
