/*
 * One row of the orb character scroll. On each update it clears its old icons and creates battle
 * icons for up to four consecutive entries of the panel's charaIdList, starting at the row's first
 * index.
 */
using Saga.InfiniteScrolls;
using UnityEngine;
using System.Linq;

namespace Saga
{
    public class OrbCharactorScrollPanelRaw : UnityEngine.EventSystems.UIBehaviour, Saga.InfiniteScrolls.Item
    {
        [SerializeField] OrbCharactorScrollPanel display;
        
        // 更新
        public void UpdateItem(int count) {
            
            // 消して
            foreach (Transform child in this.transform) {
                // Destroy takes effect at the end of the frame, so the old children are still
                // present while the new icons are added.
                UnityEngine.Object.Destroy(child.gameObject);
            }
            int index = display.CountToIndex(count, 0);
            
            // 生成して
            this.CreateIcons(index, index + (OrbCharactorScrollPanel.COLUMN_COUNT - 1));
        }
        
        // 生成
        private void CreateIcons(int _index, int _maxIndex) {

            // The recursion stops at the row's last index or at the end of the list: with 6 ids,
            // row 1 covers indices 4 to 7 and creates only 4 and 5.
            if (_maxIndex < _index) {
                return;
            }
            if (display.charaIdList.Count <= _index) {
                return;
            }

            Character _chara = GameManager.Instance.charactersHolder.Get((display.charaIdList.ToArray())[_index]);
            CharacterRawIcon icon = CharacterHelper.CreateIcon(_chara, CharacterRawIcon.DefineParts.BATTLE_ICON);
            icon.transform.SetParent(this.transform, false);
            this.CreateIcons(_index + 1, _maxIndex);
        }
    }
} // 名前空間終わり
