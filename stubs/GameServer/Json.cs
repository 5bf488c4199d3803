// Stands in for the game servers' JSON handling: the encrypted login parameters and the JSON-string payloads of replies.
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
	/// <summary>
	/// JSON text to and from plain values: objects as Dictionary&lt;string, object&gt;, arrays as
	/// List&lt;object&gt;, integers as long, other numbers as double.
	/// </summary>
	public static class Json
	{
		public static object Parse(string _text)
		{
			using (JsonDocument document = JsonDocument.Parse(_text)) {
				return ToValue(document.RootElement);
			}
		}

		public static string Serialize(object _value)
		{
			return JsonSerializer.Serialize(_value);
		}

		private static object ToValue(JsonElement _element)
		{
			switch (_element.ValueKind) {
			case JsonValueKind.Object: {
				Dictionary<string, object> map = new Dictionary<string, object>();
				foreach (JsonProperty property in _element.EnumerateObject()) {
					map[property.Name] = ToValue(property.Value);
				}
				return map;
			}
			case JsonValueKind.Array: {
				List<object> list = new List<object>();
				foreach (JsonElement item in _element.EnumerateArray()) {
					list.Add(ToValue(item));
				}
				return list;
			}
			case JsonValueKind.String:
				return _element.GetString();
			case JsonValueKind.Number:
				long integer;
				if (_element.TryGetInt64(out integer)) {
					return integer;
				}
				return _element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
