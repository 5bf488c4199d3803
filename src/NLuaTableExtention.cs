/*
 * Extension methods that flatten a Lua table into .NET arrays in the table's enumeration order,
 * for use as reflection arguments.
 */
using System.Collections.Generic;

namespace Saga
{
    using SLua;

    public static class NLuaTableExtention
    {
        public static object[] ToObjectArray(this LuaTable _table)
        {
            List<object> list = new List<object>();
            foreach (LuaTable.TablePair pair in _table)
            {
                object val = pair.value;

                // 文字列の末尾に変換指定があるならそれに従う
                if (val.GetType() == typeof(string))
                {
                    // Only strings are inspected for a conversion suffix; other values pass
                    // through unchanged.
                    val = CastByString(val.ToString());
                }

                list.Add(val);
            }

            object[] result = new object[list.Count];
            list.CopyTo(result, 0);

            return result;
        }

        public static int[] ToIntArray(this LuaTable _table)
        {
            List<int> list = new List<int>();
            foreach (LuaTable.TablePair pair in _table)
            {
                int val = pair.value.ToInt();
                list.Add(val);
            }

            int[] result = new int[list.Count];
            list.CopyTo(result, 0);

            return result;
        }

        private static object CastByString(string _val)
        {
            // A string shorter than four characters cannot carry a suffix.
            if (_val.Length < 4)
            {
                return _val;
            }

            int idx = 0;
            // IndexOf starts four characters from the end, so a suffix counts only as the last
            // four characters. "12to_i" gives the int 12 and "3.5to_f" gives the float 3.5.
            if ((idx = _val.IndexOf("to_i", _val.Length - 4)) != -1)
            {
                return _val.Substring(0, idx).ToInt();
            }
            else if ((idx = _val.IndexOf("to_l", _val.Length - 4)) != -1)
            {
                return _val.Substring(0, idx).ToLong();
            }
            else if ((idx = _val.IndexOf("to_f", _val.Length - 4)) != -1)
            {
                return _val.Substring(0, idx).ToFloat();
            }
            return _val;
        }
    }
}
