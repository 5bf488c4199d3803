// Stands in for the game server's quest play packets: battle start (603, 2504, 2803) and end (604)
// with their RC4 payloads, the wave log (60001), sweeps (605) and stamina recovery (209, 210).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameServer
{
	internal static class QuestHandlers
	{
		/// <summary>Not enough stamina (the client offers the stamina recovery).</summary>
		public const int STATE_STAMINA_NOT_ENOUGH = 202;

		/// <summary>A character quest's plays for today are used up.</summary>
		public const int STATE_MAX_PLAY_COUNT = 601;

		/// <summary>The event of an event quest is not open.</summary>
		public const int STATE_EVENT_NOT_EXISTS = 2201;

		/// <summary>
		/// 603 {quest_id, chapter_id, additional_id, party: {own, rental_player_id,
		/// rental_character_id}} (2504 for a character quest, additional_id = the character) ->
		/// {enc: base64(RC4(JSON {items: {wave: {enemy_id: [enemy]}}, qk, quest: {exp_player,
		/// exp_character, reward_mana, stage_id, failed_spend_stamina, camera_id, wave_time_1.. (the
		/// quest's data)}})), player}.
		/// The quest's stamina is spent now; 202 without it, 601 when a character quest's plays
		/// for today are used up.
		/// </summary>
		[Packet(603)]
		[Packet(2504)]
		private static Dictionary<string, object> QuestStart(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			Player player = _session.Player;
			int characterId = _request.GetInt("additional_id");
			QuestBook.QuestData quest = book.FindQuest(characterId, _request.GetInt("quest_id"));
			if (quest == null || quest.IsStory || !book.IsOpen(player, quest)) {
				return Error(2, "no open battle quest " + _request.GetInt("quest_id"));
			}
			if (characterId != 0 && quest.IsLarge && player.QuestPlayCount(quest.QuestId) >= QuestRewards.CommonValue(_session, "QUEST_CHANCES_LEFT_MAX", int.MaxValue)) {
				return Error(STATE_MAX_PLAY_COUNT, "no plays left today");
			}
			if (player.Stamina < quest.SpendStamina) {
				return Error(STATE_STAMINA_NOT_ENOUGH, "not enough stamina");
			}
			Dictionary<string, object> party = _request.ContainsKey("party") ? (Dictionary<string, object>)_request["party"] : new Dictionary<string, object>();
			List<int> own = party.ContainsKey("own") ? ((IEnumerable<object>)party["own"]).Select(Convert.ToInt32).ToList() : new List<int>();
			if (own.Count == 0 || own.Any(id => !QuestRewards.HasCharacter(_session, id))) {
				return Error(2, "the party is empty or holds a character the player does not have");
			}

			player.Stamina -= quest.SpendStamina;
			QuestRun run = new QuestRun {
				Quest = quest,
				CharacterId = characterId,
				ClearKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(),
				Party = own,
				RentalPlayerId = party.GetInt("rental_player_id"),
				RentalCharacterId = party.GetInt("rental_character_id"),
				SpentStamina = quest.SpendStamina,
			};
			player.CurrentQuest = run;

			Dictionary<string, object> waves = new Dictionary<string, object>();
			for (int i = 0; i < quest.Waves.Count; i++) {
				Dictionary<string, object> wave = new Dictionary<string, object>();
				foreach (QuestBook.EnemyEntry enemy in quest.Waves[i]) {
					string key = enemy.EnemyId.ToString();
					if (!wave.ContainsKey(key)) {
						wave[key] = new List<object>();
					}
					Dictionary<string, object> json = book.EnemyJson(enemy.EnemyId, enemy.Level, enemy.Star, enemy.Boss);
					json["items"] = enemy.Items.Cast<object>().ToList();
					((List<object>)wave[key]).Add(json);
				}
				waves[(i + 1).ToString()] = wave;
			}
			Dictionary<string, object> questTable = new Dictionary<string, object> {
				{ "exp_player", quest.ExpPlayer },
				{ "exp_character", quest.ExpCharacter },
				{ "reward_mana", quest.RewardMana },
				{ "stage_id", quest.StageId },
				{ "failed_spend_stamina", quest.FailedSpendStamina },
				{ "camera_id", quest.CameraId },
			};
			for (int i = 0; i < quest.WaveTimes.Count; i++) {
				questTable["wave_time_" + (i + 1)] = quest.WaveTimes[i];
			}
			string payload = Json.Serialize(new Dictionary<string, object> {
				{ "items", waves },
				{ "qk", run.ClearKey },
				{ "quest", questTable },
			});
			Dictionary<string, object> reply = QuestRewards.PlayerReply(_session);
			reply["enc"] = Cipher.Rc4EncryptToBase64(_session.Account.SharedKey, payload);
			return reply;
		}

		/// <summary>2803 {quest_id, event_id, difficulty, ...} (603's keys besides): 2201 when the event is not open, else 603's answer.</summary>
		[Packet(2803)]
		private static Dictionary<string, object> EventQuestStart(Session _session, Dictionary<string, object> _request)
		{
			if (!HomeHandlers.OpenEvents(_session.World).Any(row => row.GetInt("event_id") == _request.GetInt("event_id"))) {
				return Error(STATE_EVENT_NOT_EXISTS, "no event " + _request.GetInt("event_id"));
			}
			return QuestStart(_session, _request);
		}

		/// <summary>
		/// 604 {enc: base64(RC4(JSON {qk, cleared_quest: 1 won, 2 lost, 3 retired, star, party}))}
		/// -> {player, characters, items, shop_info when the wandering shop comes}. A win keeps the
		/// best stars, counts a play and gives the player's and the party's experience, the mana and
		/// every enemy's drops; a loss or a retire gives back the stamina beyond the quest's
		/// failed_spend_stamina.
		/// </summary>
		[Packet(604)]
		private static Dictionary<string, object> QuestEnd(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			QuestRun run = player.CurrentQuest;
			Dictionary<string, object> data = Json.Parse(Cipher.Rc4DecryptFromBase64(_session.Account.SharedKey, _request.GetString("enc", string.Empty))) as Dictionary<string, object>;
			if (run == null || data == null || data.GetString("qk") != run.ClearKey) {
				return Error(2, "no quest in progress with this clear key");
			}
			player.CurrentQuest = null;
			QuestBook.QuestData quest = run.Quest;
			if (data.GetInt("cleared_quest") == 1) {
				int star = Math.Max(1, Math.Min(3, data.GetInt("star")));
				player.QuestStars[quest.QuestId] = Math.Max(star, player.QuestStar(quest.QuestId));
				player.AddQuestPlays(quest.QuestId, 1);
				Contents.AddExp(_session, quest.ExpPlayer);
				QuestRewards.AddMana(_session, quest.RewardMana);
				QuestRewards.AddCharacterExp(_session, run.Party, quest.ExpCharacter);
				QuestRewards.GiveItems(_session, quest.Waves.SelectMany(w => w).SelectMany(e => e.Items));
				Missions.Progress(_session, "quest_clear");
			}
			else {
				player.Stamina += Math.Max(0, run.SpentStamina - quest.FailedSpendStamina);
			}
			Dictionary<string, object> reply = QuestRewards.PlayerReply(_session);
			if (data.GetInt("cleared_quest") == 1) {
				ShopHandlers.Wander(_session, reply);
			}
			return reply;
		}

		/// <summary>60001 {wave log} -> {}: the quest battle's wave log is taken in.</summary>
		[Packet(60001)]
		private static Dictionary<string, object> QuestBattleLog(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 605 {quest_id, chapter_id, additional_id, amount} -> {quest: JSON [{exp, mana, items:
		/// {item_id: amount}}] one per sweep, bonus (mana), player, characters, items, shop_info}: sweeps a
		/// quest cleared with three stars, each sweep spending its stamina and a speed ticket and
		/// giving what a win gives; the whole sweep adds a bonus. 202 without the stamina for them
		/// all.
		/// </summary>
		[Packet(605)]
		private static Dictionary<string, object> QuestRaid(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			Player player = _session.Player;
			int characterId = _request.GetInt("additional_id");
			int amount = _request.GetInt("amount");
			QuestBook.QuestData quest = book.FindQuest(characterId, _request.GetInt("quest_id"));
			if (quest == null || quest.IsStory || player.QuestStar(quest.QuestId) < 3 || amount <= 0) {
				return Error(2, "the quest is not cleared with three stars");
			}
			if (player.Stamina < quest.SpendStamina * amount) {
				return Error(STATE_STAMINA_NOT_ENOUGH, "not enough stamina");
			}
			if (player.ItemAmount(book.RaidTicketItemId) < amount) {
				return Error(2, "not enough speed tickets");
			}
			if (characterId != 0 && quest.IsLarge && player.QuestPlayCount(quest.QuestId) + amount > QuestRewards.CommonValue(_session, "QUEST_CHANCES_LEFT_MAX", int.MaxValue)) {
				return Error(STATE_MAX_PLAY_COUNT, "no plays left today");
			}

			player.Stamina -= quest.SpendStamina * amount;
			player.AddItem(book.RaidTicketItemId, -amount);
			player.AddQuestPlays(quest.QuestId, amount);
			List<object> results = new List<object>();
			List<int> drops = quest.Waves.SelectMany(w => w).SelectMany(e => e.Items).ToList();
			for (int i = 0; i < amount; i++) {
				Contents.AddExp(_session, quest.ExpPlayer);
				QuestRewards.AddMana(_session, quest.RewardMana);
				QuestRewards.GiveItems(_session, drops);
				results.Add(new Dictionary<string, object> {
					{ "exp", quest.ExpPlayer },
					{ "mana", quest.RewardMana },
					{ "items", drops.GroupBy(id => id).ToDictionary(g => g.Key.ToString(), g => (object)g.Count()) },
				});
			}
			// A finished sweep adds a tenth of its mana (at least 1) as its bonus.
			int bonus = Math.Max(1, quest.RewardMana * amount / 10);
			QuestRewards.AddMana(_session, bonus);
			Dictionary<string, object> reply = QuestRewards.PlayerReply(_session);
			reply["quest"] = Json.Serialize(results);
			reply["bonus"] = bonus;
			ShopHandlers.Wander(_session, reply);
			return reply;
		}

		/// <summary>210 {} -> {price, recover_stamina_num}: what one stamina recovery costs in gems and gives.</summary>
		[Packet(210)]
		private static Dictionary<string, object> StaminaRecoveryInfo(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			return new Dictionary<string, object> {
				{ "price", book.RecoveryPrice },
				{ "recover_stamina_num", book.RecoveryStamina },
			};
		}

		/// <summary>
		/// 209 {} -> {player}: one stamina recovery, paid with gems (free ones first); 204 past
		/// the stamina limit, 2 without the gems.
		/// </summary>
		[Packet(209)]
		private static Dictionary<string, object> StaminaRecovery(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			Player player = _session.Player;
			if (player.GemFree + player.GemPaid < book.RecoveryPrice) {
				return Error(2, "not enough gems");
			}
			if (player.Stamina + book.RecoveryStamina > QuestRewards.CommonValue(_session, "STAMINA_LIMIT", int.MaxValue)) {
				return Error(204, "stamina limit");
			}
			int free = Math.Min(player.GemFree, book.RecoveryPrice);
			player.GemFree -= free;
			player.GemPaid -= book.RecoveryPrice - free;
			player.Stamina += book.RecoveryStamina;
			return QuestRewards.PlayerReply(_session);
		}

		/// <summary>
		/// 100028 {id, star} -> {}: the admin screen's quest progress. The quests of the main line
		/// up to quest id are cleared with star stars (3 when not sent; a story counts 1), the
		/// later ones are not; 2 for an id not in the line.
		/// </summary>
		[Packet(100028)]
		private static Dictionary<string, object> ModifyQuestProgress(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			List<QuestBook.QuestData> quests = QuestBook.Of(_session.World).Line(0).SelectMany(c => c.Quests).ToList();
			int last = quests.FindIndex(q => q.QuestId == _request.GetInt("id"));
			if (last < 0) {
				return Error(2, "unknown quest " + _request.GetInt("id"));
			}
			int star = _request.ContainsKey("star") ? Math.Max(1, Math.Min(3, _request.GetInt("star"))) : 3;
			for (int i = 0; i < quests.Count; i++) {
				if (i <= last) {
					player.QuestStars[quests[i].QuestId] = quests[i].IsStory ? 1 : star;
				}
				else {
					player.QuestStars.Remove(quests[i].QuestId);
				}
			}
			return new Dictionary<string, object>();
		}

		public static Dictionary<string, object> Error(int _state, string _message)
		{
			return new Dictionary<string, object> { { "state_code", _state }, { "error", _message } };
		}
	}
}
