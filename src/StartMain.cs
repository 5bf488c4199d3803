/*
 * Drives the title screen. Awake closes any open server connections, resets network parameters,
 * loads the start and error texts, stores the launch intent's data string and registers this
 * object as a packet handler. The start button logs in with the stored account, offers to restore
 * an involatile account, or starts an account transfer. Login authenticates and then runs
 * SetUpResourceManager, which waits for the asset bundle check, confirms tutorial progress and
 * downloads updates before moving to the tutorial or the home scene. Authentication errors are
 * mapped by state code to dialogs that also disconnect and reset the network.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Frog.AssetBundles;
using SmartBeat;
using Toad;

namespace Saga
{
	public class StartMain : MonoBehaviour 
	{
		private const string TEXT_FILE_START = "start";
		private const string TEXT_FILE_ERROR = "error";

		[SerializeField]
		private Text								versionText;
		[SerializeField]
		private Text								buildDateText;

		[SerializeField]
		private GameObject							logText;
		
		[SerializeField]
		private Text								textSupportButton;
		[SerializeField]
		private Text								textTransferButton;
		
		[SerializeField]
		private InputField							inputAuthServer;
		[SerializeField]
		private InputField							inputResServer;
		
		[SerializeField]
		private InputField							inputPlayerId;
		
		// for debug
		[SerializeField]
		private GameObject debugWindow;
		
		/// <summary>
		/// Created from this object in Awake and unregistered once post-login setup finishes, so
		/// the PacketDispatch methods below stop receiving packets after the title flow.
		/// </summary>
		private SessionBase.EventHandler			packetDispatchHandler;

		[SerializeField]
		private SmartBeatBehaviour					smartBeatObject;

		/// <summary>
		/// Read once when the component is created. A stored value replaces the default address for
		/// both Login and the transfer setup.
		/// </summary>
		private string authUrl						= EncryptedPlayerPrefs.GetString(EncryptedPlayerPrefs.KEY_AUTH_SERVER, "ws://gw.game.example:9000");

		/// <summary>
		/// Shared flag: ConfirmTutorial clears it and polls it, and ReceiveTutorialGetProgress sets
		/// it when the 2301 reply is OK.
		/// </summary>
		private bool isConfirmdTutorial				= false;

		private void Awake() 
		{	
			// Disconnecting all three servers and then calling ParameterInitialization gives the
			// network a fresh state each time the title scene starts.
			if (Network.Instance.GameServer.IsConnected())
			{
				Network.Instance.GameServer.Disconnect();
			}

			if (Network.Instance.ConnectBattleServer.IsConnected())
			{
				Network.Instance.ConnectBattleServer.Disconnect();
			}

			if (Network.Instance.AuthServer.IsConnected())
			{
				Network.Instance.AuthServer.Disconnect();
			}

			Network.Instance.ParameterInitialization();
			
			Account _localAccount				= Account.LoadFromVolatileStorage();

			// A player ID of 0 means no stored player, so the plugins receive an empty string
			// instead of "0".
			string _playerId			= _localAccount.playerId != 0 ? _localAccount.playerId.ToString() : string.Empty;
			SuiroPlugin.Instance.setEnvProd(true);
			SuiroPlugin.Instance.setLocale("JP");
			SuiroPlugin.Instance.sendUserInfo(_playerId);
            
			this.smartBeatObject.SetUserId(_playerId);

			UIInputCanvas.Initialize(gameObject);
			PerformanceMonitor.Instance.Initialize();
			SchemeReceiver.Instance.Initialize();
			
			I18n _i18n							= I18n.Instance;
			_i18n.LoadFromResourcesFolder(TEXT_FILE_START);
			_i18n.LoadFromResourcesFolder(TEXT_FILE_ERROR);
			// Removes a chat root left over from an earlier scene, if one exists.
			GameObject _uiChatRoot				= GameObject.Find("UIChatRoot");
			if (_uiChatRoot	!= null)
			{
				Destroy(_uiChatRoot);
			}

			this.versionText.text				= string.Format("Ver {0}", "1.0.0");
			this.textSupportButton.text			= _i18n.t("support", TEXT_FILE_START);
			this.textTransferButton.text		= _i18n.t("transfer", TEXT_FILE_START);
			this.logText.SetActive(false);

			// Fetches the launching activity's intent through Unity's Android JNI bridge to read
			// its data string.
			using (AndroidJavaClass _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				AndroidJavaObject _androidJavaObject = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject _intent = _androidJavaObject.Call<AndroidJavaObject>("getIntent");

				String _dataString = _intent.Call<String>("getDataString");
				// Kept for SchemeReceiver.InitialCheckScheme, which opens it once the game data is loaded.
				PlayerPrefs.SetString("galrozo", _dataString ?? string.Empty);
			}

			// Replies to 2301 and 90002 are dispatched to methods of this object, so registration
			// comes before any request is sent.
			this.packetDispatchHandler			= Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);

			NativePluginManager.Instance.Initialize(NativePluginManager.NativePluginFeatures.GAME_SERVICES);
			// Game services sign-in is attempted only while the "first_login_cancel_gameservices"
			// value is unset or empty.
			string hit1stLoginCancelGameServicesFlg = EncryptedPlayerPrefs.GetString("first_login_cancel_gameservices", string.Empty);
			if (string.IsNullOrEmpty(hit1stLoginCancelGameServicesFlg))
			{
				NativePluginManager.Instance.AuthenticateGameServices();
			}

			GameManager.Instance.Initialize();

			Saga.Tutorials.Tutorial.Kill();

			LoadingManager.Instance.FadeIn(0.2f, false);
		}
		
		private void Start() 
		{
			EncryptedPlayerPrefs.DeleteKey("main_menu_visible");

			PerformanceSetting.Initialize();

			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.MAIN_THEMA);
			
			// キャッシュクリアボタン押下
			bool _cacheClear					= Convert.ToBoolean(EncryptedPlayerPrefs.GetInt("cache_clear", 0));
			// The flag is reset and saved before the clear starts, so a clear that was requested
			// once runs on this launch only.
			if (_cacheClear == true)
			{
				EncryptedPlayerPrefs.SetInt("cache_clear", 0);
				EncryptedPlayerPrefs.Save();

				StartCoroutine(this.CacheClear());
			}
		}

		void Update() 
		{
			// The back key is ignored while the loading overlay is shown.
			if (LoadingManager.Instance.IsShowLoading)
			{
				return;
			}
			
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Registered back-key actions take priority. Only when none are registered does
				// Escape ask to quit, and only a YES answer quits.
				if (SceneManager.Instance.GetBackKeyActionCount() > 0)
				{
					SceneManager.Instance.CallBackKeyActionEvent();
				}
				else
				{
					MessageBox.Show(I18n.Instance.t("end_confirmation", TEXT_FILE_START),
									delegate(object _sender, MessageBoxConst.MsgBoxResult _result) {
										if(MessageBoxConst.MsgBoxResult.YES == _result){
											Application.Quit();            
										}
									},
									MessageBoxConst.MsgBoxButton.YES_NO);
				}
			}
		}
		
		private IEnumerator Authed(Action _resultCallback)
		{
			// The callback runs only after setup completes. If a download error stops this
			// object's coroutines, the callback is never called.
			yield return StartCoroutine(this.SetUpResourceManager());
			
			if(_resultCallback != null)
				_resultCallback();// 認証完了通知
		}
        
        private IEnumerator ConfirmTutorial()
        {
			// Waits in order for a game server connection, the 2301 reply, and the tutorial
			// definitions. If the 2301 reply is not OK, the flag stays false and this coroutine
			// keeps waiting.
			this.isConfirmdTutorial = false;

            while (!Network.Instance.GameServer.IsConnected())
            {
                yield return null;
            }

            SendTutorialGetProgress();

            while (!this.isConfirmdTutorial)
            {
                yield return null;
            }

            yield return StartCoroutine(Saga.Tutorials.Tutorial.LoadDefines());
            while (!Saga.Tutorials.Tutorial.ready)
            {
                yield return null;
            }
        }

		/// <summary>
		/// チュートリアルの取得進捗確認
		/// </summary>
		public void SendTutorialGetProgress()
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(2301, null, 30));
		}

		/// <summary>
		/// チュートリアルの受信
		/// </summary>
		/// <param name="_msg"></param>
		[PacketDispatch(2301)]
		public PacketResult ReceiveTutorialGetProgress(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}

			// The cast requires "tutorials" to hold a Dictionary<string, object>; any other type
			// throws InvalidCastException.
			Saga.Tutorials.Tutorial.InitializeCurrentProgresses((Dictionary<string, object>)_msg.MessageData["tutorials"]);
			
			this.isConfirmdTutorial = true;

			return PacketResult.SUCCESS;
		}

		private IEnumerator SetUpResourceManager()
		{
			// Both handlers stay registered for the whole setup. This object's handler stops every
			// coroutine here, so the unregister calls at the end run only when setup ends
			// normally.
			Singleton<ResourceManager>.Instance.RegisterErrorEventHandler(ResourceManager.ResourcesDownloadErrorHandler);
			Singleton<ResourceManager>.Instance.RegisterErrorEventHandler(this.ResourcesDownloadErrorHandler);
			
			// for First installation, try to update 
			Singleton<ResourceManager>.Instance.ResetState();

			// A check is started only from UNCHECKED; the loop then waits until the check finishes in
			// any other state.
			if(Singleton<ResourceManager>.Instance.GetUpdateState().state == AssetBundleManager.UpdateState.UNCHECKED)
			{
				Singleton<ResourceManager>.Instance.CheckAssetBundles();
			}

			// The check is done in any state other than UNCHECKED and UPDATE_CHECKING.
			while (Singleton<ResourceManager>.Instance.GetUpdateState().state == AssetBundleManager.UpdateState.UNCHECKED
			    || Singleton<ResourceManager>.Instance.GetUpdateState().state == AssetBundleManager.UpdateState.UPDATE_CHECKING)
			{
				yield return null;
			}

            // Tutorial progress is confirmed after the update check and before any download,
            // whether or not an update is needed.
            yield return this.StartCoroutine(this.ConfirmTutorial());

            // Only the UPDATE state downloads. Any other finished state goes straight to
            // unregistering the handlers.
            if (Singleton<ResourceManager>.Instance.GetUpdateState().state == AssetBundleManager.UpdateState.UPDATE)
			{
				bool _isUpdateStart = false;
				bool _isDownloadAssets = false;
				
				Singleton<ResourceManager>.Instance.UpdateAssetBundles(false);

				bool _firstLoading = true;
				// The loading-screen resources are fetched first. The callback clears
				// _firstLoading, so the loop below waits for them before the download screen fades
				// in.
				Dictionary<string, AssetType> loadResourceList = new Dictionary<string, AssetType>()
				{
					{ LoadingManager.WEIGHT_FILE_BASE, AssetType.COMMON},
					{ LoadingManager.WEIGHT_FILE_CHARACTER, AssetType.COMMON},
					{ LoadingManager.WEIGHT_FILE_TIPS, AssetType.COMMON},
					{ LoadingManager.WEIGHT_FILE_EVENT, AssetType.COMMON },
				};

				Singleton<ResourceManager>.Instance.GetAssetBundle(loadResourceList, false,
				(_pathes) =>
				{
					_firstLoading = false;
				});

				while (_firstLoading)
				{
					yield return null;
				}
				
				LoadingManager.Instance.FadeOutWithDownloading(true);
				while (LoadingManager.Instance.isFadeing)
				{
					yield return null;
				}

				// まだダウンロードが完了していないのならダウンロード再開する.
				if (_isDownloadAssets)
				{
					Singleton<ResourceManager>.Instance.UpdateAssetBundles(true);
				}

				// Only UPDATED ends this loop. On a download error, ResourcesDownloadErrorHandler
				// ends it through StopAllCoroutines.
				while (Singleton<ResourceManager>.Instance.GetUpdateState().state != AssetBundleManager.UpdateState.UPDATED)
				{
					yield return null;
				}	
			}
			
			Singleton<ResourceManager>.Instance.UnRegisterErrorEventHandler(ResourceManager.ResourcesDownloadErrorHandler);
			Singleton<ResourceManager>.Instance.UnRegisterErrorEventHandler(this.ResourcesDownloadErrorHandler);
		}
		
		private IEnumerator CacheClear()
		{
			// Every step here runs in one frame: the loading overlay is shown, the cache is
			// cleared, the state is reset, and the overlay is hidden again.
			LoadingManager.Instance.ShowLoading(1.0f);
			
			Singleton<ResourceManager>.Instance.CacheClear();
			Singleton<ResourceManager>.Instance.ResetState();
			
			LoadingManager.Instance.HideLoading();
			
			yield break;
		}

		/// <summary>
		/// ログイン開始ボタン押下
		/// </summary>
		public void OnStartButton()
		{
			Account localAccount = Account.LoadFromVolatileStorage();
			localAccount.DispDebugLog();
			// With a volatile account, the game logs in directly. Without one, a stored involatile
			// account is offered for restore: YES copies it to volatile storage and logs in, and
			// NO starts a transfer. Without either account, a transfer starts.
			if (localAccount.isEmpty)
			{
				// ローカルアカウント設定なし
				Account involatileAccount						= Account.LoadFromInvolatileStorage();
				if (involatileAccount.isEmpty == false)
				{
					// 不揮発なアカウント設定あり → 引き継ぎ or 移転済みダイアログを表示する
					MessageBox.Show(I18n.Instance.t("system_confirm_transfer", TEXT_FILE_START),
					                null, delegate(object sender, MessageBoxConst.MsgBoxResult result)
					{
						// YES
						if (MessageBoxConst.MsgBoxResult.YES == result)
						{
							// ローカルストレージへ記録して、Loginへ移行
							involatileAccount.SaveForVolatileStorage(true);
							Login();
						}
						else
						{
							// 引き継ぎ開始へ
							SyncUserAteamid();
						}
					}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.YES_NO);
				}
				else
				{
					// 引き継ぎ開始へ
					SyncUserAteamid();
				}
			}
			else
			{
				// ローカルアカウント設定あり
				Login();
			}
		}

		/// <summary>
		/// Ateamidで引き継ぎ移行処理開始
		/// </summary>
		void SyncUserAteamid()
		{
			// YES registers EndSyncUser as the completion callback with authUrl and opens the
			// transfer information popup; NO runs the normal Login.
			TransferAteamidPerformPopup popup				= TransferAteamidPerformPopup.Show(delegate(MessageBoxConst.MsgBoxResult result)
			                                                                                          {
				// YES : ateamidで引き継ぎ処理開始
				if(MessageBoxConst.MsgBoxResult.YES == result)
				{
					// ユーザーデータ設定開始
					Singleton<AteamidManager>.Instance.SetSyncUserSettings(authUrl,
					                                                       EndSyncUser);
                    InformationPopup _popup = InformationPopup.Show(980, 660);
                    _popup.LoadRequestTransfer();
				}
				else
				{
					// NO ： 通常Login処理を開始
					Login();
				}
			});
			// Parents the popup under this object and keeps its local layout, because
			// worldPositionStays is false.
			popup.transform.SetParent(transform, false);
		}

		/// <summary>
		/// 引き継ぎ処理完了時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="resultMsg"></param>
		private void EndSyncUser(object sender, IMessage resultMsg)
		{
			// State 1 shows a success box and logs in after OK, and 2104 shows the transfer end
			// dialog. Every other state goes through the same error mapping as authentication.
			switch (resultMsg.StateCode)
			{
				case 1:
					// 転送成功 OK→Login()→Authの成功で移動
					MessageBox.Show(I18n.Instance.t("transfer_perform_success", TEXT_FILE_START),
	                                string.Empty, delegate(object sender_success, MessageBoxConst.MsgBoxResult result_success)
		            {
						Login();
					},TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK);

					break;
					
				case 2104:
					TransferAteamidEndDialog.Show(resultMsg.StateCode);
					break;

				default:
					AuthenticationErrorMessages(resultMsg);
					break;
			}
		}

		private void RequestApplicationUpdate()
		{
			MessageBox.Show(I18n.Instance.t("system_need_app_update", TEXT_FILE_ERROR), 
				delegate (object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					if (MessageBoxConst.MsgBoxResult.YES == _result)
					{
						Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
					}
				},
				MessageBoxConst.MsgBoxButton.YES_NO);
				// The disconnect and reset follow Show directly, so they do not depend on the
				// user's answer.
				if (Network.Instance.AuthServer.IsConnected())
				{
					Network.Instance.AuthServer.Disconnect();
				}
				Network.Instance.ParameterInitialization();
		}

		private void UnderMaintenanceServer()
		{
			string messageText			= I18n.Instance.t("system_maintenace", TEXT_FILE_ERROR);
			// The end date is appended only when Authentication reports a non-empty one.
			if(!string.IsNullOrEmpty(Authentication.Instance.MaintenanceEndDate))
			{
				messageText	+= " \n\n";
				messageText	+= string.Format(I18n.Instance.t("system_maintenace_end_date", TEXT_FILE_ERROR), Authentication.Instance.MaintenanceEndDate);
				}
			MessageBox.Show(messageText, 
				null,
				null, 
				TextAnchor.MiddleCenter, 
				MessageBoxConst.MsgBoxButton.OK);

			if (Network.Instance.AuthServer.IsConnected())
			{
				Network.Instance.AuthServer.Disconnect();
			}
			Network.Instance.ParameterInitialization();
			
			// Unlike the timeout and failure paths, this path also hides the loading overlay
			// itself.
			LoadingManager.Instance.HideLoading();
		}

		private void AuthenticationTimeout()
		{
			MessageBox.Show(I18n.Instance.t("error_timeout", TEXT_FILE_ERROR), 
				null,
				null, 
				TextAnchor.MiddleCenter, 
				MessageBoxConst.MsgBoxButton.OK);

			if (Network.Instance.AuthServer.IsConnected())
			{
				Network.Instance.AuthServer.Disconnect();
			}
			Network.Instance.ParameterInitialization();
		}

		private void AuthenticationFailure()
		{
			MessageBox.Show(I18n.Instance.t("error_connection", TEXT_FILE_ERROR), 
				null,
				null,
				TextAnchor.MiddleCenter, 
				MessageBoxConst.MsgBoxButton.OK);

			if (Network.Instance.AuthServer.IsConnected())
			{
				Network.Instance.AuthServer.Disconnect();
			}
			Network.Instance.ParameterInitialization();
		}
		
		private void ResourcesDownloadErrorHandler(string _path, Frog.AssetBundles.WWWextention.WWWErrorCode _error, string _message)
		{
			// StopAllCoroutines ends SetUpResourceManager and Authed mid-way. Only this object's
			// handler is removed here, so the shared ResourceManager handler stays registered.
			this.StopAllCoroutines();
			
			Singleton<ResourceManager>.Instance.UnRegisterErrorEventHandler(this.ResourcesDownloadErrorHandler);
		}
		
		private void Login()
		{
			LoadingManager.Instance.ShowLoading(1.0f);
			logText.GetComponent<Text>().text = I18n.Instance.t("connecting", TEXT_FILE_START);
			logText.SetActive(true);
			
			// 認証処理
			Authentication.Instance.Auth(authUrl, delegate(IMessage _msg)
			                              {
											logText.SetActive(false);
										
											// A non-OK reply hides the overlay and goes through
											// the error mapping. OK replies with a packet type
											// other than 90002 or 100 leave the overlay shown.
											if (!_msg.IsStateOK)
											{
												LoadingManager.Instance.HideLoading();
												AuthenticationErrorMessages(_msg);
												return;
											}
											
											// ロビーからの切断メッセージを送ってきたとき
											if (_msg.PacketType == 90002)
											{
												LoadingManager.Instance.HideLoading();
												AuthenticationFailure();
											}
											// 認証が成功したら
											else if (_msg.PacketType == 100)
											{
												StartCoroutine(Authed(delegate()
				                                {
													// The start texts are unloaded once authentication
													// and setup have finished.
													I18n.Instance.Unload(TEXT_FILE_START);
													
													// チュートリアルアセットバンドルの取得
													if (Saga.Tutorials.Tutorial.isAvailable)
													{
														StartCoroutine(GameManager.Instance.InitializeGameData());
														StartCoroutine(Saga.Tutorials.Tutorial.SetUpForTutorial(delegate()
														{
															StartCoroutine(Saga.Tutorials.Tutorial.StartTutorial());
														}));
													}
													else
													{
														Singleton<ResourceManager>.Instance.Commit();

														HomeUIAnimationController.FromStartScene = true;

														SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
													}
													
													// Unregistered after either branch has started, so
													// the 2301 and 90002 handlers are no longer called.
													Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				                                }));
											}
										});
		}

		private void AuthenticationErrorMessages(IMessage _msg)
		{
			// 110 asks for an app update, 19 and 20 mean maintenance, and 3 means timeout. 111 to
			// 113 are bans, and every other code is a connection failure. The ban return value is
			// ignored, so a 111 without a remaining time shows nothing and leaves the connection
			// as it is.
			switch (_msg.StateCode)
			{
				case 110:
					RequestApplicationUpdate();
					break;
				case 19:
				case 20:
					UnderMaintenanceServer();
					break;
				case 3:
					AuthenticationTimeout();
					break;
                case 111:
                case 112:
                case 113:
                    AccountBanMessage.Show(_msg);
                    break;
				default:
					AuthenticationFailure();
					break;
			}
		}
        
		public void OnSupportButton()
		{
			SupportDialog.Show(delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
			{
				// Only the CACHE_CLEAR result starts a cache clear; every other result does
				// nothing here.
				if (MessageBoxConst.MsgBoxResult.CACHE_CLEAR == _result )
				{
					StartCoroutine(this.CacheClear());
				}
			});
		}

		/// <summary>
		/// 引き継ぎアイコン押下
		/// </summary>
		public void OnTransferButton()
		{
			AboutAteamidDialog.Show(delegate(object sender, MessageBoxConst.MsgBoxResult result) {});
		}

		public void OnSettingClearButton()
        {
            // authUrl was read when the component was created, so it keeps its value until the
            // scene is loaded again.
            EncryptedPlayerPrefs.DeleteAll();
        }

		public void OnCacheClearButton()
		{
			StartCoroutine(this.CacheClear());
		}

		/// <summary>
		/// 認証サーバからの切断
		/// </summary>
		/// <param name="_msg"></param>
		[PacketDispatch(90002)]
		public PacketResult ReceiveDisconnectAuthServer(IMessage _msg)
		{
			// リトライ処理が動いているなら無視
			if (Network.Instance.IsSessionFail && !Network.Instance.IsLinkSessionFail)
			{
				return PacketResult.SUCCESS;
			}

			MessageBox.Show(I18n.Instance.t("error_connection_retry", TEXT_FILE_ERROR), 
				null,
				null, 
				TextAnchor.MiddleCenter, 
				MessageBoxConst.MsgBoxButton.OK);

			// Hides the overlay, disconnects the auth and game servers and resets parameters,
			// which returns the screen to its pre-login state.
			LoadingManager.Instance.HideLoading();

			if (Network.Instance.AuthServer.IsConnected())
			{
				Network.Instance.AuthServer.Disconnect();
			}
			
			if (Network.Instance.GameServer.IsConnected())
			{
				Network.Instance.GameServer.Disconnect();
			}
			
			Network.Instance.ParameterInitialization();

			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// 認証サーバからのエラー通知
		/// </summary>
		/// <param name="_msg"></param>
		[PacketDispatch(1)]
		public PacketResult ReceiveErrorNotification(IMessage _msg)
		{
			// Error notifications from the auth server are acknowledged with SUCCESS and take no
			// further action here.
			return PacketResult.SUCCESS;
		}
	}
}
