using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Saga.Tutorials
{
	
	[SLua.CustomLuaClass][RequireComponent(typeof(UnityEngine.EventSystems.EventSystem))]
	public class Tutorial : LuaBaseBehaviour, System.IDisposable
	{
		// Lua用定数定義 >>
		private const string TUTORIAL_LUA_CORE_SCRIPT = "Layout/Tutorial/TutorialCore";

		private const string INSTRUCTIONS_ROOT_PATH = "Additional/Tutorials";
		private const string INSTRUCTIONS_PATH_FORMAT = "Additional/Tutorials/{0}/{1}";

		private const string INSTRUCT_START_SCENE				= "StartScene";
		private const string INSTRUCT_WAIT_SCENE_INIT			= "WaitSceneInit";
		private const string INSTRUCT_LOAD_SCENE 				= "LoadScene";
		private const string INSTRUCT_SHOW_LOADING 				= "Loading";
		private const string INSTRUCT_RESTRICT 					= "Restrict";
		private const string INSTRUCT_MESSAGE 					= "Message";
		private const string INSTRUCT_NAVIGATE 					= "Navigate";
		private const string INSTRUCT_WAIT 						= "Wait";
		private const string INSTRUCT_EQUIPLIST_WAIT			= "EquipListWait";
		private const string INSTRUCT_GACHA_ENABLE_RETRY_BUTTON = "GachaEnableRetryButton";
		private const string INSTRUCT_SELECT_CHARACTER 			= "SelectCharacter";
		private const string INSTRUCT_SHOW_TIPS					= "ShowTips";
		private const string INSTRUCT_INVOKE 					= "Invoke";
		private const string INSTRUCT_INVOKE_BUTTON				= "InvokeButton";
		private const string INSTRUCT_INVOKE_TOGGLE 			= "InvokeToggle";
		private const string INSTRUCT_CALL 						= "Call";
		private const string INSTRUCT_YCALL 					= "YCall";
		private const string INSTRUCT_VISIBLE 				    = "Visible";
		private const string INSTRUCT_UNVISIBLE 				= "UnVisible";
		private const string INSTRUCT_ARROW 					= "Arrow";
		private const string INSTRUCT_UNARROW 					= "UnArrow";
		private const string INSTRUCT_MASK						= "Mask";
		private const string INSTRUCT_UNMASK 					= "UnMask";
		private const string INSTRUCT_HIGH_LIGHT 			    = "HighLight";
		private const string INSTRUCT_UNHIGH_LIGHT				= "UnHighLight";
		private const string INSTRUCT_BLOCK_INPUT				= "BlockInput";
		private const string INSTRUCT_SEEK_QUEST_PARTY			= "SeekQuestParty";
		private const string INSTRUCT_OPENING_MOVIE				= "OpeningMovie";
		private const string INSTRUCT_SEND_PROGRESS				= "SendProgress";
		private const string INSTRUCT_APPEND_PROGRESS			= "AppendProgress";
		private const string INSTRUCT_SKIPPABLE 				= "Skippable";
		private const string INSTRUCT_ENABLED					= "Enabled";
		private const string INSTRUCT_ENABLED_SE				= "EnabledSE";
		private const string INSTRUCT_ENABLED_BGM				= "EnabledBGM";
		private const string INSTRUCT_TUTORIAL_INTERRUPT_DAMAGE	= "InterruptDamage";
		private const string INSTRUCT_WAIT_CHANGE_SCENE			= "WaitChangeScene";
		private const string INSTRUCT_TUTORIAL_QUESTING			= "TutorialQuesting";
		private const string INSTRUCT_SET_ACTIVE				= "SetActive";
		private const string INSTRUCT_BIND_TUTORRIAL_CONNECT	= "BindTutorialConnect";
		private const string INSTRUCT_OPEN_CONNECT_PARTY		= "OpenConnectParty";
		private const string INSTRUCT_CHAT_WINDOW_VISIBLE		= "ChatWin";
		private const string INSTRUCT_CHAT_CLEAR_PARTY_HOLDER	= "ClearPartyHolder";
		private const string INSTRUCT_RESET_PLAYER_PREV_LV		= "ResetPlayerPrevLv";
		private const string INSTRUCT_RAY_TARGET				= "RayTarget";	
		// << Lua用定数定義


		private Dictionary<int, object> appendParameters = new Dictionary<int, object>();

		private class TutorialProgress
		{
			public const int PHASE_FINISHED = 9999;

			public int version = 0;
			public int step = 0;
			public int phase = 0;

			public List<string> steps = new List<string>();

			public TutorialProgress()
			{
			}

			public bool IsInProgress ()
			{
				return !IsFinished() && phase != 0;
			}

			public bool IsFinished ()
			{
				return phase == PHASE_FINISHED;
			}
			
			public string GetStepScriptName ()
			{
				if( IsFinished() ) {
					return string.Empty;
				}
				return steps[step];
			}
		}


		private int m_QuestInterruptDamage = 0;						//クエスト中、エネミーへのダメージ割り込み
		private int m_QuestInterruptTargetId = 0;

		public static int QuestInterruptDamage { get {
				if( instance == null || instance.m_QuestInterruptDamage == 0 || !isAvailableBeginner )
				{
					return 0;
				}
				int damage = instance.m_QuestInterruptDamage;
				instance.m_QuestInterruptDamage = 0;
				instance.m_QuestInterruptTargetId = 0;
				return damage;
			} }

		public static int QuestInterruptTargetId { get {
				if( instance == null || instance.m_QuestInterruptTargetId == 0 || !isAvailableBeginner )
				{
					return 0;
				}
				return instance.m_QuestInterruptTargetId;
			} }

		public static bool isTutorialQuesting { get { return isAvailable && s_isTutorialQuesting; } }

		private int m_CharacterPresetId = 0;						//チュートリアル用キャラクタープリセットID
		public static int CharacterPresetId{ get{ 
				if(instance == null || instance.m_CharacterPresetId == 0 ) 
				{ 
					return 0; 
				} 
				else 
				{ 
					return instance.m_CharacterPresetId; 
				} 
			} }

		public static int tutorialQuestId { get { return GameManager.Instance.master.CommonMaster.Data.TUTORIAL_QUEST_ID; } }

		public static bool ready { get { return s_Status == TutorialStatus.READY; } }

		private static bool finished
		{
			get { return s_Status == TutorialStatus.ALL_FINISHED; }
		}

		[UnityEngine.HideInInspector] public TutorialInputModule inputModule = null;

		// enable for Debug 
		private static bool enableDebug = true;

		static TutorialStatus s_Status = TutorialStatus.NONE;
		static TutorialProgress beginnerTutorialProgress = null;
		private static Dictionary<string, TutorialProgress> availableScenesTutorial = new Dictionary<string, TutorialProgress>();
		private static bool s_isTutorialQuesting = false;

		static bool isPlaying { get { return instance != null && PlayState.PLAY_START <= instance.playState; } }

		public static bool isSceneStart { get { return instance != null && PlayState.START_SCENE_INITIALIZE <= instance.playState; } }		
		public static bool isPlayingUser { get { return instance != null && PlayState.PLAYING_USER <= instance.playState; } }

		enum TutorialStatus
		{
			NONE,
			READY,
			ALL_FINISHED,
		}
		
		static Tutorial instance = null;
		static byte[] tutorialCoreBytes = null;

		StringReader instruction = null;
		static string definesScriptName = null;
		GameObject arrowPrefab = null; //矢印プレハブ
		const string ARROW_PREFAB_PATH = "Tutorials/TutorialArrow";
		GameObject m_Arrow = null;

		private PlayState playState = PlayState.NONE;
		public GameObject currentArrow
		{
			get
			{
				if ( m_Arrow == null ) 
				{
					m_Arrow = GameObject.Instantiate(arrowPrefab) as GameObject;
				}
				return m_Arrow;
			}
			set
			{
				m_Arrow = value;
			}
		}

		private bool isNext = false;

		private enum PlayState{
			NONE,
			PLAY_START,
			START_SCENE_INITIALIZE,
			INITIALIZED_SCENE,
			PLAYING_USER,
		}

		private void Awake ()
		{
			SetUp();
			SceneManager.Instance.SetDisposable(this);
		}

		private void Start ()
		{
			StartCoroutine(Initialize());
		}

		private void Update ()
		{
			LuaUpdate();
		}

		private void OnEnable()
		{
			LuaOnEnable();
		}

		private void OnDisable()
		{
			LuaOnDisable();
		}

		private void OnDestroy()
		{
			LuaOnDestroy();
		}
		
		// ===========================================================================================

		public static void InitializedScene()
		{
			instance.playState = PlayState.INITIALIZED_SCENE;
		}

		// ===========================================================================================

		#region Unity Functions

		private void SetUp ()
		{
			instance = this;
			Application.logMessageReceived += HandleLog;
			playState = PlayState.NONE;
			scriptName = LuaManager.LUA_BYTES_ROOT + TUTORIAL_LUA_CORE_SCRIPT;
			
			SetUpInputModule();
		}

		private void SetUpInputModule()
		{
			if ( inputModule != null ) return;

			var oldModules = FindObjectsOfType<UnityEngine.EventSystems.PointerInputModule>();
			for ( int i = 0; i < oldModules.Length; ++i )
			{
				Destroy(oldModules[i]);
			}
			inputModule = gameObject.AddComponent<TutorialInputModule>();
		}
		#endregion


		// ===========================================================================================

		#region Initialize (Static)
		
		#region Load Downloaded Asset Bundles

		public static System.Collections.IEnumerator LoadDefines()
		{
			string defines = null;
			Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Tutorials/Defines", AssetType.COMMON, true, (_asset) =>
			{
				var textAsset = _asset as TextAsset;
				defines = textAsset.text;
			} );

			while ( defines == null ) { yield return null; }

			Dictionary<string, object> defs = (Dictionary<string, object>)MiniJSON.Json.Deserialize(defines);
			foreach( string key in defs.Keys ) 
			{
				TutorialProgress progress;
				if( key == "beginner" ) {
					progress = beginnerTutorialProgress;
				}
				else {
					if( availableScenesTutorial.ContainsKey (key) ) {
						progress = availableScenesTutorial[key];
					}
					else {
						progress = new TutorialProgress();
						availableScenesTutorial.Add( key, progress );
					}
				}
				Dictionary<string, object> def = (Dictionary<string, object>)defs[key];
				var currentVer = def["version"].ToInt();
				var steps = (Dictionary<string, object>)def["steps"];

				if( progress.version == 0 ) {	
					progress.version = currentVer;	// 新規データ
				}
				else {
					if( !steps.ContainsKey(progress.version.ToString()) ) {
						// 存在しないバージョンになったらデータを破棄して直接リザルトへ
						progress.phase = TutorialProgress.PHASE_FINISHED;
						Dictionary<string ,object> param = new Dictionary<string ,object>();
						param.Add("name", key);
						param.Add("version", progress.version);
						param.Add("step", progress.step);
						param.Add("phase", progress.phase);
						param.Add("save", true);
						Network.Instance.GameServer.Send2(PacketMessage.Create(2302, param, 15));
					}
				}

				List<object> scriptList = (List<object>)steps[steps.ContainsKey(progress.version.ToString()) ? progress.version.ToString() : currentVer.ToString()];
				for( int i = 0; i < scriptList.Count; i++ ) {
					progress.steps.Add(scriptList[i].ToString());
				}
			}

            s_Status = TutorialStatus.READY;
		}

		public static void InitializeCurrentProgresses(Dictionary<string , object> _progressDict) 
		{
			Kill();

			if( _progressDict.Count == 0 ) {
				return;
			}

			foreach( string key in _progressDict.Keys ) 
			{
				Dictionary<string, object> progressValue = (Dictionary<string, object>)_progressDict[key];

				if( key == "beginner" ) {
					beginnerTutorialProgress.version = progressValue["version"].ToInt();
					beginnerTutorialProgress.step = progressValue["step"].ToInt();
					beginnerTutorialProgress.phase = progressValue["phase"].ToInt();
				}
				else
				{
					TutorialProgress progress = new TutorialProgress();
					progress.version = progressValue["version"].ToInt();
					progress.step = progressValue["step"].ToInt();
					progress.phase = progressValue["phase"].ToInt();
					availableScenesTutorial.Add( key, progress );
				}
			}
		}
		
		public static void Kill() {
			beginnerTutorialProgress = new TutorialProgress();
			availableScenesTutorial.Clear();
			definesScriptName = null;
			s_Status = TutorialStatus.NONE;
		}

		[SLua.DoNotToLua][System.Diagnostics.Conditional("UNITY_EDITOR")]
		static void PrintCurrentTutorialForDebug()
		{
			TutorialProgress p = GetCurrentProgress();
			if( p == null ) {
				return;
			}
		}
		
		#endregion

		#endregion

		#region Asset Loader

		static IEnumerable LoadAssetsByFile(string _fileName)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			ResourceManager.Instance.RegisterErrorEventHandler(ResourcesDownloadErrorHandler);

			if ( !I18n.Instance.IsLoaded("main") ) 
			{
				I18n.Instance.Load("main");
				while( !I18n.Instance.IsLoaded("main") ) 
				{
					yield return null;
				}
			}
			if ( !I18n.Instance.IsLoaded("tutorial") ) 
			{
				I18n.Instance.Load("tutorial");
				while ( !I18n.Instance.IsLoaded("tutorial") ) 
				{
					yield return null;
				}
			}

			var loadListPath = INSTRUCTIONS_ROOT_PATH + "/" + _fileName; 
			StringReader reader = null;
			Singleton<ResourceManager>.Instance.GetAssetBundle(loadListPath, AssetType.COMMON, true, (_ta) =>
			{
				var textAsset = _ta as TextAsset;
				reader = new StringReader(textAsset.text);
				if ( reader.Peek() == -1 ) return;
			} );
			while ( reader == null ) { yield return null; }

			var loadList = new List<string>();
			while ( reader.Peek() != -1 ) 
			{
				var line = reader.ReadLine();
				if ( ResourceManager.Instance.IsCached(line) ) continue;
				loadList.Add(line);
			}
			reader.Close();

			int progressCount = 0;
			LoadingManager.Instance.SetProgressOverride(true);
			LoadingManager.Instance.SetTextStatus(I18n.Instance.t("tutorial_need_resources_downloading", "tutorial"));
			LoadingManager.Instance.SetDownloadingProgress(Mathf.Min(progressCount, loadList.Count), loadList.Count);

			foreach ( var path in loadList ) 
			{
				if ( !ResourceManager.Instance.IsExist(path) ) continue;
				ResourceManager.Instance.Load(path, AssetType.COMMON);
				while ( ResourceManager.Instance.GetLoadingState(path) != Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED ) 
				{
					yield return null;
				}
				ResourceManager.Instance.Unload(path, true);
				LoadingManager.Instance.SetDownloadingProgress(Mathf.Min(++progressCount, loadList.Count), loadList.Count);
			}

			LoadingManager.Instance.SetProgressOverride(false);

			ResourceManager.Instance.UnRegisterErrorEventHandler(ResourcesDownloadErrorHandler);
			
			bool isOK = false;
			MessageBox.Show( I18n.Instance.t("resource_download_completed", "tutorial"), (_sender, _result) => {
				isOK = true;
			}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
			while(!isOK) { yield return null; }
		}
		
		static void ResourcesDownloadErrorHandler (string _path, Frog.AssetBundles.WWWextention.WWWErrorCode _error, string _message)
		{
			ResourceManager.Instance.UnRegisterErrorEventHandler(ResourcesDownloadErrorHandler);
			Kill();

			LoadingManager.Instance.SetProgressOverride(false);
			SceneManager.Instance.LoadScene( SceneManager.SceneId.START, null );
		}
		#endregion

		// ===========================================================================================

		#region Setup Tutorial (for start Tutoril)
		public static System.Collections.IEnumerator SetUpForTutorial( System.Action _callback = null )
		{
			while(!GameManager.Instance.IsInitializedGameData) { yield return null; }

			if( isAvailableBeginner ) {
			foreach( var w in LoadAssetsByFile("PreLoadList") ) { yield return w; }
			}

			if (_callback != null)
			{
				_callback();
			}
		}

		public static System.Collections.IEnumerator StartTutorial()
		{
			var instance = ChangeTutorialMode();
			while(!isPlaying) { yield return null; }
		}

		static void StartBeginner()
		{
			MetapsAnalyticsScript.TrackEvent("tutorial", "start");
		}

		static void FinishedBeginner()
		{
			MetapsAnalyticsScript.TrackEvent("tutorial", "finish");

			GameManager.Instance.Initialize();
			SceneManager.Instance.ClearSceneList();
			SceneManager.Instance.LoadScene( SceneManager.SceneId.QUEST_MAP, null );
		}
		#endregion

        #region Accessor
        public static bool isAvailable
		{
			get
			{
				return !finished 
					&& ready
					&& (isAvailableBeginner || isAvailableScene);
			}
		}

		static bool isAvailableBeginner
		{
			get
			{
				if ( !enableDebug || beginnerTutorialProgress == null ) return false;
				return !beginnerTutorialProgress.IsFinished ();
			}
		}
		
		static bool isAvailableScene
		{
			get
			{
				if ( !enableDebug ) return false;

				var progress = GetCurrentProgress();
				if ( progress == null ) return false;

				var defineName = definesScriptName;
				if ( defineName == null || SceneManager.Instance.CurrentScene == SceneManager.SceneId.START ) 
				{
					return progress.IsInProgress();
				}

				return !progress.IsFinished();
			}
		}

		public static void SetScenesDefineName (SceneMainBase _sceneMainBase)
		{
			if (_sceneMainBase != null)
			{
				if ( isAvailableBeginner ) 
				{
					definesScriptName = "beginner";
				}
				else {
					definesScriptName = _sceneMainBase.GetTutorialName();
				}
			}
		}

		static Tutorial ChangeTutorialMode()
		{
			var eventSystem = GameObject.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
			if ( eventSystem == null ) return null;

			return eventSystem.gameObject.AddComponent<Tutorial>();
		}

		static string GetInstructionPath()
		{
			string groupName;
			if ( isAvailableBeginner ) {
				groupName = "Beginner";
			}
			else {
				groupName = "Scenes";
			}

			var defineName = GetCurrentProgress().GetStepScriptName();
			return string.Format(INSTRUCTIONS_PATH_FORMAT, groupName, defineName);
		}
		
		static TutorialProgress GetCurrentProgress()
		{
			if (isAvailableBeginner)
			{
				return beginnerTutorialProgress;
			}

			TutorialProgress p = null;
			if ( definesScriptName != null ) 
			{
				if( availableScenesTutorial.TryGetValue (definesScriptName, out p) && !p.IsFinished() ) {
					return p;
				}
			}

			bool isAllFinished = true;
			foreach( TutorialProgress progress in availableScenesTutorial.Values ) {
				if( isAllFinished && !progress.IsFinished() ) {
					isAllFinished = false;
				}
				if( progress.IsInProgress() ) {
					p = progress;
					break;
				}
			}
			if( isAllFinished ) {
				s_Status = TutorialStatus.ALL_FINISHED;
			}

			return p;
		}
		#endregion

		#region Loading
		private IEnumerator Initialize ()
		{
			TutorialProgress progress = GetCurrentProgress();
			if ( progress == null || progress.IsFinished() ) yield break;

			bool isRequired = tutorialCoreBytes != null;
			if ( !isRequired ) 
			{
				//スクリプトファイル読み込み
				Singleton<ResourceManager>.Instance.GetAssetBundle(scriptName, AssetType.COMMON, true, (_ta) =>
				{
					var textAsset = _ta as TextAsset;
					if ( textAsset == null ) return;
					tutorialCoreBytes = textAsset.bytes;
					isRequired = true;
				} );
			}

			while ( !isRequired ) {yield return null;}

			// 1回のみ実行
			yield return StartCoroutine(SceneManager.Instance.InitializeLua());

			Singleton<LuaManager>.Instance.AddScript(scriptName, tutorialCoreBytes);
			while ( !Singleton<LuaManager>.Instance.IsTemplateCached(scriptName) ) 
			{
				yield return null;
			}

			SetUpLua();

			yield return StartCoroutine(LoadInstruction());

			ResourceRequest arrowOp = Resources.LoadAsync<GameObject> (ARROW_PREFAB_PATH);
			while (arrowOp.isDone == false) 
			{
				yield return null;
			}
			arrowPrefab = arrowOp.asset as GameObject;

			StartCoroutine(InstructionCroutine());
		}
		
		IEnumerator LoadInstruction ()
		{
			var instructionPath = GetInstructionPath();
			Singleton<ResourceManager>.Instance.GetAssetBundle(instructionPath, AssetType.COMMON, true, (_ta) =>
			{
				var textAsset = _ta as TextAsset;
				var reader = new StringReader(textAsset.text);
				if ( reader.Peek() == -1 ) return;
				instruction = reader;
			} );
			
			while ( instruction == null ) 
			{
				yield return null;
			}
		}
		#endregion
		
		#region InstructionCroutine

		IEnumerator InstructionCroutine ()
		{
			playState = PlayState.PLAY_START;
			var currentProgress = GetCurrentProgress();

			int skipToTo = 0;

#if !NO_FY_DEBUG

			if ( Debug.isDebugBuild && (!isAvailableBeginner || currentProgress.step == 0) ) 
			{
				bool isReturn = false;
				MessageBox.Show("[DEBUG] チュートリアルをスキップしますか？", (_sender, _result) =>
				{
					if ( _result == MessageBoxConst.MsgBoxResult.OK ) 
					{
						instruction.Close();

						if ( isAvailableBeginner ) {
							instruction = new StringReader(string.Empty);	// 何もしない

							if (currentProgress.phase == 0) {
								SendProgress(false, 1000, true);
							}

							SendProgress(true, TutorialProgress.PHASE_FINISHED, true);
						}
						else {
							SendProgress(true, TutorialProgress.PHASE_FINISHED, true);
							instruction = new StringReader("LoadScene\t{ id = \"HOME\" }");
						}
					}
					isReturn = true;
				}, MessageBoxConst.MsgBoxButton.OK_CANCEL, MessageBox.WindowSize.DEFAULT );
				
				while( !isReturn ) yield return null;
			}

#endif

			while ( instruction.Peek() != -1 ) 
			{
				isNext = false;
				var line = instruction.ReadLine();

				var args = line.Split ('\t');


				// スキップ判定
				if ( args[0] == INSTRUCT_SKIPPABLE && !currentProgress.IsFinished() ) 
				{
					var p = GetParameter(args[1]);
					System.Func<bool> eval = null;
					if( p["equals"] != null ) {
						eval = () => {
							return p["equals"].ToInt() == currentProgress.phase;
						};
					}
					else if( p["grater"] != null ) {
						eval = () => {
							return p["grater"].ToInt() <= currentProgress.phase;
						};
					}
					else if( p["less"] != null ) {
						eval = () => {
							return p["less"].ToInt() >= currentProgress.phase;
						};
					}
					if( eval () ) {
						skipToTo = p["to"].ToInt ();
					}

					continue; 
				}
				// 条件スキップ中
				else if( skipToTo != 0 && args[0] != INSTRUCT_SHOW_LOADING ) 
				{
					if( args[0] == INSTRUCT_SEND_PROGRESS || args[0] == INSTRUCT_APPEND_PROGRESS ) {
						var p = GetParameter(args[1]);
						var phase = p["phase"].ToInt();
						if( phase == skipToTo ) {
							skipToTo = 0;
						}
					}
					continue; 
				}


				switch ( args[0] ) 
				{
					
				case INSTRUCT_START_SCENE:
					playState = PlayState.START_SCENE_INITIALIZE;
					LuaCall(args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_WAIT_SCENE_INIT:
					while( playState != PlayState.INITIALIZED_SCENE ) {yield return null;}
					LuaCall(args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_LOAD_SCENE:
				case INSTRUCT_INVOKE:
				case INSTRUCT_INVOKE_BUTTON:
				case INSTRUCT_INVOKE_TOGGLE:
				case INSTRUCT_MASK:
				case INSTRUCT_HIGH_LIGHT:
				case INSTRUCT_UNHIGH_LIGHT:
				case INSTRUCT_ENABLED:
				case INSTRUCT_ENABLED_SE:
				case INSTRUCT_ENABLED_BGM:
				case INSTRUCT_RAY_TARGET:
					LuaCall(args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_SHOW_LOADING:
					var showLoadigParams = GetParameter(args[1]);
					if( !(bool)showLoadigParams["isActive"] ) {
						playState = PlayState.PLAYING_USER;
					}
					LuaCall(args[0], showLoadigParams);
					break;
				case INSTRUCT_UNMASK:
					var umparam = GetParameter(args[1]);
					if( umparam["delay"] != null ) {
						StepNext ();
						var func = args[0];
						StartCoroutine(DelayAction( umparam["delay"].ToFloat(), () => {
							LuaCall(func, umparam);
						}));
					}
					else {
						LuaCall(args[0], umparam);
					}
					break;
				case INSTRUCT_RESTRICT:
					LuaCall(args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_BLOCK_INPUT:
					LuaCall(args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_MESSAGE:
					var text = (string)LuaCall(args[0], GetParameter(args[1])).ToString();
					MessageBox.Show(text, (_obj, _res) => {
						StepNext ();
					}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
					break;
				case INSTRUCT_NAVIGATE:
					LuaCall(args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_WAIT:
					var waitParameter = GetParameter(args[1]);
					LuaCall(args[0], GetParameter(args[1]), "pre");

					if ( waitParameter["endOfFrame"] != null ) 
					{
						yield return new WaitForEndOfFrame();

					}

					if ( waitParameter["fixUpdate"] != null ) 
					{
						yield return new WaitForFixedUpdate();
					}

					if ( waitParameter["time"] != null ) 
					{
						yield return new WaitForSeconds(waitParameter["time"].ToFloat());
					}

					if ( waitParameter["frame"] != null ) 
					{
						var frame = waitParameter["frame"].ToInt();
						for ( var i = 0; i < frame; ++i )
						{
							yield return null;
						}
					}

					LuaCall(args[0], waitParameter, "post");
					break;

				case INSTRUCT_EQUIPLIST_WAIT:
					var equipListWaitParam = GetParameter(args[1]);

					GameObject equipListObject = null;
					while(equipListObject == null) {
						equipListObject = GameObject.Find (equipListWaitParam["path"].ToString());
						yield return null;
					}
					
					while( !equipListObject.GetComponent< EquipmentsListGenerator >().infiniteScroll.isDoneInitializeCoroutine ) { yield return null; }
					
					if( equipListWaitParam["orderfield"] != null )
					{
						equipListObject.GetComponent<EquipmentsListGenerator>().SortWithGenerate(
							(EquipmentsListGenerator.OrderField)equipListWaitParam["orderfield"].ToInt(), 
							(EquipmentsListGenerator.Order)equipListWaitParam["order"].ToInt()
							);
					}
					yield return null;
					
					while( !equipListObject.GetComponent< EquipmentsListGenerator >().infiniteScroll.isDoneInitializeCoroutine ) { yield return null; }
					Tutorial.instance.StepNext ();
					break;

				case INSTRUCT_GACHA_ENABLE_RETRY_BUTTON:
					var gachaEnableRetryButtonParam = GetParameter(args[1]);
					GameObject GachaEnableRetryButtonObject = null;
					while(GachaEnableRetryButtonObject == null ) {
						GachaEnableRetryButtonObject = GameObject.Find (gachaEnableRetryButtonParam["path"].ToString());
						yield return null;
					}
					GachaEnableRetryButtonObject.GetComponent<GachaUIView>().EnableRetry((bool)gachaEnableRetryButtonParam["enable"]);
					Tutorial.instance.StepNext ();
					break;

				case INSTRUCT_CALL:
					var callFunc = args[1];
					LuaCall(callFunc, GetParameter(args[2]));
					break;
				case INSTRUCT_YCALL:
					var yieldCall = args[1];
					var yparams = GetParameter(args[2]);
					while ( !(bool)LuaCall(yieldCall, yparams) ) { yield return null; }
					StepNext();
					break;
				case INSTRUCT_VISIBLE:
					var vparam = GetParameter(args[1]);
					float elapsedTime = 0;
					float vtimeout = vparam["timeout"] == null ? 0 : vparam["timeout"].ToFloat();
					//Invokeする場合はタイムアウトを設定すること。
					while ( !(bool)LuaCall(args[0], vparam) ) 
					{ 
						if( vtimeout != 0 && vtimeout < (elapsedTime += Time.deltaTime) ) {
							break;
						}
						yield return null;
					}
					StepNext ();
				break;
					
			case INSTRUCT_UNVISIBLE:
				var ivparam = GetParameter(args[1]);
					float eelapsedTime = 0;
					float uvtimeout = ivparam["timeout"] == null ? 0 : ivparam["timeout"].ToFloat();
					//Invokeする場合はタイムアウトを設定すること。
					while ( !(bool)LuaCall(args[0], ivparam) ) 
					{ 
						if( uvtimeout != 0 && uvtimeout < (eelapsedTime += Time.deltaTime) ) {
							break;
						}
						yield return null;
					}
					StepNext();
					break;
				case INSTRUCT_ARROW:
					LuaCall (args[0], GetParameter(args[1]));
					break;
				case INSTRUCT_UNARROW:
					LuaCall (args[0], GetParameter(args[1]));
					break;

				case INSTRUCT_OPENING_MOVIE:
					var moviePath = LuaCall (args[0], GetParameter(args[1])).ToString();
					Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
					StepNext();
					break;
					
				case INSTRUCT_SELECT_CHARACTER:
					var selParams = GetParameter (args[1]);
					m_CharacterPresetId = selParams ["target_id"].ToInt ();

					StepNext();
					break;

				case INSTRUCT_SHOW_TIPS:
					var showTipsParam = GetParameter (args[1]);
					var imgPath = showTipsParam ["img_path"].ToString ();
					TipsDialog.Show(imgPath, null);

					StepNext();
					break;

				case INSTRUCT_SEEK_QUEST_PARTY:
					var sqParam = GetParameter(args[1]);

					var partyObject = GameObject.Find (sqParam["path"].ToString());
					var characterIcons = partyObject.GetComponentsInChildren<CharacterIcon>();
					if ( characterIcons.Length == 0 ) 
					{
						StepNext();
						break;
					}

					var num = Mathf.Min(characterIcons.Length, sqParam["count"].ToInt());
					for ( int i = 0; i < num; ++i )
					{
						var unit = characterIcons[i];
						while ( unit.isLoading ) 
						{
							yield return null;
						}
						LuaCall("Pre" + args[0], unit, GetParameter(args[1]));
						isNext = false;
						while ( !isNext ) { yield return null; }
						LuaCall("Post" + args[0], unit, GetParameter(args[1]));
					}
					break;
					
				case INSTRUCT_SEND_PROGRESS:
				case INSTRUCT_APPEND_PROGRESS:
					LuaCall(args[0], GetParameter(args[1]));
					break;

				case INSTRUCT_TUTORIAL_INTERRUPT_DAMAGE:
					var idParam = GetParameter(args[1]);
					m_QuestInterruptDamage = idParam["damage"].ToInt();
					m_QuestInterruptTargetId = idParam["target_id"].ToInt();
					StepNext();
					break;

				case INSTRUCT_WAIT_CHANGE_SCENE:
					var startScene = SceneManager.Instance.CurrentScene;
					while( startScene == SceneManager.Instance.CurrentScene ) {yield return null;}
					break;

				case INSTRUCT_TUTORIAL_QUESTING:
					var tqParam = GetParameter(args[1]);
					var tqEnable = (bool)tqParam["enable"];
					s_isTutorialQuesting = tqEnable;
					StepNext();
					break;
					
				case INSTRUCT_SET_ACTIVE:
					var saParam = GetParameter(args[1]);
					var SaObject = GameObject.Find(saParam["path"].ToString());
					if(SaObject != null)
					SaObject.SetActive((bool)saParam["enable"]);

					StepNext();
					break;
					
				case INSTRUCT_OPEN_CONNECT_PARTY:
					var connectParam = GetParameter(args[1]);

					OpenConnectBattleParty( connectParam );
					StepNext();
					break;
					
				case INSTRUCT_CHAT_WINDOW_VISIBLE:
					var cwvParam = GetParameter(args[1]);
					ChatRoot.Instance.ChatWindow.SetVisible((bool)cwvParam["enable"]);
					StepNext();
					break;
					
				case INSTRUCT_CHAT_CLEAR_PARTY_HOLDER:
					ClearPartyHolder();
					StepNext();
					break;
					
				case INSTRUCT_RESET_PLAYER_PREV_LV:
					var pl = GameManager.GetPlayer();
					if( pl != null )
						pl.ResetPrevLevel();
					StepNext();
					break;

				default:
					if ( args[0].IndexOf("--") == 0 ) StepNext();
					break;
				}

				while ( !isNext ) { yield return null; }
						
			}
			
			instruction.Close();
			instruction = null;
			
			if ( currentProgress.IsFinished() ) 
			{
				if ( currentProgress == beginnerTutorialProgress ) 
				{
					FinishedBeginner();
				}
			}
			else 
			{
				yield return StartCoroutine(LoadInstruction());
				StartCoroutine(InstructionCroutine());
			}
		}

		#endregion

		// ===========================================================================================

		#region Mask Interface

		/// <summary>
		/// 進捗をサーバーへ即時送信する
		/// </summary>
		public void SendProgress(bool _addStep, int _phase, bool _isSave)
		{
			var packet = PacketMessage.Create(2302, CreateProgressParameter(_addStep, _phase, _isSave), 15);
			Network.Instance.GameServer.Send2(packet);
		}

		/// <summary>
		/// 指定パケットの送信時に付加する進捗を登録する
		/// </summary>
		/// <param name="_packetType">付加先のパケット種別</param>
		public void AppendProgress(int _packetType, bool _addStep, int _phase, bool _isSave)
		{
			var param = CreateProgressParameter(_addStep, _phase, _isSave);
			if( appendParameters.ContainsKey(_packetType) ) {
				appendParameters[_packetType] = param;
			}
			else {
				appendParameters.Add(_packetType, param);
			}
		}
		#endregion

		// ===========================================================================================

		public void SetArrowTween(uTools.uTweenPosition _tween)
		{
			_tween.style = uTools.uTweener.Style.PingPong;	// チュートリアル中は強制
			_tween.enabled = true;
		}

		// ===========================================================================================

		#region Lua I/F

		public void StepNext()
		{
			isNext = true;
		}

		public SLua.LuaTable GetParameter (string _param)
		{
			return LuaManager.Instance.DoString(string.Format ("return {0}", _param)) as SLua.LuaTable;
		}

		/// <summary>
		/// 進捗を更新し、送信用のパラメータを作る
		/// </summary>
		static Dictionary<string, object> CreateProgressParameter(bool _addStep, int _phase, bool _isSave)
		{
			var param = new Dictionary<string, object>();
			var currentProgress = Tutorial.GetCurrentProgress();
			
			string scriptName;
			if (isAvailableBeginner) {
				scriptName = "beginner";;	// Beginner の Define名は固定
				
				if (currentProgress.phase == 0 && I18n.Instance.IsLoaded("tutorial") ) {
					param.Add("comment" , I18n.Instance.t("default_comment", "tutorial"));
					StartBeginner();
				}
			}
			else {
				scriptName = definesScriptName;
			}

			if ( _addStep ) { ++currentProgress.step; }
			currentProgress.phase = _phase;
			param.Add("name", scriptName);
			param.Add("version", currentProgress.version);
			param.Add("step", currentProgress.step);
			param.Add("phase", _phase);
			param.Add("save", _isSave);

			return param;
		}
		#endregion

		#region Send Packet Global Call
		public static void AppendTutorialParameter(IMessage _msg)
		{
			if( instance == null ) return;

			object values;
			if ( !instance.appendParameters.TryGetValue(_msg.PacketType, out values) ) {
				return;
			}
			_msg.MessageData["tutorial"] = values;
			instance.appendParameters.Remove(_msg.PacketType);
		}

		#endregion

		private void OpenConnectBattleParty(SLua.LuaTable _param)
		{
			var canvas = _param["canvas"].ToString();
			var path = _param["path"].ToString ();
			var type = _param["module_id"].ToInt ();
			var eventId = _param["event_id"].ToInt ();
			var battleId = _param["battle_id"].ToInt ();
			var difficulty = _param["difficulty"].ToInt();
			SceneManager.Instance.StoreSceneData(SceneManager.SceneId.PARTY, new Dictionary<string, object>{
				{"type", type},
				{"event_id", eventId},
				{"battle_id", battleId},
				{"difficulty", difficulty}
			});

			var connectButton = GameObject.Find(canvas).transform;
			connectButton.Find(path).gameObject.SetActive(true);
		}

		private IEnumerator DelayAction(float _time = 0f, System.Action _act = null)
		{
			if( _time != 0f ) {
				yield return new WaitForSeconds(_time);
			}
			if( _act != null ) {
				_act();
			}
			yield break;
		}

		private void ClearPartyHolder()
		{
			GameManager.Instance.partyHolder.ClearParty();
		}

		#region StandardMethods
		public override void Dispose()
		{
			instance = null;
			Application.logMessageReceived -= HandleLog;
			playState = PlayState.NONE;
			LuaDispose();
			base.Dispose();
		}
		#endregion


		#region Exception
		void HandleLog(string logString, string stackTrace, LogType type)
		{
			if ( type != LogType.Exception ) return;
			OnError();
		}

		void OnError ()
		{
			if ( inputModule == null ) return;

			inputModule.BlockInput(false);
			inputModule.SetRestrictTarget(null, TutorialInputModule.RestrictType.None, null);
		}

		public static void OnDisconnect ()
		{
			if ( instance == null ) return;
			instance.OnError();
		}

		public static void OnNetworkError ()
		{
			if ( instance == null ) return;
			instance.OnError();
		}
		#endregion
	}
}
