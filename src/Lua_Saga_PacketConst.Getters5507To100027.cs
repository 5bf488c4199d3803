/*
 * Exposes fixed integer packet codes to Lua: each static method is a Lua C function that pushes
 * one integer literal onto the stack of the state l and returns 1, the number of values it leaves
 * for the caller. The codes fall between 5507 and 5514, and then in blocks where a round base
 * (60000, 70000, 80000, 90000, 100000) is followed by codes counting up by one. No method reads
 * arguments or shares state, so calls can come in any order and any number of times. An exception
 * thrown while pushing becomes a Lua error carrying the exception text rather than escaping the
 * callback.
 */
using LuaInterface;
using SLua;
using System;

public partial class Lua_Saga_PacketConst : LuaObject
{
	/// <summary>
	/// Matches the Lua C function shape, where l is the lua_State pointer and the int return is the
	/// count of results. The attribute lets this static method be handed to native Lua as a
	/// callback when the runtime compiles ahead of time, which needs a static method of exactly
	/// this signature.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CONNECT_BATTLE_UI_GET_ROOM_LIST(IntPtr l)
	{
		// Holds the count of values returned to Lua. It is set in both branches so the single
		// return reports 1 after a push and 0 after an error.
		int result;
		try
		{
			// Puts 5507 on top of l's stack. No arguments are read, so any values Lua passed in
			// are ignored and left below the result.
			LuaObject.pushValue(l, 5507);
			// Exactly one value was pushed, so Lua takes the top stack slot as the result.
			result = 1;
		}
		catch (Exception e)
		{
			// Turns the managed exception into a Lua error whose message is the full exception
			// text, including the stack trace, so the failure surfaces on the Lua side.
			LuaDLL.luaL_error(l, e.ToString());
			// Zero reports that no result values were left on the stack.
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same shape as the 5507 getter; only the literal differs. A change to the push or error
	/// handling has to be repeated in every getter of the class to keep them consistent.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CONNECT_BATTLE_UI_GET_RECONNECT_INFO(IntPtr l)
	{
		int result;
		try
		{
			// 5508 is one above the 5507 code.
			LuaObject.pushValue(l, 5508);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CONNECT_BATTLE_UI_DIFFICULTY_LEVEL(IntPtr l)
	{
		int result;
		try
		{
			// 5511 does not follow 5508 by one, so a code cannot be derived from a getter's
			// position in this file and must be read from its literal.
			LuaObject.pushValue(l, 5511);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CONNECT_BATTLE_UI_DETAIL(IntPtr l)
	{
		int result;
		try
		{
			// 5512, one above 5511.
			LuaObject.pushValue(l, 5512);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CONNECT_BATTLE_UI_GET_JOINING_ROOM(IntPtr l)
	{
		int result;
		try
		{
			// 5513, one above 5512.
			LuaObject.pushValue(l, 5513);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CONNECT_BATTLE_UI_NOTIFICATION(IntPtr l)
	{
		int result;
		try
		{
			// 5514 is the highest code in this file below the 60000 block.
			LuaObject.pushValue(l, 5514);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Base of the 60000 block, whose two following codes are 60001 and 60002, that is base + 1 and
	/// base + 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_LOG(IntPtr l)
	{
		int result;
		try
		{
			// The round base value 60000 itself is pushed, not a sub-code.
			LuaObject.pushValue(l, 60000);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_LOG_QUEST_BATTLE(IntPtr l)
	{
		int result;
		try
		{
			// 60001 = 60000 + 1.
			LuaObject.pushValue(l, 60001);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_LOG_ARENA_BATTLE(IntPtr l)
	{
		int result;
		try
		{
			// 60002 = 60000 + 2, the last code in the 60000 block.
			LuaObject.pushValue(l, 60002);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Base of the longest block here: 70000, followed by thirty codes, 70001 through 70030, each
	/// one above the last.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN(IntPtr l)
	{
		int result;
		try
		{
			// The base 70000 itself.
			LuaObject.pushValue(l, 70000);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_GET_SERVER_STATUS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 1 from the 70000 base.
			LuaObject.pushValue(l, 70001);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_GET_SERVER_STATUS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 2; it sits directly after the PK_ADMIN_GET_SERVER_STATUS code at 70001.
			LuaObject.pushValue(l, 70002);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_RELOAD_ALL_MASTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 3 from 70000.
			LuaObject.pushValue(l, 70003);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_RELOAD_ALL_MASTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 4; it directly follows the 70003 code of PK_ADMIN_RELOAD_ALL_MASTER.
			LuaObject.pushValue(l, 70004);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_RELOAD_MASTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 5 from 70000.
			LuaObject.pushValue(l, 70005);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_RELOAD_MASTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 6, directly after 70005.
			LuaObject.pushValue(l, 70006);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_CHECK_AND_INIT_REDIS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 7 from 70000.
			LuaObject.pushValue(l, 70007);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_GET_MASTER_RECORD(IntPtr l)
	{
		int result;
		try
		{
			// Offset 8 from 70000.
			LuaObject.pushValue(l, 70008);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_GET_CONNECT_BATTLE_ROOM_INFOS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 9 from 70000.
			LuaObject.pushValue(l, 70009);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_GET_CONNECT_BATTLE_ROOM_INFOS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 10: 70000 + 10 = 70010, following the 70009 code.
			LuaObject.pushValue(l, 70010);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_GET_ON_MEMORY_MASTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 11 from 70000.
			LuaObject.pushValue(l, 70011);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_GET_ON_MEMORY_MASTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 12, one above the 70011 code.
			LuaObject.pushValue(l, 70012);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CHAT_REST_SEARCH_USER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 13. The PK_CHAT_REST names still draw their codes from the 70000 block, not
			// from a block of their own.
			LuaObject.pushValue(l, 70013);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CHAT_REST_UPDATE_USER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 14 from 70000.
			LuaObject.pushValue(l, 70014);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CHAT_REST_RETRIEVE_ROOMS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 15 from 70000.
			LuaObject.pushValue(l, 70015);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CHAT_REST_CREATE_WORLD_ROOMS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 16 from 70000.
			LuaObject.pushValue(l, 70016);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CHAT_REST_CREATE_ROOM(IntPtr l)
	{
		int result;
		try
		{
			// Offset 17 from 70000.
			LuaObject.pushValue(l, 70017);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CHAT_REST_DELETE_ROOM(IntPtr l)
	{
		int result;
		try
		{
			// Offset 18, the last of the PK_CHAT_REST codes in sequence.
			LuaObject.pushValue(l, 70018);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_CHANGE_SERVER_STATES(IntPtr l)
	{
		int result;
		try
		{
			// Offset 19 from 70000.
			LuaObject.pushValue(l, 70019);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_UPDATE_SERVER_STATUS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 20 from 70000.
			LuaObject.pushValue(l, 70020);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_GET_MAINTENANCE_INFO(IntPtr l)
	{
		int result;
		try
		{
			// Offset 21 from 70000.
			LuaObject.pushValue(l, 70021);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_UPDATE_MAINTENANCE_INFO(IntPtr l)
	{
		int result;
		try
		{
			// Offset 22, one above the 70021 code.
			LuaObject.pushValue(l, 70022);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_NOTICE_REDEPLOY(IntPtr l)
	{
		int result;
		try
		{
			// Offset 23 from 70000.
			LuaObject.pushValue(l, 70023);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_REDEPLOY(IntPtr l)
	{
		int result;
		try
		{
			// Offset 24, directly after 70023.
			LuaObject.pushValue(l, 70024);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_NOTICE_MAINTENANCE_DISCONNECT(IntPtr l)
	{
		int result;
		try
		{
			// Offset 25 from 70000.
			LuaObject.pushValue(l, 70025);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_MAINTENANCE_DISCONNECT(IntPtr l)
	{
		int result;
		try
		{
			// Offset 26, directly after 70025.
			LuaObject.pushValue(l, 70026);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_GET_CHARACTER_PARAMETERS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 27 from 70000.
			LuaObject.pushValue(l, 70027);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_ADMIN_NOTIFY_PRE_MAINTENANCE(IntPtr l)
	{
		int result;
		try
		{
			// Offset 28 from 70000.
			LuaObject.pushValue(l, 70028);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_ADMIN_NOTIFY_PRE_MAINTENANCE(IntPtr l)
	{
		int result;
		try
		{
			// Offset 29, directly after 70028.
			LuaObject.pushValue(l, 70029);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_SYSTEM_NOTIFY_SESSION_EXPIRED(IntPtr l)
	{
		int result;
		try
		{
			// Offset 30: 70000 + 30 = 70030, the highest code in the 70000 block.
			LuaObject.pushValue(l, 70030);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Base of the 80000 block; three codes follow, 80001 through 80003.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_BATCH(IntPtr l)
	{
		int result;
		try
		{
			// The base 80000 itself.
			LuaObject.pushValue(l, 80000);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_BATCH_LIST(IntPtr l)
	{
		int result;
		try
		{
			// Offset 1 from 80000.
			LuaObject.pushValue(l, 80001);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_BATCH_CONTROLL(IntPtr l)
	{
		int result;
		try
		{
			// Offset 2 from 80000. The getter name is used as it stands, since Lua-side code
			// refers to the value by that name.
			LuaObject.pushValue(l, 80002);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_BATCH_ADD(IntPtr l)
	{
		int result;
		try
		{
			// Offset 3, the last code in the 80000 block.
			LuaObject.pushValue(l, 80003);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Base of the 90000 block, followed by 90001 and 90002.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CLIENT(IntPtr l)
	{
		int result;
		try
		{
			// The base 90000 itself.
			LuaObject.pushValue(l, 90000);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CLIENT_CONNECT_SERVER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 1 from 90000.
			LuaObject.pushValue(l, 90001);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_CLIENT_DISCONNECT_SERVER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 2, the last code in the 90000 block.
			LuaObject.pushValue(l, 90002);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Base of the 100000 block, the largest values in this file, running up to 100027. They still
	/// fit easily in an int, so the push stays exact.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG(IntPtr l)
	{
		int result;
		try
		{
			// The base 100000 itself.
			LuaObject.pushValue(l, 100000);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_ICON(IntPtr l)
	{
		int result;
		try
		{
			// Offset 1 from 100000.
			LuaObject.pushValue(l, 100001);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_ICON_FRAME(IntPtr l)
	{
		int result;
		try
		{
			// Offset 2 from 100000.
			LuaObject.pushValue(l, 100002);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_LEVEL(IntPtr l)
	{
		int result;
		try
		{
			// Offset 3 from 100000.
			LuaObject.pushValue(l, 100003);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_EXP(IntPtr l)
	{
		int result;
		try
		{
			// Offset 4 from 100000.
			LuaObject.pushValue(l, 100004);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_RECOVER_STAMINA(IntPtr l)
	{
		int result;
		try
		{
			// Offset 5 from 100000.
			LuaObject.pushValue(l, 100005);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_USE_UP_STAMINA(IntPtr l)
	{
		int result;
		try
		{
			// Offset 6 from 100000.
			LuaObject.pushValue(l, 100006);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_MANA(IntPtr l)
	{
		int result;
		try
		{
			// Offset 7 from 100000.
			LuaObject.pushValue(l, 100007);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_GEM_FREE(IntPtr l)
	{
		int result;
		try
		{
			// Offset 8 from 100000.
			LuaObject.pushValue(l, 100008);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_GEM_PAID(IntPtr l)
	{
		int result;
		try
		{
			// Offset 9, one above the 100008 code.
			LuaObject.pushValue(l, 100009);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_PLAYER_MODIFY_EXTEND_EQUIPMENT_MAX(IntPtr l)
	{
		int result;
		try
		{
			// Offset 10 from 100000.
			LuaObject.pushValue(l, 100010);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_ADD_CHARACTER(IntPtr l)
	{
		int result;
		try
		{
			// Offset 11 from 100000.
			LuaObject.pushValue(l, 100011);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_ADD_ALL_CHARACTERS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 12 from 100000.
			LuaObject.pushValue(l, 100012);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_MODIFY_LEVEL(IntPtr l)
	{
		int result;
		try
		{
			// Offset 13 from 100000.
			LuaObject.pushValue(l, 100013);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_MODIFY_EXP(IntPtr l)
	{
		int result;
		try
		{
			// Offset 14 from 100000.
			LuaObject.pushValue(l, 100014);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_MODIFY_GRADE(IntPtr l)
	{
		int result;
		try
		{
			// Offset 15 from 100000.
			LuaObject.pushValue(l, 100015);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_MODIFY_STAR(IntPtr l)
	{
		int result;
		try
		{
			// Offset 16 from 100000.
			LuaObject.pushValue(l, 100016);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_SET_FULL_PARAMETERS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 17 from 100000.
			LuaObject.pushValue(l, 100017);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_CHARACTER_RESET_PARAMETERS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 18 from 100000.
			LuaObject.pushValue(l, 100018);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_ADD_EQUIPMENT(IntPtr l)
	{
		int result;
		try
		{
			// Offset 19 from 100000.
			LuaObject.pushValue(l, 100019);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_ADD_ALL_EQUIPMENTS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 20 from 100000.
			LuaObject.pushValue(l, 100020);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_MODIFY_LEVEL(IntPtr l)
	{
		int result;
		try
		{
			// Offset 21 from 100000.
			LuaObject.pushValue(l, 100021);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_MODIFY_EXP(IntPtr l)
	{
		int result;
		try
		{
			// Offset 22 from 100000.
			LuaObject.pushValue(l, 100022);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_MODIFY_STAR(IntPtr l)
	{
		int result;
		try
		{
			// Offset 23 from 100000.
			LuaObject.pushValue(l, 100023);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_MODIFY_SKILL_LEVEL(IntPtr l)
	{
		int result;
		try
		{
			// Offset 24 from 100000.
			LuaObject.pushValue(l, 100024);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_SET_FULL_PARAMETERS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 25 from 100000.
			LuaObject.pushValue(l, 100025);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_EQUIPMENT_RESET_PARAMETERS(IntPtr l)
	{
		int result;
		try
		{
			// Offset 26 from 100000.
			LuaObject.pushValue(l, 100026);
			result = 1;
		}
		catch (Exception e)
		{
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Last getter in this file. Like the rest, it takes no input and leaves exactly one integer on
	/// success.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static int get_PK_DEBUG_INBOX_REMOVE_ALL(IntPtr l)
	{
		int result;
		try
		{
			// Offset 27: 100000 + 27 = 100027, the largest code pushed anywhere in this file.
			LuaObject.pushValue(l, 100027);
			result = 1;
		}
		catch (Exception e)
		{
			// Same conversion as every other getter: the exception text becomes the Lua error
			// message.
			LuaDLL.luaL_error(l, e.ToString());
			result = 0;
		}
		// Returns 1 after the push or 0 after an error, the count Lua uses to pop results off the
		// stack.
		return result;
	}
}
