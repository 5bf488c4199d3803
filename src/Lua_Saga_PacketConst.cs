/*
 * Exposes a fixed set of integer packet codes to Lua scripts, with one static getter per code.
 * Each getter is a native-callable Lua C function: it pushes its literal integer onto the stack of
 * Lua state l and returns 1, so Lua receives exactly one value. The getters share no state, read
 * no arguments and need no call order, so calling one any number of times yields the same number.
 * The codes sit in blocks that start at a round base and count upward. For example,
 * get_PK_ATEAM_ID pushes 2100 and the four entries after it push 2101 to 2104. Every block except
 * the ranking block (2001 to 2006) uses its base as an entry of its own. If an exception escapes a
 * getter, it is turned into a Lua error instead of a result.
 */
using System;
using SLua;
using LuaInterface;
public partial class Lua_Saga_PacketConst : LuaObject {
	/// <summary>
	/// MonoPInvokeCallback marks the static method as a target that native Lua code may call back
	/// through a LuaCSFunction delegate. Ahead-of-time compiled runtimes need this mark for reverse
	/// P/Invoke, so removing it can break the callback on those platforms even if it still works
	/// under a JIT.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING_GET_ARENA(IntPtr l) {
		try {
			// The literal is the entire result. Editing it here changes what every Lua caller
			// receives, and nothing else in this class has to be kept in step with it.
			pushValue(l,2001);
			// Returning 1 tells Lua that the topmost stack slot is the single result, so a Lua
			// call of this getter evaluates to 2001.
			return 1;
		}
		catch(Exception e) {
			// luaL_error raises a Lua error whose message is the full exception text, including
			// its stack trace. A Lua caller guarding the call with pcall receives that string
			// instead of a number.
			LuaDLL.luaL_error(l,e.ToString());
			// Zero results: nothing was pushed, so if control comes back here Lua sees no return
			// value from the getter.
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING_GET_TOTAL_POWER(IntPtr l) {
		try {
			// Ranking codes are consecutive. 2001 is followed by 2002, and the block runs up to
			// 2006 in get_PK_RANKING_GET_GUILD_BATTLLE, with no getter pushing 2000.
			pushValue(l,2002);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING_GET_GUILD(IntPtr l) {
		try {
			pushValue(l,2003);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING_GET_ROOKIE_POWER(IntPtr l) {
		try {
			pushValue(l,2004);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING_GET_GRAND_ARENA(IntPtr l) {
		try {
			// 2005 is the fifth ranking code. Adding a sixth ranking-style entry after it would
			// collide with 2006, which is already pushed two getters below.
			pushValue(l,2005);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_RANKING_GET_GUILD_BATTLLE(IntPtr l) {
		try {
			pushValue(l,2006);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ATEAM_ID(IntPtr l) {
		try {
			// Start of the 2100 block. The base 2100 is itself returned here, and the related
			// entries take 2101 through 2104.
			pushValue(l,2100);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ATEAM_ID_REGIST_ACCESS_TOKEN(IntPtr l) {
		try {
			pushValue(l,2101);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ATEAM_ID_CONFIRM_ACCESS_TOKEN(IntPtr l) {
		try {
			pushValue(l,2102);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ATEAM_ID_REGIST_USER(IntPtr l) {
		try {
			// 2103 sits between the access-token codes (2101, 2102) and the sync code (2104). Each
			// value is distinct, so Lua code can compare a received code against this getter's
			// result with plain equality.
			pushValue(l,2103);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ATEAM_ID_SYNC_USER(IntPtr l) {
		try {
			pushValue(l,2104);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT(IntPtr l) {
		try {
			// Start of the 2200 block, which holds three values: 2200, 2201 and 2202.
			pushValue(l,2200);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT_TOP(IntPtr l) {
		try {
			pushValue(l,2201);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT_CHARA_QUEST(IntPtr l) {
		try {
			// This name shares words with get_PK_CHARACTER_QUEST (2500) and get_PK_EVENT_QUEST
			// (2800), yet it pushes 2202 from the 2200 block. A getter's number comes only from
			// its own literal, never from its name.
			pushValue(l,2202);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_TUTORIAL(IntPtr l) {
		try {
			// Start of the 2300 block. The progress getter and setter codes follow as 2301 and
			// 2302.
			pushValue(l,2300);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_TUTORIAL_GET_PROGRESS(IntPtr l) {
		try {
			pushValue(l,2301);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_TUTORIAL_SET_PROGRESS(IntPtr l) {
		try {
			pushValue(l,2302);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_BANNER(IntPtr l) {
		try {
			// Start of the 2400 block, which has a single entry after its base, 2401.
			pushValue(l,2400);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_BANNER_TOP(IntPtr l) {
		try {
			pushValue(l,2401);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_QUEST(IntPtr l) {
		try {
			// Start of the 2500 block, with five values from 2500 to 2504.
			pushValue(l,2500);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_QUEST_INFO(IntPtr l) {
		try {
			pushValue(l,2501);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_QUEST_MAP_INFO(IntPtr l) {
		try {
			pushValue(l,2502);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_QUEST_GET_STAR_REWARD(IntPtr l) {
		try {
			pushValue(l,2503);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CHARACTER_QUEST_START(IntPtr l) {
		try {
			pushValue(l,2504);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ACHIEVEMENT(IntPtr l) {
		try {
			// Start of the 2600 block, the largest of the 2000-range blocks, with six values from
			// 2600 to 2605.
			pushValue(l,2600);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ACHIEVEMENT_LIST(IntPtr l) {
		try {
			pushValue(l,2601);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ACHIEVEMENT_CLEAR_IDS(IntPtr l) {
		try {
			pushValue(l,2602);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ACHIEVEMENT_REWARD_GET(IntPtr l) {
		try {
			pushValue(l,2603);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ACHIEVEMENT_CLEAR_IDS_NOTIFICATION(IntPtr l) {
		try {
			// 2604 follows 2603 directly, even though the name makes it read like a variant of
			// get_PK_ACHIEVEMENT_CLEAR_IDS at 2602. Codes within a block follow declaration order
			// here, not grouping by name.
			pushValue(l,2604);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_ACHIEVEMENT_LIMIT_TIME_LOGIN_BONUS(IntPtr l) {
		try {
			pushValue(l,2605);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_DELIVERY(IntPtr l) {
		try {
			// Start of the 2700 block, which holds only 2700 and 2701.
			pushValue(l,2700);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_DELIVERY_RECEIVE(IntPtr l) {
		try {
			pushValue(l,2701);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT_QUEST(IntPtr l) {
		try {
			// Start of the 2800 block, with four values up to 2803, the highest code below the
			// 5000 range.
			pushValue(l,2800);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT_QUEST_DIFFICULTY_LEVEL(IntPtr l) {
		try {
			pushValue(l,2801);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT_QUEST_DETAIL_INFO(IntPtr l) {
		try {
			pushValue(l,2802);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_EVENT_QUEST_START(IntPtr l) {
		try {
			pushValue(l,2803);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE(IntPtr l) {
		try {
			// Start of the 5000 block. This file pushes nothing between 2803 and 5000, and this
			// block holds the largest group of getters.
			pushValue(l,5000);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_DISTRIBUTE_SERVER(IntPtr l) {
		try {
			// The 5000-block codes run without gaps from 5000 to 5023, one per getter in
			// declaration order.
			pushValue(l,5001);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_INFO(IntPtr l) {
		try {
			pushValue(l,5002);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_RESERVE(IntPtr l) {
		try {
			pushValue(l,5003);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_RESERVE_CANCEL(IntPtr l) {
		try {
			pushValue(l,5004);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_RESERVE_FIXING(IntPtr l) {
		try {
			pushValue(l,5005);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_CREATE_ROOM(IntPtr l) {
		try {
			pushValue(l,5006);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_START(IntPtr l) {
		try {
			pushValue(l,5007);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_JOIN_ROOM(IntPtr l) {
		try {
			// 5008 and 5009 are consecutive but separate codes, so a Lua dispatch keyed on them
			// must treat room joining and join start as different values.
			pushValue(l,5008);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_JOIN_START(IntPtr l) {
		try {
			pushValue(l,5009);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_REJOIN_START(IntPtr l) {
		try {
			pushValue(l,5010);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_ULTIMATE(IntPtr l) {
		try {
			pushValue(l,5011);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_BRIDGE(IntPtr l) {
		try {
			pushValue(l,5012);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_LEAVE_ROOM(IntPtr l) {
		try {
			pushValue(l,5013);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_FINISH_TIME_INTERVAL(IntPtr l) {
		try {
			// 5014 differs from 5019 in get_PK_CONNECT_BATTLE_TIME_INTERVAL_FINISH_NOTIFICATION,
			// although both names combine the same words.
			pushValue(l,5014);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_EMOJI(IntPtr l) {
		try {
			pushValue(l,5015);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_JOIN_NOTIFICATION(IntPtr l) {
		try {
			// From 5016 up to 5023, each getter's name ends in NOTIFICATION except
			// get_PK_CONNECT_BATTLE_SEND_READY and the later sync request and join codes, so a
			// name suffix alone does not identify a code range.
			pushValue(l,5016);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_LEAVE_ROOM_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5017);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_CHANGE_MASTER_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5018);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_TIME_INTERVAL_FINISH_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5019);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_FINISH_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5020);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_EMOJI_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5021);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_BOSS_TRANS_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5022);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_BREAK_NOTIFICATION(IntPtr l) {
		try {
			// 5023 is the last code of the unbroken run that starts at 5000.
			pushValue(l,5023);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_DEBUG_ROOM_INFO(IntPtr l) {
		try {
			// The sequence jumps from 5023 to 5032. No getter in this class pushes 5024 through
			// 5031, so those numbers cannot be obtained from Lua through this class.
			pushValue(l,5032);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_DEBUG_REMOVE_ROOM(IntPtr l) {
		try {
			pushValue(l,5033);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_SEND_READY(IntPtr l) {
		try {
			// The sequence jumps again, from 5033 to 5038. The ready request (5038) and its
			// notification (5039) sit side by side.
			pushValue(l,5038);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_SEND_READY_NOTIFICATION(IntPtr l) {
		try {
			pushValue(l,5039);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_SYNC_NOTIFICATION(IntPtr l) {
		try {
			// 5043 starts the last run in the 5000 block, which continues to 5047 without gaps.
			pushValue(l,5043);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_REQUEST_SYNC(IntPtr l) {
		try {
			// 5044 directly follows the sync notification code 5043, pairing the request with the
			// notification value just below it.
			pushValue(l,5044);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_SYNC_JOIN(IntPtr l) {
		try {
			pushValue(l,5045);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_SYNC_ENEMIES(IntPtr l) {
		try {
			pushValue(l,5046);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_SYNC_ENEMIES_HP(IntPtr l) {
		try {
			// 5047 is the highest code in the 5000 block, so 5048 through 5499 are not pushed by
			// any getter here.
			pushValue(l,5047);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI(IntPtr l) {
		try {
			// Start of the 5500 block, at 5000 plus 500. It keeps well clear of the battle codes,
			// which end at 5047.
			pushValue(l,5500);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI_MATCHING_ROOM(IntPtr l) {
		try {
			pushValue(l,5501);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI_HISTORY(IntPtr l) {
		try {
			pushValue(l,5502);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI_HISTORY_DETAIL(IntPtr l) {
		try {
			// 5503 comes directly after 5502 for the history code, just as
			// get_PK_CONNECT_BATTLE_UI_HISTORY_DETAIL_RESULT later takes 5506.
			pushValue(l,5503);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI_RESULT(IntPtr l) {
		try {
			pushValue(l,5504);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI_GET_REQUEST_LIST(IntPtr l) {
		try {
			// 5505 is the sixth value of the 5500 block, which runs without gaps from 5500 to
			// 5506.
			pushValue(l,5505);
			return 1;
		}
		catch(Exception e) {
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PK_CONNECT_BATTLE_UI_HISTORY_DETAIL_RESULT(IntPtr l) {
		try {
			// 5506 is the last and highest value any getter in this class pushes.
			pushValue(l,5506);
			return 1;
		}
		catch(Exception e) {
			// Same error path as every other getter: the exception text becomes a Lua error, so a
			// failure never reaches Lua as a plausible packet code.
			LuaDLL.luaL_error(l,e.ToString());
			return 0;
		}
	}
}
