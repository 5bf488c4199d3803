/*
 * Builds the party for a crusade battle, in which defeated characters can't be chosen:
 * IsActiveIcon turns them off and IconUpdate marks them. After SetCharacterList stores a copy of
 * the party, StorePartyData takes the data the scene manager holds for the battle scene, sets the
 * battle id and the party in it, and loads the battle scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// 十字軍パーティ.
    /// </summary>
    public class CrusadeParty : IPartyTypeProcess
    {
        private List<Character> characters;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CrusadeParty()
        {
        }

        /// <summary>
        /// パーティデータと起動するシーンをストックする.
        /// </summary>
        /// <param name="_callback">ストック完了を知らせるコールバック.</param>
        public IEnumerator StorePartyData(Action<int> _callback)
        {
            // SetCharacterList must have received a non-null list first.
            if (characters == null)
            {
                throw new Exception(I18n.Instance.t("error_character_info", "error"));
            }

            // Starts from the data returned for the battle scene, so its other entries are passed
            // on. Only battleId and characterIds are overwritten.
            Dictionary<string, object> data = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.QUEST_BATTLE) as Dictionary<string, object>;
            data["battleId"] = 4;
            data["characterIds"] = characters;
            SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_BATTLE, data);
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
            if (_characters == null)
            {
                return;
            }

            // A null list is ignored. Otherwise a new list is made, so later changes to the
            // caller's list are not seen.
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
            var data = _icon.GetCharacterData();
            // Icons of defeated characters are reported as inactive, and all others as active.
            return !data.IsDefeat;
        }

        public void IconUpdate(CharacterIcon _icon)
        {
            // A defeated character gets the flags CRUSADE_ICON | DEFEAT, and the others get
            // CRUSADE_ICON only. Life and skill gauges are shown in both cases.
            CharacterRawIcon.DefineParts active = CharacterRawIcon.DefineParts.CRUSADE_ICON;
            if (_icon.character.IsDefeat)
            {
                active |= CharacterRawIcon.DefineParts.DEFEAT;
            }
            _icon.SetImages(active);
            _icon.SetActives(true, CharacterRawIcon.DefineParts.LIFE_GAUGE);
            _icon.SetActives(true, CharacterRawIcon.DefineParts.SKILL_GAUGE);
        }
    }
}
