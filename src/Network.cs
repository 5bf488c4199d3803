/*
 * Acts as a single scene-persistent component that owns the game, battle and auth sessions and
 * turns their socket events into main-loop dispatch. Every session reports through
 * EnqueueMessageHandler, which posts an enqueue via PostHandler. Update then drains the queue: it
 * updates game models, clears matching cached requests in all sessions, applies the session-fail
 * and maintenance state codes, and passes the remaining messages to registered packet handlers.
 * After the queue is drained, each session's CheckTimeout runs. GetPacketHandler builds those
 * handlers by reflection from PacketDispatch-tagged methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// The SLua attribute marks the class for Lua binding generation.
	/// </summary>
	[SLua.CustomLuaClass]
	public class Network : Toad.ThreadHandlerBehaviour
	{
		/*--------------------------------------------
										Session
		--------------------------------------------*/
		/// <summary>
		/// GameSession
		/// </summary>
		private GameSession gameSession = null;
		/// <summary>
		/// ConnectBattleSession
		/// </summary>
		private ConnectBattleSession connectBattleSession = null;
		/// <summary>
		/// AuthSession
		/// </summary>
		private AuthSession authSession = null;

		/// <summary>
		/// Get GameSession
		/// </summary>
		public GameSession GameServer {
			get { return this.gameSession; }
		}
		/// <summary>
		/// Get ConnectBattleSession
		/// </summary>
		public ConnectBattleSession ConnectBattleServer {
			get { return this.connectBattleSession; }
		}
		/// <summary>
		/// Get AuthSession
		/// </summary>
		public AuthSession AuthServer {
			get { return this.authSession; }
		}


		/*--------------------------------------------
			Network Status
		--------------------------------------------*/
		/// <summary>
		/// versus network error
		/// </summary>
		private bool isSessionFail = false;

		/// <summary>
		/// IsSessionFail
		/// </summary>
		public bool IsSessionFail {
			// Set by state 11 replies and by pausing the app; only ParameterInitialization or an
			// explicit set clears it.
			get { return this.isSessionFail; }
			set { this.isSessionFail = value; }
		}

		/// <summary>
		/// Link Session Fail
		/// </summary>
		private bool isLinkSessionFail = false;

		/// <summary>
		/// IsLinkSessionFail
		/// </summary>
		public bool IsLinkSessionFail {
			// Set by SessionBase.LinkSession when a packet 5 reply is not OK.
			get { return this.isLinkSessionFail; }
			set { this.isLinkSessionFail = value; }
		}

		/// <summary>
		/// Server Maintenance
		/// </summary>
		private bool isServerMaintenance = false;

		/// <summary>
		/// IsServerMaintenance
		/// </summary>
		public bool IsServerMaintenance {
			// Set by any state 19 message; a state 19 packet 5001 or ParameterInitialization
			// clears it again.
			get { return this.isServerMaintenance; }
			set { this.isServerMaintenance = value; }
		}

		/// <summary>
		/// Is Quitting Application?
		/// </summary>
		private bool isQuitting = false;

		/*--------------------------------------------
										Core
		--------------------------------------------*/
		/// <summary>
		/// Singleton
		/// </summary>
		private static Network instance = null;

		/// <summary>
		/// Received Message Queue
		/// </summary>
		private volatile Queue<IMessage> messageQueue;

		/// <summary>
		/// Singleton Property
		/// </summary>
		public static Network Instance {
			get {
				// AddComponent runs Awake, which assigns instance and calls Initialize, so the
				// returned component already has its sessions. DontDestroyOnLoad keeps it across
				// scene loads.
				if (instance == null) {
					GameObject gObj = new GameObject();
					gObj.name = "Network";
					instance = gObj.AddComponent<Network>();
					DontDestroyOnLoad(gObj);
				}
				return instance;
			}
		}

		/// <summary>
		/// on script enable
		/// </summary>
		private void Awake()
		{
			// A second Network component is destroyed, so there is only ever one set of sessions
			// and one queue.
			if (instance == null) {
				Network.instance = this;
				this.Initialize();
				DontDestroyOnLoad(this.gameObject);
			} else {
				DestroyImmediate(this.gameObject);
			}
		}

		/// <summary>
		/// Initialize all system
		/// </summary>
		private void Initialize()
		{
			this.gameSession = new GameSession();
			this.connectBattleSession = new ConnectBattleSession();
			this.authSession = new AuthSession();

			// The queue exists before any session can report to it.
			this.messageQueue = new Queue<IMessage>();

			this.gameSession.RegisterEventHandler(this.EnqueueMessageHandler);
			this.connectBattleSession.RegisterEventHandler(this.EnqueueMessageHandler);
			this.authSession.RegisterEventHandler(this.EnqueueMessageHandler);
		}

		/// <summary>
		/// called Network without Thread
		/// </summary>
		protected override void Update()
		{
			base.Update();
			// OnApplicationQuit nulls the sessions, so without this early return the calls below
			// would dereference null.
			if (this.isQuitting) return;

			// Every message is applied to game models first, even messages that the state checks
			// below withhold from dispatch.
			while (0 < this.messageQueue.Count) {
				IMessage message = this.messageQueue.Dequeue();

				GameManager.Instance.UpdateGameModels(message); // First of all

				// A reply clears the cached request of the same packet type in all three sessions,
				// which stops that request's timeout.
				this.GameServer.ClearCachedMessage(message.PacketType);
				this.ConnectBattleServer.ClearCachedMessage(message.PacketType);
				this.AuthServer.ClearCachedMessage(message.PacketType);

				// Example: state 11 sets IsSessionFail and nothing is dispatched. State 19 on
				// packet 150 sets maintenance and is dispatched. State 19 on 5001 clears
				// maintenance and is dispatched. State 19 on any other packet is withheld.
				if (message.StateCode == 11) {
					this.IsSessionFail = true;
				} else if (message.StateCode == 19) {
					this.IsServerMaintenance = true;

					if (message.PacketType > 100 &&
					    message.PacketType < 200) {
						if (this.packetDispatchHandler != null) {
							this.packetDispatchHandler(message);
						}
					}

					if (message.PacketType == 5001) {
						this.IsServerMaintenance = false;
						if (this.packetDispatchHandler != null) {
							this.packetDispatchHandler(message);
						}
					}
				} else if (this.packetDispatchHandler != null) {
					this.packetDispatchHandler(message);
				}
			}

			// Timeouts are checked only after the queue is drained, so replies handled this frame
			// cancel their requests first.
			this.GameServer.CheckTimeout();
			this.ConnectBattleServer.CheckTimeout();
			this.AuthServer.CheckTimeout();
		}

		/// <summary>
		/// called Network on application pause
		/// </summary>
		/// <param name="_pauseStatus">Pause Status</param>
		private void OnApplicationPause(bool _pauseStatus)
		{
			if (this.gameSession != null) {
				// BackgroundPause needs a socket, which IsConnected guarantees. For the game and
				// battle sessions it also requires a completed link.
				if (this.gameSession.IsConnected()) {
					this.gameSession.BackgroundPause(_pauseStatus); // Background Pause Connection
				}
			}
			if (this.connectBattleSession != null) {
				if (this.connectBattleSession.IsConnected()) {
					this.connectBattleSession.BackgroundPause(_pauseStatus); // Background Pause Connection
				}
			}
			if (this.authSession != null) {
				if (this.authSession.IsConnected()) {
					this.authSession.BackgroundPause(_pauseStatus); // Background Pause Connection
				}
			}

			// Pausing always marks the session as failed, and resuming does not clear the flag.
			if (_pauseStatus) {
				this.IsSessionFail = true;
			}
		}

		/// <summary>
		/// called on application quit
		/// </summary>
		private void OnApplicationQuit()
		{
			// Disconnect All
			if (this.gameSession != null) {
				this.gameSession.Disconnect();
			}
			this.gameSession = null;

			if (this.connectBattleSession != null) {
				this.connectBattleSession.Disconnect();
			}
			this.connectBattleSession = null;

			if (this.authSession != null) {
				this.authSession.Disconnect();
			}
			this.authSession = null;

			// Set last, after all sessions are disconnected and nulled, so Update stops touching
			// them from the next frame.
			this.isQuitting = true;
		}

		/*--------------------------------------------
				SocketIOManager Packet Dispatch Handler
		--------------------------------------------*/
		/// <summary>
		/// Return Registed Method Event Handler
		/// </summary>
		public SessionBase.EventHandler GetPacketHandler<T>(T _invokeClass)
		{
			System.Attribute[] attrs;
			PacketDispatch att;
			Dictionary<int, List<MethodInfo>> packets = new Dictionary<int, List<MethodInfo>>();

			// Register packet method
			foreach (MethodInfo methodInfo in _invokeClass.GetType().GetMethods()) {
				attrs = System.Attribute.GetCustomAttributes(methodInfo, typeof(PacketDispatch));

				foreach (var attr in attrs) {
					att = attr as PacketDispatch;
					if (att == null) {
						continue;
					}

					// PacketDispatch allows several uses per method, so one method can be listed
					// under several packet types.
					if (!packets.ContainsKey(att.packet)) {
						packets.Add(att.packet, new List<MethodInfo>());
					}
					packets[att.packet].Add(methodInfo);
				}
			}

			// HandlerMessage
			return (_msg) =>
			{
				// The method map is built once, and each call only looks up the message's packet
				// type; unregistered types are ignored.
				if (!packets.ContainsKey(_msg.PacketType)) {
					return;
				}

				foreach (var eventHandler in packets[_msg.PacketType]) {
					// A method that does not return a PacketResult gives null here. Null is not
					// SUCCESS, so it takes the error path, but it matches no case in the switch
					// and shows no popup.
					PacketResult? result = eventHandler.Invoke(_invokeClass, new object[] { _msg }) as PacketResult?;

					if (result == PacketResult.SUCCESS) {
						continue;
					}

					if (this.errorNotification != null) {
						this.errorNotification();
					}

					string message = string.Format(I18n.Instance.t("error_netowork_state", Constant.TableName.ERROR), string.Format(" {0}-{1}", _msg.PacketType, _msg.StateCode));

					// Jump Start Store
					if (Tutorials.Tutorial.isAvailable) {
						Tutorials.Tutorial.OnNetworkError();
						result = PacketResult.POPUP_FAILURE_JUMP_START;
					}

					switch (result) {
						case PacketResult.POPUP_FAILURE:
							MessageBox.Show(message);
							break;
						case PacketResult.POPUP_FAILURE_SCENE_RELOAD:
							MessageBox.Show(message, (_obj, _res) =>
							{
								SceneManager.Instance.LoadScene(SceneManager.Instance.CurrentScene);
							});
							break;
						case PacketResult.POPUP_FAILURE_JUMP_START:
							message = I18n.Instance.t("error_connection_back_title", Constant.TableName.ERROR);

							MessageBox.Show(message, (_obj, _res) =>
							{
								SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
							});
							break;
					}
				}
			};
		}


		/// <summary>
		/// Resets all status flags and empties the queue, creating the queue if it is missing.
		/// </summary>
		public void ParameterInitialization()
		{
			this.IsLinkSessionFail = false;
			this.IsSessionFail = false;
			this.IsServerMaintenance = false;

			if (this.messageQueue != null) {
				this.messageQueue.Clear();
			} else {
				this.messageQueue = new Queue<IMessage>();
			}
		}

		private void EnqueueMessageHandler(IMessage _msg)
		{
			// The enqueue is handed to PostHandler rather than done in the socket callback, and
			// Update is the only place that dequeues.
			this.PostHandler(() => {
				this.messageQueue.Enqueue(_msg);
			});
		}

		public void RegisterPacketHandler(SessionBase.EventHandler _handler)
		{
			// A multicast add: registering the same handler twice makes it run twice per message.
			this.packetDispatchHandler += _handler;
		}

		public void UnregisterPacketHandler(SessionBase.EventHandler _handler)
		{
			this.packetDispatchHandler -= _handler;
		}

		private SessionBase.EventHandler packetDispatchHandler = null;

		/*--------------------------------------------
					Debug
		--------------------------------------------*/
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void ReplaceGameServerURI()
		{
			// Uses the saved debug URI, or the fallback when none is stored; the change takes
			// effect on the next parameterless Connect.
			this.gameSession.Url = EncryptedPlayerPrefs.GetString("debug_server_uri", "ws://203.0.113.10:9004");
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SaveGameServerURI(string _gameUri)
		{
			EncryptedPlayerPrefs.SetString("debug_server_uri", _gameUri);
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SaveAdminServerURI(string _adminUri)
		{
			EncryptedPlayerPrefs.SetString("debug_admin_server_uri", _adminUri);
		}

		/// <summary>
		/// Register Connection Error Callback
		/// </summary>
		public Action errorNotification;
	}

	/// <summary>
	/// Attribute to Packet Dispatch
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
	internal class PacketDispatch : System.Attribute
	{
		public PacketDispatch(int _packet)
		{
			this.packet = _packet;
		}

		public int packet { get; private set; }
	}
}
