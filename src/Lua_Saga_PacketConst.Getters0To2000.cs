/*
 * Each static getter, called from Lua with the state pointer l, pushes one fixed integer packet id
 * and returns 1, the count of results Lua should read. The ids fall in blocks of one hundred: a
 * bare category getter pushes the round number (0, 100, 200 up to 2000), and the named packets of
 * that category count up from it, so 1805 is arena base 1800 plus 5. No getter reads arguments or
 * shared state, so they may be called in any order and any number of times. If pushing throws, the
 * catch raises the exception text as a Lua error.
 */
using System;
using SLua;
using LuaInterface;
/// <summary>
/// The getters of the packet constants that reg() registers and the other parts do not hold: the
/// ids below 2000 and the bare category names. Each pushes the same number as Saga.PacketConst.
/// </summary>
public partial class Lua_Saga_PacketConst : LuaObject {
	/// <summary>
	/// Pushes 0, the base of the general block; its members below are 0 plus 1 through 9.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL(IntPtr l) {
		try {
			// The value is a literal rather than a read of Saga.PacketConst, so changing a
			// constant there needs the same change here.
			pushValue(l,0);
			// Returning 1 tells Lua that one result sits on top of the stack.
			return 1;
		}
		catch(Exception e) {
			// luaL_error raises a Lua error in the calling script carrying the whole exception
			// text, stack trace included.
			LuaDLL.luaL_error(l,e.ToString());
			// Zero results are reported if control ever comes back here.
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1, general base 0 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_ERROR_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,1);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 2, general base 0 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_ECHO(IntPtr l) {
		try {
			pushValue(l,2);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 3, one above ECHO's 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_HEART_BEAT(IntPtr l) {
		try {
			pushValue(l,3);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 4, general base 0 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_CHECK_VERSION(IntPtr l) {
		try {
			pushValue(l,4);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 5, general base 0 plus 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_LINK_SESSION(IntPtr l) {
		try {
			pushValue(l,5);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 6, one below DISCONNECT_NOTIFICATION's 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_MAINTENANCE_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,6);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 7, general base 0 plus 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_DISCONNECT_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,7);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 8, one above DISCONNECT_NOTIFICATION and one below GET_SERVER_TIME.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_PRE_MAINTENANCE_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,8);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 9, the highest general id here; 10 through 99 have no getter in this class.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GENERAL_GET_SERVER_TIME(IntPtr l) {
		try {
			pushValue(l,9);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 100, the auth base; auth members run 101 to 105.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_AUTH(IntPtr l) {
		try {
			pushValue(l,100);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 101, auth base 100 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_AUTH_HELLO(IntPtr l) {
		try {
			pushValue(l,101);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 102, auth base 100 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_AUTH_KEY_EXCHANGE(IntPtr l) {
		try {
			pushValue(l,102);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 103, auth base 100 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_AUTH_INFORMATION(IntPtr l) {
		try {
			pushValue(l,103);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 104, one below AUTH_VERSION_CHECK.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_AUTH_REAUTH(IntPtr l) {
		try {
			pushValue(l,104);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 105, the highest auth id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_AUTH_VERSION_CHECK(IntPtr l) {
		try {
			pushValue(l,105);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 200, the player base; player members run 201 to 214.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER(IntPtr l) {
		try {
			pushValue(l,200);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 201, player base 200 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_INFO(IntPtr l) {
		try {
			pushValue(l,201);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 202, player base 200 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_CHANGE_NAME(IntPtr l) {
		try {
			pushValue(l,202);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 203, between CHANGE_NAME's 202 and CHANGE_ICON's 204.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_CHANGE_COMMENT(IntPtr l) {
		try {
			pushValue(l,203);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 204, player base 200 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_CHANGE_ICON(IntPtr l) {
		try {
			pushValue(l,204);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 205, one above CHANGE_ICON's 204.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_CHANGE_ICON_FRAME(IntPtr l) {
		try {
			pushValue(l,205);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 206, player base 200 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_CHECK_UNLOCK_FEATURE(IntPtr l) {
		try {
			pushValue(l,206);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 207, one above CHECK_UNLOCK_FEATURE's 206.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_CHECK_UNLOCK_FEATURE_ALL(IntPtr l) {
		try {
			pushValue(l,207);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 208, player base 200 plus 8.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_OTHER_INFO(IntPtr l) {
		try {
			pushValue(l,208);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 209, player base 200 plus 9.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_RECOVERY_STAMINA(IntPtr l) {
		try {
			pushValue(l,209);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 210, one above RECOVERY_STAMINA's 209.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_RECOVERY_STAMINA_INFO(IntPtr l) {
		try {
			pushValue(l,210);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 211, player base 200 plus 11.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_GET_INFO_LATEST_TIME(IntPtr l) {
		try {
			pushValue(l,211);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 212, one above GET_INFO_LATEST_TIME's 211.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_SET_INFO_LATEST_TIME(IntPtr l) {
		try {
			pushValue(l,212);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 213, player base 200 plus 13.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_GET_RANDOM_NAME(IntPtr l) {
		try {
			pushValue(l,213);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 214, the highest player id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PLAYER_PROFILE(IntPtr l) {
		try {
			pushValue(l,214);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 300, the character base; character members run 301 to 312.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER(IntPtr l) {
		try {
			pushValue(l,300);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 301, character base 300 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_GET_LIST(IntPtr l) {
		try {
			pushValue(l,301);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 302, character base 300 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_EQUIP(IntPtr l) {
		try {
			pushValue(l,302);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 303, character base 300 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_GRADE_UP(IntPtr l) {
		try {
			pushValue(l,303);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 304, character base 300 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_EVOLUTION(IntPtr l) {
		try {
			pushValue(l,304);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 305, character base 300 plus 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_GET_COMBINE_ITEMS(IntPtr l) {
		try {
			pushValue(l,305);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 306, character base 300 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_SET_ORB(IntPtr l) {
		try {
			pushValue(l,306);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 307, five above CHARACTER_EQUIP's 302.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_UNEQUIP(IntPtr l) {
		try {
			pushValue(l,307);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 308, character base 300 plus 8.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_EQUIPMENT_SORT_REPLACE(IntPtr l) {
		try {
			pushValue(l,308);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 309, one above EQUIPMENT_SORT_REPLACE's 308.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_EQUIPMENT_REPLACE(IntPtr l) {
		try {
			pushValue(l,309);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 310, character base 300 plus 10.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_ENHANCE(IntPtr l) {
		try {
			pushValue(l,310);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 311, character base 300 plus 11.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_RELEASE(IntPtr l) {
		try {
			pushValue(l,311);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 312, the highest character id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_ENEMY_INFO(IntPtr l) {
		try {
			pushValue(l,312);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 400, the party base; its only members are 401 and 402.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PARTY(IntPtr l) {
		try {
			pushValue(l,400);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 401, party base 400 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PARTY_SAVE(IntPtr l) {
		try {
			pushValue(l,401);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 402, the highest party id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PARTY_GET(IntPtr l) {
		try {
			pushValue(l,402);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 500, the item base; item members run 501 to 506.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM(IntPtr l) {
		try {
			pushValue(l,500);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 501, item base 500 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM_LIST(IntPtr l) {
		try {
			pushValue(l,501);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 502, item base 500 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM_COMBINE(IntPtr l) {
		try {
			pushValue(l,502);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 503, item base 500 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM_SELL(IntPtr l) {
		try {
			pushValue(l,503);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 504, item base 500 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM_LIST_BY_IDS(IntPtr l) {
		try {
			pushValue(l,504);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 505, two above ITEM_SELL's 503.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM_SELL_BY_IDS(IntPtr l) {
		try {
			pushValue(l,505);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 506, the highest item id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ITEM_GET_ORB_MASTERS(IntPtr l) {
		try {
			pushValue(l,506);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 600, the quest base; quest members run 601 to 608.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST(IntPtr l) {
		try {
			pushValue(l,600);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 601, quest base 600 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_MAP_INFO(IntPtr l) {
		try {
			pushValue(l,601);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 602, quest base 600 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_DETAIL_INFO(IntPtr l) {
		try {
			pushValue(l,602);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 603, quest base 600 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_START(IntPtr l) {
		try {
			pushValue(l,603);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 604, one above QUEST_START's 603.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_END(IntPtr l) {
		try {
			pushValue(l,604);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 605, quest base 600 plus 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_RAID(IntPtr l) {
		try {
			pushValue(l,605);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 606, quest base 600 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_RESET_PLAY_COUNT(IntPtr l) {
		try {
			pushValue(l,606);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 607, quest base 600 plus 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_GET_STAR_REWARD(IntPtr l) {
		try {
			pushValue(l,607);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 608, the highest quest id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_QUEST_STORY_END(IntPtr l) {
		try {
			pushValue(l,608);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 700, the gacha base; gacha members run 701 to 703.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GACHA(IntPtr l) {
		try {
			pushValue(l,700);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 701, gacha base 700 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GACHA_INFO(IntPtr l) {
		try {
			pushValue(l,701);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 702, one above GACHA_INFO's 701.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GACHA_INFO_LIST(IntPtr l) {
		try {
			pushValue(l,702);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 703, the highest gacha id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GACHA_PLAY(IntPtr l) {
		try {
			pushValue(l,703);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 800, the shop base; shop members run 801 to 804.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_SHOP(IntPtr l) {
		try {
			pushValue(l,800);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 801, shop base 800 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_SHOP_INFO_TAB(IntPtr l) {
		try {
			pushValue(l,801);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 802, shop base 800 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_SHOP_INFO(IntPtr l) {
		try {
			pushValue(l,802);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 803, shop base 800 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_SHOP_RESET(IntPtr l) {
		try {
			pushValue(l,803);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 804, the highest shop id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_SHOP_BUY(IntPtr l) {
		try {
			pushValue(l,804);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 900, the token base; its members are 901 and 902.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_TOKEN(IntPtr l) {
		try {
			pushValue(l,900);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 901, token base 900 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_TOKEN_GET_TOKEN(IntPtr l) {
		try {
			pushValue(l,901);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 902, one above GET_TOKEN's 901.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_TOKEN_GET_TOKENS(IntPtr l) {
		try {
			pushValue(l,902);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1000, the purchase base and the first four-digit id; purchase members run 1001 to
	/// 1004.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PURCHASE(IntPtr l) {
		try {
			pushValue(l,1000);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1001, purchase base 1000 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PURCHASE_PRODUCT_LIST(IntPtr l) {
		try {
			pushValue(l,1001);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1002, purchase base 1000 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PURCHASE_START(IntPtr l) {
		try {
			pushValue(l,1002);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1003, one above PURCHASE_START's 1002.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PURCHASE_VALIDATE(IntPtr l) {
		try {
			pushValue(l,1003);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1004, the highest purchase id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_PURCHASE_DEBUG(IntPtr l) {
		try {
			pushValue(l,1004);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1100, the crusade base; crusade members run 1101 to 1105.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CRUSADE(IntPtr l) {
		try {
			pushValue(l,1100);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1101, crusade base 1100 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CRUSADE_PROGRESS_ALL(IntPtr l) {
		try {
			pushValue(l,1101);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1102, crusade base 1100 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CRUSADE_OPEN_TREASURE(IntPtr l) {
		try {
			pushValue(l,1102);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1103, crusade base 1100 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CRUSADE_START(IntPtr l) {
		try {
			pushValue(l,1103);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1104, one above CRUSADE_START's 1103.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CRUSADE_END(IntPtr l) {
		try {
			pushValue(l,1104);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1105, the highest crusade id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CRUSADE_RESET(IntPtr l) {
		try {
			pushValue(l,1105);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1200, the friend base; friend members run 1201 to 1208.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND(IntPtr l) {
		try {
			pushValue(l,1200);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1201, friend base 1200 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_FOLLOW_LIST(IntPtr l) {
		try {
			pushValue(l,1201);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1202, one above FOLLOW_LIST's 1201.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_FOLLOWER_LIST(IntPtr l) {
		try {
			pushValue(l,1202);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1203, friend base 1200 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_BLOCK_LIST(IntPtr l) {
		try {
			pushValue(l,1203);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1204, friend base 1200 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_SEARCH_LIST(IntPtr l) {
		try {
			pushValue(l,1204);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1205, one above SEARCH_LIST's 1204.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_SEARCH(IntPtr l) {
		try {
			pushValue(l,1205);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1206, friend base 1200 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_FOLLOW(IntPtr l) {
		try {
			pushValue(l,1206);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1207, friend base 1200 plus 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_BLOCK(IntPtr l) {
		try {
			pushValue(l,1207);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1208, the highest friend id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_FRIEND_GET_FOLLOW_COUNT(IntPtr l) {
		try {
			pushValue(l,1208);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1300, the rental base; rental members run 1301 to 1307.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL(IntPtr l) {
		try {
			pushValue(l,1300);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1301, rental base 1300 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_SET(IntPtr l) {
		try {
			pushValue(l,1301);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1302, one above RENTAL_SET's 1301.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_UNSET(IntPtr l) {
		try {
			pushValue(l,1302);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1303, rental base 1300 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_SETTING_CHARACTERS(IntPtr l) {
		try {
			pushValue(l,1303);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1304, rental base 1300 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_AVAILABLE_CHARACTERS(IntPtr l) {
		try {
			pushValue(l,1304);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1305, rental base 1300 plus 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_COMMIT_RENT(IntPtr l) {
		try {
			pushValue(l,1305);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1306, rental base 1300 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_GET_REWARD(IntPtr l) {
		try {
			pushValue(l,1306);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1307, the highest rental id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RENTAL_GET_REWARD_NOTICE(IntPtr l) {
		try {
			pushValue(l,1307);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1400, the login bonus base; its members are 1401 and 1402.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_LOGIN_BONUS(IntPtr l) {
		try {
			pushValue(l,1400);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1401, login bonus base 1400 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_LOGIN_BONUS_GET_BONUS(IntPtr l) {
		try {
			pushValue(l,1401);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1402, inside the login bonus block although the name lacks the LOGIN_ prefix.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_BONUS_PLAY_TIME_RECORDING(IntPtr l) {
		try {
			pushValue(l,1402);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1500, the inbox base; inbox members run 1501 to 1503.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_INBOX(IntPtr l) {
		try {
			pushValue(l,1500);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1501, inbox base 1500 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_INBOX_LIST(IntPtr l) {
		try {
			pushValue(l,1501);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1502, inbox base 1500 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_INBOX_GET(IntPtr l) {
		try {
			pushValue(l,1502);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1503, the highest inbox id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_INBOX_GET_ALL(IntPtr l) {
		try {
			pushValue(l,1503);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1600, the chat base; chat members run 1601 to 1603.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHAT(IntPtr l) {
		try {
			pushValue(l,1600);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1601, chat base 1600 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHAT_INFO(IntPtr l) {
		try {
			pushValue(l,1601);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1602, chat base 1600 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHAT_CHANGE_WORLD_CHANNEL(IntPtr l) {
		try {
			pushValue(l,1602);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1603, the highest chat id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHAT_ROOM_INFO(IntPtr l) {
		try {
			pushValue(l,1603);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1700, the equipment base; equipment members run 1701 to 1711, so a block may hold
	/// more than ten ids.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT(IntPtr l) {
		try {
			pushValue(l,1700);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1701, equipment base 1700 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_GET_ONE(IntPtr l) {
		try {
			pushValue(l,1701);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1702, one above GET_ONE's 1701.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_GET_ALL(IntPtr l) {
		try {
			pushValue(l,1702);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1703, equipment base 1700 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_ENHANCEMENT(IntPtr l) {
		try {
			pushValue(l,1703);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1704, equipment base 1700 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_EVOLUTION(IntPtr l) {
		try {
			pushValue(l,1704);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1705, two above ENHANCEMENT's 1703.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_ENHANCEMENT_INFO(IntPtr l) {
		try {
			pushValue(l,1705);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1706, equipment base 1700 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_SELL(IntPtr l) {
		try {
			pushValue(l,1706);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1707, equipment base 1700 plus 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_SET_FAVORITE(IntPtr l) {
		try {
			pushValue(l,1707);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1708, four above EVOLUTION's 1704.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_EVOLUTION_INFO(IntPtr l) {
		try {
			pushValue(l,1708);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1709, equipment base 1700 plus 9.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_CAPACITY_EXTEND_INFO(IntPtr l) {
		try {
			pushValue(l,1709);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1710, one above CAPACITY_EXTEND_INFO's 1709.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_CAPACITY_EXTEND(IntPtr l) {
		try {
			pushValue(l,1710);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1711, the highest equipment id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EQUIPMENT_MASTER(IntPtr l) {
		try {
			pushValue(l,1711);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1800, the arena base; arena members run 1801 to 1813.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA(IntPtr l) {
		try {
			pushValue(l,1800);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1801, arena base 1800 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_INFO(IntPtr l) {
		try {
			pushValue(l,1801);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1802, arena base 1800 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_BATTLE_START_CHECK(IntPtr l) {
		try {
			pushValue(l,1802);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1803, one above BATTLE_START_CHECK's 1802.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_BATTLE_START(IntPtr l) {
		try {
			pushValue(l,1803);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1804, one above BATTLE_START's 1803.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_BATTLE_END(IntPtr l) {
		try {
			pushValue(l,1804);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1805, arena base 1800 plus 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_RESET_RIVAL(IntPtr l) {
		try {
			pushValue(l,1805);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1806, arena base 1800 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_RESET_COOLDOWN_TIME(IntPtr l) {
		try {
			pushValue(l,1806);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1807, arena base 1800 plus 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_REWARD(IntPtr l) {
		try {
			pushValue(l,1807);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1808, arena base 1800 plus 8.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_HISTORY_LIST(IntPtr l) {
		try {
			pushValue(l,1808);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1809, one above GET_HISTORY_LIST's 1808.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_REPLAY_DATA(IntPtr l) {
		try {
			pushValue(l,1809);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1810, arena base 1800 plus 10.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_CHANGE_ARENA_GROUP(IntPtr l) {
		try {
			pushValue(l,1810);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1811, four above GET_REWARD's 1807.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_REWARD_NOTICE(IntPtr l) {
		try {
			pushValue(l,1811);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1812, four above GET_HISTORY_LIST's 1808.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_HISTORY_PARTY_DETAILS(IntPtr l) {
		try {
			pushValue(l,1812);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1813, the highest arena id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ARENA_GET_DAILY_RANKING_REWARD(IntPtr l) {
		try {
			pushValue(l,1813);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1900, the guild base; guild members run 1901 to 1917.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD(IntPtr l) {
		try {
			pushValue(l,1900);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1901, guild base 1900 plus 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_HOME(IntPtr l) {
		try {
			pushValue(l,1901);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1902, guild base 1900 plus 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_SEARCH(IntPtr l) {
		try {
			pushValue(l,1902);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1903, guild base 1900 plus 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_RECOMMAND(IntPtr l) {
		try {
			pushValue(l,1903);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1904, guild base 1900 plus 4.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_CREATE(IntPtr l) {
		try {
			pushValue(l,1904);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1905, guild base 1900 plus 5.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_DETAIL(IntPtr l) {
		try {
			pushValue(l,1905);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1906, guild base 1900 plus 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_UPDATE(IntPtr l) {
		try {
			pushValue(l,1906);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1907, guild base 1900 plus 7.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_ENROLL(IntPtr l) {
		try {
			pushValue(l,1907);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1908, one above GUILD_ENROLL's 1907.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_ENROLL_LIST(IntPtr l) {
		try {
			pushValue(l,1908);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1909, two above GUILD_ENROLL's 1907.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_APRROVE_ENROLL(IntPtr l) {
		try {
			pushValue(l,1909);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1910, guild base 1900 plus 10.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_LEFT(IntPtr l) {
		try {
			pushValue(l,1910);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1911, guild base 1900 plus 11.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_CHANGE_MASTER(IntPtr l) {
		try {
			pushValue(l,1911);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1912, one above CHANGE_MASTER's 1911.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_GIVE_ROLE(IntPtr l) {
		try {
			pushValue(l,1912);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1913, guild base 1900 plus 13.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_CHEER(IntPtr l) {
		try {
			pushValue(l,1913);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1914, guild base 1900 plus 14.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_GET_REF_BOOK(IntPtr l) {
		try {
			pushValue(l,1914);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1915, eight above GUILD_ENROLL's 1907.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_CANCEL_ENROLL(IntPtr l) {
		try {
			pushValue(l,1915);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1916, guild base 1900 plus 16.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_BREAK_UP(IntPtr l) {
		try {
			pushValue(l,1916);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 1917, the highest guild id here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_GUILD_ENROLL_GUILDS(IntPtr l) {
		try {
			pushValue(l,1917);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	/// <summary>
	/// Pushes 2000, the ranking base and the largest value in this class; no ranking member getter
	/// is defined here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING(IntPtr l) {
		try {
			pushValue(l,2000);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
}
