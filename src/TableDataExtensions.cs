using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Reads a typed value from a parameter table.
	/// </summary>
	public static class TableDataExtensions
	{
		/// <summary>
		/// The value under _key, or _default when the table has no such key.
		/// </summary>
		public static T GetTableData<T>(this Dictionary<string, object> _table, string _key, T _default)
		{
			return Utility.GetTableData<T>(_table, _key, _default);
		}
	}
}
