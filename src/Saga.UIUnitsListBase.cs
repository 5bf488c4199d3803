/*
 * Wraps a list of characters with one icon per character, each built through the icon type's
 * parameterless constructor; subclasses decide how CreateList lays them out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public abstract class UIUnitsListBase<Ticon> where Ticon : UnitIconBase, new()
    {
        private List<Character> characters;
        private List<Ticon> icons;

        public UIUnitsListBase(List<Character> _characters)
        {
            Initialize(_characters);
        }

        /// <summary>
        /// Keeps the caller's list itself and rebuilds the icon list, so icons and characters share
        /// the same indices.
        /// </summary>
        public void Initialize(List<Character> _characters)
        {
            this.characters = _characters;
            this.icons = new List<Ticon>();

            for (int i = 0; i < this.characters.Count; i++)
            {
                Character character = this.characters[i];
                var icon = new Ticon();
                icon.SetCharacterData(character);
                this.icons.Add(icon);
            }
        }

        public List<Character> GetCharacters()
        {
            return this.characters;
        }

        public List<Ticon> GetIcons()
        {
            return this.icons;
        }

        public abstract void CreateList();
    }
}
