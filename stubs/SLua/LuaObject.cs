// Stand-in for SLua's LuaObject: the base of the generated Lua_* wrapper classes, with the static
// helpers they call to register a C# type in Lua (getTypeTable, addMember, createTypeMetatable)
// and to move values across (pushValue, checkSelf, checkType, checkValueType). Runs on KeraLua.
// A C# object pushed to Lua is a userdata holding a handle into a table here, which keeps the
// object alive until Lua collects the userdata; its metatable is its type's (or nearest
// registered base type's) table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using LuaInterface;
using KLua = KeraLua.Lua;
using KLuaFunction = KeraLua.LuaFunction;
using KLuaType = KeraLua.LuaType;
using KLuaStatus = KeraLua.LuaStatus;
using KLuaRegistry = KeraLua.LuaRegistry;

namespace SLua
{
	public partial class LuaObject
	{
		// Callbacks handed to native Lua live in static fields so the GC never collects them.
		internal static readonly KLuaFunction TakeErrorFunction = TakeError;
		internal static readonly KLuaFunction CollectObjectFunction = CollectObject;
		internal static readonly KLuaFunction ObjectToStringFunction = ObjectToString;
		private static readonly Dictionary<System.Reflection.MethodInfo, KLuaFunction> staticFunctions = new Dictionary<System.Reflection.MethodInfo, KLuaFunction>();
		private static readonly Dictionary<LuaCSFunction, KLuaFunction> otherFunctions = new Dictionary<LuaCSFunction, KLuaFunction>();

		// Handles of C# objects held by Lua userdata.
		private static readonly Dictionary<int, object> handleObjects = new Dictionary<int, object>();
		private static readonly Dictionary<object, int> objectHandles = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		private static int nextHandle = 1;

		// Registered C# types and the Lua type-table names they were registered under.
		private static readonly Dictionary<Type, string> typeNames = new Dictionary<Type, string>();

		#region registration

		/// <summary>Starts the type table of a C# type: pushes a new class table that addMember fills and createTypeMetatable completes.</summary>
		public static void getTypeTable(IntPtr _l, string _t)
		{
			KLua lua = KLua.FromIntPtr(_l);
			lua.NewTable();
			PushText(lua, "name");
			PushText(lua, _t);
			lua.RawSet(-3);
			foreach (string kind in new string[] { "methods", "getters", "setters", "smethods", "sgetters", "ssetters" })
			{
				PushText(lua, kind);
				lua.NewTable();
				lua.RawSet(-3);
			}
		}

		/// <summary>Adds a method, named after the C# method. A name ending in "_s" is a static method (the suffix is dropped).</summary>
		public static void addMember(IntPtr _l, LuaCSFunction _func)
		{
			string name = _func.Method.Name;
			bool isStatic = name.EndsWith("_s", StringComparison.Ordinal);
			if (isStatic)
			{
				name = name.Substring(0, name.Length - 2);
			}
			SetClassEntry(KLua.FromIntPtr(_l), isStatic ? "smethods" : "methods", name, _func);
		}

		/// <summary>Adds a property: its getter and setter (either may be null), on instances or, when instance is false, on the type.</summary>
		public static void addMember(IntPtr _l, string _name, LuaCSFunction _get, LuaCSFunction _set, bool _instance)
		{
			KLua lua = KLua.FromIntPtr(_l);
			if (_get != null)
			{
				SetClassEntry(lua, _instance ? "getters" : "sgetters", _name, _get);
			}
			if (_set != null)
			{
				SetClassEntry(lua, _instance ? "setters" : "ssetters", _name, _set);
			}
		}

		/// <summary>Completes the class table on the stack top and pops it: binds it to the C# type and sets the global of its name.</summary>
		public static void createTypeMetatable(IntPtr _l, LuaCSFunction _con, Type _self)
		{
			createTypeMetatable(_l, _con, _self, null);
		}

		public static void createTypeMetatable(IntPtr _l, LuaCSFunction _con, Type _self, Type _parent)
		{
			KLua lua = KLua.FromIntPtr(_l);
			LuaState state = LuaState.FromL(_l);
			int cls = lua.AbsIndex(-1);
			PushText(lua, "name");
			lua.RawGet(cls);
			string name = ToText(lua, -1);
			lua.Pop(1);
			state.PushRuntimeField(lua, "finish");
			lua.PushCopy(cls);
			if (_con != null)
			{
				PushFunction(lua, _con);
			}
			else
			{
				lua.PushNil();
			}
			if (_parent != null)
			{
				PushText(lua, _parent.FullName);
			}
			else
			{
				lua.PushNil();
			}
			if (lua.PCall(3, 0, 0) != KLuaStatus.OK)
			{
				string message = ToText(lua, -1);
				lua.SetTop(cls - 1);
				throw new InvalidOperationException(message);
			}
			lua.SetTop(cls - 1);
			lock (typeNames)
			{
				typeNames[_self] = name;
			}
		}

		private static void SetClassEntry(KLua _lua, string _kind, string _name, LuaCSFunction _func)
		{
			int cls = _lua.AbsIndex(-1);
			PushText(_lua, _kind);
			_lua.RawGet(cls);
			PushText(_lua, _name);
			PushFunction(_lua, _func);
			_lua.RawSet(-3);
			_lua.Pop(1);
		}

		#endregion

		#region values from C# to Lua

		public static void pushValue(IntPtr _l, object _o)
		{
			PushVar(KLua.FromIntPtr(_l), _o);
		}

		/// <summary>An engine object goes to Lua as itself (not as its implicit bool); a destroyed one as nil.</summary>
		public static void pushValue(IntPtr _l, UnityEngine.Object _o)
		{
			PushVar(KLua.FromIntPtr(_l), _o == null ? null : (object)_o);
		}

		public static void pushValue(IntPtr _l, int _o)
		{
			KLua.FromIntPtr(_l).PushInteger(_o);
		}

		public static void pushValue(IntPtr _l, long _o)
		{
			KLua.FromIntPtr(_l).PushInteger(_o);
		}

		public static void pushValue(IntPtr _l, bool _o)
		{
			KLua.FromIntPtr(_l).PushBoolean(_o);
		}

		public static void pushValue(IntPtr _l, string _o)
		{
			PushVar(KLua.FromIntPtr(_l), _o);
		}

		/// <summary>
		/// Pushes any value: null as nil, numbers, bool, string, byte[] (as a Lua string), enums as
		/// integers, LuaTable and LuaFunction as what they refer to, a LuaCSFunction as a function,
		/// dictionaries and lists as new Lua tables (lists from index 1), anything else as a userdata.
		/// </summary>
		internal static void PushVar(KLua _lua, object _o)
		{
			switch (_o)
			{
				case null:
					_lua.PushNil();
					return;
				case bool b:
					_lua.PushBoolean(b);
					return;
				case string s:
					PushText(_lua, s);
					return;
				case byte[] bytes:
					_lua.PushBuffer(bytes);
					return;
				case Enum e:
					_lua.PushInteger(Convert.ToInt64(e));
					return;
				case float f:
					_lua.PushNumber(f);
					return;
				case double d:
					_lua.PushNumber(d);
					return;
				case decimal m:
					_lua.PushNumber((double)m);
					return;
				case ulong u:
					_lua.PushInteger((long)u);
					return;
				case sbyte or byte or short or ushort or int or uint or long or char:
					_lua.PushInteger(Convert.ToInt64(_o));
					return;
				case LuaTable table:
					table.Push(_lua);
					return;
				case LuaFunction function:
					function.Push(_lua);
					return;
				case LuaCSFunction csFunction:
					PushFunction(_lua, csFunction);
					return;
				case IDictionary dict:
					_lua.CreateTable(0, dict.Count);
					foreach (DictionaryEntry entry in dict)
					{
						PushVar(_lua, entry.Key);
						PushVar(_lua, entry.Value);
						_lua.RawSet(-3);
					}
					return;
				case IList list:
					_lua.CreateTable(list.Count, 0);
					for (int i = 0; i < list.Count; i++)
					{
						PushVar(_lua, list[i]);
						_lua.RawSetInteger(-2, i + 1);
					}
					return;
				default:
					PushObject(_lua, _o);
					return;
			}
		}

		private static void PushObject(KLua _lua, object _o)
		{
			LuaState state = LuaState.FromL(_lua.Handle);
			bool cacheable = !_o.GetType().IsValueType;
			int handle;
			if (cacheable)
			{
				bool known;
				lock (handleObjects)
				{
					known = objectHandles.TryGetValue(_o, out handle);
				}
				if (known)
				{
					state.PushRuntimeField(_lua, "cache");
					_lua.RawGetInteger(-1, handle);
					_lua.Remove(-2);
					if (_lua.Type(-1) == KLuaType.UserData)
					{
						return;
					}
					_lua.Pop(1);
				}
			}
			lock (handleObjects)
			{
				handle = nextHandle++;
				handleObjects[handle] = _o;
				if (cacheable)
				{
					objectHandles[_o] = handle;
				}
			}
			IntPtr block = _lua.NewUserData(sizeof(int));
			Marshal.WriteInt32(block, handle);
			PushTypeMetatable(_lua, state, _o.GetType());
			_lua.SetMetaTable(-2);
			if (cacheable)
			{
				state.PushRuntimeField(_lua, "cache");
				_lua.PushCopy(-2);
				_lua.RawSetInteger(-2, handle);
				_lua.Pop(1);
			}
		}

		private static void PushTypeMetatable(KLua _lua, LuaState _state, Type _type)
		{
			for (Type t = _type; t != null; t = t.BaseType)
			{
				string name;
				lock (typeNames)
				{
					if (!typeNames.TryGetValue(t, out name))
					{
						continue;
					}
				}
				_state.PushRuntimeField(_lua, "types");
				PushText(_lua, name);
				_lua.RawGet(-2);
				_lua.Remove(-2);
				if (_lua.Type(-1) == KLuaType.Table)
				{
					PushText(_lua, "meta");
					_lua.RawGet(-2);
					_lua.Remove(-2);
					return;
				}
				_lua.Pop(1);
			}
			_state.PushRuntimeField(_lua, "objmeta");
		}

		/// <summary>Pushes a C# function, wrapped by the runtime's guard so that luaL_error raises a Lua error.</summary>
		internal static void PushFunction(KLua _lua, LuaCSFunction _func)
		{
			KLuaFunction native;
			lock (staticFunctions)
			{
				if (_func.Target == null)
				{
					if (!staticFunctions.TryGetValue(_func.Method, out native))
					{
						native = new KLuaFunction(_func.Invoke);
						staticFunctions[_func.Method] = native;
					}
				}
				else if (!otherFunctions.TryGetValue(_func, out native))
				{
					native = new KLuaFunction(_func.Invoke);
					otherFunctions[_func] = native;
				}
			}
			LuaState.FromL(_lua.Handle).PushRuntimeField(_lua, "guard");
			_lua.PushCFunction(native);
			_lua.Call(1, 1);
		}

		internal static void PushRawFunction(KLua _lua, KLuaFunction _func)
		{
			_lua.PushCFunction(_func);
		}

		internal static void PushText(KLua _lua, string _text)
		{
			_lua.PushBuffer(Encoding.UTF8.GetBytes(_text));
		}

		#endregion

		#region values from Lua to C#

		/// <summary>The C# object in slot 1 (self of an instance member). Throws when slot 1 is not a C# object.</summary>
		public static object checkSelf(IntPtr _l)
		{
			KLua lua = KLua.FromIntPtr(_l);
			object self = lua.Type(1) == KLuaType.UserData ? GetObject(lua, 1) : null;
			if (self == null)
			{
				throw new ArgumentException("self expected: call the member with ':' on a C# object");
			}
			return self;
		}

		public static bool checkType(IntPtr _l, int _p, out int _v)
		{
			_v = (int)CheckNumber(KLua.FromIntPtr(_l), _p);
			return true;
		}

		public static bool checkType(IntPtr _l, int _p, out bool _v)
		{
			KLua lua = KLua.FromIntPtr(_l);
			if (lua.Type(_p) != KLuaType.Boolean)
			{
				throw new ArgumentException("boolean expected at argument " + _p + ", got " + lua.Type(_p));
			}
			_v = lua.ToBoolean(_p);
			return true;
		}

		/// <summary>A string (numbers are converted), or null for nil.</summary>
		public static bool checkType(IntPtr _l, int _p, out string _v)
		{
			KLua lua = KLua.FromIntPtr(_l);
			switch (lua.Type(_p))
			{
				case KLuaType.Nil:
				case KLuaType.None:
					_v = null;
					return true;
				case KLuaType.String:
					_v = ToText(lua, _p);
					return true;
				case KLuaType.Number:
					_v = Convert.ToString(ToVar(lua, _p), System.Globalization.CultureInfo.InvariantCulture);
					return true;
				default:
					throw new ArgumentException("string expected at argument " + _p + ", got " + lua.Type(_p));
			}
		}

		/// <summary>The bytes of a Lua string, or null for nil.</summary>
		public static bool checkType(IntPtr _l, int _p, out byte[] _v)
		{
			KLua lua = KLua.FromIntPtr(_l);
			switch (lua.Type(_p))
			{
				case KLuaType.Nil:
				case KLuaType.None:
					_v = null;
					return true;
				case KLuaType.String:
					_v = lua.ToBuffer(_p);
					return true;
				default:
					_v = ToVar(lua, _p) as byte[];
					if (_v == null)
					{
						throw new ArgumentException("string expected at argument " + _p + ", got " + lua.Type(_p));
					}
					return true;
			}
		}

		/// <summary>A Lua table copied into a new dictionary (nested tables become dictionaries, or lists when keyed 1..n), a C# dictionary as it is, or null for nil.</summary>
		public static bool checkType(IntPtr _l, int _p, out Dictionary<string, object> _v)
		{
			KLua lua = KLua.FromIntPtr(_l);
			object o = ToVar(lua, _p);
			LuaTable table = o as LuaTable;
			if (table != null)
			{
				_v = table.ToDictionary();
				table.Dispose();
				return true;
			}
			if (o == null || o is Dictionary<string, object>)
			{
				_v = (Dictionary<string, object>)o;
				return true;
			}
			throw new ArgumentException("table expected at argument " + _p + ", got " + lua.Type(_p));
		}

		/// <summary>A Lua function (or null for nil): what a LuaDelegation.checkDelegate needs to build a delegate.</summary>
		public static bool checkType(IntPtr _l, int _p, out LuaFunction _v)
		{
			KLua lua = KLua.FromIntPtr(_l);
			_v = ToVar(lua, _p) as LuaFunction;
			if (_v == null && !lua.IsNoneOrNil(_p))
			{
				throw new ArgumentException("function expected at argument " + _p + ", got " + lua.Type(_p));
			}
			return true;
		}

		/// <summary>A value type: a C# struct pushed as userdata, or a number for a numeric or enum type.</summary>
		public static bool checkValueType<T>(IntPtr _l, int _p, out T _v) where T : struct
		{
			KLua lua = KLua.FromIntPtr(_l);
			object o = ToVar(lua, _p);
			if (o is T)
			{
				_v = (T)o;
				return true;
			}
			if (o != null && lua.Type(_p) == KLuaType.Number)
			{
				Type target = typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);
				object n = Convert.ChangeType(o, target, System.Globalization.CultureInfo.InvariantCulture);
				_v = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), n) : (T)n;
				return true;
			}
			throw new ArgumentException(typeof(T).FullName + " expected at argument " + _p + ", got " + lua.Type(_p));
		}

		private static double CheckNumber(KLua _lua, int _p)
		{
			if (_lua.Type(_p) == KLuaType.Number)
			{
				return _lua.ToNumber(_p);
			}
			if (_lua.Type(_p) == KLuaType.String)
			{
				double d;
				if (double.TryParse(ToText(_lua, _p), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
				{
					return d;
				}
			}
			throw new ArgumentException("number expected at argument " + _p + ", got " + _lua.Type(_p));
		}

		/// <summary>
		/// Reads a stack slot: nil as null, booleans, integers as int (long when larger), other
		/// numbers as double, strings, tables as LuaTable, functions as LuaFunction, C# objects.
		/// </summary>
		internal static object ToVar(KLua _lua, int _index)
		{
			switch (_lua.Type(_index))
			{
				case KLuaType.Boolean:
					return _lua.ToBoolean(_index);
				case KLuaType.Number:
					if (_lua.IsInteger(_index))
					{
						long n = _lua.ToInteger(_index);
						if (n >= int.MinValue && n <= int.MaxValue)
						{
							return (int)n;
						}
						return n;
					}
					return _lua.ToNumber(_index);
				case KLuaType.String:
					return ToText(_lua, _index);
				case KLuaType.Table:
					return new LuaTable(LuaState.FromL(_lua.Handle), _lua, _index);
				case KLuaType.Function:
					return LuaFunction.FromStack(LuaState.FromL(_lua.Handle), _lua, _index);
				case KLuaType.UserData:
					return GetObject(_lua, _index);
				default:
					return null;
			}
		}

		private static object GetObject(KLua _lua, int _index)
		{
			IntPtr block = _lua.ToUserData(_index);
			if (block == IntPtr.Zero)
			{
				return null;
			}
			object o;
			lock (handleObjects)
			{
				handleObjects.TryGetValue(Marshal.ReadInt32(block), out o);
			}
			return o;
		}

		/// <summary>The text of a string slot (UTF-8), the digits of a number slot, or the type name of another slot.</summary>
		internal static string ToText(KLua _lua, int _index)
		{
			KLuaType type = _lua.Type(_index);
			if (type == KLuaType.String)
			{
				return Encoding.UTF8.GetString(_lua.ToBuffer(_index));
			}
			if (type == KLuaType.Number)
			{
				return Convert.ToString(ToVar(_lua, _index), System.Globalization.CultureInfo.InvariantCulture);
			}
			return type.ToString();
		}

		#endregion

		#region native callbacks of the runtime

		private static int TakeError(IntPtr _l)
		{
			string message = LuaDLL.TakeError(_l);
			if (message == null)
			{
				return 0;
			}
			PushText(KLua.FromIntPtr(_l), message);
			return 1;
		}

		private static int CollectObject(IntPtr _l)
		{
			IntPtr block = KLua.FromIntPtr(_l).ToUserData(1);
			if (block == IntPtr.Zero)
			{
				return 0;
			}
			int handle = Marshal.ReadInt32(block);
			lock (handleObjects)
			{
				object o;
				if (handleObjects.TryGetValue(handle, out o))
				{
					handleObjects.Remove(handle);
					int current;
					if (objectHandles.TryGetValue(o, out current) && current == handle)
					{
						objectHandles.Remove(o);
					}
				}
			}
			return 0;
		}

		private static int ObjectToString(IntPtr _l)
		{
			KLua lua = KLua.FromIntPtr(_l);
			object o = GetObject(lua, 1);
			try
			{
				PushText(lua, o == null ? "null" : (o.ToString() ?? string.Empty));
			}
			catch (Exception e)
			{
				PushText(lua, o.GetType().FullName + " (ToString failed: " + e.Message + ")");
			}
			return 1;
		}

		#endregion
	}
}
