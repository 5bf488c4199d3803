// Stand-in for MsgPack's BoxingPacker (the boxed-object packer of the old "msgpack" C# library),
// written over the MessagePack NuGet package's low-level MessagePackWriter/MessagePackReader.
// It maps values the way the client code reads them: maps come back as Dictionary<string, object>,
// arrays as List<object>, str and bin as string (UTF-8), integers as int when they fit (else long,
// or ulong above long), float32 and float64 as float, nil as null.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MessagePack;

namespace MsgPack
{
	public class BoxingPacker
	{
		public BoxingPacker()
		{
		}

		/// <summary>Packs a value: null, bool, numbers, string, byte[] (bin), dictionaries (maps), lists and other enumerables (arrays), enums (ints).</summary>
		public byte[] Pack(object _o)
		{
			ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
			MessagePackWriter writer = new MessagePackWriter(buffer);
			this.Write(ref writer, _o);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		/// <summary>Unpacks one value from the start of the bytes.</summary>
		public object Unpack(byte[] _buf)
		{
			MessagePackReader reader = new MessagePackReader(new ReadOnlyMemory<byte>(_buf));
			return this.Read(ref reader);
		}

		private void Write(ref MessagePackWriter _writer, object _o)
		{
			switch (_o)
			{
				case null:
					_writer.WriteNil();
					return;
				case bool b:
					_writer.Write(b);
					return;
				case string s:
					_writer.Write(s);
					return;
				case byte[] bytes:
					_writer.Write(bytes);
					return;
				case Enum e:
					_writer.Write(Convert.ToInt64(e, CultureInfo.InvariantCulture));
					return;
				case sbyte v:
					_writer.Write(v);
					return;
				case byte v:
					_writer.Write(v);
					return;
				case short v:
					_writer.Write(v);
					return;
				case ushort v:
					_writer.Write(v);
					return;
				case int v:
					_writer.Write(v);
					return;
				case uint v:
					_writer.Write(v);
					return;
				case long v:
					_writer.Write(v);
					return;
				case ulong v:
					_writer.Write(v);
					return;
				case char c:
					_writer.Write(c.ToString());
					return;
				case float f:
					_writer.Write(f);
					return;
				case double d:
					_writer.Write(d);
					return;
				case decimal m:
					_writer.Write((double)m);
					return;
				case IDictionary dict:
					_writer.WriteMapHeader(dict.Count);
					foreach (DictionaryEntry entry in dict)
					{
						object key = entry.Key;
						if (!(key is string || key is bool || key is Enum || (key.GetType().IsPrimitive && !(key is char))))
						{
							key = Convert.ToString(key, CultureInfo.InvariantCulture);
						}
						this.Write(ref _writer, key);
						this.Write(ref _writer, entry.Value);
					}
					return;
				case IList list:
					_writer.WriteArrayHeader(list.Count);
					foreach (object item in list)
					{
						this.Write(ref _writer, item);
					}
					return;
				case IEnumerable seq:
					List<object> items = new List<object>();
					foreach (object item in seq)
					{
						items.Add(item);
					}
					this.Write(ref _writer, items);
					return;
				default:
					throw new ArgumentException("BoxingPacker: cannot pack a value of type " + _o.GetType().FullName);
			}
		}

		private object Read(ref MessagePackReader _reader)
		{
			switch (_reader.NextMessagePackType)
			{
				case MessagePackType.Nil:
					_reader.ReadNil();
					return null;
				case MessagePackType.Boolean:
					return _reader.ReadBoolean();
				case MessagePackType.Integer:
					if (_reader.NextCode == MessagePackCode.UInt64)
					{
						ulong u = _reader.ReadUInt64();
						if (u > long.MaxValue)
						{
							return u;
						}
						return Narrow((long)u);
					}
					return Narrow(_reader.ReadInt64());
				case MessagePackType.Float:
					return (float)_reader.ReadDouble();
				case MessagePackType.String:
					return _reader.ReadString();
				case MessagePackType.Binary:
					ReadOnlySequence<byte>? bin = _reader.ReadBytes();
					return bin.HasValue ? Encoding.UTF8.GetString(bin.Value.ToArray()) : null;
				case MessagePackType.Array:
					{
						int count = _reader.ReadArrayHeader();
						List<object> list = new List<object>(count);
						for (int i = 0; i < count; i++)
						{
							list.Add(this.Read(ref _reader));
						}
						return list;
					}
				case MessagePackType.Map:
					{
						int count = _reader.ReadMapHeader();
						Dictionary<string, object> map = new Dictionary<string, object>(count);
						for (int i = 0; i < count; i++)
						{
							object key = this.Read(ref _reader);
							map[Convert.ToString(key, CultureInfo.InvariantCulture) ?? string.Empty] = this.Read(ref _reader);
						}
						return map;
					}
				default:
					// Extension values (ext types) have no meaning for the client: skipped as null.
					_reader.Skip();
					return null;
			}
		}

		private static object Narrow(long _v)
		{
			if (_v >= int.MinValue && _v <= int.MaxValue)
			{
				return (int)_v;
			}
			return _v;
		}
	}
}
