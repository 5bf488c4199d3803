/*
 * Models one quest-map chapter: its map settings, the quests placed on it keyed by quest id, and
 * the star-count treasure chests with a record of which have been opened. Create builds an
 * instance from a server dictionary through InstanceFactory, and later server data is merged
 * through UpdateByServerParameters. Both paths end in UpdateParameters, which reads only the keys
 * present. Each QuestInformation keeps a back-reference to its QuestMap, and the map gets its
 * owning QuestMaps through SetQuestMaps, which a quest's current flag needs before it can be true.
 * Chests are held sorted by star count, and the opened record holds star counts, not list
 * positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using LitJson;

namespace Saga
{
    public class QuestMap
    {
        /// <summary>
        /// Builds a T with its parameterless constructor and runs Initialize on the data, so every
        /// instance made this way has gone through UpdateParameters.
        /// </summary>
        protected class InstanceFactory<T> where T : QuestMap, new()
        {
            public static T Create(Dictionary<string, object> _data)
            {
                T obj = new T();
                obj.Initialize(_data);
                return obj;
            }
        }

        /// <summary>
        /// One treasure chest: the star count needed to open it and the rewards it holds, each
        /// added through AddReward.
        /// </summary>
        public class StarReward
        {
            public int starNum;
            public StarReward()
            {
                rewards = new List<StarRewardItem>();
            }
            public List<StarRewardItem> rewards { get; private set; }
            public void AddReward(int _id, int _type, int _amount)
            {
                StarRewardItem item = new StarRewardItem();
                item.id = _id;
                item.type = _type;
                item.amount = _amount;
                this.rewards.Add(item);
            }
        }
        public class StarRewardItem
        {
            public int type;
            public int id;
            public int amount;
        }

        //------------------------------------------------
        public class QuestInformation
        {
            /// <summary>
            /// The quest id comes from the caller (the map_info key), not from the parameters,
            /// whose "id" key is read as the symbol id instead.
            /// </summary>
            public QuestInformation(int _id, Dictionary<string, object> _parameters, QuestMap _questMap)
            {
                this.questId = _id;
                this.questMap = _questMap;
                InitializeWithParam(_parameters);
            }
            /// <summary>
            /// Starts empty and is replaced only when item_1 is present; see InitializeWithParam.
            /// </summary>
            private List<int> items = new List<int>();
            public int questId { get; protected set; }
            public int type { get; protected set; }
            public int stageId { get; protected set; }
            public int x { get; protected set; }
            public int y { get; protected set; }
            public int symbolId { get; protected set; }
            public int star { get; protected set; }
            public int playCount { get; protected set; }
            public int resetCount { get; protected set; }
            public bool open { get; protected set; }
            public int spendStamina { get; protected set; }
            public int balloonContentType { get; protected set; }
            public int balloonContentId { get; protected set; }
            /// <summary>
            /// 所属マップ
            /// </summary>
            public QuestMap questMap { get; private set; }
            private List<Enemy> enemies = new List<Enemy>();
            /// <summary>
            /// 最新クエストか
            /// </summary>
            public bool current
            {
                get
                {
                    // False until SetQuestMaps has linked the owning QuestMap to a QuestMaps.
                    // After that, true only for the quest whose id matches that collection's
                    // current quest id.
                    return questMap.questMaps != null 
                        && this.questId == this.questMap.questMaps.GetCurrentQuestId();
                }
            }
            public bool isClear
            {
                get
                {
                    // A quest counts as cleared once it has at least one star.
                    return star > 0;
                }
            }
            public bool large
            {
                get
                {
                    // Symbol ids of 10 and above count as large symbols.
                    return symbolId >= 10;
                }
            }
            public float roadOffset
            {
                get
                {
                    // The offset is chosen by precedence: a large symbol gives 22 even on a battle
                    // quest, a battle gives 20, and anything else gives 10. Example: symbol 12 on
                    // a battle quest gives 22, and symbol 3 on a battle quest gives 20.
                    if (large)
                    {
                        return 22.0f;
                    }
                    else if (type == (int)Constant.ExploreQuestType.BATTLE)
                    {
                        return 20.0f;
                    }
                    else
                    {
                        return 10.0f;
                    }
                }
            }
            /// <summary>
            /// Merges keys into this quest, and any key not present leaves its field as it was.
            /// This lets a later detail reply fill in fields on a quest first built from map data.
            /// </summary>
            public void InitializeWithParam(Dictionary<string, object> _parameters)
            {
                if (_parameters.ContainsKey("x"))
                {
                    x = _parameters["x"].ToInt();
                }
                if (_parameters.ContainsKey("y"))
                {
                    y = _parameters["y"].ToInt();
                }
                if (_parameters.ContainsKey("id"))
                {
                    symbolId = _parameters["id"].ToInt();
                }
                if (_parameters.ContainsKey("star"))
                {
                    star = _parameters["star"].ToInt();
                }
                if (_parameters.ContainsKey("open"))
                {
                    // open is true only for the integer 1; any other number gives false.
                    open = _parameters["open"].ToInt() == 1;
                }
                if (_parameters.ContainsKey("spend_stamina"))
                {
                    spendStamina = _parameters["spend_stamina"].ToInt();
                }
                if (_parameters.ContainsKey("play_count"))
                {
                    playCount = _parameters["play_count"].ToInt();
                }
                if (_parameters.ContainsKey("reset_count"))
                {
                    resetCount = _parameters["reset_count"].ToInt();
                }
                if (_parameters.ContainsKey("type"))
                {
                    type = _parameters["type"].ToInt();
                }
                if (_parameters.ContainsKey("stage_id"))
                {
                    stageId = _parameters["stage_id"].ToInt();
                }
                // Items are read from item_1 to item_5 in order. The list is replaced only when
                // item_1 is present, so data with item_1 starts a fresh list, while data with
                // later slots but no item_1 appends to the list already held.
                for (int i = 1; i <= 5; i++)
                {
                    if (_parameters.ContainsKey("item_" + i))
                    {
                        if (i == 1)
                        {
                            this.items = new List<int>();
                        }
                        this.items.Add(_parameters["item_" + i].ToInt());
                    }
                }

                // 敵情報
                for (int i = 1; i <= 5; i++)
                {
                    // Enemies follow the same slot rule as items: enemies_1 starts a fresh list
                    // and later slots append.
                    if (_parameters.ContainsKey("enemies_" + i))
                    {
                        if (i == 1)
                        {
                            this.enemies = new List<Enemy>();
                        }
                        // Each enemy slot must hold a Dictionary<string, object>, or this cast
                        // throws InvalidCastException.
                        Dictionary<string, object> values = (Dictionary<string, object>)_parameters["enemies_" + i];
                        // 敵情報クラスを加算
                        this.enemies.Add(new Enemy(values));
                    }
                }

                // 吹き出し情報
                if (_parameters.ContainsKey("balloon"))
                {
                    // balloon is expected to hold a Dictionary<string, object>; only its content
                    // type and content id are read.
                    Dictionary<string, object> values = _parameters["balloon"] as Dictionary<string, object>;
                    if (values.ContainsKey("content_type"))
                    {
                        balloonContentType = values["content_type"].ToInt();
                    }
                    if (values.ContainsKey("content_id"))
                    {
                        balloonContentId = values["content_id"].ToInt();
                    }
                }
            }

            /// <summary>
            /// Returns the held list itself, not a copy, so a caller that modifies it changes this
            /// quest's data.
            /// </summary>
            public List<Enemy> GetEnemies()
            {
                return enemies;
            }
            public List<int> GetItems()
            {
                return this.items;
            }
            public void SetPlayCount(int _num)
            {
                this.playCount = _num;
            }
            /// <summary>
            /// Adds to the stored count, whereas SetPlayCount overwrites it.
            /// </summary>
            public void AddPlayCount(int _num)
            {
                this.playCount += _num;
            }

            /// <summary>
            /// Keeps the raw enemy dictionary as received; the constructor reads nothing out of it.
            /// </summary>
            public class Enemy
            {
                public Enemy(Dictionary<string, object> _parameters)
                {
                    this.parameters = _parameters;
                }
                public Dictionary<string, object> parameters { get; protected set; }

                // 敵の情報
                public int lv { get; protected set; }
                public int grade { get; protected set; }
                public int star { get; protected set; }
            }
        }
        //------------

        private List<StarReward> starRewards = new List<StarReward>();
        /// <summary>
        /// Star counts of chests already opened, not indexes into starRewards.
        /// </summary>
        private List<int> opendRewards = new List<int>();
        /// <summary>
        /// Maps quest id to quest. Entries are added or overwritten by each map_info and never
        /// removed here.
        /// </summary>
        private Dictionary<int, QuestInformation> questInformations = new Dictionary<int,QuestInformation>();

        /// <summary>
        /// クエストマップ
        /// </summary>
        public QuestMaps questMaps { get; private set; }
        public int chapterId { get; protected set; }
        public string chapterTitle
        {
            get
            {
                return I18n.Instance.t("chapter_" + chapterId, "quest");
            }
        }
        public int mapId { get; protected set; }
        public int effectId { get; protected set; }
        public int openLevel { get; protected set; }
        public int firstQuestId { get;protected set; }
        public int lastQuestId { get; protected set; }

        /// <summary>
        /// A map counts as enabled once at least one quest has been loaded into it.
        /// </summary>
        public bool enabled
        {
            get
            {
                return this.questInformations.Count > 0;
            }
        }

        /// <summary>
        /// 取得星数
        /// </summary>
        public int starTotal { get; protected set; }
        /// <summary>
        /// 取得限界
        /// </summary>
        public int starLimit { get; protected set; }

        /// <summary>
        /// Sets every numeric field to zero explicitly, and firstQuestId and lastQuestId rely on
        /// zero meaning "not yet set".
        /// </summary>
        public QuestMap()
        {
            this.openLevel = 0;
            this.mapId = 0;
            this.effectId = 0;
            this.starTotal = 0;
            this.starLimit = 0;
            this.firstQuestId = 0;
            this.lastQuestId = 0;
            this.starRewards = new List<StarReward>();
        }

        // 宝箱開けるのに必要な星
        private int CompareByStarNum(StarReward a, StarReward b)
        {
            // Orders chests by ascending star count for List.Sort by subtracting the counts.
            return a.starNum - b.starNum ;
        }

        public static QuestMap Create(Dictionary<string, object> _parameters)
        {
            return InstanceFactory<QuestMap>.Create(_parameters);
        }

        public void Initialize(Dictionary<string, object> _parameters)
        {
            this.UpdateParameters(_parameters);
        }

        /// <summary>
        /// Takes the same path as Initialize, but merges into this existing instance instead of
        /// building a new one.
        /// </summary>
        public void UpdateByServerParameters(Dictionary<string, object> _parameters)
        {
            this.UpdateParameters(_parameters);
        }

        /// <summary>
        /// Reads the top-level keys in turn. Each block runs only when its key is present, so a
        /// partial dictionary updates just those parts.
        /// </summary>
        protected void UpdateParameters(Dictionary<string, object> _parameters)
        {
            // Strips null-valued entries from the caller's dictionary first, so a key sent with a
            // null value counts as absent below.
            this.RejectNullParameters(_parameters);
            if (_parameters.ContainsKey("chapter_id"))
            {
                this.chapterId = _parameters["chapter_id"].ToInt();
            }
            if (_parameters.ContainsKey("open_level"))
            {
                this.openLevel = _parameters["open_level"].ToInt();
            }
            if (_parameters.ContainsKey("map_id"))
            {
                this.mapId = _parameters["map_id"].ToInt();
            }
            if (_parameters.ContainsKey("effect_id"))
            {
                this.effectId = _parameters["effect_id"].ToInt();
            }
            if (_parameters.ContainsKey("map_info"))
            {
                Dictionary<string, object> info = (Dictionary<string, object>)_parameters["map_info"];
                List<QuestInformation> questInformationsSorted = new List<QuestInformation>();
                // Each key of map_info is a quest id as a string, and its value is that quest's
                // parameter dictionary.
                foreach (string key in info.Keys)
                {
                    QuestInformation quest = new QuestInformation(key.ToInt(),(Dictionary<string, object>)info[key],this);
                    questInformationsSorted.Add(quest);
                    // firstQuestId tracks the lowest quest id seen, treating 0 as unset. It is not
                    // reset here, so across updates it can only move down.
                    if (this.firstQuestId == 0 || this.firstQuestId > key.ToInt())
                    {
                        this.firstQuestId = key.ToInt();
                    }
                    // lastQuestId takes the highest id among non-boss quests, and a boss quest
                    // takes it only while it is still 0. Example: keys 1001 and 1002 (battles) and
                    // 1003 (boss), read in that order, give first 1001 and last 1002.
                    if (this.lastQuestId == 0 || (this.lastQuestId < key.ToInt() && quest.type != (int)Constant.ExploreQuestType.BOSS))
                    {
                        this.lastQuestId = key.ToInt();
                    }
                }
                // 座標でソート
                questInformationsSorted.Sort((a, b) => b.y - a.y);
                // Quests are sorted by y, highest first, and written into questInformations in
                // that order. An id already held is overwritten by the new object.
                foreach (QuestInformation i in questInformationsSorted)
                {
                    this.questInformations[i.questId] = i;
                }
            }
            if (_parameters.ContainsKey("star_info"))
            {
                Dictionary<string, object> starInfo = (Dictionary<string, object>)_parameters["star_info"];
                if (starInfo.ContainsKey("total"))
                {
                    this.starTotal = starInfo["total"].ToInt();
                }
                if (starInfo.ContainsKey("limit"))
                {
                    this.starLimit = starInfo["limit"].ToInt();
                }
                if (starInfo.ContainsKey("opened"))
                {
                    // Opened star counts are appended to those already held; the list is not
                    // cleared first.
                    foreach (object i in (IList)starInfo["opened"])
                    {
                        this.opendRewards.Add(i.ToInt());
                    }
                }
                if (starInfo.ContainsKey("reward"))
                {
                    IDictionary rewards = (IDictionary)starInfo["reward"];
                    if (rewards != null && rewards.Count > 0)
                    {
                        // Each key of reward is a star count as a string, mapping to a list of
                        // reward dictionaries.
                        foreach (string starNum in rewards.Keys)
                        {
                            List<object> rewardItems = (List<object>)rewards[starNum];
                            //星数
                            StarReward reward = new StarReward();
                            reward.starNum = starNum.ToInt();
                            foreach (IDictionary item in rewardItems)
                            {
                                // 報酬
                                if (item.Contains("id") && item.Contains("type") && item.Contains("amount"))
                                {
                                    // Reward items missing any of id, type or amount are skipped.
                                    reward.AddReward(item["id"].ToInt(), item["type"].ToInt(), item["amount"].ToInt());
                                }
                            }
                            // A chest sent again replaces the one held for its star count.
                            this.starRewards.RemoveAll(r => r.starNum == reward.starNum);
                            this.starRewards.Add(reward);
                        }
                        // The chests are then re-sorted by star count.
                        this.starRewards.Sort(CompareByStarNum);
                    }
                }
            }
        }


        /// <summary>
        /// Removes null-valued entries from the caller's dictionary, iterating over a copied key
        /// array so the removal doesn't break the enumeration.
        /// </summary>
        private void RejectNullParameters(Dictionary<string, object> _parameters)
        {
            string[] keys = new string[_parameters.Keys.Count];
            _parameters.Keys.CopyTo(keys, 0);

            foreach (string key in keys)
            {
                if (_parameters[key] != null)
                    continue;

                _parameters.Remove(key);
            }
        }
        //-------
        public Dictionary<int, QuestInformation> GetQuestInformations()
        {
            return this.questInformations;
        }
        public QuestInformation  GetQuestInformation(int _questId)
        {
            // Returns null for an unknown quest id instead of throwing.
            if (!this.questInformations.ContainsKey(_questId))
            {
                return null;
            }
            return this.questInformations[_questId];
        }
        /// <summary>
        /// Lists the star count needed for each chest, in the same ascending order as starRewards.
        /// </summary>
        public List<int> GetNecessaryStarsToOpenTreasures()
        {
            List<int> ret = new List<int>();
            foreach (StarReward reward in this.starRewards)
            {
                int num = reward.starNum;
                ret.Add(num);
            }
            return ret;
        }

        public List<StarReward> GetStarRewards()
        {
            return this.starRewards;
        }

        /// <summary>
        /// Takes a list index, not a star count. An index out of range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public StarReward GetStarReward(int _index)
        {
            return this.starRewards[_index];
        }

        public bool IsOpendStarReward(int _num)
        {
            // Maps the index to that chest's star count and checks whether the count is in the
            // opened list. Example: with chests at 10, 20 and 30 stars and opened list [20], index
            // 1 gives true and index 0 gives false.
            return 0 <= this.opendRewards.IndexOf(this.GetStarReward(_num).starNum);
        }

        /// <summary>
        /// Records the chest at this index as opened, by its star count. If the count is already
        /// recorded the add is skipped, so repeated calls leave a single entry.
        /// </summary>
        public void AddOpendStarReward(int _num)
        {
            int num = this.GetStarReward(_num).starNum;
            if (0 > this.opendRewards.IndexOf(num))
            {
                this.opendRewards.Add(num);
            }
        }
        /// <summary>
        /// Links this map to its owning collection; QuestInformation.current reads through this
        /// link.
        /// </summary>
        public void SetQuestMaps(QuestMaps _questMaps)
        {
            this.questMaps = _questMaps;
        }
    }
}
