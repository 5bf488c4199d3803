// Stand-in for SLua's LuaState: one Lua 5.4 virtual machine, here from the KeraLua package
// instead of SLua's native slua library. It runs chunks, reads and writes globals, and holds the
// small Lua-side runtime (see Prelude) that the C# wrappers' type tables are built on.
using System;
using System.Collections.Generic;
using System.Text;
using KLua = KeraLua.Lua;
using KLuaStatus = KeraLua.LuaStatus;
using KLuaRegistry = KeraLua.LuaRegistry;

namespace SLua
{
	public class LuaState : IDisposable
	{
		// The Lua half of the runtime. Every C# function is wrapped by guard, which raises the
		// error a C# function reported through LuaDLL.luaL_error once it has returned (a Lua error
		// must not unwind through managed frames). finish completes the type table of a
		// wrapped C# type: instance methods and property accessors are looked up through the
		// userdata's metatable, static ones through the global table named after the type. A
		// member that no wrapper registered is looked up by reflection (see LuaReflection.cs).
		private const string Prelude = @"
local take, gcobj, tostr, reflindex, reflnewindex = ...
local pack, unpack, err, gmatch, tostring, rawget, rawset, setmetatable = table.pack, table.unpack, error, string.gmatch, tostring, rawget, rawset, setmetatable
local types = {}
local rt = { types = types, traceback = debug.traceback }
function rt.guard(f)
	return function(...)
		local r = pack(f(...))
		local e = take()
		if e ~= nil then err(e, 2) end
		return unpack(r, 1, r.n)
	end
end
reflindex, reflnewindex = rt.guard(reflindex), rt.guard(reflnewindex)
rt.cache = setmetatable({}, { __mode = 'v' })
local function lookup(cls, kind, k)
	local c = cls
	while c ~= nil do
		local v = c[kind][k]
		if v ~= nil then return v end
		c = c.basename and types[c.basename]
	end
end
function rt.finish(cls, ctor, basename)
	cls.basename = basename
	types[cls.name] = cls
	cls.meta = {
		__name = cls.name,
		__index = function(o, k)
			local m = lookup(cls, 'methods', k)
			if m ~= nil then return m end
			local g = lookup(cls, 'getters', k)
			if g ~= nil then return g(o) end
			return reflindex(o, k)
		end,
		__newindex = function(o, k, v)
			local s = lookup(cls, 'setters', k)
			if s == nil then return reflnewindex(o, k, v) end
			s(o, v)
		end,
		__gc = gcobj,
		__tostring = tostr,
	}
	local static = setmetatable({}, {
		__index = function(t, k)
			local m = lookup(cls, 'smethods', k)
			if m ~= nil then return m end
			local g = lookup(cls, 'sgetters', k)
			if g ~= nil then return g(t) end
			return nil
		end,
		__newindex = function(t, k, v)
			local s = lookup(cls, 'ssetters', k)
			if s == nil then err('no writable static member ' .. tostring(k) .. ' in ' .. cls.name, 2) end
			s(t, v)
		end,
		__call = ctor and function(t, ...) return ctor(t, ...) end or nil,
	})
	cls.static = static
	local t, path = _G, {}
	for p in gmatch(cls.name, '[^%.]+') do path[#path + 1] = p end
	for i = 1, #path - 1 do
		local n = rawget(t, path[i])
		if n == nil then n = {}; rawset(t, path[i], n) end
		t = n
	end
	rawset(t, path[#path], static)
end
rt.objmeta = { __name = 'object', __gc = gcobj, __tostring = tostr, __index = reflindex, __newindex = reflnewindex }
function rt.get(t, k) return t[k] end
function rt.set(t, k, v) t[k] = v end
function rt.getpath(path)
	local t = _G
	for p in gmatch(path, '[^%.]+') do
		if t == nil then return nil end
		t = t[p]
	end
	return t
end
function rt.setpath(path, v)
	local t, last = _G, nil
	for p in gmatch(path, '[^%.]+') do
		if last ~= nil then t = t[last] end
		last = p
	end
	t[last] = v
end
return rt
";

		private static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();

		private KLua lua;
		private int runtimeRef;

		public LuaState()
		{
			this.lua = new KLua(true);
			lock (states)
			{
				states[this.lua.Handle] = this;
			}
			if (this.lua.LoadBuffer(Encoding.UTF8.GetBytes(Prelude), "slua_prelude") != KLuaStatus.OK)
			{
				throw new InvalidOperationException("Lua prelude: " + LuaObject.ToText(this.lua, -1));
			}
			LuaObject.PushRawFunction(this.lua, LuaObject.TakeErrorFunction);
			LuaObject.PushRawFunction(this.lua, LuaObject.CollectObjectFunction);
			LuaObject.PushRawFunction(this.lua, LuaObject.ObjectToStringFunction);
			LuaObject.PushRawFunction(this.lua, LuaObject.ReflectionIndexFunction);
			LuaObject.PushRawFunction(this.lua, LuaObject.ReflectionNewIndexFunction);
			if (this.lua.PCall(5, 1, 0) != KLuaStatus.OK)
			{
				throw new InvalidOperationException("Lua prelude: " + LuaObject.ToText(this.lua, -1));
			}
			this.runtimeRef = this.lua.Ref(KLuaRegistry.Index);
			LuaObject.BindCustomClasses(this);
		}

		/// <summary>The native state pointer, for the wrappers' reg(IntPtr l) functions.</summary>
		public IntPtr L
		{
			get { return this.lua.Handle; }
		}

		internal KLua Lua
		{
			get { return this.lua; }
		}

		/// <summary>Runs Lua source text. Returns null, the one result, or an object[] of several results.</summary>
		public object DoString(string _chunk, string _chunkName = "chunk")
		{
			return this.DoBuffer(Encoding.UTF8.GetBytes(_chunk), _chunkName);
		}

		/// <summary>Runs a chunk given as bytes (source text, UTF-8, with or without a byte-order mark, or precompiled Lua 5.4 code).</summary>
		public object DoBuffer(byte[] _bytes, string _name)
		{
			if (_bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF)
			{
				byte[] rest = new byte[_bytes.Length - 3];
				Array.Copy(_bytes, 3, rest, 0, rest.Length);
				_bytes = rest;
			}
			int top = this.lua.GetTop();
			this.PushRuntimeField("traceback");
			if (this.lua.LoadBuffer(_bytes, _name) != KLuaStatus.OK)
			{
				string message = LuaObject.ToText(this.lua, -1);
				this.lua.SetTop(top);
				throw new InvalidOperationException(message);
			}
			return this.CallOnStack(top, 0);
		}

		/// <summary>A global, by name or dotted path ("Saga.PacketConst"). Tables come back as LuaTable, functions as LuaFunction.</summary>
		public object this[string _path]
		{
			get
			{
				return this.CallRuntime("getpath", _path);
			}
			set
			{
				this.CallRuntime("setpath", _path, value);
			}
		}

		public LuaFunction GetFunction(string _path)
		{
			return this[_path] as LuaFunction;
		}

		public LuaTable GetTable(string _path)
		{
			return this[_path] as LuaTable;
		}

		public void Dispose()
		{
			if (this.lua == null)
			{
				return;
			}
			lock (states)
			{
				states.Remove(this.lua.Handle);
			}
			LuaFunction.Forget(this);
			this.lua.Close();
			this.lua = null;
		}

		/// <summary>The LuaState that owns a native state or thread pointer.</summary>
		internal static LuaState FromL(IntPtr _l)
		{
			IntPtr main = KLua.FromIntPtr(_l).MainThread.Handle;
			lock (states)
			{
				LuaState state;
				if (states.TryGetValue(main, out state))
				{
					return state;
				}
			}
			throw new InvalidOperationException("Lua state not created by SLua.LuaState");
		}

		/// <summary>Pushes rt[_field] of this state's runtime table onto the stack of _lua (this state or one of its threads).</summary>
		internal void PushRuntimeField(KLua _lua, string _field)
		{
			_lua.RawGetInteger(KLuaRegistry.Index, this.runtimeRef);
			LuaObject.PushText(_lua, _field);
			_lua.RawGet(-2);
			_lua.Remove(-2);
		}

		internal void PushRuntimeField(string _field)
		{
			this.PushRuntimeField(this.lua, _field);
		}

		/// <summary>Calls rt[_name](args...) in protected mode and returns its result (see CallOnStack).</summary>
		internal object CallRuntime(string _name, params object[] _args)
		{
			int top = this.lua.GetTop();
			this.PushRuntimeField("traceback");
			this.PushRuntimeField(_name);
			foreach (object arg in _args)
			{
				LuaObject.PushVar(this.lua, arg);
			}
			return this.CallOnStack(top, _args.Length);
		}

		/// <summary>
		/// Stack above _top: the traceback handler, a function and _nargs arguments. Calls the
		/// function, restores the stack to _top and returns null, the one result, or an object[].
		/// A Lua error becomes an InvalidOperationException carrying the Lua message and traceback.
		/// </summary>
		internal object CallOnStack(int _top, int _nargs)
		{
			if (this.lua.PCall(_nargs, -1, _top + 1) != KLuaStatus.OK)
			{
				string message = LuaObject.ToText(this.lua, -1);
				this.lua.SetTop(_top);
				throw new InvalidOperationException(message);
			}
			int count = this.lua.GetTop() - (_top + 1);
			object result = null;
			if (count == 1)
			{
				result = LuaObject.ToVar(this.lua, _top + 2);
			}
			else if (count > 1)
			{
				object[] results = new object[count];
				for (int i = 0; i < count; i++)
				{
					results[i] = LuaObject.ToVar(this.lua, _top + 2 + i);
				}
				result = results;
			}
			this.lua.SetTop(_top);
			return result;
		}
	}
}
