// The project's own JSON writer for packet payloads (the encrypted login parameters, battle results) and debug text.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Saga.JsonUtils
{
	/// <summary>
	/// Writes dictionaries, lists and primitive values as JSON. Any other object is written as the
	/// JSON string of its ToString().
	/// </summary>
	public static class CustomJson
	{
		/// <summary>
		/// Recurses through WriteValue into one shared builder; for example, a Hashtable with key
		/// "a" holding a list of 1 and true becomes {"a":[1,true]}.
		/// </summary>
		public static string SerializeObject(object _value)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, _value);
			return builder.ToString();
		}

		private static void WriteValue(StringBuilder _builder, object _value)
		{
			if (_value == null) {
				_builder.Append("null");
			}
			else if (_value is string) {
				// Tested before IEnumerable because a string is enumerable and would otherwise
				// come out as an array of one-letter strings.
				WriteString(_builder, (string)_value);
			}
			else if (_value is bool) {
				_builder.Append((bool)_value ? "true" : "false");
			}
			else if (_value is char) {
				WriteString(_builder, _value.ToString());
			}
			else if (_value is Enum) {
				// Enums are written by number, not name, so a member whose value is 3 becomes 3.
				_builder.Append(Convert.ToInt64(_value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			}
			else if (_value is float) {
				// The float is widened to double only for the NaN and infinity test; the text
				// comes from the float itself with "R", so 0.1f prints as 0.1 rather than the
				// widened 0.100000001490116.
				WriteFloat(_builder, (double)(float)_value, ((float)_value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (_value is double) {
				WriteFloat(_builder, (double)_value, ((double)_value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (_value is int || _value is long || _value is short || _value is byte || _value is sbyte
			         || _value is uint || _value is ulong || _value is ushort || _value is decimal) {
				// The invariant culture keeps the dot as the decimal separator, so 1.5m stays 1.5
				// under a comma locale.
				_builder.Append(((IFormattable)_value).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (_value is IDictionary) {
				// Tested before IEnumerable because dictionaries are enumerable too and must
				// become objects, not arrays.
				WriteObject(_builder, (IDictionary)_value);
			}
			else if (_value is IEnumerable) {
				WriteArray(_builder, (IEnumerable)_value);
			}
			else {
				WriteString(_builder, _value.ToString());
			}
		}

		private static void WriteFloat(StringBuilder _builder, double _value, string _text)
		{
			// JSON has no NaN or infinity.
			if (double.IsNaN(_value) || double.IsInfinity(_value)) {
				_builder.Append("null");
			}
			else {
				_builder.Append(_text);
			}
		}

		private static void WriteObject(StringBuilder _builder, IDictionary _dictionary)
		{
			_builder.Append('{');
			// The flag puts commas only between entries, so an empty dictionary gives {}.
			bool first = true;
			foreach (DictionaryEntry entry in _dictionary) {
				if (!first) {
					_builder.Append(',');
				}
				first = false;
				// Keys become text, so an int key 5 is written "5"; two keys that print alike both
				// appear in the output.
				WriteString(_builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				_builder.Append(':');
				WriteValue(_builder, entry.Value);
			}
			_builder.Append('}');
		}

		private static void WriteArray(StringBuilder _builder, IEnumerable _list)
		{
			_builder.Append('[');
			// Same comma rule as objects: an empty list gives [].
			bool first = true;
			foreach (object item in _list) {
				if (!first) {
					_builder.Append(',');
				}
				first = false;
				WriteValue(_builder, item);
			}
			_builder.Append(']');
		}

		private static void WriteString(StringBuilder _builder, string _text)
		{
			_builder.Append('"');
			foreach (char c in _text) {
				switch (c) {
				case '"': _builder.Append("\\\""); break;
				case '\\': _builder.Append("\\\\"); break;
				case '\b': _builder.Append("\\b"); break;
				case '\f': _builder.Append("\\f"); break;
				case '\n': _builder.Append("\\n"); break;
				case '\r': _builder.Append("\\r"); break;
				case '\t': _builder.Append("\\t"); break;
				default:
					if (c < 0x20) {
						_builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					else {
						_builder.Append(c);
					}
					break;
				}
			}
			_builder.Append('"');
		}
	}
}
