/*
 * Holds one achievement built from a server dictionary. Create makes the object and calls
 * Initialize, which loads the "achievement" text table, builds the table that maps action types to
 * scenes, and then applies the parameters. Later payloads go through UpdateByServerParameters, and
 * only the keys present are overwritten, so a partial update keeps earlier values. After every
 * update, actionType is looked up in that table to choose the scene, and any extra data, for
 * taking on the achievement.
 */
using System.Collections.Generic;

namespace Saga {
public class AchievementData
{
    public AchievementData() { }

    public int achievementId { get; protected set; }
    public int rewardContentType { get; protected set; }
    public int rewardContentId { get; protected set; }
    public int rewardContentAmount { get; protected set; }
    public int sortParam { get; protected set; }
    public AchievementConst.AchievementCategory achievementCategory { get; protected set; }
    public string description { get; protected set; }
    public int achievementValue { get; protected set; } //達成度数
    public int achievementTarget { get; protected set; } // 目標値
    public int expiredAt { get; protected set; } // 実績消滅日時(UNIXタイム)
    /// <summary>
    /// Set by "is_clear": any nonzero value, such as 1 or 2, gives true; a missing key leaves the
    /// previous value.
    /// </summary>
    public bool isAchieved = false; // サーバから返却されたタイミングで、すでに達成済みであるかどうか
    public SceneManager.SceneId sceneIdToChallenge { get; protected set; } // 実績消化のために遷移するSceneID(サーバから値を受け取っているのはactionType)
    public Dictionary<string, object> sceneDataToChallenge { get; protected set; } // 実績消化のために遷移する際に渡すパラメータ
    public int actionType { get; protected set; } // サーバから返却されたactionType

    public static AchievementData Create(Dictionary<string, object> _parameters)
    {
        var achievement = new AchievementData();
        achievement.Initialize(_parameters);
        return achievement;
    }

    public void Initialize(Dictionary<string, object> _parameters)
    {
        // The table must be loaded before UpdateParameters, because the description lookup reads
        // from it.
        I18n.Instance.Load("achievement");

        // This reset happens only here, so a later update whose actionType matches no entry keeps
        // the scene chosen before.
        sceneIdToChallenge = SceneManager.SceneId.UNKNOWN;

        // Built before UpdateParameters because its loop walks this list. Entries are checked in
        // order and the first match wins: action type 2003 goes to QUEST_MAP with questType 5,
        // while 501 goes to QUEST_MAP with no extra data.
        challengeSceneList = new List<ChallengeSceneData>();
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.QUEST_MAP, new List<int>{501, 2001, 2002}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.QUEST_MAP, new List<int>{2003, 4004}, new Dictionary<string, object>{{"questType", 5}}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.FRIEND_LIST, new List<int>{503, 504}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.EVENT, new List<int>{3001, 3002, 3003, 3004}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.ARENA, new List<int>{1001, 1002, 1003, 1004}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.GUILD, new List<int>{5001, 5002}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.CHARACTER_LIST, new List<int>{4001, 4002}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.GACHA, new List<int>{4003, 6001, 6002}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.BLACKSMITH, new List<int>{7001}));
        challengeSceneList.Add(new ChallengeSceneData(SceneManager.SceneId.SHOP, new List<int>{7002, 8001, 8002}));

        UpdateParameters(_parameters);
    }

    /// <summary>
    /// Only usable after Initialize, which Create calls. On an object from the bare constructor,
    /// challengeSceneList is null and the matching loop throws.
    /// </summary>
    public void UpdateByServerParameters(Dictionary<string, object> _parameters)
    {
        UpdateParameters(_parameters);
    }

    protected void UpdateParameters(Dictionary<string, object> _parameters)
    {
        if (_parameters.ContainsKey("achievement_id"))
        {
            this.achievementId = _parameters["achievement_id"].ToInt();
            // The description key is built from the id, so id 12 reads
            // "achievement_description_12".
            description = I18n.Instance.t(string.Format("achievement_description_{0}", achievementId), "achievement");
        }

        if (_parameters.ContainsKey("achievement_type"))
        {
            achievementCategory = (AchievementConst.AchievementCategory)_parameters["achievement_type"].ToInt();
        }

        if (_parameters.ContainsKey("target_value"))
        {
            achievementTarget = _parameters["target_value"].ToInt();
        }

        if (_parameters.ContainsKey("reward_content_type"))
        {
            rewardContentType = _parameters["reward_content_type"].ToInt();
        }

        if (_parameters.ContainsKey("reward_content_id"))
        {
            rewardContentId = _parameters["reward_content_id"].ToInt();
        }

        if (_parameters.ContainsKey("reward_content_amount"))
        {
            rewardContentAmount = _parameters["reward_content_amount"].ToInt();
        }

        if (_parameters.ContainsKey("sort"))
        {
            sortParam = _parameters["sort"].ToInt();
        }

        if (_parameters.ContainsKey("end_at_time"))
        {
            // Stored as an int of Unix seconds, matching the field's note.
            this.expiredAt = _parameters["end_at_time"].ToInt();
        }

        if (_parameters.ContainsKey("value"))
        {
            this.achievementValue = _parameters["value"].ToInt();
        }

        if (_parameters.ContainsKey("is_clear"))
        {
            this.isAchieved = _parameters["is_clear"].ToInt() == 0 ? false : true;
        }

        if (_parameters.ContainsKey("action_type"))
        {
            actionType = _parameters["action_type"].ToInt();
        }

        // If "action_type" was never supplied, actionType stays 0, which no entry lists, so no
        // scene is chosen.
        foreach(var challengeSceneDataItem in challengeSceneList) {
            if(challengeSceneDataItem.actionTypes.Contains(actionType)) {
                // sceneDataToChallenge is replaced only when the match carries option data. Moving
                // from 2003 to 501 therefore keeps the questType 5 dictionary from before.
                if(challengeSceneDataItem.optionValue != null) {
                    sceneDataToChallenge = challengeSceneDataItem.optionValue;
                }
                sceneIdToChallenge = challengeSceneDataItem.sceneId;
                break; // ここでbreak
            }
        }
    }

    private List<ChallengeSceneData> challengeSceneList = null;
    /// <summary>
    /// Pairs a target scene with the action types that lead to it, plus optional parameters to pass
    /// on when going there.
    /// </summary>
    private class ChallengeSceneData {
        public SceneManager.SceneId sceneId { get; private set; }
        public List<int> actionTypes { get; private set; }

        public Dictionary<string, object> optionValue { get; private set; }

        public ChallengeSceneData(SceneManager.SceneId _sceneId, List<int> _actionTypes, Dictionary<string, object> _optionValue = null)
        {
            sceneId = _sceneId;
            actionTypes = _actionTypes;
            optionValue = _optionValue;
        }
    }
}
}
