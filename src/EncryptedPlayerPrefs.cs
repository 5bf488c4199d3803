/*
 * Wraps Unity PlayerPrefs so that both key names and values are stored obscured. Each is
 * MessagePack-packed through MsgPacker, passed through EncryptLight.encrypt and base64-encoded,
 * and every value type is saved as a PlayerPrefs string. Readers reverse the steps by applying
 * EncryptLight.encrypt again to the decoded bytes, so a round trip relies on that transform
 * undoing itself. Because stored names are transformed, plain PlayerPrefs calls with the original
 * names miss these entries.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;


namespace Saga {
	/// <summary>
	/// Provides static interfaces that be equivalent to the static functions of PlayerPrefs.
	/// All saved files will be encrypted.
	/// </summary>
	public static class EncryptedPlayerPrefs
	{
		#region --- public constant strings ---
        /// <summary>
        /// Key for Saving Encripted Account ID
        /// in PlayerPrefs.
        /// </summary>
        public const string KEY_ENC_ACCOUNT_ID = "enc_account_id";

        public const string KEY_AUTH_SERVER      = "vcon_auth_server";    /// < Save key specifying authentication server URL
        public const string KEY_RES_SERVER       = "vcon_res_server";     /// < Save key specifying resource server URL

        public const string KEY_EQUIPMENT_IDS    = "equipment_ids";       /// < Save key for saving equipment IDs in PlayerPrefs.
        public const string KEY_CHARACTER_QUEST_IDS = "character_quest_ids";/// < Save key for saving character_quest IDs in PlayerPrefs.
        public const string KEY_MAINMENU		 = "main_menu_visible";   /// < Save key for saving main menu visibility in PlayerPrefs.
        public const string KEY_MASTER_VOLUME	 = "master_volume";       /// <Save key specifying Player's set Master volume.
        public const string KEY_BGM_VOLUME		 = "background_music_volume";       /// <Save key specifying the value that a player set BGM volume<
        public const string KEY_SE_VOLUME		 = "sound_effect_music_volume";     /// <Save key specifying a player's SE volume.
        public const string KEY_VOICE_VOLUME	 = "voice_volume";                  /// <Save key specifying a player's vocal volume.
        public const string KEY_CACHE_CLEAR		 = "cache_clear";                   /// <Save key determining whether asset cache has been cleared or not.
        public const string KEY_TRANSFER_REGISTERED = "transfer_registered";
        public const string KEY_FIRST_LOGIN_CANCEL_GAMESERVICES = "first_login_cancel_gameservices";
        public const string KEY_CONNECT_BATTLE_OFFLINE = "connect_battle_offline";
		public const string KEY_SHOP_UPDATE_TIME = "shop_update_time";						/// <Save key for retaining the info of a time when today's new items are refreshed.
		public const string KEY_LIMIT_SHOP_CLOSE_TIME = "limit_shop_close_time";			/// <Save key for retaining the information of a time that limited-time shop will be closed.
		#endregion

        #region --- public static methods ---
        /// <summary>
        /// Remove all PlayerPreferences.
        /// </summary>
		public static void  DeleteAll    (){ PlayerPrefs.DeleteAll(); }
        /// <summary>
        /// Remove a specific key in PlayerPreferences.
        /// </summary>
		public static void  DeleteKey    (string key)
		{
            // The name is transformed exactly as in the setters, so this removes the entry written
            // by SetFloat, SetInt or SetString under the same key.
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			PlayerPrefs.DeleteKey( enc_key );
		}

		/// <summary>
		/// The default is packed and encoded like stored data, so a missing key and a present one
		/// follow one decoding path; for example, GetFloat("x", 0.5f) with no entry returns 0.5
		/// after the round trip. The final cast throws when the unpacked object is not a boxed
		/// float.
		/// </summary>
		public static float GetFloat (string key, float defaultValue = 0)
		{
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			string enc_defval = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(defaultValue) ) );
			string raw_value = PlayerPrefs.GetString(enc_key, enc_defval );

			float ret = packer.Unpack<float>( EncryptLight.encrypt( Convert.FromBase64String(raw_value) ) );
			return ret;
		}

		/// <summary>
		/// Same steps as GetFloat, with an int default and an int cast.
		/// </summary>
		public static int   GetInt   (string key, int   defaultValue = 0)
		{
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			string enc_defval = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(defaultValue) ) );
			string raw_value = PlayerPrefs.GetString(enc_key, enc_defval );

			int ret = packer.Unpack<int>( EncryptLight.encrypt( Convert.FromBase64String(raw_value) ) );
			return ret;
		}

		/// <summary>
		/// Same steps as GetFloat; the default "" is encoded and decoded like any stored string.
		/// </summary>
		public static string GetString(string key, string defaultValue = "" )
		{
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			string enc_defval = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(defaultValue) ) );
			string raw_value = PlayerPrefs.GetString(enc_key, enc_defval );

			string ret = packer.Unpack<string>( EncryptLight.encrypt( Convert.FromBase64String(raw_value) ) );
			return ret;
		}

        /// <summary>
        /// Checks if a specific key exists in PlayerPreferences.
        /// </summary>
		public static bool   HasKey   (string key)
		{
            // Checks for the transformed name, so it reports only entries written through this
            // class.
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			return PlayerPrefs.HasKey(enc_key);
		}

        /// <summary>
        /// Save PlayerPreferences.
        /// </summary>
		public static void  Save      (){ PlayerPrefs.Save(); }

        /// <summary>
        /// Every setter stores a string, so an entry's PlayerPrefs type is always string, whatever
        /// value type was passed.
        /// </summary>
        public static void SetFloat (string key, float  value)
		{
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			string raw_value = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(value) ) );
			PlayerPrefs.SetString( enc_key, raw_value );
		}

        public static void SetInt   (string key, int    value)
		{
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			string raw_value = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(value) ) );
			PlayerPrefs.SetString( enc_key, raw_value );
		}

        public static void SetString(string key, string value)
		{
            MsgPacker packer = new MsgPacker();
			string enc_key = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(key) ) );
			string raw_value = Convert.ToBase64String( EncryptLight.encrypt( packer.Pack(value) ) );
			PlayerPrefs.SetString( enc_key, raw_value );
		}
        #endregion
	}
} // namespace Saga
