/*
 * Runs one quest battle scene as a per-frame state machine. Init links the model, UI view, camera,
 * ultimate-burst and story controllers through the notification center and the scheduler, places
 * the player party, and enters the first phase. Update runs the effect manager and the scheduler
 * this controller is registered with. Run then dispatches on the model's current phase and, inside
 * a wave, on its wave sub-phase. Every transition goes through SetNextPhase or SetNextWavePhase,
 * which run the entry method, store the new phase and flush queued battle commands. Global
 * notifications and coroutines queue commands for hits, skills, bursts, defeats, the result screen
 * and wave changes.
 */
namespace Saga
{
    using Saga.Tutorials;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    

    /// <summary>
    /// Battle controller.
    /// </summary>
    public class BattleController : SingletonMonoBehaviour<BattleController>, IDisposable, NotifyHandler.INotifyListener, IScheduler, BattleUIView.IUIViewListener
    {
        /// <summary>
        /// Enable automatic action of PlayerCharacter AI 
        /// </summary>
        private bool autoActionSkillEnable = true;
        /// <summary>
        /// Enable automatic action of EnemyCharacter AI 
        /// </summary>
        private bool autoActionSkillEnableEnemy = true;

        /// <summary>
        /// Model
        /// </summary>
        public BattleModel model;

        /// <summary>
        /// The quest battle scene.
        /// </summary>
        public QuestBattleScene questBattleScene;

        /// <summary>
        /// View
        /// </summary>
        public BattleUIView uiView;

        /// <summary>
        /// The world view.
        /// </summary>
        public BattleWorldView worldView;

        /// <summary>
        /// The camera controller.
        /// </summary>
        public BattleCameraController cameraController;

        /// <summary>
        /// Ultimateburst Control 
        /// </summary>
        public UltimateburstController ultimateburstController;

        /// <summary>
        /// The story controller.
        /// </summary>
        public BattleStoryController storyController;

        // Wave開始時間
        private float waveInitTime = 0f;
        // Wave開始フェイズ
        private int waveInitPhase = 0;

        /// <summary>
        /// フィニッシングヒットが発動したcharacterId
        /// </summary>
        private string finishingActor;

        /// <summary>
        /// Auto ultimate counter
        /// </summary>
        private float autoUltimateCounter;
        
        /// <summary>
        /// Auto ultimate counter
        /// </summary>
        private float autoUltimateCounterEnemy;

        #region FPS計算

        /// <summary>
        /// Per-frame FPS samples gathered by CalcFPS since the last one-second average. The list is
        /// replaced with a new empty one each time an average is taken.
        /// </summary>
        private ArrayList fpss;
        /// <summary>
        /// Seconds accumulated since the last average. CalcFPS takes a new average once this passes
        /// 1.
        /// </summary>
        private float fpsDelta;
        /// <summary>
        /// Latest one-second FPS average, seeded with the first sample while it is still zero. It
        /// is passed to battleValuesTotals.GetParameter whenever wave results are reported.
        /// </summary>
        private float fpsAvg;

        #endregion

        /// <summary>
        /// 自動戦闘時にタップした時間
        /// </summary>
        private float autoCount;

        // スキル演出の終了コルーチン
        private Coroutine skillStartEndEffect;
        /// <summary>
        /// Non-null while the NextWave coroutine is running. NotifyNextWave uses it to ignore
        /// repeated next-wave requests, whether from the UI button or from the one-second auto-play
        /// timer in RunBattleWaveEnd.
        /// </summary>
        private Coroutine nextWaveCoroutine;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // Allocated in Awake rather than Init because Update calls CalcFPS every frame, and
            // Update can run before Init has been called.
            this.fpss = new ArrayList();
            this.fpsDelta = 0f;
            this.fpsAvg = 0f;
        }

        /// <summary>
        /// Initialize this scene.
        /// </summary>
        public void Init()
        {
            // A new ultimate-burst controller is built on every Init from the current model. The
            // public model field must therefore be assigned before Init; most of the methods below
            // dereference it without a check.
            this.ultimateburstController = new UltimateburstController();
            this.ultimateburstController.Init(this.model);

            // Both singletons are used twice below: once for the story controller, and again for
            // this controller's own registrations.
            NotificationCenter notificationCenter = Singleton<NotificationCenter>.Instance;
            Scheduler scheduler = Singleton<Scheduler>.Instance;

            // ストーリー演出のセットアップ
            if (this.model.BattleId != QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                    // Arena battles never get a story controller, so storyController stays null
                    // there and TutorialStory returns early.
                    this.storyController = new BattleStoryController();
                    // Init's return value decides whether story direction exists for this battle
                    // at all.
                    bool isSetupStory = this.storyController.Init(this.model);

                    if (isSetupStory)
                    {
                        // A working story controller sends to the UI view, is run by the
                        // scheduler, listens to model events, and observes the four boss-HP
                        // notifications. Dispose later removes it from the notification center
                        // before disposing it.
                        this.storyController.notify.AddListener(this.uiView);
                        scheduler.AddScheduler(this.storyController);
                        this.model.notify.AddListener(this.storyController);

                        // Observerの登録
                        notificationCenter.AddObserver(this.storyController, "GlobalNotifyBossHp75");
                        notificationCenter.AddObserver(this.storyController, "GlobalNotifyBossHp50");
                        notificationCenter.AddObserver(this.storyController, "GlobalNotifyBossHp25");
                        notificationCenter.AddObserver(this.storyController, "GlobalNotifyBossHp0");
                    }
                    else
                    {
                        // A failed setup is disposed at once and the field is cleared, so every
                        // later null check treats the battle as having no story.
                        this.storyController.Dispose();
                        this.storyController = null;
                    }
            }

            // Observerの登録
            notificationCenter.AddObserver(this, "GlobalNotifyAttackHitCheck");
            // This controller takes the hit, skill, burst and defeat notifications; the model, UI
            // view and camera controller take the rest. Dispose undoes all of these with
            // RemoveAllObserver on each receiver.
            notificationCenter.AddObserver(this, "GlobalNotifySkillCreate");
            notificationCenter.AddObserver(this, "GlobalNotifySkillCancel");
            notificationCenter.AddObserver(this, "GlobalNotifyUltimateburstEnd");
            notificationCenter.AddObserver(this, "GlobalNotifyUltimateBurst");
            notificationCenter.AddObserver(this, "GlobalNotifyDefeatCharacter");
            notificationCenter.AddObserver(this.model, "GlobalNotifyShowCharacterSerif");
            notificationCenter.AddObserver(this.model, "GlobalNotifyTresureCreate");
            notificationCenter.AddObserver(this.model, "GlobalNotifyTresureRemove");
            notificationCenter.AddObserver(this.model, "GlobalNotifyArrowCreate");
            notificationCenter.AddObserver(this.uiView, "GlobalNotifyShowDamageText");
            notificationCenter.AddObserver(this.uiView, "GlobalNotifyShowTresureItem");
            notificationCenter.AddObserver(this.uiView, "GlobalNotifyChangeUltimateButtonMode");
            notificationCenter.AddObserver(this.uiView, "GlobalNotifyUpdateBurstCombo");
            notificationCenter.AddObserver(this.cameraController, "GlobalNotifyCameraShake");
            notificationCenter.AddObserver(this.cameraController, "GlobalNotifyCameraBlur");
            notificationCenter.AddObserver(this.cameraController, "GlobalNotifyCameraUltimateburst");

            // UI側のListenerリストに自身を追加
            this.uiView.notify.AddListener(this);
            // The model notifies the UI view and the camera controller directly. The UI view in
            // turn sends button events back to this controller through the listener added just
            // above.
            this.model.notify.AddListener(this.uiView);
            this.model.notify.AddListener(this.cameraController);

            // 戦闘のロジック初期化
            BattleLogicManager logicManager = Singleton<BattleLogicManager>.Instance;
            // The logic manager must hold the model before any command is queued. RunBattleInit,
            // called below, already triggers ExecuteCommand through SetNextPhase.
            logicManager.SetBattleModel(this.model);
            if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                // Arena battles force auto play. This makes RunBattleWaveMain fire the player
                // side's ultimates and action skills by itself, just as it does for the enemy
                // side.
                model.autoPlay = true;
            }
            // エフェクトマネージャ初期化
            Singleton<EffectManager>.Instance.Initialize();

            // Scheduler登録
            scheduler.AddScheduler(Singleton<EffectManager>.Instance);
            // The controller is registered with the scheduler alongside the effect manager and the
            // camera controller. Dispose removes the same three.
            scheduler.AddScheduler(this);
            scheduler.AddScheduler(this.cameraController);

            // バトル初期化
            this.RunBattleInit();

            // FieldObject 同士の判定を除外する
            int fieldObjectLayer = LayerMask.NameToLayer("FieldObject");
            // Collisions between the FieldObject and CI_Image layers stay disabled for the rest of
            // the scene. No other method in this class turns them back on.
            int animCiLayer = LayerMask.NameToLayer("CI_Image");
            Physics.IgnoreLayerCollision(fieldObjectLayer, animCiLayer, true);
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Coroutines are stopped first. The battle-end, skill cut-in and wave coroutines all
            // read fields that this method sets to null further down.
            StopAllCoroutines();

            // Normal speed is restored because InitBattleWin slows time to 0.4, and the result
            // flow may be abandoned before it resets.
            Time.timeScale = 1f;

            // Pause解放
            if (this.model != null)
            {
                // Releases any skill-effect pause still held on the model when the scene is torn
                // down.
                model.Resume(Actor.PauseLevel.USE_SKILL_PAUSE);
                
                // Player actors are disposed only when BattleId is not -1. Inside that branch
                // isInvalidBattle is false, so each actor's Dispose always receives true.
                for(var i = 0; i < this.model.partyManager.playerParty.Count; i++)
                {
                    var isInvalidBattle = this.model.BattleId == -1;
                    var actor = this.model.partyManager.playerParty[i];

                    if (actor != null && !isInvalidBattle)
                    {
                        actor.Dispose(!isInvalidBattle);
                    }
                }
            }

            // エフェクトマネージャ解放
            Singleton<EffectManager>.Instance.Dispose();

            // ロジックマネージャ解放
            Singleton<BattleLogicManager>.Instance.Dispose();

            // Scheduler解除
            Scheduler scheduler = Singleton<Scheduler>.Instance;
            scheduler.RemoveScheduler(Singleton<EffectManager>.Instance);
            scheduler.RemoveScheduler(this);
            scheduler.RemoveScheduler(this.cameraController);
            // Besides removing the three schedulers registered in Init, this also calls the
            // scheduler's RemoveUpdate.
            scheduler.RemoveUpdate();

            // Observerの登録を解除
            NotificationCenter notificationCenter = Singleton<NotificationCenter>.Instance;
            // Removing all observers for each receiver also covers the ultimate-burst controller,
            // which is not registered with the notification center anywhere in this class.
            notificationCenter.RemoveAllObserver(this);
            notificationCenter.RemoveAllObserver(this.model);
            notificationCenter.RemoveAllObserver(this.uiView);
            notificationCenter.RemoveAllObserver(this.cameraController);
            notificationCenter.RemoveAllObserver(this.ultimateburstController);

            // UI側のListenerリストに登録していた自身を解除
            if (this.uiView != null)
            {
                // The views and the model are disposed only after their notification registrations
                // are gone.
                this.uiView.Dispose();
            }

			// waveの更新を止める
			if (this.model != null)
			{
				this.model.Dispose();
			}

            if (this.worldView != null)
            {
                this.worldView.Dispose();
            }

            if (this.cameraController != null)
            {
                this.cameraController.Dispose();
            }

            if (this.ultimateburstController != null)
            {
                this.ultimateburstController.Dispose();
            }

            if (this.storyController != null)
            {
                // The story controller is taken out of the notification center before disposal,
                // because its observers were added under its own reference in Init.
                notificationCenter.RemoveAllObserver(this.storyController);
                this.storyController.Dispose();
                this.storyController = null;
            }

            // Stops every running iTween animation, including any paused by NotifyPauseBattle.
            iTween.Stop();

            // The references are cleared after disposal; any method called afterwards on this
            // instance will find null fields.
            this.model = null;
            this.worldView = null;
            this.uiView = null;
            this.cameraController = null;
            this.ultimateburstController = null;
        }
        
        /// <summary>
        /// Runs once per frame in a fixed order: the effect manager first, then the scheduler
        /// (which includes this controller, the camera and the story controller), then the FPS
        /// sample.
        /// </summary>
        private void Update()
        {
            Singleton<EffectManager>.Instance.Run();
            Singleton<Scheduler>.Instance.Run();
            this.CalcFPS();
        }

        /// <summary>
        /// フェイズ管理（スクリプト限定）
        /// じゃんけん・格闘
        /// </summary>
        /// <param name="_phase">Phase.</param>
        public void SetNextPhase(BattleConst.QuestBattlePhase _phase)
        {
            // Re-requesting the current phase is a no-op, so its entry method and the command
            // flush do not run twice. For example, pressing pause while already paused does not
            // pause effects again.
            if (this.model.currentPhase == _phase)
            {
                return;
            }

            // Command実行
            this.model.nextPhase = _phase;
            this.ChangePhase();
        }

        /// <summary>
        /// 遷移したフェーズの初期化
        /// </summary>
        private void ChangePhase()
        {
            // Runs the entry action for the requested phase. BATTLE_WAVE, ARENA_BATTLE_START and
            // PLAY_STORY need no entry work here.
            switch (this.model.nextPhase)
            {
                case BattleConst.QuestBattlePhase.BATTLE_WAVE:
                    {
                        // Wave
                        break;
                    }

                case BattleConst.QuestBattlePhase.PAUSE:
                    {
                        // UI中断
                        this.InitPaues();
                        break;
                    }

                case BattleConst.QuestBattlePhase.RESUME:
                    {
                        // Wave再開
                        this.InitResume();
                        break;
                    }

                case BattleConst.QuestBattlePhase.ULTIMATE_BURST:
                    {
                        // Ultimateburst
                        this.InitUltimateburst();
                        break;
                    }
                case BattleConst.QuestBattlePhase.BATTLE_WIN:
                    {
                        // 勝利
                        this.InitBattleWin();
                        break;
                    }

                case BattleConst.QuestBattlePhase.BATTLE_LOSE:
                    {
                        // 敗北
                        this.InitBattleLose();
                        break;
                    }
                case BattleConst.QuestBattlePhase.ARENA_BATTLE_START:
                    {
                        break;
                    }

                case BattleConst.QuestBattlePhase.PLAY_STORY:
                    {
                        // ストーリー会話
                        break;
                    }
            }

            // This reads nextPhase after the entry method has run, because entry methods may
            // request another phase. For example, RESUME calls InitResume, which sets nextPhase to
            // BATTLE_WAVE through SetNextPhase. That inner call completes first, and this outer
            // assignment then also stores BATTLE_WAVE, so the battle ends up in BATTLE_WAVE.
            this.model.currentPhase = this.model.nextPhase;

            // Command実行
            var logicManager = Singleton<BattleLogicManager>.Instance;
            // Queued battle commands are flushed right after each phase change, so commands queued
            // by the entry method take effect in the same frame.
            logicManager.ExecuteCommand(this.model);

            // Actor側のUpdateを削除
            this.model.RemoveActorUpdate();
        }

        /// <summary>
        /// Per-frame work for the current phase. Only BATTLE_WAVE and BATTLE_WIN call anything, and
        /// RunBattleWin has no body. Queued commands are flushed on every call, whatever the phase.
        /// </summary>
        public void Run()
        {
            // 現状のフェーズ処理を実行
            switch (this.model.currentPhase)
            {
                case BattleConst.QuestBattlePhase.BATTLE_WAVE:
                    {
                        // Wave
                        this.RunBattleWave();
                        break;
                    }

                case BattleConst.QuestBattlePhase.PAUSE:
                    {
                        // UI中断
                        break;
                    }

                case BattleConst.QuestBattlePhase.RESUME:
                    {
                        // Wave再開
                        break;
                    }

                case BattleConst.QuestBattlePhase.ULTIMATE_BURST:
                    {
                        // Ultimateburst
                        break;
                    }

                case BattleConst.QuestBattlePhase.BATTLE_WIN:
                    {
                        // 勝利
                        this.RunBattleWin();
                        break;
                    }

                case BattleConst.QuestBattlePhase.BATTLE_LOSE:
                    {
                        // 敗北
                        break;
                    }

                case BattleConst.QuestBattlePhase.ARENA_BATTLE_START:
                    {
                        // 開始
                        break;
                    }

                case BattleConst.QuestBattlePhase.PLAY_STORY:
                    {
                        // ストーリー会話
                        break;
                    }
            }

            // Command実行
            var logicManager = Singleton<BattleLogicManager>.Instance;
            logicManager.ExecuteCommand(this.model);

            // Actor側のUpdateを削除
            this.model.RemoveActorUpdate();
        }

        /// <summary>
        /// UI中断の初期化
        /// </summary>
        public void InitPaues()
        {
            // 戦闘を停止
            this.model.Pause(Actor.PauseLevel.UI_PAUSE, null);

            // エフェクトを停止
            Singleton<EffectManager>.Instance.OnPause();
        }

        /// <summary>
        /// Wave再開の初期化
        /// </summary>
        public void InitResume()
        {
            // 戦闘を再開
            this.model.Resume(Actor.PauseLevel.UI_PAUSE);

            // 演出を再開
            Singleton<EffectManager>.Instance.OnResume();

            // ポーズ画面から戻す時は、Wave_Mainから再開する
            this.SetNextPhase(BattleConst.QuestBattlePhase.BATTLE_WAVE);
        }

        /// <summary>
        /// Ultimateburstの初期化
        /// </summary>
        public void InitUltimateburst()
        {   
            // Stores the phase that was active when the burst began, so the ultimate-burst
            // controller knows where to return when it finishes.
            this.ultimateburstController.preGamePhase = this.model.currentPhase;
            // Starts the burst's own phase sequence. When it ends, the burst controller reports
            // through GlobalNotifyUltimateburstEnd.
            this.ultimateburstController.SetNextPhase(UltimateburstController.Phase.ULTIMATEBURST_START);

            // The start sound plays here, once per burst, after the controller's own phase has
            // been set.
            SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_START);
        }

        /// <summary>
        /// ストーリー会話フェイズの開始
        /// </summary>
        public void InitPlayStory()
        {
            this.SetNextPhase(BattleConst.QuestBattlePhase.PLAY_STORY);
        }

        /// <summary>
        /// ストーリー会話フェイズの終了
        /// </summary>
        public void ExitPlayStory()
        {
            // If a burst was started during a story scene, its return phase is redirected to
            // BATTLE_WAVE, so the burst does not end by going back into the story that has just
            // closed.
            if (this.ultimateburstController.preGamePhase == BattleConst.QuestBattlePhase.PLAY_STORY)
            {
                this.ultimateburstController.preGamePhase = BattleConst.QuestBattlePhase.BATTLE_WAVE;
            }

            // While a burst is playing, the phase is left alone. GlobalNotifyUltimateburstEnd will
            // switch to the corrected return phase instead.
            if (this.model.currentPhase == BattleConst.QuestBattlePhase.ULTIMATE_BURST)
            {
                return;
            }

            // Ends the story phase; RunBattleWave resumes on the next scheduler pass.
            this.SetNextPhase(BattleConst.QuestBattlePhase.BATTLE_WAVE);
        }
        /// <summary>
        /// 勝利の初期化
        /// </summary>
        public void InitBattleWin()
        {
            // The win is played in slow motion. WaitForSeconds counts scaled time, so
            // BattleEndProgress's first 1.0 second wait lasts about 2.5 real seconds at 0.4 before
            // it sets the scale back to 1.
            Time.timeScale = 0.4f;
            // Started by name, so StopAllCoroutines in Dispose can end it.
            this.StartCoroutine("BattleEndProgress", BattleConst.Judge.WIN);
        }

        /// <summary>
        /// 敗北の初期化
        /// </summary>
        public void InitBattleLose()
        {
            // Normal speed is set for the loss sequence in case a slowed scale is still active.
            Time.timeScale = 1f;
            BattleConst.Judge judge = BattleConst.Judge.FAILED;

            // 時間による敗北の場合
            if (this.model.waveTimer <= 0f)
            {
                // A loss with the wave timer at zero is reported as TIMEOUT; otherwise it stays
                // FAILED, which covers a wiped party.
                judge = BattleConst.Judge.TIMEOUT;
            }

            this.StartCoroutine("BattleEndProgress", judge);
        }

        /// <summary>
        /// Wave中の処理
        /// </summary>
        public void RunBattleWave()
        {
            // Dispatches on the wave sub-phase. Boss battles use their own entry sequence because
            // their camera timing and formation differ.
            switch (this.model.currentWavePhase)
            {
                case BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT:
                    {
                        // Wave初期化
                        if (this.model.BattleId == QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE)
                        {
                            this.RunBattleWaveInitBossBattle();
                        }
                        else
                        {
                            this.RunBattleWaveInit();
                        }

                        break;
                    }

                case BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN:
                    {
                        // Wave中
                        this.RunBattleWaveMain();
                        break;
                    }

                case BattleConst.QuestBattleWavePhase.BATTLE_WAVE_END:
                    {
                        // Wave終了
                        this.RunBattleWaveEnd();
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            // パッシブスキル実行
            var logicManager = Singleton<BattleLogicManager>.Instance;
            // Passive-skill processing in the logic manager runs on every wave frame, whichever
            // sub-phase is active.
            logicManager.RunPassivSkill();
        }

        /// <summary>
        /// 戦闘勝利
        /// </summary>
        public void RunBattleWin()
        {
        }

        /// <summary>
        /// 戦闘終了
        /// </summary>
        private IEnumerator BattleEndProgress(BattleConst.Judge _judge)
        {
            // Shared end-of-battle flow. It reports the final wave's statistics, sends the battle
            // result, waits for the response, stages the win or loss presentation, and waits until
            // the result view reaches its END step.
            LoadingManager.Instance.ShowLoading(0f);

            bool isLevelup = GameManager.GetPlayer().isLevelup;

            // The final wave ends here rather than in InitBattleWaveEnd, so its statistics are
            // reported here. The first argument is 90 minus the remaining timer; with 35.5 left it
            // is 54.5. The totals are cleared afterwards so they are not counted twice.
            var _param = model.battleValuesTotals.GetParameter(90f - model.waveTimer, fpsAvg);
            questBattleScene.process.WaveEnd(_param);
            model.battleValuesTotals.Clear();

            // Hides the burst name display if it exists in the scene, so it does not stay over the
            // result presentation.
            GameObject burstNameObj = GameObject.Find("UIRoot/BurstName");
            if(burstNameObj != null)
            {
                burstNameObj.SetActive(false);
            }
            
            Dictionary<string, object> param = null;

            if (_judge == BattleConst.Judge.WIN)
            {
                // 勝利演出開始
                // カメラ位置を変更

                // カメラ最終位置
                Vector3 endCameraPos = model.GetNowWavePosition();

                // Five winner spots placed around the final wave position. Slot 0 goes to the
                // actor that landed the finishing blow; the others are filled in party order
                // starting at slot 1.
                var defeatPositions = new []
                {
                    new Vector3(1.1f, 0f, -1.4f) + endCameraPos,
                    new Vector3(1.19f, 0f, 0.61f) + endCameraPos,
                    new Vector3(0.5f, 0f, -2.8f) + endCameraPos,
                    new Vector3(-1.13f, 0f, -1.11f) + endCameraPos,
                    new Vector3(-2.04f, 0f, -2.96f) + endCameraPos
                };
                // The result sent to the process carries an integer "judge" and the model's "star"
                // rating. Crusade battles then add their own entries through the ref parameter.
                param = new Dictionary<string, object>() { { "judge", (int)BattleConst.Judge.WIN }, { "star", model.GetResultStar() } };

                if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_CRUSADE)
                {
                    model.AddCrusadeParam(ref param);
                }
                    
                // The result is submitted first; the one-second slow-motion pause below overlaps
                // the wait for the response.
                questBattleScene.process.BattleEnd(param);

                Vector3 pos = defeatPositions[0];
                yield return new WaitForSeconds(1.0f);

                // Normal speed returns after the first slowed second of the win.
                Time.timeScale = 1.0f;

                // API待ち
                while (!questBattleScene.process.readyForStart)
                {
                    yield return null;
                }

                // 報酬を計算
                this.uiView.SetUpResultView(_judge, this.questBattleScene);

                // The loading indicator is hidden only after the result view has been set up from
                // the response.
                LoadingManager.Instance.HideLoading();

                // Waits until no treasure items remain in the UI or in use, the enemy party counts
                // as defeated, and no defeat effect is still playing. This keeps the pose scene
                // from cutting off drops or death animations.
                while (this.uiView.GetTresureItemCount() > 0 || this.model.UseTresureCount() > 0 ||
                       !this.model.IsDefeatParty(CharacterConst.PartyType.ENEMY) || this.model.IsActiveDefeatEffect())
                {
                    yield return null;
                }

                // The wave counter and the boss HP gauge's parent are hidden before the camera
                // moves to the winners.
                this.uiView.waveCount.gameObject.SetActive(false);
                this.uiView.bossHpGuage.gameObject.transform.parent.gameObject.SetActive(false);

                // カメラ位置を設定
                Vector3 cameraPos = this.cameraController.BattleWinEvent(pos);

                // A zero vector from BattleWinEvent is treated as "no position given". The camera
                // target then falls back to 2 units along +x from slot 0.
                if (cameraPos.magnitude == 0f)
                {
                    cameraPos = pos + new Vector3(2.0f, 0f, 0f);
                }

                // The look target's height is forced to 1, so winners turn on a level plane rather
                // than tilting toward the camera.
                cameraPos.y = 1f;

                // キャラクターを左右に整列
                var commands = new List<BattleCommand>();
                int positionIndex = 1;
                var playParty = this.model.partyManager.playerParty;
                for(var i = 0; i < playParty.Count; i++)
                {
                    var actor = playParty[i];
                    pos = actor.controller.Position;
                    pos.y = 1f;

                    if (actor == null)
                    {
                        continue;
                    }

                    // Disabled party members are skipped: they get no win animation and take no
                    // slot.
                    if (!actor.controller.IsEnable())
                    {
                        continue;
                    }

                    var characterModel = actor.model as CharacterBaseModel;
                    var characterView = actor.view as CharacterBaseView;

                    // Ailments and effect parameters are cleared (with true, unlike the false used
                    // between waves) before the win animation, so no status visuals remain in the
                    // pose.
                    characterModel.RemoveAllAilment(true);
                    characterModel.RemoveAllEffectParam(true);
                    characterModel.SetAnimation(CharacterConst.CharacterState.WIN);
                    characterView.NotifyLookAt(cameraPos);

                    // Characters with the ODIN aviation type have their movement effect hidden
                    // during the win pose.
                    if (characterModel.info.aviation == CharacterConst.Aviation.ODIN)
                    {
                        characterView.moveEffect.gameObject.SetActive(false);
                    }

                    // Example with three enabled members where the second one landed the finishing
                    // blow: the first goes to slot 1, the second to slot 0 with its win voice, and
                    // the third to slot 2.
                    if (actor.ActorId == this.finishingActor)
                    {
                        characterView.transform.position = defeatPositions[0];
                        SoundPlayer.Instance.PlayCharacterVoice(characterModel.info.characterId, CharacterConst.VoiceType.WIN, false, characterView.gameObject);
                    }
                    else
                    {
                        characterView.transform.position = defeatPositions[positionIndex];
                        ++positionIndex;
                    }
                }

                // 敵キャラクターを非表示
                var enemyParty = this.model.partyManager.enemyParty;
                // Every enemy view is deactivated, so only the winners remain on screen.
                for (var i = 0; i < enemyParty.Count; i++)
                {
                    var actor = enemyParty[i];
                    var view = actor.view as CharacterBaseView;
                    view.gameObject.SetActive(false);
                }

                Singleton<BattleLogicManager>.Instance.AddRange(commands);
                
                // The clear BGM starts before the 2.2 second pose (at normal speed) that precedes
                // the result view.
                SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.QUEST_CLEAR);

                yield return new WaitForSeconds(2.2f);

                // The result view is shown and blocked. The block is lifted only at the end of
                // this coroutine, after the level-up check.
                this.uiView.ShowResultView();
                this.uiView.SetResultViewBlock(true);

                SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_WIN);
                // The loop also ends if uiView becomes null, so the coroutine does not spin on a
                // disposed view.
                while (this.uiView != null && this.uiView.resultView.step != ResultUIView.Step.END)
                {
                    yield return null;
                }
            }
            else
            {
                // The result sent to the process says FAILED with zero stars for both failure
                // kinds. The original _judge, which may be TIMEOUT, is still passed to the result
                // view below.
                param = new Dictionary<string, object>() { { "judge", (int)BattleConst.Judge.FAILED }, { "star", 0 } };
                
                if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_CRUSADE)
                {
                    model.AddCrusadeParam(ref param);
                }

                // Player experience is read before and after the battle-end exchange; the gained
                // amount is the difference. For example, 1200 before and 1350 after gives
                // RewardExpPlayer 150.
                int playerExp = model.player.exp;
                questBattleScene.process.BattleEnd(param);

                while (!questBattleScene.process.readyForStart)
                {
                    yield return null;
                }
                model.RewardExpPlayer = model.player.exp - playerExp;

                uiView.SetUpResultView(_judge, questBattleScene);
                LoadingManager.Instance.HideLoading();

                // A fixed 2 second delay comes before the defeat result view appears.
                yield return new WaitForSeconds(2.0f);

                uiView.ShowResultView();
                uiView.SetResultViewBlock(true);

                SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_LOSE);
                while (this.uiView != null && this.uiView.resultView.step != ResultUIView.Step.END)
                {
                    yield return null;
                }               
            }

            // Both branches meet here. After half a second, a level-up recorded by the result view
            // triggers the feature-unlock check before the view is unblocked.
            yield return new WaitForSeconds(0.5f);
            if (uiView.resultView.isLevelUp)
            {
                this.questBattleScene.CheckUnlockFeature();
            }

            this.uiView.SetResultViewBlock(false);
        }

        public void ShowFollowPopup(OtherPlayer _player)
        {
            // The popup is reparented under the battle UI and keeps its local layout, because
            // worldPositionStays is false.
            FollowConfirmPopup popup = FollowConfirmPopup.Show(_player);
            popup.transform.SetParent(this.uiView.transform, false);
        }



        /// <summary>
        /// Wave開始直前の初期化
        /// </summary>
        private void RunBattleInit()
        {
            // Wave開始位置セット
            model.SetWavePositions(this.worldView.field);
            // The camera target starts 5.5 units left of the first wave position, raised by 0.08
            // and moved 0.1 toward -z.
            Vector3 wavePosition = model.GetNowWavePosition();
            wavePosition.x -= 5.5f;

            // カメラターゲット生成
            this.cameraController.CreateCameraTarget(this.worldView.field, new Vector3(wavePosition.x, wavePosition.y + 0.08f, wavePosition.z - 0.1f));

            // キャラの初期箇所
            int power = 0;
            // The formation is laid out around the first wave position before any hero position is
            // read from it.
            model.partyManager.InitFormationPosition(model.GetNowWavePosition());
            for (int i = 0; i < model.partyManager.playerParty.Count; i++)
            {
                Actor actor = model.partyManager.playerParty[i];
                CharacterBaseController controller = actor.controller as CharacterBaseController;
                Vector3 heroPosition = new Vector3();
                // Boss battles use boss formation slots shifted 3 units left. Arena and normal
                // battles use their own slots shifted 5.5 units left, so normal-wave heroes start
                // off to the side and walk into place in InitBattleWaveInit.
                if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE)  // ボスバトルかどうか
                {
                    heroPosition = this.model.partyManager.GetHeroFormationBossBattlePosition(i);
                    heroPosition.x -= 3.0f;
                }
                else
                {
                    if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
                    {
                        heroPosition = this.model.partyManager.GetHeroFormationArenaBattlePosition(i);
                    }
                    else
                    {
                        heroPosition = this.model.partyManager.GetFormationPosition(actor.ActorId, controller.model.partyType, controller.model.info.type);
                    }
                    heroPosition.x -= 5.5f;
                }

                controller.model.SetPosition(heroPosition.x, heroPosition.y, heroPosition.z);
                controller.view.SetDust();

                power += controller.model.info.totalPower;

                // The stored damage is applied as a negative HP change, so HP lost earlier carries
                // into this battle. For example, damage 120 becomes AddHp(-120).
                this.UpdateCharacterHP(actor, -controller.model.info.damage, controller.model.info.currentSkillPoint);

                if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE)
                {
                    // In boss battles each hero's logic is replaced with the boss-battle AI, built
                    // from the shared model and the hero's own model.
                    actor.logic = new BossBattleCharacterAI(model, controller.model);
                }
            }

            // The player's ultimate gauge gets its charge interval and a starting amount that
            // depends on the battle id.
            this.model.ultimateInterval = CalculateBattle.UltimateburstChageTime();
            this.model.AddUltimatePoint(CalculateBattle.UltimateburstStartPoint(this.model.BattleId));

            // Arena battles enter ARENA_BATTLE_START, where Run does no per-phase work; other
            // battles go straight to BATTLE_WAVE.
            if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                this.SetNextPhase(BattleConst.QuestBattlePhase.ARENA_BATTLE_START);
            }
            else
            {
                this.SetNextPhase(BattleConst.QuestBattlePhase.BATTLE_WAVE);
            }

            // The wave sub-phase is set up whatever the top phase is, so the first wave's enemies
            // are always placed here.
            this.SetNextWavePhase(BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT);
        }

        /// <summary>
        /// キャラクターの現在HPを更新
        /// </summary>
        private void UpdateCharacterHP(Actor _actor, int _damage, int _skillPoint)
        {
            // The cast yields null for actors whose model is not a CharacterBaseModel; those
            // actors are left untouched.
            CharacterBaseModel charaModel = _actor.model as CharacterBaseModel;

            if (charaModel == null)
            {
                return;
            }

            charaModel.AddHp(_damage);
            // An actor brought to zero HP or below by the carried damage is marked defeated
            // through its listeners, and its view's defeat-end flag is set.
            if (charaModel.currentHp <= 0)
            {
                charaModel.notify.Notify<CharacterBaseModel.IChangeParamListener>((_listener) =>
                    {
                        _listener.NotifyInitDefeat();
                    });

                CharacterBaseView charaView = _actor.view as CharacterBaseView;

                if (charaView != null)
                {
                    charaView.isDefeatEnd = true;
                }
            }
            // The skill charge interval is recalculated for every actor that reaches this point,
            // defeated or not.
            charaModel.skillInterval = CalculateCharacterBase.SkillChageTime(charaModel);

            // The skill gauge is refilled from the character info's stored amount rather than from
            // the _skillPoint parameter.
            charaModel.AddSkillPoint(charaModel.info.currentSkillPoint);
        }

        /// <summary>
        /// フェイズ管理（スクリプト限定）
        /// 格闘専用フェイズ
        /// </summary>
        /// <param name="_phase">Phase.</param>
        public void SetNextWavePhase(BattleConst.QuestBattleWavePhase _phase)
        {
            // Unlike SetNextPhase there is no equality check, so requesting the current sub-phase
            // runs its entry method again.
            this.model.nextWavePhase = _phase;
            this.ChangeWavePhase();
        }

        /// <summary>
        /// 遷移したフェーズの初期化
        /// </summary>
        private void ChangeWavePhase()
        {
            // Entry actions for the wave sub-phases. The value stored afterwards is again read
            // from nextWavePhase, so an entry method that requests another sub-phase wins.
            switch (this.model.nextWavePhase)
            {
                case BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT:
                    {
                        this.InitBattleWaveInit();
                        break;
                    }

                case BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN:
                    {
                        this.InitBattleWaveMain();
                        break;
                    }

                case BattleConst.QuestBattleWavePhase.BATTLE_WAVE_END:
                    {
                        this.InitBattleWaveEnd();
                        break;
                    }
            }

            // The sub-phase is stored only after its entry method has run, so code inside
            // InitBattleWaveInit still sees the previous sub-phase.
            this.model.currentWavePhase = this.model.nextWavePhase;

            // Command実行
            var logicManager = Singleton<BattleLogicManager>.Instance;
            // As in ChangePhase, queued commands are flushed immediately after each sub-phase
            // change.
            logicManager.ExecuteCommand(this.model);

            // Actor側のUpdateを削除
            this.model.RemoveActorUpdate();
        }

        #region BATTLE_WAVE_INIT

        /// <summary>
        /// Wave中の初期化
        /// </summary>
        public void InitBattleWaveInit()
        {
            // FieldObject 同士の判定を除外する
            int fieldObjectLayer = LayerMask.NameToLayer("FieldObject");
            // Collisions between FieldObject colliders are turned off while actors walk into
            // formation. They are turned back on at the end of RunBattleWaveInit or
            // RunBattleWaveInitBossBattle.
            Physics.IgnoreLayerCollision(fieldObjectLayer, fieldObjectLayer, true);

            // The first wave's formation was already laid out in RunBattleInit; later waves
            // rebuild it around the new wave position.
            if (this.model.waveCount != 1)
            {
                this.model.partyManager.InitFormationPosition(this.model.GetNowWavePosition());
            }

            // 敵キャラの初期化
            BattlePartyManager partyManager = model.partyManager;
            Vector3 position = new Vector3();
            int enemyPower = 0;
            float scale = 1f;
            // The enemy party is replaced by the stacked party indexed by the current waveCount.
            // NextWave increments the count before re-entering this sub-phase.
            partyManager.ResetParty(CharacterConst.PartyType.ENEMY);
            partyManager.enemyParty = partyManager.enemyStackParty[this.model.waveCount];
            float actionRate = 1f;
            for (int i = 0; i < partyManager.enemyParty.Count; i++)
            {
                Actor actor = partyManager.enemyParty[i];
                CharacterBaseController controller = actor.controller as CharacterBaseController;
                // Enemies already defeated are skipped and are not counted in enemyPower.
                if (controller.model.IsDefeat())
                {
                    continue;
                }
                controller.view.SetActive(true);
                controller.view.SetDust();
                // Each enemy is given an equal share of the reward mana; for example, 100 mana
                // over 4 enemies gives each enemy 25.
                controller.model.SetParamMana(this.model.RewardMana / this.model.TotalEnemiesNum);

                Animator animator = controller.view.GetComponent<Animator>();
                // Each idle animation starts at a random point between 0 and 0.9 of its length, so
                // enemies do not move in step.
                animator.Play("wait_switch", 0, UnityEngine.Random.Range(0f, 0.9f));
                float attackChageTime = CalculateCharacterBase.AttackChageTime(controller.model);
                controller.model.SetAttackInterval(attackChageTime);

                // Action timers are staggered by party order: the first enemy keeps its delta, the
                // second is multiplied by 0.9, the third by 0.8, and so on.
                controller.model.actionDeltaTime *= actionRate;
                actionRate -= 0.1f;

                if (this.model.BattleId == QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE) // ボスバトルかどうか
                {
                    actor.logic = new BossBattleCharacterAI(model, controller.model);

                    // The boss scale found so far is passed on, so enemies after the boss in the
                    // list are placed using that scale.
                    position = partyManager.GetEnemyFormationBossBattlePosition(i, scale);

                    if (controller.model.info.IsBoss)
                    {
                        controller.model.SetScale(controller.model.info.scale);
                        if (controller.model.info.scale != 1f)
                        {
                            // A scaled boss is pushed along x by scale times its character
                            // controller radius; for example, scale 2 with radius 0.5 moves it 1
                            // unit.
                            position.x += controller.model.info.scale * controller.view.GetCharacterController.radius;
                        }
                        controller.model.SetPosition(position.x, position.y, position.z);
                        controller.model.SetFormationPosition(position);
                        // In boss battles the camera controller is used as a BossCameraController
                        // and is given the quest's camera id, the boss view and the boss model.
                        int cameraId = Singleton<Quest>.Instance.cameraId;
                        var controller2 = this.cameraController as BossCameraController;
                        controller2.SetBossCameraId((BattleConst.QuestBattleBossCameraId)cameraId);
                        controller2.SetBossView(controller.view);
                        controller2.SetBossModel(controller.model);
                        scale = controller.model.info.scale;
                    }
                    else
                    {
                        controller.model.SetPosition(position.x, position.y, position.z);
                        controller.model.SetFormationPosition(position);
                        // Non-boss enemies in boss battles start in the BURST animation state.
                        controller.model.SetAnimation(CharacterConst.CharacterState.BURST);
                    }
                }
                else
                {
                    Vector3 heroPosition = Vector3.zero;
                    if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
                    {
                        heroPosition = this.model.partyManager.GetEnemyFormationArenaBattlePosition(i);
                    }
                    else
                    {
                        heroPosition = partyManager.GetFormationPosition(actor.ActorId, CharacterConst.PartyType.ENEMY, controller.model.info.type);
                    }
                    // Normal and arena enemies spawn 5.5 units right of their formation slot.
                    // Their formation and view destination are set to the slot itself, so they
                    // walk in from the right, mirroring the heroes.
                    position = new Vector3(heroPosition.x, heroPosition.y, heroPosition.z);
                    position.x += 5.5f;
                    controller.model.SetPosition(position.x, position.y, position.z);
                    controller.model.SetFormationPosition(heroPosition);
                    controller.view.Destination = heroPosition;
                }
                enemyPower += controller.model.info.totalPower;
            }
            // In arena battles the enemy ultimate gauge is reset and charged, and the enemy side's
            // burst skill data is added each time a wave starts.
            if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                model.ultimateIntervalEnemy = CalculateBattle.UltimateburstChageTime();
                model.AddUltimatePointEnemy(CalculateBattle.UltimateburstStartPoint(model.BattleId));
                this.ultimateburstController.AddSkillData(CharacterConst.PartyType.ENEMY);
            }

            // Only the first wave fades in from loading; later waves reset the enemy wave count
            // instead.
            if (this.model.waveCount == 1)
            {
                LoadingManager.Instance.FadeIn(0.2f, false);
            }
            // Wave開始の時は回復させない
            else
            {
                this.model.ResetEnemyWaveCount();
            }

            // 戦闘開始時はカメラが自動で動かない
            if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                // Arena battles start the battle-start camera straight away and skip all of the
                // player setup below, including model.WaveInit.
                StartCoroutine(this.cameraController.RunBattleStartCamera());
            }
            else
            {
                actionRate = 1f;
                var playerParty = this.model.partyManager.playerParty;
                for (var i = 0; i < playerParty.Count; i++)
                {
                    var actor = playerParty[i];

                    if (actor == null)
                    {
                        continue;
                    }

                    if (!actor.controller.IsEnable())
                    {
                        continue;
                    }
                    var characterModel = actor.model as CharacterBaseModel;
                    // Outside boss battles, heroes get a wave-move order to their formation slot,
                    // which also becomes their new formation position. Boss-battle heroes are
                    // moved later in RunBattleWaveInitBossBattle.
                    characterModel.ResetFormationPosition();
                    if (model.BattleId != QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE)
                    {
                        var startPos = this.model.partyManager.GetFormationPosition(actor.ActorId, characterModel.partyType, characterModel.info.type);
                        characterModel.ChangePhaseWaveMove(startPos.x, startPos.y, startPos.z);
                        characterModel.SetFormationPosition(startPos);
                    }
                    if (characterModel != null)
                    {
                        // Each hero's next action is set to 0 at the start of the wave.
                        characterModel.SetNextAction(0);
                    }

                    // From the second wave on, heroes recover by their grade's heal rate, as a
                    // percentage of AffectHP. For example, AffectHP 2000 with rate 30 heals 600.
                    // They also gain skill gauge, and their heavy point is reset.
                    if (this.model.waveCount != 1)
                    {
                        var data = GameManager.Instance.master.BattleMaster.Data;
                        var waveData = data.gradeWaveHealRate.Find(x => x.grade == characterModel.info.grade);
                        if (waveData != null)
                        {
                            characterModel.Heal(string.Empty, (int)(characterModel.AffectHP() * waveData.hp / 100f));
                            characterModel.AddSkillPoint(waveData.skillGauge);
                        }

                        characterModel.heavyPoint = 0;

                    }
                    else
                    {
                        // On the first wave only, the attack interval is computed from the
                        // character; later waves keep the interval already in place.
                        float attackChageTime = CalculateCharacterBase.AttackChageTime(characterModel);
                        characterModel.SetAttackInterval(attackChageTime);
                    }

                    // Hero action timers are staggered by 1, 0.9, 0.8 and so on, the same way
                    // enemies are above.
                    characterModel.SetAttackDeltaMax();
                    characterModel.actionDeltaTime *= actionRate;
                    actionRate -= 0.1f;
                }

                // Damage増加ステータス(武器効果よりパッシブスキル効果が先なので)
                if (this.model.waveCount == 1 && model.BattleId != QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE)
                {
                    // On the first wave of non-boss battles, player passives fire here, during
                    // entry. Boss battles fire them in RunBattleWaveInitBossBattle, and arena
                    // battles in RunBattleWaveInit case 3.
                    this.UsePassiveSkill(CharacterConst.PartyType.PLAYER);
                }

                this.model.WaveInit();
            }


            // Resets the step counter, so the frame-driven entry sequence in RunBattleWaveInit
            // starts from step 0 for every wave.
            this.waveInitPhase = 0;
        }

        /// <summary>
        /// Waveの開始空間
        /// </summary>
        public void RunBattleWaveInit()
        {
            // Frame-driven entry steps, advanced by waveInitPhase and timed by waveInitTime
            // counting down with Time.deltaTime: prepare, start the camera and banner, wait, walk
            // to formation and fire passives, wait, then enter WAVE_MAIN.
            switch (this.waveInitPhase)
            {
                // カメラを準備
                case 0:
                    {
                        if (model.BattleId != QuestEnvironmentSetting.BATTLE_ID_ARENA)
                        {
                            // Outside the arena, step 1 waits half a second before the camera move
                            // starts.
                            this.waveInitTime = 0.5f;
                        }
                        this.waveInitPhase++;
                        break;
                    }
                // カメラ移動開始
                case 1:
                    {
                        this.waveInitTime -= Time.deltaTime;

                        if (this.waveInitTime <= 0f)
                        {
                            // The wait is derived from the camera's own entry time. Camera time
                            // 3.0 gives 1.5 minus 0.5, so 1.0 second. Camera time 1.0 gives 0.65
                            // minus 0.5, so 0.15. Camera time 0.5 gives a negative wait, so step 2
                            // ends on the next frame.
                            if (this.cameraController.waveInitTime > 1.5f)
                            {
                                this.waveInitTime = this.cameraController.waveInitTime - 1.5f;
                            }
                            else
                            {
                                this.waveInitTime = this.cameraController.waveInitTime * 0.65f;
                            }

                            this.waveInitTime -= 0.5f;

                            if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
                            {
                                // None
                            }
                            else if (model.BattleId != QuestEnvironmentSetting.BATTLE_ID_BOSS_BATTLE)
                            {
                                // Reaching the last wave switches the BGM before the banner is
                                // shown.
                                if(model.waveCount == model.WaveMaxCount)
                                {
                                    SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.BATTLE_02);
                                }
                                // The banner key follows the wave count: 2 shows next_wave, 3
                                // shows boss_battle, and any other count shows battle_start.
                                string startText = "battle_start";
                                switch (model.waveCount)
                                {
                                    case 2:
                                        startText = "next_wave";
                                        break;
                                    case 3:
                                        startText = "boss_battle";
                                        break;
                                    default:
                                        break;
                                }
                                SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_START);
                                this.uiView.ShowBattleEffect(startText);
                                
                            }

                            ++waveInitPhase;
                        }
                        break;
                    }

                // カメラ移動中
                case 2:
                    {
                        this.waveInitTime -= Time.deltaTime;

                        if (this.waveInitTime <= 0f)
                        {
                            ++this.waveInitPhase;
                        }
                        break;
                    }

                // カメラ移動終了＆スキル使用
                case 3:
                    {
                        // Enemy passives fire here, once per wave. In the arena, player passives
                        // also fire here, because the arena skipped the player setup in
                        // InitBattleWaveInit.
                        this.UsePassiveSkill(CharacterConst.PartyType.ENEMY);

                        var actors = new List<Actor>();
                        actors.AddRange(this.model.partyManager.enemyParty);

                        if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
                        {
                            actors.AddRange(this.model.partyManager.playerParty);
                            this.UsePassiveSkill(CharacterConst.PartyType.PLAYER);
                        }

                        // Each enabled enemy (and each enabled player in the arena) gets a
                        // wave-move order toward its formation slot.
                        for (var i = 0; i < actors.Count; i++)
                        {
                            var actor = actors[i];

                            if (!actor.controller.IsEnable())
                            {
                                continue;
                            }

                            var enemyModel = actor.model as CharacterBaseModel;
                            var startPos = this.model.partyManager.GetFormationPosition(actor.ActorId, enemyModel.partyType, enemyModel.info.type);
                            enemyModel.ChangePhaseWaveMove(startPos.x, startPos.y, startPos.z);
                        }

						// Outside the arena the battle-start camera runs, with a 1.5 second wait
						// before the wave begins.
						if(model.BattleId != QuestEnvironmentSetting.BATTLE_ID_ARENA)
						{
							StartCoroutine(this.cameraController.RunBattleStartCamera());

							this.waveInitTime = 1.5f;
						}
                        ++this.waveInitPhase;
                        break;
                    }

                // カメラ移動終了＆スキル使用
                case 4:
                    {
                        this.waveInitTime -= Time.deltaTime;

                        if (this.waveInitTime <= 0f)
                        {
                            // FieldObject 同士の判定有り
                            int fieldObjectLayer = LayerMask.NameToLayer("FieldObject");

                            // Collisions between field objects are turned back on and WAVE_MAIN
                            // begins. The counter is then 5, which matches no case, so further
                            // calls do nothing until InitBattleWaveInit resets it.
                            Physics.IgnoreLayerCollision(fieldObjectLayer, fieldObjectLayer, false);
                            this.SetNextWavePhase(BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN);
                            ++this.waveInitPhase;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Waveの開始空間
        /// </summary>
        public void RunBattleWaveInitBossBattle()
        {
            // Boss-battle version of the entry steps: there is no fixed half-second delay, a
            // single boss banner is shown, and the boss HP gauge is revealed at the end.
            switch (this.waveInitPhase)
            {
                // カメラを準備
                case 0:
                    {
                        // The first wait is 90% of the camera's entry time; for example, 2.0 gives
                        // 1.8 seconds.
                        this.waveInitTime = this.cameraController.waveInitTime * 0.9f;
                        this.waveInitPhase++;
                        break;
                    }
                // カメラ移動開始
                case 1:
                    {
                        this.waveInitTime -= Time.deltaTime;

                        if (this.waveInitTime <= 0f)
                        {
                            SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_START);
                            this.uiView.ShowBattleEffect("boss_battle");

                            ++this.waveInitPhase;
                        }
                        break;
                    }

                // カメラ移動終了＆スキル使用
                case 2:
                    {
                        // Enabled heroes walk to their boss-battle formation slots, which also
                        // become their formation positions.
                        for (int i = 0; i < this.model.partyManager.playerParty.Count; i++)
                        {
                            var actor = this.model.partyManager.playerParty[i];

                            if (!actor.controller.IsEnable())
                            {
                                continue;
                            }

                            var characterModel = actor.model as CharacterBaseModel;
                            var position = this.model.partyManager.GetHeroFormationBossBattlePosition(i);
                            characterModel.ChangePhaseWaveMove(position.x, position.y, position.z);
                            characterModel.SetFormationPosition(position);
                        }
                        // Both parties' passives fire here, since InitBattleWaveInit skips player
                        // passives for boss battles.
                        this.UsePassiveSkill(CharacterConst.PartyType.PLAYER);
                        this.UsePassiveSkill(CharacterConst.PartyType.ENEMY);

                        // This method is only reached for boss battles, so the arena check always
                        // passes and the camera always starts with a 1.2 second wait.
                        if (model.BattleId != QuestEnvironmentSetting.BATTLE_ID_ARENA)
                        {
                            StartCoroutine(this.cameraController.RunBattleStartCamera());

                            this.waveInitTime = 1.2f;
                        }

                        ++this.waveInitPhase;
                        break;
                    }

                // カメラ移動終了＆スキル使用
                case 3:
                    {
                        this.waveInitTime -= Time.deltaTime;

                        if (this.waveInitTime <= 0f)
                        {
                            // FieldObject 同士の判定有り
                            int fieldObjectLayer = LayerMask.NameToLayer("FieldObject");
                            Physics.IgnoreLayerCollision(fieldObjectLayer, fieldObjectLayer, false);

                            // The boss HP gauge's parent is shown only when the wave proper
                            // begins. BattleEndProgress hides it again on a win.
                            this.uiView.bossHpGuage.gameObject.transform.parent.gameObject.SetActive(true);

                            this.SetNextWavePhase(BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN);
                            ++this.waveInitPhase;
                        }
                        break;
                    }
            }
        }

        #endregion


        #region BATTLE_WAVE_MAIN

        /// <summary>
        /// Wave中の初期化
        /// </summary>
        public void InitBattleWaveMain()
        {
            // Entry into WAVE_MAIN starts the wave on the model.
            this.model.WaveStart();
        }

        /// <summary>
        /// Wave中の処理
        /// </summary>
        public void RunBattleWaveMain()
        {
            // 制限時間
            this.model.waveTimer = Mathf.Max(this.model.waveTimer - Time.deltaTime, 0f);
            // The timer is clamped at zero before the UI is updated; reaching zero is what the
            // loss check below tests.
            this.uiView.TimeUpdate(this.model.waveTimer);

            // 必殺技経過
            this.model.AddUltimateDelta(Time.deltaTime);

            // 自動戦闘中処理
            if (this.model.autoPlay)
            {
                // 必殺技
                if (this.autoUltimateCounter == 0f && this.autoUltimateCounterEnemy == 0f && 
                    this.model.ultimatePoint >= this.model.MaxUltimatePoint && this.model.IsUltimateEnable(CharacterConst.PartyType.PLAYER))
                {
                    // Auto ultimate fires only when neither side's countdown is running. The UI
                    // button is disabled and a one-second countdown starts.
                    this.uiView.GlobalNotifyChangeUltimateButtonMode(false);
                    this.autoUltimateCounter = 1f;
                }

                // カットインまだ
                if (this.autoUltimateCounter > 0f)
                {
                    this.autoUltimateCounter -= Time.deltaTime;

                    // カットイン開始
                    if (this.autoUltimateCounter <= 0f)
                    {
                        // The burst fires once the countdown runs out. The counter is then set to
                        // exactly 0, because the == 0 tests above use zero to mean idle.
                        this.AutoUltimate();
                        this.autoUltimateCounter = 0f;
                    }
                }
                // カットイン中＆スキル使用中
                else if (this.autoActionSkillEnable)
                {
                    // The first enabled player whose AI reports its action skill ready uses it.
                    // The break limits this to one skill per frame, and the flag then blocks
                    // further auto skills until AutoSkillInterval clears it.
                    for (int i = 0; i < this.model.partyManager.playerParty.Count; i++)
                    {
                        Actor actor = this.model.partyManager.playerParty[i];

                        if (!actor.controller.IsEnable())
                        {
                            continue;
                        }

                        var _model = actor.model as CharacterBaseModel;

                        CharacterAI aiChara = actor.logic as CharacterAI;
                        if (aiChara != null)
                        {
                            if (aiChara.IsActionSkillEnablePoint())
                            {
                                // スキル発動
                                var skill = _model.info.GetActionSkill();
                                this.GlobalNotifySkillCreate(_model.actorId, skill);

                                this.autoActionSkillEnable = false;
                                StartCoroutine("AutoSkillInterval");
                                break;
                            }
                        }
                    }
                }
            }

            if (this.model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                // Arena only: the enemy ultimate gauge charges and fires automatically after the
                // same one-second countdown, with no UI button involved.
                this.model.AddUltimateDeltaEnemy(Time.deltaTime);

                // 必殺技
                if (this.autoUltimateCounter == 0f && this.autoUltimateCounterEnemy == 0f && 
                    this.model.ultimatePointEnemy >= this.model.MaxUltimatePoint && this.model.IsUltimateEnable(CharacterConst.PartyType.ENEMY))
                {
                    this.autoUltimateCounterEnemy = 1f;
                }

                // カットインまだ
                if (this.autoUltimateCounterEnemy > 0f)
                {
                    this.autoUltimateCounterEnemy -= Time.deltaTime;

                    // カットイン開始
                    if (this.autoUltimateCounterEnemy <= 0f)
                    {
                        this.AutoUltimateEnemy();
                        this.autoUltimateCounterEnemy = 0f;
                    }
                }
            }

            // Enemy action skills are checked in every battle mode, not only under auto play, but
            // not while either side's ultimate countdown is running.
            if (this.autoUltimateCounter == 0f && this.autoUltimateCounterEnemy <= 0f && this.autoActionSkillEnableEnemy)
            {
                for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
                {
                    var actor = this.model.partyManager.enemyParty[i];

                    if (!actor.controller.IsEnable())
                    {
                        continue;
                    }

                    var _model = actor.model as CharacterBaseModel;

                    var skillLogic = actor.logic as CharacterAI;

                    if (skillLogic != null)
                    {
                        if (skillLogic.IsActionSkillEnablePoint())
                        {
                            // スキル発動
                            var skill = _model.info.GetActionSkill();
                            this.GlobalNotifySkillCreate(_model.actorId, skill);
                            this.autoActionSkillEnableEnemy = false;
                            StartCoroutine("AutoSkillIntervalEnemy");
                            break;
                        }
                    }
                }
            }


            // 敗北
            bool isEnd = false;
            // The battle is lost when no player is active, or when time runs out without a
            // finishing blow. A recorded finishing blow means the win sequence has started, so a
            // timeout no longer counts.
            if (this.model.GetActiveCount(CharacterConst.PartyType.PLAYER) <= 0 || (this.model.waveTimer <= 0f && this.finishingActor == null))
			{
				isEnd = true;
                this.SetNextPhase(BattleConst.QuestBattlePhase.BATTLE_LOSE);
			}
            // 次のwaveの設定
            else if (this.model.GetActiveCount(CharacterConst.PartyType.ENEMY) <= 0)
            {
                isEnd = true;
		
                // When all enemies are down and more waves remain, the wave ends. On the last wave
                // nothing happens here: the win comes from GlobalNotifyDefeatCharacter through
                // FinishingBlow.
                if (this.model.WaveMaxCount > this.model.waveCount)
                {
                    this.SetNextWavePhase(BattleConst.QuestBattleWavePhase.BATTLE_WAVE_END);
                }
            }

            // パッシブスキル処理
            var logicManager = Singleton<BattleLogicManager>.Instance;
            // The logic manager's wave-main processing runs every frame, even on the frame a loss
            // is detected.
            logicManager.RunBattleWaveMain();

            //敗北したらカメラ処理を走らせない
            if (!isEnd)
            {
                // The camera is recentred only while the wave continues, so it stays still once
                // the battle or wave has ended.
                this.cameraController.MoveCameraCenter();
            }
        }

        /// <summary>
        /// 自動戦闘時のスキルインターバル
        /// </summary>
        private IEnumerator AutoSkillInterval()
        {
            // Re-enables the player's auto action skills one second (scaled time) after the last
            // one was used.
            yield return new WaitForSeconds(1f);
            if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
            {
                yield return null;
            }

            this.autoActionSkillEnable = true;
        }

        /// <summary>
        /// 自動戦闘時のスキルインターバル
        /// </summary>
        private IEnumerator AutoSkillIntervalEnemy()
        {
            // Same one-second gate for enemy action skills.
            yield return new WaitForSeconds(1f);
            if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
            {
                yield return null;
            }

            this.autoActionSkillEnableEnemy = true;
        }

        /// <summary>
        /// 自動戦闘時の必殺技
        /// </summary>
        private void AutoUltimate()
        {
            // Auto bursts fire only during BATTLE_WAVE; a countdown that finishes during a pause
            // or story scene is dropped.
            if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
            {
                return;
            }

            // Candidates are enabled players whose model reports that it can use a skill. One is
            // picked at random, and GlobalNotifyUltimateBurst still re-checks the phase and gauge.
            var canUses = new List<Actor>();
            for (int i = 0; i < this.model.partyManager.playerParty.Count; i++)
            {
                Actor actor = this.model.partyManager.playerParty[i];

                if (!actor.controller.IsEnable())
                {
                    continue;
                }

                var _model = actor.model as CharacterBaseModel;

                if (!_model.IsEnableSkill())
                {
                    continue;
                }

                canUses.Add(actor);
            }

            if (canUses.Count <= 0)
            {
                return;
            }

            int index = BattleRandom.Next(0, canUses.Count);

            var user = canUses[index];
            var userModel = user.model as CharacterBaseModel;

            this.GlobalNotifyUltimateBurst(
                userModel.info.ultimeteSkillId, 
                userModel.info.characterId, 
                userModel.actorId);
        }

        /// <summary>
        /// 自動戦闘時の必殺技
        /// </summary>
        private void AutoUltimateEnemy()
        {
            // Enemy version for the arena: a random enabled enemy that can use a skill triggers
            // the enemy burst.
            if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
            {
                return;
            }

            List<Actor> canUses = new List<Actor>();
            for (int i = 0; i < model.partyManager.enemyParty.Count; i++)
            {
                Actor actor = model.partyManager.enemyParty[i];

                if (!actor.controller.IsEnable())
                {
                    continue;
                }

                var _model = actor.model as CharacterBaseModel;

                if (!_model.IsEnableSkill())
                {
                    continue;
                }

                canUses.Add(actor);
            }

            if (canUses.Count <= 0)
            {
                return;
            }

            int index = BattleRandom.Next(0, canUses.Count);
            Actor user = canUses[index];
            var userModel = user.model as CharacterBaseModel;

            this.GlobalNotifyUltimateBurst(
                userModel.info.ultimeteSkillId,
                userModel.info.characterId,
                userModel.actorId);
        }
        #endregion


        #region BATTLE_WAVE_END

        /// <summary>
        /// Wave終了の初期化
        /// </summary>
        public void InitBattleWaveEnd()
        {
            // Wave end tells the model first, then clears ailments and effect parameters (with
            // false, unlike the win pose) and hides the skill gauge of each enabled hero.
            this.model.WaveEnd();

            // 全キャラ現在ステータス
            for (var i = 0; i < this.model.partyManager.playerParty.Count; i++)
            {
                var actor = this.model.partyManager.playerParty[i];
                
                if (actor == null || !actor.controller.IsEnable())
                {
                    continue;
                }

                var characterModel = actor.model as CharacterBaseModel;
                characterModel.RemoveAllAilment(false);
                characterModel.RemoveAllEffectParam(false);
                characterModel.SkillGuageActive(false);
            }

            // Intermediate waves report their statistics here and clear the totals. The final wave
            // reports in BattleEndProgress instead.
            var _param = this.model.battleValuesTotals.GetParameter(90f - this.model.waveTimer, this.fpsAvg);
            this.questBattleScene.process.WaveEnd(_param);
            this.model.battleValuesTotals.Clear();
        }

        /// <summary>
        /// Wave終了後の処理
        /// </summary>
        public void RunBattleWaveEnd()
        {
            // Under auto play the next wave starts after one second has built up in autoCount;
            // otherwise the UI's next button calls NotifyNextWave.
            if (model.autoPlay == true)
            {
                autoCount += Time.deltaTime;
                if (autoCount >= 1f)
                {
                    this.NotifyNextWave();
                    autoCount = 0f;
                }
            }
        }

        #endregion

        /// <summary>
        /// パッシブスキルを使用(同期)
        /// </summary>
        public void UsePassiveSkill(CharacterConst.PartyType _type)
        {
            // Fires every non-null passive skill of every member of the chosen party through
            // GlobalNotifySkillCreate. That method lets passives through outside WAVE_MAIN, but
            // only during BATTLE_WAVE or PLAY_STORY.
            var party = _type == CharacterConst.PartyType.PLAYER ? this.model.partyManager.playerParty : this.model.partyManager.enemyParty;

            for (int i = 0; i < party.Count; i++)
            {
                var actor = party[i];
                var controller = actor.controller as CharacterBaseController;
                var skills = controller.model.info.GetsPassiveSkill();

                if (skills == null)
                {
                    continue;
                }

                for (var j = 0; j < skills.Count; j++)
                {
                    if (skills[j] == null)
                    {
                        continue;
                    }

                    this.GlobalNotifySkillCreate(controller.model.actorId, skills[j]);
                }
            }
        }
        /// <summary>
        /// 攻撃のContact処理時
        /// </summary>
        [GlobalNotification]
        public void GlobalNotifyAttackHitCheck(AttackInformation _attackInfo)
        {
            // Hits are ignored once the model is gone, or when the attack data, the attacker or
            // the target list is missing.
            if (this.model == null || _attackInfo == null)
            {
                return;
            }

            Actor atkActor = model.FindActor(_attackInfo.actorId);
            if (atkActor == null)
            {
                return;
            }

            if (_attackInfo.targets == null)
            {
                return;
            }

            CharacterBaseController atkController = atkActor.controller as CharacterBaseController;

            int count = 0;
            Vector3 center = Vector3.zero;
            if (atkController.Position.magnitude > 0f)
            {
                center = atkController.Position;
                count++;
            }

            // Damageを適用
            for (int i = 0; i < _attackInfo.targets.Count; i++)
            {
                string targetId = _attackInfo.targets[i];

                if (targetId == null)
                {
                    continue;
                }
                Actor target = model.FindActor(targetId);

                if (target == null)
                {
                    continue;
                }

                if (target.controller.Position.magnitude > 0f)
                {
                    center += target.controller.Position;
                    count++;
                }
                // Each target found by id gets its damage commands from
                // CalculateCharacterBase.Damage, queued on the logic manager and run at the next
                // command flush.
                Singleton<BattleLogicManager>.Instance.AddRange(CalculateCharacterBase.Damage(this.model, target, _attackInfo, true, BattleConst.Bonus.NORMAL));
            }
        }

        /// <summary>
        /// スキルの生成時
        /// </summary>
        [GlobalNotification]
        public void GlobalNotifySkillCreate(string _ownerActorId, Skill _skill)
        {
            // スキルルーチンを使用できるPhaseかを判別
            if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE && this.model.currentPhase != BattleConst.QuestBattlePhase.PLAY_STORY)
            {
                return;
            }

            // Outside WAVE_MAIN only passive skills are allowed; a null skill is also rejected
            // there.
            if (this.model.currentWavePhase != BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN && (_skill == null || _skill.skillType != SkillConst.Type.TYPE_PASSIVE))
            {
                return;
            }

            var ownerActor = this.model.FindActor(_ownerActorId);
            if (ownerActor == null)
            {
                return;
            }

            var ownerController = ownerActor.controller as CharacterBaseController;

            // No skill starts once the owner's opposing party is fully defeated.
            if (this.model.IsDefeatParty(CharacterConst.GetTargetType(ownerController.model.partyType)))
            {
                return;
            }

            if (_skill == null)
            {
                // A null skill means the owner's action skill; it is still checked against the
                // enabled flag and a full skill gauge below.
                _skill = ownerController.model.info.GetActionSkill();
            }

            // データが設定されていない時処理しない
            if (!ownerController.model.IsActionSkillEnable && _skill.skillType == SkillConst.Type.TYPE_ACTION)
            {
                return;
            }

            // スキル使用不可能の場合は動作しないようにする
            if(_skill.skillType == SkillConst.Type.TYPE_ACTION && !ownerController.model.IsActionSkillPointFull())
            {
                return;
            }

            // Skills with no parameter data are dropped before anything is created or queued.
            if (_skill.param == null)
            {
                return;
            }

            // スキル実行タイミングとして一番速いので
            this.model.CreateSkill(ownerActor, _skill);

            var commands = new List<BattleCommand>();

            if (_skill.skillType == SkillConst.Type.TYPE_ACTION)
            {
                SoundPlayer.Instance.PlayCharacterVoice(ownerController.model.info.characterId, CharacterConst.VoiceType.ACTION_SKILL, false, ownerController.view.gameObject);

                // Action skills queue the SKILL animation and empty the owner's skill gauge.
                commands.Add(new BattleCommand(_ownerActorId, "SetAnimation", new List<object>() { CharacterConst.CharacterState.SKILL }));

                ownerController.model.ResetSkillPoint();

                if(CharacterConst.IsPartyTypePlayer(ownerController.model.partyType))
                {
                    // With the ACTIVE2 camera type, player action skills play the cut-in
                    // coroutine. Its handle is kept so GlobalNotifySkillCancel and the burst or
                    // finish paths can stop it.
                    if(QuestBattleSetting.GetCameraType() == BattleConst.CameraType.ACTIVE2)
                    {
                        //スキル演出の終了を遅らせるためのハンドラを設定する
                        this.skillStartEndEffect = StartCoroutine(this.SkillCutInEffect(_ownerActorId));
                    }
                    else
                    {
                        // スキル使用時のキャラセリフ
                        if(!ownerController.model.IsBoss())
                        {
                            ownerController.view.ShowSerifText(1, _skill.skillName);
                        }
                        commands.Add(new BattleCommand(_ownerActorId, "ShowEffectRoot", new List<object>() { "Additional/Effects/Battle/Common/Prefab/skill_start_effect" }));

                        if (CharacterConst.IsPartyTypePlayer(ownerController.model.partyType))
                        {
                            this.model.SkillEffect(ownerActor);
                        }

                        this.StartCoroutine(this.SkillStartEffectEnd(_ownerActorId));
                    }
                }
                else
                {
                    // スキル使用時のキャラセリフ
                    if(!ownerController.model.IsBoss())
                    {
                        ownerController.view.ShowSerifText(1, _skill.skillName);
                    }
                    // Enemy action skills use the plain start effect, and the owner's speech shows
                    // unless it is a boss.
                    commands.Add(new BattleCommand(_ownerActorId, "ShowEffectRoot", new List<object>() { "Additional/Effects/Battle/Common/Prefab/skill_start_effect" }));

                    if (CharacterConst.IsPartyTypePlayer(ownerController.model.partyType))
                    {
                        this.model.SkillEffect(ownerActor);
                    }

                    this.StartCoroutine(this.SkillStartEffectEnd(_ownerActorId));
                }

                // The owner is recorded in skillUsers. The start and cut-in coroutines remove it
                // again, and when the list empties the model's skill effect resumes.
                this.model.skillUsers.Add(_ownerActorId);

                if (CharacterConst.IsPartyTypePlayer(ownerController.model.partyType))
                {
                    // Player action skills add a fixed charge to the player ultimate gauge; enemy
                    // action skills charge the enemy gauge only in the arena.
                    this.model.AddUltimatePoint(CalculateBattle.UltimateburstSkillCharge());
                }
                else
                {
                    if (model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA)
                    {
                        this.model.AddUltimatePointEnemy(CalculateBattle.UltimateburstSkillCharge());
                    }
                }

                // スキル使用カウント(発動中)
                this.model.AddBattleValuesActionSkill(_ownerActorId, 1);
            }

            if (_skill.skillType == SkillConst.Type.TYPE_AUTO)
            {
                CharacterConst.CharacterState state = CharacterConst.CharacterState.SKILL;
                // Auto skills pick the AUTO_01 or AUTO_02 state from the skill's animation type,
                // defaulting to SKILL.
                if (_skill.animType == SkillConst.AnimType.AUTO_01)
                {
                    state = CharacterConst.CharacterState.AUTO_01;
                }
                else if (_skill.animType == SkillConst.AnimType.AUTO_02)
                {
                    state = CharacterConst.CharacterState.AUTO_02;
                }
                
                commands.Add(new BattleCommand(_ownerActorId, "SetAnimation", new List<object>() { state }));
                commands.Add(new BattleCommand(_ownerActorId, "ShowEffectRoot", new List<object>() { "Additional/Effects/Battle/Common/Prefab/EF_Battle_AutoSkill_Start" }));

                // Speech is shown for player auto skills and for enemy ones in the arena, never
                // for bosses.
                if (ownerController.model.partyType == CharacterConst.PartyType.PLAYER || (ownerController.model.partyType == CharacterConst.PartyType.ENEMY && model.BattleId == QuestEnvironmentSetting.BATTLE_ID_ARENA))
                {
                    if(!ownerController.model.IsBoss())
                    {
                        ownerController.view.ShowSerifText(1, _skill.skillName);
                    }
                }

                this.model.AddBattleValuesAutoSkill(_ownerActorId, 1);

                if (CharacterConst.IsPartyTypePlayer(ownerController.model.partyType))
                {
                    // For player auto skills, a camera look target closer than 2 units in x to the
                    // owner is replaced by the owner itself. Otherwise the target is pulled 2
                    // units toward the owner; with target x 10 and owner x 4 on one line, the
                    // result is x 8.
                    var lookPos = this.cameraController.view.GetLookTargetPosition();

                    // 近すぎる場合は自分に向ける
                    if (Mathf.Abs(lookPos.x - ownerController.Position.x) < 2.0f)
                    {
                        lookPos = ownerController.Position;
                    }
                    // 相手がいるが近い場合ずらす
                    else
                    {
                        lookPos -= (lookPos - ownerController.Position).normalized * 2.0f;
                    }

                    // Inside the auto-skill branch the second argument is always false.
                    this.cameraController.SetAttackEvent(lookPos, _skill.skillType == SkillConst.Type.TYPE_ACTION);
                }
            }

            if (_skill.skillType == SkillConst.Type.TYPE_PASSIVE)
            {
                // Passive skills only show their effect and count as auto-skill uses.
                commands.Add(new BattleCommand(_ownerActorId, "ShowEffectRoot", new List<object>() { "Additional/Effects/Battle/AutoSkill/Prefab/EF_Battle_1045" }));
                this.model.AddBattleValuesAutoSkill(_ownerActorId, 1);
            }

            // All commands built above are queued together for the next flush.
            Singleton<BattleLogicManager>.Instance.AddRange(commands);
        }
        /// <summary>
        /// スキルの演出終了を遅らせる
        /// </summary>
        private IEnumerator SkillStartEffectEnd(string _ownerActorId)
        {
            // The skill start effect lasts 0.8 seconds (scaled), then waits out any UI pause
            // before releasing the owner's place in skillUsers.
            yield return new WaitForSeconds(0.8f);

            // バトルの再開を許可するまで処理を待つ
            while(model.IsCurrentPause(Actor.PauseLevel.UI_PAUSE))
            {
                yield return null;
            }

            if (model.skillUsers.Contains(_ownerActorId))
            {
                model.skillUsers.Remove(_ownerActorId);
            }
            if (model.skillUsers.Count <= 0)
            {
                model.ResumeSkillEffect();
            }
        }

        /// <summary>
        /// スキル演出を遅らせる
        /// </summary>
        private IEnumerator SkillCutInEffect(string _ownerActorId)
        {
            // Player cut-in for the ACTIVE2 camera: it switches the main camera to the CI layer,
            // shows the cut-in image, turns the owner for 0.8 seconds, then restores the camera if
            // this owner's cut-in is still current.
            var ownerActor = this.model.FindActor(_ownerActorId);
            var ownerController = ownerActor.controller as CharacterBaseController;

            // 本来ならスキル演出開始時に発生するperpetualStep = 6を先に実行しておく
            // これをしないと直前に自分を攻撃したキャラが表示される事があります
            for(int i = model.skillUsers.Count - 1; i >= 0; --i)
            {
                // Every other pending skill user is dropped and put back on FieldObject. Iterating
                // backwards keeps removals from skipping entries.
                if (_ownerActorId == model.skillUsers[i])
                    continue;

                Actor tmpActor = this.model.FindActor(model.skillUsers[i]);
                if(tmpActor != null)
                {
                    CharacterBaseController tmpController = tmpActor.controller as CharacterBaseController;
                    tmpController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
                }
                model.skillUsers.Remove(model.skillUsers[i]);
            }
            
            this.cameraController.SetActionSkillEvent(ownerController.view);


            Camera mainCamera = this.cameraController.mainCamera;

            // A nonzero uiView.depth means camera settings saved by an earlier cut-in are still
            // held. They are restored to the main camera before being saved again.
            if(uiView.depth != 0f)
            {
                mainCamera.cullingMask = uiView.cullingMask;
                mainCamera.clearFlags = uiView.clearFlags;
                mainCamera.depth = uiView.depth;
                uiView.depth = 0f;
                uiView.cutinCamera.SetActive(false);
            }

            // Unless the camera already shows only the CI layer, its mask, depth and clear flags
            // are saved on uiView. It is then set to render only CI at depth 15 and to clear only
            // depth.
            if(mainCamera.cullingMask != (1 << LayerMask.NameToLayer("CI")))
            {
                uiView.cullingMask = mainCamera.cullingMask;
                uiView.depth = mainCamera.depth;
                uiView.clearFlags = mainCamera.clearFlags;

                mainCamera.cullingMask = (1 << LayerMask.NameToLayer("CI"));
                mainCamera.depth = 15;
                mainCamera.clearFlags = CameraClearFlags.Depth;
            }

            // The owner moves to the CI layer so the cut-in camera draws it, but its life canvas
            // and ailment effects are kept on FieldObject.
            uiView.ShowCutinImage(_ownerActorId, ownerController.model.info.characterId, ownerController.model.info.DisplayLevel);
            ownerController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("CI"));
            ownerController.view.LifeCanvas.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
            ownerController.view.SetAilmentEffectLayer(LayerMask.NameToLayer("FieldObject"));

            // The owner turns toward a point 1 unit +x and 1 unit -z of itself, and its original
            // rotation is restored after 0.8 seconds.
            var initRot = ownerController.view.transform.localRotation;
            var lookpos = ownerController.view.transform.position;
            lookpos.x += 1.0f;
            lookpos.z -= 1.0f;
            ownerController.view.NotifyLookAt(lookpos);

            yield return new WaitForSeconds(0.8f);

            ownerController.view.transform.localRotation = initRot;

            if (model.skillUsers.Contains(_ownerActorId))
            {
                model.skillUsers.Remove(_ownerActorId);
            }
            if (model.skillUsers.Count <= 0)
            {
                // 演出を再生する状態に戻す
                model.ResumeSkillEffect();
            }

            // Only the cut-in that is still current restores the saved camera and clears depth to
            // 0, marking nothing as saved. It also shows the skill speech, hides the cut-in
            // camera, re-enables the damage and touch areas, and ends the camera's skill event.
            if(uiView.cutInActorId == _ownerActorId)
            {
                mainCamera.cullingMask = uiView.cullingMask;
                mainCamera.clearFlags = uiView.clearFlags;
                mainCamera.depth = uiView.depth;
                uiView.depth = 0f;

                // スキル使用時のキャラセリフ
                if(!ownerController.model.IsBoss())
                {
                    Skill skill = ownerController.model.info.GetActionSkill();
                    ownerController.view.ShowSerifText(1, skill.skillName);
                }

                var _camera = this.uiView.cutinCamera.GetComponent<Camera>();
                _camera.clearFlags = CameraClearFlags.Depth;
                this.uiView.cutinCamera.SetActive(false);
                this.uiView.damageArea.gameObject.SetActive(true);
                this.uiView.camraTouchArea.gameObject.SetActive(true);

                this.cameraController.EndActionSkillEvent();                
            }
            // The owner is returned to FieldObject whether or not its cut-in was still current.
            ownerController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
        }

        /// <summary>
        /// スキル演出がキャンセルされた場合の動作
        /// </summary>
        [GlobalNotification]
        public void GlobalNotifySkillCancel(string _ownerActorId)
        {
            // Removes the owner from skillUsers, resuming the skill effect once no users remain,
            // just like the normal end path.
            if (model.skillUsers.Contains(_ownerActorId))
            {
                model.skillUsers.Remove(_ownerActorId);
            }
            if (model.skillUsers.Count <= 0)
            {
                model.ResumeSkillEffect();
            }

            // The cut-in teardown runs only if this owner holds the active cut-in and camera
            // settings are still saved. It cancels the image, stops the cut-in coroutine, and
            // cancels and refreshes the camera.
            if(uiView.cutInActorId == _ownerActorId)
            {
                if (uiView.depth != 0f)
                {
                    uiView.CancelCutinImage();

                    if (this.skillStartEndEffect != null)
                    {
                        StopCoroutine(this.skillStartEndEffect);
                        this.skillStartEndEffect = null;
                    }

                    cameraController.CancelActionSkillAttackEvent();
                    cameraController.view.MainCameraUpdate();
                }
            }
            
            Actor ownerActor = this.model.FindActor(_ownerActorId);
            if (ownerActor == null)
            {
                return;
            }
            // Any skill logic the owner is still running is cancelled, and its view returns to the
            // FieldObject layer.
            BattleSkillAI skillLogic = ownerActor.CurrentLogic as BattleSkillAI;

            if (skillLogic != null)
            {
                skillLogic.Cancel();
            }

            // 取得したActorから、CharacterControllerを取出し
            var ownerController = ownerActor.controller as CharacterBaseController;

            // FieldObjectのレイヤーへ戻す
            ownerController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
        }

        /// <summary>
        /// フィニッシュヒットの動作
        /// </summary>
        public void FinishingBlow(string _actorId)
        {
            // The finishing actor blocks the timeout loss in RunBattleWaveMain and is given slot 0
            // in the win pose.
            this.finishingActor = _actorId;
            
            StartCoroutine("FinishStart");
        }

        /// <summary>
        /// フィニッシュ後に勝利フェイズへ遷移する
        /// </summary>
        private IEnumerator FinishStart()
        {
            // Pending skills are cancelled from the end of the list, because each cancel removes
            // its own entry.
            if (model.skillUsers.Count > 0)
            {
                for (int i = (model.skillUsers.Count - 1); i >= 0; --i)
                {
                    GlobalNotifySkillCancel(model.skillUsers[i]);
                }
                if (this.skillStartEndEffect != null)
                {
                    StopCoroutine(this.skillStartEndEffect);
                }
            }

            // Waits for any burst to finish, then gives up if the battle was lost meanwhile;
            // otherwise it enters BATTLE_WIN.
            while (this.model.currentPhase == BattleConst.QuestBattlePhase.ULTIMATE_BURST)
            {
                yield return null;
            }

            if (this.model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_LOSE)
            {
                yield break;
            }
            
            if (Tutorial.isAvailable)
            {
                var heroActor = model.FindActor(string.Empty);
                if (heroActor != null && heroActor.model == null)
                {
                    var heroView = heroActor.view as CharacterBaseView;
                    heroView.CharacterFadeOut();
                }
            }

            this.SetNextPhase(BattleConst.QuestBattlePhase.BATTLE_WIN);
        }

        /// <summary>
        /// 必殺技の動作
        /// </summary>
        [GlobalNotification]
        public void GlobalNotifyUltimateBurst(int _ultimateId, int _mainCharaId, string _mainActorId)
        {
            // 必殺技使用できるPhaseかを判別
            if ((this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE 
                || this.model.currentWavePhase != BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN) 
                && this.model.currentPhase != BattleConst.QuestBattlePhase.PLAY_STORY)
            {
                return;
            }

            // 対象actorを取出し
            Actor actor = this.model.FindActor(_mainActorId);
            var mainModel = actor.model as CharacterBaseModel;
            if (actor != null && mainModel != null)
            {
                // 必殺技使用可能か
                if (!mainModel.IsEnableSkill())
                {
                    return;
                }
            }

            // A burst cancels every pending skill cut-in first, so the burst presentation is not
            // overlapped.
            if (this.model.skillUsers.Count > 0)
            {
                for (int i = (this.model.skillUsers.Count - 1); i >= 0; --i)
                {
                    GlobalNotifySkillCancel(this.model.skillUsers[i]);
                }
                if (this.skillStartEndEffect != null)
                {
                    StopCoroutine(this.skillStartEndEffect);
                }
            }

            // Users and targets are chosen from the main actor's party: the player's bursts hit
            // enemies, and enemy bursts (arena) hit players.
            var users = (mainModel.partyType == CharacterConst.PartyType.PLAYER) ? this.model.partyManager.playerParty : this.model.partyManager.enemyParty;
            var targets = (mainModel.partyType == CharacterConst.PartyType.PLAYER) ? this.model.partyManager.enemyParty : this.model.partyManager.playerParty;

            // 対象の必殺タイム
            int burstTime = (mainModel.partyType == CharacterConst.PartyType.PLAYER) ? this.model.ultimatePoint : this.model.ultimatePointEnemy;

            // 必殺技時間が貯まってない、敵のアクター数が0の時処理しない
            if (burstTime < this.model.MaxUltimatePoint || this.model.GetActiveCount(CharacterConst.GetTargetType(mainModel.partyType)) <= 0)
            {
                return;
            }
            
            // A player burst is recorded in the statistics, empties the player gauge and disables
            // the UI button. An enemy burst only empties the enemy gauge.
            if (mainModel.partyType == CharacterConst.PartyType.PLAYER)
            {
                this.model.AddBattleValuesBurst(_mainActorId, 1);

                // アルティメットのポイントを現在値リセット
                this.model.ResetUltimetePoint();

                // ボタン無効化
                this.uiView.GlobalNotifyChangeUltimateButtonMode(true);
            }
            else
            {
                // アルティメットのポイントを現在値リセット
                this.model.ResetUltimetePointEnemy();
            }

            for (int i = 0; i < users.Count; i++)
            {
                actor = users[i];

                if (!actor.controller.IsEnable())
                {
                    continue;
                }

                // Every enabled member of the bursting side gets an INVINCIBLE ailment for the
                // burst; GlobalNotifyUltimateburstEnd removes it again.
                Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(actor.ActorId, "AddAilment", new List<object>() { SkillConst.StatusAliment.INVINCIBLE, 99, 0, BattleConst.AttackType.PHYSICAL, BattleConst.Element.NONE, BattleConst.EffectParamsType.TEMPORARY }));
            }
            // _targetsから敵リストを取り出す
            for (int i = 0; i < targets.Count; i++)
            {
                Actor target = targets[i];

                if (target == null || !target.controller.IsEnable())
                {
                    continue;
                }

                var targetModel = target.model as CharacterBaseModel;
                // The targets are set to their idle animation before the burst starts.
                targetModel.SetAnimationIdle();
            }

            // The burst controller is given the burst id, the main character and the main actor
            // before the ULTIMATE_BURST phase starts it.
            this.ultimateburstController.SetUltimateburstId(_ultimateId, _mainCharaId, _mainActorId);
            this.SetNextPhase(BattleConst.QuestBattlePhase.ULTIMATE_BURST);
        }

        /// <summary>
        /// アルティメットバーストの発動を終了する
        /// </summary>
        [GlobalNotification]
        public void GlobalNotifyUltimateburstEnd(BattleConst.QuestBattlePhase _phase)
        {
            Actor actor;
            // The INVINCIBLE ailment is removed from the player party by default, or from the
            // enemy party when the burst's main actor was an enemy.
            var targets = this.model.partyManager.playerParty;

            if (!string.IsNullOrEmpty(this.ultimateburstController.mainActorId))
            {
				actor = this.model.FindActor(this.ultimateburstController.mainActorId);

                if (actor != null)
                {
                    var brModel = actor.model as CharacterBaseModel;

                    // 自前の場合
                    if (brModel.partyType == CharacterConst.PartyType.ENEMY)
                    {
                        targets = this.model.partyManager.enemyParty;
                    }
                }
            }

            for (int i = 0; i < targets.Count; i++)
            {
                actor = targets[i];

                if (!actor.controller.IsEnable())
                {
                    continue;
                }
                Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(actor.ActorId, "RemoveAilment", new List<object>() { SkillConst.StatusAliment.INVINCIBLE }));
            }

            // Returns to the phase the burst controller hands back, which ExitPlayStory may have
            // set to BATTLE_WAVE.
            this.SetNextPhase(_phase);
        }

        /// <summary>
        /// キャラクター撃破の動作
        /// </summary>
        [GlobalNotification]
        public void GlobalNotifyDefeatCharacter(string _atkActorId, string _defActorId)
        {
            Actor defActor = this.model.FindActor(_defActorId);
            var defModel = defActor.model as CharacterBaseModel;

            if (defModel.partyType == CharacterConst.PartyType.ENEMY)
            {
                // Enemy defeats are counted across the whole battle, not per wave.
                this.model.defeatEnemies++;

                //アリーナのバトル以外ならば撃破数に応じてマナを加算
                if (questBattleScene.process.battleId != QuestEnvironmentSetting.BATTLE_ID_ARENA)
                {
                    // Outside the arena, mana follows the share of all enemies defeated so far.
                    // For example, reward 100 with 3 of 8 defeated gives 37.5, which rounds to 38.
                    float rewardMana = this.model.RewardMana * this.model.defeatEnemies / this.model.TotalEnemiesNum;
                    int mana = (int)System.Math.Round((double)rewardMana);
                    if (mana > 0)
                    {
                        this.model.AddMana(mana);
                    }
                }

                // 自分以外の敵が居なくなったら終了
                if (this.model.BattleId != 6 && this.model.waveCount == this.model.WaveMaxCount && this.model.GetActiveCount(CharacterConst.PartyType.ENEMY) <= 0)
                {
                    this.model.AddBattleValuesDefeat(_atkActorId, _defActorId);
                    // フィニッシュヒット
                    this.FinishingBlow(_atkActorId);
                    return;
                }
            }
            else
            {
                // A player defeat refreshes the burst combo display and shows character speech 18
                // for the defeated actor.
                this.uiView.GlobalNotifyUpdateBurstCombo(null);
                this.model.GlobalNotifyShowCharacterSerif(18, false, _defActorId);
            }
			this.model.AddBattleValuesDefeat(_atkActorId, _defActorId);
            // 敵パーティが全滅した場合はポジション修正はしない
            if (defModel.partyType == CharacterConst.PartyType.ENEMY && model.GetActiveCount(defModel.partyType) <= 0)
            {
                return;
            }

            // フォーメーションを整理し、再配置
            this.StartCoroutine(this.ResetFormationPosition(_defActorId, defModel.partyType));
            if (model.GetActiveCount(CharacterConst.PartyType.ENEMY) > 0 && model.GetActiveCount(CharacterConst.PartyType.PLAYER) > 0)
            {
                this.cameraController.MoveCameraCenter();
            }
        }

        /// <summary>
        /// ひとつ前のキャラクターの位置に設定する
        /// </summary>
        private IEnumerator ResetFormationPosition(string _actorId, CharacterConst.PartyType _partyType)
        {
            // After one second, the first enabled member of the same party, other than the
            // defeated actor, resets its formation position. The break limits this to one member
            // per defeat.
            yield return new WaitForSeconds(1.0f);

            // partyManagerの再取得
            BattlePartyManager partyManager = this.model.partyManager;
            var party = _partyType == CharacterConst.PartyType.PLAYER ? partyManager.playerParty : partyManager.enemyParty;

            for (int i = 0; i < party.Count; i++)
            {
                var actor = party[i];

                // Actorには面白いことに同じアクターでもindexが変わることがあるのでIdで比較する
                if (actor.ActorId == _actorId)
                {
                    continue;
                }

                if (!actor.controller.IsEnable())
                {
                    continue;
                }

                var _model = actor.model as CharacterBaseModel;
                _model.ResetFormationPosition();

                break;
            }
        }

        /// <summary>
        /// 毎フレームのFPS平均値計算
        /// </summary>
        private void CalcFPS()
        {
            // Each frame adds one instant FPS sample; for example, a deltaTime of 0.02 gives 50.
            float fps = 1f / Time.deltaTime;
            this.fpss.Add(fps);

            this.fpsDelta += Time.deltaTime;

            // 1秒経過で平均を計算
            if (fpsDelta > 1f)
            {
                // Once more than a second has built up, the average of the samples replaces fpsAvg
                // and sampling starts over.
                this.fpsAvg = 0f;
                for (int i = 0; i < this.fpss.Count; i++)
                {
                    this.fpsAvg += (float)this.fpss[i];
                }
                this.fpsAvg /= this.fpss.Count;
                this.fpss = new ArrayList();
                this.fpsDelta = 0f;
            }

            // 0で初期化されるので追加した最初の値で設定
            if (this.fpsAvg == 0f)
            {
                this.fpsAvg = fps;
            }
        }
        /// <summary>
        /// 画面ボタン
        /// </summary>
        public void NotifyAutoBattle()
        {
            // Toggles auto play and copies the new value to the process. Arena battles force it on
            // again only in Init.
            this.model.autoPlay = !this.model.autoPlay;
            this.questBattleScene.process.AutoPlay = this.model.autoPlay;
        }

        /// <summary>
        /// 高速モードボタン
        /// </summary>
        public void NotifyHighSpeedPlay()
        {
            // Toggles high-speed play and copies the new value to the process.
            this.model.HighSpeedPlay = !this.model.HighSpeedPlay;
            this.questBattleScene.process.HighSpeedPlay = this.model.HighSpeedPlay;
        }

        /// <summary>
        /// UIから「中断ボタン」
        /// </summary>
        public void NotifyPauseBattle()
        {
            // Pausing enters PAUSE, which pauses the model and effects, and also pauses every
            // iTween animation.
            this.SetNextPhase(BattleConst.QuestBattlePhase.PAUSE);
            iTween.Pause();
        }

        /// <summary>
        /// UIから「再開ボタン」
        /// </summary>
        public void NotifyResumeBattle()
        {
            // Resuming goes through RESUME back to BATTLE_WAVE (see ChangePhase) and resumes
            // iTween animations.
            this.SetNextPhase(BattleConst.QuestBattlePhase.RESUME);
            iTween.Resume();
        }

        /// <summary>
        /// UIから「戦闘終了ボタン」
        /// </summary>
        public void NotifyBackScene()
        {
            this.StartCoroutine("backScene");
        }

        private IEnumerator backScene()
        {
            // The scene change is put off by one frame.
            yield return null;
            this.questBattleScene.process.BackScene();
        }


        /// <summary>
        /// UIから「逃げるボタン」
        /// </summary>
        public void NotifyRetire()
        {
            this.StartCoroutine("Retire");
        }

        /// <summary>
        /// Retire sends a RETIRE judge with zero stars and waits for the response. It shows any
        /// level-up, waits for all popups to close, then leaves the scene.
        /// </summary>
        private IEnumerator Retire()
        {
            LoadingManager.Instance.ShowLoading(1f);

            // 逃げたかを判別する為にjudgeをリタイアにしています
            Dictionary<string, object> param = new Dictionary<string, object>() { { "judge", (int)BattleConst.Judge.RETIRE }, { "star", 0 } };
            this.questBattleScene.process.BattleEnd(param);

            while (!questBattleScene.process.readyForStart)
            {
                yield return null;
            }
            LoadingManager.Instance.HideLoading();

            if (questBattleScene != null && questBattleScene.CheckAndShowPlayerLevelup())
            {
                questBattleScene.CheckUnlockFeature();
            }

            while (PopupManager.Instance.isShowing)
            {
                yield return null;
            }

            questBattleScene.process.BackScene();
        }

        #region 格闘専用フェイズ

        /// <summary>
        /// UIから「次のボタン処理」
        /// </summary>
        public void NotifyNextWave()
        {
            // Further requests are ignored while a wave transition is already running.
            if (this.nextWaveCoroutine != null)
            {
                return;
            }

            this.nextWaveCoroutine = StartCoroutine("NextWave");
        }

        private System.Collections.IEnumerator NextWave()
        {
            // The wave count goes up first, so InitBattleWaveInit picks the next stacked enemy
            // party.
            this.model.waveCount++;
            // The effect of every treasure box is ended before the next wave.
            for (int i = 0; i < this.model.partyManager.tresureBoxs.Count; i++)
            {
                var actor = this.model.partyManager.tresureBoxs[i];
                var controller = actor.controller as TresureController;
                controller.TresureBoxEffectEnd();
            }

            // 残っているスキルを全部削除
            for (int i = 0; i < this.model.partyManager.playerParty.Count; i++)
            {
                var actor = this.model.partyManager.playerParty[i];

                if (actor == null || !actor.controller.IsEnable())
                {
                    continue;
                }

                // 使用中のスキル系ロジックを取得
                var skillLogic = actor.CurrentLogic as BattleSkillAI;

                if (skillLogic != null)
                {
                    var type = skillLogic.GetSkillType();

                    // アルティメット(2単位の時継続する為個別)、常時スキル以外削除
                    if (type == SkillConst.Type.TYPE_ACTION || type == SkillConst.Type.TYPE_AUTO)
                    {
                        skillLogic.Cancel();
                    }
                }
            }

            // Waits one frame before entering WAVE_INIT, then clears the handle so the next
            // request is accepted.
            yield return null;
            this.SetNextWavePhase(BattleConst.QuestBattleWavePhase.BATTLE_WAVE_INIT);
            this.nextWaveCoroutine = null;
        }

        #endregion


        #region デバック
        /// <summary>
        /// スキルチャージ時間を無しにする
        /// </summary>
        public void NotifyDebugSkillCharge()
        {
            // Debug builds only: every player model gains 100 skill points.
            if(!Debug.isDebugBuild)
            {
                return;
            }

            for (int i = 0; i < this.model.partyManager.playerParty.Count; i++)
            {
                var actor = this.model.partyManager.playerParty[i];

                var characterModel = actor.model as CharacterBaseModel;

                if(characterModel != null)
                {
                    characterModel.AddSkillPoint(100f);
                }
            }
        }

        /// <summary>
        /// 全敗北処理
        /// </summary>
        public void NotifyDebugAllDefeat()
        {
            // Debug builds only, and only during WAVE_MAIN: a built attack from the first player,
            // with dodging disabled and atkRate 10000, queues damage on every enemy.
            if(!Debug.isDebugBuild || this.model.currentWavePhase != BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN)
            {
                return;
            }

            var attackInformation = new AttackInformation();
            attackInformation.SetActorId(this.model.partyManager.playerParty[0].ActorId);
            attackInformation.enableDodge = false;
            attackInformation.atkRate = 10000f;

            // _targetsから敵リストを取り出す
            for (int i = 0; i < this.model.partyManager.enemyParty.Count; i++)
            {
                var target = this.model.partyManager.enemyParty[i];
                
                Singleton<BattleLogicManager>.Instance.AddRange(CalculateCharacterBase.Damage(this.model, target, attackInformation, true, BattleConst.Bonus.NORMAL));
            }
        }

        /// <summary>
        /// 必殺技チャージ時間を無しにする
        /// </summary>
        public void NotifyDebugTrinityCharge()
        {
            if(!Debug.isDebugBuild)
            {
                return;
            }

            // Debug builds only: adds 100 to the player ultimate gauge.
            this.model.AddUltimatePoint(100f);
        }

        public void NotifyMusicSet()
        {
        }

        public void NotifyDebugOnWin()
        {
            // Defeats every enemy and, outside the arena, also starts the finishing blow with the
            // first player.
            this.NotifyDebugAllDefeat();
            if (this.model.BattleId != QuestEnvironmentSetting.BATTLE_ID_ARENA)
            {
                this.FinishingBlow(this.model.partyManager.playerParty[0].ActorId);
            }
        }
        #endregion
        /// <summary>
        /// チュートリアルスキルのサジェスト用
        /// </summary>
        public void TutorialCharge()
        {
            // Tutorial quests only. The loop breaks after its first pass, so only the first player
            // actor gets the tutorial skill points, and then the burst gauge is charged.
            if (!Tutorial.isTutorialQuesting)
            {
                return;
            }

            int charaCount = 0;
            for (; charaCount < this.model.partyManager.playerParty.Count; charaCount++)
            {
                var actor = this.model.partyManager.playerParty[charaCount];

                var characterModel = actor.model as CharacterBaseModel;

                if (characterModel != null)
                {
                    characterModel.AddSkillPoint(GameManager.Instance.master.CommonMaster.Data.TUTORIAL_ADD_SKILL_POINT);
                }
                break;
            }

            this.model.AddUltimatePoint(GameManager.Instance.master.CommonMaster.Data.TUTORIAL_ADD_BURST_POINT); 
        }

        /// <summary>
        /// チュートリアルスキルのサジェスト戦のストーリー用
        /// </summary>
        public void TutorialStory()
        {
            // Sends the tutorial notification to the story controller, if one was set up.
            if(this.storyController == null)
            {
                return;
            }

            this.storyController.GlobalNotifyTutorial();
        }
        /// <summary>
        /// Editor gizmos for tuning formations: green lines at each player formation x, red ones at
        /// each enemy formation x, each running from z -10 to 10 at height 0.
        /// </summary>
        void OnDrawGizmos()
        {
            if (this.model == null)
            {
                return;
            }

            if (this.model.partyManager == null)
            {
                return;
            }

            // 左ビハインド(緑)
            Gizmos.color = Color.green;
            var dic = this.model.partyManager.playerFormationPos;
            foreach (var item in dic)
            {
                Gizmos.DrawLine(new Vector3(item.Value, 0f, 10.0f), new Vector3(item.Value, 0f, -10.0f));
            }

            // 右ビハインド(赤)
            Gizmos.color = Color.red;
            dic = this.model.partyManager.enemyFormationPos;
            foreach (var item in dic)
            {
                Gizmos.DrawLine(new Vector3(item.Value, 0f, 10.0f), new Vector3(item.Value, 0f, -10.0f));
            }

            // Uses Unity's object truth test, so missing or destroyed max and min actors end the
            // drawing.
            if (!this.model.partyManager.maxActor || !this.model.partyManager.minActor)
            {
                return;
            }
            var controller01 = this.model.partyManager.maxActor.view as CharacterBaseView;
            var controller02 = this.model.partyManager.minActor.view as CharacterBaseView;

            if (controller01 == null || controller02 == null)
            {
                return;
            }

            if (controller02.bounds == null || controller01.bounds == null)
            {
                return;
            }

            // Draws one cyan box enclosing both the max and min actors' bounds, plus a line
            // between their destinations.
            Bounds total = (Bounds)controller01.bounds;
            total.Encapsulate((Bounds)controller02.bounds);

            Gizmos.color = Color.cyan;
            Gizmos.DrawWireCube(total.center, total.size);
            Gizmos.DrawLine(controller02.Destination, controller01.Destination);
        }
    }
}
