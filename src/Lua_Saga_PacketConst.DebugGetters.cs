public partial class Lua_Saga_PacketConst : SLua.LuaObject {
	/// <summary>
	/// The attribute lets the native Lua runtime call this static method through a LuaCSFunction
	/// delegate; every getter below follows the same try, push, return pattern.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_QUEST_MODIFY_PROGRESS(System.IntPtr l) {
		try {
			// Pushes the integer literal 100028 onto the Lua stack of state l; the following
			// getters push 100029 through 100034 in order.
			SLua.LuaObject.pushValue(l,100028);
			// The return value tells Lua how many results were pushed, here one.
			return 1;
		}
		catch(System.Exception e) {
			// Turns any managed exception into a Lua error carrying the exception text, so no
			// exception propagates out of this callback.
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			// Zero results are reported on the error path.
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_CHARACTER_GET_PARAMETERS(System.IntPtr l) {
		try {
			SLua.LuaObject.pushValue(l,100029);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_INBOX_SEND(System.IntPtr l) {
		try {
			SLua.LuaObject.pushValue(l,100030);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_EQUIPMENT_GET_PARAMETERS(System.IntPtr l) {
		try {
			SLua.LuaObject.pushValue(l,100031);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_TUTORIAL_CHARACTER_INIT(System.IntPtr l) {
		try {
			SLua.LuaObject.pushValue(l,100032);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_TUTORIAL_BLACKSMITH_INIT(System.IntPtr l) {
		try {
			SLua.LuaObject.pushValue(l,100033);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_PK_DEBUG_INBOX_SEND_ALL_ORB(System.IntPtr l) {
		try {
			SLua.LuaObject.pushValue(l,100034);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static public int get_IGNORE_DEPLICATE_CHECK_TYPES(System.IntPtr l) {
		try {
			// Unlike the getters above, this one reads a field of Saga.PacketConst on each call
			// instead of pushing a literal, and the pushValue overload used is picked by that
			// field's type.
			SLua.LuaObject.pushValue(l,Saga.PacketConst.IGNORE_DEPLICATE_CHECK_TYPES);
			return 1;
		}
		catch(System.Exception e) {
			LuaInterface.LuaDLL.luaL_error(l, e.ToString());
			return 0;
		}
	}
}
