/*
 * Runs one arena match against another player's party. BattleStart registers this object's packet
 * handlers, stores the battle parameters and asks the server for the rival's characters with
 * packet 1803, then builds the arena header and name plates. The 1803 reply decrypts the rival
 * party into enemies, the stage, the verify key and the random seed, and sets readyForStart;
 * WaitForLoadSkillData then waits until the enemies' skills are ready. BattleEnd sends the
 * encrypted result with that key as packet 1804. Its reply writes the new ranking and rewards into
 * battleData, and BattleResultEnd shows them, so battleData is the one dictionary all these steps
 * read and write.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class ArenaBattleProcess : BattleProcess
    {
        /// <summary>
        /// Filled only by the 1803 reply; read by WaitForLoadSkillData and used as the battle's
        /// single wave.
        /// </summary>
        private List<Enemy> enemies = new List<Enemy>();
        /// <summary>
        /// Created in BattleStart, given the rival party under "battleData" by the 1803 reply and
        /// the ranking results by the 1804 reply, then read by BattleResultEnd.
        /// </summary>
        private Dictionary<string, object> battleData;
        /// <summary>
        /// Null when no handler could be obtained; Dispose unregisters it only when it is set.
        /// </summary>
        private SessionBase.EventHandler packetHandler;
        /// <summary>
        /// Record panel under the result view; BattleResultEnd reads its NewRecordUIView.
        /// </summary>
        private GameObject newRecord = null;
        private Transform rankingTransform = null;
        /// <summary>
        /// Overwritten by the 1804 reply with the server's ranking, so BattleResultEnd shows that
        /// value when no ranking update arrives.
        /// </summary>
        private int currentRanking; // アリーナ挑戦前のランキング
        /// <summary>
        /// Received in the 1803 reply and sent back unchanged as "ak" inside the encrypted 1804
        /// payload.
        /// </summary>
        private string arenaClearVerifyKey; // アリーナ勝利検証キー

        public ArenaBattleProcess()
        {
        }

        /// <summary>
        /// Static, so the chosen speed is shared by all arena battles and kept from one battle to
        /// the next.
        /// </summary>
        private static bool highSpeedPlay = false;

        public override bool HighSpeedPlay
        {
            get
            {
                return highSpeedPlay;
            }
            set
            { 
                highSpeedPlay = value; 
            }
        }

		/// <summary>
		/// The handler is registered first so the 1803 reply sent below can be dispatched to this
		/// object; without a handler an error box is shown and the scene is left before _params is
		/// read. _params must hold every key read here, because the dictionary indexer throws on a
		/// missing key.
		/// </summary>
		public override void BattleStart(Dictionary<string, object> _params = null)
		{
            // ネットワークイベントを登録
            this.packetHandler = Network.Instance.GetPacketHandler(this);
            if (this.packetHandler == null) {
                MessageBox.Show(I18n.Instance.t("error_unexpected", "error"), string.Empty, (sender, result) => {
                    this.BackScene();
                });
                return;
            }
            Network.Instance.RegisterPacketHandler(this.packetHandler);

            // バトルデータ
            this.battleId = _params["battleId"].ToInt();
            // isAutoEnable and IsResultStar are fixed to false; "ranking" holds the ranking passed
            // in and is later overwritten by the 1804 reply, and rivalId and rivalName identify
            // the opponent.
            this.battleData = new Dictionary<string, object>()
            {
                {"questId", _params["questId"].ToInt()},
                {"battleId", this.battleId},
                {"battleMode", EnumBattleMode.ARENA},
                {"party", _params["characterIds"] as List<Character>},
                {"isAutoEnable", false},
                {"IsResultStar", false},
                {"ranking", _params["ranking"].ToInt()},
                {"rivalId", _params["playerId"].ToInt()},
                {"rivalName", _params["playerName"].ToString()},
            };

            // パケットを送信
            Network.Instance.GameServer.Send2(PacketMessage.Create(1803,
                                                                  new Dictionary<string, object>()
                                                                  {
                                                                   {"ranking", _params["ranking"].ToInt()},
                                                                   {"player_id", _params["playerId"].ToInt()},
                                                                  },
                                                                  30));

            // Kept apart from the "ranking" entry so BattleResultEnd has a value to show even
            // without a ranking update.
            currentRanking = _params["own_ranking"].ToInt();

            // ヘッダーの調整
            var uiRoot = GameObject.Find("UIRoot");

            // The arena header hides wave time, wave count, treasure, mana and the pause button,
            // and shows the lock and press overlays on the auto button.
            var waveTime = uiRoot.transform.Find("HeaderArea/WaveTime").gameObject;
            if (waveTime != null)
            {
                waveTime.SetActive(false);
            }

            var waveCount = uiRoot.transform.Find("HeaderArea/WaveCount").gameObject;
            if (waveCount != null)
            {
                waveCount.SetActive(false);
            }

            var tresure = uiRoot.transform.Find("HeaderArea/Tresure").gameObject;
            if (tresure != null)
            {
                tresure.SetActive(false);
            }

            var mana = uiRoot.transform.Find("HeaderArea/Mana").gameObject;
            if (mana != null)
            {
                mana.SetActive(false);
            }

            var buttonPause = uiRoot.transform.Find("HeaderArea/ButtonPause").gameObject;
            if (buttonPause != null)
            {
                buttonPause.SetActive(false);
            }

            var lockIcon = uiRoot.transform.Find("ButtonAuto/LockIcon").gameObject;
            if (lockIcon != null)
            {
                lockIcon.SetActive(true);
            }

            var press = uiRoot.transform.Find("ButtonAuto/Press").gameObject;
            if (press != null)
            {
                press.SetActive(true);
            }

            // The rival's name is passed to the attack totals popup of the result view.
            var popup = uiRoot.transform.Find("UIPopupRoot/ResultView/TotalAttackValuesPopup").GetComponent<TotalAttackValuesPopup>();
            if (popup != null)
            {
                popup.SetRivalPlayerName(_params["playerName"].ToString());
            }

            // Unity appends "(Clone)" to instantiated names; stripping it leaves the plain prefab
            // name. The fight banner is added under UIRoot and starts inactive.
            GameObject prefabBattlefight = Resources.Load<GameObject>("UI/Arena/Arenabattlefight");
            GameObject newBattlefight = (GameObject)GameObject.Instantiate(prefabBattlefight);
            if (newBattlefight != null)
            {
                newBattlefight.SetActive(false);
                newBattlefight.name = newBattlefight.name.Replace("(Clone)", string.Empty);
                newBattlefight.transform.SetParent(uiRoot.transform, false);
            }

            // Both name plates come from one prefab and are told apart only by the names
            // PlayerName and RivalName; each is built and then left inactive.
            GameObject prefabPlayerName = Resources.Load<GameObject>("UI/Arena/ArenaPlayerName");
            GameObject newPlayerName;

            // 自プレイヤーのプレイヤー名表示用のプレハブ
            newPlayerName = (GameObject)GameObject.Instantiate(prefabPlayerName);
            if (newPlayerName != null)
            {
                newPlayerName.name = "PlayerName";
                newPlayerName.transform.SetParent(uiRoot.transform, false);

                // SetParent is called with worldPositionStays false, so the local position and
                // scale set first are kept: the icon sits 70 units left within IconEmitter at 80%
                // size.
                var playerIcon = AvatarHelper.CreateIcon(GameManager.GetPlayer().iconId,
                                                         GameManager.GetPlayer().iconFrameId,
                                                         GameManager.GetPlayer().playerId);
                if (playerIcon != null)
                {
                    playerIcon.transform.localPosition = new Vector3(-70, 0, 0);
                    playerIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    playerIcon.transform.SetParent(newPlayerName.transform.Find("IconEmitter").transform, false);
                }

                var name = newPlayerName.transform.Find("PlayerName");
                name.GetComponent<StyledText>().text = GameManager.GetPlayer().name;

                newPlayerName.SetActive(false);
            }

            // 対戦相手のプレイヤー名表示用のプレハブ
            newPlayerName = (GameObject)GameObject.Instantiate(prefabPlayerName);
            // The rival's icon and name come from _params rather than from GameManager.
            if (newPlayerName != null)
            {
                newPlayerName.name = "RivalName";
                newPlayerName.transform.SetParent(uiRoot.transform, false);

                var rivalIcon = AvatarHelper.CreateIcon(_params["iconId"].ToInt(),
                                                        _params["frameId"].ToInt(),
                                                        _params["playerId"].ToInt());
                if (rivalIcon != null)
                {
                    rivalIcon.transform.localPosition = new Vector3(-70, 0, 0);
                    rivalIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    rivalIcon.transform.SetParent(newPlayerName.transform.Find("IconEmitter").transform, false);
                }

                var name = newPlayerName.transform.Find("PlayerName");
                name.GetComponent<StyledText>().text = _params["playerName"].ToString();

                newPlayerName.SetActive(false);
            }

            // The record panel is parented to the result view and starts inactive.
            GameObject prefabNewRecord = Resources.Load<GameObject>("UI/Arena/NewRecord");
            newRecord = (GameObject)GameObject.Instantiate(prefabNewRecord);
            if (newRecord != null)
            {
                newRecord.SetActive(false);
                newRecord.name = newRecord.name.Replace("(Clone)", string.Empty);
                newRecord.transform.SetParent(uiRoot.transform.Find("UIPopupRoot/ResultView").transform, false);

                // この後親が変わるので、それに合わせて参照元も変更
                rankingTransform = newRecord.transform.Find("Ranking").transform;
                // The Ranking child is moved out of the record panel into the Win view, where it
                // replaces the now hidden LineReward 210 units down and starts hidden.
                if (rankingTransform != null)
                {
                    uiRoot.transform.Find("UIPopupRoot/ResultView/Win/LineReward").gameObject.SetActive(false);

                    rankingTransform.SetParent(uiRoot.transform.Find("UIPopupRoot/ResultView/Win").transform, false);
                    rankingTransform.localPosition = new UnityEngine.Vector3(0, -210f, 0f);
                    rankingTransform.gameObject.SetActive(false);
                }
            }
		}

        /// <summary>
        /// Collects each enemy's action skill and auto skills and drops the nulls so isReady can be
        /// read on every entry. It then yields one frame at a time until every skill reports
        /// isReady; with 5 skills and 3 ready it waits, and with 5 of 5 it ends. With no enemies
        /// the list is empty, 0 is not below 0, and the coroutine ends at once.
        /// </summary>
        public override IEnumerator WaitForLoadSkillData()
        {
            List<Skill> _skills = new List<Skill>();

            for(int i=0; i<enemies.Count; i++) {
                Enemy _enemy = enemies[i];
                if(_enemy == null)   continue;

                _skills.Add(_enemy.GetActionSkill());
                _skills.AddRange(_enemy.GetsAutoSkill());
            }

            _skills.RemoveAll((Skill _skill) => {
                return (_skill == null);
            });

            bool _isWait = true;
            while(_isWait) {
                int _count = 0;
                for(int i=0; i<_skills.Count; i++) {
                    Skill _skill = _skills[i];
                    if(_skill.isReady) {
                        _count ++;
                    }
                }

                if(_count < _skills.Count) {
                    yield return null;
                } else {
                    _isWait = false;
                }
            }
        }

        public override Dictionary<string, object> GetBattleData()
        {
            return this.battleData;
        }

        /// <summary>
        /// Unregisters only when BattleStart obtained a handler.
        /// </summary>
        public override void Dispose()
        {
            if(this.packetHandler != null)
            {
                Network.Instance.UnregisterPacketHandler(this.packetHandler);
            }
        }

        /// <summary>
        /// readyForStart is cleared first and set again only by the 1804 reply. Each party member
        /// is recorded by LevelUpCharacterUIView and its id listed. The ids, the verify key and
        /// _params["judge"] are serialized to JSON, RC4-encrypted with RSAUtils.SharedKey,
        /// Base64-encoded and sent as "enc". Without a party nothing is sent and readyForStart
        /// stays false.
        /// </summary>
        public override void BattleEnd(Dictionary<string, object> _params = null)
        {
            readyForStart = false;

            var winCharacterIds = new List<int>();
            var characters = this.battleData["party"] as List<Character>;
            if (characters == null)
                return;

            LevelUpCharacterUIView.Finalized();
            for (int i = 0; i < characters.Count; ++i)
            {
                LevelUpCharacterUIView.AddCharactersParamBeforeResult(characters[i]);
                winCharacterIds.Add(characters[i].characterId);
            }
                 
            var contents = JsonUtils.CustomJson.SerializeObject(new Dictionary<string, object>()
            {
                { "ak", arenaClearVerifyKey },
			    { "judge", _params["judge"] },
                { "character_ids", winCharacterIds }
            });

            // This is the same cipher and key used to read the 1803 reply.
            var rc4 = new RC4();
            rc4.SetKey(RSAUtils.SharedKey);
            var encrypted = rc4.Encrypt(contents);
            var encode = Convert.ToBase64String(encrypted);

            Network.Instance.GameServer.Send2(PacketMessage.Create(1804,
                new Dictionary<string, object>() {
                    {"enc", encode},
            }, 30));
        }

		/// <summary>
		/// Forwards the wave parameters unchanged as packet 60002; its reply handler sets
		/// readyForStart.
		/// </summary>
		public override void WaveEnd(Dictionary<string, object> _params = null)
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(60002, _params, 30));
		}

        /// <summary>
        /// Runs after the 1804 reply. Without an updateRanking entry the panel only receives
        /// currentRanking, which that reply set to the server's ranking. Otherwise "ranking" (also
        /// replaced by that reply), the new and best rankings and the gem and mana rewards go to
        /// SetRecord and the panel is shown. bestRanking is expected whenever updateRanking exists,
        /// since a missing key throws.
        /// </summary>
        public override void BattleResultEnd(Dictionary<string, object> _params = null)
        {
            var newRecordInfo = newRecord.GetComponent<NewRecordUIView>();

            if (!this.battleData.ContainsKey("updateRanking"))
            {
                if (newRecordInfo != null)
                    newRecordInfo.SetResultRanking(currentRanking);
                return;
            }

            if (newRecordInfo == null)
            {
                return;
            }

            int winRankingValue = this.battleData["ranking"].ToInt();
            int updateRankingValue = this.battleData["updateRanking"].ToInt();
            int bestRankingValue = this.battleData["bestRanking"].ToInt();
            int rewardGemValue = this.battleData["reward_gem"].ToInt();
            int rewardManaValue = this.battleData["reward_mana"].ToInt();

            newRecordInfo.SetRecord(winRankingValue, updateRankingValue, bestRankingValue, rewardGemValue, rewardManaValue);
            newRecordInfo.Show();
        }

        /// <summary>
        /// Every error path uses this to return to the arena scene.
        /// </summary>
        public override void BackScene()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.ARENA);
		}



        /// <summary>
        /// Every failure shows a message whose close returns to the arena scene, still reports
        /// SUCCESS and leaves readyForStart false. State code 1808 gets the level-not-enough text.
        /// </summary>
        [PacketDispatch(1803)]
        public PacketResult ReceiveArenaBattleStart(IMessage _msg)
        {
            if (!_msg.IsStateOK)
            {
                if (_msg.StateCode == 1808)
                {
                    MessageBox.Show(I18n.Instance.t("error_level_not_enough", "error"), (sender, result) => {
                        this.BackScene();
                    });
                }
                else
                {
                    MessageBox.Show(I18n.Instance.t("error_connection", "error"), (sender, result) => {
                        this.BackScene();
                    });
                }
                return PacketResult.SUCCESS;
            }

            if (!_msg.MessageData.ContainsKey("enc"))
            {
                MessageBox.Show(I18n.Instance.t("error_connection", "error"), (sender, result) => {
                    this.BackScene();
                });
                return PacketResult.SUCCESS;
            }

            // "enc" is Base64 of RC4 ciphertext under RSAUtils.SharedKey, holding JSON with
            // rival_characters, arena_stage_id, ak and seed.
            var crypt = new RC4();
            crypt.SetKey(RSAUtils.SharedKey);
            var encrypted = Convert.FromBase64String(_msg.MessageData["enc"].ToString());
            var contents = (Dictionary<string, object>)MiniJSON.Json.Deserialize(crypt.Decrypt(encrypted));

            // This local shadows the field; it becomes the field's "battleData" entry, with the
            // enemies as its only wave, wave1.
            var battleData = new Dictionary<string, object>();
            var rivalCharacters = (System.Collections.IList)contents["rival_characters"];

            // Each rival character entry becomes one Enemy, in the order the server sent them.
            foreach(System.Collections.IDictionary obj in rivalCharacters)
            {
                var enemy = Enemy.Create((Dictionary<string, object>)obj);
                this.enemies.Add(enemy);
            }

            battleData.Add("stageId", contents["arena_stage_id"].ToInt());
            battleData.Add("wave1", this.enemies);

            this.battleData.Add("battleData", battleData);
            arenaClearVerifyKey = contents["ak"].ToString();
            // Seeding BattleRandom from the server's value fixes the sequence of random draws,
            // such as the auto skill rolls in CharacterAI.
            BattleRandom.Init(contents["seed"].ToInt());
            // Set only after enemies, stage, key and seed are all in place.
            readyForStart = true;

            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Writes the outcome into the field battleData for BattleResultEnd. updateRanking and
        /// bestRanking are added only when sent, and the rewards default to 0 when absent.
        /// "ranking" and currentRanking are both replaced by the reply's ranking, which must be
        /// present.
        /// </summary>
        [PacketDispatch(1804)]
        public PacketResult ReceiveArenaBattleEnd(IMessage _msg)
        {
            if (!_msg.IsStateOK)
            {
                MessageBox.Show(I18n.Instance.t("error_connection", "error"), string.Empty, (sender, result) => {
                    SceneManager.Instance.LoadScene(SceneManager.SceneId.ARENA);
                });
                return PacketResult.SUCCESS;
            }

			if (_msg.MessageData.ContainsKey("update_ranking_num"))
			{
				this.battleData.Add("updateRanking", _msg.MessageData["update_ranking_num"].ToInt());
			}
			if (_msg.MessageData.ContainsKey("origin_best_arena_ranking"))
			{
				this.battleData.Add("bestRanking", _msg.MessageData["origin_best_arena_ranking"].ToInt());
			}

            battleData["reward_gem"] = 0;
            if (_msg.MessageData.ContainsKey("best_ranking_reward_gem"))
            {
                battleData["reward_gem"] = _msg.MessageData["best_ranking_reward_gem"].ToInt();
            }

            battleData["reward_mana"] = 0;
            if (_msg.MessageData.ContainsKey("best_ranking_reward_mana"))
            {
                battleData["reward_mana"] = _msg.MessageData["best_ranking_reward_mana"].ToInt();
            }

            battleData["ranking"] = _msg.MessageData["ranking"].ToInt();

            currentRanking = _msg.MessageData["ranking"].ToInt();

            readyForStart = true;
            return PacketResult.SUCCESS;
        }

		/// <summary>
		/// An error reply is ignored and readyForStart keeps its value.
		/// </summary>
		[PacketDispatch(60002)]
        public PacketResult ReceivedBattleLog(IMessage _msg)
		{
            if (!_msg.IsStateOK)
            {
                return PacketResult.SUCCESS;
            }
            readyForStart = true;
            return PacketResult.SUCCESS;
        }
    }
}
