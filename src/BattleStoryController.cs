/*
 * Plays scripted battle dialogue for a quest. Init loads a localized JSON table mapping numeric
 * trigger keys to one or more lines, and requests the character icon images those lines use. Wave
 * and boss-HP events call AddStoryData with a fixed key, which queues that key's lines, removes
 * the key so it fires once per battle, and reports the queue length. Lines play one at a time:
 * ShowStory hands the next line to IBattleStoryListener listeners with OnStoryComplete as
 * callback, and isPlay holds back the next line until that callback runs. Run retries ShowStory
 * each frame unless the UI pause is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace Saga
{
    public class BattleStoryController : IDisposable, NotifyHandler.INotifyListener, IScheduler, BattleModel.IBattleStateListener
    {
        /// <summary>
        /// Placeholder in story text that CreateStoryParam replaces with the player's name.
        /// </summary>
        const string PLAYER_NAME_TAG = "<name>";

        public interface IBattleStoryListener : NotifyHandler.INotifyListener
        {
            void NotifyShowStory(int _characterId, int _star, string _story, bool _isPlayer, System.Action _callback);
            void NotifyStroyCount(int _count);
        }

        private class StoryParam
        {
            public int characterId;

            /// <summary>
            /// Neither the constructor nor CreateStoryParam sets this, so lines are sent with a
            /// level of 1.
            /// </summary>
            public int displayLevel = 1;

            /// <summary>
            /// A place of 1 reaches listeners as the player side; any other value as not.
            /// </summary>
            public int place;

            public string text;

            public StoryParam(int _characterId, int _place, string _text)
            {
                characterId = _characterId;
                place = _place;
                text = _text;
            }
        }

        BattleModel model;

        /// <summary>
        /// Unplayed lines per trigger key; a key is removed once its lines are queued.
        /// </summary>
        Dictionary<int, List<StoryParam>> storyMaster;

        Queue<StoryParam> playStorys = new Queue<StoryParam>();

        /// <summary>
        /// True from dequeuing a line until its listener calls OnStoryComplete.
        /// </summary>
        bool isPlay;

        public List<int> characterIds = new List<int>();

        public NotifyHandler notify
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns false, leaving storyMaster null, when the quest has no story file. Each
        /// top-level value is either one object with character_id or an array of such objects.
        /// </summary>
        public bool Init(BattleModel _model)
        {
            model = _model;
            notify = new NotifyHandler();

            JSONNode list = GetStoryMaster(model.QuestId);
            if (list == null)
            {
                return false;
            }

            storyMaster = new Dictionary<int, List<StoryParam>>();
            JSONClass storyList = list.AsObject;
            foreach (string key in storyList.GetKeys())
            {
                List<StoryParam> storyList2 = new List<StoryParam>();
                JSONNode node = list[key];
                //単一のストーリーであればそのまま追加
                if (node.ContainsKey("character_id"))
                {
                    storyList2.Add(CreateStoryParam(node));

                    int id = node["character_id"].AsInt;
                    if (!characterIds.Contains(id))
                    {
                        characterIds.Add(id);
                    }
                }
                else
                {
                    //配列の場合は下位要素をループ
                    JSONArray array = node.AsArray;
                    for (int j = 0; j < array.Count; j++)
                    {
                        JSONNode tmp = array[j];
                        storyList2.Add(CreateStoryParam(tmp));

                        int id2 = tmp["character_id"].AsInt;
                        if (!characterIds.Contains(id2))
                        {
                            characterIds.Add(id2);
                        }
                    }
                }
                // Dictionary.Add throws if two keys convert to the same number.
                storyMaster.Add(Extensions.ToInt(key), storyList2);
            }

            //この中に含まれるキャラクターのアイコンストーリーリソースを展開する
            var assetList = new Dictionary<string, AssetType>();
            // characterIds holds each id once, so the two paths per id never collide in
            // assetList.Add; only level 1 icon images are requested.
            for (var i = 0; i < characterIds.Count; i++)
            {
                var path1 = string.Format("Additional/Characters/IconStory/img_character_story_{0}_{1}_base", characterIds[i], 1);
                var path2 = string.Format("Additional/Characters/IconStory/img_character_story_{0}_{1}_mask", characterIds[i], 1);
                assetList.Add(path1, AssetType.COMMON);
                assetList.Add(path2, AssetType.COMMON);
            }
            Singleton<ResourceManager>.Instance.GetAssetBundle(assetList, false, null);

            return true;
        }

        StoryParam CreateStoryParam(JSONNode dic)
        {
            int characterId = dic["character_id"].AsInt;
            int place = dic["place"].AsInt;

            string text = (string)dic["text"];
            text = text.Replace(PLAYER_NAME_TAG, GameManager.GetPlayer().name);

            return new StoryParam(characterId, place, text);
        }

        public void Dispose()
        {
            // Afterward ShowStory and OnStoryComplete return early because notify is null, so a
            // late completion callback does nothing.
            notify.Dispose();
            notify = null;
        }

        public void Run()
        {
            if (model.IsCurrentPause(Actor.PauseLevel.UI_PAUSE))
            {
                return;
            }

            ShowStory();
        }

        /// <summary>
        /// Starts at most one line per call, only when none is playing; an empty queue does
        /// nothing.
        /// </summary>
        void ShowStory()
        {
            if (playStorys.Count <= 0 || isPlay || notify == null)
            {
                return;
            }
            StoryParam param = playStorys.Dequeue();
            isPlay = true;
            notify.Notify<IBattleStoryListener>(delegate(IBattleStoryListener _listener)
            {
                _listener.NotifyShowStory(param.characterId, param.displayLevel, param.text, param.place == 1, new System.Action(OnStoryComplete));
            });
        }

        void OnStoryComplete()
        {
            if (notify == null)
            {
                return;
            }
            // Clearing isPlay lets the next Run or trigger start the following line.
            isPlay = false; notify.Notify<IBattleStoryListener>(delegate(IBattleStoryListener _listener)
            {
                _listener.NotifyStroyCount(this.playStorys.Count);
            });
        }

        void AddStoryData(int key)
        {
            // Key 0, unknown keys and already played keys are ignored; removing the key after
            // queuing makes each trigger fire once.
            if (key == 0 || !storyMaster.ContainsKey(key))
            {
                return;
            }
            List<StoryParam> list = storyMaster[key];
            if (list != null && 0 < list.Count)
            {
                foreach (StoryParam current in list)
                {
                    playStorys.Enqueue(current);
                }
            }
            storyMaster.Remove(key);
            notify.Notify<IBattleStoryListener>(delegate(IBattleStoryListener _listener)
            {
                _listener.NotifyStroyCount(this.playStorys.Count);
            });
        }

        [GlobalNotification]
        public void GlobalNotifyBossHp75()
        {
            AddStoryData(9);
        }
        [GlobalNotification]
        public void GlobalNotifyBossHp50()
        {
            AddStoryData(10);
        }
        [GlobalNotification]
        public void GlobalNotifyBossHp25()
        {
            AddStoryData(11);
        }
        [GlobalNotification]
        public void GlobalNotifyBossHp0()
        {
            AddStoryData(12);
        }

        public void GlobalNotifyTutorial()
        {
            AddStoryData(90);
        }

        /// <summary>
        /// Only waves 2 and 3 have an init trigger, keys 3 and 6.
        /// </summary>
        public void NotifyWaveInit()
        {
            int key = -1;

            switch (model.waveCount)
            {
                case 2:
                    key = 3;
                    break;
                case 3:
                    key = 6;
                    break;
            }
            if (key != -1)
            {
                AddStoryData(key);
                ShowStory();
            }
        }

        public void NotifyWaveStart()
        {
            // Wave start keys are 4 and 7 for waves 2 and 3; every other wave count uses 1, which
            // does nothing after its first use.
            int key = 1;
            switch (model.waveCount)
            {
                case 2:
                    key = 4;
                    break;
                case 3:
                    key = 7;
                    break;
            }
            AddStoryData(key);
            ShowStory();
        }

        public void NotifyWaveEnd()
        {
            // Wave end keys are 5 and 8 for waves 2 and 3; every other wave count uses 2.
            int key = 2;
            switch (model.waveCount)
            {
                case 2:
                    key = 5;
                    break;
                case 3:
                    key = 8;
                    break;
            }
            AddStoryData(key);
            ShowStory();
        }

        public JSONNode GetStoryMaster(int _id)
        {
            // For quest 101 this fetches Localized/<locale>/Story/battleStory_101.
            string mFileName = "battleStory_" + _id;
            string localeString = I18n.Instance.localeString;
            var asset = Singleton<ResourceManager>.Instance.Fetch<TextAsset>("Localized/" + localeString + "/Story/" + mFileName);
            if (asset == null)
            {
                return null;
            }
            return JSON.Parse(asset.text);
        }
    }
}
