// Stands in for the game server's inventory packets: selling items and the token balances.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class InventoryHandlers
	{
		/// <summary>Item category of soul stones: they sell for soul medals, every other item for mana.</summary>
		private const int CATEGORY_SOUL = 4;

		/// <summary>The token soul stones sell for (the shop master's TOKEN_ID_SOUL_MEDAL).</summary>
		public const int SOUL_MEDAL = 5;

		/// <summary>
		/// 503 {item_id, amount} -> {items, player}: sells held items, soul stones for their
		/// convert_token_amount in soul medals each, others for their sell_price in mana each. 2 when
		/// fewer are held.
		/// </summary>
		[Packet(503)]
		internal static Dictionary<string, object> SellItem(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int itemId = _request.GetInt("item_id");
			int amount = _request.GetInt("amount");
			Dictionary<string, object> item = player.Catalog.Item(itemId);
			if (item == null || amount <= 0 || player.ItemAmount(itemId) < amount) {
				return CharacterHandlers.Error(2, "not that many held");
			}
			player.AddItem(itemId, -amount);
			if (CharacterCatalog.Int(item, "item_type") == CATEGORY_SOUL) {
				player.AddToken(SOUL_MEDAL, CharacterCatalog.Int(item, "convert_token_amount") * amount);
			}
			else {
				player.Mana += CharacterCatalog.Int(item, "sell_price") * amount;
			}
			return CharacterGrowthHandlers.Reply(player, null, new[] { itemId }, null, true);
		}

		/// <summary>901 {player_id, token_id} -> {tokens: JSON object by token id of {token_id, amount}} of that token.</summary>
		[Packet(901)]
		private static Dictionary<string, object> Token(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "tokens", TokensJson(_session.Player, new[] { _request.GetInt("token_id") }) } };
		}

		/// <summary>902 {} -> {tokens: JSON object by token id of {token_id, amount}} of every token held.</summary>
		[Packet(902)]
		private static Dictionary<string, object> Tokens(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "tokens", TokensJson(_session.Player, _session.Player.Tokens.Keys.OrderBy(id => id)) } };
		}

		/// <summary>"tokens": a JSON object by token id of {token_id, amount}.</summary>
		public static string TokensJson(Player _player, IEnumerable<int> _tokenIds)
		{
			Dictionary<string, object> tokens = new Dictionary<string, object>();
			foreach (int tokenId in _tokenIds) {
				tokens[tokenId.ToString()] = new Dictionary<string, object> { { "token_id", tokenId }, { "amount", _player.TokenAmount(tokenId) } };
			}
			return Json.Serialize(tokens);
		}
	}
}
