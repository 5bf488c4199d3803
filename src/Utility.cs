/*
 * Collects static helpers with no shared state: snake_case conversion, a reflective tree dump of
 * an object's fields, path lookups through nested dictionaries, player content amounts and icon
 * paths, typed reads from tables, and tab-separated text parsing. It also converts full-width
 * digits, builds colors and counts text elements. The only outside state it reads is the player
 * and item holder from GameManager.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Text;
using System.Reflection;
using System.IO;
using Constants;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;


namespace Saga
{
	public static class Utility
	{
		#region String Format Util
		/// <summary>
		/// Splits on underscores, drops empty pieces and uppercases the first letter of each piece,
		/// so player_level becomes PlayerLevel and a__b becomes AB. Null and empty input come back
		/// unchanged.
		/// </summary>
		public static string SnakeToPascal(string _string)
		{
			if (string.IsNullOrEmpty(_string))
			{
				return _string;
			}

			return _string.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries).Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1, s.Length - 1)).Aggregate(string.Empty, (s1, s2) => s1 + s2);
		}

		public static string SnakeToCamel(string _string)
		{
			if (string.IsNullOrEmpty(_string))
			{
				return _string;
			}

			// Lowercases the input's first character and puts it in place of the first letter of
			// the Pascal result, so player_level becomes PlayerLevel and then playerLevel.
			return SnakeToPascal(_string).Insert(0, char.ToLowerInvariant(_string[0]).ToString()).Remove(1,1);
		}

		#endregion

		#region var dump
		public static void VarDump(object obj, int maxRecursion = 5, string name = "object", bool baseClassField = false)
		{
		}

		/// <summary>
		/// Writes one line per value with ├─ or └─ before the name, using └─ for the last sibling.
		/// Children are indented with │ or full-width blanks, so the output reads as a tree.
		/// maxRecursion drops by one per level, and at zero a marker line takes the place of the
		/// value.
		/// </summary>
		private static string VarDumpLocal(string name, string addText, bool last, object obj, int maxRecursion, bool baseClassField)
		{
			System.Text.StringBuilder strB = new System.Text.StringBuilder();
			String currentPrefix = addText + (last ? "└─" : "├─");
			String nextAddText = addText + (last ? "　　" : "│　");

			if (maxRecursion > 0)
			{
				if (obj == null)
				{
					strB.AppendFormat("{0}{1} = {2}\n", currentPrefix, name, "null");
					return strB.ToString();
				}

				Type type = obj.GetType();

				if (type == typeof(string))
					strB.AppendFormat("{0}{1} = {2}        ({3})\n", currentPrefix, name, "\"" + obj.ToString() + "\"", type.ToString());
				else
					strB.AppendFormat("{0}{1} = {2}        ({3})\n", currentPrefix, name, obj.ToString(), type.ToString());

				// Only TypeCode.Object values are expanded. Strings, numbers, enums and the other
				// primitive type codes print a single line.
				if (Type.GetTypeCode(type) == TypeCode.Object)
				{
					if (!(obj is ICollection))
					{
						FieldInfo[] fieldInfos = type.GetFields(
							BindingFlags.Instance |
							BindingFlags.Public |
							BindingFlags.NonPublic);
						for (int i = 0; i < fieldInfos.Length; i++)
						{
							// An exception while reading or dumping a field becomes an ERROR line
							// instead of stopping the dump.
							try
							{
								// フィールドを一つ一つ評価していく
								string s = VarDumpLocal(fieldInfos[i].Name, nextAddText, (i == fieldInfos.Length - 1), fieldInfos[i].GetValue(obj), maxRecursion - 1, baseClassField);
								strB.Append(s);
							}
							catch (Exception e)
							{
								strB.AppendFormat("{0}{1}\n", currentPrefix, "ERROR:" + e);
							}
						}

						// baseClass情報も出力
						// baseClass含めて 10 階層
						Type baseType = type.BaseType;
						int loop_length = 0;
						if (baseClassField)
						{
							// Walks up the base types until it reaches System.Object or
							// UnityEngine.Object, and prefixes each field name with the name of
							// its base type.
							while (baseType != typeof(System.Object) && baseType != typeof(UnityEngine.Object))
							{
								fieldInfos = baseType.GetFields(
									BindingFlags.Instance |
									BindingFlags.Public |
									BindingFlags.NonPublic);
								for (int i = 0; i < fieldInfos.Length; i++)
								{
									try
									{
										// フィールドを一つ一つ評価していく
										string s = VarDumpLocal("(" + baseType.Name + ")" + fieldInfos[i].Name, nextAddText, (i == fieldInfos.Length - 1), fieldInfos[i].GetValue(obj), maxRecursion - 1, baseClassField);
										strB.Append(s);
									}
									catch (Exception e)
									{
										strB.AppendFormat("{0}{1}\n", currentPrefix, "ERROR:" + e);
									}
								}

								baseType = baseType.BaseType;
								if ((++loop_length) > 10)
								{
									break;
								}
							}
						}

						strB.AppendFormat("{0}\n", nextAddText);
					}
					else
					{
						int i = 0;
						// Collection elements are named name[index], and the last-item marker is
						// found by comparing the index against Count.
						foreach (object o in (obj as ICollection))
						{
							try
							{
								String objName = String.Format("{0}[{1}]", name, i);
								strB.Append(VarDumpLocal(objName, nextAddText, (i == (obj as ICollection).Count - 1), o, maxRecursion - 1, baseClassField));
								++i;
							}
							catch (Exception e)
							{
								strB.AppendFormat("{0}{1}\n", currentPrefix, "ERROR:" + e);
							}
						}
						strB.AppendFormat("{0}\n", nextAddText);
					}
				}
			}
			else
			{
				strB.AppendFormat("{0}{1}\n", currentPrefix, "*** Recursion Maximum ***");
			}
			return strB.ToString();
		}
		#endregion

		#region hierarchyDictionary

		/// <summary>
		/// Splits _path on '/' and looks up each segment in turn, so a/b on {a: {b: 1}} gives 1. A
		/// missing key gives null, while a value along the path that is not an IDictionary throws
		/// InvalidCastException.
		/// </summary>
		public static object GetHierarchyDictionary(string _path, object _object)
		{
			if (_path == null || _object == null)
			{
				return null;
			}

			var keys = _path.Split('/');

			if (keys.Length == 1)
			{
				return _GetObjectData(keys[0], _object);
			}

			object obj = _object;
			foreach (var key in keys)
			{
				obj = _GetObjectData(key, obj);
				if (obj == null)
				{
					break;
				}
			}

			return obj;
		}

		private static object _GetObjectData(string _key, object _object)
		{
			var dictionary = (IDictionary)_object;
			if (!dictionary.Contains(_key))
			{
				return null;
			}

			return dictionary[_key];
		}
		#endregion

		#region formatJson

		public static System.String FormatJson(System.String _jsonMessage)
		{
			System.String message = System.String.Empty;

			return message;
		}
		
		#endregion

		#region get num

		/// <summary>
		/// Mana and gem come from the player, and an item amount is read only for a non-zero id.
		/// Every other case returns 0.
		/// </summary>
		public static int GetPlayerContentAmount(int _contentType, int _contentId)
		{
			int num = 0;
			Player player = GameManager.GetPlayer();
			switch (_contentType)
			{
				case (int)ContentType.Mana:
					num = player.mana;
					break;
				case (int)ContentType.Gem:
					num = player.gem;
					break;
				case (int)ContentType.Item:
				{
					if (_contentId != 0) {
						num = GameManager.Instance.itemHolder.Get (_contentId).amount;
					}
				}
					break;
				default:
					break;
			}
			return num;
		}

		/// <summary>
		/// Only mana and gem have an icon path, and every other type returns null.
		/// </summary>
		public static string GetContentResourcePath(int _contentType)
		{
			string path = null;
			switch(_contentType){
				case (int)ContentType.Mana:
				path = "UI/Common/IconMana";
				break;

				case (int)ContentType.Gem:
				path = "UI/Common/IconGem";
				break;

				default:
				break;
			}
			return path;
		}

		/// <summary>
		/// Casts the stored value to the requested type, so the stored type must match exactly: a
		/// boxed long read as int throws InvalidCastException. A missing key returns the default.
		/// </summary>
		public static Type GetTableData <Type> (Dictionary<string, object> _obj, string _key, Type _defualt)
		{
			return _obj.ContainsKey(_key) ? (Type)_obj[_key] : _defualt;
		}

		public static Type GetTableData <Type> (Hashtable _obj, string _key, Type _defualt)
		{
			return _obj.ContainsKey(_key) ? (Type)_obj[_key] : _defualt;
		}

		#endregion

		#region resource

		/// <summary>
		/// _src must be a TextAsset, because with anything else the as cast gives null and reading
		/// text throws. Lines that do not split into exactly two tab-separated fields are skipped,
		/// and a repeated key throws ArgumentException.
		/// </summary>
		public static Dictionary<string, string> TSV2Dictionary(object _src)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();

			TextAsset textAsset = _src as TextAsset;

			using (var sr = new StringReader(textAsset.text))
			{
				while (sr.Peek() > -1)
				{
					var source = sr.ReadLine();
					var content = source.Split('\t');
					if (content.Length != 2) continue;
					dict.Add(content[0],content[1]);
				}
			}

			return dict;
		}

		#endregion

		#region ZenkakuToHankaku

		public static string ZenNum2HanNum(string s)
		{
			return Regex.Replace(s, @"[０-９]",
				delegate(Match m) {
					// Shifts each matched full-width digit by the distance between the full-width
					// zero and ASCII '0', so ７ becomes 7.
					int code = 48 + (char)m.Value[0] - (char)65296;
					char AChar = (char)code;
					return AChar.ToString(); 
				});
		}

		#endregion

		#region Colors

		/// <summary>
		/// Color channels run from 0 to 255 and alpha is a percentage, so RGB(255, 128, 0, 50)
		/// gives about (1, 0.502, 0, 0.5).
		/// </summary>
		public static Color RGB(int _red, int _green, int _blue, int _alpha = 100)
		{
			return new Color((float)_red / 255, (float)_green / 255, (float)_blue / 255, (float)_alpha / 100);
		}

		#endregion

		#region Movies

		/// <summary>
		/// Gets the opening movie path.
		/// </summary>
		/// <returns>The opening movie path.</returns>
		public static string GetOpeningMoviePath()
		{
			return "mov_op.mp4";
		}

		#endregion

		#region Utility

		public static bool CheckCharacters (string _string, int _num)
		{
			return GetStringNum(_string) <= _num;
		}

		/// <summary>
		/// Counts text elements, so a letter followed by a combining mark counts as one. Null
		/// throws ArgumentNullException from ParseCombiningCharacters.
		/// </summary>
		public static int GetStringNum (string _string)
		{
			if (_string == string.Empty) {
				return 0;
			}
			return StringInfo.ParseCombiningCharacters(_string).Length;
		}

		#endregion
	}
}
