/*
 * Runs a normal quest battle backed by Quest and the game server. BattleStart registers packet
 * handlers and reads the battle id, an optional rental player with its sort, and the party; Init
 * then starts Quest and polls each frame until it is ready or fails. GetBattleData resets party
 * damage and gathers rewards and wave times from Quest. BattleEnd reports to Quest and, when a
 * rental was used, commits it through packet 1305. The End coroutine waits for both steps before
 * setting readyForStart, and BattleResultEnd queues shop and follow popups.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{


    public class QuestBattleProcess : BattleProcess
    {
        private List<Character> partyList;

        /// <summary>
        /// Static, so the high-speed and auto-play settings carry over between battles and
        /// instances.
        /// </summary>
        private static bool highSpeedPlay = false;

        /// <summary>
        /// Set only when a rented character's owner is passed; it enables EndMercenary and the
        /// follow popup.
        /// </summary>
        private OtherPlayer otherPlayer;

        private int rentalSort;

        /// <summary>
        /// False only while a rental commit is pending, and End waits on it.
        /// </summary>
        public bool isEndMercenary
        {
            get;
            private set;
        }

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
        private static bool autoPlay = false;
        public override bool AutoPlay
        {
            get
            {
                return autoPlay;
            }
            set
            {
                autoPlay = value;
            }
        }
        private SessionBase.EventHandler packetDispatchHandler;

        public override void Dispose()
        {
            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
        }
        public override void BattleStart(Dictionary<string, object> _params)
        {
            packetDispatchHandler = Network.Instance.GetPacketHandler<QuestBattleProcess>(this);
            Network.Instance.RegisterPacketHandler(packetDispatchHandler);

            this.battleId = (int)_params["battleId"];
            // GetTableData falls back to the given defaults when a key is absent: a null player
            // and sort 0.
            this.otherPlayer = _params.GetTableData("otherPlayer", (OtherPlayer)null);
            this.rentalSort = _params.GetTableData("rentalSort", 0);
            this.partyList = (_params["characterIds"] as List<Character>);
            // A missing or wrongly typed party shows an error and goes back without starting Init,
            // so readyForStart stays false.
            if (this.partyList == null)
            {
                MessageBox.Show(I18n.Instance.t("error_character_info", "error"), null, delegate (object sender, MessageBoxConst.MsgBoxResult resultOK)
                {
                    this.BackScene();
                }, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
            }
            else
            {
                this.StartCoroutine(this.Init(_params));
            }
        }

        private IEnumerator Init(Dictionary<string, object> parameter)
        {
            Quest.Instance.Start();
            while (!Quest.Instance.readyForStart)
            {
                // State 601 is checked first and shows the play-count limit message. Either
                // failure goes back and leaves readyForStart false.
                if (Quest.Instance.state == 601)
                {
                    MessageBox.Show(I18n.Instance.t("cannot_play_by_max_count", "quest"), null, delegate (object sender, MessageBoxConst.MsgBoxResult resultOK)
                    {
                        this.BackScene();
                    }, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
                    yield break;
                }
                if (Quest.Instance.isError)
                {
                    MessageBox.Show(I18n.Instance.t("error_fail_quest_start", "error"), null, delegate (object sender, MessageBoxConst.MsgBoxResult resultOK)
                    {
                        this.BackScene();
                    }, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
                    yield break;
                }
                yield return null;
            }
            this.readyForStart = true;
            yield break;
        }

        public override IEnumerator WaitForLoadSkillData()
        {
            Dictionary<string, object> table = Quest.Instance.GetBattleData();
            // Null battle data ends the wait at once, with no skills checked.
            if (table == null)
            {
                yield break;
            }
            List<Skill> skills = new List<Skill>();
            // Waves are read from wave1 upward until the first missing key.
            for (int i = 1; ; i++)
            {
                if (!table.ContainsKey("wave" + i))
                {
                    break;
                }
                List<Enemy> eList = (List<Enemy>)table["wave" + i];
                for (int j = 0; j < eList.Count; j++)
                {
                    Enemy enemy = eList[j];
                    if (enemy != null)
                    {
                        skills.Add(enemy.GetActionSkill());
                        skills.AddRange(enemy.GetsAutoSkill());
                        // Nulls are removed after each enemy so isReady is never read on a null
                        // skill.
                        skills.RemoveAll((Skill skill) => skill == null);
                    }
                }
            }
            bool isWait = true;
            while (isWait)
            {
                int count = 0;
                foreach (Skill skill in skills)
                {
                    if (skill.isReady)
                    {
                        count++;
                    }
                }
                // The count is redone each frame, and the loop ends when every skill is ready, at
                // once if the list is empty.
                if (count < skills.Count)
                {
                    yield return null;
                }
                else
                {
                    isWait = false;
                }
            }
        }

        public override Dictionary<string, object> GetBattleData()
        {
            // Each party member's damage and skill points are reset to zero before the data is
            // handed over, so values from an earlier battle do not carry in.
            for (int i = 0; i < this.partyList.Count; i++)
            {
                this.partyList[i].UpdateByServerParameters(new Dictionary<string, object>
                {
                    {
                        "damage",
                        0
                    },
                    {
                        "skill_point",
                        0
                    }
                });
            }
            Quest instance = Quest.Instance;
            // Rewards, wave times and flags are read from Quest at call time; retry and
            // isResultStar both take IsLargeQuest.
            return new Dictionary<string, object>
            {
                {
                    "questId",
                    instance.GetQuestId()
                },
                {
                    "battleData",
                    instance.GetBattleData()
                },
                {
                    "party",
                    this.partyList
                },
                {
                    "battleId",
                    this.battleId
                },
                {
                    "rewardExpPlayer",
                    instance.GetExpPlayer()
                },
                {
                    "rewardExpCharacter",
                    instance.GetExpCharacter()
                },
                {
                    "rewardItems",
                    instance.GetResultItems()
                },
                {
                    "rewardMana",
                    instance.GetRewardMana()
                },
                {
                    "retry",
                    instance.IsLargeQuest()
                },
                {
                    "isResultStar",
                    instance.IsLargeQuest()
                },
                {
                    "isAutoEnable",
                    true
                },
                {
                    "wave1Time",
                    instance.wave1Time
                },
                {
                    "wave2Time",
                    instance.wave2Time
                },
                {
                    "wave3Time",
                    instance.wave3Time
                },
                {
                    "retireStumina",
                    instance.retireStamina
                }
            };
        }

        public override void BattleEnd(Dictionary<string, object> _params = null)
        {
            // Cleared here and set again by End, so callers can wait on it until Quest and any
            // rental commit have finished.
            this.readyForStart = false;
            // judge and star must be boxed ints in _params, so a null _params or missing key
            // throws here.
            Quest.Instance.End((int)_params["judge"], (int)_params["star"], this.partyList);
            // Set true first so End does not wait when no rental is used; EndMercenary clears it
            // until the 1305 reply arrives.
            this.isEndMercenary = true;
            if (otherPlayer != null)
            {
                this.EndMercenary((int)_params["judge"]);
            }
            this.StartCoroutine(this.End());
        }

        private IEnumerator End()
        {
            // Waits for Quest to finish its end processing before isError is checked.
            while (Quest.Instance.waiting)
            {
                yield return null;
            }
            if (Quest.Instance.isError)
            {
                MessageBox.Show(I18n.Instance.t("error_close_process", "error"), null, delegate (object sender, MessageBoxConst.MsgBoxResult resultOK)
                {
                    this.BackScene();
                }, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
                yield break;
            }
            while (!this.isEndMercenary)
            {
                yield return null;
            }
            this.readyForStart = true;
            yield break;
        }

        public override void WaveEnd(Dictionary<string, object> _params = null)
        {
            // Wave logs are not sent during tutorial quests.
            if (Tutorials.Tutorial.isTutorialQuesting)
            {
                return;
            }
            // The wave data is sent as packet 60001, and the reply handler returns SUCCESS either
            // way.
            Network.Instance.GameServer.Send2(PacketMessage.Create(60001, _params, 30));
        }
        [PacketDispatch(60001)]
        public PacketResult ReceivedLogQuestBattle(IMessage _msg)
        {
            if (!_msg.IsStateOK)
            {
                return PacketResult.SUCCESS;
            }
            return PacketResult.SUCCESS;
        }

        protected void EndMercenary(int _judge)
        {
            this.isEndMercenary = false;
            int character_id = 0;
            // The last party member owned by the rental player wins; if none match, character_id
            // stays 0.
            for (int i = 0; i < this.partyList.Count; i++)
            {
                if (this.partyList[i].ownerPlayerId == this.otherPlayer.playerId)
                {
                    character_id = this.partyList[i].characterId;
                }
            }
            string text = MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                {
                    "lend_player_id",
                    this.otherPlayer.playerId
                },
                {
                    "character_id",
                    character_id
                },
                {
                    "sort",
                    this.rentalSort
                },
                {
                    "cleared_quest",
                    _judge
                }
            });
            // The JSON is RC4-encrypted with the shared key and Base64-encoded into the enc field.
            RC4 rC = new RC4();
            rC.SetKey(RSAUtils.SharedKey);
            byte[] aSC = rC.Encrypt(text);
            string aSC2 = System.Convert.ToBase64String(aSC);
            Network.Instance.GameServer.Send2(PacketMessage.Create(1305, new Dictionary<string, object>
            {
                {
                    "enc",
                    aSC2
                }
            }, 30));
        }

        [PacketDispatch(1305)]
        public PacketResult ReceivedRentalCommitRent(IMessage _msg)
        {
            // Set before the state check, so a failed commit still releases End while returning
            // POPUP_FAILURE.
            this.isEndMercenary = true;
            if (!_msg.IsStateOK)
            {
                return PacketResult.POPUP_FAILURE;
            }
            return PacketResult.SUCCESS;
        }

        public override void BattleResultEnd(Dictionary<string, object> _params = null)
        {
            // Requires the UIRoot/UIPopupRoot object to exist, since its transform is read
            // directly.
            Transform UIRoot = GameObject.Find("UIRoot/UIPopupRoot").transform;
            if (Quest.Instance.isOpendShop)
            {
                // The popup is created by the delegate that PopupManager calls, and then parented
                // under the popup root.
                PopupManager.Instance.AddImmediately(delegate
                {
                    RandomShopOpenPopup randomShopOpenPopup = RandomShopOpenPopup.Show(Quest.Instance.opendShopId);
                    randomShopOpenPopup.transform.SetParent(UIRoot.transform, false);
                    return randomShopOpenPopup.gameObject;
                });
            }
            FriendsHolder friendsHolder = GameManager.Instance.friendsHolder;
            // The follow prompt appears only for a rental player not yet followed while follows
            // stay under the limit, for example 49 of 50.
            if (this.otherPlayer != null && !this.otherPlayer.state.follow && friendsHolder.countFollow < friendsHolder.limitFollow)
            {
                PopupManager.Instance.AddImmediately(delegate
                {
                    FollowConfirmPopup followConfirmPopup = FollowConfirmPopup.Show(this.otherPlayer);
                    followConfirmPopup.transform.SetParent(UIRoot.transform, false);
                    return followConfirmPopup.gameObject;
                });
            }
        }

        public override void BackScene()
        {
            // For non-event quests the chapter, and the character if one is set, are stored for
            // QUEST_MAP before going back; event quests just go back.
            if (!Quest.Instance.eventId.HasValue)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>
                {
                    {
                        "chapterId",
                        Quest.Instance.chapterId
                    }
                };
                if (Quest.Instance.characterId != null)
                {
                    dictionary.Add("characterId", Quest.Instance.characterId.Value);
                }
                SceneManager.Instance.StoreSceneData(SceneManager.SceneId.QUEST_MAP, dictionary);
            }
            SceneManager.Instance.BackScene();
        }
    }
}
