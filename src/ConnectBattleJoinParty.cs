/*
 * Joins a cooperative battle room. It shows a reservation countdown, and on confirm it connects to
 * the battle server, sends a fixed request for the room and waits for the reply packet to choose
 * the next scene. battleData is a copy of the room data given to the constructor. SetCharacterList
 * adds the party to it, and it goes to the battle scene when the server accepts. Once the fixed
 * request is sent, BackScene and ReturnHome stop sending a reservation cancel. When the countdown
 * runs out, Update disconnects and returns 1 once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// 協力バトル参加パーティ.
    /// </summary>
    public class ConnectBattleJoinParty : IPartyTypeProcess
    {
        /// <summary>
        /// Reservation length in seconds, read from "reserve_time" in Start.
        /// </summary>
        private int reserveTimeSencond;
        private double elapsedTimeSecond;
        private DateTime reserveStartTime;
        /// <summary>
        /// Stays false until StorePartyData sends the fixed request. While it is false, leaving the
        /// screen cancels the reservation.
        /// </summary>
        private bool isConnectBattleReserveFixed;
        private bool isTimeOver;
        private string fomatText;
        private GameObject reserveTimer;
        private Text timeText;
        private Dictionary<string, object> battleData;
        private PartyFormation partyFormation;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_data" >ストック済みのフレンドリストデータと起動するシーン情報.</param>
        public ConnectBattleJoinParty(Dictionary<string, object> _data, PartyFormation _partyFormation)
        {
            if (_data != null)
            {
                // A copy, so the Add in SetCharacterList leaves the caller's dictionary unchanged.
                // With null data, battleData stays null.
                battleData = new Dictionary<string, object>(_data);
            }
            isConnectBattleReserveFixed = false;
            partyFormation = _partyFormation;
            I18n.Instance.Load("connectbattle");
        }

        /// <summary>
        /// パーティデータと起動するシーンをストックする.
        /// </summary>
        /// <param name="_callback">ストック完了を知らせるコールバック.</param>
        public IEnumerator StorePartyData(Action<int> _callback)
        {
            if (battleData == null)
            {
                // Room data is required because the room id is read from it below.
                throw new Exception(I18n.Instance.t("error_battle_data", "error"));
            }

            // Connects only when no connection exists, then yields one frame at a time until
            // connected. There is no time limit on this wait.
            if (!Network.Instance.ConnectBattleServer.IsConnected())
            {
                Network.Instance.ConnectBattleServer.Connect();
                while (!Network.Instance.ConnectBattleServer.IsConnected())
                {
                    yield return null;
                }
            }
            // Set before sending, so from here on a back or home press sends no cancel.
            isConnectBattleReserveFixed = true;
            // A missing room_id key throws here.
            PacketMessage packet = PacketMessage.Create(PacketType.CONNECT_BATTLE_FIXED, new Dictionary<string, object>(){{"room_id", battleData["room_id"].ToInt()}}, 30);
            Network.Instance.ConnectBattleServer.Send2(packet);
            // Called right after the packet is sent. The scene change waits for the server's
            // answer in ReceivePacket.
            _callback(1);
        }

        public void BackScene()
        {
            // Cancels only while the fixed request is unsent. SendReserveCancel itself does
            // nothing without battle data.
            if (!isConnectBattleReserveFixed)
            {
                SendReserveCancel();
            }
        }

        public void ReturnHome()
        {
            // Same rule as BackScene.
            if (!isConnectBattleReserveFixed)
            {
                SendReserveCancel();
            }
        }

        public void Start(Transform _root)
        {
            if (battleData != null)
            {
                // reserve_time is required whenever battle data exists, while battle_id and
                // difficulty are optional.
                reserveTimeSencond = battleData["reserve_time"].ToInt();

                if (battleData.ContainsKey("battle_id"))
                {
                    int battle_id = battleData["battle_id"].ToInt();
                    // The title key is built from the battle id. For example, battle id 12 looks
                    // up "event_top_12" in the event group.
                    string text = I18n.Instance.t(string.Format("event_top_{0}", battle_id), "event");

                    if (battleData.ContainsKey("difficulty"))
                    {
                        int difficulty = battleData["difficulty"].ToInt();
                        text += " ";

                        // Adds one event_star string per difficulty level after a space.
                        // Difficulty 3 gives the title, a space and three stars, and zero gives
                        // only the trailing space.
                        for (int i = 0; i < difficulty; ++i)
                        {
                            text += I18n.Instance.t("event_star", "event");
                        }
                    }

                    partyFormation.SetTitleText(text);
                }
            }

            fomatText = I18n.Instance.t("deadline_connect", string.Empty);
            reserveTimer = _root.Find("PartyUnitArea/ReserveTime").gameObject;
            timeText = reserveTimer.transform.FindChild("Text").GetComponent<Text>();
            reserveTimer.SetActive(true);
            isTimeOver = false;
            // Update reads this start time and the timer objects found above, so Start must run
            // first. Calling it again restarts the countdown.
            reserveStartTime = TimeUtil.UtcNow;
        }

        public int Update()
        {
            elapsedTimeSecond = (TimeUtil.UtcNow - reserveStartTime).TotalSeconds;
            // With reserve_time 60, an elapsed time of 59.9 s gives 60 - 59 = 1, which is still
            // shown. At 60.0 s it gives 0: the timer hides, the server is disconnected and 1 is
            // returned. After that, isTimeOver keeps later calls at 0.
            int reserveTimeLeftSecond = Mathf.Max((int)reserveTimeSencond - (int)elapsedTimeSecond, 0);
            if (reserveTimeLeftSecond > 0)
            {
                TimeSpan remainTimespan = new TimeSpan(0, 0, reserveTimeLeftSecond);
                timeText.text = string.Format(fomatText, StringCommon.FormatTimeSpan(remainTimespan));
                reserveTimer.transform.SetAsLastSibling();
            }
            else if (!isTimeOver)
            {
                isTimeOver = true;
                reserveTimer.SetActive(false);
                // Disconnects only when a connection exists, so a time-out before StorePartyData
                // has connected skips this.
                if (Network.Instance.ConnectBattleServer.IsConnected())
                {
                    Network.Instance.ConnectBattleServer.Disconnect();
                }
                return 1;
            }
            return 0;
        }

        public void SetCharacterList(List<Character> _characters)
        {
            if (_characters != null && battleData != null)
            {
                // Adds a copy of the list under "characters". A second call throws, because
                // Dictionary.Add rejects an existing key.
                battleData.Add("characters", new List<Character>(_characters));
            }
        }

        public void SetMercenary(OtherPlayer _otherPlayer, int _sort)
        {
        }

        public void ReceivePacket(IMessage _msg)
        {
            if (_msg == null)
            {
                return;
            }

            // Only the fixed reply is handled, and every other packet type is ignored.
            if (_msg.PacketType == PacketType.CONNECT_BATTLE_FIXED)
            {
                if (!_msg.IsStateOK)
                {
                    // On a failed reply, the OK button disconnects if still connected and then
                    // loads the home scene.
                    MessageBox.Show(I18n.Instance.t("error_connection", string.Empty), (_, result) =>
                    {
                        if (Network.Instance.ConnectBattleServer.IsConnected())
                        {
                            Network.Instance.ConnectBattleServer.Disconnect();
                        }
                        SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
                    },
                    MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
                }
                else
                {
                    // On success the battle scene gets battleData, which holds the characters if
                    // SetCharacterList has run.
                    SceneManager.Instance.LoadScene(SceneManager.SceneId.CONNECT_BATTLE, battleData);
                }
            }
        }

        private void SendReserveCancel()
        {
            if (battleData == null) return;

            // The cancel uses the same room id as the fixed request.
            PacketMessage packet = PacketMessage.Create(PacketType.RESERVE_CANCEL, new Dictionary<string, object>(){{"room_id", battleData["room_id"].ToInt()}}, 30);
            Network.Instance.ConnectBattleServer.Send2(packet);
        }

        public bool IsActiveIcon(PartyListUIView.CharacterListSimpleIcon _icon)
        {
            return true;
        }

        public void IconUpdate(CharacterIcon _icon)
        {
            //協力バトル参加は指定状態で出さないので、ここでは更新しない
        }
    }
}
