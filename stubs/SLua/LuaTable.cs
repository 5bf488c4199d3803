// Stand-in for SLua's LuaTable: a C# handle on a Lua table (a reference in the Lua registry).
// Provides what the code uses: the indexer by string, and foreach over its pairs.
using System;
using System.Collections;
using System.Collections.Generic;
using KLua = KeraLua.Lua;
using KLuaRegistry = KeraLua.LuaRegistry;

namespace SLua
{
	public class LuaTable : IEnumerable<LuaTable.TablePair>, IDisposable
	{
		public struct TablePair
		{
			public object key;
			public object value;
		}

		private readonly LuaState state;
		private int reference;

		/// <summary>Refers to the table in the given stack slot of _lua.</summary>
		internal LuaTable(LuaState _state, KLua _lua, int _index)
		{
			this.state = _state;
			_lua.PushCopy(_index);
			this.reference = _lua.Ref(KLuaRegistry.Index);
		}

		/// <summary>Reads or writes a field (metamethods apply). Values as LuaObject reads them: int/long/double, string, bool, LuaTable, LuaFunction, C# objects, null.</summary>
		public object this[string _key]
		{
			get { return this.state.CallRuntime("get", this, _key); }
			set { this.state.CallRuntime("set", this, _key, value); }
		}

		internal void Push(KLua _lua)
		{
			if (this.reference == 0)
			{
				throw new ObjectDisposedException("LuaTable");
			}
			_lua.RawGetInteger(KLuaRegistry.Index, this.reference);
		}

		/// <summary>The pairs as they are when enumeration starts (raw, in Lua's next order).</summary>
		public IEnumerator<TablePair> GetEnumerator()
		{
			KLua lua = this.state.Lua;
			List<TablePair> pairs = new List<TablePair>();
			int top = lua.GetTop();
			this.Push(lua);
			lua.PushNil();
			while (lua.Next(top + 1))
			{
				TablePair pair;
				pair.key = LuaObject.ToVar(lua, -2);
				pair.value = LuaObject.ToVar(lua, -1);
				pairs.Add(pair);
				lua.Pop(1);
			}
			lua.SetTop(top);
			return pairs.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>Copies the table into a dictionary; nested tables become dictionaries, or lists when keyed 1..n.</summary>
		internal Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (TablePair pair in this)
			{
				dict[Convert.ToString(pair.key, System.Globalization.CultureInfo.InvariantCulture)] = Plain(pair.value);
			}
			return dict;
		}

		private static object Plain(object _value)
		{
			LuaTable table = _value as LuaTable;
			if (table == null)
			{
				return _value;
			}
			List<TablePair> pairs = new List<TablePair>(table);
			table.Dispose();
			bool sequence = true;
			for (int i = 0; i < pairs.Count && sequence; i++)
			{
				sequence = pairs[i].key is int && (int)pairs[i].key == i + 1;
			}
			if (sequence && pairs.Count > 0)
			{
				List<object> list = new List<object>(pairs.Count);
				foreach (TablePair pair in pairs)
				{
					list.Add(Plain(pair.value));
				}
				return list;
			}
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (TablePair pair in pairs)
			{
				dict[Convert.ToString(pair.key, System.Globalization.CultureInfo.InvariantCulture)] = Plain(pair.value);
			}
			return dict;
		}

		/// <summary>Releases the registry reference. A table not disposed stays referenced until its LuaState closes.</summary>
		public void Dispose()
		{
			if (this.reference != 0 && this.state.Lua != null)
			{
				this.state.Lua.Unref(KLuaRegistry.Index, this.reference);
			}
			this.reference = 0;
		}
	}
}
