/*
 * Holds exp, mana and an item list that only the constructor sets; the caller's list is kept by
 * reference, not copied.
 */
using System.Collections.Generic;

namespace Saga
{
    public class RaidResult
    {
        public int exp { get; private set; }
        public int mana { get; private set; }
        public List<Item> items { get; private set; }

        public RaidResult(int _exp, int _mana, List<Item> _items)
        {
            exp = _exp;
            mana = _mana;
            items = _items;   
        }
    }
}
