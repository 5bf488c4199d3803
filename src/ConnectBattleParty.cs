/*
 * Passes a cooperative battle's room data straight to the battle scene, with no timer or server
 * exchange of its own. The constructor copies the data, SetCharacterList adds the party under
 * "characters", and StorePartyData loads the scene with the result. Most other members do nothing,
 * and every icon counts as active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// 協力バトルパーティ.
    /// </summary>
    public class ConnectBattleParty : IPartyTypeProcess
    {
        private Dictionary<string, object> battleData;
        private PartyFormation partyFormation;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_data" >ストック済みのフレンドリストデータと起動するシーン情報.</param>
        public ConnectBattleParty(Dictionary<string, object> _data, PartyFormation _partyFormation)
        {
            if (_data != null)
            {
                // A copy, so the Add in SetCharacterList leaves the caller's dictionary unchanged.
                // With null data, battleData stays null and is passed to the scene as null.
                battleData = new Dictionary<string, object>(_data);
            }
            partyFormation = _partyFormation;
            I18n.Instance.Load("connectbattle");
        }

        /// <summary>
        /// パーティデータと起動するシーンをストックする.
        /// </summary>
        /// <param name="_callback">ストック完了を知らせるコールバック.</param>
        public IEnumerator StorePartyData(Action<int> _callback)
        {
            // Loads the scene and reports 1 straight away, whether or not SetCharacterList has
            // run.
            SceneManager.Instance.LoadScene(SceneManager.SceneId.CONNECT_BATTLE, battleData);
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
        }

        public int Update()
        {
            return 0;
        }

        public void SetCharacterList(List<Character> _characters)
        {
            if (_characters != null && battleData != null)
            {
                // Stores the caller's list itself, not a copy. A second call throws because the
                // "characters" key already exists.
                battleData.Add("characters", _characters);
            }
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
            //協力バトルは指定状態で出さないので、ここでは更新しない
        }
    }
}
