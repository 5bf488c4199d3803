// Stand-in for Unity's PlayerPrefs: a key-value store persisted to a file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private static readonly object sync = new object();

		private static string FilePath
		{
			get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); }
		}

		/// <summary>Reads the file: one "type key value" line per entry, key and value base64.</summary>
		internal static void Load()
		{
			lock (sync)
			{
				values.Clear();
				if (!File.Exists(FilePath))
				{
					return;
				}
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] cols = line.Split(' ');
					if (cols.Length == 2)
					{
						values[Decode(cols[0])] = Decode(cols[1]);
					}
				}
			}
		}

		public static void Save()
		{
			lock (sync)
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in values)
				{
					sb.Append(Encode(pair.Key)).Append(' ').Append(Encode(pair.Value)).Append('\n');
				}
				File.WriteAllText(FilePath, sb.ToString());
			}
		}

		private static string Encode(string _text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(_text));
		}

		private static string Decode(string _text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(_text));
		}

		private static void Set(string _key, string _value)
		{
			lock (sync)
			{
				values[_key] = _value;
			}
			// Rewrites the whole file after every change, unlike Unity, which keeps changes in
			// memory until Save or quit.
			Save();
		}

		private static bool TryGet(string _key, out string _value)
		{
			lock (sync)
			{
				return values.TryGetValue(_key, out _value);
			}
		}

		public static void SetString(string _key, string _value)
		{
			Set(_key, _value ?? string.Empty);
		}

		public static string GetString(string _key)
		{
			return GetString(_key, string.Empty);
		}

		public static string GetString(string _key, string _defaultValue)
		{
			string value;
			return TryGet(_key, out value) ? value : _defaultValue;
		}

		public static void SetInt(string _key, int _value)
		{
			Set(_key, _value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string _key)
		{
			return GetInt(_key, 0);
		}

		public static int GetInt(string _key, int _defaultValue)
		{
			string value;
			int result;
			// All values are kept as text, so a "5" stored by SetString reads back as 5, unlike
			// Unity, which keeps types apart.
			return TryGet(_key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : _defaultValue;
		}

		public static void SetFloat(string _key, float _value)
		{
			Set(_key, _value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string _key)
		{
			return GetFloat(_key, 0f);
		}

		public static float GetFloat(string _key, float _defaultValue)
		{
			string value;
			float result;
			return TryGet(_key, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : _defaultValue;
		}

		public static bool HasKey(string _key)
		{
			string value;
			return TryGet(_key, out value);
		}

		public static void DeleteKey(string _key)
		{
			lock (sync)
			{
				values.Remove(_key);
			}
			Save();
		}

		public static void DeleteAll()
		{
			lock (sync)
			{
				values.Clear();
			}
			Save();
		}
	}
}
