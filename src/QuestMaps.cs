/*
 * Holds the quest maps of one story line, keyed by chapter id: either the general quests or, when
 * built with a character id, that character's quests. Map data arrives through SetData or
 * AddInstance, which build a QuestMap and link it back to this collection. Server requests and the
 * waiting and state values are delegated to the game manager's quest map holder. The current quest
 * id stored by SetData drives both GetCurrentChapterId and each quest's current flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    public class QuestMaps
    {
        private Character _character;
        /// <summary>
        /// Stays null until the first SetData; IsInitialized reports exactly that, and AddQuestMap
        /// and AddInstance need it to be set.
        /// </summary>
        private Dictionary<int, QuestMap> datas;
        public QuestMap.QuestInformation questInformationFromServer;
        int currentQuestId;
        public QuestMaps(int? _characterId = null)
        {
            characterId = _characterId;
        }
        public int? characterId { get; private set; }
        public Character character
        {
            get
            {
                // The character is looked up lazily and cached. While the lookup yields null, each
                // read tries again.
                if (characterId != null && _character == null)
                    _character = GameManager.Instance.charactersHolder.Get((int)characterId, false);
                return _character;
            }
        }

        public bool IsCharacterQuest()
        {
            return characterId != null;
        }
        public bool IsInitialized()
        {
            return datas != null;
        }
        public bool waiting
        {
            get
            {
                return GameManager.Instance.questMapHolder.waiting;
            }
        }
        public int state
        {
            get
            {
                return GameManager.Instance.questMapHolder.state;
            }
        }
        public void AddQuestMap(QuestMap _questMap)
        {
            _questMap.SetQuestMaps(this);
            // Dictionary.Add throws ArgumentException if the chapter is already held; AddInstance
            // replaces instead.
            datas.Add(_questMap.chapterId, _questMap);
        }
        public QuestMap Get(int _chapterId)
        {
            return this.IsQuestMapData(_chapterId) ? this.datas[_chapterId] : null;
        }
        public Dictionary<int, QuestMap> Gets()
        {
            return this.datas;
        }

        public bool IsQuestMapData(int _chapterId)
        {
            return this.datas != null && this.datas.ContainsKey(_chapterId);
        }
        public bool EnableChapter(int _chapterId, int _playerLevel)
        {
            QuestMap quest = this.Get(_chapterId);
            // A chapter is playable when it is loaded and its open level is at most the player's
            // level.
            return quest != null && quest.openLevel <= _playerLevel ? true : false;
        }
        public int GetCurrentChapterId()
        {
            int playerLevel = GameManager.GetPlayer().level;
            // The chapter is taken from the thousands and ten-thousands digits of the current
            // quest id. Example: 12034 / 1000 = 12, and 12 % 100 = 12.
            int chapterId = this.currentQuestId / 1000 % 100;
            // Steps down from that chapter to the first loaded chapter the player's level unlocks,
            // stopping at 2. Chapter 1 is the fallback and is returned even if not loaded.
            // Example: if chapter 12's open level is above the player's and chapter 11 is open,
            // the result is 11.
            for (; 1 < chapterId; chapterId--)
            {
                if (this.EnableChapter(chapterId, playerLevel))
                    break;
            }
            return 1 < chapterId ? chapterId : 1;
        }
        public int GetCurrentQuestId()
        {
            return this.currentQuestId;
        }
        public void SetData(Dictionary<string, object> _maps)
        {
            if (this.datas == null)
                this.datas = new Dictionary<int, QuestMap>();
            // A placeholder map is added for a new chapter and then replaced by AddInstance. The
            // chapter_id key must be present, or the indexer throws KeyNotFoundException.
            if (!this.datas.ContainsKey(_maps["chapter_id"].ToInt()))
                this.datas.Add(_maps["chapter_id"].ToInt(), new QuestMap());
            if (_maps.ContainsKey("current_quest_id"))
            {
                // Updated only when the key is present, so data without it leaves the current
                // quest untouched.
                currentQuestId = _maps["current_quest_id"].ToInt();
            }
            this.AddInstance(_maps);
        }
        public void AddInstance(Dictionary<string, object> _data)
        {
            // A fresh QuestMap replaces any map held for the chapter, so state on the old
            // instance, such as opened chests, is not carried over.
            QuestMap questMap = QuestMap.Create(_data);
            questMap.SetQuestMaps(this);
            if (this.datas.ContainsKey(questMap.chapterId))
                this.datas[questMap.chapterId] = questMap;
            else
                this.datas.Add(questMap.chapterId, questMap);
        }
        public void LoadChapterDataFromServer(int _chapterId)
        {
            if (IsCharacterQuest())
                GameManager.Instance.questMapHolder.GetCharacterQuestMapInfo((int)characterId, _chapterId, null);
            else
                GameManager.Instance.questMapHolder.LoadChapterDataFromServer(_chapterId);
        }
        public void GetQuestDetailFromServer( int _chapterId, int _questId)
        {
            questInformationFromServer = null;

            // The result field is cleared first and set only when the reply arrives, so a caller
            // can poll it for non-null. The callback expects the chapter and quest to be loaded
            // already, and merges the reply into the existing QuestInformation rather than making
            // a new one. Regular quests pass 0 as the character id.
            GameManager.Instance.questMapHolder.GetQuestDetailFromServer(_chapterId, _questId, (Dictionary<string, object> _data) =>
            {
                // 受け取ったデータをセット

                QuestMap.QuestInformation data = Get(_chapterId).GetQuestInformation(_questId);
                data.InitializeWithParam(_data);

                questInformationFromServer = data;

            }, IsCharacterQuest() ? (int)characterId : 0);



        }
    }
}
