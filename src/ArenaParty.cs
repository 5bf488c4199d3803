/*
 * Holds a matched arena rival's details and the player's party, shows a countdown on the party
 * screen, and hands both to the battle scene. The constructor copies the rival fields from the
 * match data, SetCharacterList stores a copy of the chosen characters, and StorePartyData then
 * loads the battle scene with all of them. Start must run before Update, because Start finds the
 * timer text and records the time that Update counts from. Update reports the end of the countdown
 * only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// アリーナパーティ.
    /// </summary>
    public class ArenaParty : IPartyTypeProcess
    {
        /// <summary>
        /// Copy of the list given to SetCharacterList. It stays null until then, and StorePartyData
        /// throws while it is null.
        /// </summary>
        private List<Character> characters;
        private string rivalPlayerName = string.Empty;
        private int questId;
        private int ranking;
        private int rivalRanking;
        private int rivalPlayerId;
        private int rivalIconId;
        private int rivalIconFrameId;
        /// <summary>
        /// Countdown length in seconds, taken from the "interval" entry of the match data.
        /// </summary>
        private int intervalTimeSecond;
        private double elapsedTimeSecond;
        private DateTime intervalStartTime;
        private bool isTimeOver;
        private string formatText;
        private GameObject intervalTimer;
        private Text timeText;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_data">マッチング成立したプレイヤーの情報.</param>
        public ArenaParty(Dictionary<string, object> _data)
        {
            // With null data every rival field keeps its default: zero for the numbers and an
            // empty name.
            if (_data == null)
            {
                return;
            }

            // Every key must be present, because indexing a Dictionary with a missing key throws
            // KeyNotFoundException.
            rivalPlayerId = _data["playerId"].ToInt();
            rivalPlayerName = _data["playerName"].ToString();
            rivalRanking = _data["ranking"].ToInt();
            rivalIconId = _data["iconId"].ToInt();
            rivalIconFrameId = _data["frameId"].ToInt();
            intervalTimeSecond = _data["interval"].ToInt();
            ranking = _data["own_ranking"].ToInt();
            questId = _data["questId"].ToInt();
        }

        /// <summary>
        /// パーティデータと起動するシーンをストックする.
        /// </summary>
        /// <param name="_callback">ストック完了を知らせるコールバック.</param>
        public IEnumerator StorePartyData(Action<int> _callback)
        {
            if (characters == null)
            {
                throw new Exception(I18n.Instance.t("error_character_info", "error"));
            }

            // The rival fields go out under the same keys they were read from, with the stored
            // list as characterIds. The interval is not passed on.
            SceneManager.Instance.LoadScene(
                        SceneManager.SceneId.QUEST_BATTLE,
                        new Dictionary<string, object>(){
                            { "battleId", 5 },
                            { "characterIds", characters },
                            { "ranking", rivalRanking },
                            { "playerId", rivalPlayerId },
                            { "playerName", rivalPlayerName },
                            { "iconId", rivalIconId },
                            { "frameId", rivalIconFrameId },
                            { "own_ranking", ranking },
                            { "questId", questId }
                        });

            // Reports 1 as soon as the scene load is requested, and the coroutine ends without
            // waiting.
            _callback(1);
            yield break;
        }

        public void BackScene()
        {
        }

        public void ReturnHome()
        {
        }

        public void Start(Transform _root)
        {
            _root.Find("ScrollUnitContainer/Title").gameObject.SetActive(false);
            _root.Find("PartyUnitArea/StartButton/Text").GetComponent<I18nText>().text = I18n.Instance.t("battle", string.Empty);
            // Format string for the timer text. Update puts the formatted remaining time into its
            // {0} placeholder.
            formatText = I18n.Instance.t("deadline_arena", string.Empty);
            intervalTimer = _root.Find("PartyUnitArea/ReserveTime").gameObject;
            timeText = intervalTimer.transform.FindChild("Text").GetComponent<Text>();
            intervalTimer.SetActive(true);
            isTimeOver = false;
            // The countdown starts here, so calling Start again restarts it and clears isTimeOver.
            intervalStartTime = TimeUtil.UtcNow;
        }

        public int Update()
        {
            // Both values are cut to whole seconds before the subtraction. With an interval of 90,
            // an elapsed time of 30.7 s leaves 60 and the timer shows that. At 90.2 s Max clamps
            // the negative result to 0, so the timer hides and 1 is returned. Later calls see
            // isTimeOver and return 0.
            elapsedTimeSecond = (TimeUtil.UtcNow - intervalStartTime).TotalSeconds;
            int intervalTimeLeftSecond = Mathf.Max((int)intervalTimeSecond - (int)elapsedTimeSecond, 0);
            if (intervalTimeLeftSecond > 0)
            {
                TimeSpan remainTimespan = new TimeSpan(0, 0, intervalTimeLeftSecond);
                timeText.text = string.Format(formatText, StringCommon.FormatTimeSpan(remainTimespan));
                // Moves the timer to the end of its parent's children so that it draws over its
                // siblings.
                intervalTimer.transform.SetAsLastSibling();
            }
            else if (!isTimeOver)
            {
                isTimeOver = true;
                intervalTimer.SetActive(false);
                return 1;
            }
            return 0;
        }

        public void SetCharacterList(List<Character> _characters)
        {
            if (_characters == null)
            {
                return;
            }

            // A null list is ignored and any earlier copy is kept. Otherwise a new list is made,
            // so later changes to the caller's list do not reach the battle data.
            characters = new List<Character>(_characters);
        }

        public void SetMercenary(OtherPlayer _otherPlayer, int _sort)
        {
        }

        public void ReceivePacket(IMessage _msg)
        {
        }

        public bool IsActiveIcon(PartyListUIView.CharacterListSimpleIcon _icon)
        {
            return true;
        }

        public void IconUpdate(CharacterIcon _icon)
        {
            //アリーナは指定状態で出さないので、ここでは更新しない
        }
    }
}
