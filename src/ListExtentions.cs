using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// List helpers.
	/// </summary>
	public static class ListExtentions
	{
		/// <summary>A copy of the list in random order (Fisher-Yates).</summary>
		public static List<T> Shuffle<T>(this List<T> _list)
		{
			List<T> result = new List<T>(_list);
			for (int i = result.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = result[i];
				result[i] = result[j];
				result[j] = tmp;
			}
			return result;
		}
	}

	/// <summary>
	/// Dictionary helpers: a value by key with a default when the key is missing.
	/// </summary>
	public static class DictionaryExtentions
	{
		public static TValue GetKeyValue<TValue>(this Dictionary<string, TValue> _dictionary, string _key, TValue _default)
		{
			TValue value;
			return _dictionary.TryGetValue(_key, out value) ? value : _default;
		}

		public static T GetKeyValue<T>(this Dictionary<string, object> _dictionary, string _key, T _default)
		{
			object value;
			if (!_dictionary.TryGetValue(_key, out value) || value == null)
			{
				return _default;
			}
			return (T)System.Convert.ChangeType(value, typeof(T));
		}

		public static long GetKeyValueToLong(this Dictionary<string, object> _dictionary, string _key, long _default)
		{
			return _dictionary.GetKeyValue<long>(_key, _default);
		}

		public static uint GetKeyValueToUint(this Dictionary<string, object> _dictionary, string _key, uint _default)
		{
			return _dictionary.GetKeyValue<uint>(_key, _default);
		}
	}

	/// <summary>
	/// A time value carried through a query.
	/// </summary>
	public class ty<T>
	{
		public T time;

		public ty(T _time)
		{
			this.time = _time;
		}
	}
}
