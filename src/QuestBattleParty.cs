/*
 * Quest-battle party handling. SetCharacterList and SetMercenary store the party beforehand, and
 * StorePartyData packs them into a dictionary and loads the quest battle scene with it. Most other
 * interface members do nothing.
 */
using System.Collections.Generic;

namespace Saga
{
    public class QuestBattleParty : IPartyTypeProcess
    {
        /// <summary>
        /// Holds a copy, so later changes to the caller's list do not alter the party.
        /// </summary>
        private List<Character> characters;
        private OtherPlayer otherPlayer;
        private int rentalSort;

        public QuestBattleParty()
        {
        }

        public System.Collections.IEnumerator StorePartyData(System.Action<int> _callback)
        {
            // The method is an iterator, so this exception is thrown when the enumerator is first
            // advanced, not when StorePartyData is called. It occurs if no non-null list was ever
            // set.
            if (this.characters == null) {
                throw new System.Exception(I18n.Instance.t("error_character_info", "error"));
            }
            var data = new Dictionary<string, object>
            {
                { "battleId", 1 },
                { "characterIds", this.characters },
                { "otherPlayer", this.otherPlayer },
                { "rentalSort", this.rentalSort }
            };
            // battleId stays 1 unless the quest's battleType is 2.
            if (Singleton<Quest>.Instance.battleType == 2) {
                data["battleId"] = 2;
            }
            SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_BATTLE, data);
            // Reports 1 after the scene load has been requested.
            _callback(1);
            yield break;
        }

        public void BackScene()
        {
        }

        public void ReturnHome()
        {
        }

        public void Start(UnityEngine.Transform _root)
        {
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int Update()
        {
            return 0;
        }

        public void SetCharacterList(List<Character> _characters)
        {
            if (_characters != null) {
                this.characters = new List<Character>(_characters);
            }
        }

        public void SetMercenary(OtherPlayer _otherPlayer, int _sort)
        {
            // A null mercenary keeps the previously set one, while the sort value is always
            // replaced.
            if (_otherPlayer != null) {
                this.otherPlayer = _otherPlayer;
            }
            this.rentalSort = _sort;
        }

        public void ReceivePacket(IMessage _msg)
        {
        }

        public bool IsActiveIcon(PartyListUIView.CharacterListSimpleIcon _icon)
        {
            // Every icon is treated as active.
            return true;
        }

        public void IconUpdate(CharacterIcon _icon)
        {
        }
    }
}
