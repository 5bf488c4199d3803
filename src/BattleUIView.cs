/*
 * Drives the on-screen battle display: party icons, wave header and timer, mana and treasure
 * counters, the cut-in overlay, the pause menu and the result view. It also relays button presses
 * back to the battle logic. Init is a coroutine that needs model assigned first. It looks up
 * children by path, creates notify, builds one CharacterUIView per party member and loads effect
 * prefabs from asset bundles. Battle and story events come in through the Notify* and
 * GlobalNotify* methods, while button handlers send parameterless IUIViewListener messages through
 * notify. Most methods walk characterUIView, which is keyed by actor id; Dispose clears it and
 * releases notify.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Listens to battle state, UI status and story events, and owns a NotifyHandler that reports
	/// player input to IUIViewListener subscribers.
	/// </summary>
	public class BattleUIView : MonoBehaviour, IDisposable, NotifyHandler.INotifyListener, BattleModel.IBattleStateListener, BattleModel.IChangeUIStatusListener, BattleStoryController.IBattleStoryListener
	{
		/// <summary>
		/// Horizontal spacing between party icons; AddCharacterUIView steps each new icon this far
		/// to the left.
		/// </summary>
		private const int CHARACTER_ICON_WIDTH				= 145;

		/// <summary>
		/// Main camera found by tag in Init; it projects world positions for treasure items and is
		/// the fallback camera for damage text.
		/// </summary>
		protected Camera mainCamera;
		/// <summary>
		/// Camera used to turn screen points back into positions inside the UI rectangles.
		/// </summary>
		protected Camera uiCamera;

		protected Button autoButton;						//!< オートボタン
		protected Button hightSpeedButton;					//!< ハイスピードボタン
		
		protected GameObject allockMem;						//!< メモリ使用量表示用
		protected GameObject nextWave;						//!< 「次のウェーブへ」ボタン親
		protected GameObject waveTime;						//!< ウェーブ制限時間表示用
		public GameObject waveCount;						//!< ウェーブ番号表示用
		protected Text dropMana;							//!< ドロップマナ表示用
		protected ParticleSystem dropManaEffect;			//!< ドロップマナ獲得時エフェクト
		protected Animator dropManaAnim;					//!< ドロップマナ表示エフェクト
		protected Text dropTreasure;						//!< ドロップ宝箱表示用
		protected Animator dropTreasureAnim;				//!< ドロップ宝箱表示エフェクト
		protected GameObject partyArea;						//!< パーティ表示エリア
		/// <summary>
		/// Number of icons added so far; it sets the next icon's x position and only ever
		/// increases.
		/// </summary>
		protected int partyCount = 0;						//!< パーティ表示の数
		public Transform damageArea;						//!< ダメージ表示処理系まとめ
		public Transform camraTouchArea;					//!< カメラ移動タッチエリア
		protected Transform bossUiView;						//!< UIView
		protected GameObject LockedDescription;				//!< ロック説明文ウィンドウ
		protected StyledText textLockedDescription;			//!< ロック説明文

		[HideInInspector]
		protected UltimateGuageUIView ultimateGuage;		//!< アルティメットゲージ

		/// <summary>
		/// Found under UIStoryArea in Init; NotifyShowStory forwards everything to it.
		/// </summary>
		protected StoryUIView storyView;					//!< ストーリー表示（親を書けばセリフ表示orケット回線表示になる）

		[HideInInspector]
		public BattleModel model;							//!< バトルモデル
		[HideInInspector]
		public BattleResultUIView resultView;				//!< 結果表示

		[SerializeField]
		private QuestBattlePausePopup pausePopup;			//!< ポーズメニュー表示
		/// <summary>
		/// Shared skill detail panel handed to every icon; it starts hidden and is moved to the end
		/// of its siblings so it draws above the icons.
		/// </summary>
		private SkillDetails skillDetails;

		[SerializeField]
		public GameObject cutinCamera;						//!< カットイン用のカメラ
		[SerializeField]
		public RawImage cutinImage;							//!< カットイン差分画像用

		// DEBUG //
		[SerializeField]
		private Text debugDamage1;
		[SerializeField]
		private Text debugSkillCharge;
		[SerializeField]
		private Text debugUltimateCharge;
		[SerializeField]
		private Text debugAutoSkill;

		/// <summary>
		/// Parent for popups; if left unassigned in the inspector, Init falls back to this object.
		/// </summary>
		[SerializeField]
		public GameObject popupRoot;
		[HideInInspector]
		public Animator battleEffect; //!< バトルエフェクトオブジェ

		[SerializeField]
		public BossLifeGuageEffect bossHpGuage; 
		//! キャラクターのUI Viewインスタンス管理用
		protected Dictionary<string, CharacterUIView> characterUIView = new Dictionary<string, CharacterUIView>();

		/// <summary>
		/// True while icons show characters rather than ultimates; only OnCharacterModeChange flips
		/// it.
		/// </summary>
		private bool isCharacterMode = true;


		// Tresureアイテム表示用
		private GameObject tresureItem;
		/// <summary>
		/// Treasure items still flying toward the counter; each one removes itself when its move
		/// finishes.
		/// </summary>
		private List<TresureItem> tresureItems = new List<TresureItem>();

		// Cutin上書き設定用
		[HideInInspector]
		public int cullingMask;
		[HideInInspector]
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		[HideInInspector]
		public float depth;
		[HideInInspector]
		public string cutInActorId;

		// ローカルで発行する通知 /////////////////////////////
		private static SendNotify<IUIViewListener> s_NotifyAutoBattle = (listener) => { listener.NotifyAutoBattle();};
		private static SendNotify<IUIViewListener> s_NotifyHighSpeedPlay = (listener) => { listener.NotifyHighSpeedPlay();};
		private static SendNotify<IUIViewListener> s_NotifyPauseBattle = (listener) => { listener.NotifyPauseBattle();};
		private static SendNotify<IUIViewListener> s_NotifyResumeBattle = (listener) => { listener.NotifyResumeBattle();};
		private static SendNotify<IUIViewListener> s_NotifyBackScene = (listener) => { listener.NotifyBackScene();};
		private static SendNotify<IUIViewListener> s_NotifyRetire = (listener) => { listener.NotifyRetire();};
		private static SendNotify<IUIViewListener> s_NotifyNextWave = (listener) => { listener.NotifyNextWave();};
		private static SendNotify<IUIViewListener> s_NotifyDebugSkillCharge = (listener) => { listener.NotifyDebugSkillCharge();};
		private static SendNotify<IUIViewListener> s_NotifyDebugAllDefeat = (listener) => { listener.NotifyDebugAllDefeat();};
		private static SendNotify<IUIViewListener> s_NotifyDebugTrinityCharge = (listener) => { listener.NotifyDebugTrinityCharge();};
		private static SendNotify<IUIViewListener> s_NotifyDebugOnWin = (listener) => { listener.NotifyDebugOnWin();};

		/// <summary>
		/// Created in Init and set to null by Dispose; the button handlers and AddCharacterUIView
		/// use it.
		/// </summary>
		public NotifyHandler notify
		{
			get;
			private set;
		}

		//! 初期化
		public virtual IEnumerator Init()
		{
			// Both cameras are found by tag; if either tag is missing from the scene, GetComponent
			// is called on null and Init fails here.
			mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
			uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();

			allockMem = this.transform.Find("AllocMem").gameObject;
			nextWave = this.transform.Find("NextWave").gameObject;
			waveTime = this.transform.Find("HeaderArea/WaveTime").gameObject;		// ウェーブ制限時間
			waveCount = this.transform.Find("HeaderArea/WaveCount").gameObject;		// ウェーブ番号
			autoButton = this.transform.Find("ButtonAuto").gameObject.GetComponent<Button>();
			hightSpeedButton = this.transform.Find("ButtonFast").gameObject.GetComponent<Button>();
			partyArea = this.transform.Find("PartyArea").gameObject;
			damageArea = this.transform.Find("DamageArea").transform;
			camraTouchArea = this.transform.Find("CameraTouchArea").transform;
			dropMana = this.transform.Find("HeaderArea/Mana/Text").gameObject.GetComponent<Text>();
			dropManaAnim = this.transform.Find("HeaderArea/Mana").gameObject.GetComponent<Animator>();
			dropTreasure = this.transform.Find("HeaderArea/Tresure/Text").gameObject.GetComponent<Text>();
			dropTreasureAnim = this.transform.Find("HeaderArea/Tresure").gameObject.GetComponent<Animator>();
			ultimateGuage = this.transform.Find("UIUltimateButton").GetComponent<UltimateGuageUIView>();
			storyView = this.transform.Find("UIStoryArea").GetComponent<StoryUIView>();
			skillDetails = transform.Find("PartyArea/SkillDetails").GetComponent<SkillDetails>();
			skillDetails.gameObject.SetActive(false);
			// The cut-in image gets its own material instance; ShowCutinImage later fills that
			// instance for the chosen character.
			cutinImage.material = Character.CreateStandingOutlineMaterialInstance();

			// Must exist before the icon loop below, because AddCharacterUIView registers each
			// icon with it.
			notify = new NotifyHandler();

   			// 虹楽器は表示しない
			if(this.model.BattleId == 5)
			{
				waveCount.SetActive(false);
				this.transform.Find("HeaderArea/Mana").gameObject.SetActive(false);
				this.transform.Find("HeaderArea/Tresure").gameObject.SetActive(false);
			}

			// Only battle id 2 sets bossUiView, so MoveAilmentIcons does nothing in other battles.
			if(this.model.BattleId == 2)
			{
   				bossUiView = this.transform.Find("HeaderArea/BossUIView");
				waveCount.gameObject.SetActive(false);
			}

			// ウェーブ制限時間を非表示
			waveTime.SetActive(false);

			// 次のウェーブへ進むボタンを非表示
			nextWave.SetActive(false);
			
			// キャラクターのUI Viewインスタンス作成
			List<Actor> playerParty = this.model.partyManager.playerParty;
			GameObject iconPrefab = Resources.Load<GameObject>("QuestBattle/CharacterUIView");

			// Every party actor's controller is cast to CharacterBaseController and its model used
			// directly, so a controller of another type throws here.
			for(int i = 0; i < playerParty.Count; ++i)
			{
				Actor actor = playerParty[i];
				CharacterBaseController charactercontroller = (actor.controller as CharacterBaseController);
				this.AddCharacterUIView(iconPrefab, charactercontroller.model);
			}

			// Runs after the icons exist, since it looks up each actor's view by id.
			GlobalNotifyUpdateBurstCombo();

			// Moves the shared detail panel after the new icons so it draws over them.
			skillDetails.transform.SetAsLastSibling();

			
			// ポップアップ表示ルール変更のためPopupRootを参照していない時のみ外部から差し込む
			if(popupRoot == null)
			{
				popupRoot = this.gameObject;
			}

			// オートボタンのロック説明ウィンドウ初期化
			Transform lockedTransform	= popupRoot.transform.Find("LockedDescription");
			LockedDescription		= (lockedTransform != null) ? lockedTransform.gameObject : null;
			if(LockedDescription != null)
			{
				textLockedDescription	= LockedDescription.transform.Find("TextDiscription").gameObject.GetComponent<StyledText>();
				LockedDescription.SetActive(false);
			}
			// When auto play is not allowed, the auto button's click is replaced by a hold-to-show
			// explanation.
			if(!model.IsAutoEnable) { AutoButtonLockedDescription(); }

			// バトルエフェクト用のポップアップを初期化する
			string targetPath = "Additional/Battle/Battle_UIEffects";
			// Init waits for this effect's loaded callback before going on. The two loads after it
			// are not awaited, so dropManaEffect can still be null later, which is why the mana
			// code checks it.
			if(Singleton<ResourceManager>.Instance.IsExist(targetPath))
			{
				bool effectLoaded = false;
				Singleton<ResourceManager>.Instance.GetAssetBundle(targetPath, AssetType.COMMON, true, (res) => 
				{
					GameObject obj = GameObject.Instantiate(res) as GameObject;
					battleEffect = obj.GetComponent<Animator>();
					battleEffect.transform.SetParent(popupRoot.transform, false);
					battleEffect.transform.SetAsFirstSibling();

					effectLoaded = true;					
				});
				while(!effectLoaded) { yield return null; }
			}

			targetPath = "Additional/Effects/Battle/Common/Prefab/Cut_In_Particle_Sparkles";
			Singleton<ResourceManager>.Instance.GetAssetBundle(targetPath, AssetType.COMMON, true, (res) => 
			{
				GameObject obj = GameObject.Instantiate(res) as GameObject;
				
				var parent = cutinCamera.transform.Find("UI");
				obj.transform.SetParent(parent, false);
				obj.transform.SetSiblingIndex(0);
			});

			targetPath = "Additional/Effects/Battle/Common/Prefab/mana_effect";
			Singleton<ResourceManager>.Instance.GetAssetBundle(targetPath, AssetType.COMMON, true, (res) => 
			{
				GameObject obj = GameObject.Instantiate(res) as GameObject;
				var parent = dropMana.transform.parent;
				obj.transform.SetParent(parent, false); 
				// Places the particles at a fixed offset inside the mana header.
				obj.transform.localPosition = new Vector3(35f, 7f, 0f);
				dropManaEffect = obj.GetComponent<ParticleSystem>();
				// Stopped at once so it only plays when mana is gained.
				dropManaEffect.Stop();
			});

			StartCoroutine(InitTresureItem());

			// In debug builds, shows the current damage-1 setting and hides the other three debug
			// labels' parents.
			if(Debug.isDebugBuild)
			{
				debugDamage1.text = "全ダメ1:" + (QuestBattleSetting.GetDebugDamage1() == 1 ? "\nON" : "\nOFF");
				debugSkillCharge.transform.parent.gameObject.SetActive(false);
				debugUltimateCharge.transform.parent.gameObject.SetActive(false);
				debugAutoSkill.transform.parent.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Starts an asynchronous load of the treasure prefab unless one is already set;
		/// GlobalNotifyShowTresureItem falls back to a synchronous load if it is still missing.
		/// </summary>
		private IEnumerator InitTresureItem()
		{
			if(tresureItem == null)
			{
				ResourceRequest req = Resources.LoadAsync("QuestBattle/UITresureItem");
				yield return req;

				this.tresureItem = req.asset as GameObject;
			}
		}

		//! リスナー解除
		public void Dispose()
		{
			// Stops the repeating tween that NotifyWaveEnd started on the next-wave button.
			if(nextWave != null)
			{
				iTween.Stop(nextWave.gameObject);
			}
			
			if(this.characterUIView != null)
			{
				foreach(KeyValuePair<string, CharacterUIView> pair in characterUIView)
				{
					// Each icon is disposed before the dictionary is cleared, so no view is
					// dropped while still registered.
					pair.Value.Dispose();
				}
				this.characterUIView.Clear();
			}

			if(notify != null)
			{
				notify.Dispose();
				notify = null;
			}
		}

		//! 次ウェーブ準備
		public void NotifyWaveInit()
		{
			// Resets the timer text and hides it, runs the wave-number animation, and hides the
			// next-wave button until the wave ends.
			TimeUpdate(this.model.waveTimer);
			waveTime.SetActive(false);
			WaveUpdate(this.model.waveCount);
			nextWave.SetActive(false);

			// セリフを見ればわかるが、ウェーブ2, 3の初期化は1ウェーブ目終了時に実行される予定
			int axel = -1;
			switch(model.waveCount)
			{
				case 2:
					axel = 3;
					break;

				case 3:
					axel = 6;
					break;
			}

			if(axel != -1)
			{
				model.GlobalNotifyShowCharacterSerif(axel, true, null);
			}
		}

		public void NotifyWaveStart()
		{
			// ウェーブ制限時間等表示
			waveTime.SetActive(true);

			// The line id defaults to 1 for wave 1 (or any wave other than 2 or 3); wave 2 gives 4
			// and wave 3 gives 7.
			int axel = 1;
			switch(model.waveCount)
			{
				case 2:
					axel = 4;
					break;

				case 3:
					axel = 7;
					break;
			}

			model.GlobalNotifyShowCharacterSerif(axel, true, null);
		}

		public void NotifyWaveEnd()
		{
			// 「次のウェーブへ」ボタン
			nextWave.SetActive(true);
			// Nudges the button 1 unit along x over 1.5 s and repeats; Dispose stops it with
			// iTween.Stop.
			iTween.MoveAdd(nextWave.gameObject, iTween.Hash(
				new object[]
				{
					"x", 		1,
					"time", 	1.5f,
					"easetype", iTween.EaseType.easeOutQuad,
					"looptype", iTween.LoopType.loop
				}));

			// The line id defaults to 2; wave 2 gives 5 and wave 3 gives 8.
			int axel = 2;
			switch(model.waveCount)
			{
				case 2:
					axel = 5;
					break;

				case 3:
					axel = 8;
					break;
			}

			model.GlobalNotifyShowCharacterSerif(axel, true, null);
		}

		public void SetUpResultView(BattleConst.Judge _judge, SceneMainBase _scene = null)
		{
			// Disables the auto and speed buttons and hides the lock description so neither can be
			// used over the result screen.
			autoButton.enabled = false;
			hightSpeedButton.enabled = false;
			
			if(LockedDescription != null) { LockedDescription.SetActive(false); }
			
			// Looked up and initialised only on the first call; later calls only run SetUp with
			// the new judge.
			if(this.resultView == null)
			{
				this.resultView = this.transform.Find("UIPopupRoot/ResultView").GetComponent<BattleResultUIView>();
				resultView.Init(model);
			}

			resultView.SetUp(_judge, _scene);
		}

		public void ShowResultView()
		{
			// Turns off every icon's skill gauge before the result view shows.
			foreach(KeyValuePair<string, CharacterUIView> pair in characterUIView)
			{
				pair.Value.NotifyEnableSkillGuage(false);
			}

			// Closes the pause menu if one is assigned, with the same argument SetPauseMenuEnable
			// uses to hide it.
			if(pausePopup)
			{
				pausePopup.SetActive(false, 1);
			}

			waveCount.SetActive(false);
			resultView.Show();
		}

		public void SetResultViewBlock(bool _flag)
		{
			resultView.SetActiveBlockingUI(_flag);
		}

		public void NotifyAddMana()
		{
			// MonoBehaviour起動チェック
			if(this.gameObject.activeSelf)
			{
				// Started by name, so the method name GetMana must stay in sync with this string.
				StartCoroutine("GetMana");
			}
			else
			{
				if(dropManaEffect != null)
				{
					dropManaEffect.Play();
				}
				dropManaAnim.SetTrigger("onAddEvent");
				dropMana.text = model.dropMana.ToString();
				SoundPlayer.Instance.PlaySE( SoundPlayer.SE.BATTLE_GET );
			}
		}

		/// <summary>
		/// Waits 1.5 s, starts the particles, then 0.2 s later triggers the header animation,
		/// refreshes the text from model.dropMana and plays the pickup sound.
		/// </summary>
		private IEnumerator GetMana()
		{
			yield return new WaitForSeconds(1.5f);
			if(dropManaEffect != null)
			{
				dropManaEffect.Play();
			}

			yield return new WaitForSeconds(0.2f);
			dropManaAnim.SetTrigger("onAddEvent");
			dropMana.text = model.dropMana.ToString();

			SoundPlayer.Instance.PlaySE( SoundPlayer.SE.BATTLE_GET );
		}

		/// <summary>
		/// アルティメットゲージが増加した通知
		/// </summary>
		/// <param name="_max">バーストゲージ最大値</param>
		/// <param name="_current">バーストゲージ現在値</param>
		public void NotifyAddUltimateGuage(int _max, int _current)
		{
			// The gauge widget is updated first; what follows only sets the pulse on the icons.
			ultimateGuage.AddUltimateGuage(_max, _current);

			if(_current >= _max)
			{
				model.GlobalNotifyShowCharacterSerif(15, false, null);

				// バーストトリニティが可能になったのバーストアイコンをパルス
				foreach(KeyValuePair<string, CharacterUIView> pair in characterUIView)
				{
					pair.Value.SetUltimateMax(true);
				}
			}
			else if(_current <= 0)
			{
				// アルティメットが発動した時に全キャラをパルスさせていたのを解除
				foreach(KeyValuePair<string, CharacterUIView> pair in characterUIView)
				{
					pair.Value.SetUltimateMax(false);
				}
			}
		}

		public void MoveAilmentIcons(GameObject _icons)
		{
			if(_icons == null) { return; }
			
			// Used only when a boss view exists; the icons move under it with a fixed offset and
			// right-aligned grid, and otherwise stay where they are.
			if(bossUiView != null)
			{
				_icons.transform.SetParent(bossUiView.transform, false);
				_icons.transform.localPosition = new Vector2(40f, -40f);
				_icons.transform.localRotation = Quaternion.identity;
				var grid = _icons.GetComponent<GridLayoutGroup>();
				if(grid != null) { grid.childAlignment = TextAnchor.MiddleRight; }
			}
		}

		public void NotifyShowStory(int _characterId, int _displayLevel, string _story, bool _isPlayer, System.Action _callback)
		{
			storyView.ShowStory(_characterId, _displayLevel, _story, _isPlayer, _callback);
		}

		public void NotifyStroyCount(int _count)
		{
			// Any positive count of active stories marks a story as playing; zero or negative
			// clears it.
			model.isStoryPalying = (_count > 0);
		}
		
		public void TimeUpdate(float _timer)
		{
			// The child is looked up on each call. Example: 125.7 s gives floor(2.095)=2 and
			// floor(5.7)=5, shown as "02:05".
			Text waveTimeText = waveTime.transform.FindChild("Text").GetComponent<Text>();
			waveTimeText.text = Mathf.FloorToInt(_timer/60f).ToString("00") + 
								":" + 
								Mathf.FloorToInt(_timer%60f).ToString("00");
		}
		
		private void WaveUpdate(int _waveNo)
		{
			Animator animator = waveCount.GetComponent<Animator>();
			// Only waves 2 and 3 have animation triggers; any other number leaves the animator
			// unchanged.
			switch(_waveNo)
			{
			case 2:
				animator.SetTrigger("OnWave2");
				break;
			case 3:
				animator.SetTrigger("OnWave3");
				break;
			default:
				break;
			}
		}

		private void SetPauseMenuEnable(bool active)
		{
			if(active)
			{
				// The first time the menu opens it is moved under popupRoot and its buttons are
				// wired; this step is skipped once IsInitalize reports true.
				if(!pausePopup.IsInitalize())
				{
					pausePopup.transform.SetParent(popupRoot.transform, false);
					
					// ポーズメニュー
					pausePopup.AddEvents(new Dictionary<string, UnityEngine.Events.UnityAction>()
					{
						{"RetryButton",			OnResumeButton},
						{"RetireButton",		OnRetireButton},
						{"CameraOnButton",		OnCameraOnButton},
						{"CameraOffButton",		OnCameraOffButton},
					});

					// ポーズメニュー Debug
					pausePopup.AddEvents(new Dictionary<string, UnityEngine.Events.UnityAction>()
					{
						{"ButtonStatus",		OnStatusButton},
						{"ButtonSkillCharge",	OnSkillChargeButton},
						{"ButtonTrinityCharge",	OnTrinityChargeButton},
						{"ButtonAllDefeat",		OnAllDefeat},
						{"ButtonWin",			OnWin},
						{"ButtonDamage1",		OnDamage1},
						{"ButtonSkillChargeHigh",	OnSkillChargeHigh},
						{"ButtonBurstChargeHigh",	OnBurstChargeHigh},
						{"ButtonAuto100",		OnAuto100},
					});
				}
				
				// Shows the menu and passes the battle id; hiding always passes 1.
				pausePopup.SetActive(true, model.BattleId);
				return;
			}
			else
			{
				pausePopup.SetActive(false, 1);
				return;
			}
		}

		/// <summary>
		/// 個別特殊キャラクター用Viewを作成する
		/// </summary>
		public void AddCharacterUIView(GameObject _obj, CharacterBaseModel _model)
		{
			// Each icon steps one icon width to the left: with 145, icons 0, 1 and 2 sit at x =
			// -80, -225 and -370.
			float posX = (partyCount * -CHARACTER_ICON_WIDTH) - 80f;
			
			var icon = CharacterUIView.Create(_model.info, _model.actorId, _model.info.ultimeteSkillId, _model.info.actionSkillId, _obj);
            icon.transform.SetParent(partyArea.transform, false);
			icon.transform.localPosition = new Vector3(posX, -15.0f, 0.0f);
			icon.SkillDetails = skillDetails;
			
			// The icon listens both to its character model and to this view's notify, so it gets
			// character updates and UI messages.
			_model.notify.AddListener(icon);
			this.notify.AddListener(icon);
						
			// Dictionary.Add throws on a duplicate actor id, and then partyCount is not
			// incremented.
			this.characterUIView.Add(_model.actorId, icon);
			++partyCount;
		}

		public void ShowCutinImage(string _actorId, int _characterId, int _step)
		{
			cutInActorId = _actorId;
			// The image stays hidden until the outline material is built; the callback then sets
			// it to white and shows it.
			cutinImage.gameObject.SetActive(false);
			Character.CreateStandingOutlineMaterial(_characterId, _step, () =>
			{
				cutinImage.color = Color.white;
				cutinImage.gameObject.SetActive(true);
			}, cutinImage.material);
			var camera = cutinCamera.GetComponent<Camera>();
			camera.clearFlags = CameraClearFlags.SolidColor;
			cutinCamera.SetActive(true);
			// Damage text and camera touch input are switched off during the cut-in;
			// CancelCutinImage turns them back on.
			damageArea.gameObject.SetActive(false);
			camraTouchArea.gameObject.SetActive(false);

			var animator = cutinCamera.transform.GetComponent<Animator>();
			animator.SetTrigger("CutinStart");
		}

		public void CancelCutinImage()
		{
			cutinCamera.SetActive(false);

			camraTouchArea.gameObject.SetActive(true);
			damageArea.gameObject.SetActive(true);
			
			// Restores the main camera only when depth shows that settings were saved, then clears
			// the flag so a second cancel leaves the camera alone.
			if(depth != 0f)
			{
				// Cutin中に上書きされた設定を元に戻す
				var camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
				camera.cullingMask = cullingMask;
				camera.clearFlags = clearFlags;
				camera.depth = depth;
				depth = 0f;
			}
		}

		public void ShowBattleEffect(string _name)
		{
			// Does nothing when the effect prefab was not loaded or has no child with this name;
			// otherwise plays the animator state of the same name.
			if(battleEffect == null) { return; }
			
			Transform obj = battleEffect.transform.Find(_name);
			if(obj != null)
			{
				battleEffect.Play(_name);
				return;
			}
		}


		public bool UpdateBossHP(float _max, float _current)
		{
			// Returns false and leaves the gauge unchanged when its parent is hidden. Otherwise it
			// scales the gauge to current/max, for example 250/1000 gives 0.25, and returns true.
			if(!bossHpGuage.transform.parent.gameObject.activeSelf) { return false; }

			bossHpGuage.SetScale((_current / _max), 0.0f);
			return true;
		}

		/// <summary>
		/// オートボタンの説明文を表示する
		/// </summary>
		private void AutoButtonLockedDescription()
		{
			// Removes the auto button's click handlers; an EventTrigger then shows the lock text
			// while the pointer is held and hides it on release.
			autoButton.onClick.RemoveAllListeners();
			
			if(textLockedDescription != null) { textLockedDescription.text = I18n.Instance.t("auto_locked_description", string.Empty); }

			EventTrigger.Entry evEnter = new EventTrigger.Entry();
			evEnter.eventID	= EventTriggerType.PointerDown;
			evEnter.callback.AddListener((_eventData) => {
				if(LockedDescription != null) { LockedDescription.SetActive(true); }
			});

			EventTrigger.Entry evExit = new EventTrigger.Entry();
			evExit.eventID	= EventTriggerType.PointerUp;
			evExit.callback.AddListener((_eventData) => {
				if(LockedDescription != null) { LockedDescription.SetActive(false); }
			});
			
			// Adds a new EventTrigger component on each call.
			EventTrigger evTrigger = autoButton.gameObject.AddComponent<EventTrigger>();
			evTrigger.triggers.Add(evEnter);
			evTrigger.triggers.Add(evExit);
		}

		//------------------------------------------------------------------------
		// 通知
		//------------------------------------------------------------------------
		//! 戦闘クラス UI更新通知リスナー
		public interface IUIViewListener : NotifyHandler.INotifyListener
		{
			void NotifyAutoBattle();
			void NotifyHighSpeedPlay();
			void NotifyPauseBattle();
			void NotifyResumeBattle();
			void NotifyBackScene();
			void NotifyRetire();
			void NotifyNextWave();
			// debug
			void NotifyDebugSkillCharge();
			void NotifyDebugAllDefeat();
			void NotifyDebugTrinityCharge();
			void NotifyMusicSet();
			void NotifyDebugOnWin();
		}

		// ダメージ表示
		[GlobalNotification]
		public void GlobalNotifyShowDamageText(Vector3 _pos, string _text, BattleConst.DamageTextType _textType, BattleConst.Element _elementType, BattleConst.Bonus _weak, BattleConst.COUNTER _counter)
		{
			// カメラを取得
			var cameras = Camera.allCameras;
			// Uses the first camera whose name contains Cam_EF_Battle and falls back to the main
			// camera; the damage text is skipped if both are missing.
			var cam = this.mainCamera;
			for(int i = 0; i < cameras.Length; ++i)
			{
				if(cameras[i].name.Contains("Cam_EF_Battle"))
				{
					cam = cameras[i];
					break;
				}
			}

			if(cam == null) { return; }

			// ダメージ表示用のオブジェクトを作成
			var obj = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/damage_text");
			// The pooled text object is placed under damageArea, so hiding that area also hides
			// all damage text.
			obj.transform.SetParent(this.damageArea, false);
			var dmgText = obj.GetComponent<DamageText>();

			// 世界座標の位置 -> 画面表示の位置 -> World座標での画面表示の位置
			var worldPos = cam.WorldToScreenPoint(_pos);

			var pos = Vector3.zero;
			// Converts the screen point into a world position on the damageArea plane as seen by
			// the UI camera, so the text lines up with the target on screen.
			RectTransformUtility.ScreenPointToWorldPointInRectangle(dmgText.transform.parent as RectTransform, worldPos, uiCamera, out pos);
			dmgText.SetPosition(pos);

			// Dodge, miss and invalid show a fixed label, heal shows the text as a heal, and every
			// other type is drawn as damage with element, weakness and counter styling.
			if(_textType == BattleConst.DamageTextType.DODGE ||
				_textType == BattleConst.DamageTextType.MISS ||
				_textType == BattleConst.DamageTextType.INVALID)
			{
				// MISS／回避／無効
				dmgText.ShowText(_textType);
			}
			else if(_textType == BattleConst.DamageTextType.HEAL)
			{
				// 回復
				dmgText.ShowHeal(_text);
			}
			else
			{
				// ダメージ
				dmgText.ShowDamageText(_text, _textType, _elementType, _weak, _counter);
			}
		}

		public int GetTresureItemCount()
		{
			// Counts treasure items still in flight; an item leaves the list when it reaches the
			// counter.
			return this.tresureItems.Count;
		}

		// TresureItem表示
		[GlobalNotification]
		public void GlobalNotifyShowTresureItem(Vector3 _pos)
		{
			if(tresureItem == null)
			{
				// Loads synchronously if the asynchronous preload has not finished yet.
				tresureItem = Resources.Load<GameObject>("QuestBattle/UITresureItem");
			}
			var item = GameObject.Instantiate(tresureItem).GetComponent<TresureItem>();
			item.SetParent(damageArea);

			// 世界座標の位置 -> 画面表示の位置 -> World座標での画面表示
			var worldPos = mainCamera.WorldToScreenPoint(_pos);

			var pos = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(item.transform.parent as RectTransform, worldPos, uiCamera, out pos);
			// The item is tracked before its move starts and is removed in the arrival callback.
			tresureItems.Add(item);
			item.SetPosition(pos);
			// Flies to the treasure counter; on arrival it adds 1 treasure to the model, refreshes
			// the count and plays the animation and sound.
			item.MoveStart(dropTreasure.transform.position, () => 
			{
				// 宝箱ゲージ加算
				model.AddTreasure(1);

				// 表示更新
				dropTreasure.text = model.dropTreasure.ToString();
				dropTreasureAnim.SetTrigger("onAddEvent");
				SoundPlayer.Instance.PlaySE( SoundPlayer.SE.BATTLE_GET );
				tresureItems.Remove(item);
			});
		}

		// Damage表示
		[GlobalNotification]
		public void GlobalNotifyActivationShowDamage(bool _value)
		{
			if(this.damageArea != null)
			{
				this.damageArea.gameObject.SetActive(_value);
			}
		}

		//ウルトの切り替えボタンタップ時の処理
		[GlobalNotification]
		public void GlobalNotifyChangeUltimateButtonMode(bool _isCharacterMode)
		{
			// A request for the mode that is already showing is ignored, so repeated notifications
			// do not toggle back and forth.
			if(_isCharacterMode == isCharacterMode)
			{
				return;
			}
			OnCharacterModeChange();
		}
		
		/// <summary>
		/// ウルトの連結表示を更新する
		/// </summary>
		/// <param name="_actorId">ウルト発動者</param>
		[GlobalNotification]
		public void GlobalNotifyUpdateBurstCombo(string _actorId = null)
		{
			// The first pass counts enabled actors per ultimate skill id and hides the burst
			// effect of disabled ones. The second pass gives each enabled actor the count for its
			// skill. Example: two enabled actors sharing skill 10 and one with skill 20 get 2, 2
			// and 1.
			List<Actor> party = model.partyManager.playerParty;
			Dictionary<int, int> aliveUltBurstCountMap = new Dictionary<int,int>();
			for(int i = 0; i < party.Count; ++i)
			{
				Actor actor = party[i];
				if(actor == null) { continue; }
				
				CharacterBaseController charactorController = (actor.controller as CharacterBaseController);
				// A disabled or skill-locked actor is not counted, so it does not raise the combo
				// of actors sharing its skill.
				if(((charactorController.model.IsEnableSkill() == false) || (actor.controller.IsEnable() == false)))
				{
					//このアクターの情報は取得しない
					characterUIView[actor.ActorId].HideBurstEffect();
					continue;
				}
				//いなくなったら消す。1のままだと割引の計算を誤った値を取ってしまう。
				if(!aliveUltBurstCountMap.ContainsKey(charactorController.model.info.ultimeteSkillId))
				{
					aliveUltBurstCountMap.Add(charactorController.model.info.ultimeteSkillId, 0);
				}
				aliveUltBurstCountMap[charactorController.model.info.ultimeteSkillId]++;
			}
			
			for(int i = 0; i < party.Count; ++i)
			{
				Actor actor = party[i];
				// Skips the same actors the first pass did not count, so the map lookup below
				// always finds the key.
				if(actor == null || actor.controller.IsEnable() == false) { continue; }
				CharacterBaseController charactorController = (actor.controller as CharacterBaseController);
				//ウルトリミットでなければ非表示
				if(charactorController.model.IsEnableSkill() == false) { continue; }
				
				int burstComboCount = aliveUltBurstCountMap[charactorController.model.info.ultimeteSkillId];
				characterUIView[actor.ActorId].SetBurstCombo(burstComboCount);
			}
		}

		/// <summary>
		/// ハイスピードボタン押下時の処理
		/// </summary>
		public void OnHighSpeedButton(bool _playSE = true)
		{
			// 画像切り替え
			var press = hightSpeedButton.transform.Find("Press");
			// The model flag is read before the notification goes out: with high speed off, Press
			// is shown and the OK sound plays; with it on, Press is hidden and the cancel sound
			// plays.
			press.gameObject.SetActive(!model.HighSpeedPlay);

			// サウンド
			if(_playSE)
			{
				if(!model.HighSpeedPlay)
				{
					SoundPlayer.Instance.PlayButtonOK();
				}
				else
				{
					SoundPlayer.Instance.PlayButtonCancel();
				}
			}
						
			// 通知
			this.notify.Notify(s_NotifyHighSpeedPlay);
		}

		/// <summary>
		/// オートボタン押下時の通知
		/// </summary>
		public void OnAutoButton(bool _playSE = true)
		{
			// オート有効時のみ通知
			if(this.model.IsAutoEnable == false){ return ; }

			// 画像切替
			var press = autoButton.transform.Find("Press");
			// Same pattern as the speed button, reading model.autoPlay before listeners are told.
			press.gameObject.SetActive(!model.autoPlay);

			// サウンド
			if(_playSE)
			{
				if(!model.autoPlay)
				{
					SoundPlayer.Instance.PlayButtonOK();
				}
				else
				{
					SoundPlayer.Instance.PlayButtonCancel();
				}
			}
			
			// 通知
			this.notify.Notify(s_NotifyAutoBattle);
		}

		/// <summary>
		/// NEXTボタン押下時の処理
		/// </summary>
		public void OnNextButton()
		{
			this.notify.Notify(s_NotifyBackScene);
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// 次のウェーブへすすむボタン押下時の処理
		/// </summary>
		public void OnNextWave()
		{
			this.notify.Notify(s_NotifyNextWave);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// キャラアイコンモードの切り替えをボタン押下操作時のみ行う場合に呼ぶ
		/// </summary>
		public void OnCharacterModeChange()
		{
			// Flips the mode and then switches every icon. The skill flag defaults to true when
			// the actor is not found or its model is not a CharacterBaseModel.
			isCharacterMode = !isCharacterMode;
			ultimateGuage.ChangeImage();
			foreach(KeyValuePair<string, CharacterUIView> pair in characterUIView)
			{
				bool skillEnable = true;
				Actor actor = model.FindActor(pair.Value.ActorId);
				if(actor != null)
				{
					CharacterBaseModel charModel = actor.model as CharacterBaseModel;
					if(charModel != null) skillEnable = charModel.IsEnableSkill();
				}
				if(isCharacterMode)
				{
					pair.Value.SwitchIcon(false, skillEnable);
				} 
				else 
				{
					pair.Value.SwitchIcon(true, skillEnable);
				}
			}
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_PUSH);
		}
		
		/// <summary>
		/// ポーズボタン押下時の処理
		/// </summary>
		public void OnPauseButton()
		{
			// Outside the BATTLE_WAVE phase the button does nothing: no menu, notification or
			// sound.
			if(this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
			{
				// ウェーブ以外ではポーズ不可
				return;
			}
			// The menu is shown before listeners are told to pause.
			this.SetPauseMenuEnable(true);
			
			// 通知
			this.notify.Notify(s_NotifyPauseBattle);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// 再開ボタン押下時の処理
		/// </summary>
		public void OnResumeButton()
		{
			this.SetPauseMenuEnable(false);
			
			// 通知
			this.notify.Notify(s_NotifyResumeBattle);
			SoundPlayer.Instance.PlayButtonCancel();
		}
		
		/// <summary>
		/// 戦闘から抜けるボタン押下時の処理
		/// </summary>
		public void OnRetireButton()
		{
			// The stamina cost is unboxed from battleParam as int, which throws if the key is
			// missing or holds another type. Retire is sent only from the popup's confirm
			// callback.
			var ui = QuestBattleRetirePopup.Show((int)model.battleParam["retireStumina"], ()=> 
			{
				// 通知
				this.notify.Notify(s_NotifyRetire);
			}, QuestBattleRetirePopup.TYPE.NONE, null);
			// The popup is placed under popupRoot so it stacks with the other battle popups.
			ui.transform.SetParent(this.popupRoot.transform, false);
			
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// カメラ演出ON
		/// </summary>
		public void OnCameraOnButton()
		{
			// The on button stores ACTIVE2 and the off button stores ACTIVE as the camera type
			// setting.
			QuestBattleSetting.SetCameraType(BattleConst.CameraType.ACTIVE2);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// カメラ演出OFF
		/// </summary>
		public void OnCameraOffButton()
		{
			QuestBattleSetting.SetCameraType(BattleConst.CameraType.ACTIVE);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// ステータスボタン押下時の処理
		/// </summary>
		public void OnStatusButton()
		{
			if(!Debug.isDebugBuild) { return; }

			// 表示・非表示切替
			this.allockMem.SetActive(!this.allockMem.activeSelf);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// スキルチャージボタン押下時の処理
		/// </summary>
		public void OnSkillChargeButton()
		{
			if(!Debug.isDebugBuild) { return; }

			// 通知
			this.notify.Notify(s_NotifyDebugSkillCharge);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// 即死ボタン押下時の処理
		/// </summary>
		public void OnAllDefeat()
		{
			if(!Debug.isDebugBuild) { return; }

			// 通知
			this.notify.Notify(s_NotifyDebugAllDefeat);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// 宝箱ストック、魔力ストックボタン押下時の処理
		/// </summary>
		public void OnTrinityChargeButton()
		{
			if(!Debug.isDebugBuild) { return; }

			// 通知
			this.notify.Notify(s_NotifyDebugTrinityCharge);
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		/// <summary>
		/// 勝利ボタン押下時の処理
		/// </summary>
		public void OnWin()
		{
			if(!Debug.isDebugBuild) { return; }

			// Closes the pause menu and sends resume first, so both the cancel and OK sounds play
			// before the win message.
			this.OnResumeButton();
			
			// 通知
			this.notify.Notify(s_NotifyDebugOnWin);
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// 被ダメージ1ボタン
		/// </summary>
		public void OnDamage1()
		{
			if(!Debug.isDebugBuild) { return; }

			// Toggles the stored setting between 1 and 0: a stored 1 becomes 0 and the label reads
			// OFF.
			int dmg = (QuestBattleSetting.GetDebugDamage1() == 1) ? 0 : 1;
			QuestBattleSetting.SetDebugDamage1(dmg);
			debugDamage1.text = "全ダメ1:" + (dmg == 1 ? "\nON" : "\nOFF");
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// デバッグ用ボタン（効果音のみ）
		/// </summary>
		public void OnSkillChargeHigh()
		{
			// In debug builds this button only plays the OK sound; in other builds it does
			// nothing.
			if(!Debug.isDebugBuild) { return; }
			
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// デバッグ用ボタン（効果音のみ）
		/// </summary>
		public void OnBurstChargeHigh()
		{
			// Like the button above, this only plays the OK sound in debug builds.
			if(!Debug.isDebugBuild) { return; }

			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// デバッグ用ボタン（効果音のみ）
		/// </summary>
		public void OnAuto100()
		{
			// Also only plays the OK sound, and only in debug builds.
			if(!Debug.isDebugBuild) { return; }
			
			SoundPlayer.Instance.PlayButtonOK();
		}
	}
}
