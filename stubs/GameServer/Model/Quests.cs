// Stands in for the game server's quest data and each player's quest progress: chapters, quests,
// stars, star chests, daily play counts and the quest battle in progress (Data/quests.json).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	/// <summary>A player's quest progress.</summary>
	public sealed partial class Player
	{
		/// <summary>Best stars by quest id; a read story counts 1; no entry: not cleared.</summary>
		public Dictionary<int, int> QuestStars { get; set; } = new Dictionary<int, int>();

		/// <summary>Plays (battles won and sweeps) by quest id, on the day QuestPlayDay.</summary>
		public Dictionary<int, int> QuestPlayCounts { get; set; } = new Dictionary<int, int>();

		public DateTime QuestPlayDay { get; set; }

		/// <summary>Star counts of the opened chests by chapter key (QuestBook.ChapterKey).</summary>
		public Dictionary<string, List<int>> OpenedStarRewards { get; set; } = new Dictionary<string, List<int>>();

		/// <summary>The quest battle started and not ended yet, or null.</summary>
		[System.Text.Json.Serialization.JsonIgnore]
		public QuestRun CurrentQuest { get; set; }

		/// <summary>Plays of a quest today (the counts start again each day).</summary>
		public int QuestPlayCount(int _questId)
		{
			if (this.QuestPlayDay != DateTime.UtcNow.Date) {
				this.QuestPlayDay = DateTime.UtcNow.Date;
				this.QuestPlayCounts.Clear();
			}
			int count;
			return this.QuestPlayCounts.TryGetValue(_questId, out count) ? count : 0;
		}

		public void AddQuestPlays(int _questId, int _count)
		{
			this.QuestPlayCounts[_questId] = this.QuestPlayCount(_questId) + _count;
		}

		public int QuestStar(int _questId)
		{
			int star;
			return this.QuestStars.TryGetValue(_questId, out star) ? star : 0;
		}
	}

	/// <summary>A quest battle between its start (603, 2504, 2803) and its end (604).</summary>
	public sealed class QuestRun
	{
		public QuestBook.QuestData Quest { get; set; }

		/// <summary>The character of a character quest, or 0.</summary>
		public int CharacterId { get; set; }

		/// <summary>The clear key the client must send back in 604.</summary>
		public string ClearKey { get; set; }

		public List<int> Party { get; set; } = new List<int>();

		public int RentalPlayerId { get; set; }

		public int RentalCharacterId { get; set; }

		public int SpentStamina { get; set; }
	}

	/// <summary>
	/// The quest tables of Data/quests.json: the main chapters, the chapters of each character's
	/// quests, the enemies and the stamina recovery. Chapter ids are 1, 2, ... within each line of
	/// quests; a quest id carries its chapter (1001003: chapter 1).
	/// </summary>
	public sealed class QuestBook
	{
		private static readonly ConditionalWeakTable<World, QuestBook> books = new ConditionalWeakTable<World, QuestBook>();

		public sealed class Reward
		{
			public int Type;
			public int Id;
			public int Amount;
		}

		public sealed class EnemyEntry
		{
			public int EnemyId;
			public int Level;
			public int Star;
			public bool Boss;
			public List<int> Items = new List<int>();
		}

		public sealed class QuestData
		{
			public int QuestId;
			public int SymbolId;
			public int Type;
			public int X;
			public int Y;
			public int StageId;
			public int SpendStamina;
			public int FailedSpendStamina;
			public int ExpPlayer;
			public int ExpCharacter;
			public int RewardMana;
			public List<int> Items = new List<int>();
			public List<List<EnemyEntry>> Waves = new List<List<EnemyEntry>>();
			/// <summary>Seconds of each wave.</summary>
			public List<int> WaveTimes = new List<int>();
			/// <summary>The boss camera work (the client's BattleConst.QuestBattleBossCameraId); 0: none.</summary>
			public int CameraId;
			public ChapterData Chapter;

			/// <summary>A story quest plays a scenario and has no battle.</summary>
			public bool IsStory { get { return this.Type == TYPE_STORY; } }

			/// <summary>Large symbols (10 and up) are the quests with stars and a daily limit on character quests.</summary>
			public bool IsLarge { get { return this.SymbolId >= 10; } }
		}

		public sealed class ChapterData
		{
			public int ChapterId;
			public int OpenLevel;
			public int MapId;
			public int EffectId;
			/// <summary>The character of a character quest's chapter, or 0.</summary>
			public int CharacterId;
			public List<QuestData> Quests = new List<QuestData>();
			public SortedDictionary<int, List<Reward>> StarRewards = new SortedDictionary<int, List<Reward>>();
		}

		/// <summary>Quest type of a story (the map draws it with the story icon).</summary>
		public const int TYPE_STORY = 1;

		public List<ChapterData> Chapters { get; } = new List<ChapterData>();

		public Dictionary<int, List<ChapterData>> CharacterChapters { get; } = new Dictionary<int, List<ChapterData>>();

		public Dictionary<int, Dictionary<string, object>> Enemies { get; } = new Dictionary<int, Dictionary<string, object>>();

		public int RecoveryPrice { get; private set; }

		public int RecoveryStamina { get; private set; }

		public int RaidTicketItemId { get; private set; }

		public static QuestBook Of(World _world)
		{
			return books.GetValue(_world, w => new QuestBook((Dictionary<string, object>)w.ReadData("quests.json")));
		}

		private QuestBook(Dictionary<string, object> _data)
		{
			Dictionary<string, object> recovery = (Dictionary<string, object>)_data["stamina_recovery"];
			this.RecoveryPrice = recovery.GetInt("price");
			this.RecoveryStamina = recovery.GetInt("recover_stamina_num");
			this.RaidTicketItemId = _data.GetInt("raid_ticket_item_id");
			foreach (KeyValuePair<string, object> enemy in (Dictionary<string, object>)_data["enemies"]) {
				this.Enemies[int.Parse(enemy.Key)] = (Dictionary<string, object>)enemy.Value;
			}
			foreach (object chapter in (List<object>)_data["chapters"]) {
				this.Chapters.Add(ReadChapter((Dictionary<string, object>)chapter, 0));
			}
			foreach (Dictionary<string, object> line in ((List<object>)_data["character_quests"]).Cast<Dictionary<string, object>>()) {
				int characterId = line.GetInt("character_id");
				this.CharacterChapters[characterId] = ((List<object>)line["chapters"])
					.Select(c => ReadChapter((Dictionary<string, object>)c, characterId)).ToList();
			}
		}

		private static ChapterData ReadChapter(Dictionary<string, object> _data, int _characterId)
		{
			ChapterData chapter = new ChapterData {
				ChapterId = _data.GetInt("chapter_id"),
				OpenLevel = _data.GetInt("open_level"),
				MapId = _data.GetInt("map_id"),
				EffectId = _data.GetInt("effect_id"),
				CharacterId = _characterId,
			};
			foreach (Dictionary<string, object> reward in ((List<object>)_data["star_rewards"]).Cast<Dictionary<string, object>>()) {
				chapter.StarRewards[reward.GetInt("star_num")] = ((List<object>)reward["rewards"]).Cast<Dictionary<string, object>>()
					.Select(r => new Reward { Type = r.GetInt("type"), Id = r.GetInt("id"), Amount = r.GetInt("amount") }).ToList();
			}
			foreach (Dictionary<string, object> q in ((List<object>)_data["quests"]).Cast<Dictionary<string, object>>()) {
				QuestData quest = new QuestData {
					QuestId = q.GetInt("quest_id"),
					SymbolId = q.GetInt("symbol_id"),
					Type = q.GetInt("type"),
					X = q.GetInt("x"),
					Y = q.GetInt("y"),
					StageId = q.GetInt("stage_id"),
					SpendStamina = q.GetInt("spend_stamina"),
					FailedSpendStamina = q.GetInt("failed_spend_stamina"),
					ExpPlayer = q.GetInt("exp_player"),
					ExpCharacter = q.GetInt("exp_character"),
					RewardMana = q.GetInt("reward_mana"),
					Items = ((List<object>)q["items"]).Select(Convert.ToInt32).ToList(),
					WaveTimes = ((List<object>)q["wave_times"]).Select(Convert.ToInt32).ToList(),
					CameraId = q.GetInt("camera_id"),
					Chapter = chapter,
				};
				foreach (List<object> wave in ((List<object>)q["waves"]).Cast<List<object>>()) {
					quest.Waves.Add(wave.Cast<Dictionary<string, object>>().Select(e => new EnemyEntry {
						EnemyId = e.GetInt("enemy_id"),
						Level = e.GetInt("level", 1),
						Star = e.GetInt("star", 1),
						Boss = e.ContainsKey("boss") && (bool)e["boss"],
						Items = ((List<object>)e["items"]).Select(Convert.ToInt32).ToList(),
					}).ToList());
				}
				chapter.Quests.Add(quest);
			}
			return chapter;
		}

		/// <summary>Key of a chapter in Player.OpenedStarRewards.</summary>
		public static string ChapterKey(ChapterData _chapter)
		{
			return _chapter.CharacterId + "_" + _chapter.ChapterId;
		}

		/// <summary>The chapters of the main quests (0) or of a character's quests.</summary>
		public List<ChapterData> Line(int _characterId)
		{
			if (_characterId == 0) {
				return this.Chapters;
			}
			List<ChapterData> chapters;
			return this.CharacterChapters.TryGetValue(_characterId, out chapters) ? chapters : new List<ChapterData>();
		}

		public ChapterData FindChapter(int _characterId, int _chapterId)
		{
			return this.Line(_characterId).FirstOrDefault(c => c.ChapterId == _chapterId);
		}

		public QuestData FindQuest(int _characterId, int _questId)
		{
			return this.Line(_characterId).SelectMany(c => c.Quests).FirstOrDefault(q => q.QuestId == _questId);
		}

		/// <summary>
		/// A quest is open when it is the first of its line, or the quest before it (in the order of
		/// the data, across chapters) is cleared, and its chapter's level is reached.
		/// </summary>
		public bool IsOpen(Player _player, QuestData _quest)
		{
			if (_player.Level < _quest.Chapter.OpenLevel) {
				return false;
			}
			List<QuestData> quests = this.Line(_quest.Chapter.CharacterId).SelectMany(c => c.Quests).ToList();
			int index = quests.IndexOf(_quest);
			return index <= 0 || _player.QuestStar(quests[index - 1].QuestId) > 0;
		}

		/// <summary>The first open quest not cleared yet of a line, or its last quest when all are cleared.</summary>
		public QuestData CurrentQuest(Player _player, int _characterId)
		{
			List<QuestData> quests = this.Line(_characterId).SelectMany(c => c.Quests).ToList();
			QuestData current = quests.FirstOrDefault(q => this.IsOpen(_player, q) && _player.QuestStar(q.QuestId) == 0);
			return current ?? quests.LastOrDefault(q => this.IsOpen(_player, q));
		}

		/// <summary>A chapter is reached when its first quest is open.</summary>
		public bool IsReached(Player _player, ChapterData _chapter)
		{
			return _chapter.Quests.Count > 0 && this.IsOpen(_player, _chapter.Quests[0]);
		}

		/// <summary>Stars earned in a chapter: the best stars of its battle quests.</summary>
		public static int StarTotal(Player _player, ChapterData _chapter)
		{
			return _chapter.Quests.Where(q => !q.IsStory).Sum(q => _player.QuestStar(q.QuestId));
		}

		/// <summary>
		/// The chapter as QuestMap reads a "map": its quests by id with their position, symbol,
		/// stars, open flag, stamina and plays, and its stars and chests.
		/// </summary>
		public Dictionary<string, object> MapJson(Player _player, ChapterData _chapter)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			foreach (QuestData quest in _chapter.Quests) {
				info[quest.QuestId.ToString()] = new Dictionary<string, object> {
					{ "x", quest.X },
					{ "y", quest.Y },
					{ "id", quest.SymbolId },
					{ "type", quest.Type },
					{ "stage_id", quest.StageId },
					{ "star", _player.QuestStar(quest.QuestId) },
					{ "open", this.IsOpen(_player, quest) ? 1 : 0 },
					{ "spend_stamina", quest.SpendStamina },
					{ "play_count", _player.QuestPlayCount(quest.QuestId) },
					{ "reset_count", 0 },
				};
			}
			Dictionary<string, object> rewards = new Dictionary<string, object>();
			foreach (KeyValuePair<int, List<Reward>> reward in _chapter.StarRewards) {
				rewards[reward.Key.ToString()] = reward.Value.Select(r => (object)new Dictionary<string, object> {
					{ "id", r.Id }, { "type", r.Type }, { "amount", r.Amount },
				}).ToList();
			}
			List<int> opened;
			_player.OpenedStarRewards.TryGetValue(ChapterKey(_chapter), out opened);
			QuestData current = this.CurrentQuest(_player, _chapter.CharacterId);
			return new Dictionary<string, object> {
				{ "chapter_id", _chapter.ChapterId },
				{ "open_level", _chapter.OpenLevel },
				{ "map_id", _chapter.MapId },
				{ "effect_id", _chapter.EffectId },
				{ "current_quest_id", current != null ? current.QuestId : 0 },
				{ "map_info", info },
				{ "star_info", new Dictionary<string, object> {
					{ "total", StarTotal(_player, _chapter) },
					{ "limit", _chapter.Quests.Count(q => !q.IsStory) * 3 },
					{ "opened", (opened ?? new List<int>()).Cast<object>().ToList() },
					{ "reward", rewards },
				} },
			};
		}

		/// <summary>
		/// An enemy as the client's Character reads it: the enemy's table entry at its level and
		/// star (the base parameters grow a tenth per level above 1), no equipment.
		/// </summary>
		public Dictionary<string, object> EnemyJson(int _enemyId, int _level, int _star, bool _boss)
		{
			Dictionary<string, object> entry = this.Enemies[_enemyId];
			double growth = 1.0 + 0.1 * (Math.Max(1, _level) - 1);
			Dictionary<string, object> parameters = new Dictionary<string, object> { { "level", _level } };
			foreach (KeyValuePair<string, object> value in (Dictionary<string, object>)entry["base_parameters"]) {
				long number = Convert.ToInt64(value.Value);
				parameters[value.Key] = value.Key == "hp" || value.Key.EndsWith("attack") || value.Key.EndsWith("defense") ? (long)(number * growth) : number;
			}
			return new Dictionary<string, object> {
				{ "character_id", _enemyId },
				{ "enemy_id", _enemyId },
				{ "level", _level },
				{ "star", _star },
				{ "init_star", _star },
				{ "grade", 1 },
				{ "max_grade", 1 },
				{ "aviation", entry.GetInt("aviation") },
				{ "gender", entry.GetInt("gender") },
				{ "race", entry.GetInt("race") },
				{ "type", entry.GetInt("type") },
				{ "sort", entry.GetInt("sort") },
				{ "attack_type", entry.GetInt("attack_type") },
				{ "action_skill_id", entry.GetInt("action_skill_id") },
				{ "ultimate_id", entry.GetInt("ultimate_id") },
				{ "scale_rate", entry.GetInt("scale_rate", 100) },
				{ "boss_flag", _boss ? 1 : 0 },
				{ "base_parameters", parameters },
				{ "equipped_sequence_ids", new Dictionary<string, object>() },
				{ "equipments", new Dictionary<string, object>() },
			};
		}
	}
}
