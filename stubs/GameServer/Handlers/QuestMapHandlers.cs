// Stands in for the game server's quest map packets: chapters (601, 2502), quest details (602),
// enemies (312), stories read (608), character quests (2501) and star chests (607, 2503).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class QuestMapHandlers
	{
		/// <summary>
		/// 601 {chapter_id?} -> {map}: the chapter asked for, or the chapter of the current quest;
		/// an empty map for a chapter the player has not reached.
		/// </summary>
		[Packet(601)]
		private static Dictionary<string, object> QuestMap(Session _session, Dictionary<string, object> _request)
		{
			return MapReply(_session, 0, _request);
		}

		/// <summary>
		/// 2502 {character_id, chapter_id?} -> {map} of that character's quests, as 601.
		/// </summary>
		[Packet(2502)]
		private static Dictionary<string, object> CharacterQuestMap(Session _session, Dictionary<string, object> _request)
		{
			int characterId = _request.GetInt("character_id");
			if (QuestBook.Of(_session.World).Line(characterId).Count == 0) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no quests for character " + characterId } };
			}
			return MapReply(_session, characterId, _request);
		}

		private static Dictionary<string, object> MapReply(Session _session, int _characterId, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			Player player = _session.Player;
			QuestBook.ChapterData chapter;
			if (_request.ContainsKey("chapter_id")) {
				chapter = book.FindChapter(_characterId, _request.GetInt("chapter_id"));
			}
			else {
				QuestBook.QuestData current = book.CurrentQuest(player, _characterId);
				chapter = current != null ? current.Chapter : null;
			}
			Dictionary<string, object> map = chapter != null && book.IsReached(player, chapter)
				? book.MapJson(player, chapter)
				: new Dictionary<string, object>();
			return new Dictionary<string, object> { { "map", map } };
		}

		/// <summary>
		/// 602 {quest_id, chapter_id, additional_id} -> {quest: spend_stamina, star, open, plays,
		/// item_1.. (drops), enemies_1.. (the boss first, each enemy once)}.
		/// </summary>
		[Packet(602)]
		private static Dictionary<string, object> QuestInformation(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			Player player = _session.Player;
			QuestBook.QuestData quest = book.FindQuest(_request.GetInt("additional_id"), _request.GetInt("quest_id"));
			if (quest == null || !book.IsOpen(player, quest)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no open quest " + _request.GetInt("quest_id") } };
			}
			Dictionary<string, object> detail = new Dictionary<string, object> {
				{ "type", quest.Type },
				{ "stage_id", quest.StageId },
				{ "star", player.QuestStar(quest.QuestId) },
				{ "open", 1 },
				{ "spend_stamina", quest.SpendStamina },
				{ "play_count", player.QuestPlayCount(quest.QuestId) },
				{ "reset_count", 0 },
			};
			for (int i = 0; i < quest.Items.Count && i < 5; i++) {
				detail["item_" + (i + 1)] = quest.Items[i];
			}
			List<QuestBook.EnemyEntry> enemies = quest.Waves.SelectMany(w => w)
				.OrderByDescending(e => e.Boss)
				.GroupBy(e => e.EnemyId).Select(g => g.First())
				.Take(5).ToList();
			for (int i = 0; i < enemies.Count; i++) {
				detail["enemies_" + (i + 1)] = book.EnemyJson(enemies[i].EnemyId, enemies[i].Level, enemies[i].Star, enemies[i].Boss);
			}
			return new Dictionary<string, object> { { "quest", detail } };
		}

		/// <summary>312 {enemy_id, level, star} -> {enemy}: the enemy as a character.</summary>
		[Packet(312)]
		private static Dictionary<string, object> EnemyInformation(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			int enemyId = _request.GetInt("enemy_id");
			if (!book.Enemies.ContainsKey(enemyId)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no enemy " + enemyId } };
			}
			return new Dictionary<string, object> {
				{ "enemy", book.EnemyJson(enemyId, _request.GetInt("level", 1), _request.GetInt("star", 1), false) },
			};
		}

		/// <summary>
		/// 608 {quest_id, chapter_id, additional_id} -> {}: an open story quest is read (cleared),
		/// which opens the quest after it.
		/// </summary>
		[Packet(608)]
		private static Dictionary<string, object> StoryRead(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			QuestBook.QuestData quest = book.FindQuest(_request.GetInt("additional_id"), _request.GetInt("quest_id"));
			if (quest == null || !quest.IsStory || !book.IsOpen(_session.Player, quest)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no open story quest " + _request.GetInt("quest_id") } };
			}
			_session.Player.QuestStars[quest.QuestId] = 1;
			return new Dictionary<string, object>();
		}

		/// <summary>2501 {} -> {character_quest_list: [{character_id}]}: the held characters that have quests.</summary>
		[Packet(2501)]
		private static Dictionary<string, object> CharacterQuestList(Session _session, Dictionary<string, object> _request)
		{
			List<object> list = new List<object>();
			foreach (int characterId in QuestBook.Of(_session.World).CharacterChapters.Keys) {
				if (QuestRewards.HasCharacter(_session, characterId)) {
					list.Add(new Dictionary<string, object> { { "character_id", characterId } });
				}
			}
			return new Dictionary<string, object> { { "character_quest_list", list } };
		}

		/// <summary>
		/// 607 {chapter_id, star_num} (main quests) and 2503 {chapter_id, star_num, character_id}
		/// -> {player, items}: opens the chest at star_num stars when the chapter has that many and
		/// it is not open yet, and gives its rewards. 209 when the gems would pass their limit, 204
		/// for stamina, 502 for an item.
		/// </summary>
		[Packet(607)]
		[Packet(2503)]
		private static Dictionary<string, object> StarReward(Session _session, Dictionary<string, object> _request)
		{
			QuestBook book = QuestBook.Of(_session.World);
			Player player = _session.Player;
			QuestBook.ChapterData chapter = book.FindChapter(_request.GetInt("character_id"), _request.GetInt("chapter_id"));
			int starNum = _request.GetInt("star_num");
			List<QuestBook.Reward> rewards;
			if (chapter == null || !chapter.StarRewards.TryGetValue(starNum, out rewards)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no chest at " + starNum + " stars" } };
			}
			string key = QuestBook.ChapterKey(chapter);
			List<int> opened;
			if (!player.OpenedStarRewards.TryGetValue(key, out opened)) {
				opened = new List<int>();
				player.OpenedStarRewards[key] = opened;
			}
			if (opened.Contains(starNum) || QuestBook.StarTotal(player, chapter) < starNum) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "chest already open or not enough stars" } };
			}
			int limitState = QuestRewards.LimitState(_session, rewards);
			if (limitState != 1) {
				return new Dictionary<string, object> { { "state_code", limitState } };
			}
			QuestRewards.Give(_session, rewards);
			opened.Add(starNum);
			return QuestRewards.PlayerReply(_session);
		}
	}
}
