/*
 * Links the player's account to an external member ID through a browser round trip and game-server
 * packets. CheckToken asks the server about an existing token and passes the state code to a
 * caller callback. RunProcessByScheme then reads the launch URL, keeps its "code=" segment and
 * acts on the stored processId. For REGIST_USER it asks the game server for a token, then chains
 * ReceivedGetToken, SendRegistUser and ReceivedRegistUser. For SYNC_USER it starts Authentication
 * and raises syncUserFlag; the flow then goes on through SendSyncUser and ends in
 * ReceivedSyncUser. processId, code and the callbacks are shared between calls, so they must be
 * set before the scheme arrives.
 */
using System.Collections.Generic;
using System;

namespace Saga
{
	public class AteamidManager : Singleton<AteamidManager>
	{
		/// <summary>
		/// Runs Initilize at construction so the packet handler is registered as soon as the
		/// singleton exists; nothing in this class ever sets initilized back to true.
		/// </summary>
		public AteamidManager() {
			this.initilized = false;
			Initilize();
		}
		public string clientId{get; private set;}
		public string ateamidUrl{get; private set;}
		public string ateamidHomeUrl{get; private set;}
		public bool initilized{get; private set;}
		public bool syncUserFlag{get; private set;}

		private string code;
		private string authUrl;
		private Action<object, int> registResultCallback;
		private Action<object, IMessage> performResultCallback;

		private SessionBase.EventHandler packetDispatchHandler;
		private ProcessId processId;

		public void Initilize()
		{
			this.syncUserFlag = false;

			// The null check keeps repeated Initilize calls from registering a second dispatcher;
			// later calls only reset syncUserFlag and reload the settings.
			if(this.packetDispatchHandler == null) {
				this.packetDispatchHandler = Network.Instance.GetPacketHandler (this);
				Network.Instance.RegisterPacketHandler (packetDispatchHandler);
			}

			this.clientId = "YOUR_CLIENT_ID";
			this.ateamidUrl = "http://member.example/oauth/authorize";
			this.ateamidHomeUrl = "http://member.example";

			// In debug builds the three settings are assigned again with the debug values,
			// replacing the ones just set.
			if(UnityEngine.Debug.isDebugBuild){
				// デバッグ用設定
				this.clientId = "YOUR_CLIENT_ID";
				this.ateamidUrl = "http://member.example/oauth/authorize";
				this.ateamidHomeUrl = "http://member.example";
			}
		}

		/// <summary>
		/// The default _processId of 0 is REGIST_USER. The callback and process are stored before
		/// sending so that ReceivedCheckToken and a later RunProcessByScheme see them. Loading is
		/// shown here, and ReceivedCheckToken hides it only when there is no callback.
		/// </summary>
		public void CheckToken(Action<object, int> _resultCallback = null, ProcessId _processId = 0)
		{
			LoadingManager.Instance.ShowLoading (1f);
			this.processId = _processId;
			this.registResultCallback = _resultCallback;
			Network.Instance.GameServer.Send2 (PacketMessage.Create((ushort)HttpStatusCodePlus.ATEAMID_CHECK_TOKEN));
		}

		[PacketDispatch(HttpStatusCodePlus.ATEAMID_CHECK_TOKEN)]
		public PacketResult ReceivedCheckToken(IMessage _msg)
		{
			// With a callback the loading indicator stays up, and the callback receives the raw
			// StateCode.
			if(registResultCallback != null) {
				registResultCallback(this, _msg.StateCode);
			} else {
				LoadingManager.Instance.HideLoading ();
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Switches processId to SYNC_USER so that the next RunProcessByScheme takes the sync
		/// branch; authUrl is passed later to Authentication.Auth.
		/// </summary>
		public void SetSyncUserSettings(string authUrl, Action<object, IMessage> _resultCallback = null)
		{
			this.authUrl = authUrl;
			this.performResultCallback = _resultCallback;
			this.processId = ProcessId.SYNC_USER;
		}

		/// <summary>
		/// スキームでのブラウザからのアプリ起動後にアテナメンバーIDの連携処理を行う
		/// </summary>
		public bool RunProcessByScheme(string _scheme)
		{
			LoadingManager.Instance.ShowLoading (1f);

			// Example: "ateamid/login?code=abc&state=x" splits into ["ateamid", "login",
			// "code=abc", "state=x"]. The first segment must equal "ateamid" exactly, and at least
			// two segments are required.
			string[] schemes = _scheme.Split (new char[]{'/', '?', '&'});
			if (schemes.Length < 2 || schemes [0] != "ateamid") {
				LoadingManager.Instance.HideLoading ();
				return false;
			}

			// The first segment containing "code=" decides the outcome. The whole segment, such as
			// "code=abc", is stored and sent, prefix included. If processId matches neither case,
			// the loop goes on and the method ends by hiding loading and returning false.
			foreach (string scheme in schemes) {
				if (scheme.Contains ("code=")) {
					this.code = scheme;

					switch(this.processId) {
					case ProcessId.REGIST_USER :
						Dictionary<string, object> sendData = new Dictionary<string, object>() {
							{"code", scheme}
						};
						Network.Instance.GameServer.Send2 (PacketMessage.Create((ushort)HttpStatusCodePlus.ATEAMID_GET_TOKEN, sendData));
						return true;
					case ProcessId.SYNC_USER :
						this.syncUserFlag = true;
						Authentication.Instance.Auth(this.authUrl, null);
						return true;
					}
				}
			}
			LoadingManager.Instance.HideLoading ();
			return false;
		}

		/// <summary>
		/// On success, registration follows at once and loading stays up until ReceivedRegistUser.
		/// On failure, the end dialog shows the state code and loading is hidden.
		/// </summary>
		[PacketDispatch(HttpStatusCodePlus.ATEAMID_GET_TOKEN)]
		public PacketResult ReceivedGetToken(IMessage _msg)
		{
			bool isSucceed = false;
			if(_msg.IsStateOK) {
				isSucceed = true;
				SendRegistUser();
			} else {
				TransferAteamidEndDialog.Show(_msg.StateCode);
			}

			if(!isSucceed) {
				LoadingManager.Instance.HideLoading ();
			}
			return PacketResult.SUCCESS;
		}

		public void SendRegistUser()
		{
			Network.Instance.GameServer.Send2 (PacketMessage.Create((ushort)HttpStatusCodePlus.ATEAMID_REGIST_USER));
		}

		/// <summary>
		/// The registered marker is written only on an OK reply, but the dialog and the hiding of
		/// loading happen on every reply.
		/// </summary>
		[PacketDispatch(HttpStatusCodePlus.ATEAMID_REGIST_USER)]
		public PacketResult ReceivedRegistUser(IMessage _msg)
		{
			if (_msg.IsStateOK) {
				EncryptedPlayerPrefs.SetString ("transfer_registered", "transfer_registered");
				EncryptedPlayerPrefs.Save ();
			}
			TransferAteamidEndDialog.Show(_msg.StateCode);
			LoadingManager.Instance.HideLoading ();
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Clearing syncUserFlag first means a caller that checks the flag sends this only once per
		/// scheme launch. Unlike the register path, this packet goes to AuthServer. code still
		/// carries the "code=" prefix kept by RunProcessByScheme.
		/// </summary>
		public void SendSyncUser()
		{
			// フラグを元に戻し、複数回実行されないようにしておく
			this.syncUserFlag = false;

			var deviceInfo = DeviceInfo.GetDeviceInfo();
			var osVersion = deviceInfo["operatingSystem"];
			var deviceName = deviceInfo["deviceModel"];

			Dictionary<string, object> sendData = new Dictionary<string, object>() {
				{ "code", this.code },
				{ "device_id", deviceInfo["deviceUniqueIdentifier"] },
				{ "platform_id", 2 },
				{ "os_version", osVersion },
				{ "device_name", deviceName },
				{ "locale", deviceInfo["language"] },
				{ "time_zone", deviceInfo["timeZone"] }
			};
			Network.Instance.AuthServer.Send2 (PacketMessage.Create((ushort)HttpStatusCodePlus.ATEAMID_SYNC_USER, sendData));
		}

		[PacketDispatch(HttpStatusCodePlus.ATEAMID_SYNC_USER)]
		public PacketResult ReceivedSyncUser(IMessage _msg)
		{
			// Each field is optional, and a missing one leaves the Account default. account_id and
			// hashcode arrive as Base64 text of RC4 data keyed with RSAUtils.SharedKey. They are
			// decoded, then decrypted.
			if (_msg.IsStateOK) {

				Account account =  new Account();

				//アカウントIDの暗号解除
				if (_msg.MessageData.ContainsKey("account_id")) {
					Byte[] byteEncryptdAccountId = System.Convert.FromBase64String (_msg.MessageData["account_id"].ToString ());
					RC4 rc4AccountId =  new RC4 ();
					rc4AccountId.SetKey (RSAUtils.SharedKey);
					account.accountId = rc4AccountId.Decrypt (byteEncryptdAccountId);
				}

				//hashcodeの暗号解除
				if (_msg.MessageData.ContainsKey("hashcode")) {
					Byte[] byteEncryptdHashcode = System.Convert.FromBase64String (_msg.MessageData["hashcode"].ToString ());
					RC4 rc4Hashcode =  new RC4 ();
					rc4Hashcode.SetKey (RSAUtils.SharedKey);
					account.hash = rc4Hashcode.Decrypt (byteEncryptdHashcode);
				}

				if (_msg.MessageData.ContainsKey("player_id")) {
					account.playerId = Convert.ToInt32(_msg.MessageData["player_id"].ToString ());
				}

				if (_msg.MessageData.ContainsKey("time_zone")) {
					account.timeZone = _msg.MessageData["time_zone"].ToString ();
				}

				// The account is written to both storages before the registered marker, so a
				// device marked registered has an account saved.
				account.SaveForVolatileStorage(true);
				account.SaveForInvolatileStorage(true);

				EncryptedPlayerPrefs.SetString ("transfer_registered", "transfer_registered");
				EncryptedPlayerPrefs.Save ();
			}

			// Loading is hidden and the callback runs whatever the outcome. The callback gets the
			// whole message and can read its state.
			LoadingManager.Instance.HideLoading ();

			if(performResultCallback != null) {
				performResultCallback(this, _msg);
			}

			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// REGIST_USER must stay 0, because CheckToken's default argument of 0 relies on it.
		/// </summary>
		public enum ProcessId : int
		{
			REGIST_USER = 0,
			SYNC_USER = 1,
		}

		public delegate PacketResult receiveDelegate(IMessage _msg);
	}
}
