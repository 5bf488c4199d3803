/*
 * Lets the user pick a guild emblem from two tabbed icon grids, equipment and skill, where exactly
 * one icon can be selected. Initialize stores the current ids and candidate lists, then opens the
 * tab matching the current emblem. Each grid is built lazily the first time its tab is shown.
 * Clicks and row refreshes share the equipmentId, skillId and selectedGuildIcon fields across both
 * grids, so choosing in one grid clears the other kind of id. OnSubmit hands the selected icon to
 * the owning popup and closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    public class EmblemEditorUIView: MonoBehaviour
    {
        /// <summary>
        /// Both grids are generated with this many columns.
        /// </summary>
        private const int COLUMN_COUNT = 7;

        [SerializeField]
        private EmblemListGenerator generatorEquipment;

        [SerializeField]
        private EmblemListGenerator generatorSkill;

        // ボタン
        [SerializeField]
        private GameObject goButtonEquipmentOn;

        [SerializeField]
        private GameObject goButtonEquipmentOff;

        [SerializeField]
        private GameObject goButtonSkillOn;

        [SerializeField]
        private GameObject goButtonSkillOff;

        // リスト
        [SerializeField]
        private GameObject goEquipmentList;

        [SerializeField]
        private GameObject goSkillList;

        private Boolean initializedEquipmentList = false;
        private Boolean initializedSkillList = false;

        private List<int> equipments = new List<int>();
        private List<int> skills = new List<int>();

        /// <summary>
        /// False while Initialize opens the first tab, so that initial OnSkill or OnEquipment call
        /// plays no button sound.
        /// </summary>
        private Boolean isInitialized = false;
        private int equipmentId = 0;
        private int skillId = 0;
        private GuildEmblemEditorPopup popup;
        /// <summary>
        /// Shared by both grids, so clicking in one grid unchecks the icon last chosen in the
        /// other.
        /// </summary>
        private GuildIcon selectedGuildIcon;

        public void Initialize(int _equipmentId, int _skillId, List<int> _equipments, List<int> _skills, GuildEmblemEditorPopup _popup)
        {
            popup = _popup;

            equipmentId = _equipmentId;
            skillId = _skillId;
            equipments = _equipments;
            skills = _skills;

            // A nonzero skill id means the current emblem is a skill emblem, so the skill tab
            // opens first; otherwise the equipment tab does.
            if (skillId != 0)
            {
                OnSkill();
            }
            else
            {
                OnEquipment();
            }
            isInitialized = true;
        }

        private void InitializeEquipmentList()
        {
            // Handlers are added with +=, and the initialized flag makes sure this runs once, so
            // each handler is attached once.
            generatorEquipment.onClick += (GuildIcon _icon) =>
            {
                SoundPlayer.Instance.PlayButtonOK();
                equipmentId = _icon.equipmentId.ToInt();
                // Zeroing the other id keeps the emblem a single kind; onPostUpdateItem of the
                // skill grid then leaves every skill icon unchecked.
                skillId = 0;

                if (selectedGuildIcon != null)
                {
                    selectedGuildIcon.SetCheck(false);
                }
                _icon.SetCheck(true);
                selectedGuildIcon = _icon;
            };
            generatorEquipment.onPostUpdateItem += (GuildIcon _icon) =>
            {
                // An equipment icon is checked when its id matches and either both ids are zero
                // (the default emblem) or an equipment id is set. For example, equipmentId 0 with
                // skillId 5 leaves the id-0 icon unchecked, because a skill is selected.
                if (equipmentId == _icon.equipmentId && (equipmentId == 0 && skillId == 0 || equipmentId != 0))
                {
                    _icon.SetCheck(true);
                    // Row refreshes also reset selectedGuildIcon, so a re-rendered icon object
                    // stays the one OnSubmit will use.
                    selectedGuildIcon = _icon;
                }
                else
                {
                    _icon.SetCheck(false);
                }
            };
            generatorEquipment.Initialize(equipments);
            generatorEquipment.Generate(COLUMN_COUNT);

            initializedEquipmentList = true;
        }

        private void InitializeSkillList()
        {
            generatorSkill.onClick += (GuildIcon _icon) =>
            {
                SoundPlayer.Instance.PlayButtonOK();
                skillId = _icon.skillId.ToInt();
                equipmentId = 0;

                if (selectedGuildIcon != null)
                {
                    selectedGuildIcon.SetCheck(false);
                }
                _icon.SetCheck(true);
                selectedGuildIcon = _icon;
            };
            generatorSkill.onPostUpdateItem += (GuildIcon _icon) =>
            {
                // Skill id 0 never marks a skill icon, so with no skill chosen the whole skill
                // grid shows as unchecked.
                if (skillId != 0 && skillId == _icon.skillId)
                {
                    _icon.SetCheck(true);
                    selectedGuildIcon = _icon;
                }
                else
                {
                    _icon.SetCheck(false);
                }
            };
            generatorSkill.Initialize(skills);
            generatorSkill.Generate(COLUMN_COUNT);

            initializedSkillList = true;
        }

        public void OnEquipment()
        {
            if (isInitialized)
            {
                SoundPlayer.Instance.PlayButtonOK();
            }

            goButtonEquipmentOn.SetActive(true);
            goButtonEquipmentOff.SetActive(false);
            goButtonSkillOn.SetActive(false);
            goButtonSkillOff.SetActive(true);
            goEquipmentList.SetActive(true);
            goSkillList.SetActive(false);
            // The panels switch first, and the grid is generated on the first visit while its
            // panel is active.
            if (!initializedEquipmentList) InitializeEquipmentList();
        }

        public void OnSkill()
        {
            if (isInitialized)
            {
                SoundPlayer.Instance.PlayButtonOK();
            }

            goButtonEquipmentOn.SetActive(false);
            goButtonEquipmentOff.SetActive(true);
            goButtonSkillOn.SetActive(true);
            goButtonSkillOff.SetActive(false);
            goEquipmentList.SetActive(false);
            goSkillList.SetActive(true);
            if (!initializedSkillList) InitializeSkillList();
        }

        public void OnSubmit()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // With nothing selected, the popup closes without changing the emblem.
            if (selectedGuildIcon != null)
            {
                popup.SetEmblem(selectedGuildIcon);
            }
            popup.Hide();
        }
    }
}
