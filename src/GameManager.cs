/*
 * Holds the shared game state for the main screens as a lazily created singleton component that
 * survives scene loads, and drives its setup. Setup tears down and recreates the holders, loads
 * master data and requests player info. Once the player reply arrives, a coroutine chain syncs
 * server time, initializes each holder in order, runs the notification checkers one after another
 * and finally sets IsInitializedGameData. Each checker is used the same way: construct,
 * CheckStart, poll IsCompleted every frame, then Dispose. Server replies feed the models through
 * ReceivePlayerInfo and UpdateGameModels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// メイン画面で使用される共通情報の管理
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		private static GameManager instance = null;

		private Player player;
		private Guild guild;
		/// <summary>
		/// Created with the component rather than in CreateChildClasses, so KillChildClasses leaves
		/// it in place and GetGameAnnounce never returns null.
		/// </summary>
		private GameAnnounce gameAnnounce = new GameAnnounce();
		private Feature feature;
		private ConvertResourceInfo convertResourceInfo;
		private GameDeliveryChecker deliveryChecker;
		private Toad.NativePluginWrapper nativeWrapper;

		public CharactersHolder charactersHolder { get; private set; }
		public ItemHolder itemHolder { get; private set; }
		public EquipmentHolder equipmentHolder { get; private set; }
		public FriendsHolder friendsHolder { get; private set; }
		public PartyHolder partyHolder { get; private set; }
		public QuestMapHolder questMapHolder { get; private set; }
		public RankingHolder rankingHolder { get; private set; }
		public AchievementHolder achievementHolder { get; private set; }
		public Master master { get; private set; }
		public bool IsShowInfo { get; set; }

		/// <summary>
		/// Created on demand by GetFriendRequester and left alone by KillChildClasses.
		/// </summary>
		private FriendRequester friendRequester;

		/// <summary>
		/// お知らせ関連機能取得
		/// </summary>
		/// <returns></returns>
		public static GameAnnounce GetGameAnnounce()
		{
			return GameManager.Instance.gameAnnounce;
		}

		public static GameManager Instance
		{
			get
			{
				if (instance == null)
				{
					// The first access creates a GameObject named GameManager, attaches this
					// component and keeps it across scene loads. Later accesses return that same
					// component.
					GameObject manager = new GameObject();
					manager.name = "GameManager";
					instance = manager.AddComponent<GameManager>();
					DontDestroyOnLoad(manager);
				}
				return instance;
			}
		}

		public void Initialize()
		{
			IsShowInfo = false;
			// This leaves every holder null, so InitializeGameData must run before they are used
			// again.
			KillChildClasses();
		}

		public bool IsInitializedGameData { get; private set; }
		public IEnumerator InitializeGameData()
		{
			// Repeated calls do nothing once setup has finished; only KillChildClasses clears the
			// flag.
			if (IsInitializedGameData)
			{
				yield break;
			}
			KillChildClasses();
			CreateChildClasses();

			yield return StartCoroutine(master.LoadData(this));

			// The rest of setup waits for the player reply through ReceivePlayerInfo, so this
			// coroutine ends before setup is done. Callers must poll IsInitializedGameData.
			SendPlayerInfo(() =>
			{
				StartCoroutine(InitializeGameDataCoroutine(() =>
				{
					IsInitializedGameData = true;
				}));
			});

			// Runs right after the player request is sent, without waiting for the reply.
			SetupNativePlugins();
		}

		private IEnumerator InitializeGameDataCoroutine(System.Action _initedCallback)
		{
			// Server time is synced first, before any holder is initialized.
			yield return StartCoroutine(CheckServerTimeCoroutine());
			yield return StartCoroutine(InitializeChildClasses());

			SchemeReceiver.Instance.InitialCheckScheme();

			// Notification checks run after the holders because InitCharacterOrbCombines reads
			// itemHolder and charactersHolder.
			yield return StartCoroutine(InitGameStartForNotify());
			yield return StartCoroutine(LocalNotification.Instance.Initialize());
			LocalNotification.Instance.CancelAllLocalNotifications();

			// The player must exist by now, because AddPlayerListener does nothing when player is
			// null.
			AddPlayerListener(LocalNotification.Instance);

			_initedCallback();
		}

		public static Player GetPlayer()
		{
			return GameManager.Instance.player;
		}

		public static FriendRequester GetFriendRequester()
		{
			// A disposed requester is replaced by a new one instead of being returned.
			if (GameManager.Instance.friendRequester == null || GameManager.Instance.friendRequester.IsDisposed)
			{
				GameManager.Instance.friendRequester = new FriendRequester();
			}
	
			return GameManager.Instance.friendRequester;
		}

		public static Guild GetGuild()
		{
			return GameManager.Instance.guild;
		}

		public static Feature GetFeature()
		{
			return GameManager.Instance.feature;
		}

		public static ConvertResourceInfo GetConvertResourceInfo()
		{
			return GameManager.Instance.convertResourceInfo;
		}

		private void SendPlayerInfo(System.Action _receivedCallback = null)
		{
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessage.Api.GET_PLAYER_INFO, new Dictionary<string, object>()));
			if (_receivedCallback != null)
			{
				// Callbacks pile up on the event, and all of them fire once on the next player
				// reply before the event is cleared.
				receivePlayerInfoCallback += _receivedCallback;
			}
		}

		public void ReceivePlayerInfo(IMessage _msg)
		{
			var data = _msg.MessageData;

			// The player entry is a JSON string that is turned into a dictionary before the model
			// is updated.
			player.UpdateParameters((Dictionary<string, object>)MiniJSON.Json.Deserialize(data["player"].ToString()));

			if (receivePlayerInfoCallback != null)
			{
				receivePlayerInfoCallback();
				receivePlayerInfoCallback = null;
			}
		}

		public void AddPlayerListener(object _listener)
		{
			if (player == null)
			{
				return;
			}
			player.notify.AddListener(_listener);
		}

		public void RemovePlayerListener(object _listener)
		{
			if (player == null)
			{
				return;
			}
			player.notify.RemoveListener(_listener);
		}

		public void BroadcastPlayerListener()
		{
			player.NotifyAll();
		}

		/// <summary>
		/// モデル更新
		/// </summary>
		/// <param name="_msg">メッセージファイル</param>
		public void UpdateGameModels(IMessage _msg)
		{
			// A failed reply is ignored entirely, and every model stays unchanged.
			if (!_msg.IsStateOK)
			{
				return;
			}

			// Set by either character or item data, so CheckEnableCharacterGrow runs once after
			// both are applied rather than once per key.
			bool isInitCharaFlag = false;

			if (_msg.MessageData.ContainsKey("player"))
			{
				ReceivePlayerInfo(_msg);
			}

			if (_msg.MessageData.ContainsKey("equipments"))
			{
				equipmentHolder.ReceiveEquipmentList(_msg);
			}

			if (_msg.MessageData.ContainsKey("characters"))
			{
				charactersHolder.ReceiveCharacterList(_msg);
				isInitCharaFlag = true;
			}

			if (_msg.MessageData.ContainsKey("items"))
			{
				itemHolder.ReceiveItemList(_msg);
				isInitCharaFlag = true;
			}

			if (_msg.MessageData.ContainsKey("convert"))
			{
				GetConvertResourceInfo().RecieveConvertList(_msg);
			}

			if (isInitCharaFlag)
			{
				gameAnnounce.CheckEnableCharacterGrow();
			}
		}

		private void SetupNativePlugins()
		{
			Toad.NativePluginManager manager = Toad.NativePluginManager.Instance;
			manager.Initialize(Toad.NativePluginManager.NativePluginFeatures.BILLING);
		}

		IEnumerator InitGameStartForNotify()
		{
			yield return StartCoroutine(InitGachaNotify());
			yield return StartCoroutine(InitCharacterOrbCombines());
			yield return StartCoroutine(InitAchievementHolderNotify());
			yield return StartCoroutine(InitShopNotify());
		}

		/// <summary>
		/// 所持数判断に必要なオーブ合成情報を取得
		/// </summary>
		/// <returns>The character orb combines.</returns>
		IEnumerator InitCharacterOrbCombines()
		{
			while (!itemHolder.IsInitialized())
			{
				yield return null;
			}

			// If combines are already set up, the orb detail fetch and the grow check below are
			// skipped as well.
			if (itemHolder.IsInitializedCombines())
			{
				yield break;
			}

			itemHolder.SetUpCombines();
			while (!itemHolder.IsInitializedCombines())
			{
				yield return null;
			}

			while (!itemHolder.IsInitialized())
			{
				yield return null;
			}
			// Sends its requests now and returns a poll function that turns true once the details
			// have arrived.
			var isComplete = GetCharactersOrbDetail();
			while (!isComplete())
			{
				yield return null;
			}

			gameAnnounce.CheckEnableCharacterGrow();
		}

		/// <summary>
		/// キャラクターが装備しているオーブ詳細情報を取得
		/// </summary>
		/// <returns>The characters orb detail.</returns>
		public static Func<bool> GetCharactersOrbDetail()
		{
			Func<bool> ret = null;
			List<int> orbIds = GameManager.Instance.charactersHolder.SelectNotEquipUniqueOrbId();
			var child = GameManager.Instance.itemHolder.GetChildrenRecursive(orbIds);
			// Child ids are merged in without duplicates: orbIds [5] with child keys {5, 7}
			// becomes [5, 7].
			foreach (int key in child.Keys)
			{
				if (orbIds.IndexOf(key) != -1)
				{
					continue;
				}
				orbIds.Add(key);
			}

			// Keeps only ids that still lack orb detail or belong to ORB_AND_CORE. Continuing the
			// example, if item 5 already has detail and another category, the list ends as [7].
			orbIds.RemoveAll(v =>
			{
				var orb = GameManager.Instance.itemHolder.Get(v);
				return orb.orbDetail != null && orb.category != ItemConst.Category.ORB_AND_CORE;
			});

			if (orbIds.Count == 0)
			{
				// Nothing needs fetching, so the poll function reports done at once.
				ret += () => { return true; };
			}
			else
			{
				GameManager.Instance.itemHolder.SendItemIds(orbIds);

				// Only ids judged as ORB get a detail request, and only those are checked by the
				// poll function.
				List<int> detailIds = orbIds.FindAll((int _id) => { return ResourceManager.JudgeOrbCategory(_id) == ItemConst.OrbCategory.ORB; });
				GameManager.Instance.itemHolder.SendOrbDetails(detailIds);
				ret += () =>
				{
					for (int i = 0; i < detailIds.Count; i++)
					{
						Item orb = GameManager.Instance.itemHolder.Get(detailIds[i]);
						if (orb.orbDetail == null)
						{
							return false;
						}
					}
					// Runs on every call that finds all details present, so each successful poll
					// repeats it.
					GameManager.Instance.itemHolder.UpdateMakeStatus(orbIds);
					return true;
				};
			}

			return ret;
		}

		/// <summary>
		/// ガチャ通知反映
		/// </summary>
		/// <returns></returns>
		IEnumerator InitGachaNotify()
		{
			GameGachaChecker checker = new GameGachaChecker();
			checker.CheckStart();
			while (!checker.IsCompleted)
			{
				yield return null;
			}
			checker.Dispose();
		}

		public bool isCheckPresentBox { get; private set; }
		/// <summary>
		/// A call made while a check is running ends at once instead of queuing, and the count then
		/// comes from the check already in progress.
		/// </summary>
		IEnumerator BackgroundInitPresentBox()
		{
			// 二重起動制御
			if (isCheckPresentBox == true)
			{
				yield break;
			}

			isCheckPresentBox = true;
			GamePresentboxChecker checker = new GamePresentboxChecker();
			checker.CheckStart();
			while (!checker.IsCompleted)
			{
				yield return null;
			}
			checker.Dispose();
			isCheckPresentBox = false;
		}

		public void CheckPresentBoxCount()
		{
			StartCoroutine(BackgroundInitPresentBox());
		}

		/// <summary>
		/// お知らせ関連反映
		/// </summary>
		/// <returns></returns>
		bool isCheckAchievement = false;
		/// <summary>
		/// When another run is active this ends at once, so InitGameStartForNotify moves on without
		/// waiting for a mission count.
		/// </summary>
		IEnumerator InitAchievementHolderNotify()
		{
			// 二重起動制御
			if (isCheckAchievement == true)
			{
				yield break;
			}

			isCheckAchievement = true;
			GameMissionChecker checker = new GameMissionChecker();
			checker.CheckStart();
			while (!checker.IsCompleted)
			{
				yield return null;
			}
			checker.Dispose();
			isCheckAchievement = false;
		}

		/// <summary>
		/// ショップ通知反映
		/// </summary>
		/// <returns></returns>
		IEnumerator InitShopNotify()
		{
			GameShopChecker checker = new GameShopChecker();
			checker.CheckStart();
			while (!checker.IsCompleted)
			{
				yield return null;
			}
			checker.Dispose();
		}

		//------------------------------------------------------------
		// Unityライフサイクルメソッド
		//------------------------------------------------------------
		private float updateCalledTime;

		void Start()
		{
			// Baseline for the once-per-second tick in Update.
			updateCalledTime = UnityEngine.Time.realtimeSinceStartup;
		}

		void Update()
		{
			// 1秒毎に実行する
			if (UnityEngine.Time.realtimeSinceStartup - updateCalledTime > 1.0f)
			{
				// Real time since startup is used, so the tick keeps its pace whatever the time
				// scale.
				gameAnnounce.OnUpdate();
				// The baseline is reset after each tick, so ticks are at least one second apart
				// and can lag by up to a frame.
				updateCalledTime = UnityEngine.Time.realtimeSinceStartup;
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Pausing does nothing. On resume, the server time is fetched again in the background.
			if (pauseStatus) return;

			CheckServerTime();
		}

		private void CheckServerTime()
		{
			// サーバの時間を取得するだけ
			StartCoroutine(this.CheckServerTimeCoroutine());
		}

		IEnumerator CheckServerTimeCoroutine()
		{
			GameServerTimeChecker checker = new GameServerTimeChecker();
			checker.CheckStart();
			while (!checker.IsCompleted)
			{
				yield return null;
			}
			checker.Dispose();
		}

		/// <summary>
		/// Called right after KillChildClasses, so every holder is replaced, while gameAnnounce and
		/// friendRequester are not touched.
		/// </summary>
		private void CreateChildClasses()
		{
			player = new Player();
			guild = new Guild();
			feature = new Feature();
			convertResourceInfo = new ConvertResourceInfo();
			deliveryChecker = new GameDeliveryChecker();

			charactersHolder = new CharactersHolder();
			equipmentHolder = new EquipmentHolder();
			friendsHolder = new FriendsHolder();
			itemHolder = new ItemHolder();
			partyHolder = new PartyHolder();
			questMapHolder = new QuestMapHolder();
			rankingHolder = new RankingHolder();
			achievementHolder = new AchievementHolder();

			master = new Master();
		}

		/// <summary>
		/// Each awaited holder finishes before the next one starts. rankingHolder,
		/// achievementHolder and convertResourceInfo are started without waiting, and
		/// questMapHolder is not initialized here.
		/// </summary>
		private IEnumerator InitializeChildClasses()
		{
			charactersHolder.Initialize();
			while (!charactersHolder.IsInitialized())
			{
				yield return null;
			}
			itemHolder.Initialize();
			while (!itemHolder.IsInitialized())
			{
				yield return null;
			}
			equipmentHolder.Initialize();
			while (!equipmentHolder.IsInitialized())
			{
				yield return null;
			}
			friendsHolder.Initialize();
			while (!friendsHolder.IsInitialized())
			{
				yield return null;
			}
			partyHolder.Initialize();
			while (!partyHolder.IsInitialized())
			{
				yield return null;
			}
			rankingHolder.Initialize();
			achievementHolder.Initialize();

			guild.Initialize();
			while (!guild.IsInitialized())
			{
				yield return null;
			}

			feature.Initialize();
			while (!feature.IsInitialized())
			{
				yield return null;
			}
			convertResourceInfo.Initialize();

			deliveryChecker.Initialize();
			while (!deliveryChecker.IsInitialized())
			{
				yield return null;
			}
		}

		private void KillChildClasses()
		{
			// Coroutines are stopped only while setup is unfinished, which cuts off a half-done
			// setup chain. Once setup has finished, running background checks continue.
			if (!IsInitializedGameData)
			{
				StopAllCoroutines();
			}
			IsInitializedGameData = false;

			if (player != null)
			{
				player = null;
			}
			if (guild != null)
			{
				guild.Kill();
				guild = null;
			}
			if (feature != null)
			{
				feature.Kill();
				feature = null;
			}
			if (convertResourceInfo != null)
			{
				convertResourceInfo.Kill();
				convertResourceInfo = null;
			}
			if (deliveryChecker != null)
			{
				deliveryChecker.Kill();
				deliveryChecker = null;
			}
			// master is unloaded but kept, and CreateChildClasses replaces it with a new instance.
			if (master != null)
			{
				master.UnloadData();
			}

			if (charactersHolder != null)
			{
				charactersHolder.Kill();
				charactersHolder = null;
			}
			if (equipmentHolder != null)
			{
				equipmentHolder.Kill();
				equipmentHolder = null;
			}
			if (friendsHolder != null)
			{
				friendsHolder.Kill();
				friendsHolder = null;
			}
			if (itemHolder != null)
			{
				itemHolder.Kill();
				itemHolder = null;
			}
			if (partyHolder != null)
			{
				partyHolder.Kill();
				partyHolder = null;
			}
			if (questMapHolder != null)
			{
				questMapHolder.Kill();
				questMapHolder = null;
			}
			if (rankingHolder != null)
			{
				rankingHolder.Kill();
				rankingHolder = null;
			}
			if (achievementHolder != null)
			{
				achievementHolder.Kill();
				achievementHolder = null;
			}
		}

		/// <summary>
		/// Lifecycle contract that GameDeliveryChecker follows: Initialize starts its work, and
		/// KillChildClasses calls Kill before dropping the child.
		/// </summary>
		public interface IStateChange
		{
			void Initialize();
			void Kill();
		}

		/// プレイヤー情報更新処理
		private event Action receivePlayerInfoCallback;
	}
}
