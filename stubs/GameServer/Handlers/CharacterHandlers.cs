// Stands in for the game server's character, item, equipment and party packets: the lists the
// client loads at start-up, parties and the helpers (other players' characters) for quests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class CharacterHandlers
	{
		/// <summary>Party slots.</summary>
		private const int PARTY_SIZE = 5;

		/// <summary>Helpers offered for a quest at most.</summary>
		private const int MERCENARY_COUNT = 10;

		/// <summary>Friend points (gold medals) a helper brings the player who took it along (the "+n" beside it in the helper list) when the quest is won.</summary>
		private const int MERCENARY_REWARD = 10;

		/// <summary>The gold medal (exchange token, friend points) of a helper's reward.</summary>
		private const int GOLD_TOKEN = 5001;

		/// <summary>The rental medal a lender earns when others use its character.</summary>
		private const int RENTAL_TOKEN = 4;

		/// <summary>A quest's cleared_quest when it was won.</summary>
		private const int QUEST_WON = 1;

		/// <summary>
		/// 301 {} -> {characters: JSON object of every character by id (those not held with player_id 0)};
		/// 301 {other_player_id, character_id} -> {json_characters: {id: row with its "equipments"},
		/// json_equipments: {sequence id: row}} of another player's (seeded or real) character; state
		/// 2 when unknown.
		/// </summary>
		[Packet(301)]
		private static Dictionary<string, object> CharacterList(Session _session, Dictionary<string, object> _request)
		{
			if (!_request.ContainsKey("other_player_id")) {
				return new Dictionary<string, object> { { "characters", CharacterRows.CharactersJson(_session.Player) } };
			}
			OtherPlayerInfo other = Social.Find(_session.World, _request.GetInt("other_player_id"));
			int characterId = _request.GetInt("character_id");
			Dictionary<string, object> row = other == null ? null : OtherCharacterRow(_session, other, characterId);
			if (row == null) {
				return Error(2, "no such character");
			}
			return new Dictionary<string, object> {
				{ "json_characters", Json.Serialize(new Dictionary<string, object> { { characterId.ToString(), row } }) },
				{ "json_equipments", Json.Serialize(row["equipments"]) },
			};
		}

		/// <summary>501 {} -> {items: JSON object of the player's items by id}</summary>
		[Packet(501)]
		private static Dictionary<string, object> ItemList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "items", CharacterRows.ItemsJson(_session.Player) } };
		}

		/// <summary>504 {item_ids} -> {items: JSON object of those items (amount 0 when not held)}</summary>
		[Packet(504)]
		private static Dictionary<string, object> ItemsByIds(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "items", CharacterRows.ItemsJson(_session.Player, IntList(_request, "item_ids")) } };
		}

		/// <summary>506 {item_ids} -> {orb_masters: JSON object by item id of {necessity_level, hp, physical_attack, ...}} of the orbs among them</summary>
		[Packet(506)]
		private static Dictionary<string, object> OrbDetails(Session _session, Dictionary<string, object> _request)
		{
			Dictionary<string, object> orbs = new Dictionary<string, object>();
			foreach (int itemId in IntList(_request, "item_ids")) {
				Dictionary<string, object> detail = CharacterRows.OrbDetail(_session.Player.Catalog, itemId);
				if (detail != null) {
					orbs[itemId.ToString()] = detail;
				}
			}
			return new Dictionary<string, object> { { "orb_masters", Json.Serialize(orbs) } };
		}

		/// <summary>1702 {} -> {equipments: JSON object of the player's equipment by sequence id}</summary>
		[Packet(1702)]
		private static Dictionary<string, object> EquipmentList(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "equipments", CharacterRows.EquipmentsJson(_session.Player) } };
		}

		/// <summary>402 {player_id, party_id} -> {party_id, character_id_1..n}; a party never saved is empty.</summary>
		[Packet(402)]
		private static Dictionary<string, object> Party(Session _session, Dictionary<string, object> _request)
		{
			int partyId = _request.GetInt("party_id");
			Dictionary<string, object> reply = new Dictionary<string, object> { { "party_id", partyId } };
			List<int> members;
			if (_session.Player.Parties.TryGetValue(partyId, out members)) {
				for (int i = 0; i < members.Count; i++) {
					reply["character_id_" + (i + 1)] = members[i];
				}
			}
			return reply;
		}

		/// <summary>
		/// 401 {player_id, party_id, character_id_1..5} -> {party_id}: saves the party. State 2 when a
		/// member is not held or named twice.
		/// </summary>
		[Packet(401)]
		private static Dictionary<string, object> SaveParty(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			List<int> members = new List<int>();
			for (int i = 1; i <= PARTY_SIZE; i++) {
				int characterId = _request.GetInt("character_id_" + i);
				if (characterId == 0) {
					continue;
				}
				if (!player.Characters.ContainsKey(characterId) || members.Contains(characterId)) {
					return Error(2, "character " + characterId + " cannot join the party");
				}
				members.Add(characterId);
			}
			int partyId = _request.GetInt("party_id");
			player.Parties[partyId] = members;
			return new Dictionary<string, object> { { "party_id", partyId } };
		}

		/// <summary>
		/// 1304 {} -> {json_characters: JSON array of {other_player (with the follow marks),
		/// character (with its equipments), sort, reward_amount}}: one helper of each other player
		/// (seeded or real, not blocked), the players the player follows first. A seeded player lends
		/// the first of its characters, a real one the leader of its main party.
		/// </summary>
		[Packet(1304)]
		private static Dictionary<string, object> Mercenaries(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			List<object> helpers = new List<object>();
			IEnumerable<OtherPlayerInfo> others = Social.All(_session.World)
				.Where(other => other.PlayerId != player.PlayerId && !player.Blocks.Contains(other.PlayerId))
				.OrderBy(other => player.Follows.Contains(other.PlayerId) ? 0 : 1);
			foreach (OtherPlayerInfo other in others) {
				int characterId = LentCharacterId(other);
				Dictionary<string, object> row = characterId == 0 ? null : OtherCharacterRow(_session, other, characterId);
				if (row == null) {
					continue;
				}
				helpers.Add(new Dictionary<string, object> {
					{ "other_player", Social.ToJson(_session.World, other, player, false) },
					{ "character", row },
					{ "sort", 1 },
					{ "reward_amount", MERCENARY_REWARD },
				});
				if (helpers.Count >= MERCENARY_COUNT) {
					break;
				}
			}
			return new Dictionary<string, object> { { "json_characters", Json.Serialize(helpers) } };
		}

		/// <summary>
		/// 1305 {enc: base64(RC4(JSON {lend_player_id, character_id, sort, cleared_quest}))} -> {}:
		/// the quest that took another player's character along has ended; a won one gives the
		/// helper's reward in gold medals, and a real lender a present of rental medals (the notice
		/// of 1307). State 2 when that player does not lend that character.
		/// </summary>
		[Packet(1305)]
		private static Dictionary<string, object> CommitRent(Session _session, Dictionary<string, object> _request)
		{
			Dictionary<string, object> data = Json.Parse(Cipher.Rc4DecryptFromBase64(_session.Account.SharedKey, _request.GetString("enc", string.Empty))) as Dictionary<string, object>;
			OtherPlayerInfo lender = data == null ? null : Social.Find(_session.World, data.GetInt("lend_player_id"));
			if (lender == null || lender.PlayerId == _session.Player.PlayerId || LentCharacterId(lender) != data.GetInt("character_id")) {
				return Error(2, "no such helper");
			}
			if (data.GetInt("cleared_quest") == QUEST_WON) {
				_session.Player.AddToken(GOLD_TOKEN, MERCENARY_REWARD);
				if (lender.Real != null) {
					lender.Real.AddPresent(new Content { Type = Content.TOKEN, Id = RENTAL_TOKEN, Amount = MERCENARY_REWARD }, HomeHandlers.COMMENT_RENTAL_REWARD, null, DateTimeOffset.UtcNow.AddDays(PlayerCoreData.PRESENT_DAYS).ToUnixTimeSeconds());
				}
			}
			return new Dictionary<string, object>();
		}

		/// <summary>The character another player lends: a seeded player's first, a real player's main party leader (else its first); 0: none.</summary>
		private static int LentCharacterId(OtherPlayerInfo _other)
		{
			if (_other.Real == null) {
				Dictionary<string, object> first = _other.Characters.Cast<Dictionary<string, object>>().OrderBy(row => row.GetInt("sort")).FirstOrDefault();
				return first == null ? 0 : first.GetInt("character_id");
			}
			List<int> party;
			if (_other.Real.Parties.TryGetValue(1, out party) && party.Count > 0 && _other.Real.Characters.ContainsKey(party[0])) {
				return party[0];
			}
			return _other.Real.Characters.Keys.OrderBy(id => id).FirstOrDefault();
		}

		/// <summary>
		/// Another player's character with the equipment it wears under "equipments" (by sequence id);
		/// a seeded player's is built from its level, star and grade, with nothing worn. Null when the
		/// player has no such character.
		/// </summary>
		private static Dictionary<string, object> OtherCharacterRow(Session _session, OtherPlayerInfo _other, int _characterId)
		{
			Player owner = _other.Real;
			if (owner == null) {
				Dictionary<string, object> seed = _other.Characters.Cast<Dictionary<string, object>>().FirstOrDefault(row => row.GetInt("character_id") == _characterId);
				CharacterCatalog catalog = CharacterCatalog.Of(_session.World);
				if (seed == null || catalog.Character(_characterId) == null) {
					return null;
				}
				owner = new Player { PlayerId = _other.PlayerId, Name = _other.Name, Catalog = catalog };
				owner.AddCharacter(_characterId);
				CharacterState state = owner.Characters[_characterId];
				state.Level = Math.Max(1, seed.GetInt("level"));
				state.Star = Math.Max(state.Star, seed.GetInt("star"));
				state.Grade = Math.Max(1, seed.GetInt("grade"));
			}
			if (!owner.Characters.ContainsKey(_characterId)) {
				return null;
			}
			Dictionary<string, object> row = CharacterRows.CharacterRow(owner, _characterId);
			IEnumerable<long> worn = owner.Characters[_characterId].Equipped.Values.SelectMany(slots => slots).Where(id => id != 0);
			row["equipments"] = CharacterRows.EquipmentRows(owner, worn);
			return row;
		}

		/// <summary>A list of ints in a request (the packer may give any list or number type).</summary>
		internal static List<int> IntList(Dictionary<string, object> _request, string _key)
		{
			return LongList(_request, _key).Select(id => (int)id).ToList();
		}

		internal static List<long> LongList(Dictionary<string, object> _request, string _key)
		{
			List<long> result = new List<long>();
			object value;
			if (_request.TryGetValue(_key, out value) && value is System.Collections.IEnumerable && !(value is string)) {
				foreach (object item in (System.Collections.IEnumerable)value) {
					result.Add(Convert.ToInt64(item));
				}
			}
			return result;
		}

		internal static Dictionary<string, object> Error(int _stateCode, string _error)
		{
			return new Dictionary<string, object> { { "state_code", _stateCode }, { "error", _error } };
		}
	}
}
