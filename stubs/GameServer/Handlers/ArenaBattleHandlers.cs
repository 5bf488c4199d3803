// Stands in for the game server's arena battles: start (1803) and end (1804) with their RC4
// payloads, and the wave log (60002). The rivals are the other players with an arena standing
// (Model/Social.cs); their arena party fights as the enemies. A won battle against a rival ranked
// above the player takes the rival's ranking; a new best ranking gives gems and mana per place
// (Data/arena.json). The rivals' own standings are seeded and stay as they are.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameServer
{
	internal static class ArenaBattleHandlers
	{
		private const string DATA_FILE = "arena.json";

		/// <summary>
		/// 1803 {ranking, player_id} -> {enc: base64(RC4(JSON {rival_characters: [character rows],
		/// arena_stage_id, ak, seed}))}: the rival's arena party as enemies; 2 for a player with no
		/// arena standing at that ranking (the board changed) or an empty party.
		/// </summary>
		[Packet(1803)]
		private static Dictionary<string, object> ArenaBattleStart(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			OtherPlayerInfo rival = Social.Find(_session.World, _request.GetInt("player_id"));
			if (rival == null || rival.Arena == null || rival.Arena.GetInt("ranking") != _request.GetInt("ranking") || rival.Characters.Count == 0) {
				return QuestHandlers.Error(2, "no arena rival " + _request.GetInt("player_id") + " at ranking " + _request.GetInt("ranking"));
			}
			player.CurrentArena = new ArenaRun {
				RivalId = rival.PlayerId,
				RivalRanking = rival.Arena.GetInt("ranking"),
				Key = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(),
			};
			string payload = Json.Serialize(new Dictionary<string, object> {
				{ "rival_characters", RivalCharacters(_session, rival) },
				{ "arena_stage_id", Data(_session.World).GetInt("stage_id") },
				{ "ak", player.CurrentArena.Key },
				{ "seed", RandomNumberGenerator.GetInt32(1, int.MaxValue) },
			});
			return new Dictionary<string, object> { { "enc", Cipher.Rc4EncryptToBase64(_session.Account.SharedKey, payload) } };
		}

		/// <summary>
		/// 1804 {enc: base64(RC4(JSON {ak, judge (1 won), character_ids}))} -> {ranking, and when the
		/// ranking rose: update_ranking_num (places gained), origin_best_arena_ranking (0: none),
		/// best_ranking_reward_gem, best_ranking_reward_mana (for the places past the old best),
		/// player}; 2 without a battle of that key.
		/// </summary>
		[Packet(1804)]
		private static Dictionary<string, object> ArenaBattleEnd(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			ArenaRun run = player.CurrentArena;
			Dictionary<string, object> data = Json.Parse(Cipher.Rc4DecryptFromBase64(_session.Account.SharedKey, _request.GetString("enc", string.Empty))) as Dictionary<string, object>;
			if (run == null || data == null || data.GetString("ak") != run.Key) {
				return QuestHandlers.Error(2, "no arena battle with this key");
			}
			player.CurrentArena = null;
			Dictionary<string, object> reply = new Dictionary<string, object>();
			int unranked = Social.RankingSize(_session.World) + 1;
			int before = player.ArenaRanking > 0 ? player.ArenaRanking : unranked;
			if (data.GetInt("judge") == 1) {
				player.ArenaWinningCount++;
				if (run.RivalRanking < before) {
					int best = player.ArenaBestRanking > 0 ? player.ArenaBestRanking : unranked;
					player.ArenaRanking = run.RivalRanking;
					reply["update_ranking_num"] = before - run.RivalRanking;
					reply["origin_best_arena_ranking"] = player.ArenaBestRanking;
					int gained = Math.Max(0, best - run.RivalRanking);
					int gem = gained * Data(_session.World).GetInt("best_ranking_reward_gem_per_rank");
					int mana = gained * Data(_session.World).GetInt("best_ranking_reward_mana_per_rank");
					if (gained > 0) {
						player.ArenaBestRanking = run.RivalRanking;
						Contents.Grant(_session, new Content { Type = Content.GEM, Amount = gem }, new Dictionary<string, object>());
						QuestRewards.AddMana(_session, mana);
					}
					reply["best_ranking_reward_gem"] = gem;
					reply["best_ranking_reward_mana"] = mana;
				}
			}
			reply["ranking"] = player.ArenaRanking;
			reply["player"] = PlayerHandlers.PlayerJson(player);
			return reply;
		}

		/// <summary>60002 {wave log} -> {}: the arena battle's log is taken in.</summary>
		[Packet(60002)]
		private static Dictionary<string, object> ArenaBattleLog(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}

		/// <summary>The rival's arena party as the client's character rows (computed as for a held character, without equipment).</summary>
		private static List<object> RivalCharacters(Session _session, OtherPlayerInfo _rival)
		{
			Player player = _session.Player;
			List<int> levels = GrowthMasters.Of(_session).CharacterLevels;
			Player rival = new Player { PlayerId = _rival.PlayerId, Level = _rival.Level, Catalog = player.Catalog };
			List<object> rows = new List<object>();
			foreach (Dictionary<string, object> member in _rival.Characters.Cast<Dictionary<string, object>>()) {
				int characterId = member.GetInt("character_id");
				int level = Math.Max(1, Math.Min(member.GetInt("level", 1), levels.Count));
				rival.Characters[characterId] = new CharacterState {
					CharacterId = characterId,
					Level = level,
					Exp = levels[level - 1],
					Grade = Math.Max(1, member.GetInt("grade", 1)),
					Star = Math.Max(1, member.GetInt("star", 1)),
				};
				Dictionary<string, object> row = CharacterRows.CharacterRow(rival, characterId);
				row["equipments"] = new Dictionary<string, object>();
				rows.Add(row);
			}
			return rows;
		}

		private static Dictionary<string, object> Data(World _world)
		{
			return (Dictionary<string, object>)_world.ReadData(DATA_FILE);
		}
	}
}
