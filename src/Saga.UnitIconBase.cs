/*
 * Base for a character icon that holds the character and its GameObject; subclasses create that
 * object, bind tap and long-press handlers, and report the formation type used for filtering.
 */
using UnityEngine;

namespace Saga
{
    public abstract class UnitIconBase
    {
        public delegate void IconBindDelegate(UnitIconBase _icon);

        protected Character character;
        /// <summary>
        /// The base never assigns this field, so it stays null until a subclass sets it.
        /// </summary>
        protected GameObject iconObject;

        public virtual void SetCharacterData(Character _character)
        {
            this.character = _character;
        }

        public virtual Character GetCharacterData()
        {
            return this.character;
        }

        public virtual GameObject GetIconObject()
        {
            return this.iconObject;
        }

        public abstract void Bind(IconBindDelegate _call);

        public abstract void BindLongPressAction(IconBindDelegate _call);

        public abstract GameObject CreateIconObject();

        public abstract CharacterConst.FormationType GetFormationType();
    }
}
