// Stands in for the game servers' packet encoding: MessagePack maps in binary WebSocket frames.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using MessagePack;

namespace GameServer
{
	/// <summary>
	/// Reads and writes packets. Reading gives maps as Dictionary&lt;string, object&gt;, arrays as
	/// List&lt;object&gt;, integers as int (long when too large), floats as float or double, strings
	/// as string and binary as byte[]. Writing takes the same shapes (any IDictionary or IEnumerable).
	/// </summary>
	public static class Wire
	{
		public static Dictionary<string, object> Decode(byte[] _bytes)
		{
			MessagePackReader reader = new MessagePackReader(new ReadOnlyMemory<byte>(_bytes));
			Dictionary<string, object> map = ReadValue(ref reader) as Dictionary<string, object>;
			if (map == null) {
				throw new FormatException("a packet must be a MessagePack map");
			}
			return map;
		}

		public static byte[] Encode(IDictionary _message)
		{
			ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
			MessagePackWriter writer = new MessagePackWriter(buffer);
			WriteValue(ref writer, _message);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		private static object ReadValue(ref MessagePackReader _reader)
		{
			switch (_reader.NextMessagePackType) {
			case MessagePackType.Nil:
				_reader.ReadNil();
				return null;
			case MessagePackType.Boolean:
				return _reader.ReadBoolean();
			case MessagePackType.Integer:
				if (_reader.NextCode == MessagePackCode.UInt64) {
					ulong u = _reader.ReadUInt64();
					if (u <= long.MaxValue) {
						return FitInt((long)u);
					}
					return u;
				}
				return FitInt(_reader.ReadInt64());
			case MessagePackType.Float:
				if (_reader.NextCode == MessagePackCode.Float32) {
					return _reader.ReadSingle();
				}
				return _reader.ReadDouble();
			case MessagePackType.String:
				return _reader.ReadString();
			case MessagePackType.Binary:
				ReadOnlySequence<byte>? bytes = _reader.ReadBytes();
				return bytes.HasValue ? bytes.Value.ToArray() : null;
			case MessagePackType.Array: {
				int count = _reader.ReadArrayHeader();
				List<object> list = new List<object>(count);
				for (int i = 0; i < count; i++) {
					list.Add(ReadValue(ref _reader));
				}
				return list;
			}
			case MessagePackType.Map: {
				int count = _reader.ReadMapHeader();
				Dictionary<string, object> map = new Dictionary<string, object>(count);
				for (int i = 0; i < count; i++) {
					object key = ReadValue(ref _reader);
					map[Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty] = ReadValue(ref _reader);
				}
				return map;
			}
			default:
				_reader.Skip();
				return null;
			}
		}

		private static object FitInt(long _value)
		{
			if (_value >= int.MinValue && _value <= int.MaxValue) {
				return (int)_value;
			}
			return _value;
		}

		private static void WriteValue(ref MessagePackWriter _writer, object _value)
		{
			switch (_value) {
			case null:
				_writer.WriteNil();
				break;
			case string s:
				_writer.Write(s);
				break;
			case bool b:
				_writer.Write(b);
				break;
			case int i:
				_writer.Write(i);
				break;
			case long l:
				_writer.Write(l);
				break;
			case short sh:
				_writer.Write(sh);
				break;
			case byte by:
				_writer.Write(by);
				break;
			case uint ui:
				_writer.Write(ui);
				break;
			case ulong ul:
				_writer.Write(ul);
				break;
			case float f:
				_writer.Write(f);
				break;
			case double d:
				_writer.Write(d);
				break;
			case Enum e:
				_writer.Write(Convert.ToInt64(e));
				break;
			case byte[] bytes:
				_writer.Write(bytes);
				break;
			case IDictionary map:
				_writer.WriteMapHeader(map.Count);
				foreach (DictionaryEntry entry in map) {
					_writer.Write(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
					WriteValue(ref _writer, entry.Value);
				}
				break;
			case IEnumerable list: {
				List<object> items = new List<object>();
				foreach (object item in list) {
					items.Add(item);
				}
				_writer.WriteArrayHeader(items.Count);
				foreach (object item in items) {
					WriteValue(ref _writer, item);
				}
				break;
			}
			default:
				_writer.Write(Convert.ToString(_value, System.Globalization.CultureInfo.InvariantCulture));
				break;
			}
		}
	}
}
