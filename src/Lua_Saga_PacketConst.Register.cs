/*
 * Publishes the constants of Saga.PacketConst to Lua under the same dotted type name. reg opens
 * the Lua table for that name, attaches one read-only static field per constant, and then builds
 * the type's metatable, which closes the registration. Each Lua key is a string literal mapped to
 * a getter, so scripts must spell keys exactly as written here, whatever the C# getter is called.
 * The getters hold the values; this method only wires names to getters and stores no values
 * itself.
 */
using System;
using SLua;
public partial class Lua_Saga_PacketConst : LuaObject {
	/// <summary>
	/// Registers the Saga.PacketConst bindings on the Lua state l and must run before any script
	/// reads these fields. Calls follow a fixed order: getTypeTable first, then every addMember,
	/// then createTypeMetatable last. Moving an addMember after createTypeMetatable would put it
	/// outside the table being built, so scripts would not see that key.
	/// </summary>
	public static void reg(IntPtr l) {
		// Opens, or creates, the table for "Saga.PacketConst" and leaves it where the following
		// addMember calls write to. The dotted name is how scripts reach the table, so a script
		// reads a field such as Saga.PacketConst.PK_GENERAL_ECHO.
		LuaObject.getTypeTable(l, "Saga.PacketConst");
		// Each call passes a Lua key, a getter, a null setter and false. The null setter means no
		// write path is registered. The false flag puts the field on the type table itself rather
		// than on instances, so scripts read it without creating a PacketConst object. The getter
		// runs on each read, so the value comes from C# at access time and is not copied into Lua
		// here.
		LuaObject.addMember(l, "PK_GENERAL", get_PK_GENERAL, null, false);
		LuaObject.addMember(l, "PK_GENERAL_ERROR_NOTIFICATION", get_PK_GENERAL_ERROR_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_GENERAL_ECHO", get_PK_GENERAL_ECHO, null, false);
		LuaObject.addMember(l, "PK_GENERAL_HEART_BEAT", get_PK_GENERAL_HEART_BEAT, null, false);
		LuaObject.addMember(l, "PK_GENERAL_CHECK_VERSION", get_PK_GENERAL_CHECK_VERSION, null, false);
		LuaObject.addMember(l, "PK_GENERAL_LINK_SESSION", get_PK_GENERAL_LINK_SESSION, null, false);
		LuaObject.addMember(l, "PK_GENERAL_MAINTENANCE_NOTIFICATION", get_PK_GENERAL_MAINTENANCE_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_GENERAL_DISCONNECT_NOTIFICATION", get_PK_GENERAL_DISCONNECT_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_GENERAL_PRE_MAINTENANCE_NOTIFICATION", get_PK_GENERAL_PRE_MAINTENANCE_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_GENERAL_GET_SERVER_TIME", get_PK_GENERAL_GET_SERVER_TIME, null, false);
		// The list is laid out by name prefix: a bare group key such as PK_AUTH comes first,
		// followed by the keys that extend it. The layout only keeps related keys together. Lookup
		// is by exact string, so the order of these calls does not change which getter a key
		// reaches.
		LuaObject.addMember(l, "PK_AUTH", get_PK_AUTH, null, false);
		LuaObject.addMember(l, "PK_AUTH_HELLO", get_PK_AUTH_HELLO, null, false);
		LuaObject.addMember(l, "PK_AUTH_KEY_EXCHANGE", get_PK_AUTH_KEY_EXCHANGE, null, false);
		LuaObject.addMember(l, "PK_AUTH_INFORMATION", get_PK_AUTH_INFORMATION, null, false);
		LuaObject.addMember(l, "PK_AUTH_REAUTH", get_PK_AUTH_REAUTH, null, false);
		LuaObject.addMember(l, "PK_AUTH_VERSION_CHECK", get_PK_AUTH_VERSION_CHECK, null, false);
		// Keys and getters match one to one here: for example, "PK_PLAYER_CHANGE_ICON" uses
		// get_PK_PLAYER_CHANGE_ICON. If a getter is renamed, its reference must change with it,
		// but the quoted key can stay as it is so existing scripts keep working.
		LuaObject.addMember(l, "PK_PLAYER", get_PK_PLAYER, null, false);
		LuaObject.addMember(l, "PK_PLAYER_INFO", get_PK_PLAYER_INFO, null, false);
		LuaObject.addMember(l, "PK_PLAYER_CHANGE_NAME", get_PK_PLAYER_CHANGE_NAME, null, false);
		LuaObject.addMember(l, "PK_PLAYER_CHANGE_COMMENT", get_PK_PLAYER_CHANGE_COMMENT, null, false);
		LuaObject.addMember(l, "PK_PLAYER_CHANGE_ICON", get_PK_PLAYER_CHANGE_ICON, null, false);
		LuaObject.addMember(l, "PK_PLAYER_CHANGE_ICON_FRAME", get_PK_PLAYER_CHANGE_ICON_FRAME, null, false);
		LuaObject.addMember(l, "PK_PLAYER_CHECK_UNLOCK_FEATURE", get_PK_PLAYER_CHECK_UNLOCK_FEATURE, null, false);
		LuaObject.addMember(l, "PK_PLAYER_CHECK_UNLOCK_FEATURE_ALL", get_PK_PLAYER_CHECK_UNLOCK_FEATURE_ALL, null, false);
		LuaObject.addMember(l, "PK_PLAYER_OTHER_INFO", get_PK_PLAYER_OTHER_INFO, null, false);
		LuaObject.addMember(l, "PK_PLAYER_RECOVERY_STAMINA", get_PK_PLAYER_RECOVERY_STAMINA, null, false);
		LuaObject.addMember(l, "PK_PLAYER_RECOVERY_STAMINA_INFO", get_PK_PLAYER_RECOVERY_STAMINA_INFO, null, false);
		LuaObject.addMember(l, "PK_PLAYER_GET_INFO_LATEST_TIME", get_PK_PLAYER_GET_INFO_LATEST_TIME, null, false);
		LuaObject.addMember(l, "PK_PLAYER_SET_INFO_LATEST_TIME", get_PK_PLAYER_SET_INFO_LATEST_TIME, null, false);
		LuaObject.addMember(l, "PK_PLAYER_GET_RANDOM_NAME", get_PK_PLAYER_GET_RANDOM_NAME, null, false);
		LuaObject.addMember(l, "PK_PLAYER_PROFILE", get_PK_PLAYER_PROFILE, null, false);
		// The PK_CHARACTER keys here are registered separately from the PK_CHARACTER_QUEST keys
		// further down. A search by prefix for "PK_CHARACTER" will match both groups, so check the
		// full key before you change or remove one.
		LuaObject.addMember(l, "PK_CHARACTER", get_PK_CHARACTER, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_GET_LIST", get_PK_CHARACTER_GET_LIST, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_EQUIP", get_PK_CHARACTER_EQUIP, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_GRADE_UP", get_PK_CHARACTER_GRADE_UP, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_EVOLUTION", get_PK_CHARACTER_EVOLUTION, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_GET_COMBINE_ITEMS", get_PK_CHARACTER_GET_COMBINE_ITEMS, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_SET_ORB", get_PK_CHARACTER_SET_ORB, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_UNEQUIP", get_PK_CHARACTER_UNEQUIP, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_EQUIPMENT_SORT_REPLACE", get_PK_CHARACTER_EQUIPMENT_SORT_REPLACE, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_EQUIPMENT_REPLACE", get_PK_CHARACTER_EQUIPMENT_REPLACE, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_ENHANCE", get_PK_CHARACTER_ENHANCE, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_RELEASE", get_PK_CHARACTER_RELEASE, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_ENEMY_INFO", get_PK_CHARACTER_ENEMY_INFO, null, false);
		LuaObject.addMember(l, "PK_PARTY", get_PK_PARTY, null, false);
		LuaObject.addMember(l, "PK_PARTY_SAVE", get_PK_PARTY_SAVE, null, false);
		LuaObject.addMember(l, "PK_PARTY_GET", get_PK_PARTY_GET, null, false);
		// A key listed twice with different getters would leave only one of them on the table.
		// Each key in this document appears once, so if you add an entry, first search the list
		// for a key with the same spelling.
		LuaObject.addMember(l, "PK_ITEM", get_PK_ITEM, null, false);
		LuaObject.addMember(l, "PK_ITEM_LIST", get_PK_ITEM_LIST, null, false);
		LuaObject.addMember(l, "PK_ITEM_COMBINE", get_PK_ITEM_COMBINE, null, false);
		LuaObject.addMember(l, "PK_ITEM_SELL", get_PK_ITEM_SELL, null, false);
		LuaObject.addMember(l, "PK_ITEM_LIST_BY_IDS", get_PK_ITEM_LIST_BY_IDS, null, false);
		LuaObject.addMember(l, "PK_ITEM_SELL_BY_IDS", get_PK_ITEM_SELL_BY_IDS, null, false);
		LuaObject.addMember(l, "PK_ITEM_GET_ORB_MASTERS", get_PK_ITEM_GET_ORB_MASTERS, null, false);
		// Scripts receive whatever value the getter returns, so renaming a quest key such as
		// "PK_QUEST_START" breaks any script that refers to it by the old string, with no build
		// error on the C# side.
		LuaObject.addMember(l, "PK_QUEST", get_PK_QUEST, null, false);
		LuaObject.addMember(l, "PK_QUEST_MAP_INFO", get_PK_QUEST_MAP_INFO, null, false);
		LuaObject.addMember(l, "PK_QUEST_DETAIL_INFO", get_PK_QUEST_DETAIL_INFO, null, false);
		LuaObject.addMember(l, "PK_QUEST_START", get_PK_QUEST_START, null, false);
		LuaObject.addMember(l, "PK_QUEST_END", get_PK_QUEST_END, null, false);
		LuaObject.addMember(l, "PK_QUEST_RAID", get_PK_QUEST_RAID, null, false);
		LuaObject.addMember(l, "PK_QUEST_RESET_PLAY_COUNT", get_PK_QUEST_RESET_PLAY_COUNT, null, false);
		LuaObject.addMember(l, "PK_QUEST_GET_STAR_REWARD", get_PK_QUEST_GET_STAR_REWARD, null, false);
		LuaObject.addMember(l, "PK_QUEST_STORY_END", get_PK_QUEST_STORY_END, null, false);
		// To add a constant, put an addMember call anywhere between getTypeTable and
		// createTypeMetatable, with a key, its getter, a null setter and false, like the gacha
		// entries below.
		LuaObject.addMember(l, "PK_GACHA", get_PK_GACHA, null, false);
		LuaObject.addMember(l, "PK_GACHA_INFO", get_PK_GACHA_INFO, null, false);
		LuaObject.addMember(l, "PK_GACHA_INFO_LIST", get_PK_GACHA_INFO_LIST, null, false);
		LuaObject.addMember(l, "PK_GACHA_PLAY", get_PK_GACHA_PLAY, null, false);
		LuaObject.addMember(l, "PK_SHOP", get_PK_SHOP, null, false);
		LuaObject.addMember(l, "PK_SHOP_INFO_TAB", get_PK_SHOP_INFO_TAB, null, false);
		LuaObject.addMember(l, "PK_SHOP_INFO", get_PK_SHOP_INFO, null, false);
		LuaObject.addMember(l, "PK_SHOP_RESET", get_PK_SHOP_RESET, null, false);
		LuaObject.addMember(l, "PK_SHOP_BUY", get_PK_SHOP_BUY, null, false);
		// Each of the token and purchase groups starts with its bare key, following the same
		// layout as the groups above.
		LuaObject.addMember(l, "PK_TOKEN", get_PK_TOKEN, null, false);
		LuaObject.addMember(l, "PK_TOKEN_GET_TOKEN", get_PK_TOKEN_GET_TOKEN, null, false);
		LuaObject.addMember(l, "PK_TOKEN_GET_TOKENS", get_PK_TOKEN_GET_TOKENS, null, false);
		LuaObject.addMember(l, "PK_PURCHASE", get_PK_PURCHASE, null, false);
		LuaObject.addMember(l, "PK_PURCHASE_PRODUCT_LIST", get_PK_PURCHASE_PRODUCT_LIST, null, false);
		LuaObject.addMember(l, "PK_PURCHASE_START", get_PK_PURCHASE_START, null, false);
		LuaObject.addMember(l, "PK_PURCHASE_VALIDATE", get_PK_PURCHASE_VALIDATE, null, false);
		LuaObject.addMember(l, "PK_PURCHASE_DEBUG", get_PK_PURCHASE_DEBUG, null, false);
		// Keep the crusade keys in their current spelling, because scripts look them up by exact
		// string.
		LuaObject.addMember(l, "PK_CRUSADE", get_PK_CRUSADE, null, false);
		LuaObject.addMember(l, "PK_CRUSADE_PROGRESS_ALL", get_PK_CRUSADE_PROGRESS_ALL, null, false);
		LuaObject.addMember(l, "PK_CRUSADE_OPEN_TREASURE", get_PK_CRUSADE_OPEN_TREASURE, null, false);
		LuaObject.addMember(l, "PK_CRUSADE_START", get_PK_CRUSADE_START, null, false);
		LuaObject.addMember(l, "PK_CRUSADE_END", get_PK_CRUSADE_END, null, false);
		LuaObject.addMember(l, "PK_CRUSADE_RESET", get_PK_CRUSADE_RESET, null, false);
		// The friend group contains both list keys and action keys, and each is a separate field.
		// For example, "PK_FRIEND_FOLLOW_LIST" and "PK_FRIEND_FOLLOW" are different keys, each
		// with its own getter.
		LuaObject.addMember(l, "PK_FRIEND", get_PK_FRIEND, null, false);
		LuaObject.addMember(l, "PK_FRIEND_FOLLOW_LIST", get_PK_FRIEND_FOLLOW_LIST, null, false);
		LuaObject.addMember(l, "PK_FRIEND_FOLLOWER_LIST", get_PK_FRIEND_FOLLOWER_LIST, null, false);
		LuaObject.addMember(l, "PK_FRIEND_BLOCK_LIST", get_PK_FRIEND_BLOCK_LIST, null, false);
		LuaObject.addMember(l, "PK_FRIEND_SEARCH_LIST", get_PK_FRIEND_SEARCH_LIST, null, false);
		LuaObject.addMember(l, "PK_FRIEND_SEARCH", get_PK_FRIEND_SEARCH, null, false);
		LuaObject.addMember(l, "PK_FRIEND_FOLLOW", get_PK_FRIEND_FOLLOW, null, false);
		LuaObject.addMember(l, "PK_FRIEND_BLOCK", get_PK_FRIEND_BLOCK, null, false);
		LuaObject.addMember(l, "PK_FRIEND_GET_FOLLOW_COUNT", get_PK_FRIEND_GET_FOLLOW_COUNT, null, false);
		// The rental group has seven keys after its bare key "PK_RENTAL", and each one maps to the
		// getter of the same name.
		LuaObject.addMember(l, "PK_RENTAL", get_PK_RENTAL, null, false);
		LuaObject.addMember(l, "PK_RENTAL_SET", get_PK_RENTAL_SET, null, false);
		LuaObject.addMember(l, "PK_RENTAL_UNSET", get_PK_RENTAL_UNSET, null, false);
		LuaObject.addMember(l, "PK_RENTAL_SETTING_CHARACTERS", get_PK_RENTAL_SETTING_CHARACTERS, null, false);
		LuaObject.addMember(l, "PK_RENTAL_AVAILABLE_CHARACTERS", get_PK_RENTAL_AVAILABLE_CHARACTERS, null, false);
		LuaObject.addMember(l, "PK_RENTAL_COMMIT_RENT", get_PK_RENTAL_COMMIT_RENT, null, false);
		LuaObject.addMember(l, "PK_RENTAL_GET_REWARD", get_PK_RENTAL_GET_REWARD, null, false);
		LuaObject.addMember(l, "PK_RENTAL_GET_REWARD_NOTICE", get_PK_RENTAL_GET_REWARD_NOTICE, null, false);
		// "PK_BONUS_PLAY_TIME_RECORDING" comes after the login-bonus keys but does not start with
		// PK_LOGIN_BONUS, and no bare "PK_BONUS" key is registered in this method.
		LuaObject.addMember(l, "PK_LOGIN_BONUS", get_PK_LOGIN_BONUS, null, false);
		LuaObject.addMember(l, "PK_LOGIN_BONUS_GET_BONUS", get_PK_LOGIN_BONUS_GET_BONUS, null, false);
		LuaObject.addMember(l, "PK_BONUS_PLAY_TIME_RECORDING", get_PK_BONUS_PLAY_TIME_RECORDING, null, false);
		LuaObject.addMember(l, "PK_INBOX", get_PK_INBOX, null, false);
		LuaObject.addMember(l, "PK_INBOX_LIST", get_PK_INBOX_LIST, null, false);
		LuaObject.addMember(l, "PK_INBOX_GET", get_PK_INBOX_GET, null, false);
		LuaObject.addMember(l, "PK_INBOX_GET_ALL", get_PK_INBOX_GET_ALL, null, false);
		// These chat keys come before the PK_CHAT_REST keys, which are registered further down
		// among the admin entries. Both groups start with "PK_CHAT".
		LuaObject.addMember(l, "PK_CHAT", get_PK_CHAT, null, false);
		LuaObject.addMember(l, "PK_CHAT_INFO", get_PK_CHAT_INFO, null, false);
		LuaObject.addMember(l, "PK_CHAT_CHANGE_WORLD_CHANNEL", get_PK_CHAT_CHANGE_WORLD_CHANNEL, null, false);
		LuaObject.addMember(l, "PK_CHAT_ROOM_INFO", get_PK_CHAT_ROOM_INFO, null, false);
		// The equipment group has the most keys of the middle groups. Each "_INFO" key is listed
		// right after, or near, its action key, for example "PK_EQUIPMENT_EVOLUTION" and
		// "PK_EQUIPMENT_EVOLUTION_INFO".
		LuaObject.addMember(l, "PK_EQUIPMENT", get_PK_EQUIPMENT, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_GET_ONE", get_PK_EQUIPMENT_GET_ONE, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_GET_ALL", get_PK_EQUIPMENT_GET_ALL, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_ENHANCEMENT", get_PK_EQUIPMENT_ENHANCEMENT, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_EVOLUTION", get_PK_EQUIPMENT_EVOLUTION, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_ENHANCEMENT_INFO", get_PK_EQUIPMENT_ENHANCEMENT_INFO, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_SELL", get_PK_EQUIPMENT_SELL, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_SET_FAVORITE", get_PK_EQUIPMENT_SET_FAVORITE, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_EVOLUTION_INFO", get_PK_EQUIPMENT_EVOLUTION_INFO, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_CAPACITY_EXTEND_INFO", get_PK_EQUIPMENT_CAPACITY_EXTEND_INFO, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_CAPACITY_EXTEND", get_PK_EQUIPMENT_CAPACITY_EXTEND, null, false);
		LuaObject.addMember(l, "PK_EQUIPMENT_MASTER", get_PK_EQUIPMENT_MASTER, null, false);
		// Arena keys are matched case-sensitively as Lua strings. "PK_ARENA_GET_REWARD" and
		// "PK_ARENA_GET_REWARD_NOTICE" are separate fields even though one name starts with the
		// other.
		LuaObject.addMember(l, "PK_ARENA", get_PK_ARENA, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_INFO", get_PK_ARENA_GET_INFO, null, false);
		LuaObject.addMember(l, "PK_ARENA_BATTLE_START_CHECK", get_PK_ARENA_BATTLE_START_CHECK, null, false);
		LuaObject.addMember(l, "PK_ARENA_BATTLE_START", get_PK_ARENA_BATTLE_START, null, false);
		LuaObject.addMember(l, "PK_ARENA_BATTLE_END", get_PK_ARENA_BATTLE_END, null, false);
		LuaObject.addMember(l, "PK_ARENA_RESET_RIVAL", get_PK_ARENA_RESET_RIVAL, null, false);
		LuaObject.addMember(l, "PK_ARENA_RESET_COOLDOWN_TIME", get_PK_ARENA_RESET_COOLDOWN_TIME, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_REWARD", get_PK_ARENA_GET_REWARD, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_HISTORY_LIST", get_PK_ARENA_GET_HISTORY_LIST, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_REPLAY_DATA", get_PK_ARENA_GET_REPLAY_DATA, null, false);
		LuaObject.addMember(l, "PK_ARENA_CHANGE_ARENA_GROUP", get_PK_ARENA_CHANGE_ARENA_GROUP, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_REWARD_NOTICE", get_PK_ARENA_GET_REWARD_NOTICE, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_HISTORY_PARTY_DETAILS", get_PK_ARENA_GET_HISTORY_PARTY_DETAILS, null, false);
		LuaObject.addMember(l, "PK_ARENA_GET_DAILY_RANKING_REWARD", get_PK_ARENA_GET_DAILY_RANKING_REWARD, null, false);
		LuaObject.addMember(l, "PK_GUILD", get_PK_GUILD, null, false);
		LuaObject.addMember(l, "PK_GUILD_HOME", get_PK_GUILD_HOME, null, false);
		LuaObject.addMember(l, "PK_GUILD_SEARCH", get_PK_GUILD_SEARCH, null, false);
		// "PK_GUILD_RECOMMAND" is spelled this way in both the key and its getter. Scripts must
		// use that spelling, because a differently spelled key finds no field.
		LuaObject.addMember(l, "PK_GUILD_RECOMMAND", get_PK_GUILD_RECOMMAND, null, false);
		LuaObject.addMember(l, "PK_GUILD_CREATE", get_PK_GUILD_CREATE, null, false);
		LuaObject.addMember(l, "PK_GUILD_DETAIL", get_PK_GUILD_DETAIL, null, false);
		LuaObject.addMember(l, "PK_GUILD_UPDATE", get_PK_GUILD_UPDATE, null, false);
		LuaObject.addMember(l, "PK_GUILD_ENROLL", get_PK_GUILD_ENROLL, null, false);
		LuaObject.addMember(l, "PK_GUILD_ENROLL_LIST", get_PK_GUILD_ENROLL_LIST, null, false);
		// "PK_GUILD_APRROVE_ENROLL" is another key whose exact spelling scripts depend on.
		// Changing it here without updating every script would make those reads find nothing.
		LuaObject.addMember(l, "PK_GUILD_APRROVE_ENROLL", get_PK_GUILD_APRROVE_ENROLL, null, false);
		LuaObject.addMember(l, "PK_GUILD_LEFT", get_PK_GUILD_LEFT, null, false);
		LuaObject.addMember(l, "PK_GUILD_CHANGE_MASTER", get_PK_GUILD_CHANGE_MASTER, null, false);
		LuaObject.addMember(l, "PK_GUILD_GIVE_ROLE", get_PK_GUILD_GIVE_ROLE, null, false);
		LuaObject.addMember(l, "PK_GUILD_CHEER", get_PK_GUILD_CHEER, null, false);
		LuaObject.addMember(l, "PK_GUILD_GET_REF_BOOK", get_PK_GUILD_GET_REF_BOOK, null, false);
		LuaObject.addMember(l, "PK_GUILD_CANCEL_ENROLL", get_PK_GUILD_CANCEL_ENROLL, null, false);
		LuaObject.addMember(l, "PK_GUILD_BREAK_UP", get_PK_GUILD_BREAK_UP, null, false);
		LuaObject.addMember(l, "PK_GUILD_ENROLL_GUILDS", get_PK_GUILD_ENROLL_GUILDS, null, false);
		// The ranking keys include "PK_RANKING_GET_GUILD_BATTLLE", and like every other key it is
		// matched by its exact letters.
		LuaObject.addMember(l, "PK_RANKING", get_PK_RANKING, null, false);
		LuaObject.addMember(l, "PK_RANKING_GET_ARENA", get_PK_RANKING_GET_ARENA, null, false);
		LuaObject.addMember(l, "PK_RANKING_GET_TOTAL_POWER", get_PK_RANKING_GET_TOTAL_POWER, null, false);
		LuaObject.addMember(l, "PK_RANKING_GET_GUILD", get_PK_RANKING_GET_GUILD, null, false);
		LuaObject.addMember(l, "PK_RANKING_GET_ROOKIE_POWER", get_PK_RANKING_GET_ROOKIE_POWER, null, false);
		LuaObject.addMember(l, "PK_RANKING_GET_GRAND_ARENA", get_PK_RANKING_GET_GRAND_ARENA, null, false);
		LuaObject.addMember(l, "PK_RANKING_GET_GUILD_BATTLLE", get_PK_RANKING_GET_GUILD_BATTLLE, null, false);
		// From this line through the sync-user entry, the Lua keys start with PK_ZALTEVIK_ID but
		// the getters are the get_PK_ATEAM_ID family. Scripts use the ZALTEVIK spelling, while C#
		// code uses the getter names. A search for either name alone finds only half of this
		// mapping.
		LuaObject.addMember(l, "PK_ZALTEVIK_ID", get_PK_ATEAM_ID, null, false);
		LuaObject.addMember(l, "PK_ZALTEVIK_ID_REGIST_ACCESS_TOKEN", get_PK_ATEAM_ID_REGIST_ACCESS_TOKEN, null, false);
		LuaObject.addMember(l, "PK_ZALTEVIK_ID_CONFIRM_ACCESS_TOKEN", get_PK_ATEAM_ID_CONFIRM_ACCESS_TOKEN, null, false);
		LuaObject.addMember(l, "PK_ZALTEVIK_ID_REGIST_USER", get_PK_ATEAM_ID_REGIST_USER, null, false);
		LuaObject.addMember(l, "PK_ZALTEVIK_ID_SYNC_USER", get_PK_ATEAM_ID_SYNC_USER, null, false);
		// The bare "PK_EVENT" key here is followed by two event keys. "PK_EVENT_QUEST" and its own
		// keys are registered separately further down.
		LuaObject.addMember(l, "PK_EVENT", get_PK_EVENT, null, false);
		LuaObject.addMember(l, "PK_EVENT_TOP", get_PK_EVENT_TOP, null, false);
		LuaObject.addMember(l, "PK_EVENT_CHARA_QUEST", get_PK_EVENT_CHARA_QUEST, null, false);
		// Tutorial, banner and character-quest keys each begin with their bare group key,
		// following the same layout used above.
		LuaObject.addMember(l, "PK_TUTORIAL", get_PK_TUTORIAL, null, false);
		LuaObject.addMember(l, "PK_TUTORIAL_GET_PROGRESS", get_PK_TUTORIAL_GET_PROGRESS, null, false);
		LuaObject.addMember(l, "PK_TUTORIAL_SET_PROGRESS", get_PK_TUTORIAL_SET_PROGRESS, null, false);
		LuaObject.addMember(l, "PK_BANNER", get_PK_BANNER, null, false);
		LuaObject.addMember(l, "PK_BANNER_TOP", get_PK_BANNER_TOP, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_QUEST", get_PK_CHARACTER_QUEST, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_QUEST_INFO", get_PK_CHARACTER_QUEST_INFO, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_QUEST_MAP_INFO", get_PK_CHARACTER_QUEST_MAP_INFO, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_QUEST_GET_STAR_REWARD", get_PK_CHARACTER_QUEST_GET_STAR_REWARD, null, false);
		LuaObject.addMember(l, "PK_CHARACTER_QUEST_START", get_PK_CHARACTER_QUEST_START, null, false);
		// The achievement group has five keys after its bare key. "PK_ACHIEVEMENT_CLEAR_IDS" and
		// "PK_ACHIEVEMENT_CLEAR_IDS_NOTIFICATION" are separate fields with separate getters.
		LuaObject.addMember(l, "PK_ACHIEVEMENT", get_PK_ACHIEVEMENT, null, false);
		LuaObject.addMember(l, "PK_ACHIEVEMENT_LIST", get_PK_ACHIEVEMENT_LIST, null, false);
		LuaObject.addMember(l, "PK_ACHIEVEMENT_CLEAR_IDS", get_PK_ACHIEVEMENT_CLEAR_IDS, null, false);
		LuaObject.addMember(l, "PK_ACHIEVEMENT_REWARD_GET", get_PK_ACHIEVEMENT_REWARD_GET, null, false);
		LuaObject.addMember(l, "PK_ACHIEVEMENT_CLEAR_IDS_NOTIFICATION", get_PK_ACHIEVEMENT_CLEAR_IDS_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_ACHIEVEMENT_LIMIT_TIME_LOGIN_BONUS", get_PK_ACHIEVEMENT_LIMIT_TIME_LOGIN_BONUS, null, false);
		LuaObject.addMember(l, "PK_DELIVERY", get_PK_DELIVERY, null, false);
		LuaObject.addMember(l, "PK_DELIVERY_RECEIVE", get_PK_DELIVERY_RECEIVE, null, false);
		// "PK_EVENT_QUEST" is a field in its own right, registered apart from "PK_EVENT" above,
		// and Lua treats the two as unrelated keys.
		LuaObject.addMember(l, "PK_EVENT_QUEST", get_PK_EVENT_QUEST, null, false);
		LuaObject.addMember(l, "PK_EVENT_QUEST_DIFFICULTY_LEVEL", get_PK_EVENT_QUEST_DIFFICULTY_LEVEL, null, false);
		LuaObject.addMember(l, "PK_EVENT_QUEST_DETAIL_INFO", get_PK_EVENT_QUEST_DETAIL_INFO, null, false);
		LuaObject.addMember(l, "PK_EVENT_QUEST_START", get_PK_EVENT_QUEST_START, null, false);
		// The connect-battle group is the largest in this method. It has plain keys, keys ending
		// in "_NOTIFICATION", "_SYNC" keys and a "PK_CONNECT_BATTLE_UI" subgroup, and every one is
		// a flat field on the same table.
		LuaObject.addMember(l, "PK_CONNECT_BATTLE", get_PK_CONNECT_BATTLE, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_DISTRIBUTE_SERVER", get_PK_CONNECT_BATTLE_DISTRIBUTE_SERVER, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_INFO", get_PK_CONNECT_BATTLE_INFO, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_RESERVE", get_PK_CONNECT_BATTLE_RESERVE, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_RESERVE_CANCEL", get_PK_CONNECT_BATTLE_RESERVE_CANCEL, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_RESERVE_FIXING", get_PK_CONNECT_BATTLE_RESERVE_FIXING, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_CREATE_ROOM", get_PK_CONNECT_BATTLE_CREATE_ROOM, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_START", get_PK_CONNECT_BATTLE_START, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_JOIN_ROOM", get_PK_CONNECT_BATTLE_JOIN_ROOM, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_JOIN_START", get_PK_CONNECT_BATTLE_JOIN_START, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_REJOIN_START", get_PK_CONNECT_BATTLE_REJOIN_START, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_ULTIMATE", get_PK_CONNECT_BATTLE_ULTIMATE, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_BRIDGE", get_PK_CONNECT_BATTLE_BRIDGE, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_LEAVE_ROOM", get_PK_CONNECT_BATTLE_LEAVE_ROOM, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_FINISH_TIME_INTERVAL", get_PK_CONNECT_BATTLE_FINISH_TIME_INTERVAL, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_EMOJI", get_PK_CONNECT_BATTLE_EMOJI, null, false);
		// Several notification keys differ from action keys only by their "_NOTIFICATION" suffix,
		// such as "PK_CONNECT_BATTLE_EMOJI" and "PK_CONNECT_BATTLE_EMOJI_NOTIFICATION". Keep each
		// pair distinct when editing.
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_JOIN_NOTIFICATION", get_PK_CONNECT_BATTLE_JOIN_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_LEAVE_ROOM_NOTIFICATION", get_PK_CONNECT_BATTLE_LEAVE_ROOM_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_CHANGE_MASTER_NOTIFICATION", get_PK_CONNECT_BATTLE_CHANGE_MASTER_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_TIME_INTERVAL_FINISH_NOTIFICATION", get_PK_CONNECT_BATTLE_TIME_INTERVAL_FINISH_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_FINISH_NOTIFICATION", get_PK_CONNECT_BATTLE_FINISH_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_EMOJI_NOTIFICATION", get_PK_CONNECT_BATTLE_EMOJI_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_BOSS_TRANS_NOTIFICATION", get_PK_CONNECT_BATTLE_BOSS_TRANS_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_BREAK_NOTIFICATION", get_PK_CONNECT_BATTLE_BREAK_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_DEBUG_ROOM_INFO", get_PK_CONNECT_BATTLE_DEBUG_ROOM_INFO, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_DEBUG_REMOVE_ROOM", get_PK_CONNECT_BATTLE_DEBUG_REMOVE_ROOM, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_SEND_READY", get_PK_CONNECT_BATTLE_SEND_READY, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_SEND_READY_NOTIFICATION", get_PK_CONNECT_BATTLE_SEND_READY_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_SYNC_NOTIFICATION", get_PK_CONNECT_BATTLE_SYNC_NOTIFICATION, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_REQUEST_SYNC", get_PK_CONNECT_BATTLE_REQUEST_SYNC, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_SYNC_JOIN", get_PK_CONNECT_BATTLE_SYNC_JOIN, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_SYNC_ENEMIES", get_PK_CONNECT_BATTLE_SYNC_ENEMIES, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_SYNC_ENEMIES_HP", get_PK_CONNECT_BATTLE_SYNC_ENEMIES_HP, null, false);
		// "PK_CONNECT_BATTLE_UI" is registered before its own keys. Like every other key here it
		// is a single flat field, not a nested table, so scripts write
		// Saga.PacketConst.PK_CONNECT_BATTLE_UI_HISTORY and not a dotted path below
		// PK_CONNECT_BATTLE_UI.
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI", get_PK_CONNECT_BATTLE_UI, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_MATCHING_ROOM", get_PK_CONNECT_BATTLE_UI_MATCHING_ROOM, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_HISTORY", get_PK_CONNECT_BATTLE_UI_HISTORY, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_HISTORY_DETAIL", get_PK_CONNECT_BATTLE_UI_HISTORY_DETAIL, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_RESULT", get_PK_CONNECT_BATTLE_UI_RESULT, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_GET_REQUEST_LIST", get_PK_CONNECT_BATTLE_UI_GET_REQUEST_LIST, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_HISTORY_DETAIL_RESULT", get_PK_CONNECT_BATTLE_UI_HISTORY_DETAIL_RESULT, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_GET_ROOM_LIST", get_PK_CONNECT_BATTLE_UI_GET_ROOM_LIST, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_GET_RECONNECT_INFO", get_PK_CONNECT_BATTLE_UI_GET_RECONNECT_INFO, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_DIFFICULTY_LEVEL", get_PK_CONNECT_BATTLE_UI_DIFFICULTY_LEVEL, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_DETAIL", get_PK_CONNECT_BATTLE_UI_DETAIL, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_GET_JOINING_ROOM", get_PK_CONNECT_BATTLE_UI_GET_JOINING_ROOM, null, false);
		LuaObject.addMember(l, "PK_CONNECT_BATTLE_UI_NOTIFICATION", get_PK_CONNECT_BATTLE_UI_NOTIFICATION, null, false);
		// The log group has two keys after its bare key "PK_LOG".
		LuaObject.addMember(l, "PK_LOG", get_PK_LOG, null, false);
		LuaObject.addMember(l, "PK_LOG_QUEST_BATTLE", get_PK_LOG_QUEST_BATTLE, null, false);
		LuaObject.addMember(l, "PK_LOG_ARENA_BATTLE", get_PK_LOG_ARENA_BATTLE, null, false);
		// The admin area mixes keys starting with "PK_ADMIN_" and keys starting with
		// "PK_SYSTEM_ADMIN_", often in adjacent pairs. Each of the two has its own getter, so
		// editing one does not affect the other.
		LuaObject.addMember(l, "PK_ADMIN", get_PK_ADMIN, null, false);
		LuaObject.addMember(l, "PK_ADMIN_GET_SERVER_STATUS", get_PK_ADMIN_GET_SERVER_STATUS, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_GET_SERVER_STATUS", get_PK_SYSTEM_ADMIN_GET_SERVER_STATUS, null, false);
		LuaObject.addMember(l, "PK_ADMIN_RELOAD_ALL_MASTER", get_PK_ADMIN_RELOAD_ALL_MASTER, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_RELOAD_ALL_MASTER", get_PK_SYSTEM_ADMIN_RELOAD_ALL_MASTER, null, false);
		LuaObject.addMember(l, "PK_ADMIN_RELOAD_MASTER", get_PK_ADMIN_RELOAD_MASTER, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_RELOAD_MASTER", get_PK_SYSTEM_ADMIN_RELOAD_MASTER, null, false);
		LuaObject.addMember(l, "PK_ADMIN_CHECK_AND_INIT_REDIS", get_PK_ADMIN_CHECK_AND_INIT_REDIS, null, false);
		LuaObject.addMember(l, "PK_ADMIN_GET_MASTER_RECORD", get_PK_ADMIN_GET_MASTER_RECORD, null, false);
		LuaObject.addMember(l, "PK_ADMIN_GET_CONNECT_BATTLE_ROOM_INFOS", get_PK_ADMIN_GET_CONNECT_BATTLE_ROOM_INFOS, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_GET_CONNECT_BATTLE_ROOM_INFOS", get_PK_SYSTEM_ADMIN_GET_CONNECT_BATTLE_ROOM_INFOS, null, false);
		LuaObject.addMember(l, "PK_ADMIN_GET_ON_MEMORY_MASTER", get_PK_ADMIN_GET_ON_MEMORY_MASTER, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_GET_ON_MEMORY_MASTER", get_PK_SYSTEM_ADMIN_GET_ON_MEMORY_MASTER, null, false);
		// The "PK_CHAT_REST" keys are placed within the admin area and not beside the chat group
		// above. This placement has no effect on lookup, because every key is a flat field on the
		// same table.
		LuaObject.addMember(l, "PK_CHAT_REST_SEARCH_USER", get_PK_CHAT_REST_SEARCH_USER, null, false);
		LuaObject.addMember(l, "PK_CHAT_REST_UPDATE_USER", get_PK_CHAT_REST_UPDATE_USER, null, false);
		LuaObject.addMember(l, "PK_CHAT_REST_RETRIEVE_ROOMS", get_PK_CHAT_REST_RETRIEVE_ROOMS, null, false);
		LuaObject.addMember(l, "PK_CHAT_REST_CREATE_WORLD_ROOMS", get_PK_CHAT_REST_CREATE_WORLD_ROOMS, null, false);
		LuaObject.addMember(l, "PK_CHAT_REST_CREATE_ROOM", get_PK_CHAT_REST_CREATE_ROOM, null, false);
		LuaObject.addMember(l, "PK_CHAT_REST_DELETE_ROOM", get_PK_CHAT_REST_DELETE_ROOM, null, false);
		// "PK_ADMIN_CHANGE_SERVER_STATES" and "PK_SYSTEM_ADMIN_UPDATE_SERVER_STATUS" sit next to
		// each other but use different wording. They are separate fields, each with its own
		// getter.
		LuaObject.addMember(l, "PK_ADMIN_CHANGE_SERVER_STATES", get_PK_ADMIN_CHANGE_SERVER_STATES, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_UPDATE_SERVER_STATUS", get_PK_SYSTEM_ADMIN_UPDATE_SERVER_STATUS, null, false);
		LuaObject.addMember(l, "PK_ADMIN_GET_MAINTENANCE_INFO", get_PK_ADMIN_GET_MAINTENANCE_INFO, null, false);
		LuaObject.addMember(l, "PK_ADMIN_UPDATE_MAINTENANCE_INFO", get_PK_ADMIN_UPDATE_MAINTENANCE_INFO, null, false);
		LuaObject.addMember(l, "PK_ADMIN_NOTICE_REDEPLOY", get_PK_ADMIN_NOTICE_REDEPLOY, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_REDEPLOY", get_PK_SYSTEM_ADMIN_REDEPLOY, null, false);
		LuaObject.addMember(l, "PK_ADMIN_NOTICE_MAINTENANCE_DISCONNECT", get_PK_ADMIN_NOTICE_MAINTENANCE_DISCONNECT, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_MAINTENANCE_DISCONNECT", get_PK_SYSTEM_ADMIN_MAINTENANCE_DISCONNECT, null, false);
		LuaObject.addMember(l, "PK_ADMIN_GET_CHARACTER_PARAMETERS", get_PK_ADMIN_GET_CHARACTER_PARAMETERS, null, false);
		LuaObject.addMember(l, "PK_ADMIN_NOTIFY_PRE_MAINTENANCE", get_PK_ADMIN_NOTIFY_PRE_MAINTENANCE, null, false);
		LuaObject.addMember(l, "PK_SYSTEM_ADMIN_NOTIFY_PRE_MAINTENANCE", get_PK_SYSTEM_ADMIN_NOTIFY_PRE_MAINTENANCE, null, false);
		// "PK_SYSTEM_NOTIFY_SESSION_EXPIRED" has no "PK_SYSTEM_ADMIN_" counterpart and no bare
		// "PK_SYSTEM" key in this method.
		LuaObject.addMember(l, "PK_SYSTEM_NOTIFY_SESSION_EXPIRED", get_PK_SYSTEM_NOTIFY_SESSION_EXPIRED, null, false);
		// The batch group includes "PK_BATCH_CONTROLL", which scripts must spell exactly as it
		// appears here.
		LuaObject.addMember(l, "PK_BATCH", get_PK_BATCH, null, false);
		LuaObject.addMember(l, "PK_BATCH_LIST", get_PK_BATCH_LIST, null, false);
		LuaObject.addMember(l, "PK_BATCH_CONTROLL", get_PK_BATCH_CONTROLL, null, false);
		LuaObject.addMember(l, "PK_BATCH_ADD", get_PK_BATCH_ADD, null, false);
		// The client group has two keys after its bare key "PK_CLIENT".
		LuaObject.addMember(l, "PK_CLIENT", get_PK_CLIENT, null, false);
		LuaObject.addMember(l, "PK_CLIENT_CONNECT_SERVER", get_PK_CLIENT_CONNECT_SERVER, null, false);
		LuaObject.addMember(l, "PK_CLIENT_DISCONNECT_SERVER", get_PK_CLIENT_DISCONNECT_SERVER, null, false);
		// The PK_DEBUG keys are registered like every other key. Nothing in this method limits
		// which scripts can read them.
		LuaObject.addMember(l, "PK_DEBUG", get_PK_DEBUG, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_ICON", get_PK_DEBUG_PLAYER_MODIFY_ICON, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_ICON_FRAME", get_PK_DEBUG_PLAYER_MODIFY_ICON_FRAME, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_LEVEL", get_PK_DEBUG_PLAYER_MODIFY_LEVEL, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_EXP", get_PK_DEBUG_PLAYER_MODIFY_EXP, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_RECOVER_STAMINA", get_PK_DEBUG_PLAYER_RECOVER_STAMINA, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_USE_UP_STAMINA", get_PK_DEBUG_PLAYER_USE_UP_STAMINA, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_MANA", get_PK_DEBUG_PLAYER_MODIFY_MANA, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_GEM_FREE", get_PK_DEBUG_PLAYER_MODIFY_GEM_FREE, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_GEM_PAID", get_PK_DEBUG_PLAYER_MODIFY_GEM_PAID, null, false);
		LuaObject.addMember(l, "PK_DEBUG_PLAYER_MODIFY_EXTEND_EQUIPMENT_MAX", get_PK_DEBUG_PLAYER_MODIFY_EXTEND_EQUIPMENT_MAX, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_ADD_CHARACTER", get_PK_DEBUG_CHARACTER_ADD_CHARACTER, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_ADD_ALL_CHARACTERS", get_PK_DEBUG_CHARACTER_ADD_ALL_CHARACTERS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_MODIFY_LEVEL", get_PK_DEBUG_CHARACTER_MODIFY_LEVEL, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_MODIFY_EXP", get_PK_DEBUG_CHARACTER_MODIFY_EXP, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_MODIFY_GRADE", get_PK_DEBUG_CHARACTER_MODIFY_GRADE, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_MODIFY_STAR", get_PK_DEBUG_CHARACTER_MODIFY_STAR, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_SET_FULL_PARAMETERS", get_PK_DEBUG_CHARACTER_SET_FULL_PARAMETERS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_RESET_PARAMETERS", get_PK_DEBUG_CHARACTER_RESET_PARAMETERS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_ADD_EQUIPMENT", get_PK_DEBUG_EQUIPMENT_ADD_EQUIPMENT, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_ADD_ALL_EQUIPMENTS", get_PK_DEBUG_EQUIPMENT_ADD_ALL_EQUIPMENTS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_MODIFY_LEVEL", get_PK_DEBUG_EQUIPMENT_MODIFY_LEVEL, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_MODIFY_EXP", get_PK_DEBUG_EQUIPMENT_MODIFY_EXP, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_MODIFY_STAR", get_PK_DEBUG_EQUIPMENT_MODIFY_STAR, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_MODIFY_SKILL_LEVEL", get_PK_DEBUG_EQUIPMENT_MODIFY_SKILL_LEVEL, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_SET_FULL_PARAMETERS", get_PK_DEBUG_EQUIPMENT_SET_FULL_PARAMETERS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_RESET_PARAMETERS", get_PK_DEBUG_EQUIPMENT_RESET_PARAMETERS, null, false);
		// Keys in the debug group are grouped by the word after PK_DEBUG, such as PLAYER,
		// CHARACTER, EQUIPMENT, INBOX, QUEST and TUTORIAL. Later additions such as
		// "PK_DEBUG_CHARACTER_GET_PARAMETERS" come after the others and are not placed with their
		// word.
		LuaObject.addMember(l, "PK_DEBUG_INBOX_REMOVE_ALL", get_PK_DEBUG_INBOX_REMOVE_ALL, null, false);
		LuaObject.addMember(l, "PK_DEBUG_QUEST_MODIFY_PROGRESS", get_PK_DEBUG_QUEST_MODIFY_PROGRESS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_CHARACTER_GET_PARAMETERS", get_PK_DEBUG_CHARACTER_GET_PARAMETERS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_INBOX_SEND", get_PK_DEBUG_INBOX_SEND, null, false);
		LuaObject.addMember(l, "PK_DEBUG_EQUIPMENT_GET_PARAMETERS", get_PK_DEBUG_EQUIPMENT_GET_PARAMETERS, null, false);
		LuaObject.addMember(l, "PK_DEBUG_TUTORIAL_CHARACTER_INIT", get_PK_DEBUG_TUTORIAL_CHARACTER_INIT, null, false);
		LuaObject.addMember(l, "PK_DEBUG_TUTORIAL_BLACKSMITH_INIT", get_PK_DEBUG_TUTORIAL_BLACKSMITH_INIT, null, false);
		LuaObject.addMember(l, "PK_DEBUG_INBOX_SEND_ALL_ORB", get_PK_DEBUG_INBOX_SEND_ALL_ORB, null, false);
		// "IGNORE_DEPLICATE_CHECK_TYPES" is the one key without the "PK_" prefix. It is registered
		// the same way, as a read-only static field, and scripts must use this exact spelling.
		LuaObject.addMember(l, "IGNORE_DEPLICATE_CHECK_TYPES", get_IGNORE_DEPLICATE_CHECK_TYPES, null, false);
		// Finishes the table opened by getTypeTable and ties it to typeof(Saga.PacketConst) with
		// no parent type, since null is passed. This call must stay last, so any new addMember
		// belongs above it.
		LuaObject.createTypeMetatable(l, null, typeof(Saga.PacketConst));
	}
}
