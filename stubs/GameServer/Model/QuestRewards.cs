// Stands in for the game server's rewards of quests, sweeps and star chests: mana, gems, stamina
// and experience through the player's contents (Model/A.cs), items and character experience on
// the player's characters and items (Model/Characters.cs), and the reply that carries them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class QuestRewards
	{
		/// <summary>The reply of a request that changed the player: the player, their characters and items.</summary>
		public static Dictionary<string, object> PlayerReply(Session _session)
		{
			return new Dictionary<string, object> {
				{ "player", PlayerHandlers.PlayerJson(_session.Player) },
				{ "characters", CharacterRows.CharactersJson(_session.Player, _session.Player.Characters.Keys) },
				{ "items", CharacterRows.ItemsJson(_session.Player) },
			};
		}

		/// <summary>
		/// 1 when the rewards fit, else the state of the first limit they would pass: 209 gems,
		/// 204 stamina (limits of the common master).
		/// </summary>
		public static int LimitState(Session _session, IEnumerable<QuestBook.Reward> _rewards)
		{
			Player player = _session.Player;
			int gems = _rewards.Where(r => r.Type == Content.GEM).Sum(r => r.Amount);
			int stamina = _rewards.Where(r => r.Type == Content.STAMINA).Sum(r => r.Amount);
			if (gems > 0 && (long)player.GemFree + player.GemPaid + gems > CommonValue(_session, "GEM_LIMIT", int.MaxValue)) {
				return Contents.STATE_LIMIT_GEM;
			}
			if (stamina > 0 && player.Stamina + stamina > CommonValue(_session, "STAMINA_LIMIT", int.MaxValue)) {
				return Contents.STATE_LIMIT_STAMINA;
			}
			return Contents.STATE_OK;
		}

		/// <summary>Gives rewards that fit (see LimitState): items to the player's items, the rest as the player's contents.</summary>
		public static void Give(Session _session, IEnumerable<QuestBook.Reward> _rewards)
		{
			foreach (QuestBook.Reward reward in _rewards) {
				if (reward.Type == Content.ITEM) {
					_session.Player.AddItem(reward.Id, reward.Amount);
				}
				else {
					Contents.Grant(_session, new Content { Type = reward.Type, Id = reward.Id, Amount = reward.Amount }, new Dictionary<string, object>());
				}
			}
		}

		public static void AddMana(Session _session, int _mana)
		{
			Contents.Grant(_session, new Content { Type = Content.MANA, Amount = _mana }, new Dictionary<string, object>());
		}

		/// <summary>Whether the player holds the character.</summary>
		public static bool HasCharacter(Session _session, int _characterId)
		{
			return _session.Player.Characters.ContainsKey(_characterId);
		}

		/// <summary>Gives one of each item id listed (an item at its limit stays at it).</summary>
		public static void GiveItems(Session _session, IEnumerable<int> _itemIds)
		{
			foreach (int itemId in _itemIds) {
				_session.Player.AddItem(itemId, 1);
			}
		}

		/// <summary>
		/// Adds experience to the held characters of a party; a character's level follows the
		/// character master's levels and stays at most the player's level.
		/// </summary>
		public static void AddCharacterExp(Session _session, IEnumerable<int> _characterIds, int _exp)
		{
			List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
			foreach (int characterId in _characterIds) {
				CharacterState character;
				if (_session.Player.Characters.TryGetValue(characterId, out character)) {
					int maxLevel = Math.Max(character.Level, _session.Player.Level);
					int capExp = maxLevel < levels.Count ? levels[maxLevel] : int.MaxValue;
					character.Exp = (int)Math.Min((long)character.Exp + _exp, capExp);
					character.Level = Math.Max(character.Level, GrowthMasters.LevelOf(levels, character.Exp, maxLevel));
				}
			}
		}

		/// <summary>A value of the common master that the client also reads, or _default.</summary>
		public static int CommonValue(Session _session, string _key, int _default)
		{
			return Masters.Common(_session).GetInt(_key, _default);
		}
	}
}
