/*
 * Lets the player choose which field the equipment list is sorted by, using a set of toggles, then
 * reports the choice and closes. Show only creates an empty popup, so the caller must then call
 * SetContents with the current field and order and subscribe to onSort. SetContents builds the
 * prefab, ticks the toggle for the current field, then wires every toggle to ChangeField. When a
 * toggle is selected, the field is stored and OnSort passes it with the unchanged order to
 * subscribers, updates the optional label and hides the popup.
 */
using System;
using UnityEngine.UI;

namespace Saga
{
    public class EquipmentSortSettingPopup : Popup
    {
        /// <summary>
        /// Currently chosen sort field; ChangeField replaces it when a toggle turns on.
        /// </summary>
        private EquipmentsListGenerator.OrderField orderField;

        /// <summary>
        /// Sort direction given by the caller; it is only assigned in SetContents, so onSort always
        /// receives the value passed there.
        /// </summary>
        private EquipmentsListGenerator.Order order;

        /// <summary>
        /// Optional label that is rewritten with the chosen field's text after a selection; null
        /// means no label is updated.
        /// </summary>
        private Text textSort;

        /// <summary>
        /// Raised with the newly selected field and the stored order.
        /// </summary>
        public event System.Action<EquipmentsListGenerator.OrderField, EquipmentsListGenerator.Order> onSort;

        /// <summary>
        /// Returns a popup with no content; SetContents must be called on it before any toggles
        /// exist.
        /// </summary>
        public static EquipmentSortSettingPopup Show()
        {
            var popup = Create(900, 500, _gameObject => {
                return _gameObject.AddComponent<EquipmentSortSettingPopup>();
            }) as EquipmentSortSettingPopup;
            return popup;
        }

        public void SetContents(EquipmentsListGenerator.OrderField _orderField, EquipmentsListGenerator.Order _order, Text _text = null)
        {
            this.orderField = _orderField;
            this.order = _order;
            this.textSort = _text;

            // 画面組み立て.
			var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/EquipmentSortSetting");
            var instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            // Each toggle is looked up by its child path inside the prefab instance, so these
            // paths must match the prefab's hierarchy.
            var orderByGetting = instantiate.transform.Find("Parameter/OrderByGetting").GetComponent<Toggle>();
            var orderByRarity = instantiate.transform.Find("Parameter/OrderByRarity").GetComponent<Toggle>();
            var orderByLevel = instantiate.transform.Find("Parameter/OrderByLevel").GetComponent<Toggle>();
            var orderByPhysicalAttack = instantiate.transform.Find("Parameter/OrderPhysicalAttack").GetComponent<Toggle>();
            var orderByPhysicalDefence = instantiate.transform.Find("Parameter/OrderByPhysicalDefence").GetComponent<Toggle>();
            var orderBySkillLevel = instantiate.transform.Find("Parameter/OrderBySkillLevel").GetComponent<Toggle>();
            var orderByMagicalAttack = instantiate.transform.Find("Parameter/OrderByMagicalAttack").GetComponent<Toggle>();
            var orderByMagicalDefence = instantiate.transform.Find("Parameter/OrderByMagicalDefence").GetComponent<Toggle>();
            var orderByAgility = instantiate.transform.Find("Parameter/OrderByAgility").GetComponent<Toggle>();
            var orderByHP = instantiate.transform.Find("Parameter/OrderByHP").GetComponent<Toggle>();
            var orderByHit = instantiate.transform.Find("Parameter/OrderByHit").GetComponent<Toggle>();
            var orderByDodge = instantiate.transform.Find("Parameter/OrderByDodge").GetComponent<Toggle>();
            // The initial toggle is set before any listener is attached, so marking the current
            // field does not call ChangeField, play a sound or close the popup. A field with no
            // matching case leaves every toggle as the prefab has it.
            switch (orderField)
            {
                case EquipmentsListGenerator.OrderField.SEQUENCE_ID: orderByGetting.isOn= true; break;
                case EquipmentsListGenerator.OrderField.RARITY: orderByRarity.isOn = true; break;
                case EquipmentsListGenerator.OrderField.LEVEL: orderByLevel.isOn = true; break;
                case EquipmentsListGenerator.OrderField.PHYSICAL_ATTACK: orderByPhysicalAttack.isOn = true; break;
                case EquipmentsListGenerator.OrderField.PHYSICAL_DEFENCE: orderByPhysicalDefence.isOn = true; break;
                case EquipmentsListGenerator.OrderField.SKILL_LEVEL: orderBySkillLevel.isOn = true; break;
                case EquipmentsListGenerator.OrderField.MAGICAL_ATTACK: orderByMagicalAttack.isOn = true; break;
                case EquipmentsListGenerator.OrderField.MAGICAL_DEFENCE: orderByMagicalDefence.isOn = true; break;
                case EquipmentsListGenerator.OrderField.AGILITY: orderByAgility.isOn = true; break;
                case EquipmentsListGenerator.OrderField.HP: orderByHP.isOn = true; break;
                case EquipmentsListGenerator.OrderField.HIT: orderByHit.isOn = true; break;
                case EquipmentsListGenerator.OrderField.DODGE: orderByDodge.isOn = true; break;
                default: break;
            }
            // Each listener passes its own field; the bool is false when a toggle turns off, and
            // ChangeField ignores that case.
            orderByGetting.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.SEQUENCE_ID,_bool);
            });
            orderByRarity.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.RARITY, _bool);
            });
            orderByLevel.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.LEVEL, _bool);
            });
            orderByPhysicalAttack.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.PHYSICAL_ATTACK, _bool);
            });
            orderByPhysicalDefence.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.PHYSICAL_DEFENCE, _bool);
            });
            orderBySkillLevel.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.SKILL_LEVEL, _bool);
            });
            orderByMagicalAttack.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.MAGICAL_ATTACK, _bool);
            });
            orderByMagicalDefence.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.MAGICAL_DEFENCE, _bool);
            });
            orderByAgility.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.AGILITY, _bool);
            });
            orderByHP.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.HP, _bool);
            });
            orderByHit.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.HIT, _bool);
            });
            orderByDodge.onValueChanged.AddListener((bool _bool) => {
                ChangeField(EquipmentsListGenerator.OrderField.DODGE, _bool);
            });
        }

        /// <summary>
        /// Acts only when a toggle turns on; off events, such as the previously selected toggle
        /// being cleared, do nothing, so they cannot overwrite the new field.
        /// </summary>
        private void ChangeField(EquipmentsListGenerator.OrderField _orderField, bool _bool)
        {
            if (_bool)
            {
                this.orderField = _orderField;
                SoundPlayer.Instance.PlayButtonOK();
                OnSort();
            }
        }

        /// <summary>
        /// Subscribers are notified first, then the label is refreshed and the popup hidden; the
        /// event and the label steps are each skipped on their own when their target is null.
        /// </summary>
        private void OnSort()
        {
            if (this.onSort != null) {
                this.onSort(this.orderField, this.order);
            }
            if (this.textSort != null) {
                this.textSort.text = EquipmentsListGenerator.getOnSortText(this.orderField);
            }
            this.Hide();
            SoundPlayer.Instance.PlayButtonOK();
        }
    }
}
