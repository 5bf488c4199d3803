/*
 * Describes a party as an id plus an ordered list of character ids. Create builds it on a fresh
 * instance, running Initialize and then UpdateParameters. Null-valued entries are stripped from
 * the input dictionary before any key is read.
 */
using System.Collections.Generic;

namespace Saga
{
    public class Party
    {
        public List<int> units { get; private set; }

        public int partyId { get; private set; }

        public Party()
        {
            units = new List<int>();
        }

        public static Party Create(Dictionary<string, object> _parameters)
        {
            return InstanceFactory<Party>.Create(_parameters);
        }

        public void Initialize(Dictionary<string, object> _parameters)
        {
            UpdateParameters(_parameters);
        }

        public void UpdateParameters(Dictionary<string, object> _parameters)
        {
            this.RejectNullParameters(_parameters);

            // partyId keeps its previous value when the key is absent.
            if (_parameters.ContainsKey("party_id"))
            {
                partyId = _parameters["party_id"].ToInt();
            }

            // The list is rebuilt on every update from character_id_1 to character_id_5 in slot
            // order. Missing slots are skipped, so list positions don't match slot numbers.
            // Example: with only character_id_1 and character_id_3 present, the list has two
            // entries and the second came from slot 3.
            units = new List<int>();

            for (int i = 1; i <= 5; i++)
            {
                if (_parameters.ContainsKey("character_id_" + i))
                {
                    units.Add(_parameters["character_id_" + i].ToInt());
                }
            }
        }

        /// <summary>
        /// Removes entries from the caller's own dictionary. Keys are copied to an array first,
        /// because removing from a Dictionary while enumerating its Keys throws
        /// InvalidOperationException.
        /// </summary>
        private void RejectNullParameters(Dictionary<string, object> _parameters)
        {
            string[] keys = new string[_parameters.Keys.Count];
            _parameters.Keys.CopyTo(keys, 0);

            foreach (string key in keys)
            {
                if (_parameters[key] != null)
                    continue;

                _parameters.Remove(key);
            }
        }

        #region InstanceFactory
        protected class InstanceFactory<T> where T : Party, new()
        {
            public static T Create(Dictionary<string, object> _data)
            {
                T obj = new T();
                obj.Initialize(_data);
                return obj;
            }
        }
        #endregion
    }
}
