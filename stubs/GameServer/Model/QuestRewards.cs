// Stands in for the game server's rewards of quests, sweeps and star chests: mana, gems, stamina,
// items and experience given to the player and the party, and the reply that carries them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	internal static class QuestRewards
	{
		public const int CONTENT_MANA = 1;
		public const int CONTENT_GEM = 2;
		public const int CONTENT_ITEM = 3;
		public const int CONTENT_STAMINA = 6;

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
			int gems = _rewards.Where(r => r.Type == CONTENT_GEM).Sum(r => r.Amount);
			int stamina = _rewards.Where(r => r.Type == CONTENT_STAMINA).Sum(r => r.Amount);
			if (gems > 0 && player.GemFree + player.GemPaid + gems > CommonValue(_session, "GEM_LIMIT", int.MaxValue)) {
				return 209;
			}
			if (stamina > 0 && player.Stamina + stamina > CommonValue(_session, "STAMINA_LIMIT", int.MaxValue)) {
				return 204;
			}
			return 1;
		}

		public static void Give(Session _session, IEnumerable<QuestBook.Reward> _rewards)
		{
			Player player = _session.Player;
			foreach (QuestBook.Reward reward in _rewards) {
				switch (reward.Type) {
				case CONTENT_MANA:
					AddMana(_session, reward.Amount);
					break;
				case CONTENT_GEM:
					player.GemFree += reward.Amount;
					break;
				case CONTENT_STAMINA:
					player.Stamina += reward.Amount;
					break;
				case CONTENT_ITEM:
					player.AddItem(reward.Id, reward.Amount);
					break;
				default:
					throw new InvalidOperationException("reward type " + reward.Type + " is not given by quests");
				}
			}
		}

		public static void AddMana(Session _session, int _mana)
		{
			_session.Player.Mana = (int)Math.Min((long)_session.Player.Mana + _mana, CommonValue(_session, "MANA_LIMIT", int.MaxValue));
		}

		/// <summary>
		/// Adds to the player's total experience and raises the level by the player master
		/// (Additional/Masters/player: levels[n] is level n + 1, "exp" from it to the next level).
		/// </summary>
		public static void AddPlayerExp(Session _session, int _exp)
		{
			Player player = _session.Player;
			player.Exp += _exp;
			List<int> steps = MasterRows(_session, "player", "levels").Select(r => r.GetInt("exp")).ToList();
			long needed = steps.Take(player.Level).Sum(s => (long)s);
			while (player.Level < steps.Count && steps[player.Level - 1] > 0 && player.Exp >= needed) {
				player.Level++;
				needed += steps[player.Level - 1];
			}
		}

		/// <summary>Whether the player holds the character.</summary>
		public static bool HasCharacter(Session _session, int _characterId)
		{
			return _session.Player.Characters.ContainsKey(_characterId);
		}

		public static int ItemCount(Session _session, int _itemId)
		{
			return _session.Player.ItemAmount(_itemId);
		}

		public static void TakeItem(Session _session, int _itemId, int _amount)
		{
			_session.Player.AddItem(_itemId, -_amount);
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

		/// <summary>Rows under _key of a master the client also reads (Additional/Masters/_name), or none.</summary>
		public static List<Dictionary<string, object>> MasterRows(Session _session, string _name, string _key)
		{
			string path = Path.Combine(_session.Settings.BundlesPath, "Additional", "Masters", _name + ".json");
			if (!File.Exists(path)) {
				return new List<Dictionary<string, object>>();
			}
			Dictionary<string, object> master = Json.Parse(File.ReadAllText(path)) as Dictionary<string, object>;
			List<object> rows = master != null && master.ContainsKey(_key) ? master[_key] as List<object> : null;
			return rows == null ? new List<Dictionary<string, object>>() : rows.OfType<Dictionary<string, object>>().ToList();
		}

		/// <summary>A value of the common master that the client also reads (Additional/Masters/common), or _default.</summary>
		public static int CommonValue(Session _session, string _key, int _default)
		{
			string path = Path.Combine(_session.Settings.BundlesPath, "Additional", "Masters", "common.json");
			if (!File.Exists(path)) {
				return _default;
			}
			Dictionary<string, object> common = Json.Parse(File.ReadAllText(path)) as Dictionary<string, object>;
			return common != null && common.ContainsKey(_key) ? common.GetInt(_key, _default) : _default;
		}
	}
}
