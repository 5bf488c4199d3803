/*
 * Converts loosely typed values to numbers and tests whether text looks numeric. Null becomes 0,
 * and a string that fails to parse becomes 0, but any other value that cannot be converted throws
 * from Convert.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;



namespace Saga
{
    static class Extensions
    {
        public static int ToInt(this object x)
        {
            if (x == null) return 0;
            if (x.GetType() == typeof(string))
            {
                int val;
                return int.TryParse(x.ToString(), out val)
                ? val
                : 0;
            }
            // Convert rounds a double to the nearest integer with ties going to even, so 2.5
            // becomes 2. A value outside the int range throws OverflowException.
            return Convert.ToInt32(x);
        }

        public static float ToFloat(this object x)
        {
            if (x == null) return 0;
            if (x.GetType() == typeof(string))
            {
                float val;
                return float.TryParse(x.ToString(), out val)
                ? val
                : 0;
            }
            return Convert.ToSingle(x);
        }

        public static long ToLong(this object x)
        {
            if (x == null) return 0;
            if (x.GetType() == typeof(string))
            {
                long val;
                return long.TryParse(x.ToString(), out val)
                ? val
                : 0;
            }
            return Convert.ToInt64(x);
        }
		/// <summary>
		/// Returns true when the text has no character outside the class, whatever their order, so
		/// "1-2.3" and an empty string both count as numeric. A null value throws
		/// NullReferenceException.
		/// </summary>
		public static bool IsNumeric(this object x)
		{
			return !Regex.IsMatch(x.ToString(), "[^0-9０－９\\.\\-]");
		}


    }
}
