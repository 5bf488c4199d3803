/*
 * Abstract base for scene controllers. Awake sets input and screen options, registers with
 * SceneManager, registers a packet handler and loads the scene's Lua script, then starts
 * SetUpForScene. That coroutine connects to the game server, sends packet 4 and waits for
 * ReceiveCheckUpdate to set checkVersion. It then initializes game data, the player header, chat,
 * guild listening, localization and the tutorial before raising readyForStart. Update polls the
 * back key and server maintenance each frame. PacketDispatch-tagged methods handle disconnects,
 * version mismatches and maintenance notices, many of them ending in a message box that reloads
 * START, and Dispose undoes the registrations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Saga
{
	/// <summary>
	/// Class base for Scenes.
	/// </summary>
	public abstract class SceneMainBase
		: LuaBaseBehaviour
			, System.IDisposable
			, Guild.IGuildListener
			, NotifyHandler.INotifyListener
			, ConnectBattleRequester.IConnectBattleListener
	{
		/// <summary>
		/// enum for Scene ID.
		/// </summary>
		private SceneManager.SceneId sceneId;

		/// <summary>
		/// Gets the current scene ID.
		/// </summary>
		protected SceneManager.SceneId SceneId
		{
			get { return this.sceneId; }
		}
		/// <summary>
		/// The multi touch enable.
		/// </summary>
		[SerializeField]
		private bool multiTouchEnable;

		/// <summary>
		/// The packet dispatch handler.
		/// </summary>
		private SessionBase.EventHandler packetDispatchHandler;

		/// <summary>
		/// Set only when UIRoot/GlobalPlayerHeader exists during setup, and otherwise stays null.
		/// Dispose uses it to remove the player listener.
		/// </summary>
		private GlobalPlayerHeader playerHeader;

		/// <summary>
		///  Check for preparing database and packet to class behaviour.
		/// </summary>
		protected bool readyForStart;

		/// <summary>
		/// Check Version.
		/// </summary>
		protected bool checkVersion;

		/// <summary>
		/// Check display Error Popup:
		/// </summary>
		private bool displayedErrorPopup = false;

		/// <summary>
		/// Stack pressed backbutton event.
		/// </summary>
		private System.Collections.Generic.Stack<Action> backButtonStack = new Stack<Action>();

		/// <summary>
		/// Gets a value indicating whether is displayed maintenance message.
		/// </summary>
		protected bool IsDisplayedMaintenanceMessage { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is displayed need application update message.
		/// </summary>
		protected bool IsDisplayedNeedApplicationUpdateMessage { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is displayed need resources update message.
		/// </summary>
		protected bool IsDisplayedNeedResourcesUpdateMessage { get; private set; }

		public abstract string GetTutorialName();
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected virtual void Awake()
		{
			// The order in Awake matters. The scene id is read before the Lua path is built and
			// before setup starts. The packet handler is registered before SetUpForScene connects,
			// so the reply to the version check can reach ReceiveCheckUpdate.
			UnityEngine.Input.multiTouchEnabled = this.multiTouchEnable;
			
			// Set Screen value.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// Setup UIInputCanvas.
			UIInputCanvas.Initialize(this.gameObject);
			
			// Get the current scene ID.
			this.sceneId = SceneManager.Instance.CurrentScene;
			// Set this instance as the current scene instance.
			SceneManager.Instance.SetDisposable(this);

			// Initialize back key action event.
			SceneManager.Instance.EnableBackKeyEvent(true);
			
			// Initialize for packet dispatal.
			this.packetDispatchHandler = Network.Instance.GetPacketHandler<SceneMainBase>(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			
			//LuaScriptの読み込み
			if(this.sceneId != SceneManager.SceneId.BOOTSTRAP){
				// The bootstrap scene gets no Lua script. For every other scene the script path is
				// formatted from the current scene name before SetUpLua and LuaAwake run.
				this.scriptName = string.Format(LuaManager.SCENE_MAIN_PATH, SceneManager.Instance.GetCurrentSceneName());
				this.SetUpLua();
				this.LuaAwake();
			}

			IsDisplayedMaintenanceMessage = false;
			IsDisplayedNeedApplicationUpdateMessage = false;
			IsDisplayedNeedResourcesUpdateMessage = false;
			
			// Set up for Scene.
			this.StartCoroutine(SetUpForScene());
		}
		/// <summary>
		/// Start this instance.
		/// </summary>
		protected virtual void Start()
		{
			LuaStart();
		}
        /// <summary>
        /// Update this instance.
        /// </summary>
        protected virtual void Update()
        {
			LuaUpdate();

			// Back-key handling waits internally for readyForStart, but the maintenance check
			// below runs from the very first frame.
			this.PressAndroidBackButton();
            this.CheckServerMaintenance();
        }

		/// <summary>
		/// Set up the specified scene. ( loading.database, make.Instance. ) 
		/// </summary>
		private IEnumerator SetUpForScene()
		{
            // A reservation flagged by ReceivePreMaintenanceNotification stops setup before any
            // connection attempt. The only way on from there is the popup's return to START.
            if (Network.Instance.GameServer.IsMaintenanceReservation)
            {
                IsDisplayedMaintenanceMessage = true;
                MessageBox.Show(I18n.Instance.t("system_maintenace_back_title", "error"), delegate (object _sender, MessageBoxConst.MsgBoxResult _result) {
                    SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
                },
                    MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);

                yield break;
            }

			// A redirect address stored by ReceivePreMaintenanceNotification replaces the server
			// URL. An existing connection is dropped so that the connect below uses the new
			// address.
			if(!string.IsNullOrEmpty(Network.Instance.GameServer.RedirectUrl))
			{
				Network.Instance.GameServer.Url = Network.Instance.GameServer.RedirectUrl;
				if( Network.Instance.GameServer.IsConnected() )
				{
					Network.Instance.GameServer.Disconnect();
				}
			}
			
			// Connect to Game server.
			if (!Network.Instance.GameServer.IsConnected()) {
				Network.Instance.GameServer.Connect();
			}			
			// The connection is polled once per frame. After more than 30 seconds, a message built
			// with packet_type 90002 for the GAME server is handed straight to
			// ReceiveDisconnectServer, so the normal disconnect handling applies, and setup ends
			// with readyForStart still false.
			DateTime timeout = TimeUtil.UtcNow;
			while (!Network.Instance.GameServer.IsConnected()) {
				double seconds = (TimeUtil.UtcNow - timeout).TotalSeconds;
				if (seconds > 30) {
					this.ReceiveDisconnectServer(PacketMessage.Create(90002, new Dictionary<string, object>() {
						{"packet_type", 90002},
						{"server_type", SessionBase.SERVER_TYPE.GAME},
					}));
					yield break;
				}
		
				yield return null;
			}


			// check game version
			Network.Instance.GameServer.Send2(PacketMessage.Create(4, new Dictionary<string, object> () {
				{"debug_use_admin_assets", Authentication.IsDeveloperMode},
			} ));
			// There is no time limit here. checkVersion turns true only when ReceiveCheckUpdate
			// accepts both the version list and the resource hash, so after a mismatch or a failed
			// state the update prompt is what leaves the scene.
			while (!this.checkVersion) {
				yield return null;
			}

			// Initialize packet prepare.
			yield return this.StartCoroutine(GameManager.Instance.InitializeGameData());
			// The flag is polled after the coroutine returns, so setup goes on only once
			// IsInitializedGameData is actually true.
			while (!GameManager.Instance.IsInitializedGameData) {
				yield return null;
			}

			ShaderSetting.Initialize();

			{
				// The header is added as a player listener first, and the broadcast to all
				// listeners comes one frame later.
				var playerHeaderObject = GameObject.Find("UIRoot/GlobalPlayerHeader");
				if( playerHeaderObject == null )
				{
					this.playerHeader = null;
				}
				else
				{
					this.playerHeader = playerHeaderObject.GetComponent<GlobalPlayerHeader>();
					GameManager.Instance.AddPlayerListener(this.playerHeader);
					yield return null;
					GameManager.Instance.BroadcastPlayerListener();
				}
			}
			
			var chatRoot = ChatRoot.Instance;
			yield return this.StartCoroutine(chatRoot.PrepareChatWindow());

			// The chat window must be prepared first because the connect-battle requester comes
			// from it. A null requester simply skips registration.
			var connectBattleRequester = chatRoot.ChatWindow.GetConnectBattleRequester();
			if(connectBattleRequester != null)
			{
				connectBattleRequester.AddListener(this);
			}
			GameManager.GetGuild().AddListener(this);
			
			I18n.Instance.PreLoad ();
			while(!I18n.Instance.IsPreLoaded()){
				yield return null;
			}

			// When a tutorial is available, setup also waits until the tutorial reports
			// isSceneStart before marking the scene ready.
			Saga.Tutorials.Tutorial.SetScenesDefineName(this);
			
			if (Saga.Tutorials.Tutorial.isAvailable)
			{
				yield return this.StartCoroutine(Saga.Tutorials.Tutorial.StartTutorial());
				while(!Saga.Tutorials.Tutorial.isSceneStart)
				{
					yield return null;
				}
			}
			
			this.readyForStart = true;
		}

		/// <summary>
		/// lua事前処理
		/// </summary>
		protected virtual void OnEnable(){
			this.LuaOnEnable();
			
			//events hooking.
			Application.logMessageReceived += this.HandleLog;
		}
		protected virtual void OnDisable()
		{
			this.LuaOnDisable();
			
			//events unhooking.
			Application.logMessageReceived -= this.HandleLog;
		}

		/// <summary>
		/// Only exceptions raise a popup. Debug builds show the log text and stack trace in place
		/// of the localized message. displayedErrorPopup limits a burst of exceptions to one popup,
		/// and pressing OK reloads START and clears the flag.
		/// </summary>
		private void HandleLog(string logString, string stackTrace, UnityEngine.LogType type)
		{
			if(type != UnityEngine.LogType.Exception) return;

            string errmsg = I18n.Instance.t("error_unexpected_back_title", "error");
			if(Debug.isDebugBuild) errmsg = logString + "\n" + stackTrace;

			if(this.displayedErrorPopup ){
				return;
			}

			this.displayedErrorPopup = true;
			MessageBox.Show (errmsg, string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result) {
				SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
				this.displayedErrorPopup = false;
			}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
		}

		/// <summary>
		/// サーバーメンテナンス表示.
		/// </summary>
		/// <returns><c>true</c>, メンテナンス時 <c>false</c> otherwise.</returns>
		private bool CheckServerMaintenance()
		{
			// Called every frame from Update and also from ReceiveDisconnectServer. The popup is
			// shown once per scene, but the method returns true on every call while maintenance is
			// flagged. Pressing OK clears the flag before loading START.
			if (Network.Instance.IsServerMaintenance)
			{
				if(!IsDisplayedMaintenanceMessage){
                    IsDisplayedMaintenanceMessage = true;
					MessageBox.Show (I18n.Instance.t ("system_maintenace_back_title", "error"), delegate (object _sender, MessageBoxConst.MsgBoxResult _result) {
						Network.Instance.IsServerMaintenance = false;
						SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
					}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				}
				return true;
			}		

			return false;
		}

		/// <summary>
		/// Pressed the android back button.
		/// </summary>
		private void PressAndroidBackButton()
		{
			// The back key is ignored until setup completes, while SceneManager has it disabled,
			// whenever a tutorial is available, and while the loading overlay is shown.
			if (!readyForStart || !SceneManager.Instance.IsBackKeyEnabled() || Saga.Tutorials.Tutorial.isAvailable)
			{
				return;
			}
			
			//ローディング中は戻るキー無効
			if(LoadingManager.Instance.IsShowLoading) return;
			
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape first runs SceneManager's registered back-key actions. Only when none are
				// registered does it fall through to PressBackButton, and on HOME it then does
				// nothing.
				if (SceneManager.Instance.GetBackKeyActionCount() > 0)
				{
					SceneManager.Instance.CallBackKeyActionEvent();
				}
				else if (SceneManager.Instance.CurrentScene != SceneManager.SceneId.HOME)
				{
					this.PressBackButton();
				}
			}
		}

		/// <summary>
		/// Presses the back button.
		/// </summary>
		public virtual void PressBackButton()
		{
			// Actions pushed with PushBackButtonEvent come first, last pushed first. With an empty
			// stack the scene manager goes back a scene. The cancel sound plays either way.
			// PopBackButtonEvent needs a prior push, because Stack.Pop throws on an empty stack.
			if ( 0 < this.backButtonStack.Count )
			{
				//コールバック関数登録数が0でない場合は登録した処理を実行する
				Action popAction = this.backButtonStack.Pop();
				popAction();
			}
			else
			{
				//コールバック関数登録数が0の場合は前のScene情報を参照
				SceneManager.Instance.BackScene();
			}
			SoundPlayer.Instance.PlayButtonCancel();
		}

		/// <summary>
		///  push back button event.
		/// </summary>
		/// <param name="_event"> Method </param>
		public void PushBackButtonEvent(System.Action _event)
		{
			//Pressd back buttonで実行する処理を登録
			this.backButtonStack.Push(_event);
		}

		/// <summary>
		/// Pops the back button event.
		/// </summary>
		public void PopBackButtonEvent()
		{
			//最後のキーだけをPop
			this.backButtonStack.Pop();
		}

		/// <summary>
		/// Presses the home button.
		/// </summary>
		public virtual void PressHomeButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
		}

		/// <summary>
		/// Runs Lua teardown and the base Dispose first. It then unregisters the same handler
		/// object that Awake registered.
		/// </summary>
		public override void Dispose()
		{
            this.LuaDispose();
			base.Dispose();

			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			if( this.playerHeader != null )
			{
				GameManager.Instance.RemovePlayerListener(this.playerHeader);
				this.playerHeader = null;
			}

			// Name lookups guard against the chat root or GameManager already being gone; in that
			// case their listener removal and convert-list clearing are skipped.
			if( GameObject.Find("UIChatRoot") != null )
			{
				var connectBattleRequester = ChatRoot.Instance.ChatWindow.GetConnectBattleRequester();
				if(connectBattleRequester != null)
				{
					connectBattleRequester.RemoveListener(this);
				}
			}
			if( GameObject.Find("GameManager") != null )
			{
				var guild = GameManager.GetGuild();
				if(guild != null)
				{
					guild.RemoveListener(this);
				}

				var convertResourceInfo = GameManager.GetConvertResourceInfo();
				if(convertResourceInfo != null)
				{
					convertResourceInfo.ClearConvertList();
				}
			}
			
			SoundPlayer.Instance.ResetSceneResource();
		}

		[PacketDispatch(1)]
		public PacketResult ReceiveNotifyError(IMessage _msg)
		{
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(4)]
		public PacketResult ReceiveCheckUpdate(IMessage _msg)
		{
			// Once either update prompt is showing, later check replies are ignored, so the popup
			// is not stacked.
			if (this.IsDisplayedNeedApplicationUpdateMessage ||
			    this.IsDisplayedNeedResourcesUpdateMessage) {
				return PacketResult.SUCCESS;
			}

			// A failed state leaves checkVersion false, so SetUpForScene keeps waiting.
			if(!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}

			// ver_master_version is read as a list of numbers that must contain 102. For example,
			// a list of [100, 101] shows the app-update prompt and returns without setting
			// checkVersion. A missing key or a non-list value skips this check.
			if( _msg.MessageData.ContainsKey("ver_master_version"))
			{
				System.Collections.Generic.List<object> master_version = _msg.MessageData["ver_master_version"] as System.Collections.Generic.List<object>;
				if(master_version != null)
				{
					System.Collections.Generic.List<int> versionList = master_version.ConvertAll(x=>x.ToInt());
					if(!versionList.Contains(102)) {
						this.IsDisplayedNeedApplicationUpdateMessage = true;
						MessageBox.Show (I18n.Instance.t("system_need_app_update_back_title", "error"), delegate (object _sender, MessageBoxConst.MsgBoxResult _result) {
							SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
						},  MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
						return PacketResult.SUCCESS;
					}
				}
			}
			
			// Likewise, the local ResourceManager.ResHash must appear among the server's hash
			// strings, or the resource-update prompt is shown. checkVersion is set only when both
			// checks pass or are skipped.
			if( _msg.MessageData.ContainsKey("ver_master_res_hash"))
			{
				System.Collections.Generic.List<object> master_res_hash = _msg.MessageData["ver_master_res_hash"] as System.Collections.Generic.List<object>;
				if(master_res_hash != null)
				{
					System.Collections.Generic.List<string> resourceList = master_res_hash.ConvertAll(x=>x.ToString());
					if(!resourceList.Contains(ResourceManager.ResHash)) {

						this.IsDisplayedNeedResourcesUpdateMessage = true;
						MessageBox.Show (I18n.Instance.t("find_update_back_title", String.Empty), delegate(object sender, MessageBoxConst.MsgBoxResult result) {
							SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
						},  MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
						return PacketResult.SUCCESS;
					}
				}
			}
				
			checkVersion = true;
			return PacketResult.SUCCESS;
		}
		
		/// <summary>
		/// Re connection game server.
		/// </summary>
		private IEnumerator ReConnectionGameServer()
		{
			// Used after a flagged session failure. It shows loading and polls the connection each
			// frame. Past 30 seconds it hides loading and offers only a return to START.
			LoadingManager.Instance.ShowLoading(1.0f);
			
			DateTime timeout = TimeUtil.UtcNow;
			Network.Instance.GameServer.Connect();
			while (!Network.Instance.GameServer.IsConnected()) {
				double seconds = (TimeUtil.UtcNow - timeout).TotalSeconds;
				if (seconds > 30) {
					LoadingManager.Instance.HideLoading();
					MessageBox.Show (I18n.Instance.t ("error_connection_back_title", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result) {
						SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
					}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					yield break;
				}
				
				yield return null;
			}
			LoadingManager.Instance.HideLoading();
		}
		
		/// <summary>
		/// 切断処理
		/// </summary>
		[PacketDispatch(90002)]
		public PacketResult ReceiveDisconnectServer(IMessage _msg)
		{
			// Causes are tested in a fixed order: tutorial, maintenance, linked-session failure,
			// connect-battle scene, plain session failure, then a generic error. The first match
			// decides the result.
			if (Saga.Tutorials.Tutorial.isAvailable){
				Saga.Tutorials.Tutorial.OnDisconnect();
				return PacketResult.POPUP_FAILURE_JUMP_START;
            }else if (this.CheckServerMaintenance()){
				return PacketResult.SUCCESS;
			}else if(Network.Instance.IsLinkSessionFail){
				MessageBox.Show (I18n.Instance.t ("error_connection_back_title", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result) {
					SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
				},MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				return PacketResult.SUCCESS;
			}else if(SceneManager.Instance.CurrentScene == SceneManager.SceneId.CONNECT_BATTLE){
				this.NotifyServerDisconnected(_msg);
				return PacketResult.SUCCESS;
			}else if(Network.Instance.IsSessionFail){
				// The flag is cleared before reconnecting, so only one reconnect starts per
				// flagged failure. The coroutine is started by its name string, so renaming
				// ReConnectionGameServer breaks this call without a compile error.
				Network.Instance.IsSessionFail = false;
				StartCoroutine("ReConnectionGameServer");
				return PacketResult.SUCCESS;
			}else{
				MessageBox.Show (I18n.Instance.t ("error_connection_back_title", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result) {
					SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
				},MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				return PacketResult.SUCCESS;
			}
		}

		/// <summary>
		/// メンテナンスリザーブ通知
		/// </summary>
		[PacketDispatch(8)]
		public PacketResult ReceivePreMaintenanceNotification(IMessage _msg)
		{
			if( _msg.StateCode == 24 )
			{
				Network.Instance.GameServer.IsMaintenanceReservation = true;
			}
			else if( _msg.MessageData.ContainsKey("game_addr") && _msg.MessageData.ContainsKey("game_port"))
			{
				string url = string.Format("ws://{0}:{1}", _msg.MessageData["game_addr"].ToString(), _msg.MessageData["game_port"].ToString());
				Network.Instance.GameServer.RedirectUrl = url;
			} else {
				return PacketResult.POPUP_FAILURE_JUMP_START;
			}
			
			return PacketResult.SUCCESS;
		}

        /// <summary>
        /// Returns true whenever the player is flagged as levelled up, even when no UI root is
        /// found to host the popup. The popup is built inside the callback given to PopupManager,
        /// and ResetPrevLevel runs only inside that callback.
        /// </summary>
        public bool CheckAndShowPlayerLevelup()
        {
			Player player = GameManager.GetPlayer();
			if( player.isLevelup ){
				GameObject UIRoot = GameObject.Find("UIRoot/UIPopupRoot");
				if( UIRoot == null )
				{
					UIRoot = GameObject.Find("UIRoot");
				}
				if( UIRoot != null )
				{
					PopupManager.Instance.AddImmediately(()=>{
						GameObject popup = Instantiate(Resources.Load<GameObject>("UI/Battle/LevelUpPlayer"));
						popup.transform.SetParent(UIRoot.transform, false);
						LevelUpPlayerUIView view = popup.GetComponent<LevelUpPlayerUIView>();
						view.Initialize();
						view.StartAnimation();
						player.ResetPrevLevel();
						return popup;
					});
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the Coroutine so that callers can yield on it until the unlock check and any
		/// popup queueing finish.
		/// </summary>
		public Coroutine CheckUnlockFeature()
		{
			return this.StartCoroutine(this.CheckUnlockFeatureCoroutine());
		}

		protected IEnumerator CheckUnlockFeatureCoroutine()
		{
			// Loading stays visible while waitinig is polled each frame. A popup listing unlocked
			// features is queued only when there are new ones.
			LoadingManager.Instance.ShowLoading(1.0f);
			Feature feature = GameManager.GetFeature();
			feature.CheckUnlockFeature();
			while (feature.waitinig) { 
				yield return null; }
			LoadingManager.Instance.HideLoading();
			
			if(feature.IsNewFeatures())
			{
				PopupManager.Instance.AddImmediately(()=>{
					MessageBox messageBox = MessageBox.Show(string.Format(I18n.Instance.t ("new_feature_released_list", string.Empty), feature.GetUnlockFeaturesString()), null, null,
						TextAnchor.MiddleCenter,
						MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					return messageBox.gameObject;
				});
			}
			yield return null;
		}

		#region implements ConnectBattleRequester.IConnectBattleListener
		/// <summary>
		/// The default reply is always 1, and a null callback is ignored. The method is virtual, so
		/// scenes can reply differently.
		/// </summary>
		public virtual void NotifyRequestConnectBattleJoin(Action<int> _resultCallback)
		{
			// JoinPopup::DisplayConnectBattleJoinPopup内の処理を参照
			// 共闘申請の承認有無の返却
			// 1：共闘が承認された場合、0：共闘が承認が保留された場合、-1：共闘が承認しなかった場合
			if(_resultCallback != null)
			{
				_resultCallback(1);
			}
		}
		/// <summary>
		/// Reached from ReceiveDisconnectServer only when the current scene is CONNECT_BATTLE. The
		/// base version does nothing.
		/// </summary>
		protected virtual void NotifyServerDisconnected(IMessage _msg)
		{
			// ConnectBattle::ReceiveDisconnectServerMessage内の処理を参照
		}
		#endregion


		#region implements Guild.IGuildListener.
		public virtual void NotifyRequestEnrollGuild(int _inviteGuildId)
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.OTHER_GUILD,
			                                new Dictionary<string, object> {
				{"inviteGuildId", _inviteGuildId}});
		}
		
		public virtual void NotifyRequestGuildScene()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.GUILD);
		}

		public virtual void NotifyRequestOtherGuildScene(int _guildId)
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.OTHER_GUILD,
			                                new Dictionary<string, object> {				
												{"guildId", _guildId}});
		}
		#endregion
	}
}
