using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IO;

namespace Saga
{
	public class Account
	{
		public Account() {
			playerId = EMPTY_PLAYER_ID;
			accountId = EMPTY_ACCOUNT_ID;
			hash = string.Empty;
			timeZone = string.Empty;
		}

		public const int EMPTY_PLAYER_ID = 0;
		public const string EMPTY_ACCOUNT_ID = "ffffffff-ffff-ffff-ffff-ffffffffffff";
		public const string EMPTY_ACCOUNT_HASH = "";
		public const string EMPTY_TIME_ZONE = "";

		private static MsgPacker packer = new MsgPacker();

		private static string KEY_PLAYER_ID   { get { return "vcon_player_id"; } }
		private static string KEY_ACCOUNT_ID  { get { return "vcon_account_id"; } }
		private static string KEY_TIME_ZONE   { get { return "vcon_time_zone";  } }
		private static string KEY_ACCOUNT_HASH { get { return "vcon_account_hash"; } }

		// 端末外部ストレージ + "/vcon" のパスを作成
		public static string ExternalStorageDirectory {get { return GetExternalStorageDirectory() + "/vcon"; } }

		// 端末外部ストレージのvcon用ファイルパスを作成
        public static string ExternalStorageFilePath {get { return ExternalStorageDirectory + "/" + GetExternalFileName(); } }

		public int playerId  {get;set;}
		public string accountId {get;set;}
		public string hash {get;set;}
		public string timeZone {get;set;}

		/// <summary>
		/// いずれかのパラメータが初期値のままである場合は true を返す
		/// </summary>
		public bool isEmpty {
			get{
				if (playerId == EMPTY_PLAYER_ID || accountId == EMPTY_ACCOUNT_ID || hash == string.Empty || timeZone == string.Empty ) {
					return true;
				} else {
					return false;
				}
			}
		}

		/// <summary>
		/// 永続ストレージ情報を保存する
		/// </summary>
		public bool SaveForInvolatileStorage(bool isOverWrite){
			// 上書きしない設定かつ、保存済みであれば保存しない
			if (isOverWrite == false) {
				Account tmp = LoadFromInvolatileStorage();
				if (tmp != null && !tmp.isEmpty) {
					return false;
				}
			}

			// 保存
			try {
				// ディレクトリがなければ、ディレクトリ作成
				if (!Directory.Exists(ExternalStorageDirectory)) {
					Directory.CreateDirectory(ExternalStorageDirectory);
				}

				// ファイルオープン
				using (FileStream fs = File.Open(Account.ExternalStorageFilePath, FileMode.Create))
				{
					Dictionary<string,object> dict = new Dictionary<string, object>();
					dict[KEY_PLAYER_ID] = playerId;
					dict[KEY_ACCOUNT_ID] = accountId;
					dict[KEY_ACCOUNT_HASH] = hash;
					dict[KEY_TIME_ZONE] = timeZone;
					byte[] byteData = packer.Pack(dict);

					// ファイル書き込み
					fs.Write(byteData, 0, byteData.Length);
					fs.Close();
				}
			}
			catch (UnauthorizedAccessException) {
				return false;
			}

			return true;
		}



		/// <summary>
		/// 揮発ストレージ情報を保存する
		/// </summary>
		/// <returns>true 保存成功</returns>
		public bool SaveForVolatileStorage(bool isOverWrite){
			// 上書きしない設定かつ、保存済みであれば保存しない
			if (isOverWrite == false) {
				Account tmp = LoadFromVolatileStorage();
				if (tmp != null && !tmp.isEmpty) {
					return false;
				}
			}

			EncryptedPlayerPrefs.SetInt(KEY_PLAYER_ID, this.playerId);
			EncryptedPlayerPrefs.SetString(KEY_ACCOUNT_ID, this.accountId);
			EncryptedPlayerPrefs.SetString(KEY_ACCOUNT_HASH, this.hash);
			EncryptedPlayerPrefs.SetString(KEY_TIME_ZONE, this.timeZone);
		    EncryptedPlayerPrefs.Save();

			return true;
		}

		/// <summary>
		/// 端末外部ストレージの永続ファイルから情報を取得
		/// おそらくiOSでは利用できない方法
		/// </summary>
		/// <returns> 正常処理:Account 失敗: 空のAccountを返す</returns>
		public static Account LoadFromInvolatileStorage(){
			string playerId = string.Empty;
			string accountId = string.Empty;
			string hash = string.Empty;
			string timeZone = string.Empty;
			Account account = new Account();

			try {
				if(File.Exists(ExternalStorageFilePath))
				{ // ファイルが存在するとき
					using (Stream fileStream = File.Open(ExternalStorageFilePath, FileMode.Open))
					{
						byte[] buffer = new byte[fileStream.Length];
						fileStream.Read(buffer, 0, (int)fileStream.Length);

						// hash値の取得
						Dictionary<string,object> dict = packer.Unpack<Dictionary<string,object>>(buffer);
						playerId = dict[KEY_PLAYER_ID].ToString();
						accountId = dict[KEY_ACCOUNT_ID].ToString();
						hash = dict[KEY_ACCOUNT_HASH].ToString();
						timeZone = dict[KEY_TIME_ZONE].ToString();
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
			}

			// 取得したデータをモデルにセット
			if (!string.IsNullOrEmpty(playerId)) {
				account.playerId = Convert.ToInt32(playerId);
			}

			if (!string.IsNullOrEmpty(accountId)) {
				account.accountId = accountId;
			}

			if (!string.IsNullOrEmpty(hash)) {
				account.hash = hash;
			}

			if (!string.IsNullOrEmpty(timeZone)) {
				account.timeZone = timeZone;
			}

			return account;
		}

		/// <summary>
		/// EncryptedPlayerPrefs から格納された情報を取得する
		/// </summary>
		/// <returns> 正常処理:Account 失敗: 空のAccountを返す</returns>
		public static Account LoadFromVolatileStorage(){
			int playerId = EncryptedPlayerPrefs.GetInt(Account.KEY_PLAYER_ID, EMPTY_PLAYER_ID);
			string accountId = EncryptedPlayerPrefs.GetString(Account.KEY_ACCOUNT_ID, string.Empty);
			string hash = EncryptedPlayerPrefs.GetString(Account.KEY_ACCOUNT_HASH, string.Empty);
			string timeZone = EncryptedPlayerPrefs.GetString(Account.KEY_TIME_ZONE, string.Empty);
			Account account = new Account();

			// 取得したデータをAccount Payload Parameterにセットする
			if (playerId != EMPTY_PLAYER_ID) {
				account.playerId = playerId;
			}

			if (!string.IsNullOrEmpty(accountId)) {
				account.accountId = accountId;
			}

			if (!string.IsNullOrEmpty(hash)) {
				account.hash = hash;
			}

			if (!string.IsNullOrEmpty(timeZone)) {
				account.timeZone = timeZone;
			}

			return account;
		}

		/// <summary>
		/// デバッグ用
		/// </summary>
		public void DispDebugLog(){
		}

		/// <summary>
		/// vconが生成するファイル名を配布しているアプリケーションのBundle IDに基づいてつくる
		/// </summary>
		/// <returns>ファイル名</returns>
		private static string GetExternalFileName(){
			string fileName = "vcon.dat";
			string bundleId = NPBinding.Utility.GetBundleIdentifier();
			if (bundleId == null) {
				bundleId = "no-bundleid";
			}
			// Bundle Identifierをファイル名に使えるように("."を"_"に)変換する
			bundleId = bundleId.Replace(".","_");
			fileName = bundleId + "_" + 2 + fileName;
			return fileName;
		}

		/// <summary>
		/// AndroidからSDカードのディレクトリ情報を取得する
		/// </summary>
		/// <returns> 成功: sdCardのClonicalPath 0以外のstring型 失敗: 空文字列 nullは返さない</returns>
		public static string GetExternalStorageDirectory() {
	        string sdPath = string.Empty;
#if !UNITY_ANDROID
			UnityEngine.Debug.LogError("Method Call at Not Android.");
			return sdPath;
#else
	        using (var jo = new UnityEngine.AndroidJavaClass("android.os.Environment")) {
        		var EXTERNAL_STORAGE_USABLE_STATE = jo.GetStatic<string>("MEDIA_MOUNTED");
	            var objStorageState = jo.CallStatic<string>("getExternalStorageState");
	            if (objStorageState.Equals(EXTERNAL_STORAGE_USABLE_STATE)) {
	                using (var obj = jo.CallStatic<UnityEngine.AndroidJavaObject>("getExternalStorageDirectory")) {
						sdPath = obj.Call<string>("getCanonicalPath");
	                }
	            }
	        }
	        return sdPath;
#endif
	    }
	}
}
