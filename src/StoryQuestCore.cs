/*
 * Plays one scripted scenario. StartScenario records the type and id, and LoadScenarioData loads
 * that scenario's localized JSON list of command rows. While parsing, it gathers the character
 * images, backgrounds and sounds the rows refer to, loads them, and sorts the rows by id before
 * starting ExecuteCommand. ExecuteCommand walks the rows using the shared progress index and hands
 * each command to the view controller, yielding where a command waits for a click, choice, name
 * entry, fade or timer. EndScenario stops voice, may put back the BGM that was playing before the
 * scenario's first BGM command, and notifies uiStoryQuest. OnDestroy unloads the gathered assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// uiStoryQuest decides whether loading fades the screen and is told when the scenario ends,
	/// while controller draws characters, text, backgrounds and choices and reports button input.
	/// </summary>
	public class StoryQuestCore : MonoBehaviour
	{
		[SerializeField]
		private UIStoryQuest uiStoryQuest;
		[SerializeField]
		private UIStoryQuestViewControl controller;

		[SerializeField]
		private SCENARIO_TYPE _ScenarioType;
		public SCENARIO_TYPE ScenarioType
		{
			get{return _ScenarioType;}
			private set{_ScenarioType = value;}
		}

		[SerializeField]
		private int _ScenarioId;
		public int ScenarioId
		{
			get{return _ScenarioId;}
			private set{_ScenarioId = value;}
		}

		#region Scenario Command

		/// <summary>
		/// Each row's command_id is cast to this enum in both the preload pass and ExecuteCommand,
		/// so the numeric values must match the data.
		/// </summary>
		public enum COMMAND_ID
		{
			ShowCharacter       = 1001, // キャラクターを表示
			FadeInCharacter     = 1002, // キャラクターをフェードインして表示

			HideCharacter       = 1021, // キャラクターを隠す
			FadeOutCharacter    = 1022, // キャラクターをフェードアウトして隠す

			VibrateCharacter    = 1031, // キャラクターを震わせる
			JumpCharacter       = 1032, // キャラクターをジャンプさせる

			ShowText            = 2001, // テキスト表示
			HideText            = 2021, // テキスト非表示

			PlayVoice           = 3001, // ボイス再生

			PlaySE              = 3011, // SE再生
			PlayBGM             = 3021, // BGM再生
			StopBGM             = 3022, // BGM停止

			ShowBG              = 4001, // 背景表示
			HideBG              = 4002, // 背景非表示

			ShowSprite          = 4021, // キャラクター以外の画像を表示
			HideSprite          = 4022, // キャラクター以外の画像を非表示

			FadeIn              = 5001, // 画面全体をフェードイン
			FadeOut             = 5002, // 画面全体をフェードアウト

			Switch              = 7001, // 選択肢（一番最初）
			Choice              = 7002, // 選択肢（個別）
			EndSwitch           = 7003, // 選択肢終了

			Case                = 7011, // 選択肢による分岐（一致したものから始まる）
			EndCase             = 7012, // 選択肢による分岐終了

			WaitSeconds         = 8001, // n秒待つ
			WaitClick           = 8002, // クリック待ち

			ShowSkip            = 9001, // スキップボタンを表示
			EndSkip             = 9002, // エンドスキップ

			DecideName          = 9011, // 主人公の名前入力

			ClearAll            = 9901, // 全ての情報を消去

			EndScenario         = 9999, // シナリオ終了
		}

		#endregion

		/// <summary>
		/// Picks the path fragment in TypePathPair used to build the scenario's resource path.
		/// </summary>
		public enum SCENARIO_TYPE
		{
			StoryQuest      = 0,
			CharacterGet    = 1,
            TutorialStory   = 2,
		}

        /// <summary>
        /// LoadScenarioData builds the path as "Localized/" + locale + fragment + id, so StoryQuest
        /// with id 12 gives "Localized/&lt;locale&gt;/StoryQuest/storyQuest_12".
        /// </summary>
        private Dictionary<SCENARIO_TYPE, string> TypePathPair = new Dictionary<SCENARIO_TYPE, string>()
        {
			{ SCENARIO_TYPE.StoryQuest   , "/StoryQuest/storyQuest_"},
			{ SCENARIO_TYPE.CharacterGet , "/CharacterGet/CharacterGet_"},
            { SCENARIO_TYPE.TutorialStory, "/TutorialStory/tutorialStory_"},
        };

		#region ScenarioCommandData

		[System.Serializable]
		public class ScenarioRow
		{
			public int id;
			/// <summary>
			/// A row built from field defaults rather than the constructor ends the scenario if it
			/// is executed.
			/// </summary>
			public int command_id = (int)StoryQuestCore.COMMAND_ID.EndScenario;
			public int arg1;
			public int arg2;
			public int arg3;
			public int arg4;
			public int arg5;
			public int arg6;
			public int arg7;
			public string name = string.Empty;
			public string body = string.Empty;
			public ScenarioRow(int _id, int _command_id, int _arg1, int _arg2, int _arg3, int _arg4, int _arg5, int _arg6, int _arg7, string _name, string _body)
			{
				this.id = _id;
				this.command_id = _command_id;
				this.arg1 = _arg1;
				this.arg2 = _arg2;
				this.arg3 = _arg3;
				this.arg4 = _arg4;
				this.arg5 = _arg5;
				this.arg6 = _arg6;
				this.arg7 = _arg7;
				this.name = _name;
				this.body = _body;
			}
		}

        [SerializeField]
        private int progress = 0;

		[SerializeField]
		private List<ScenarioRow> scenarioMaster;
		#endregion

        #region Sound

        //  コマンド処理で再生したbgmを終了時に戻すため
        private SoundPlayer.BGM? beforeBGM = null;

        #endregion

        #region Loader

        /// <summary>
        /// Keys are the asset paths gathered during parsing, each added once thanks to ContainsKey;
        /// they are loaded before playback and unloaded in OnDestroy.
        /// </summary>
        private Dictionary<string, AssetType> useAssetResources = new Dictionary<string, AssetType>();

        #endregion

        #region preloaderData

        /// <summary>
        /// The BGM and SE lists are passed to SoundPlayer's preload after parsing, with duplicates
        /// filtered by Contains.
        /// </summary>
        private List<SoundPlayer.BGM> waitPreLoadBGM = new List<SoundPlayer.BGM>();
        private List<SoundPlayer.SE>  waitPreLoadSE = new List<SoundPlayer.SE>();
        private List<int> waitPreLoadVoice = new List<int>();

        #endregion

        /// <summary>
        /// Set by the latest PlayBGM or StopBGM; an ignoreRestore argument of 1 stops EndScenario
        /// from bringing back the earlier BGM.
        /// </summary>
        private bool isBGMRestore = true;

		void OnDestroy()
		{
			this.UnloadAssetBundleData();
		}

        /// <summary>
        /// Checked each frame while the skip flag is up; choosing OK in the dialog ends the
        /// scenario through EndScenario.
        /// </summary>
        void Update()
        {
            if( this.controller.SkipButtonClicked == true )
            {
                MessageBox.Show(
                    I18n.Instance.t("do_you_skip_story", string.Empty),
                    ( sender, result ) =>
                    {
                        if( result == MessageBoxConst.MsgBoxResult.OK )
                        {
                            this.EndScenario();
                        }
                    },
                    MessageBoxConst.MsgBoxButton.OK_CANCEL,
                    MessageBox.WindowSize.DEFAULT
                );
            }
        }

		#region StartScenario

		/// <summary>
		/// Resets progress to the first row and starts loading as a coroutine, so the scenario does
		/// not run in the same call.
		/// </summary>
		public void StartScenario(SCENARIO_TYPE _scenerioType, int _scenarioId )
		{
			this.ScenarioType = _scenerioType;
			this.ScenarioId = _scenarioId;

            this.progress = 0;
            this.StartCoroutine( this.LoadScenarioData() );
		}

        /// <summary>
        /// Order matters here: fade out, fetch and parse the scenario text, unload it, load the
        /// collected assets, preload sounds, mark the controller ready, and only then run commands.
        /// </summary>
        private IEnumerator LoadScenarioData()
        {
            if( this.uiStoryQuest.IsFadable == true )
            {
                LoadingManager.Instance.FadeOut( 0.1f, true );
                // Waits until the loading fade has finished before any resource work begins.
                while( LoadingManager.Instance.isFadeing == true )
                {
                    yield return null;
                }
            }

			string resourcePath = "Localized/" + I18n.Instance.localeString + this.TypePathPair[this.ScenarioType] + this.ScenarioId;

            Dictionary<string, AssetType> paths = new Dictionary<string, AssetType>();
            paths.Add( resourcePath, AssetType.COMMON );
            yield return this.StartCoroutine(this.LoadAssetBundleData( paths ) );

			// If the text asset is missing or the JSON is not a list, master stays null,
			// scenarioMaster stays empty, and ExecuteCommand ends at once.
			IList master = null;
			TextAsset textAsset = ResourceManager.Instance.Fetch<TextAsset> (resourcePath);
			if (textAsset != null)
			{
				master = MiniJSON.Json.Deserialize (textAsset.text) as IList;
			}

            this.scenarioMaster = new List<ScenarioRow>();
            if (master != null)
			{
				for (int i = 0; i < master.Count; ++i)
				{
					System.Collections.IDictionary dic = (System.Collections.IDictionary)master [i];
					int id = dic ["id"].ToInt();
					int command_id = dic ["command_id"].ToInt();
					int arg1 = dic ["arg1"].ToInt();
					int arg2 = dic ["arg2"].ToInt();
                    int arg3 = dic["arg3"].ToInt();
                    int arg4 = dic["arg4"].ToInt();
                    int arg5 = dic["arg5"].ToInt();
                    int arg6 = dic["arg6"].ToInt();
                    int arg7 = dic["arg7"].ToInt();
					// name and body must be present and non-null, because ToString is called on
					// their values.
					string name = dic ["name"].ToString();
					string body = dic ["body"].ToString();
                    this.scenarioMaster.Add(new ScenarioRow(id, command_id, arg1, arg2, arg3, arg4, arg5, arg6, arg7, name, body));
                    // This preload pass looks at commands that refer to assets so those assets are
                    // loaded before playback instead of when the command runs.
                    switch((COMMAND_ID)command_id)
                    {
                        case COMMAND_ID.ShowCharacter:
                        case COMMAND_ID.FadeInCharacter:
                        case COMMAND_ID.ShowText:
                            int charaID = arg1;
                            int charaPattern = arg2;

                            // A ShowCharacter, FadeInCharacter or ShowText row with character id 0
                            // adds no images.
                            if(charaID == 0)
                            {
                                break;
                            }
                            
                            // The last digit of arg2 picks the pattern and its tens digit picks
                            // the mask: arg2 = 3 gives pattern 4 with mask 2, and arg2 = 13 gives
                            // pattern 4 with mask 0.
                            int pattern = (charaPattern % 10) + 1; 
                            int mask = (charaPattern / 10 == 0) ? 2 : 0;

                            List<string> charaPaths = Character.GetStandingImagePaths(charaID, pattern, false, mask);
                            foreach(string charaPath in charaPaths)
                            {
                                if(!this.useAssetResources.ContainsKey(charaPath))
                                {
                                    this.useAssetResources.Add(charaPath, AssetType.COMMON);
                                }
                            }
                            break;
                        case COMMAND_ID.ShowBG:
                            // The same background id later given to controller.SetBackGround is
                            // resolved to a path here and loaded as a sprite.
                            string tmpPath = UIStoryQuest.GetBackgroundImagePath(arg1);
                            if(!this.useAssetResources.ContainsKey(tmpPath))
                            {
                                this.useAssetResources.Add(tmpPath, AssetType.SPRITE);
                            }
                            break;
                        case COMMAND_ID.PlayVoice:
                            if(!this.waitPreLoadVoice.Contains(arg1))
                            {
                                this.waitPreLoadVoice.Add(arg1);
                            }
                            break;
                        case COMMAND_ID.PlaySE:
                            if(!this.waitPreLoadSE.Contains((SoundPlayer.SE)arg1))
                            {
                                this.waitPreLoadSE.Add((SoundPlayer.SE)arg1);
                            }
                            break;
                        case COMMAND_ID.PlayBGM:
                            if(!this.waitPreLoadBGM.Contains((SoundPlayer.BGM)arg1))
                            {
                                this.waitPreLoadBGM.Add((SoundPlayer.BGM)arg1);
                            }
                            break;
                        default:
                            break;
                    }
				}

				// Execution follows ascending id rather than JSON order; List.Sort is not stable,
				// so rows sharing an id may run in either order.
				this.scenarioMaster.Sort(delegate(ScenarioRow a, ScenarioRow b)
				{
					if (a.id < b.id) return (-1);
					if (a.id > b.id) return (1);
					return (0);
				});
			}

			// The scenario text is no longer needed once parsed, so it is released before the
			// referenced assets are loaded.
			ResourceManager.Instance.Unload( resourcePath );
            yield return this.StartCoroutine(this.LoadAssetBundleData(this.useAssetResources));
            yield return this.StartCoroutine(SoundPlayer.Instance.PreloadSceneResource(this.waitPreLoadBGM, this.waitPreLoadSE, null));

			this.controller.SetReady();

			// Started without waiting, so the fade-in below begins in the same frame as the first
			// command.
			this.StartCoroutine( this.ExecuteCommand() );

            if( this.uiStoryQuest.IsFadable == true )
            {
                LoadingManager.Instance.FadeIn( 0.1f, false );
            }
		}

        /// <summary>
        /// Turns ResourceManager's callback-based load into a coroutine by polling a flag set in
        /// the callback; the returned path array is not used.
        /// </summary>
        private IEnumerator LoadAssetBundleData(Dictionary<string, AssetType> _absolutePathes)
        {
            bool loadFinished = false;

            ResourceManager.Instance.GetAssetBundle( _absolutePathes, false, delegate(string[] pathes)
                    {
                        loadFinished = true;
                    });

            while (loadFinished == false)
            {
                yield return null;
            }
        }

        private void UnloadAssetBundleData()
        {
            // ResourceManager.Instance can be null during teardown, in which case nothing is
            // unloaded.
            if( ResourceManager.Instance == null)
            {
                return;
            }

            foreach(string path in this.useAssetResources.Keys)
            {
                ResourceManager.Instance.Unload( path );
            }
        }

        /// <summary>
        /// Each case either acts at once or yields until it is done, then progress moves on by one;
        /// an unknown command_id does nothing. An empty list notifies uiStoryQuest directly,
        /// skipping the voice stop and BGM restore in EndScenario.
        /// </summary>
        private IEnumerator ExecuteCommand()
		{
            if(this.scenarioMaster.Count <= 0)
            {
                this.uiStoryQuest.OnEndScenario( this.ScenarioId );
                yield break;
            }

            while(this.progress < this.scenarioMaster.Count)
			{
                ScenarioRow row = this.scenarioMaster[this.progress];
                switch( (COMMAND_ID)row.command_id)
                {
                    case COMMAND_ID.ShowCharacter:
                        // arg1 to arg6 go to SetCharacter unchanged, and arg7 picks the target.
                        this.controller.SetCharacter( row.arg7, row.arg1, row.arg2, row.arg3, row.arg4, row.arg5, row.arg6, null );
                        break;
                    case COMMAND_ID.FadeInCharacter:
                        // The speaker is reset to white and every other character is grayed before
                        // appearing.
                        this.controller.SetCharacterImageColor( row.arg7, Color.white );
                        this.controller.GrayscaleOtherCharacters( row.arg7 );
                        bool imageLoaded = false;
                        // arg6 is passed as 0 here because on this command it selects the entrance
                        // animation; execution waits for the image-load callback before animating.
                        this.controller.SetCharacter( row.arg7, row.arg1, row.arg2, row.arg3, row.arg4, row.arg5, 0, 
                                                      () =>
                                                      {
                                                          imageLoaded = true;
                                                      }
                                                    );
                        while(imageLoaded == false)
                        {
                            yield return null;
                        }

                        // arg6 0 and 1 slide in, with the fourth argument true and false
                        // respectively, and 2 fades in over 0.2 seconds; any other value shows the
                        // character with no animation.
                        if( row.arg6 == 0 )
                        {
                            yield return this.controller.SlideInCharacter( row.arg7, row.arg3, row.arg4, true, 2560.0f );
                        }
                        if( row.arg6 == 1)
                        {
                            yield return this.controller.SlideInCharacter( row.arg7, row.arg3, row.arg4, false, 2560.0f );
                        }
                        if( row.arg6 == 2 )
                        {
                            yield return this.controller.FadeInCharacter( row.arg7, 0.2f );
                        }
                        break;
                    case COMMAND_ID.HideCharacter:
                        this.controller.SetCharacterImageColor( row.arg7, Color.white );
                        this.controller.GrayscaleOtherCharacters( row.arg7 );
                        this.controller.ClearCharacter( row.arg7 );
                        break;
                    case COMMAND_ID.FadeOutCharacter:
                        // The arg6 mapping matches FadeInCharacter, and ClearCharacter runs after
                        // the animation whatever arg6 holds.
                        if( row.arg6 == 0 )
                        {
                            yield return this.controller.SlideOutCharacter(row.arg7, true, 2560.0f );
                        }
                        if( row.arg6 == 1)
                        {
                            yield return this.controller.SlideOutCharacter(row.arg7, false, 2560.0f) ;
                        }
                        if( row.arg6 == 2 )
                        {
                            yield return this.controller.FadeOutCharacter( row.arg7, 0.2f );
                        }
                        this.controller.ClearCharacter( row.arg7 );
                        break;
                    case COMMAND_ID.VibrateCharacter:
                        this.controller.VibrateCharacter( row.arg7 );
                        break;
                    case COMMAND_ID.JumpCharacter:
                        this.controller.JumpCharacter( row.arg7 );
                        break;
                    case COMMAND_ID.ShowText:
                        // Grays the others, sets the speaker as ShowCharacter does, shows name and
                        // body, and holds until the player taps.
                        this.controller.GrayscaleOtherCharacters( row.arg7 );
                        this.controller.SetCharacter( row.arg7, row.arg1, row.arg2, row.arg3, row.arg4, row.arg5, row.arg6, null );
                        this.controller.SetMessage( row.name, row.body );
                        yield return StartCoroutine(this.WaitForClick());
                        break;
                    case COMMAND_ID.HideText:
                        this.controller.ClearMessage();
                        break;
                    case COMMAND_ID.PlayVoice:
                        this.PlayVoice( row.arg1 );
                        break;
                    case COMMAND_ID.PlaySE:
                        this.PlaySE( row.arg1 );
                        break;
                    case COMMAND_ID.PlayBGM:
                        this.PlayBGM( row.arg1, row.arg2 );
                        break;
                    case COMMAND_ID.StopBGM:
                        this.StopBGM( row.arg2 );
                        break;
                    case COMMAND_ID.ShowBG:
                        this.controller.SetBackGround(row.arg1);
                        break;
                    case COMMAND_ID.HideBG:
                        this.controller.ClearBackGround();
                        break;
                    case COMMAND_ID.FadeIn:
                        yield return this.controller.FadeIn(row.arg1, row.arg2);
                        break;
                    case COMMAND_ID.FadeOut:
                        yield return this.controller.FadeOut(row.arg1, row.arg2);
                        break;
                    case COMMAND_ID.Switch:
                        // ShowChoices moves progress past the Choice rows, and WaitForChoice then
                        // jumps to the Case row matching the selection, so the ++ below starts
                        // that branch.
                        this.ShowChoices();
                        yield return StartCoroutine(this.WaitForChoice());
                        break;
                    case COMMAND_ID.Choice:
                        break;
                    case COMMAND_ID.EndSwitch:
                        break;
                    // A Case row reached in sequence is a no-op, because its branch is entered
                    // through SkipToCommand.
                    case COMMAND_ID.Case:
                        break;
                    case COMMAND_ID.EndCase:
                        // At the end of the chosen branch, progress jumps to the next EndSwitch
                        // and the ++ steps past it. For example, Switch, Choice, Choice, Case 1,
                        // text, EndCase, Case 2, text, EndCase, EndSwitch, text with choice 1 runs
                        // the first text and then the last.
                        this.SkipToCommand( COMMAND_ID.EndSwitch, -1 );
                        break;
                    case COMMAND_ID.WaitClick:
                        yield return StartCoroutine(this.WaitForClick());
                        break;
                    case COMMAND_ID.WaitSeconds:
                        // arg1 is a whole number of seconds.
                        yield return new WaitForSeconds((float)row.arg1);
                        break;
                    case COMMAND_ID.ShowSkip:
                        this.controller.SetSkipButton( true );
                        break;
                    case COMMAND_ID.EndSkip:
                        this.controller.SetSkipButton( false );
                        break;
                    case COMMAND_ID.DecideName:
                        this.ShowDecideName();
                        yield return StartCoroutine(this.WaitForDecideName());
                        break;
                    case COMMAND_ID.ClearAll:
                        this.controller.ClearCharacterAll();
                        this.controller.ClearMessage();
                        this.controller.SetSkipButton( false );
                        break;
                    case COMMAND_ID.EndScenario:
                        this.EndScenario();
                        // Leaves the coroutine right away so the EndScenario call after the loop
                        // does not run a second time.
                        yield break;
				}
                ++this.progress;
            }

            // Reached when progress runs past the last row, for example when the data has no
            // EndScenario row or no Case matched a choice.
            this.EndScenario();
		}

        private void EndScenario()
        {
            SoundPlayer.Instance.StopVoice();

            // BGM is restored only if a PlayBGM or StopBGM captured the earlier track and the
            // latest such command did not pass 1.
            if (this.beforeBGM != null && isBGMRestore)
            {
                SoundPlayer.Instance.SetBGM((SoundPlayer.BGM)this.beforeBGM);
            }
            this.uiStoryQuest.OnEndScenario( this._ScenarioId );
        }

        private IEnumerator WaitForClick()
        {
            // Shows the tap prompt and polls the controller's next flag each frame.
            this.controller.SetTapToNext( true );
            while(this.controller.NextButtonClicked == false)
            {
                yield return null;
            }

            // フレーム待ち → ボイスが重複してなったりすることが有る
            yield return null;

            // Stops any voice still playing so it does not run into the next line, then hides the
            // prompt.
            SoundPlayer.Instance.StopVoice();
            this.controller.SetTapToNext( false );
        }

        private void SkipToCommand(COMMAND_ID command, int _arg1 = -1)
		{
            // The scan starts at the current row, so a row that already matches stays put; if
            // nothing matches, progress ends at Count and the execution loop stops.
            while( this.progress < this.scenarioMaster.Count)
			{
                ScenarioRow row = this.scenarioMaster[this.progress];
	            if(row.command_id == (int)command && (_arg1 == -1 || row.arg1 == _arg1))//arg1が-1ならば一致確認をしない = すべての処理でEndSwitchまで飛ぶ
	            {
	                break;
	            }
                ++this.progress;
			}
		}

		private void ShowChoices()
		{
			List<string> choices = new List<string>();
            // Steps past the Switch row, then collects the body of each following Choice row in
            // order. For example, Switch, Choice "A", Choice "B", Case 1 gives ["A", "B"] with
            // progress left on Case 1.
            ++this.progress;
            while(this.progress < this.scenarioMaster.Count)
			{
                ScenarioRow row = this.scenarioMaster[this.progress];
                if(row.command_id != (int)StoryQuestCore.COMMAND_ID.Choice)
                {
                    break;
                }

                choices.Add(row.body);
                ++this.progress;
			}

			this.controller.SetChoices(choices);
		}

		private IEnumerator WaitForChoice()
		{
			// A SelectedChoice of 0 means nothing is chosen yet.
			while (this.controller.SelectedChoice == 0)
			{
				yield return null;
			}

            // Any nonzero selection is matched against Case arg1, so choosing 2 moves progress to
            // the first Case whose arg1 is 2.
            this.SkipToCommand( COMMAND_ID.Case, this.controller.SelectedChoice);
			yield return null;
		}

		private void ShowDecideName()
		{
			this.controller.ShowDecideName();
		}

		private IEnumerator WaitForDecideName()
		{
			// Holds the scenario until the controller reports that the name was decided, then
			// waits one more frame.
			while (this.controller.DecidedName == false)
			{
				yield return null;
			}

			yield return null;
		}

		private void PlaySE(int seId)
		{
			// Plays the sound effect attached to this component's GameObject.
			SoundPlayer.Instance.PlaySE((SoundPlayer.SE)seId,this.gameObject);
		}
        private void PlayVoice(int voiceId)
        {
        }
		private void PlayBGM(int bgmId, int ignoreRestore)
		{
            // Only the first PlayBGM or StopBGM records the track playing beforehand, so later BGM
            // commands keep that original value for EndScenario.
            if(this.beforeBGM == null)
            {
                this.beforeBGM = (SoundPlayer.BGM)SoundPlayer.Instance.currentBGM;
            }
			SoundPlayer.Instance.SetBGM((SoundPlayer.BGM)bgmId);
            // Only a value of 1 turns restoring off, any other value turns it back on, and the
            // last command run decides.
            if (ignoreRestore == 1)
            {
                this.isBGMRestore = false;
            }
            else
            {
                this.isBGMRestore = true;
            }
		}

		private void StopBGM(int ignoreRestore)
		{
            // This uses the same one-time capture and restore flag rule as PlayBGM.
            if(this.beforeBGM == null)
            {
                this.beforeBGM = (SoundPlayer.BGM)SoundPlayer.Instance.currentBGM;
            }
			SoundPlayer.Instance.StopBGM();
            if (ignoreRestore == 1)
            {
                this.isBGMRestore = false;
            }
            else
            {
                this.isBGMRestore = true;
            }
		}

		#endregion
    }
}
