/*
 * Shows or hides the icons of a units list by formation type, and switches between two scene
 * areas: the unlocked characters and the mercenary characters. The areas are looked up by name
 * once, in the constructor. Either area may be missing, in which case toggling it is skipped.
 * Showing the mercenary area reports tab 0 through the callback given at construction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class UIUnitsListStandardFilter<Ticon> : IUIUnitsListFilterable where Ticon : UnitIconBase, new()
    {
        private UIUnitsListBase<Ticon> unitsList;
        private GameObject unlockCharacters;
        private GameObject mercenaryCharacters;
        private Action<int> notifyTabChangedCallback;

        public UIUnitsListStandardFilter(UIUnitsListBase<Ticon> _unitsList, Action<int> _notifyCallback)
        {
            this.unitsList = _unitsList;

            this.notifyTabChangedCallback = _notifyCallback;

            // GameObject.Find only finds active objects, so these areas must be active when the
            // filter is built.
            this.unlockCharacters = GameObject.Find("UnlockCharacters");
            this.mercenaryCharacters = GameObject.Find("MercenaryCharacters");
        }

        public void UpdateUnitsList(UIUnitsListBase<Ticon> _unitsList)
        {
            // A null list is ignored, and the previous one is kept.
            if (_unitsList != null)
            {
                this.unitsList = _unitsList;
            }
        }

        private void ActiveFilterByUnitType(CharacterConst.FormationType _type)
        {
            // Any type filter first switches back from the mercenary area to the unlocked area.
            ActiveMercenaryArea(false);

            for (int i = 0; i < this.unitsList.GetIcons().Count; i++)
            {
                Ticon icon = this.unitsList.GetIcons()[i];
                bool isActive = false;

                // ALL matches every icon; otherwise only icons whose formation type equals the
                // requested one stay active. Each icon must already have its object.
                if (_type == CharacterConst.FormationType.ALL || _type == icon.GetFormationType())
                {
                    isActive = true;
                }

                icon.GetIconObject().SetActive(isActive);
            }
        }

        void NotifyTabChangedCallback(int _tabId)
        {
            if (notifyTabChangedCallback != null)
            {
                notifyTabChangedCallback(_tabId);
            }
        }

        public void ShowAllUnits()
        {
            ActiveFilterByUnitType(CharacterConst.FormationType.ALL);
        }

        public void ShowFrontUnits()
        {
            ActiveFilterByUnitType(CharacterConst.FormationType.FRONT);
        }

        public void ShowMagicUnits()
        {
            ActiveFilterByUnitType(CharacterConst.FormationType.MAGIC);
        }

        public void ShowRearUnits()
        {
            ActiveFilterByUnitType(CharacterConst.FormationType.REAR);
        }

        public void ShowMercenaryArea()
        {
            ActiveMercenaryArea(true);

            NotifyTabChangedCallback(0);
        }

        void ActiveMercenaryArea(bool _bool)
        {
            if (this.mercenaryCharacters != null)
            {
                this.mercenaryCharacters.SetActive(_bool);
            }

            if (this.unlockCharacters != null)
            {
                this.unlockCharacters.SetActive(!_bool);
            }
        }
    }
}
