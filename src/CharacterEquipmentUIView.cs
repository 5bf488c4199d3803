/*
 * Fills a scroll list with equipment and accessory slot cells for a character, one pair for each
 * grade tier the character has reached, up to maxSkillCycle pairs. Each cell is created from a
 * prefab and set up with the character's gear or accessory at the pair's index. A long press on an
 * icon that holds equipment hides the caller's popup and opens an equipment detail popup. Closing
 * that popup shows the caller's popup again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Saga.Characters;

namespace Saga
{
    public class CharacterEquipmentUIView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform scrollContent;
        [SerializeField]
        private GameObject scrollContentPrefab;
        private Character characterInfo;
        private GameObject popupGameObject;
        /// <summary>
        /// Gear cells (type 1) and accessory cells (type 2) are kept in separate lists, in creation
        /// order.
        /// </summary>
        private List<EquipmentCell> equipmentCells = new List<EquipmentCell>();
        /// <summary>
        /// A cell sits at the same position in its list as the slot index it was set up with.
        /// </summary>
        private List<EquipmentCell> accessoryCells = new List<EquipmentCell>();

        // 初期化
        public void Initialize(Character _character, GameObject _popup)
        {
            this.characterInfo = _character;
            this.popupGameObject = _popup;

            // 全解放段階
            int equipmentIndex = 0;
            // An entry is skipped once maxSkillCycle pairs exist or when its grade Key is above
            // the character's grade. The loop continues rather than breaks, so every entry is
            // checked. For example, with grade 3, maxSkillCycle 2 and Keys 1, 2, 3, 4 in that
            // order, Keys 1 and 2 create pairs at indices 0 and 1, and 3 and 4 are skipped.
            foreach (var gradeBorders in CharacterConst.GRADE_TO_BORDER_COLOR)
            {
                if (equipmentIndex >= characterInfo.maxSkillCycle || _character.grade < gradeBorders.Key) {
                    continue;
                }
                this.InstantiateEquipment(1, gradeBorders.Key, gradeBorders.Value, equipmentIndex);
                this.InstantiateEquipment(2, gradeBorders.Key, gradeBorders.Value, equipmentIndex);
                // The index advances only when a pair is created, so slot indices stay
                // consecutive.
                ++equipmentIndex;
            }
        }

        private void InstantiateEquipment(int _type, int _releaseGrade, CharacterConst.GradeBorderColor _border, int _index)
        {
            GameObject instance = GameObject.Instantiate(this.scrollContentPrefab) as GameObject;
            // Passing false keeps the prefab's local layout instead of its world position.
            instance.transform.SetParent(this.scrollContent, false);
            // Resets the scroll content position each time a cell is added.
            this.scrollContent.anchoredPosition = new Vector2(0, 0);

            EquipmentCell cell = instance.GetComponent<EquipmentCell>();
            cell.Initialize(_type, _releaseGrade, _border, this.ClickEquipmentIcon, this.LongPressEquipmentIcon);

            // Branches on the type the cell holds after Initialize. A type other than 1 or 2 is
            // added to neither list and gets no SetUp.
            if (cell.type == 1)
            {
                this.equipmentCells.Add(cell);
                // The lambda captures this cell, so the callback passed to SetUp activates the
                // cell it belongs to.
                cell.SetUp(this.characterInfo.GetGear(_index), this.characterInfo, () => { cell.gameObject.SetActive(true); }, true);
            }
            else if (cell.type == 2)
            {
                this.accessoryCells.Add(cell);
                cell.SetUp(this.characterInfo.GetAccessory(_index), this.characterInfo, () => { cell.gameObject.SetActive(true); }, true);
            }
        }

        private void ClickEquipmentIcon(int _equipmentType, int _equipmentIndex)
        {
        }

        private void LongPressEquipmentIcon(EquipmentIcon _icon, Equipment _equipment)
        {
            // A long press on an icon with no equipment does nothing.
            if (_equipment == null) {
                return;
            }

            // The caller's popup is hidden while the detail popup is open. The close callback
            // passed to Show shows it again.
            if (this.popupGameObject != null) {
                this.popupGameObject.gameObject.SetActive(false);
            }

            EquipmentRequester requester = new EquipmentRequester();

            EquipmentDetailPopup popup
                = EquipmentDetailPopup.Show(
                    () => {
                        if (this.popupGameObject != null) {
                            this.popupGameObject.gameObject.SetActive(true);
                        }
                    }
                );
            // isPresent is true when the character belongs to a player other than the current one.
            bool isPresent = this.characterInfo.ownerPlayerId != GameManager.GetPlayer().playerId;
            popup.SetContents(_equipment, requester, isPresent);

            // The detail popup is parented under the object named "UIRoot", keeping its local
            // layout.
            popup.gameObject.transform.SetParent(GameObject.Find("UIRoot").transform, false);
        }
    }
}
