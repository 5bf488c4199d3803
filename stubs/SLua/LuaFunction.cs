// Stand-in for SLua's LuaFunction: a C# handle on a Lua function (a reference in the Lua
// registry) that C# can call. The same Lua function read twice gives the same LuaFunction, so
// delegates made from it compare equal.
using System;
using System.Collections.Generic;
using KLua = KeraLua.Lua;
using KLuaRegistry = KeraLua.LuaRegistry;

namespace SLua
{
	public class LuaFunction : IDisposable
	{
		private static readonly Dictionary<(LuaState, IntPtr), WeakReference<LuaFunction>> known = new Dictionary<(LuaState, IntPtr), WeakReference<LuaFunction>>();

		private readonly LuaState state;
		private readonly IntPtr pointer;
		private int reference;

		private LuaFunction(LuaState _state, KLua _lua, int _index)
		{
			this.state = _state;
			this.pointer = _lua.ToPointer(_index);
			_lua.PushCopy(_index);
			this.reference = _lua.Ref(KLuaRegistry.Index);
		}

		internal static LuaFunction FromStack(LuaState _state, KLua _lua, int _index)
		{
			(LuaState, IntPtr) key = (_state, _lua.ToPointer(_index));
			lock (known)
			{
				WeakReference<LuaFunction> weak;
				LuaFunction function;
				if (known.TryGetValue(key, out weak) && weak.TryGetTarget(out function) && function.reference != 0)
				{
					return function;
				}
				function = new LuaFunction(_state, _lua, _index);
				known[key] = new WeakReference<LuaFunction>(function);
				return function;
			}
		}

		internal static void Forget(LuaState _state)
		{
			lock (known)
			{
				List<(LuaState, IntPtr)> keys = new List<(LuaState, IntPtr)>();
				foreach ((LuaState, IntPtr) key in known.Keys)
				{
					if (key.Item1 == _state)
					{
						keys.Add(key);
					}
				}
				foreach ((LuaState, IntPtr) key in keys)
				{
					known.Remove(key);
				}
			}
		}

		/// <summary>Calls the function. Returns null, the one result, or an object[] of several results; a Lua error throws InvalidOperationException.</summary>
		public object call(params object[] _args)
		{
			KLua lua = this.state.Lua;
			int top = lua.GetTop();
			this.state.PushRuntimeField("traceback");
			this.Push(lua);
			int count = _args == null ? 0 : _args.Length;
			for (int i = 0; i < count; i++)
			{
				LuaObject.PushVar(lua, _args[i]);
			}
			return this.state.CallOnStack(top, count);
		}

		internal void Push(KLua _lua)
		{
			if (this.reference == 0)
			{
				throw new ObjectDisposedException("LuaFunction");
			}
			_lua.RawGetInteger(KLuaRegistry.Index, this.reference);
		}

		public void Dispose()
		{
			lock (known)
			{
				known.Remove((this.state, this.pointer));
			}
			if (this.reference != 0 && this.state.Lua != null)
			{
				this.state.Lua.Unref(KLuaRegistry.Index, this.reference);
			}
			this.reference = 0;
		}
	}
}
