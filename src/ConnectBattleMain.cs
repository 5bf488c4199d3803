/*
 * Runs the scene for a networked multi-player boss battle, from loading the room data to the
 * result screen and leaving the room. Start reads the room dictionary handed over by SceneManager.
 * Initialize then asks the game server for battle data, and the packet handlers chain through
 * server lookup, connection, creating or joining a room, asset loading (field, then enemies, then
 * players through one Task chain) and the battle-start reply. Command and notification packets are
 * not applied where they arrive: they are posted through PostHandler into runQueue, Update drains
 * that queue before running the controller, and notifications are parked in notifyQueue and
 * dispatched by packet type in LateUpdate. battleSequenceId gates most of this, since per-frame
 * work runs only in INTERVAL or BATTLE. A battle ends through a judge from the controller, a
 * finished room state in a sync snapshot, or a leave notification, each leading to BattleEnd or
 * the result view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Besides the scene lifecycle, the class receives UI callbacks (the public Notify* methods)
	/// through ConnectBattleUIView.IUIViewListener. Each PacketDispatch attribute binds a handler
	/// below to the packet id it names, and one handler may carry several ids.
	/// </summary>
	public class ConnectBattleMain : SceneMainBase, NotifyHandler.INotifyListener, ConnectBattleUIView.IUIViewListener
	{
		/// <summary>
		/// Stays null until CreateGameObjects or CreateOfflineGameObject adds it as a component on
		/// the "ConnectBattle" object. That is why Update, LateUpdate, PressBackButton and the
		/// guild requests check it before use.
		/// </summary>
		private ConnectBattleController controller;

		/// <summary>
		/// Created in Initialize and handed to the controller in its Initialize call, so this class
		/// and the controller read and change the same players, actors, timers and gauges.
		/// </summary>
		private ConnectBattleModel model;

		/// <summary>
		/// Copied from Room["room_id"] in CreateGameObjects and forced to 0 in the offline path. It
		/// is sent as room_id with almost every battle-server packet, so a value of 0 means no
		/// server room.
		/// </summary>
		private int roomId;

		/// <summary>
		/// Filled from server_id in the create and join replies. It is passed on to
		/// SetResultSaverInformation together with roomId and roomCreatedTime.
		/// </summary>
		private int serverId;

		/// <summary>
		/// Last boss step this client has applied. TransNotification, EnemiesSyncNotification and
		/// ReceiveJoinBattleStart update it. BattleSyncNotification asks for an enemy resync when a
		/// snapshot reports a higher boss_step, for example local 1 against server 2.
		/// </summary>
		private int battleStep;

		/// <summary>
		/// Kept as the exact string from room_created_at and sent back unchanged with the 5504
		/// result request.
		/// </summary>
		private string roomCreatedTime;

		/// <summary>
		/// Created in Initialize. Until then the delegate posted by ReceiveNotification finds it
		/// null and drops the message. It is filled only by delegates that RunHandler runs in
		/// Update, and it is drained in LateUpdate of the same frame.
		/// </summary>
		private volatile Queue<IMessage> notifyQueue;

		/// <summary>
		/// Starts as the local player's placement from CreatePlayers. NotifySwitchCameraPlacement
		/// cycles it in debug builds.
		/// </summary>
		private int cameraPlacementId;

		/// <summary>
		/// Outcome of the battle, set by OfflineBattleResult, LeaveRoomNotification or
		/// BattleSyncNotification. ReceiveBattleResult treats NONE or RETIRE as an error, so it
		/// must hold WIN, FAILED or TIMEOUT before the 5504 reply arrives.
		/// </summary>
		private BattleConst.Judge judge;

		/// <summary>
		/// Filled only from the rewards field handled in CreateOfflineGameObject, so it stays null
		/// online. It is passed to ShowResultView on the offline win path in BattleEnd and on the
		/// FAILED and TIMEOUT paths in OfflineBattleResult.
		/// </summary>
		private Dictionary<string, object> offlineRewards;

		/// <summary>
		/// Defaults to INITIALIZE (0). Because of the enum order, checks written as "&lt;= EXIT"
		/// match INITIALIZE, RESULT and EXIT, and checks written as "&gt;= INTERVAL" match only
		/// INTERVAL and BATTLE.
		/// </summary>
		private ConnectBattleMain.ConnectBattleSequence battleSequenceId;

		/// <summary>
		/// Used together with sceneChangeMethod. It is stored as "guildId" or "inviteGuildId" in
		/// the scene data that PopupCloseToWait passes on when it loads the next scene.
		/// </summary>
		private int guildId;

		/// <summary>
		/// Defaults to HOME, the first enum member. The three guild requests change it,
		/// ResetInviteGuildId restores it, and PopupCloseToWait picks the next scene from it.
		/// </summary>
		private ConnectBattleMain.SceneChangeMethod sceneChangeMethod;

		/// <summary>
		/// These common battle effects are appended to the enemy effect list in CreateEnemies, so
		/// the same PreloadAssetBundles call loads them before play starts.
		/// </summary>
		private string[] preloadEffects = new string[]
		{
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0000",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0001",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0002",
			"Additional/Effects/Battle/Common/Prefab/damage_text",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0012",
			"Additional/Effects/Battle/Common/Prefab/death_normal001",
			"Additional/Effects/Battle/ActionSkill/Prefab/EF_Battle_3008",
			"Additional/Effects/Battle/Common/Prefab/skill_start_effect",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_AutoSkill_Start",
			"Additional/Effects/Battle/AutoSkill/Prefab/EF_Battle_1045",
			"Additional/Effects/Battle/UltimateBurst/Prefab/EF_Ultimateburst",
			"Additional/Effects/Battle/UltimateBurst/Prefab/EF_BurstName",
			"Additional/Effects/Battle/UltimateBurst/Prefab/EF_Burst",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0013",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0014",
			"Additional/Effects/Battle/State/Prefab/EF_Battle_2112"
		};

		/// <summary>
		/// Delegates posted by packet handlers wait here until RunHandler runs them from Update.
		/// While battleSequenceId is INITIALIZE, RESULT or EXIT, Update never calls RunHandler, so
		/// posted work builds up until the sequence reaches INTERVAL or BATTLE.
		/// </summary>
		private Queue<ConnectBattleMain.RunDelegate> runQueue = new Queue<ConnectBattleMain.RunDelegate>();

		/// <summary>
		/// Shared by PostHandler and RunHandler so that an enqueue and a dequeue never run on
		/// runQueue at the same time.
		/// </summary>
		private readonly UnityEngine.Object lockObject = new UnityEngine.Object();

		/// <summary>
		/// Scene data from the previous scene. ReceiveConnectBattleInformation and
		/// ReceiveCreateRoom add server data to it (stage_id, enemies, trans_hp, room_id, stamina),
		/// and later steps read those keys back. It is null only when LoadSceneData returned no
		/// dictionary.
		/// </summary>
		protected Dictionary<string, object> Room
		{
			get;
			private set;
		}

		/// <summary>
		/// Only Start resets IsError, so once a failure sets it, Update and LateUpdate stay idle
		/// for this scene instance. Every error path that sets it also shows a message box or
		/// returns a failure result that leads away from the scene.
		/// </summary>
		private bool IsError
		{
			get;
			set;
		}

		/// <summary>
		/// Set while a disconnect or resume dialog is open, so that a second disconnect event or
		/// resume does not open another dialog on top of it. Choosing RETRY with a requester clears
		/// it just before the rejoin request.
		/// </summary>
		private bool IsDisconnectRetry
		{
			get;
			set;
		}

		/// <summary>
		/// Start resets it to false. Only JoinNotification and the two sync handlers change it
		/// afterwards.
		/// </summary>
		private bool IsNeedSync
		{
			get;
			set;
		}

		public override string GetTutorialName()
		{
			return "connect_battle";
		}

		/// <summary>
		/// Enqueues under the lock and returns at once. The delegate runs later on the frame loop
		/// in RunHandler, so packet handlers can defer any work that touches the controller or
		/// scene objects.
		/// </summary>
		protected void PostHandler(ConnectBattleMain.RunDelegate _run)
		{
			lock (this.lockObject)
			{
				this.runQueue.Enqueue(_run);
			}
		}

		/// <summary>
		/// Runs at most the number of delegates queued when the call starts. A delegate that posts
		/// another one therefore defers it to the next Update instead of looping in the same frame.
		/// Nothing here catches exceptions, so a throwing delegate stops the remaining ones for
		/// this frame.
		/// </summary>
		protected void RunHandler()
		{
			int count = this.runQueue.Count;
			for (int i = 0; i < count; i++)
			{
				ConnectBattleMain.RunDelegate runDelegate = null;
				// Only the dequeue is locked, and the delegate itself runs outside the lock, so a
				// delegate may call PostHandler without blocking on the lock.
				lock (this.lockObject)
				{
					runDelegate = this.runQueue.Dequeue();
				}
				if (runDelegate != null)
				{
					runDelegate();
				}
			}
		}

		/// <summary>
		/// The debug node under the options popup is shown only in development builds. When the
		/// node does not exist, Find returns null and nothing is changed.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			UnityEngine.GameObject gameObject = UnityEngine.GameObject.Find("UIRoot/UIPopupRoot/OptionsView/Debug");
			if (gameObject != null)
			{
				gameObject.SetActive(Debug.isDebugBuild);
			}
		}

		/// <summary>
		/// Resets the three state flags for this scene instance and loads the room dictionary. With
		/// no room data it shows an error and returns home; otherwise the Initialize coroutine
		/// starts the server handshake.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			this.IsError = false;
			this.IsDisconnectRetry = false;
			this.IsNeedSync = false;
			// The "as" cast turns any scene data that is not a Dictionary<string, object> into
			// null, which sends the player home through the error box below.
			this.Room = (SceneManager.Instance.LoadSceneData(SceneManager.SceneId.CONNECT_BATTLE) as Dictionary<string, object>);
			if (this.Room == null)
			{
				MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
			}
			else
			{
				// Started by name, so StopAllCoroutines in Dispose and ReceiveLeaveRoom also stops
				// it.
				base.StartCoroutine("Initialize");
			}
		}

		/// <summary>
		/// Reacts only while an online battle is in INTERVAL or BATTLE. Loading, result and exit
		/// phases, and offline battles, ignore pause and resume.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.INTERVAL && this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.BATTLE)
			{
				return;
			}
			if (this.model.IsOffline)
			{
				return;
			}
			// On pause, IsError freezes Update and LateUpdate, and a 5013 packet with party_state
			// 5 is sent for this room. ReceiveLeaveRoom closes the scene only for party_state 4,
			// so the reply to this send does not leave by itself.
			if (pauseStatus)
			{
				this.IsError = true;
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5013, new Dictionary<string, object>
				{
					{
						"room_id",
						this.roomId
					},
					{
						"party_state",
						5
					}
				}, 30));
			}
			else if (!this.IsDisconnectRetry)
			{
				// Set before the dialog opens, so a resume or a NotifyServerDisconnected call that
				// follows returns early instead of stacking a second retry dialog.
				this.IsDisconnectRetry = true;
				LoadingManager.Instance.HideLoading();
				// The dialog offers RETRY or a return to the title. Any result other than RETRY
				// loads the START scene.
				MessageBox.Show(I18n.Instance.t("error_connect_battle_session", "error"), delegate(object _obj, MessageBoxConst.MsgBoxResult _res)
				{
					if (_res == MessageBoxConst.MsgBoxResult.RETRY)
					{
						// The rejoin request goes through the chat window's requester. When the
						// chat window has none, the player is sent to the START scene through a
						// second dialog.
						ConnectBattleRequester connectBattleRequester = ChatRoot.Instance.ChatWindow.GetConnectBattleRequester();
						if (connectBattleRequester != null)
						{
							// Cleared before the request so that a later disconnect or resume can
							// open the retry dialog again.
							this.IsDisconnectRetry = false;
							// Rebuilds the join request from the battle server address and port
							// already held by Network and the ids in Room, with is_rejoin set to
							// true.
							connectBattleRequester.RequestConnectBattleJoin(new Dictionary<string, object>
							{
								{
									"server_addr",
									Network.Instance.ConnectBattleServer.serverAddr
								},
								{
									"server_port",
									Network.Instance.ConnectBattleServer.serverPort
								},
								{
									"room_id",
									this.Room["room_id"].ToInt()
								},
								{
									"connectbattle_id",
									this.Room["battle_id"].ToInt()
								},
								{
									"difficulty",
									this.Room["difficulty"].ToInt()
								},
								{
									"is_rejoin",
									true
								}
							});
						}
						else
						{
							MessageBox.Show(I18n.Instance.t("error_connection_back_title", "error"), delegate(object _obj2, MessageBoxConst.MsgBoxResult _res2)
							{
								SceneManager.Instance.LoadScene(SceneManager.SceneId.START, null);
							}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
						}
					}
					else
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.START, null);
					}
				}, MessageBoxConst.MsgBoxButton.RETRY_TITLE, MessageBox.WindowSize.DEFAULT);
			}
		}

		/// <summary>
		/// Runs when the base scene reports that the server connection dropped. Returns at once
		/// while a retry dialog is already showing. Otherwise it stops per-frame work through
		/// IsError, hides any loading overlay, and shows either a session-failure box or the same
		/// retry dialog as OnApplicationPause.
		/// </summary>
		protected override void NotifyServerDisconnected(IMessage _msg)
		{
			if (this.IsDisconnectRetry)
			{
				return;
			}
			this.IsError = true;
			this.IsDisconnectRetry = true;
			LoadingManager.Instance.HideLoading();
			// A failed session cannot be retried. The flag is consumed here so that it does not
			// carry into the next scene, and the player goes back to the START scene.
			if (Network.Instance.IsSessionFail)
			{
				Network.Instance.IsSessionFail = false;
				MessageBox.Show(I18n.Instance.t("error_connection_back_title", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.START, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
			}
			else
			{
				// Same RETRY flow as the resume case in OnApplicationPause: a rejoin request with
				// is_rejoin set to true, or the START scene when there is no requester or the
				// player declines.
				MessageBox.Show(I18n.Instance.t("error_connect_battle_session", "error"), delegate(object _obj, MessageBoxConst.MsgBoxResult _res)
				{
					if (_res == MessageBoxConst.MsgBoxResult.RETRY)
					{
						ConnectBattleRequester connectBattleRequester = ChatRoot.Instance.ChatWindow.GetConnectBattleRequester();
						if (connectBattleRequester != null)
						{
							this.IsDisconnectRetry = false;
							connectBattleRequester.RequestConnectBattleJoin(new Dictionary<string, object>
							{
								{
									"server_addr",
									Network.Instance.ConnectBattleServer.serverAddr
								},
								{
									"server_port",
									Network.Instance.ConnectBattleServer.serverPort
								},
								{
									"room_id",
									this.Room["room_id"].ToInt()
								},
								{
									"connectbattle_id",
									this.Room["battle_id"].ToInt()
								},
								{
									"difficulty",
									this.Room["difficulty"].ToInt()
								},
								{
									"is_rejoin",
									true
								}
							});
						}
						else
						{
							MessageBox.Show(I18n.Instance.t("error_connection_back_title", "error"), delegate(object _obj2, MessageBoxConst.MsgBoxResult _res2)
							{
								SceneManager.Instance.LoadScene(SceneManager.SceneId.START, null);
							}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
						}
					}
					else
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.START, null);
					}
				}, MessageBoxConst.MsgBoxButton.RETRY_TITLE, MessageBox.WindowSize.DEFAULT);
			}
		}

		/// <summary>
		/// The back button does nothing until both controller and model exist. After that it opens
		/// the options popup only in INTERVAL or BATTLE, and RESULT and EXIT are excluded by the
		/// enum order.
		/// </summary>
		public override void PressBackButton()
		{
			if (this.controller == null || this.model == null)
			{
				return;
			}
			if (this.battleSequenceId >= ConnectBattleMain.ConnectBattleSequence.INTERVAL)
			{
				this.controller.ShowOptionsPopup();
			}
		}

		/// <summary>
		/// Waits for the base scene to report it is ready, then builds the model, seeds the battle
		/// random generator and asks the game server for battle information. The reply is handled
		/// by ReceiveConnectBattleInformation, which is dispatched on 5002.
		/// </summary>
		private IEnumerator Initialize()
		{
			// readyForStart comes from SceneMainBase. Polling once per frame keeps the model from
			// being built before the base scene has finished its own setup.
			while (!this.readyForStart)
			{
				yield return null;
			}
			UnityEngine.GameObject fieldObj = UnityEngine.GameObject.Find("Field");
			this.model = new ConnectBattleModel();
			// Every field piece, effect and spawned actor is later parented under this transform,
			// and "Field" must exist in the scene or this line throws.
			this.model.fieldTransfrom = fieldObj.transform;
			this.model.IsOffline = false;
			// Created here, after the base scene is ready. ReceiveNotification delegates that run
			// before this point see null and drop their messages.
			this.notifyQueue = new Queue<IMessage>();
			GameManager.GetPlayer().SetPlayerParameterBeforeLevelUp(0);
			// The seed is whole seconds since startup, for example Time.time 12.7 gives 12.
			BattleRandom.Init((int)UnityEngine.Time.time);
			// Sent to the game server, not the battle server. The battle server connection is
			// opened later in ConnectionVerification.
			Network.Instance.GameServer.Send2(PacketMessage.Create(5002, new Dictionary<string, object>
			{
				{
					"connectbattle_id",
					this.Room["battle_id"].ToInt()
				},
				{
					"difficulty",
					this.Room["difficulty"].ToInt()
				}
			}, 30));
			yield break;
		}

		/// <summary>
		/// Ensures the battle server socket is connected and then asks to create or join a room,
		/// depending on whether Room already holds a positive room_id. Connection timeout and
		/// missing characters both end in an error box and a return home.
		/// </summary>
		private IEnumerator ConnectionVerification()
		{
			if (!Network.Instance.ConnectBattleServer.IsConnected())
			{
				Network.Instance.ConnectBattleServer.Connect();
			}
			// The wait is measured with wall-clock UTC time, so Time.timeScale does not stretch
			// it. After more than 30 seconds without a connection the coroutine gives up.
			DateTime waitedStart = TimeUtil.UtcNow;
			while (!Network.Instance.ConnectBattleServer.IsConnected())
			{
				double seconds = (TimeUtil.UtcNow - waitedStart).TotalSeconds;
				if (seconds > 30.0)
				{
					MessageBox.Show(I18n.Instance.t("error_timeout", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
					}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					this.IsError = true;
					yield break;
				}
				yield return null;
			}
			// The party chosen before the battle must arrive in Room as a non-empty
			// List<Character>. Only the character ids are sent to the server.
			List<Character> characters = this.Room["characters"] as List<Character>;
			if (characters == null || characters.Count == 0)
			{
				MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				yield break;
			}
			List<int> characterIds = new List<int>();
			for (int i = 0; i < characters.Count; i++)
			{
				characterIds.Add(characters[i].characterId);
			}
			// A missing or non-positive room_id means this client opens a new room with the event
			// and difficulty; a positive one means it joins that room.
			if (!this.Room.ContainsKey("room_id") || this.Room["room_id"].ToInt() <= 0)
			{
				// The reply is handled by ReceiveCreateRoom, which is dispatched on 5006.
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5006, new Dictionary<string, object>
				{
					{
						"event_id",
						this.Room["event_id"].ToInt()
					},
					{
						"connectbattle_id",
						this.Room["battle_id"].ToInt()
					},
					{
						"difficulty",
						this.Room["difficulty"].ToInt()
					},
					{
						"characters",
						characterIds
					}
				}, 30));
			}
			else
			{
				// The reply is handled by ReceiveJoinRoom, which is dispatched on 5008.
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5008, new Dictionary<string, object>
				{
					{
						"room_id",
						this.Room["room_id"].ToInt()
					},
					{
						"characters",
						characterIds
					}
				}, 30));
			}
			yield break;
		}

		/// <summary>
		/// First step of the Task chain. It loads the stage asset named by Room["stage_id"], then
		/// loads and builds the skybox, field pieces, background, fog, light and stage effects, and
		/// finally the optional UI effects animator. It reports 0 through _resultCallback so that
		/// the chain continues with CreateEnemies.
		/// </summary>
		private IEnumerator CreateFieldObject(Action<int> _resultCallback)
		{
			bool isLoaded = false;
			// The load completes through a callback that sets the flag, and the coroutine polls
			// the flag once per frame until then.
			Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Stages/" + this.Room["stage_id"].ToString(), AssetType.COMMON, false, delegate(UnityEngine.Object _path)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
			// Keys are asset paths. Dictionary.Add throws if the same path is listed twice, for
			// example a stage effect equal to a field path.
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>();
			string text = "Additional/Stages/" + this.Room["stage_id"].ToString();
			StageScriptableObject stageScriptableObject = (StageScriptableObject)Singleton<ResourceManager>.Instance.Fetch(text);
			if (stageScriptableObject != null)
			{
				if (!string.IsNullOrEmpty(stageScriptableObject.skyBoxPath))
				{
					modelPaths.Add(stageScriptableObject.skyBoxPath, AssetType.COMMON);
				}
				if (!string.IsNullOrEmpty(stageScriptableObject.backGround))
				{
					modelPaths.Add(stageScriptableObject.backGround, AssetType.COMMON);
				}
				string[] fieldPath = stageScriptableObject.fieldPath;
				for (int i = 0; i < fieldPath.Length; i++)
				{
					string text2 = fieldPath[i];
					if (!string.IsNullOrEmpty(text2))
					{
						modelPaths.Add(text2, AssetType.COMMON);
					}
				}
				string[] effects = stageScriptableObject.effects;
				for (int i = 0; i < effects.Length; i++)
				{
					string text3 = effects[i];
					if (!string.IsNullOrEmpty(text3))
					{
						modelPaths.Add(text3, AssetType.COMMON);
					}
				}
			}
			// The flag is reused for the second load, which requests every collected path in one
			// batch.
			isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPaths, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
			GameObject gameObject;
			if (!string.IsNullOrEmpty(stageScriptableObject.skyBoxPath))
			{
				// Instantiate makes a copy of the skybox material, so the bundle can be unloaded
				// right after it has been assigned to RenderSettings.
				Material material = UnityEngine.Object.Instantiate<Material>(Singleton<ResourceManager>.Instance.Fetch<Material>(stageScriptableObject.skyBoxPath));
				if (material != null)
				{
					RenderSettings.skybox = material;
				}
				Singleton<ResourceManager>.Instance.Unload(stageScriptableObject.skyBoxPath, false);
			}
			string[] fieldPath2 = stageScriptableObject.fieldPath;
			for (int i = 0; i < fieldPath2.Length; i++)
			{
				string text4 = fieldPath2[i];
				if (!string.IsNullOrEmpty(text4))
				{
					// Each field piece is placed at the parent's origin and lowered by 0.05 units.
					// Its asset is unloaded once the instance exists.
					gameObject = UnityEngine.Object.Instantiate<GameObject>(Singleton<ResourceManager>.Instance.Fetch<GameObject>(text4));
					gameObject.transform.SetParent(this.model.fieldTransfrom);
					gameObject.transform.localPosition = new Vector3(0f, -0.05f, 0f);
					Singleton<ResourceManager>.Instance.Unload(text4, false);
				}
			}
			if (!string.IsNullOrEmpty(stageScriptableObject.backGround))
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(Singleton<ResourceManager>.Instance.Fetch<GameObject>(stageScriptableObject.backGround));
				gameObject.transform.SetParent(this.model.fieldTransfrom);
				// The background keeps the position it had before parenting and is lowered by 0.05
				// units. SetParent with one argument keeps the world position, so the local
				// position already reflects it.
				gameObject.transform.localPosition += new Vector3(0f, -0.05f, 0f);
				Singleton<ResourceManager>.Instance.Unload(stageScriptableObject.backGround, false);
			}
			Color fogColor = stageScriptableObject.fogColor;
			float fogStart = stageScriptableObject.fogStart;
			float fogEnd = stageScriptableObject.fogEnd;
			float fogWeight = stageScriptableObject.fogWeight;
			// Fog colour, start, end and weight come straight from the stage asset.
			ShaderSetting.SetBackGroundFog(fogColor, fogStart, fogEnd, fogWeight);
			// The ambient colour and light position are applied only when a "MainLight" object
			// exists in the scene.
			GameObject gameObject2 = GameObject.Find("MainLight");
			if (gameObject2 != null)
			{
				if (stageScriptableObject.charAmbient != null)
				{
					ShaderSetting.SetAmbient(stageScriptableObject.charAmbient);
				}
				gameObject2.transform.position = stageScriptableObject.lightPosition;
			}
			// Stage effects are instantiated under the field and their assets unloaded one by one.
			// Empty path entries are skipped.
			if (stageScriptableObject.effects != null && 0 < stageScriptableObject.effects.Length)
			{
				string[] effects = stageScriptableObject.effects;
				for (int i = 0; i < effects.Length; i++)
				{
					string text5 = effects[i];
					if (!string.IsNullOrEmpty(text5))
					{
						gameObject = UnityEngine.Object.Instantiate<GameObject>(Singleton<ResourceManager>.Instance.Fetch<GameObject>(text5));
						gameObject.transform.SetParent(this.model.fieldTransfrom);
						Singleton<ResourceManager>.Instance.Unload(text5, false);
					}
				}
			}
			// The UI effects asset is optional. When it is not present, the chain goes on without
			// a battle effect animator.
			string battleEffectsPath = "Additional/Battle/ConnectBattle_UIEffects";
			if (Singleton<ResourceManager>.Instance.IsExist(battleEffectsPath))
			{
				bool isLoadEffect = false;
				// The callback instantiates the loaded prefab and passes its Animator to the
				// controller. GetComponent returns null when the prefab has no Animator.
				Singleton<ResourceManager>.Instance.GetAssetBundle(battleEffectsPath, AssetType.COMMON, true, delegate(UnityEngine.Object res)
				{
					GameObject gameObject3 = UnityEngine.Object.Instantiate(res) as GameObject;
					this.controller.SetBattleEffect(gameObject3.GetComponent<Animator>());
					isLoadEffect = true;
				});
				while (!isLoadEffect)
				{
					yield return null;
				}
			}
			// The 0 is the value the Task chain passes as _result to the next step.
			_resultCallback(0);
			yield break;
		}

		/// <summary>
		/// Blocks the calling coroutine until the action skill and the auto skills of every given
		/// character report isReady. With no skills, for example an empty list, the count check 0
		/// &lt; 0 fails on the first pass and the wait ends at once.
		/// </summary>
		private IEnumerator WaitForLoadSkillData(List<Character> _characters)
		{
			List<Skill> skills = new List<Skill>();
			foreach (Character character in _characters)
			{
				skills.Add(character.GetActionSkill());
				skills.AddRange(character.GetsAutoSkill());
				// Characters without an action skill contribute null. Nulls are removed so the
				// readiness count does not read isReady on a null entry.
				skills.RemoveAll((Skill skill) => skill == null);
			}
			bool isWait = true;
			while (isWait)
			{
				int num = 0;
				foreach (Skill skill2 in skills)
				{
					if (skill2.isReady)
					{
						num++;
					}
				}
				if (num < skills.Count)
				{
					yield return null;
				}
				else
				{
					isWait = false;
				}
			}
			yield break;
		}

		/// <summary>
		/// Second step of the Task chain. It waits for enemy skill data, loads each distinct model
		/// prefab, spawns the enemies, sets up the boss icon and camera target, then preloads every
		/// effect the battle needs. The sprite sheet loads at the end are started but not awaited.
		/// </summary>
		private IEnumerator CreateEnemies(int _result, Action<int> _resultCallback)
		{
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>();
			// Set by ReceiveConnectBattleInformation from the 5002 reply before any step of the
			// chain runs.
			List<Character> enemies = this.Room["enemies"] as List<Character>;
			yield return base.StartCoroutine(this.WaitForLoadSkillData(enemies));
			for (int i = 0; i < enemies.Count; i++)
			{
				// Enemies that share a model and display level produce the same path. The
				// ContainsKey check loads that path once.
				string modelPrefabPath = Character.GetModelPrefabPath(enemies[i].characterId, enemies[i].DisplayLevel);
				if (!modelPaths.ContainsKey(modelPrefabPath))
				{
					modelPaths.Add(modelPrefabPath, AssetType.COMMON);
				}
				// The action skill is appended to the auto skill list, and its effect paths join
				// the shared list without duplicates.
				List<Skill> list = enemies[i].GetsAutoSkill();
				list.Add(enemies[i].GetActionSkill());
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] != null)
					{
						List<string> effectPath = list[j].GetEffectPath();
						if (effectPath != null)
						{
							for (int k = 0; k < effectPath.Count; k++)
							{
								if (!string.IsNullOrEmpty(effectPath[k]) && !effectPaths.Contains(effectPath[k]))
								{
									effectPaths.Add(effectPath[k]);
								}
							}
						}
					}
				}
			}
			bool isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPaths, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
			for (int i = 0; i < enemies.Count; i++)
			{
				// CreateEnemyCharacter may return null, and that enemy is then skipped for effects
				// and the boss setup.
				Actor actor = this.model.CreateEnemyCharacter(enemies[i]);
				if (actor != null)
				{
					CharacterBaseView characterBaseView = actor.view as CharacterBaseView;
					string attackEffectPath = characterBaseView.GetAttackEffectPath();
					if (!string.IsNullOrEmpty(attackEffectPath) && !effectPaths.Contains(attackEffectPath))
					{
						effectPaths.Add(attackEffectPath);
					}
					CharacterBaseModel characterBaseModel = actor.model as CharacterBaseModel;
					if (characterBaseModel != null && characterBaseModel.IsBoss())
					{
						// Boss HP thresholds come from the 5002 reply as List<int> and are padded
						// to three entries, for example [5000] becomes [5000, 0, 0]. If the key
						// holds no such list, the boss's max HP is used with two zeros.
						List<int> list2 = this.Room["trans_hp"] as List<int>;
						if (list2 == null)
						{
							list2 = new List<int>();
							list2.Add(characterBaseModel.info.hp);
							list2.Add(0);
							list2.Add(0);
						}
						else
						{
							for (int j = list2.Count; j < 3; j++)
							{
								list2.Add(0);
							}
						}
						this.model.CreateBossIcon(characterBaseModel, list2[0], list2[1], list2[2]);
						// The camera target sits 2 units above the boss head emitter, using only
						// its x and y.
						Vector2 vector = (Vector2)characterBaseView.HeadEmitter.position;
						vector.y += 2f;
						this.controller.cameraController.CreateCameraTarget(this.model.fieldTransfrom, vector);
					}
				}
			}
			// Model assets are unloaded once all enemy instances exist.
			foreach (string current in modelPaths.Keys)
			{
				Singleton<ResourceManager>.Instance.Unload(current, false);
			}
			// The fixed common effects are added after the enemy and attack effects. The coroutine
			// then waits for all of them to preload.
			effectPaths.AddRange(this.preloadEffects);
			yield return base.StartCoroutine(Singleton<EffectManager>.Instance.PreloadAssetBundles(effectPaths.ToArray()));
			// These two sprite sheets are requested without a callback or wait. Dispose unloads
			// them by the same paths.
			Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Images/bufdebuf", AssetType.SPRITESHEET, false, null);
			Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Images/Ultimate/icon_burst", AssetType.SPRITESHEET, false, null);
			_resultCallback(0);
			yield break;
		}

		/// <summary>
		/// Creates enemies that a sync message reported but that were missing or mismatched
		/// locally. It loads their models, spawns them with state copied from the server (effects,
		/// ailments, HP) and then asks the server for current enemy HP with a 5047 packet. An empty
		/// or null list does nothing, and no 5047 is sent.
		/// </summary>
		private IEnumerator CreateSyncEnemies(List<Character> _enemies)
		{
			if (_enemies == null || _enemies.Count == 0)
			{
				yield break;
			}
			yield return base.StartCoroutine(this.WaitForLoadSkillData(_enemies));
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>();
			for (int i = 0; i < _enemies.Count; i++)
			{
				string modelPrefabPath = Character.GetModelPrefabPath(_enemies[i].characterId, _enemies[i].DisplayLevel);
				if (!modelPaths.ContainsKey(modelPrefabPath))
				{
					modelPaths.Add(modelPrefabPath, AssetType.COMMON);
				}
				List<Skill> list = _enemies[i].GetsAutoSkill();
				list.Add(_enemies[i].GetActionSkill());
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] != null)
					{
						List<string> effectPath = list[j].GetEffectPath();
						if (effectPath != null)
						{
							for (int k = 0; k < effectPath.Count; k++)
							{
								if (!string.IsNullOrEmpty(effectPath[k]) && !effectPaths.Contains(effectPath[k]))
								{
									effectPaths.Add(effectPath[k]);
								}
							}
						}
					}
				}
			}
			bool isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPaths, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
			for (int i = 0; i < _enemies.Count; i++)
			{
				Actor actor = this.model.CreateEnemyCharacter(_enemies[i]);
				if (actor != null)
				{
					CharacterBaseView characterBaseView = actor.view as CharacterBaseView;
					string attackEffectPath = characterBaseView.GetAttackEffectPath();
					if (!string.IsNullOrEmpty(attackEffectPath) && !effectPaths.Contains(attackEffectPath))
					{
						effectPaths.Add(attackEffectPath);
					}
					CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
					if (charaModel != null && charaModel.IsBoss())
					{
						// The boss icon is built with zero thresholds here, unlike the trans_hp
						// values used in CreateEnemies.
						this.model.CreateBossIcon(charaModel, 0, 0, 0);
						// The Character was built from server data, so these calls push its
						// current effect params, ailments and HP into the spawned actor.
						charaModel.UpdateEffectParams();
						charaModel.UpdateAilments();
						charaModel.UpdateCharacterHP();
						CharacterBaseView charaView = actor.view as CharacterBaseView;
						if (charaView != null)
						{
							GameObject ailmentIcons = charaView.GetAilmentIcons();
							if (ailmentIcons != null)
							{
								this.controller.MoveBossAilmentIcons(ailmentIcons);
							}
						}
					}
					else
					{
						charaModel.UpdateEffectParams();
						charaModel.UpdateAilments();
						charaModel.UpdateCharacterHP();
					}
				}
				// Yields one frame after each enemy, so a large resync spreads its spawning over
				// several frames.
				yield return null;
			}
			foreach (string current in modelPaths.Keys)
			{
				Singleton<ResourceManager>.Instance.Unload(current, false);
			}
			yield return base.StartCoroutine(Singleton<EffectManager>.Instance.PreloadAssetBundles(effectPaths.ToArray()));
			// Incoming packets with id 5047 go through ReceiveNotification to
			// EnemiesSyncHPNotification, which writes current HP into enemies that are still
			// enabled.
			Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5047, new Dictionary<string, object>
			{
				{
					"room_id",
					this.roomId
				}
			}, 30));
			yield break;
		}

		/// <summary>
		/// Third step of the Task chain. For each player in model order it waits for skill data,
		/// loads models and localized battle lines, creates the party actors, preloads effects and
		/// builds the player info panel. The local player also sets the ultimate gauge and the
		/// camera.
		/// </summary>
		private IEnumerator CreatePlayers(int _result, Action<int> _resultCallback)
		{
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>();
			int order = 1;
			// modelPaths and effectPaths are not cleared between players, so each load and each
			// preload call also carries the paths gathered for earlier players.
			for (int i = 0; i < this.model.PlayerCount; i++)
			{
				ConnectBattlePlayer player = this.model.Players[i];
				yield return base.StartCoroutine(this.WaitForLoadSkillData(player.Party));
				for (int j = 0; j < player.Party.Count; j++)
				{
					Character character = player.Party[j];
					string modelPrefabPath = Character.GetModelPrefabPath(character.characterId, character.DisplayLevel);
					if (!modelPaths.ContainsKey(modelPrefabPath))
					{
						modelPaths.Add(modelPrefabPath, AssetType.COMMON);
					}
					List<Skill> list = character.GetsAutoSkill();
					list.Add(character.GetActionSkill());
					for (int k = 0; k < list.Count; k++)
					{
						if (list[k] != null)
						{
							List<string> effectPath = list[k].GetEffectPath();
							if (effectPath != null)
							{
								for (int e = 0; e < effectPath.Count; e++)
								{
									if (!string.IsNullOrEmpty(effectPath[e]) && !effectPaths.Contains(effectPath[e]))
									{
										effectPaths.Add(effectPath[e]);
									}
								}
							}
						}
					}
					// The localized line set is loaded per character, for example locale "en" and
					// character 1001 give "Localized/en/Story/battleSerif_1001".
					string locale = I18n.Instance.localeString;
					string text = "Localized/" + locale + "/Story/battleSerif_" + character.characterId;
					if (!modelPaths.ContainsKey(text))
					{
						modelPaths.Add(text, AssetType.COMMON);
					}
				}
				bool isLoaded = false;
				Singleton<ResourceManager>.Instance.GetAssetBundle(modelPaths, false, delegate(string[] _paths)
				{
					isLoaded = true;
				});
				while (!isLoaded)
				{
					yield return null;
				}
				int totalPower = 0;
				// Counts how many party members share each ultimate skill id, for example ids 10,
				// 10, 12 give {10: 2, 12: 1}. Each actor is created with the count for its own id.
				Dictionary<int, int> burstIds = new Dictionary<int, int>();
				for (int j = 0; j < player.Party.Count; j++)
				{
					Character character = player.Party[j];
					if (!burstIds.ContainsKey(character.ultimeteSkillId))
					{
						burstIds.Add(character.ultimeteSkillId, 0);
					}
					burstIds[character.ultimeteSkillId]++;
				}
				Actor actor;
				for (int j = 0; j < player.Party.Count; j++)
				{
					Character character = player.Party[j];
					// The slot index j and the player's placement decide where the actor stands.
					// Actors that come back null are left out of the player and of totalPower.
					actor = this.model.CreatePlayerCharacter(player.Placement, j, character, player.IsLocal, player.IsNpc, burstIds[character.ultimeteSkillId]);
					if (actor != null)
					{
						player.AddNewActor(actor.ActorId, actor);
						CharacterBaseView characterBaseView = actor.view as CharacterBaseView;
						string attackEffectPath = characterBaseView.GetAttackEffectPath();
						if (!string.IsNullOrEmpty(attackEffectPath) && !effectPaths.Contains(attackEffectPath))
						{
							effectPaths.Add(attackEffectPath);
						}
						CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
						// The ultimate burst effect path is added without a duplicate check, so
						// party members with the same ultimate add it more than once.
						string effectPath2 = UltimateburstController.GetEffectPath(charaModel.info.ultimeteSkillId);
						effectPaths.Add(effectPath2);
						totalPower += charaModel.info.totalPower;
					}
					// The model prefab is unloaded right after its instance is created, whether or
					// not creation succeeded.
					string unloadPath = Character.GetModelPrefabPath(character.characterId, character.DisplayLevel);
					Singleton<ResourceManager>.Instance.Unload(unloadPath, false);
				}
				yield return base.StartCoroutine(Singleton<EffectManager>.Instance.PreloadAssetBundles(effectPaths.ToArray()));
				if (player.IsLocal)
				{
					// The local player's info is created with placement argument 0, while every
					// other player passes its real placement.
					this.model.CreatePlayerInfo(player.PlayerId, player.Name, player.Level, player.IconId, player.IconFrameId, player.IsLocal, 0);
					this.model.localPlayer = player;
					this.model.localPlayer.TotalPower = totalPower;
					// The ultimate charge interval and the starting points come from
					// CalculateBattle, and the starting points are computed with the argument 6.
					this.model.ultimateInterval = CalculateBattle.UltimateburstChageTime();
					this.model.AddUltimatePoint(CalculateBattle.UltimateburstStartPoint(6));
					this.cameraPlacementId = player.Placement;
					this.controller.UpdateCamera(player.Placement);
				}
				else
				{
					// Remote players get a life total computed from their party. NPC players also
					// get their ultimate points set before the life bar is drawn.
					this.model.CreatePlayerInfo(player.PlayerId, player.Name, player.Level, player.IconId, player.IconFrameId, player.IsLocal, player.Placement);
					player.TotalPower = totalPower;
					player.CalcPlayerLife();
					if (player.IsNpc)
					{
						player.SetNpcUltimatePoint();
					}
					this.model.UpdatePlayerLife(player.PlayerId, player.MaxHP, player.CurrentHP, false);
					order++;
				}
				yield return null;
			}
			// Called once every player's actors exist, so the ultimate burst controller sees the
			// full roster.
			this.controller.InitUltimateburstController();
			_resultCallback(0);
			yield break;
		}

		/// <summary>
		/// Adds a player who joined mid-battle. Any existing entry with the same id is first marked
		/// as leaving and its info removed. The new player's actors are built from joined_actors
		/// and shown with a spawn effect, and a join message is logged.
		/// </summary>
		private IEnumerator CreateJoinPlayer(IMessage _msg)
		{
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>();
			// A rejoining player id is replaced, not duplicated. The yield gives LateUpdate a
			// frame to destroy the marked player.
			ConnectBattlePlayer oldPlayer = this.model.GetPlayerWithID(_msg.MessageData["joined_player_id"].ToInt());
			if (oldPlayer != null)
			{
				this.model.AddLeavePlayer(oldPlayer.PlayerId);
				this.model.RemovePlayerInfo(oldPlayer.PlayerId);
				yield return null;
			}
			List<object> characterList = _msg.MessageData["joined_actors"] as List<object>;
			// Without an actor list the coroutine ends after the removal above, so the player
			// stays removed and no replacement is added.
			if (characterList == null)
			{
				yield break;
			}
			ConnectBattlePlayer player = new ConnectBattlePlayer(false, _msg.MessageData["joined_player_id"].ToInt(), _msg.MessageData["joined_player_name"].ToString(), _msg.MessageData["joined_player_level"].ToInt(), _msg.MessageData["joined_player_position"].ToInt(), _msg.MessageData["joined_player_icon_id"].ToInt(), _msg.MessageData["joined_player_frame_id"].ToInt(), false, false);
			this.model.AddNewPlayer(player.PlayerId, player);
			List<Character> characters = new List<Character>();
			for (int i = 0; i < characterList.Count; i++)
			{
				Character character = Character.Create(characterList[i] as Dictionary<string, object>);
				characters.Add(character);
			}
			yield return base.StartCoroutine(this.WaitForLoadSkillData(characters));
			for (int i = 0; i < characters.Count; i++)
			{
				Character character = characters[i];
				string modelPrefabPath = Character.GetModelPrefabPath(character.characterId, character.DisplayLevel);
				if (!modelPaths.ContainsKey(modelPrefabPath))
				{
					modelPaths.Add(modelPrefabPath, AssetType.COMMON);
				}
				List<Skill> list = character.GetsAutoSkill();
				list.Add(character.GetActionSkill());
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] != null)
					{
						List<string> effectPath = list[j].GetEffectPath();
						if (effectPath != null)
						{
							for (int k = 0; k < effectPath.Count; k++)
							{
								if (!string.IsNullOrEmpty(effectPath[k]) && !effectPaths.Contains(effectPath[k]))
								{
									effectPaths.Add(effectPath[k]);
								}
							}
						}
					}
				}
				string locale = I18n.Instance.localeString;
				string text = "Localized/" + locale + "/Story/battleSerif_" + character.characterId;
				if (!modelPaths.ContainsKey(text))
				{
					modelPaths.Add(text, AssetType.COMMON);
				}
			}
			bool isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPaths, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
			int totalPower = 0;
			for (int i = 0; i < characters.Count; i++)
			{
				Character character = characters[i];
				// Every joining actor gets a shared-ultimate count of 1, unlike CreatePlayers,
				// which counts matching ultimate ids.
				Actor actor = this.model.CreatePlayerCharacter(player.Placement, i, character, player.IsLocal, player.IsNpc, 1);
				if (actor != null)
				{
					player.AddNewActor(actor.ActorId, actor);
					CharacterBaseView characterBaseView = actor.view as CharacterBaseView;
					string attackEffectPath = characterBaseView.GetAttackEffectPath();
					if (!string.IsNullOrEmpty(attackEffectPath) && !effectPaths.Contains(attackEffectPath))
					{
						effectPaths.Add(attackEffectPath);
					}
					CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
					string effectPath2 = UltimateburstController.GetEffectPath(charaModel.info.ultimeteSkillId);
					effectPaths.Add(effectPath2);
					totalPower += charaModel.info.totalPower;
				}
				string unloadPath = Character.GetModelPrefabPath(character.characterId, character.DisplayLevel);
				Singleton<ResourceManager>.Instance.Unload(unloadPath, false);
				// A spawn effect is placed at each new actor that CreatePlayerCharacter returned.
				GameObject effect = actor != null ? Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/EF_Battle_0014") : null;
				if (effect != null)
				{
					effect.transform.SetParent(this.model.fieldTransfrom);
					CharacterBaseView v = actor.view as CharacterBaseView;
					effect.transform.localPosition = v.transform.localPosition;
				}
				// One frame per actor, so the spawn effects appear one after another.
				yield return null;
			}
			yield return base.StartCoroutine(Singleton<EffectManager>.Instance.PreloadAssetBundles(effectPaths.ToArray()));
			// The player info, life bar and ready state are set only after every actor exists and
			// the effects have preloaded.
			this.model.CreatePlayerInfo(player.PlayerId, player.Name, player.Level, player.IconId, player.IconFrameId, player.IsLocal, player.Placement);
			player.TotalPower = totalPower;
			player.CalcPlayerLife();
			this.model.UpdatePlayerLife(player.PlayerId, player.MaxHP, player.CurrentHP, false);
			// Joiners start as not ready. If the interval has already run out, they are marked
			// ready at once and passive skills are created with false.
			this.model.SetBattleReady(player.PlayerId, false);
			if (this.model.IntervalTime <= 0)
			{
				this.model.SetBattleReady(player.PlayerId, true);
				this.controller.CreatePassiveSkills(false);
			}
			this.model.LogMessage(player.Name, string.Format(I18n.Instance.t("log_message_join", "connectbattle"), player.Name), StyledText.COLORS.STYLE_E);
			yield break;
		}

		/// <summary>
		/// Online setup run after a room was created or joined. It builds the controller, runs the
		/// field, enemy and player steps in order, then tells the battle server this client is
		/// loaded. The packet id depends on how the scene was entered.
		/// </summary>
		private IEnumerator CreateGameObjects()
		{
			int stamina = 0;
			if (this.Room.ContainsKey("stamina"))
			{
				// Stamina defaults to 0. ReceiveCreateRoom writes it from require_stamina_fail
				// when the reply includes that field.
				stamina = this.Room["stamina"].ToInt();
			}
			this.roomId = this.Room["room_id"].ToInt();
			// The controller is created as a component here, and Update and LateUpdate begin
			// driving it once battleSequenceId reaches INTERVAL or BATTLE.
			this.controller = UnityEngine.GameObject.Find("ConnectBattle").AddComponent<ConnectBattleController>();
			this.controller.Initialize(this, this.model, this.roomId, stamina);
			// Each step passes its callback value to the next. OnComplete shows an error box and
			// goes home only when the chain reports an error.
			yield return base.StartCoroutine((IEnumerator)new Task<int>(new Task<int>.FirstMethod<int>(this.CreateFieldObject)).ContinueWith<int>(new Task<int>.ContinueMethod<int, int>(this.CreateEnemies)).ContinueWith<int>(new Task<int>.ContinueMethod<int, int>(this.CreatePlayers)).OnComplete(delegate(Task<int> t)
			{
				if (t.IsError)
				{
					MessageBox.Show(I18n.Instance.t("error_unexpected", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
					}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				}
			}));
			// Only the presence of the keys matters: "rejoin" selects 5010 and "is_join" selects
			// 5009, otherwise 5007. ReceiveBattleStart handles 5007, and ReceiveJoinBattleStart
			// handles both 5009 and 5010.
			int packetId = 5007;
			if (this.Room.ContainsKey("rejoin"))
			{
				packetId = 5010;
			}
			else if (this.Room.ContainsKey("is_join"))
			{
				packetId = 5009;
			}
			Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(packetId, new Dictionary<string, object>
			{
				{
					"room_id",
					this.Room["room_id"].ToInt()
				}
			}, 30));
			yield break;
		}

		/// <summary>
		/// Offline setup from the 5002 reply. It builds the same field, enemies and players as the
		/// online path, applies the stored gauges, times and rewards locally, makes the local
		/// player the master, and then runs BattleStart without waiting for any server reply.
		/// </summary>
		private IEnumerator CreateOfflineGameObject(IMessage _msg)
		{
			int stamina = 0;
			if (this.Room.ContainsKey("stamina"))
			{
				stamina = this.Room["stamina"].ToInt();
			}
			// roomId 0 marks the battle as having no server room, and the controller is
			// initialized with it.
			this.roomId = 0;
			this.controller = UnityEngine.GameObject.Find("ConnectBattle").AddComponent<ConnectBattleController>();
			this.controller.Initialize(this, this.model, this.roomId, stamina);
			yield return base.StartCoroutine((IEnumerator)new Task<int>(new Task<int>.FirstMethod<int>(this.CreateFieldObject)).ContinueWith<int>(new Task<int>.ContinueMethod<int, int>(this.CreateEnemies)).ContinueWith<int>(new Task<int>.ContinueMethod<int, int>(this.CreatePlayers)).OnComplete(delegate(Task<int> t)
			{
				if (t.IsError)
				{
					MessageBox.Show(I18n.Instance.t("error_unexpected", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
					}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				}
			}));
			Actor boss = this.model.GetBossActor();
			if (boss != null)
			{
				CharacterBaseView characterBaseView = boss.view as CharacterBaseView;
				if (characterBaseView != null)
				{
					GameObject ailmentIcons = characterBaseView.GetAilmentIcons();
					if (ailmentIcons != null)
					{
						this.controller.MoveBossAilmentIcons(ailmentIcons);
					}
				}
				CharacterBaseModel characterBaseModel = boss.model as CharacterBaseModel;
				// The boss starts with the BREAK ailment, using the same arguments
				// BreakNotification queues when a break happens online.
				characterBaseModel.AddAilment(SkillConst.StatusAliment.BREAK, 999, 120, BattleConst.AttackType.PHYSICAL, BattleConst.Element.NONE, BattleConst.EffectParamsType.TEMPORARY);
				characterBaseModel.SetAnimationIdle();
				characterBaseModel.UpdateCharacterHP();
			}
			for (int i = 0; i < this.model.Player.ActorCount; i++)
			{
				Actor actor = this.model.Player.Actors[i];
				if (actor != null)
				{
					CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
					if (charaModel != null)
					{
						charaModel.UpdateCharacterSkillPoint();
					}
				}
			}
			// ultimate_point, time_battle, max_break_point, current_exp and rewards are each
			// optional and applied only when present.
			if (_msg.MessageData.ContainsKey("ultimate_point"))
			{
				this.model.AddUltimatePoint(_msg.MessageData["ultimate_point"].ToInt());
			}
			this.model.IntervalTime = 0;
			if (_msg.MessageData.ContainsKey("time_battle"))
			{
				this.model.BattleTime = _msg.MessageData["time_battle"].ToInt();
			}
			// The break point defaults to 0 when absent, and the gauge is drawn only when
			// max_break_point is present.
			int breakPoint = 0;
			if (_msg.MessageData.ContainsKey("break_point"))
			{
				breakPoint = _msg.MessageData["break_point"].ToInt();
			}
			if (_msg.MessageData.ContainsKey("max_break_point"))
			{
				this.model.MaxBreakPoint = _msg.MessageData["max_break_point"].ToInt();
				this.model.UpdateBreakGuage(this.model.MaxBreakPoint, breakPoint, true);
			}
			if (_msg.MessageData.ContainsKey("current_exp"))
			{
				this.controller.UpdateCurrentPlayerExp(_msg.MessageData["current_exp"].ToInt());
			}
			if (_msg.MessageData.ContainsKey("rewards"))
			{
				this.offlineRewards = (_msg.MessageData["rewards"] as Dictionary<string, object>);
			}
			// The sequence moves to INTERVAL before the timer starts, so Update begins running the
			// controller in interval mode on the next frame.
			this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.INTERVAL;
			this.model.SetMasterClient(GameManager.GetPlayer().playerId);
			this.controller.StartTimer();
			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.CONNECT_BATTLE_01);
			LoadingManager.Instance.FadeIn(1f, false);
			// After the fade-in starts, all players switch to ON_BATTLE and BattleStart moves the
			// sequence to BATTLE.
			yield return new WaitForSeconds(0.8f);
			for (int i = 0; i < this.model.PlayerCount; i++)
			{
				this.model.Players[i].ChangeState(BattleConst.ConnectBattlePlayerState.ON_BATTLE);
			}
			yield return base.StartCoroutine("BattleStart");
			yield break;
		}

		/// <summary>
		/// Wave change after a TransNotification. In slow motion it defeats the remaining normal
		/// enemies, plays the boss's defeat, loads and spawns the next enemies, shows the wave
		/// banner and battle lines, and finally unpauses the model. _isBossRemoved decides whether
		/// the old boss is replaced or kept with a burst animation.
		/// </summary>
		private IEnumerator TransEnemies(bool _isFinal, List<Character> _enemies, bool _isBossRemoved)
		{
			this.model.CancelAllPlayerCharactersAction();
			// Slow motion at 0.4 stays on until the wait after the defeat loop.
			Time.timeScale = 0.4f;
			Vector3 effectPosition = Vector3.zero;
			Vector3 effectScale = Vector3.zero;
			for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
			{
				Actor actor = this.model.partyManager.enemyParty[i];
				if (actor != null)
				{
					CharacterBaseController controller = actor.controller as CharacterBaseController;
					if (!controller.model.IsBoss())
					{
						if (controller.IsEnable())
						{
							actor.controller.ExecuteCommand("ChangePhaseDefeat", new List<object>
							{
								actor.ActorId
							});
						}
					}
					else
					{
						// Only the master client queues the boss's ailment removals, so they enter
						// the shared command stream once instead of once per client.
						if (GameManager.GetPlayer().playerId == this.model.MasterClient.PlayerId)
						{
							int num = 0;
							while (controller.model.ailments.Count > num)
							{
								Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(actor.ActorId, "RemoveAilment", new List<object>
								{
									controller.model.ailments[num].id
								}));
								num++;
							}
						}
						effectPosition = controller.view.transform.localPosition;
						// Position and scale are saved for the boss-removal effect. The scale is
						// the boss's scale plus 3 on each axis, for example 1 becomes 4.
						effectScale = controller.view.transform.localScale + new Vector3(3f, 3f, 3f);
						controller.model.SetAnimationIdle();
						controller.model.SetAnimation(CharacterConst.CharacterState.DEFEAT);
						this.controller.ExecuteTransCamera(controller.view);
					}
				}
			}
			// The count starts at the enemy count minus one and drops by one for each disabled
			// non-boss enemy. With one boss and three others, it starts at 3 and the loop ends
			// once all three are disabled.
			int defeatEnemies = this.model.partyManager.enemyParty.Count - 1;
			while (defeatEnemies > 0)
			{
				defeatEnemies = this.model.partyManager.enemyParty.Count - 1;
				for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
				{
					Actor actor = this.model.partyManager.enemyParty[i];
					if (actor != null)
					{
						CharacterBaseController battleController = actor.controller as CharacterBaseController;
						if (!battleController.model.IsBoss() && !battleController.IsEnable())
						{
							defeatEnemies--;
						}
					}
				}
				yield return null;
			}
			// WaitForSeconds uses scaled time, so 0.7 seconds at a time scale of 0.4 takes about
			// 1.75 real seconds.
			yield return new WaitForSeconds(0.7f);
			Time.timeScale = 1f;
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>();
			yield return base.StartCoroutine(this.WaitForLoadSkillData(_enemies));
			for (int i = 0; i < _enemies.Count; i++)
			{
				Character character = _enemies[i];
				string modelPrefabPath = Character.GetModelPrefabPath(character.characterId, character.DisplayLevel);
				if (!modelPaths.ContainsKey(modelPrefabPath))
				{
					modelPaths.Add(modelPrefabPath, AssetType.COMMON);
				}
				List<Skill> list = character.GetsAutoSkill();
				list.Add(character.GetActionSkill());
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] != null)
					{
						List<string> effectPath = list[j].GetEffectPath();
						if (effectPath != null)
						{
							for (int k = 0; k < effectPath.Count; k++)
							{
								if (!string.IsNullOrEmpty(effectPath[k]) && !effectPaths.Contains(effectPath[k]))
								{
									effectPaths.Add(effectPath[k]);
								}
							}
						}
					}
				}
			}
			bool isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPaths, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
			// When the boss is being replaced, its removal effect plays at the saved position and
			// scale before the new enemies appear.
			if (_isBossRemoved)
			{
				GameObject bossEffect = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/EF_Battle_0013");
				if (bossEffect != null)
				{
					bossEffect.transform.SetParent(this.model.fieldTransfrom);
					bossEffect.transform.localPosition = effectPosition;
					bossEffect.transform.localScale = effectScale;
				}
				yield return new WaitForSeconds(0.2f);
			}
			// Old enemies are removed by ForceRemoveActor. A boss that is kept returns to its
			// burst animation and has isDefeatEnd cleared.
			int num2 = 0;
			while (this.model.partyManager.enemyParty.Count > num2)
			{
				Actor actor = this.model.partyManager.enemyParty[num2];
				if (actor != null)
				{
					CharacterBaseController controller2 = actor.controller as CharacterBaseController;
					if (controller2.model.IsBoss() && !_isBossRemoved)
					{
						controller2.model.SetAnimationIdle();
						controller2.model.SetAnimation(CharacterConst.CharacterState.BURST);
						controller2.view.isDefeatEnd = false;
					}
					else
					{
						this.model.ForceRemoveActor(actor);
					}
				}
				num2++;
			}
			// Drops entries with a null or empty ActorId from the enemy list before the new wave
			// is created.
			this.model.partyManager.enemyParty.RemoveAll((Actor x) => string.IsNullOrEmpty(x.ActorId));
			// Formations are cleared before spawning so the new enemies take fresh positions.
			this.model.ClearEnemyFormations();
			for (int i = 0; i < _enemies.Count; i++)
			{
				Actor actor = this.model.CreateEnemyCharacter(_enemies[i]);
				if (actor != null)
				{
					CharacterBaseView characterBaseView = actor.view as CharacterBaseView;
					string attackEffectPath = characterBaseView.GetAttackEffectPath();
					if (!string.IsNullOrEmpty(attackEffectPath) && !effectPaths.Contains(attackEffectPath))
					{
						effectPaths.Add(attackEffectPath);
					}
					CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
					// A new boss gets its icon and HP bar, with its ailment icons moved to the
					// boss UI, and enters with the burst animation. Other enemies appear with the
					// spawn effect.
					if (charaModel.IsBoss())
					{
						this.model.CreateBossIcon(charaModel, 0, 0, 0);
						charaModel.UpdateCharacterHP();
						GameObject ailmentIcons = characterBaseView.GetAilmentIcons();
						if (ailmentIcons != null)
						{
							this.controller.MoveBossAilmentIcons(ailmentIcons);
						}
						charaModel.SetAnimation(CharacterConst.CharacterState.BURST);
					}
					else
					{
						GameObject effect = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/EF_Battle_0014");
						if (effect != null)
						{
							effect.transform.SetParent(this.model.fieldTransfrom);
							effect.transform.localPosition = characterBaseView.transform.localPosition;
						}
					}
					yield return null;
				}
			}
			foreach (string current in modelPaths.Keys)
			{
				Singleton<ResourceManager>.Instance.Unload(current, false);
			}
			yield return base.StartCoroutine(Singleton<EffectManager>.Instance.PreloadAssetBundles(effectPaths.ToArray()));
			// The banner shows "final_battle" for the last wave and "next_wave" otherwise,
			// followed by a 2.5 second pause.
			if (!_isFinal)
			{
				this.controller.ExecuteBattleEffect("next_wave");
			}
			else
			{
				this.controller.ExecuteBattleEffect("final_battle");
			}
			yield return new WaitForSeconds(2.5f);
			int serifId = 4;
			if (_isFinal)
			{
				serifId = 7;
			}
			for (int i = 0; i < this.model.PlayerCount; i++)
			{
				if (this.model.Players[i].OnBattle)
				{
					this.model.GlobalNotifyShowCharacterSerif(serifId, true, this.model.Players[i].Actors[0].ActorId);
				}
			}
			// Passive skills are announced only for the new non-boss enemies.
			for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
			{
				Actor actor = this.model.partyManager.enemyParty[i];
				if (actor != null)
				{
					CharacterBaseController controller3 = actor.controller as CharacterBaseController;
					if (controller3 != null)
					{
						if (!controller3.model.IsBoss())
						{
							List<Skill> list2 = controller3.model.info.GetsPassiveSkill();
							if (list2 != null)
							{
								for (int j = 0; j < list2.Count; j++)
								{
									if (list2[j] != null)
									{
										this.controller.GlobalNotifySkillCreate(controller3.model.actorId, list2[j]);
									}
								}
							}
						}
					}
				}
			}
			// Clears the pause that TransNotification set before this coroutine started.
			this.model.Paused = false;
			yield break;
		}

		/// <summary>
		/// Opening of the battle. It plays the start sound and banner, gives the first boss found a
		/// burst animation, voice and camera, puts the local player into battle with passive
		/// skills, and after 2 seconds switches the sequence to BATTLE.
		/// </summary>
		private IEnumerator BattleStart()
		{
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_START, null);
			this.controller.ExecuteBattleEffect("battle_start");
			// The loop stops at the first boss, so only one boss plays the opening animation.
			for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
			{
				Actor actor = this.model.partyManager.enemyParty[i];
				if (actor != null)
				{
					CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
					if (charaModel != null && charaModel.IsBoss())
					{
						charaModel.SetAnimation(CharacterConst.CharacterState.BURST);
						CharacterBaseView charaView = actor.view as CharacterBaseView;
						SoundPlayer.Instance.PlayCharacterVoice(charaModel.info.characterId, CharacterConst.VoiceType.BURST, false, charaView.gameObject);
						this.controller.ExecuteStartCamera(charaView);
						break;
					}
				}
			}
			this.model.Player.ChangeState(BattleConst.ConnectBattlePlayerState.ON_BATTLE);
			this.controller.CreatePassiveSkills(true);
			this.model.ShowRoarEffect();
			// Until this wait ends the sequence stays as it was (INTERVAL when called from the
			// interval paths), so Update keeps running the controller in interval mode.
			yield return new WaitForSeconds(2f);
			this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.BATTLE;
			yield break;
		}

		/// <summary>
		/// Short start banner for a player who joins a battle already running. It is skipped when
		/// the join data showed the boss already defeated.
		/// </summary>
		private IEnumerator BattleJoinStart()
		{
			yield return new WaitForSeconds(1f);
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_START, null);
			this.controller.ExecuteBattleEffect("battle_start");
			yield break;
		}

		/// <summary>
		/// Victory sequence. It hides the burst UI and the pause button, defeats enemies in slow
		/// motion, turns the surviving player actors toward the camera with win animations, sends
		/// any pending battle commands, then shows the result offline or requests it with 5504
		/// online.
		/// </summary>
		private IEnumerator BattleEnd()
		{
			GameObject gameObject = GameObject.Find("UIRoot/BurstName");
			if (gameObject != null)
			{
				gameObject.SetActive(false);
			}
			GameObject gameObject2 = GameObject.Find("UIRoot/HeaderArea/PauseButton");
			if (gameObject2 != null)
			{
				gameObject2.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
			// At a time scale of 0.4, the 1.5 second wait below takes about 3.75 real seconds.
			Time.timeScale = 0.4f;
			int num = 0;
			while (this.model.partyManager.enemyParty.Count > num)
			{
				Actor actor = this.model.partyManager.enemyParty[num];
				if (actor != null)
				{
					CharacterBaseModel enemyModel = actor.model as CharacterBaseModel;
					if (actor.controller.IsEnable() && enemyModel != null)
					{
						enemyModel.SetAnimationIdle();
						if (enemyModel.IsBoss())
						{
							// The boss HP bar is pushed to 0 before the defeat phase starts.
							enemyModel.notify.Notify<CharacterBaseModel.IChangeParamListener>(delegate(CharacterBaseModel.IChangeParamListener _listener)
							{
								_listener.NotifyChangeHp(enemyModel.info.hp, 0, 0, true);
							});
						}
						enemyModel.ChangePhaseDefeat(actor.ActorId);
					}
				}
				num++;
			}
			yield return new WaitForSeconds(1.5f);
			Time.timeScale = 1f;
			Vector3 pos = default(Vector3);
			// The sentinel x of -10000 lets any enabled local actor win the comparison.
			// centerIndex keeps the index of the actor with the largest x.
			pos.x = -10000f;
			int centerIndex = 0;
			ConnectBattlePlayer player = this.model.GetPlayerWithID(GameManager.GetPlayer().playerId);
			if (player != null)
			{
				for (int i = 0; i < player.ActorCount; i++)
				{
					CharacterBaseController charaController = player.Actors[i].controller as CharacterBaseController;
					if (!(charaController == null))
					{
						if (charaController.IsEnable())
						{
							Vector3 position = charaController.Position;
							if (position.x > pos.x)
							{
								pos = charaController.Position;
								centerIndex = i;
							}
						}
					}
				}
			}
			// The win camera position comes from the camera controller. A zero vector falls back
			// to 2 units right of the chosen actor, and the height is then fixed at 1.
			Vector3 cameraPos = this.controller.cameraController.BattleWinCameraEvent(pos);
			if (cameraPos.magnitude == 0f)
			{
				cameraPos = pos + new Vector3(2f, 0f, 0f);
			}
			cameraPos.y = 1f;
			// Other players' surviving actors celebrate and lose all ailments and effect params.
			for (int i = 0; i < this.model.OtherPlayers.Length; i++)
			{
				ConnectBattlePlayer otherPlayer = this.model.OtherPlayers[i];
				if (otherPlayer != null)
				{
					for (int j = 0; j < otherPlayer.ActorCount; j++)
					{
						Actor actor = otherPlayer.Actors[j];
						if (actor != null)
						{
							CharacterBaseController actorController = actor.controller as CharacterBaseController;
							if (actorController != null)
							{
								if (actorController.IsEnable())
								{
									actorController.model.SetAnimation(CharacterConst.CharacterState.WIN);
									actorController.model.RemoveAllAilment(true);
									actorController.model.RemoveAllEffectParam(true);
								}
							}
						}
					}
				}
			}
			int num2 = 0;
			// The win voice plays for the playerParty entry whose index equals centerIndex, and
			// every enabled actor looks toward the camera.
			while (this.model.partyManager.playerParty.Count > num2)
			{
				Actor actor = this.model.partyManager.playerParty[num2];
				if (actor != null)
				{
					CharacterBaseController charaController = actor.controller as CharacterBaseController;
					if (charaController != null)
					{
						if (charaController.IsEnable())
						{
							if (charaController.model != null)
							{
								charaController.model.RemoveAllAilment(true);
								charaController.model.RemoveAllEffectParam(true);
								charaController.model.SetAnimation(CharacterConst.CharacterState.WIN);
								if (num2 == centerIndex)
								{
									SoundPlayer.Instance.PlayCharacterVoice(charaController.model.info.characterId, CharacterConst.VoiceType.WIN, false, null);
								}
							}
							if (charaController.view != null)
							{
								charaController.view.NotifyLookAt(cameraPos);
							}
						}
					}
				}
				num2++;
			}
			// ConvertToPacket may return null, and then no 5012 packet is sent.
			Dictionary<string, object> dictionary = Singleton<BattleLogicManager>.Instance.ConvertToPacket(this.roomId);
			if (dictionary != null)
			{
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5012, dictionary, 30));
			}
			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.QUEST_CLEAR);
			yield return new WaitForSeconds(1.5f);
			this.controller.SetResultSaverInformation(this.serverId, this.roomId, this.roomCreatedTime);
			LoadingManager.Instance.ShowLoading(1f);
			this.controller.HideOptionView();
			// Offline results are shown locally with offlineRewards. Online, the 5504 request is
			// answered in ReceiveBattleResult, which shows the result with the server's rewards.
			if (this.model.IsOffline)
			{
				LoadingManager.Instance.HideLoading();
				this.controller.ShowResultView(this.judge, this.offlineRewards);
			}
			else
			{
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5504, new Dictionary<string, object>
				{
					{
						"room_id",
						this.roomId
					},
					{
						"room_created_at",
						this.roomCreatedTime
					}
				}, 30));
			}
			yield break;
		}

		/// <summary>
		/// Waits until no popup is showing, which lets level-up or unlock popups opened in
		/// ReceiveLeaveRoom stay visible. It then loads the scene chosen by sceneChangeMethod, with
		/// HOME as the fallback.
		/// </summary>
		private IEnumerator PopupCloseToWait()
		{
			while (PopupManager.Instance.isShowing)
			{
				yield return null;
			}
			if (this.sceneChangeMethod == ConnectBattleMain.SceneChangeMethod.GUILD)
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.GUILD, null);
			}
			else if (this.sceneChangeMethod == ConnectBattleMain.SceneChangeMethod.OTHER_GUILD)
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.OTHER_GUILD, new Dictionary<string, object>
				{
					{
						"guildId",
						this.guildId
					}
				});
			}
			else if (this.sceneChangeMethod == ConnectBattleMain.SceneChangeMethod.INVITED_GUILD)
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.OTHER_GUILD, new Dictionary<string, object>
				{
					{
						"inviteGuildId",
						this.guildId
					}
				});
			}
			else
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
			}
			yield break;
		}

		/// <summary>
		/// Per-frame driver. It runs posted handler work, then advances the controller, with
		/// interval mode while the sequence is INTERVAL. The first non-NONE judge is handed to
		/// OfflineBattleResult, which moves the sequence to RESULT for WIN, FAILED and TIMEOUT, and
		/// that halts further Update work.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			if (this.IsError)
			{
				return;
			}
			// Covers INITIALIZE, RESULT and EXIT because of the enum order.
			if (this.battleSequenceId <= ConnectBattleMain.ConnectBattleSequence.EXIT)
			{
				return;
			}
			if (this.controller == null)
			{
				return;
			}
			this.RunHandler();
			bool flag = this.battleSequenceId == ConnectBattleMain.ConnectBattleSequence.INTERVAL;
			BattleConst.Judge judge = this.controller.Run(flag);
			if (judge != BattleConst.Judge.NONE)
			{
				this.OfflineBattleResult(judge);
			}
		}

		/// <summary>
		/// Applies notifications queued during Update's RunHandler in the same frame, after the
		/// controller has run. Unknown packet types are dequeued and dropped.
		/// </summary>
		private void LateUpdate()
		{
			if (this.IsError)
			{
				return;
			}
			if (this.battleSequenceId <= ConnectBattleMain.ConnectBattleSequence.EXIT)
			{
				return;
			}
			if (this.controller == null)
			{
				return;
			}
			if (this.notifyQueue == null)
			{
				return;
			}
			for (int i = 0; i < this.notifyQueue.Count; i++)
			{
				IMessage msg = this.notifyQueue.Dequeue();
				if (msg != null)
				{
					switch (msg.PacketType)
					{
					case 5016:
						this.JoinNotification(msg);
						break;
					case 5017:
						this.LeaveRoomNotification(msg);
						break;
					case 5018:
						this.ChangeMasterNotification(msg);
						break;
					case 5022:
						this.TransNotification(msg);
						break;
					case 5023:
						this.BreakNotification(msg);
						break;
					case 5043:
						this.BattleSyncNotification(msg);
						break;
					case 5046:
						this.EnemiesSyncNotification(msg);
						break;
					case 5047:
						this.EnemiesSyncHPNotification(msg);
						break;
					}
				}
			}
			// Players marked by AddLeavePlayer during the handlers above are destroyed at the end
			// of the frame.
			this.model.DestroyLeavePlayer();
		}

		/// <summary>
		/// Tears the scene down. EXIT is set first so any Update or LateUpdate still running skips
		/// its work, then coroutines stop, the sprite sheets from CreateEnemies are unloaded, the
		/// controller and model are disposed, and the battle server connection is closed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.EXIT;
			base.StopAllCoroutines();
			Singleton<ResourceManager>.Instance.Unload("Additional/Images/bufdebuf", false);
			Singleton<ResourceManager>.Instance.Unload("Additional/Images/Ultimate/icon_burst", false);
			if (this.controller != null)
			{
				this.controller.Dispose();
			}
			if (this.model != null)
			{
				this.model.Dispose();
			}
			I18n.Instance.Unload("connectbattle");
			ChatRoot.Instance.ChatWindow.CloseConnectChat();
			Network.Instance.ConnectBattleServer.Disconnect();
		}

		/// <summary>
		/// Handles the judge from controller.Run. WIN starts the BattleEnd sequence, FAILED and
		/// TIMEOUT show the result view at once with offlineRewards, and other judges are only
		/// stored. TIMEOUT also stops the timer.
		/// </summary>
		private void OfflineBattleResult(BattleConst.Judge _judge)
		{
			this.judge = _judge;
			if (this.judge == BattleConst.Judge.WIN)
			{
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.RESULT;
				base.StartCoroutine("BattleEnd");
			}
			else if (this.judge == BattleConst.Judge.FAILED || this.judge == BattleConst.Judge.TIMEOUT)
			{
				if (this.judge == BattleConst.Judge.TIMEOUT)
				{
					this.controller.EndTimer();
				}
				this.controller.HideOptionView();
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.RESULT;
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_LOSE, null);
				this.controller.SetResultSaverInformation(this.serverId, this.roomId, this.roomCreatedTime);
				this.controller.ShowResultView(this.judge, this.offlineRewards);
			}
		}

		/// <summary>
		/// Ids that are 0 or negative are ignored. During the interval the new master counts as
		/// ready, and if the new master is this client its button switches to "start".
		/// </summary>
		private void ChangeMasterNotification(IMessage _msg)
		{
			int num = _msg.MessageData["master_player_id"].ToInt();
			if (num <= 0)
			{
				return;
			}
			this.model.SetMasterClient(num);
			if (this.model.IntervalTime > 0)
			{
				this.model.SetBattleReady(num, true);
				if (num == GameManager.GetPlayer().playerId)
				{
					this.model.ChangeBattleStartButton(num, "start");
				}
			}
		}

		/// <summary>
		/// Runs only in BATTLE. A break_point of 0 or less breaks the boss once, with a log line
		/// and a queued BREAK ailment. A positive value after a break queues removal of the
		/// ailment. In every case the gauge is redrawn, so with a max of 1000, a value of 0 breaks
		/// and a later 1000 recovers.
		/// </summary>
		private void BreakNotification(IMessage _msg)
		{
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.BATTLE)
			{
				return;
			}
			if (this.model == null)
			{
				return;
			}
			if (_msg.MessageData.ContainsKey("break_point"))
			{
				int num = _msg.MessageData["break_point"].ToInt();
				if (num <= 0)
				{
					if (!this.model.IsBreaked)
					{
						this.model.IsBreaked = true;
						SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_BREAK, null);
						if (_msg.MessageData.ContainsKey("breaker_player_id"))
						{
							int playerId = _msg.MessageData["breaker_player_id"].ToInt();
							ConnectBattlePlayer player = this.model.GetPlayerWithID(playerId);
							if (player != null)
							{
								// The log line needs the breaker to be a known player and actor_id
								// to name a character model. The BREAK command is queued either
								// way.
								Actor actor = this.model.FindActor(_msg.MessageData["actor_id"].ToString());
								if (actor != null)
								{
									CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
									if (charaModel != null)
									{
										this.model.LogMessage(player.Name, string.Format(I18n.Instance.t("log_message_break", "connectbattle"), player.Name, charaModel.info.characterName), StyledText.COLORS.BREAK_LOG);
									}
								}
							}
						}
						Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(_msg.MessageData["actor_id"].ToString(), "AddAilment", new List<object>
						{
							SkillConst.StatusAliment.BREAK,
							999,
							120,
							BattleConst.AttackType.PHYSICAL,
							BattleConst.Element.NONE,
							BattleConst.EffectParamsType.TEMPORARY
						}));
					}
				}
				else if (this.model.IsBreaked)
				{
					this.model.IsBreaked = false;
					Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(_msg.MessageData["actor_id"].ToString(), "RemoveAilment", new List<object>
					{
						SkillConst.StatusAliment.BREAK
					}));
				}
				this.model.UpdateBreakGuage(this.model.MaxBreakPoint, num, true);
			}
		}

		/// <summary>
		/// Ignored outside INTERVAL and BATTLE. A join marked from_sync answers an outstanding 5045
		/// request, so IsNeedSync is cleared and later snapshots can trigger new requests.
		/// </summary>
		private void JoinNotification(IMessage _msg)
		{
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.INTERVAL && this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.BATTLE)
			{
				return;
			}
			if (_msg.MessageData.ContainsKey("from_sync"))
			{
				// The value is converted through its string form, so it must read "True" or
				// "False" in any letter case.
				bool a = Convert.ToBoolean(_msg.MessageData["from_sync"].ToString());
				if (a)
				{
					this.IsNeedSync = false;
				}
			}
			base.StartCoroutine(this.CreateJoinPlayer(_msg));
		}

		/// <summary>
		/// For this client, party_state 8 shows a warning and goes home, and party_state 3 is
		/// handled as a defeat: actors are defeated, the judge becomes FAILED, and the result is
		/// requested with 5504. For another player, the state picks a defeat or left log line, and
		/// the player is marked to leave and loses the info panel.
		/// </summary>
		private void LeaveRoomNotification(IMessage _msg)
		{
			int num = _msg.MessageData["player_id"].ToInt();
			if (num <= 0)
			{
				return;
			}
			int num2 = _msg.MessageData["party_state"].ToInt();
			if (num == GameManager.GetPlayer().playerId)
			{
				if (num2 == 8)
				{
					MessageBox.Show(I18n.Instance.t("connection_state_unstable", "connectbattle"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
					}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				}
				else if (num2 == 3)
				{
					// A defeat notice during RESULT or EXIT is ignored, so an ending already under
					// way is not started twice.
					if (this.battleSequenceId == ConnectBattleMain.ConnectBattleSequence.RESULT || this.battleSequenceId == ConnectBattleMain.ConnectBattleSequence.EXIT)
					{
						return;
					}
					LoadingManager.Instance.ShowLoading(1f);
					this.controller.HideOptionView();
					ConnectBattlePlayer player = this.model.Player;
					if (player != null)
					{
						for (int i = 0; i < player.ActorCount; i++)
						{
							Actor actor = player.Actors[i];
							if (actor != null)
							{
								CharacterBaseController charaController = actor.controller as CharacterBaseController;
								if (charaController != null)
								{
									if (charaController.IsEnable())
									{
										actor.controller.ExecuteCommand("ChangePhaseDefeat", new List<object>
										{
											actor.ActorId
										});
									}
								}
							}
						}
					}
					this.judge = BattleConst.Judge.FAILED;
					this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.RESULT;
					SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_LOSE, null);
					this.controller.SetResultSaverInformation(this.serverId, this.roomId, this.roomCreatedTime);
					Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5504, new Dictionary<string, object>
					{
						{
							"room_id",
							this.roomId
						},
						{
							"room_created_at",
							this.roomCreatedTime
						}
					}, 30));
				}
			}
			else
			{
				ConnectBattlePlayer player = this.model.GetPlayerWithID(num);
				if (player != null)
				{
					if (num2 == 3)
					{
						this.model.LogMessage(player.Name, string.Format(I18n.Instance.t("log_message_defeat", "connectbattle"), player.Name), StyledText.COLORS.STYLE_E);
					}
					else
					{
						this.model.LogMessage(player.Name, string.Format(I18n.Instance.t("log_message_left", "connectbattle"), player.Name), StyledText.COLORS.STYLE_E);
					}
				}
				this.model.AddLeavePlayer(num);
				this.model.RemovePlayerInfo(num);
			}
		}

		/// <summary>
		/// Ignored outside BATTLE. It pauses the model, builds the next wave's characters, updates
		/// a boss that stays in place, and hands the rest to TransEnemies, which unpauses. A
		/// missing enemy list ends in an error box and a return home.
		/// </summary>
		private void TransNotification(IMessage _msg)
		{
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.BATTLE)
			{
				return;
			}
			if (_msg.MessageData.ContainsKey("boss_step"))
			{
				this.battleStep = _msg.MessageData["boss_step"].ToInt();
			}
			bool flag = false;
			if (_msg.MessageData.ContainsKey("is_final"))
			{
				flag = Convert.ToBoolean(_msg.MessageData["is_final"]);
			}
			this.model.Paused = true;
			List<Character> list = new List<Character>();
			List<object> list2 = _msg.MessageData["enemies"] as List<object>;
			if (list2 == null)
			{
				MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return;
			}
			// Stays true unless a boss in the list matches a live actor with the same character id
			// and star. That boss is refreshed in place and left out of the spawn list, and
			// TransEnemies then keeps the old boss.
			bool flag2 = true;
			for (int i = 0; i < list2.Count; i++)
			{
				Character character = Character.Create(list2[i] as Dictionary<string, object>);
				if (character.IsBoss)
				{
					Actor actor = this.model.FindActor(character.connectParameters.actorId);
					if (actor != null)
					{
						CharacterBaseModel characterBaseModel = actor.model as CharacterBaseModel;
						if (character.characterId == characterBaseModel.info.characterId && character.star == characterBaseModel.info.star)
						{
							characterBaseModel.info.UpdateByServerParameters(list2[i] as Dictionary<string, object>);
							characterBaseModel.UpdateEffectParams();
							characterBaseModel.UpdateAilments();
							characterBaseModel.UpdateCharacterHP();
							flag2 = false;
							continue;
						}
					}
				}
				list.Add(character);
			}
			base.StartCoroutine(this.TransEnemies(flag, list, flag2));
		}

		/// <summary>
		/// While IsNeedSync is set, a resync request (5045 or 5046) is outstanding, and further
		/// sync snapshots are ignored so they cannot trigger duplicate requests. JoinNotification
		/// clears the flag when a join arrives with from_sync set, and EnemiesSyncNotification
		/// when the enemy list arrives.
		/// </summary>
		private void BattleSyncNotification(IMessage _msg)
		{
			if (this.IsNeedSync)
			{
				return;
			}
			// Snapshots are applied only in INTERVAL and BATTLE.
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.INTERVAL && this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.BATTLE)
			{
				return;
			}
			BattleConst.RoomState roomState = BattleConst.RoomState.NONE;
			BattleConst.RoomState roomState2 = BattleConst.RoomState.NONE;
			if (_msg.MessageData.ContainsKey("cur_room_state"))
			{
				roomState = (BattleConst.RoomState)_msg.MessageData["cur_room_state"].ToInt();
			}
			if (_msg.MessageData.ContainsKey("pre_room_state"))
			{
				roomState2 = (BattleConst.RoomState)_msg.MessageData["pre_room_state"].ToInt();
			}
			// Room states up to ON_READY are ignored, which relies on the enum order of
			// BattleConst.RoomState.
			if (roomState <= BattleConst.RoomState.ON_READY)
			{
				return;
			}
			switch (roomState)
			{
			// A finished room moves this client to RESULT, and the previous state picks the
			// outcome: a win runs BattleEnd, and a defeat or timeout defeats the local actors
			// (defeat only) and requests the result with 5504. Any other previous state only sets
			// RESULT.
			case BattleConst.RoomState.ON_FINISH:
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.RESULT;
				switch (roomState2)
				{
				case BattleConst.RoomState.ON_FINISH_WIN:
					this.judge = BattleConst.Judge.WIN;
					base.StartCoroutine("BattleEnd");
					break;
				case BattleConst.RoomState.ON_FINISH_DEFEAT:
				case BattleConst.RoomState.ON_FINISH_TIMEOUT:
					this.judge = BattleConst.Judge.FAILED;
					if (roomState2 == BattleConst.RoomState.ON_FINISH_TIMEOUT)
					{
						this.judge = BattleConst.Judge.TIMEOUT;
						this.controller.EndTimer();
					}
					LoadingManager.Instance.ShowLoading(1f);
					this.controller.HideOptionView();
					if (roomState2 == BattleConst.RoomState.ON_FINISH_DEFEAT)
					{
						ConnectBattlePlayer player = this.model.Player;
						if (player != null)
						{
							for (int i = 0; i < player.ActorCount; i++)
							{
								Actor actor = player.Actors[i];
								if (actor != null)
								{
									CharacterBaseController charaController = actor.controller as CharacterBaseController;
									if (charaController != null)
									{
										if (charaController.IsEnable())
										{
											actor.controller.ExecuteCommand("ChangePhaseDefeat", new List<object>
											{
												actor.ActorId
											});
										}
									}
								}
							}
						}
					}
					this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.RESULT;
					SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_LOSE, null);
					this.controller.SetResultSaverInformation(this.serverId, this.roomId, this.roomCreatedTime);
					Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5504, new Dictionary<string, object>
					{
						{
							"room_id",
							this.roomId
						},
						{
							"room_created_at",
							this.roomCreatedTime
						}
					}, 30));
					break;
				}
				break;
			// A running room refreshes both timers and restarts the timer, checks player positions
			// against the local list, and asks for an enemy resync when the server's boss step is
			// ahead.
			case BattleConst.RoomState.ON_BATTLE:
				if (_msg.MessageData.ContainsKey("interval_time"))
				{
					this.model.IntervalTime = _msg.MessageData["interval_time"].ToInt();
				}
				if (_msg.MessageData.ContainsKey("battle_time"))
				{
					this.model.BattleTime = _msg.MessageData["battle_time"].ToInt();
				}
				this.controller.StartTimer();
				if (_msg.MessageData.ContainsKey("players"))
				{
					List<object> list = _msg.MessageData["players"] as List<object>;
					if (list != null)
					{
						// The first map is position to player id from the server and the second
						// the same from the model. Add throws if two players share a position.
						Dictionary<int, int> dictionary = new Dictionary<int, int>();
						Dictionary<int, int> dictionary2 = new Dictionary<int, int>();
						for (int i = 0; i < list.Count; i++)
						{
							Dictionary<string, object> dictionary3 = list[i] as Dictionary<string, object>;
							dictionary.Add(dictionary3["position"].ToInt(), dictionary3["player_id"].ToInt());
							// During the interval, ready flags from the snapshot are applied only
							// to players who are neither this client nor the master.
							if (this.battleSequenceId == ConnectBattleMain.ConnectBattleSequence.INTERVAL && dictionary3.ContainsKey("is_ready"))
							{
								int num = dictionary3["player_id"].ToInt();
								if (num != GameManager.GetPlayer().playerId && num != this.model.MasterClient.PlayerId)
								{
									bool flag = Convert.ToBoolean(dictionary3["is_ready"]);
									string buttonUpText = "ready";
									if (!flag)
									{
										buttonUpText = "wait";
									}
									this.model.SetBattleReady(num, flag);
									this.model.ChangeBattleStartButton(num, buttonUpText);
								}
							}
						}
						for (int i = 0; i < this.model.PlayerCount; i++)
						{
							dictionary2.Add(this.model.Players[i].Placement, this.model.Players[i].PlayerId);
						}
						// Positions 0 to 3 are compared. A local player missing on the server is
						// removed, unless it is this client. A server player missing locally
						// triggers a 5045 request for that position, and a different id at the
						// same position removes the local one and requests the server's.
						for (int i = 0; i < 4; i++)
						{
							bool flag2 = dictionary.ContainsKey(i);
							bool flag3 = dictionary2.ContainsKey(i);
							if (!flag2 && flag3)
							{
								if (dictionary2[i] != GameManager.GetPlayer().playerId)
								{
									this.model.AddLeavePlayer(dictionary2[i]);
									this.model.RemovePlayerInfo(dictionary2[i]);
								}
							}
							else if (flag2 && !flag3)
							{
								this.IsNeedSync = true;
								Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5045, new Dictionary<string, object>
								{
									{
										"room_id",
										this.roomId
									},
									{
										"position",
										i
									}
								}, 30));
							}
							else if (flag2 && flag3 && dictionary[i] != dictionary2[i])
							{
								this.model.AddLeavePlayer(dictionary2[i]);
								this.model.RemovePlayerInfo(dictionary2[i]);
								this.IsNeedSync = true;
								Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5045, new Dictionary<string, object>
								{
									{
										"room_id",
										this.roomId
									},
									{
										"position",
										i
									}
								}, 30));
							}
						}
					}
				}
				// For example, a local battleStep of 1 against a boss_step of 2 sends 5046, and
				// its reply arrives as a 5046 notification for EnemiesSyncNotification.
				if (_msg.MessageData.ContainsKey("boss_step"))
				{
					int num2 = _msg.MessageData["boss_step"].ToInt();
					if (this.battleStep < num2)
					{
						this.IsNeedSync = true;
						Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5046, new Dictionary<string, object>
						{
							{
								"room_id",
								this.roomId
							}
						}, 30));
					}
				}
				break;
			}
		}

		/// <summary>
		/// Reconciles local enemies with the server's list: matching actors are updated in place,
		/// mismatched or unknown ones are created through CreateSyncEnemies, and local enemies
		/// absent from the list are removed. Returns true when any boss in the list has HP of 0 or
		/// less, and ReceiveJoinBattleStart uses that to skip the start banner.
		/// </summary>
		private bool EnemiesSyncNotification(IMessage _msg)
		{
			this.IsNeedSync = false;
			if (_msg.MessageData.ContainsKey("boss_step"))
			{
				this.battleStep = _msg.MessageData["boss_step"].ToInt();
			}
			bool result = false;
			List<object> list = _msg.MessageData["enemies"] as List<object>;
			if (list == null)
			{
				return false;
			}
			List<Character> list2 = new List<Character>();
			List<string> list3 = new List<string>();
			for (int i = 0; i < list.Count; i++)
			{
				ConnectBattleParameters connectBattleParameters = new ConnectBattleParameters();
				Dictionary<string, object> dictionary = list[i] as Dictionary<string, object>;
				if (!(dictionary == null))
				{
					connectBattleParameters.UpdateParameters(dictionary["connect_parameters"] as Dictionary<string, object>);
					list3.Add(connectBattleParameters.actorId);
					Actor actor = this.model.FindActor(connectBattleParameters.actorId);
					if (actor == null)
					{
						Character character = Character.Create(list[i] as Dictionary<string, object>);
						if (character.IsBoss && connectBattleParameters.hp <= 0)
						{
							result = true;
						}
						list2.Add(character);
					}
					else
					{
						Character character2 = Character.Create(list[i] as Dictionary<string, object>);
						CharacterBaseModel characterBaseModel = actor.model as CharacterBaseModel;
						// An actor matches when character id and star agree. It then takes all
						// server parameters, and if the HP update reports a change to 0 or less
						// its view is marked as having finished its defeat.
						if (character2.characterId == characterBaseModel.info.characterId && character2.star == characterBaseModel.info.star)
						{
							characterBaseModel.info.UpdateByServerParameters(dictionary);
							characterBaseModel.UpdateEffectParams();
							characterBaseModel.UpdateAilments();
							characterBaseModel.UpdateCharacterSkillPoint();
							if (characterBaseModel.UpdateCharacterHP() && characterBaseModel.currentHp <= 0)
							{
								CharacterBaseView characterBaseView = actor.view as CharacterBaseView;
								if (characterBaseView != null)
								{
									characterBaseView.isDefeatEnd = true;
								}
								if (characterBaseModel.IsBoss())
								{
									result = true;
								}
							}
						}
						else
						{
							// A mismatched actor is removed from the party, its formation and the
							// scene, and the server's character is queued to be spawned instead.
							if (character2.IsBoss && connectBattleParameters.hp <= 0)
							{
								result = true;
							}
							list2.Add(character2);
							this.model.partyManager.enemyParty.Remove(actor);
							this.model.RemoveEnemyFormations(actor);
							this.model.ForceRemoveActor(actor);
						}
					}
				}
			}
			// Walks backwards so RemoveAt does not shift entries that are still to be checked.
			for (int i = this.model.partyManager.enemyParty.Count - 1; i >= 0; i--)
			{
				Actor actor2 = this.model.partyManager.enemyParty[i];
				if (!list3.Contains(actor2.ActorId))
				{
					this.model.partyManager.enemyParty.RemoveAt(i);
					this.model.ForceRemoveActor(actor2);
					this.model.RemoveEnemyFormations(actor2);
				}
			}
			if (list2.Count > 0)
			{
				base.StartCoroutine(this.CreateSyncEnemies(list2));
			}
			if (result)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies an actor id to HP map to enemies that are still enabled. The HP bar is redrawn
		/// with current HP as both old and new value, and an enemy at 0 or less starts its defeat.
		/// Unknown ids are skipped.
		/// </summary>
		private void EnemiesSyncHPNotification(IMessage _msg)
		{
			Dictionary<string, object> dictionary = _msg.MessageData["enemies"] as Dictionary<string, object>;
			if (dictionary == null)
			{
				return;
			}
			foreach (KeyValuePair<string, object> current in dictionary)
			{
				string key = current.Key.ToString();
				Actor actor = this.model.FindActor(key);
				if (actor != null)
				{
					CharacterBaseController enemyController = actor.controller as CharacterBaseController;
					if (enemyController.IsEnable())
					{
						enemyController.model.currentHp = current.Value.ToInt();
						enemyController.model.notify.Notify<CharacterBaseModel.IChangeParamListener>(delegate(CharacterBaseModel.IChangeParamListener _listener)
						{
							_listener.NotifyChangeHp(enemyController.model.info.hp, enemyController.model.currentHp, enemyController.model.currentHp, true);
						});
						if (enemyController.model.currentHp <= 0)
						{
							enemyController.model.notify.Notify<CharacterBaseModel.IChangeParamListener>(delegate(CharacterBaseModel.IChangeParamListener _listener)
							{
								_listener.NotifyInitDefeat();
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the player list for an offline battle from the 5002 reply and then starts
		/// CreateOfflineGameObject. Players without an actor list are skipped. Every player except
		/// this client gets the last constructor argument true and keeps its ultimate_point from
		/// the reply.
		/// </summary>
		private void OfflineModeInitialization(IMessage _msg)
		{
			this.model.IsOffline = true;
			Dictionary<string, object> dictionary = _msg.MessageData["players"] as Dictionary<string, object>;
			if (dictionary == null)
			{
				MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return;
			}
			foreach (KeyValuePair<string, object> current in dictionary)
			{
				int num = current.Key.ToInt();
				Dictionary<string, object> dictionary2 = current.Value as Dictionary<string, object>;
				if (dictionary2 != null)
				{
					List<object> list = dictionary2["actors"] as List<object>;
					if (list == null)
					{
						continue;
					}
					bool flag = num == GameManager.GetPlayer().playerId;
					ConnectBattlePlayer connectBattlePlayer = new ConnectBattlePlayer(flag, num, dictionary2["name"].ToString(), dictionary2["level"].ToInt(), dictionary2["position"].ToInt(), dictionary2["icon_id"].ToInt(), dictionary2["frame_id"].ToInt(), Convert.ToBoolean(dictionary2["is_ready_ok"].ToString()), !flag);
					if (!flag)
					{
						connectBattlePlayer.UltimatePoint = dictionary2["ultimate_point"].ToInt();
					}
					this.model.AddNewPlayer(num, connectBattlePlayer);
					for (int i = 0; i < list.Count; i++)
					{
						Character character = Character.Create(list[i] as Dictionary<string, object>);
						connectBattlePlayer.AddNewCharacter(character);
					}
				}
			}
			base.StartCoroutine("CreateOfflineGameObject", _msg);
		}

		/// <summary>
		/// Reply to the battle information request sent in Initialize. On success, stage, enemies
		/// and boss HP steps go into Room. An is_offline flag then builds an offline battle, a
		/// missing room_id asks the game server for a battle server with 5001, and an existing room
		/// goes straight to ConnectionVerification. During a tutorial a failure returns
		/// POPUP_FAILURE_JUMP_START instead of showing the error box.
		/// </summary>
		[PacketDispatch(5002)]
		public PacketResult ReceiveConnectBattleInformation(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				if (Tutorials.Tutorial.isAvailable)
				{
					this.IsError = true;
					return PacketResult.POPUP_FAILURE_JUMP_START;
				}
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			else
			{
				List<Character> list = new List<Character>();
				List<object> list2 = _msg.MessageData["enemies"] as List<object>;
				if (list2 == null)
				{
					MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
					}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					this.IsError = true;
					return PacketResult.SUCCESS;
				}
				for (int i = 0; i < list2.Count; i++)
				{
					Character item = Character.Create(list2[i] as Dictionary<string, object>);
					list.Add(item);
				}
				List<int> list3 = new List<int>();
				List<object> list4 = _msg.MessageData["boss_step_hp"] as List<object>;
				if (list4 == null)
				{
					MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
					{
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
					}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					this.IsError = true;
					return PacketResult.SUCCESS;
				}
				for (int i = 0; i < list4.Count; i++)
				{
					list3.Add(list4[i].ToInt());
				}
				this.Room["stage_id"] = _msg.MessageData["stage_id"].ToInt();
				this.Room["enemies"] = list;
				this.Room["trans_hp"] = list3;
				if (_msg.MessageData.ContainsKey("is_offline"))
				{
					this.OfflineModeInitialization(_msg);
				}
				else if (!this.Room.ContainsKey("room_id") || this.Room["room_id"].ToInt() <= 0)
				{
					Network.Instance.GameServer.Send2(PacketMessage.Create(5001, null, 30));
				}
				else
				{
					base.StartCoroutine("ConnectionVerification");
				}
				return PacketResult.SUCCESS;
			}
		}

		/// <summary>
		/// Stores the battle server address and port from the reply when present, then connects.
		/// State code 19 selects the maintenance text instead of the connection error.
		/// </summary>
		[PacketDispatch(5001)]
		public PacketResult ReceiveConnectBattleDistributeServer(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				string text = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 19)
				{
					text = I18n.Instance.t("system_maintenace", "error");
				}
				MessageBox.Show(text, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			if (_msg.MessageData.ContainsKey("server_addr"))
			{
				Network.Instance.ConnectBattleServer.serverAddr = _msg.MessageData["server_addr"].ToString();
			}
			if (_msg.MessageData.ContainsKey("server_port"))
			{
				Network.Instance.ConnectBattleServer.serverPort = _msg.MessageData["server_port"].ToInt();
			}
			base.StartCoroutine("ConnectionVerification");
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Room created: the room id, creation time and server id are stored, and optional stamina
		/// goes into Room. The local player is added at placement 0 as master with the returned
		/// actors, then CreateGameObjects runs. State codes 202 and 5012 select the stamina and
		/// level texts on failure.
		/// </summary>
		[PacketDispatch(5006)]
		public PacketResult ReceiveCreateRoom(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				string text = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 202)
				{
					text = I18n.Instance.t("error_stamina_not_enough", "error");
				}
				else if (_msg.StateCode == 5012)
				{
					text = I18n.Instance.t("error_level_not_enough", "error");
				}
				MessageBox.Show(text, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			if (!_msg.MessageData.ContainsKey("room_id") || !_msg.MessageData.ContainsKey("actors"))
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			this.Room["room_id"] = _msg.MessageData["room_id"].ToInt();
			this.roomCreatedTime = _msg.MessageData["room_created_at"].ToString();
			this.serverId = _msg.MessageData["server_id"].ToInt();
			if (_msg.MessageData.ContainsKey("require_stamina_fail"))
			{
				this.Room["stamina"] = _msg.MessageData["require_stamina_fail"].ToInt();
			}
			List<object> list = _msg.MessageData["actors"] as List<object>;
			if (list == null)
			{
				MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			ConnectBattlePlayer connectBattlePlayer = new ConnectBattlePlayer(true, GameManager.GetPlayer().playerId, GameManager.GetPlayer().name, GameManager.GetPlayer().level, 0, GameManager.GetPlayer().iconId, GameManager.GetPlayer().iconFrameId, true, false);
			this.model.AddNewPlayer(connectBattlePlayer.PlayerId, connectBattlePlayer);
			this.model.SetMasterClient(connectBattlePlayer.PlayerId);
			for (int i = 0; i < list.Count; i++)
			{
				Character character = Character.Create(list[i] as Dictionary<string, object>);
				connectBattlePlayer.AddNewCharacter(character);
			}
			base.StartCoroutine("CreateGameObjects");
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Room joined: every listed player with an actor list is added, and the local one is
		/// flagged by id. The creation time, server id and master are stored, then
		/// CreateGameObjects runs. The start button is set before SetMasterClient when this client
		/// is the master.
		/// </summary>
		[PacketDispatch(5008)]
		public PacketResult ReceiveJoinRoom(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				string text = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 5001)
				{
					text = I18n.Instance.t("battle_finished", "connectbattle");
				}
				else if (_msg.StateCode == 5009)
				{
					text = I18n.Instance.t("error_reached_capacity", "error");
				}
				MessageBox.Show(text, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			Dictionary<string, object> dictionary = _msg.MessageData["players"] as Dictionary<string, object>;
			if (dictionary == null)
			{
				MessageBox.Show(I18n.Instance.t("error_battle_data", "error"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			foreach (KeyValuePair<string, object> current in dictionary)
			{
				int num = current.Key.ToInt();
				Dictionary<string, object> dictionary2 = current.Value as Dictionary<string, object>;
				if (dictionary2 != null)
				{
					List<object> list = dictionary2["actors"] as List<object>;
					if (list == null)
					{
						continue;
					}
					bool flag = num == GameManager.GetPlayer().playerId;
					ConnectBattlePlayer connectBattlePlayer = new ConnectBattlePlayer(flag, num, dictionary2["name"].ToString(), dictionary2["level"].ToInt(), dictionary2["position"].ToInt(), dictionary2["icon_id"].ToInt(), dictionary2["frame_id"].ToInt(), Convert.ToBoolean(dictionary2["is_ready_ok"].ToString()), false);
					this.model.AddNewPlayer(num, connectBattlePlayer);
					for (int i = 0; i < list.Count; i++)
					{
						Character character = Character.Create(list[i] as Dictionary<string, object>);
						connectBattlePlayer.AddNewCharacter(character);
					}
				}
			}
			this.roomCreatedTime = _msg.MessageData["room_created_at"].ToString();
			this.serverId = _msg.MessageData["server_id"].ToInt();
			int num2 = _msg.MessageData["master_player_id"].ToInt();
			if (GameManager.GetPlayer().playerId == num2)
			{
				this.model.ChangeBattleStartButton(num2, "start");
			}
			this.model.SetMasterClient(num2);
			base.StartCoroutine("CreateGameObjects");
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// The server accepted the loaded state after a room was created. State 5008 is ignored
		/// without an error box. On success this client is ready, the timers and full break gauge
		/// are set, and the sequence becomes INTERVAL when interval time remains, otherwise BATTLE
		/// with passive skills. A battle time of 0 or less means the room already ended.
		/// </summary>
		[PacketDispatch(5007)]
		public PacketResult ReceiveBattleStart(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				if (_msg.StateCode == 5008)
				{
					return PacketResult.SUCCESS;
				}
				string text = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 5001)
				{
					text = I18n.Instance.t("battle_finished", "connectbattle");
				}
				MessageBox.Show(text, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			this.model.SetBattleReady(GameManager.GetPlayer().playerId, true);
			this.model.ChangeBattleStartButton(GameManager.GetPlayer().playerId, "start");
			Actor boss = this.model.GetBossActor();
			if (boss != null)
			{
				CharacterBaseView characterBaseView = boss.view as CharacterBaseView;
				if (characterBaseView != null)
				{
					GameObject ailmentIcons = characterBaseView.GetAilmentIcons();
					if (ailmentIcons != null)
					{
						this.controller.MoveBossAilmentIcons(ailmentIcons);
					}
				}
			}
			if (_msg.MessageData.ContainsKey("time_interval"))
			{
				this.model.IntervalTime = _msg.MessageData["time_interval"].ToInt();
			}
			if (_msg.MessageData.ContainsKey("time_battle"))
			{
				this.model.BattleTime = _msg.MessageData["time_battle"].ToInt();
			}
			if (_msg.MessageData.ContainsKey("max_break_point"))
			{
				this.model.MaxBreakPoint = _msg.MessageData["max_break_point"].ToInt();
				this.model.UpdateBreakGuage(this.model.MaxBreakPoint, this.model.MaxBreakPoint, false);
			}
			if (this.model.BattleTime <= 0)
			{
				MessageBox.Show(I18n.Instance.t("battle_finished", "connectbattle"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			this.controller.StartTimer();
			if (this.model.IntervalTime > 0)
			{
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.INTERVAL;
			}
			else
			{
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.BATTLE;
				this.model.Player.ChangeState(BattleConst.ConnectBattlePlayerState.ON_BATTLE);
				this.controller.CreatePassiveSkills(true);
			}
			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.CONNECT_BATTLE_01);
			LoadingManager.Instance.FadeIn(1f, false);
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Handles both the join and the rejoin reply. Besides timers and gauges, the players map
		/// is applied: key 0 holds enemies and is routed through EnemiesSyncNotification, and other
		/// keys refresh matching player actors in place. The sequence and ready flags then follow
		/// the remaining interval time.
		/// </summary>
		[PacketDispatch(5010)]
		[PacketDispatch(5009)]
		public PacketResult ReceiveJoinBattleStart(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				string text = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == 5001)
				{
					text = I18n.Instance.t("battle_finished", "connectbattle");
				}
				else if (_msg.StateCode == 5009)
				{
					text = I18n.Instance.t("error_reached_capacity", "error");
				}
				MessageBox.Show(text, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			if (_msg.MessageData.ContainsKey("time_interval"))
			{
				this.model.IntervalTime = _msg.MessageData["time_interval"].ToInt();
			}
			if (_msg.MessageData.ContainsKey("time_battle"))
			{
				this.model.BattleTime = _msg.MessageData["time_battle"].ToInt();
			}
			if (_msg.MessageData.ContainsKey("ultimate_point"))
			{
				this.model.AddUltimatePoint(_msg.MessageData["ultimate_point"].ToInt());
			}
			if (_msg.MessageData.ContainsKey("max_break_point"))
			{
				this.model.MaxBreakPoint = _msg.MessageData["max_break_point"].ToInt();
				this.model.UpdateBreakGuage(this.model.MaxBreakPoint, _msg.MessageData["break_point"].ToInt(), false);
			}
			if (_msg.MessageData.ContainsKey("boss_step"))
			{
				this.battleStep = _msg.MessageData["boss_step"].ToInt();
			}
			if (this.model.BattleTime <= 0)
			{
				MessageBox.Show(I18n.Instance.t("battle_finished", "connectbattle"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			List<int> list = new List<int>();
			bool flag = false;
			if (_msg.MessageData.ContainsKey("players"))
			{
				Dictionary<string, object> dictionary = _msg.MessageData["players"] as Dictionary<string, object>;
				if (dictionary != null)
				{
					foreach (KeyValuePair<string, object> current in dictionary)
					{
						int num = current.Key.ToInt();
						list.Add(num);
						Dictionary<string, object> dictionary2 = current.Value as Dictionary<string, object>;
						if (dictionary2 != null)
						{
							List<object> list2 = dictionary2["actors"] as List<object>;
							if (list2 == null)
							{
								continue;
							}
							// Player id 0 carries the enemy list. It is wrapped in a 5046 message
							// with the current boss step so the regular sync code can apply it,
							// and that also clears IsNeedSync.
							if (num == 0)
							{
								flag = this.EnemiesSyncNotification(PacketMessage.Create(5046, new Dictionary<string, object>
								{
									{
										"boss_step",
										this.battleStep
									},
									{
										"enemies",
										list2
									}
								}, 30));
							}
							else
							{
								for (int i = 0; i < list2.Count; i++)
								{
									ConnectBattleParameters connectBattleParameters = new ConnectBattleParameters();
									Dictionary<string, object> dictionary3 = list2[i] as Dictionary<string, object>;
									if (dictionary3 == null)
									{
										continue;
									}
									connectBattleParameters.UpdateParameters(dictionary3["connect_parameters"] as Dictionary<string, object>);
									Actor actor = this.model.FindPlayerActor(connectBattleParameters.actorId);
									if (actor == null)
									{
										continue;
									}
									CharacterBaseModel characterBaseModel = actor.model as CharacterBaseModel;
									if (characterBaseModel == null)
									{
										continue;
									}
									characterBaseModel.info.UpdateByServerParameters(dictionary3);
									characterBaseModel.UpdateEffectParams();
									characterBaseModel.UpdateAilments();
									characterBaseModel.UpdateCharacterSkillPoint();
									characterBaseModel.UpdateCharacterHP();
								}
							}
						}
					}
				}
			}
			this.model.ChangeBattleStartButton(GameManager.GetPlayer().playerId, "wait");
			if (_msg.MessageData.ContainsKey("master_player_id"))
			{
				int num2 = _msg.MessageData["master_player_id"].ToInt();
				if (GameManager.GetPlayer().playerId == num2)
				{
					this.model.SetBattleReady(num2, true);
					this.model.ChangeBattleStartButton(num2, "start");
				}
				this.model.SetMasterClient(num2);
			}
			this.controller.StartTimer();
			// During the interval, other players count as ready only in LOADING_READY. In battle
			// everyone is ready, and the start banner plays unless the sync showed a dead boss.
			if (this.model.IntervalTime > 0)
			{
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.INTERVAL;
				for (int j = 0; j < this.model.PlayerCount; j++)
				{
					if (this.model.Players[j].PlayerId != GameManager.GetPlayer().playerId)
					{
						if (this.model.Players[j].State == BattleConst.ConnectBattlePlayerState.LOADING_READY)
						{
							this.model.SetBattleReady(this.model.Players[j].PlayerId, true);
						}
						else
						{
							this.model.SetBattleReady(this.model.Players[j].PlayerId, false);
						}
					}
				}
			}
			else
			{
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.BATTLE;
				for (int k = 0; k < this.model.PlayerCount; k++)
				{
					this.model.SetBattleReady(this.model.Players[k].PlayerId, true);
				}
				this.model.Player.ChangeState(BattleConst.ConnectBattlePlayerState.ON_BATTLE);
				this.controller.CreatePassiveSkills(true);
				if (!flag)
				{
					base.StartCoroutine("BattleJoinStart");
				}
			}
			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.CONNECT_BATTLE_01);
			LoadingManager.Instance.FadeIn(1f, false);
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Reply to a leave request. party_state defaults to 4 when absent, and only 4 closes the
		/// scene: coroutines stop, the sequence becomes EXIT, level-up and unlock popups are
		/// checked, and PopupCloseToWait loads the next scene once they close.
		/// </summary>
		[PacketDispatch(5013)]
		public PacketResult ReceiveLeaveRoom(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			if (!_msg.IsStateOK)
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			int num = 4;
			if (_msg.MessageData.ContainsKey("party_state"))
			{
				num = _msg.MessageData["party_state"].ToInt();
			}
			if (num == 4)
			{
				base.StopAllCoroutines();
				this.battleSequenceId = ConnectBattleMain.ConnectBattleSequence.EXIT;
				if (this.CheckAndShowPlayerLevelup())
				{
					this.CheckUnlockFeature();
				}
				base.StartCoroutine(this.PopupCloseToWait());
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Battle commands are accepted only in BATTLE, with player_id and commands present. The
		/// controller receives them through runQueue on the next Update, and the delegate checks
		/// the controller again at that point.
		/// </summary>
		[PacketDispatch(5012)]
		public PacketResult ReceiveBridgeCommands(IMessage _msg)
		{
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.BATTLE)
			{
				return PacketResult.SUCCESS;
			}
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}
			if (!_msg.MessageData.ContainsKey("player_id"))
			{
				return PacketResult.SUCCESS;
			}
			if (_msg.MessageData.ContainsKey("commands"))
			{
				this.PostHandler(delegate
				{
					if (this.controller != null)
					{
						this.controller.EnqueueCommands(_msg);
					}
				});
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Same queuing as ReceiveBridgeCommands but with no sequence check, so ultimate commands
		/// received in INTERVAL are also queued.
		/// </summary>
		[PacketDispatch(5011)]
		public PacketResult ReceiveUltimateburst(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}
			if (!_msg.MessageData.ContainsKey("player_id"))
			{
				return PacketResult.SUCCESS;
			}
			if (_msg.MessageData.ContainsKey("commands"))
			{
				this.PostHandler(delegate
				{
					if (this.controller != null)
					{
						this.controller.EnqueueCommands(_msg);
					}
				});
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// All these notification ids take the same route: runQueue in Update, then notifyQueue,
		/// then dispatch in LateUpdate by packet type. Failed messages are dropped here.
		/// </summary>
		[PacketDispatch(5046)]
		[PacketDispatch(5047)]
		[PacketDispatch(5018)]
		[PacketDispatch(5022)]
		[PacketDispatch(5043)]
		[PacketDispatch(5023)]
		[PacketDispatch(5016)]
		[PacketDispatch(5017)]
		public PacketResult ReceiveNotification(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}
			this.PostHandler(delegate
			{
				if (this.notifyQueue != null)
				{
					this.notifyQueue.Enqueue(_msg);
				}
			});
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// The interval ends for everyone. The timer restarts whatever the sequence is, but
		/// BattleStart runs only from INTERVAL, so the opening is not played twice.
		/// </summary>
		[PacketDispatch(5019)]
		public PacketResult ReceiveReadyTimeFinishNotification(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}
			this.model.IntervalTime = 0;
			this.controller.StartTimer();
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.INTERVAL)
			{
				return PacketResult.SUCCESS;
			}
			base.StartCoroutine("BattleStart");
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Updates one player's ready flag and button text ("ready" or "wait") during the interval.
		/// Outside INTERVAL the message is ignored.
		/// </summary>
		[PacketDispatch(5039)]
		public PacketResult ReceiveReadyNotification(IMessage _msg)
		{
			if (this.battleSequenceId != ConnectBattleMain.ConnectBattleSequence.INTERVAL)
			{
				return PacketResult.SUCCESS;
			}
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}
			int num = _msg.MessageData["player_id"].ToInt();
			string buttonUpText = "ready";
			bool flag = Convert.ToBoolean(_msg.MessageData["is_ok"]);
			if (!flag)
			{
				buttonUpText = "wait";
			}
			this.model.SetBattleReady(num, flag);
			this.model.ChangeBattleStartButton(num, buttonUpText);
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Emoticons are shown in every phase except INITIALIZE and EXIT, and messages without both
		/// id and msg are ignored.
		/// </summary>
		[PacketDispatch(5021)]
		public PacketResult ReceiveEmoticonNotification(IMessage _msg)
		{
			if (this.battleSequenceId == ConnectBattleMain.ConnectBattleSequence.INITIALIZE || this.battleSequenceId == ConnectBattleMain.ConnectBattleSequence.EXIT)
			{
				return PacketResult.SUCCESS;
			}
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}
			if (!_msg.MessageData.ContainsKey("id") || !_msg.MessageData.ContainsKey("msg"))
			{
				return PacketResult.SUCCESS;
			}
			this.model.ShowEmoticon(_msg.MessageData["id"].ToInt(), _msg.MessageData["msg"].ToString());
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Shows the result view with the server rewards, or null when the reply has none. A judge
		/// of NONE or RETIRE at this point is treated as a connection error.
		/// </summary>
		[PacketDispatch(5504)]
		public PacketResult ReceiveBattleResult(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			if (!_msg.IsStateOK)
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			if (this.judge == BattleConst.Judge.NONE || this.judge == BattleConst.Judge.RETIRE)
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				this.IsError = true;
				return PacketResult.SUCCESS;
			}
			Dictionary<string, object> rewards = null;
			if (_msg.MessageData.ContainsKey("rewards"))
			{
				rewards = (_msg.MessageData["rewards"] as Dictionary<string, object>);
			}
			this.controller.ShowResultView(this.judge, rewards);
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Toggles auto play on the shared model. The controller reads it from there.
		/// </summary>
		public void NotifyAutoBattle()
		{
			this.model.autoPlay = !this.model.autoPlay;
		}

		/// <summary>
		/// Offline battles leave straight to the quest map. Online, a 5013 request with party_state
		/// 4 is sent, and ReceiveLeaveRoom closes the scene on its reply.
		/// </summary>
		public void NotifyBackHome()
		{
			if (this.model.IsOffline)
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_MAP, null);
			}
			else
			{
				LoadingManager.Instance.ShowLoading(1f);
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5013, new Dictionary<string, object>
				{
					{
						"room_id",
						this.roomId
					},
					{
						"player_id",
						GameManager.GetPlayer().playerId
					},
					{
						"party_state",
						4
					}
				}, 30));
			}
		}

		/// <summary>
		/// A client that is not the master sends 5038 with is_ok true to mark itself ready. The
		/// master sends 5014 to start, and with fewer than 3 players it first asks for
		/// confirmation, plus a second confirmation when not every joined player is ready.
		/// </summary>
		public void NotifyBattleStart()
		{
			if (this.model.MasterClient == null || this.model.MasterClient.PlayerId != GameManager.GetPlayer().playerId)
			{
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5038, new Dictionary<string, object>
				{
					{
						"room_id",
						this.roomId
					},
					{
						"is_ok",
						true
					}
				}, 30));
			}
			else if (this.model.PlayerCount < 3)
			{
				MessageBox messageBox = MessageBox.Show(I18n.Instance.t("popup_start_confirmation", "connectbattle"), string.Empty, delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					if (_result == MessageBoxConst.MsgBoxResult.OK)
					{
						if (!this.model.IsReadyAllJoinedPlayer())
						{
							MessageBox messageBox2 = MessageBox.Show(I18n.Instance.t("popup_start_immediately", "connectbattle"), string.Empty, delegate(object _sender2, MessageBoxConst.MsgBoxResult _result2)
							{
								if (_result2 == MessageBoxConst.MsgBoxResult.OK)
								{
									Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5014, new Dictionary<string, object>
									{
										{
											"room_id",
											this.roomId
										}
									}, 30));
								}
							}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK_CANCEL, MessageBox.WindowSize.DEFAULT);
							messageBox2.name = "StartImmediately";
						}
						else
						{
							Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5014, new Dictionary<string, object>
							{
								{
									"room_id",
									this.roomId
								}
							}, 30));
						}
					}
				}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK_CANCEL, MessageBox.WindowSize.DEFAULT);
				messageBox.name = "StartConfirmation";
			}
			else
			{
				Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5014, new Dictionary<string, object>
				{
					{
						"room_id",
						this.roomId
					}
				}, 30));
			}
		}

		/// <summary>
		/// The local player id goes out as "id". Other clients receive the message through
		/// ReceiveEmoticonNotification.
		/// </summary>
		public void NotifySendEmoticon(string _message)
		{
			Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5015, new Dictionary<string, object>
			{
				{
					"room_id",
					this.roomId
				},
				{
					"id",
					GameManager.GetPlayer().playerId
				},
				{
					"msg",
					_message
				}
			}, 30));
		}

		/// <summary>
		/// The unlock check runs only when CheckAndShowPlayerLevelup returns true.
		/// </summary>
		public void NotifyPlayerLevelup()
		{
			if (this.CheckAndShowPlayerLevelup())
			{
				this.CheckUnlockFeature();
			}
		}

		/// <summary>
		/// Debug builds only. It sends one 5012 command that applies the first boss's current HP as
		/// ChangePhaseDamage from the first player actor, along with the current skill and ultimate
		/// points.
		/// </summary>
		public void NotifyForceWin()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}
			for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
			{
				Actor actor = this.model.partyManager.enemyParty[i];
				if (actor != null)
				{
					CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
					if (charaModel.IsBoss())
					{
						List<object> dataList = new List<object>
						{
							this.model.partyManager.playerParty[0].ActorId,
							charaModel.currentHp,
							false,
							1,
							"Additional/Effects/Battle/Common/Prefab/EF_Battle_0000",
							false,
							0,
							0,
							0
						};
						List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
						list.Add(new Dictionary<string, object>
						{
							{
								"actorId",
								actor.ActorId
							},
							{
								"method",
								"ChangePhaseDamage"
							},
							{
								"param",
								dataList
							}
						});
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("room_id", this.roomId);
						dictionary.Add("commands", list);
						dictionary.Add("skill_points", this.model.GetSkillPoints());
						dictionary.Add("ultimate_point", this.model.ultimatePoint);
						Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(5012, dictionary, 30));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Debug builds only. Cycles the camera through placements 0, 1 and 3, skipping 2: from 1
		/// the value becomes 2 and is then set to 3, and from 3 it wraps to 0.
		/// </summary>
		public void NotifySwitchCameraPlacement()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}
			this.cameraPlacementId++;
			this.cameraPlacementId %= 4;
			if (this.cameraPlacementId == 2)
			{
				this.cameraPlacementId = 3;
			}
			if (this.controller != null)
			{
				this.controller.UpdateCamera(this.cameraPlacementId);
			}
		}

		/// <summary>
		/// Each guild request closes the chat window and records where to go and which guild. It
		/// then hands ResetInviteGuildId to the controller as the callback that restores the
		/// defaults.
		/// </summary>
		public override void NotifyRequestEnrollGuild(int _inviteGuildId)
		{
			if (this.controller == null)
			{
				return;
			}
			ChatRoot.Instance.ChatWindow.CloseChatWindow();
			this.sceneChangeMethod = ConnectBattleMain.SceneChangeMethod.INVITED_GUILD;
			this.guildId = _inviteGuildId;
			this.controller.RequestEnrollGuild(new Action(this.ResetInviteGuildId));
		}

		public override void NotifyRequestGuildScene()
		{
			if (this.controller == null)
			{
				return;
			}
			ChatRoot.Instance.ChatWindow.CloseChatWindow();
			this.sceneChangeMethod = ConnectBattleMain.SceneChangeMethod.GUILD;
			this.guildId = 0;
			this.controller.RequestEnrollGuild(new Action(this.ResetInviteGuildId));
		}

		public override void NotifyRequestOtherGuildScene(int _guildId)
		{
			if (this.controller == null)
			{
				return;
			}
			ChatRoot.Instance.ChatWindow.CloseChatWindow();
			this.sceneChangeMethod = ConnectBattleMain.SceneChangeMethod.OTHER_GUILD;
			this.guildId = _guildId;
			this.controller.RequestEnrollGuild(new Action(this.ResetInviteGuildId));
		}

		/// <summary>
		/// Restores HOME with guild id 0, so PopupCloseToWait goes home unless a later request
		/// records a guild scene again.
		/// </summary>
		private void ResetInviteGuildId()
		{
			this.sceneChangeMethod = ConnectBattleMain.SceneChangeMethod.HOME;
			this.guildId = 0;
		}

		/// <summary>
		/// Signature of the work items that PostHandler queues and RunHandler runs.
		/// </summary>
		protected delegate void RunDelegate();

		/// <summary>
		/// The member order matters because Update, LateUpdate and PressBackButton compare these
		/// values with &lt;= and &gt;=. Adding a member changes those checks.
		/// </summary>
		private enum ConnectBattleSequence
		{
			INITIALIZE,
			RESULT,
			EXIT,
			INTERVAL,
			BATTLE
		}

		/// <summary>
		/// Picks the scene PopupCloseToWait loads. HOME, the first member, is the default value of
		/// the field.
		/// </summary>
		private enum SceneChangeMethod
		{
			HOME,
			GUILD,
			OTHER_GUILD,
			INVITED_GUILD
		}
	}
}
