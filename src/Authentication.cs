/*
 * Runs the client's login handshake with the auth server through packet handlers. Auth connects,
 * and then each reply (105, 101, 102, 103) triggers the next request, ending in a saved account
 * and a game server connection. The version check may redirect to another auth URL. The key
 * exchange builds an RSA pair whose public key lets the server return an RC4 shared key, and the
 * account fields sent and received are RC4-encrypted with that key. authCallback is stored by Auth
 * and receives every failure and the final result. The component stays inactive between logins.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Saga.JsonUtils;


namespace Saga
{
	public class Authentication : MonoBehaviour {

		#region singleton
		private static Authentication instance = null;
		/// <summary>
		/// Creates a persistent GameObject with this component on first access. Unity runs Awake
		/// inside AddComponent, so Awake still sees instance as null, assigns it and calls
		/// Initialize before the getter's own assignment runs.
		/// </summary>
		public static Authentication Instance
		{
			get{
				if( instance == null )
				{
					GameObject obj = new GameObject();
					obj.name = "Authentication";
					instance = obj.AddComponent<Authentication> ();
					DontDestroyOnLoad(obj);
                }
				return instance;
			}
		}
        #endregion

        private string authUrl;
        private System.Action<IMessage> authCallback = null;
        /// <summary>
        /// Set only by ReceiveMaintenanceNotification; it stays 0 until a notice carries
        /// maintenance_mode.
        /// </summary>
        public int MaintenanceMode { get; private set; }
        public string MaintenanceEndDate { get; private set; }


        public static bool IsDeveloperMode = false;

        /// <summary>
        /// Holds the handler registered with Network while a login is in progress; it is null
        /// otherwise.
        /// </summary>
        private SessionBase.EventHandler packetDispatchHandler = null;


		#region unity lifecycle
		/// <summary>
		/// Any later copy, such as one placed in a scene after the singleton exists, destroys its
		/// own GameObject, so only the first instance survives.
		/// </summary>
		void Awake () {
			if( instance == null ) {
				instance = this;
				Initialize ();
				DontDestroyOnLoad(this.gameObject);
			}
			else {
				Destroy(this.gameObject);
			}
		}
		#endregion

		#region private methods
		private void Initialize()
		{
			authCallback = null;
			MaintenanceMode = 0;
			MaintenanceEndDate = null;
            // Deactivates the object right after creation. Auth turns it back on because
            // ReceiveAuthHello starts a coroutine, and Unity refuses to start one on an inactive
            // GameObject.
            this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Forwards both server replies and locally built result messages to the caller of Auth.
		/// When no callback is stored, the message is dropped.
		/// </summary>
		public void NotifyAuthCallback(IMessage _msg)
		{
			if (authCallback != null) {
				authCallback (_msg);
			} else {
			}
		}

        /// <summary>
        /// Closes any open auth, game or battle server connection so the login starts with no live
        /// connection, then connects to _authUrl. ReceiveVersionCheck may call this again with a
        /// new URL and the same callback.
        /// </summary>
        public void Auth(string _authUrl, Action<IMessage> _authCallback)
		{
			if( Network.Instance.AuthServer.IsConnected() )
				Network.Instance.AuthServer.Disconnect();
			if( Network.Instance.GameServer.IsConnected() )
				Network.Instance.GameServer.Disconnect();
			if( Network.Instance.ConnectBattleServer.IsConnected() )
				Network.Instance.ConnectBattleServer.Disconnect();

			if( this.gameObject.activeSelf == false )
                this.gameObject.SetActive(true);

			// The packet handler is built and registered once per login. ReceiveAuthInformation
			// unregisters it and resets the field, so the next Auth registers it again.
			if (packetDispatchHandler == null) {
				packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			}

			authCallback = _authCallback;
			Network.Instance.AuthServer.Url = _authUrl;
			Network.Instance.AuthServer.Connect();
		}
        #endregion

        #region DispatchPacket listener
        [PacketDispatch( 105 )]
        public PacketResult ReceiveVersionCheck( IMessage _msg )
        {
            // Failures go straight to the caller and stop the handshake; each step handler below
            // returns early in the same way.
            if( _msg.IsStateOK == false ) {
                NotifyAuthCallback( _msg );
                return PacketResult.SUCCESS;
            }

            if (_msg.MessageData.ContainsKey("res_addr") && _msg.MessageData.ContainsKey("res_hash")) {
                string resAddr = _msg.MessageData["res_addr"].ToString();
                string resHash = _msg.MessageData["res_hash"].ToString();
                ResourceManager.Instance.SetResUrl(resAddr, resHash);
            }

            if (_msg.MessageData.ContainsKey("auth_addr") && _msg.MessageData.ContainsKey("auth_port")) {
                string authAddr = _msg.MessageData["auth_addr"].ToString();
                string authPort = _msg.MessageData["auth_port"].ToString();

                this.authUrl = string.Format("ws://{0}:{1}", authAddr, authPort);
                // The chosen auth URL is persisted in the encrypted prefs under KEY_AUTH_SERVER.
                EncryptedPlayerPrefs.SetString(EncryptedPlayerPrefs.KEY_AUTH_SERVER, this.authUrl);

                // Re-entering Auth closes the current auth connection and reuses authCallback.
                // Because packetDispatchHandler is already set, the handler is not registered
                // twice.
                this.Auth(this.authUrl, this.authCallback);
            } else {
                Dictionary<string, string> device_info = DeviceInfo.GetDeviceInfo();

                Dictionary<string,object> init_param = new Dictionary<string, object>
                {
                    {"time_zone", device_info["timeZone"]},
                };
                Network.Instance.AuthServer.Send2( PacketMessage.Create( 101, init_param ) );
            }
            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Discards any previous RSA key pair and starts a new one. It then yields one frame at a
        /// time until RsaKeyPair is non-null and sends the PEM public key as packet 102. The loop
        /// has no timeout, so nothing is sent until the pair exists.
        /// </summary>
        private System.Collections.IEnumerator ExchangeKey() {
            RSAUtils.ClearKeyPair();
            RSAUtils.CreatePublicAndPrivateKeyPair();

            while (RSAUtils.RsaKeyPair == null) { yield return null; }
            // サーバへ送る検証用パラメータの作成
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("rsa_public_key", RSAUtils.PublicKeyPem);

            // サーバへ送信
            PacketMessage msg = PacketMessage.Create(102, param);
            Network.Instance.AuthServer.Send2(msg);
        }

        [PacketDispatch( 101 )]
        public PacketResult ReceiveAuthHello( IMessage _msg )
        {
            if( _msg.IsStateOK == false ) {
                NotifyAuthCallback( _msg );
                return PacketResult.SUCCESS;
            }

            // Key generation may span frames, so it runs as a coroutine on this component; this is
            // why the GameObject has to be active at this point.
            this.StartCoroutine(this.ExchangeKey());
            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Builds packet 103 from the account in volatile storage, or from fixed values on a first
        /// login (empty hashcode, player_id 0, device time zone), plus device and platform fields.
        /// The fields are serialized to JSON, RC4-encrypted and sent base64-encoded as the single
        /// field __enc__. _msg is not read.
        /// </summary>
        private void SendAuthorizationInformation(IMessage _msg)
        {
            // サーバへ送るパラメータの作成
            var mainparam = new Dictionary<string, object>();
            var param = new Dictionary<string, object>();

            // 認証済みかどうかを判定するためのアカウント情報を設定
            var account = Account.LoadFromVolatileStorage();
            Dictionary<string, string> device_info = DeviceInfo.GetDeviceInfo();
            if (account == null) {
                param.Add("account_id", "ffffffff-ffff-ffff-ffff-ffffffffffff");
                param.Add("hashcode", String.Empty);
                param.Add("player_id", 0);
                param.Add("time_zone", device_info["timeZone"]);
            }
            else {
                param.Add("account_id", account.accountId);
                param.Add("hashcode", account.hash);
                param.Add("player_id", account.playerId);
                param.Add("time_zone", account.timeZone);
            }

            param.Add("device_id", device_info["deviceUniqueIdentifier"]);
            param.Add("platform_id", 2);
            param.Add("version", 102);
            param.Add("os_version", device_info["operatingSystem"]);
            param.Add("device_name", device_info["deviceModel"]);
            param.Add("locale", device_info["language"]);

            // 共通鍵を用いて暗号化
            RC4 rc = new RC4();
            // SharedKey must already hold the key decrypted in ReceiveExchangeKey, which is why
            // packet 103 is sent only after a successful 102 reply.
            rc.SetKey(RSAUtils.SharedKey);
            string unenc = CustomJson.SerializeObject(param);
            byte[] enc = rc.Encrypt(unenc);

            // base64エンコードして文字列として設定
            string encstr = System.Convert.ToBase64String(enc);
            mainparam.Add("__enc__", encstr);

            // サーバへ送信
            PacketMessage msg = PacketMessage.Create(103, mainparam);
            Network.Instance.AuthServer.Send2(msg);
        }

        /// <summary>
        /// Decodes the base64 shared_key, decrypts it with the private half of the pair made in
        /// ExchangeKey and stores it for RC4. If shared_key is absent, the previous SharedKey is
        /// left as it was. Then either AteamidManager sends its sync request or the normal 103
        /// authorization is sent.
        /// </summary>
        [PacketDispatch( 102 )]
        public PacketResult ReceiveExchangeKey( IMessage _msg )
        {
            if( _msg.IsStateOK == false ) {
                NotifyAuthCallback( _msg );
                return PacketResult.SUCCESS;
            }

            if (_msg.MessageData.ContainsKey("shared_key")) {
                string sharedKey = _msg.MessageData["shared_key"].ToString();
                //base64decode
                byte[] sc = System.Convert.FromBase64String(sharedKey);
                //復号化
                byte[] res = RSAUtils.Decrypt(sc);
                //復号化した鍵をセット
                RSAUtils.SharedKey = res;
            }

            if (AteamidManager.Instance.syncUserFlag) { 
                AteamidManager.Instance.SendSyncUser();
            } else { 
                SendAuthorizationInformation (_msg);
            }

            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Final step: collects account and server fields, decrypts those listed in __enc__ and
        /// closes the auth connection. It then ends in one callback: key failure (type 100,
        /// state_code 2, result 2), missing game server address (type 1, state_code 2) or success
        /// (type 100, state_code 1, result 1). Only the success message reports IsStateOK.
        /// </summary>
        [PacketDispatch( 103 )]
        public PacketResult ReceiveAuthInformation( IMessage _msg )
        {
            if( _msg.IsStateOK == false ) {
                NotifyAuthCallback( _msg );
                return PacketResult.SUCCESS;
            }

            string accountId    = string.Empty;
            string encAccountId = string.Empty;        // enc利用時のアカウントIDバックアップ
            string hashCode     = string.Empty;
            int    playerId     = 0;
            string connectAddr  = null;
            string connectAdminAddr = null;
            string timeZone     = string.Empty;

            if( _msg.MessageData.ContainsKey( "account_id" ) )
            {
                accountId = _msg.MessageData["account_id"].ToString();
                // encAccountId keeps account_id exactly as received, before the decryption below
                // replaces accountId; this raw value is what gets stored under KEY_ENC_ACCOUNT_ID.
                encAccountId = accountId;       // enc利用時のアカウントIDバックアップ
            }
            if( _msg.MessageData.ContainsKey( "hashcode" ) )
            {
                hashCode = _msg.MessageData["hashcode"].ToString();
            }
            if( _msg.MessageData.ContainsKey( "player_id" ) )
            {
                // player_id goes through ToString and Convert.ToInt32, so a non-numeric value
                // throws here.
                playerId = Convert.ToInt32( _msg.MessageData["player_id"].ToString() );
            }


            if( _msg.MessageData.ContainsKey( "server_addr") &&
                _msg.MessageData.ContainsKey( "server_port"))
            {
                string connectServerAddr = _msg.MessageData[ "server_addr"].ToString();
                string connectServerPort = _msg.MessageData[ "server_port"].ToString();
                connectAddr = string.Format( "ws://{0}:{1}", connectServerAddr, connectServerPort );

            }
            // The admin server address is read only in debug builds.
            if (Debug.isDebugBuild && _msg.MessageData.ContainsKey("admin_server_addr") &&
                                      _msg.MessageData.ContainsKey("admin_server_port"))
            {
                string connectServerAddr = _msg.MessageData["admin_server_addr"].ToString();
                string connectServerPort = _msg.MessageData["admin_server_port"].ToString();
                connectAdminAddr = string.Format("ws://{0}:{1}", connectServerAddr, connectServerPort);
            }

            if (_msg.MessageData.ContainsKey("openfire_addr")) {
                Toad.XMPP.XMPPWrapper.serverUri = _msg.MessageData["openfire_addr"].ToString();
            }

            if (_msg.MessageData.ContainsKey("openfire_port")) {
                Toad.XMPP.XMPPWrapper.port = _msg.MessageData["openfire_port"].ToInt();
            }

            //サーバからデータを受け取り、保存する
            if (_msg.MessageData.ContainsKey("time_zone")) {
                timeZone      = _msg.MessageData["time_zone"].ToString();
            }

            // 暗号化フィールドのデコード
            bool isSecretKeyLost = false;
            // __enc__ is a list of field names whose values are base64 RC4 ciphertext under
            // SharedKey. Only account_id and hashcode replace the plain values read above; other
            // listed names are decrypted and discarded, and names missing from the message are
            // skipped.
            if (_msg.MessageData.ContainsKey("__enc__")){
                IList enckeys = (IList)_msg.MessageData["__enc__"];
                foreach (string key in enckeys) {
                    if (_msg.MessageData.ContainsKey(key)) {
                        byte[] sc = System.Convert.FromBase64String(_msg.MessageData[key].ToString());
                        RC4 rc = new RC4();
                        rc.SetKey(RSAUtils.SharedKey);
                        try {
                            string enc = rc.Decrypt(sc);
                            if ("account_id".Equals(key)) {
                                accountId = enc;
                            } else if ("hashcode".Equals(key)) {
                                hashCode = enc;
                            }

                        } catch (KeyNotException) {
                            isSecretKeyLost = true;
                        }
                    }
                }
            }

            // The handler is removed and the auth connection closed on every path past the state
            // check, so later packets of these types no longer reach this object.
            if (this.packetDispatchHandler != null) {
                Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
                this.packetDispatchHandler = null;
            }

            Network.Instance.AuthServer.Disconnect();

            // 鍵情報が壊れていた場合強制リセット
            if (isSecretKeyLost) {
                NotifyAuthCallback(
                    PacketMessage.Create( 100,
                               new Dictionary<string, object>{
                                    {"state_code", 2},
                                    {"result", 2},
                                }
                        )
                    );
                return PacketResult.SUCCESS;
            }

            //サーバからデータを受け取り、保存する
            Account newAccount   = new Account();
            newAccount.playerId  = playerId;
            newAccount.accountId = accountId;
            newAccount.hash      = hashCode;
            newAccount.timeZone  = timeZone;
            newAccount.DispDebugLog();

            // The new account replaces both stored copies even when the game server address turns
            // out to be missing below.
            newAccount.SaveForVolatileStorage(true);
            newAccount.SaveForInvolatileStorage(true);

            EncryptedPlayerPrefs.SetString(EncryptedPlayerPrefs.KEY_ENC_ACCOUNT_ID, encAccountId);
            EncryptedPlayerPrefs.Save();

            //ゲームサーバへの接続情報を渡す
            if( string.IsNullOrEmpty( connectAddr ) == false ) {
                if( Network.Instance.GameServer.Url.Equals( connectAddr ) == false )
                    Network.Instance.GameServer.Url = connectAddr;

                Network.Instance.GameServer.Connect();
            }
            else {
                NotifyAuthCallback(
                    PacketMessage.Create( 1,
                               new Dictionary<string, object>{
                                    {"state_code", 2},
                                }
                        )
                    );
                return PacketResult.SUCCESS;
            }


            // The success callback is sent right after Connect is requested, and the object is
            // then deactivated until the next Auth.
            NotifyAuthCallback(
                PacketMessage.Create( 100,
                           new Dictionary<string, object>{
                                {"state_code", 1},
                                {"result", 1},
                            }
                    )
                );

            this.gameObject.SetActive( false );
            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Stores the maintenance state from packet 6. Both values are reset first, so a notice
        /// without a field clears any earlier value back to 0 or null.
        /// </summary>
        [PacketDispatch(6)]
        public PacketResult ReceiveMaintenanceNotification(IMessage _msg) {
            MaintenanceMode = 0;
            if (_msg.MessageData.ContainsKey("maintenance_mode")) {
                MaintenanceMode = (_msg.MessageData["maintenance_mode"]).ToInt();
            }
            MaintenanceEndDate = null;
            if (_msg.MessageData.ContainsKey("local_maintenance_end_date")) {
                MaintenanceEndDate = _msg.MessageData["local_maintenance_end_date"].ToString();
            }
            return PacketResult.SUCCESS;
        }
        #endregion
    }
} // namespace Saga
