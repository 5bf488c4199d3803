/*
 * Runs the battle HUD for a battle with several players. Awake finds the child widgets. Model
 * notifications then add character, boss and player icons and update gauges, life, logs, cut-ins
 * and emoticons. Button presses go out as IUIViewListener calls through the view's own
 * NotifyHandler. Before the fight, the standby view lists joining players and is hidden once the
 * countdown given to TimeUpdate reaches zero. After the fight, SetupResultView prepares the result
 * popup and a coroutine paces the level-up and first-time reward popups on top of it.
 */
namespace Saga
{
	using System.Text.RegularExpressions;
	using System.Collections;
	using System.Collections.Generic;
	using System;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using Tutorials;

	#region MonoBehaviour

	/// <summary>
	/// Receives model changes through the listener interfaces it implements. Its notify handler
	/// carries UI events outward to IUIViewListener implementers, and every party icon is
	/// registered on it as well.
	/// </summary>
	public class ConnectBattleUIView : MonoBehaviour,
		System.IDisposable,
		NotifyHandler.INotifyListener,
		ConnectBattleModel.IChangeParamListener,
		BattleModel.IChangeUIStatusListener
	{
		#region public 変数

		/// <summary>
		/// Fallback camera for placing damage text when no camera with "Cam_EF_Battle" in its name
		/// is active.
		/// </summary>
		private Camera mainCamera;

		/// <summary>
		/// Camera used to map screen points into the damage area's rectangle.
		/// </summary>
		private Camera uiCamera;

		private GameObject partyArea;

		private GameObject headerArea;


		/// <summary>
		/// Parent of damage text objects. ShowCutinImage hides it during a cut-in and
		/// CancelCutinImage shows it again.
		/// </summary>
		public Transform damageArea;

		public Transform camraTouchArea;

		private UnityEngine.UI.Button autoButton;

		private GameObject emoticonView;

		private UnityEngine.UI.Text textTime;

		private UnityEngine.UI.Image roarImage1;

		private UnityEngine.UI.Image roarImage2;

		private Transform emoticonContainer;

		private SkillDetails skillDetails;

		/// <summary>
		/// Three log rows. Index 2 is the bottom row and holds the newest message; older messages
		/// move toward index 0.
		/// </summary>
		private BattleLogUIView[] logViews;

		[HideInInspector]
		public ConnectBattleResultUIView resultView;

		[HideInInspector]
		public UltimateGuageUIView ultimateGuage;

		[HideInInspector]
		private BreakGuageUIView breakGuage;

		private Animator emoticonAnimator;

		/// <summary>
		/// One header entry per player. NotifyAddPlayerInfo keeps playerId unique, and list order
		/// decides the placement slots of the other players.
		/// </summary>
		private List<PlayerUIView> playerList;

		/// <summary>
		/// Party icons keyed by actor id. Each id may be added only once, because Dictionary.Add
		/// throws on a duplicate key.
		/// </summary>
		private Dictionary<string, CharacterUIView> characterUIList = new Dictionary<string, CharacterUIView>();

		/// <summary>
		/// Count of icons placed so far; it sets the x offset of the next icon.
		/// </summary>
		private int characterCount = 0;

		private BossUIView bossUIView;

		private Animator battleEffect;

		private GameObject LockedDescription;

		private StyledText textLockedDescription;

		private const int MAX_BATTLE_LOG = 3;

		/// <summary>
		/// Starts true and is flipped only by OnCharacterModeChange.
		/// </summary>
		private bool isCharacterMode = true;

		private StyledText.COLORS colorStyleC = StyledText.COLORS.STYLE_C;

		private StyledText.COLORS colorStyleE = StyledText.COLORS.STYLE_E;

		/// <summary>
		/// モデル
		/// </summary>
		public BattleModel model;

		/// <summary>
		/// オプション画面表示オブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject optionsView;

		/// <summary>
		/// 相手の入室待ちUIView.
		/// </summary>
		[SerializeField]
		private StandbyUIView standbyView;

		/// <summary>
		/// ポップアップ描画用ルートオブジェクト.
		/// </summary>
		[SerializeField]
		public GameObject popupRoot;

		/// <summary>
		/// The Animator on this object receives the "CutinStart" trigger when a cut-in begins.
		/// </summary>
		[SerializeField]
		public GameObject cutinCamera;

		[SerializeField]
		public UnityEngine.UI.RawImage cutinImage;

		private Animator cutinAnimator;

		[SerializeField]
		public GameObject roarEffect;

		/// <summary>
		/// 消費スタミナ計算用の一時変数.
		/// </summary>
		private int stamina = 0;

		/// <summary>
		/// Player experience captured in Awake, before any battle rewards, and passed to the result
		/// view.
		/// </summary>
		public int currentPlayerExp;
		#endregion

		#region private 変数

		/// <summary>
		/// ユーザーの自動制御設定（UIの表示非表示とは別）.
		/// </summary>
		private static bool isAutoPlay = false;

		/// <summary>
		/// 次回の入力受付可能時間.
		/// </summary>
		private DateTime timeInputtableNext;

		// 2点用.
		private GameObject cutinOff;
		/// <summary>
		/// cutinOn and cutinOff hold the "off" overlay child of each cut-in button, not the buttons
		/// themselves.
		/// </summary>
		private GameObject cutinOn;
		private I18nText textCutInOff;
		private I18nText textCutInOn;

		#endregion

		#region property

		/// <summary>
		/// Created in Awake and set to null in Dispose, so events raised after Dispose have no
		/// handler.
		/// </summary>
		public NotifyHandler notify { get; private set; }

		#endregion

		#region MonoBehaviour

		private void Awake()
		{
			// Both cameras are looked up by tag, so scenes must tag them "MainCamera" and
			// "UICamera".
			mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
			uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
			notify = new NotifyHandler();

			partyArea = transform.Find("PartyArea").gameObject;
			headerArea = transform.Find("HeaderArea").gameObject;
			damageArea = transform.Find("DamageArea").transform;
			camraTouchArea = transform.Find("CameraTouchArea").transform;

			autoButton = transform.Find("ButtonAuto").gameObject.GetComponent<UnityEngine.UI.Button>();

			textTime = transform.Find("HeaderArea/Time").gameObject.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>();

			ultimateGuage = transform.Find("UIUltimateButton").GetComponent<UltimateGuageUIView>();

			// Rows are found as BattleLog/Log01 to Log03, so i + 1 gives the 1-based names.
			logViews = new BattleLogUIView[MAX_BATTLE_LOG];
			for (var i = 0; i < MAX_BATTLE_LOG; ++i)
			{
				logViews[i] = transform.Find(string.Format("BattleLog/Log0{0}", i + 1)).GetComponent<BattleLogUIView>();
			}

			// オプション初期化.
			// カットイン方法のボタンはタイトルを変更しているので参照を取るよう変更.
			var cutinSetting = optionsView.transform.Find("Contents/CutinSetting");
			// The cut-in block is optional. When present, its buttons are cached and immediately
			// made to reflect the saved camera type.
			if (cutinSetting != null)
			{
				cutinOn = cutinSetting.Find("OnButton").FindChild("off").gameObject;
				cutinOff = cutinSetting.Find("OffButton").FindChild("off").gameObject;
				textCutInOn = cutinSetting.Find("OnButton/Text").GetComponent<I18nText>();
				textCutInOff = cutinSetting.Find("OffButton/Text").GetComponent<I18nText>();
				UpdateCutInSetting();
			}

			skillDetails = transform.Find("PartyArea/SkillDetails").GetComponent<SkillDetails>();
			skillDetails.gameObject.SetActive(false);
			// This view gets its own outline material instance, which ShowCutinImage passes to
			// CreateStandingOutlineMaterial to be filled for each cut-in.
			cutinImage.material = Character.CreateStandingOutlineMaterialInstance();

			Transform lockedTransform = popupRoot.transform.Find("LockedDescription");
			LockedDescription = (lockedTransform != null) ? lockedTransform.gameObject : null;
			// The locked description is optional. When present it starts hidden and the fast
			// button gets press and release handlers for it.
			if (LockedDescription != null)
			{
				textLockedDescription = LockedDescription.transform.Find("TextDescription").gameObject.GetComponent<StyledText>();
				LockedDescription.SetActive(false);
				HighSpeedButtonLockedDescription();
			}

			roarImage1 = roarEffect.transform.Find("Roar1").GetComponent<UnityEngine.UI.Image>();
			roarImage2 = roarEffect.transform.Find("Roar2").GetComponent<UnityEngine.UI.Image>();
			emoticonContainer = popupRoot.transform.Find("Emoticon/EmoticonContainer");
			emoticonAnimator = popupRoot.transform.Find("Emoticon").GetComponent<Animator>();
			emoticonView = popupRoot.transform.Find("Emoticon").gameObject;
			// Emoticon buttons are built in a coroutine because it has to wait for
			// EmoticonDB.Instance to exist.
			StartCoroutine("InitEmoticon");

			playerList = new List<PlayerUIView>();

			currentPlayerExp = GameManager.GetPlayer().currentExp;
		}

		/// <summary>
		/// Each character icon is disposed before the dictionary is cleared. Player header objects
		/// are only dropped from the list here, not destroyed.
		/// </summary>
		public void Dispose()
		{
			if (notify != null)
			{
				notify.Dispose();
			}
			notify = null;

			foreach (var _ui in characterUIList)
			{
				_ui.Value.Dispose();
			}
			characterUIList.Clear();

			if (playerList != null)
			{
				playerList.Clear();
				playerList = null;
			}
		}
		#endregion

		/// <summary>
		/// The bracket part is a character class, so this matches one of the letters E, m, o, t, i,
		/// c, n followed by one to three digits anywhere in a name. For example, "Emoticon12"
		/// matches through "n12".
		/// </summary>
		private static string PATTERN_EMOTICON = @"[Emoticon]{1}\d{1,3}";

		/// <summary>
		/// リタイア時のstaminaをセット.
		/// </summary>
		public void SetConsumedStaminaWhenFailure(int _stamina)
		{
			// Negative input is clamped, so the retire popup receives a stamina value of zero or
			// more.
			if (_stamina < 0)
			{
				_stamina = 0;
			}

			stamina = _stamina;
		}

		/// <summary>
		/// オート設定の反映.
		/// </summary>
		public void SetInitAutoPlay()
		{
			// Copies the static preference into the model, and the "Press" overlay is shown to
			// match it.
			model.autoPlay = isAutoPlay;

			var autoButton = this.autoButton.transform.Find("Press");
			autoButton.gameObject.SetActive(model.autoPlay);
		}

		/// <summary>
		/// Polls once per frame until the database exists. Only entries whose names match the
		/// pattern become buttons, and one frame passes after each instantiation.
		/// </summary>
		private System.Collections.IEnumerator InitEmoticon()
		{
			while (EmoticonDB.Instance == null)
			{
				yield return null;
			}

			foreach (var emo in EmoticonDB.Instance.emoticons)
			{
				if (emo == null)
				{
					continue;
				}

				// エモート表示非表示.
				if (!Regex.IsMatch(emo.name, PATTERN_EMOTICON))
				{
					continue;
				}

				// エモートボタン生成.
				var item = Instantiate(emo) as EmoticonUIView;
				// Yielding a plain object makes Unity resume the coroutine on the next frame.
				yield return item;

				if (item)
				{
					// Removes the "(Clone)" suffix so the name later sent by OnClickEmoticonImage
					// is the database name.
					item.name = item.name.Replace("(Clone)", string.Empty);
					item.ImageRectTransform.SetParent(emoticonContainer, false);
					item.AddClickListener(OnClickEmoticonImage);
				}
			}
		}

		/// <summary>
		/// タイム更新.
		/// </summary>
		public void TimeUpdate(int _intervalSecond, int _currentSecond)
		{
			// _currentSecond drives the header clock. For example, 75 becomes a TimeSpan of 1
			// minute 15 seconds before it is formatted.
			if (textTime != null)
			{
				TimeSpan range = new TimeSpan(0, 0, _currentSecond);
				textTime.text = StringCommon.FormatTimeSpan(range);
			}

			if (standbyView != null)
			{
				TimeSpan range = new TimeSpan(0, 0, _intervalSecond);
				standbyView.UpdateRemainingTimeUpToStart(StringCommon.FormatTimeSpan(range));

				// 待機時間終了チェック.
				if (_intervalSecond <= 0)
				{
					// At zero, the standby view hides and any still-active start popup is
					// destroyed. StartConfirmation is checked first, and StartImmediately only
					// when StartConfirmation is missing or inactive.
					standbyView.gameObject.SetActive(false);
					// バトル開始ボタン消失判定.
					GameObject _popup = GameObject.Find("StartConfirmation");
					if (_popup != null && _popup.activeSelf)
					{
						DestroyImmediate(_popup);
					} else
					{
						_popup = GameObject.Find("StartImmediately");
						if (_popup != null)
						{
							if (_popup.activeSelf)
							{
								DestroyImmediate(_popup);
							}
						}
					}
				} else
				{
					// While time remains, the standby view is set active again on every tick.
					standbyView.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Moves the effect under popupRoot as its first child, so later siblings draw over it.
		/// </summary>
		public void SetBattleStartEffect(Animator _animator)
		{
			battleEffect = _animator;
			if (battleEffect != null)
			{
				battleEffect.transform.SetParent(popupRoot.transform, false);
				battleEffect.transform.SetAsFirstSibling();
			}
		}

		public void ShowBattleStartEffect(string _effectName)
		{
			var go = battleEffect.transform.Find(_effectName).gameObject;
			if (go != null)
			{
				string motion = null;
				// Maps the effect name to an animator state; for example, "next_wave" plays "2nd".
				// Any other name returns without playing.
				switch (_effectName)
				{
					case "battle_start": motion = "start"; break;
					case "next_wave": motion = "2nd"; break;
					case "final_battle": motion = "final"; break;
					default:
						return;
				}
				battleEffect.Play(motion);
			}
		}



		/// <summary>
		/// Finds and initialises the result view on first use. SetupResultView does the same, so
		/// either method may run first.
		/// </summary>
		public void SetResultViewServerInformation(int _serverId, int _roomId, string _createdAt)
		{
			if (this.resultView == null)
			{
				resultView = this.transform.Find("UIPopupRoot/ResultView").GetComponent<ConnectBattleResultUIView>();
				resultView.Init(this.model);
			}
			resultView.SetServerInformation(_serverId, _roomId, _createdAt);
		}

		/// <summary>
		/// ロード中のデータのセット.
		/// 獲得爆発経験値など.
		/// </summary>
		public void SetupResultView(BattleConst.Judge _judge, Dictionary<string, object> _rewards = null)
		{
			if (this.resultView == null)
			{
				resultView = this.transform.Find("UIPopupRoot/ResultView").GetComponent<ConnectBattleResultUIView>();
				resultView.Init(this.model);
			}

			// Hides the burst name, the start effect and the locked text, and moves the emoticon
			// panel out of popupRoot, before the result appears.
			GameObject go = GameObject.Find("UIRoot/BurstName");
			if (go != null)
			{
				go.SetActive(false);
			}

			if (battleEffect != null)
			{
				battleEffect.gameObject.SetActive(false);
			}

			if (emoticonView != null)
			{
				emoticonView.transform.SetParent(this.transform, false);
			}

			if (LockedDescription != null)
			{
				LockedDescription.SetActive(false);
			}

			// Rewards and the pre-battle experience are handed to the result view before SetUp,
			// and both come before the coroutine calls Show.
			resultView.SetParamater(_rewards);

			resultView.SetCurrentPlayerExp(this.currentPlayerExp);

			resultView.SetUp(_judge, null);

			// Any judge other than WIN plays the lose sound.
			if (_judge == BattleConst.Judge.WIN)
			{
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_WIN, null);
			} else
			{
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_LOSE, null);
			}
			this.StartCoroutine(CoroutineShowResultView(_rewards));
		}

		/// <summary>
		/// After one second, turns off every skill gauge and shows the result. It then waits for
		/// the SHOW_RESULT step, so the level-up popup raised next sits above the result. It waits
		/// again for other popups and for step completion, then shows the first-time reward.
		/// </summary>
		private System.Collections.IEnumerator CoroutineShowResultView(Dictionary<string, object> _rewards)
		{
			yield return new WaitForSeconds(1.0f);

			foreach (var data in characterUIList)
			{
				data.Value.NotifyEnableSkillGuage(false);
			}
			resultView.Show();

			// バトルリザルトの演出完了まで待機
			while (resultView.step != ConnectBattleResultUIView.STEP.SHOW_RESULT)
			{
				yield return null;
			}

			// バトルリザルトの上にポップアップを表示させるために表示タイミングをここに変更
			this.notify.Notify<ConnectBattleUIView.IUIViewListener>((_listener) =>
			{
				_listener.NotifyPlayerLevelup();
			});

			// 別のポップアップが表示されていたら終了を待機
			while (PopupManager.Instance.isShowing)
			{
				yield return null;
			}

			while (!resultView.StepComplete())
			{
				yield return null;
			}

			// ファーストタイムリワードのポップアップ表示処理
			ShowFirstMeetRewards(_rewards);
		}

		/// <summary>
		/// Reads rewards["remain_first_meet"] and returns quietly at any missing or wrongly typed
		/// level.
		/// </summary>
		private void ShowFirstMeetRewards(Dictionary<string, object> _rewards)
		{
			// ここでnullは出ないはず
			if (_rewards == null)
			{
				return;
			}

			// ファーストタイムリワード用の情報取得
			if (!_rewards.ContainsKey("remain_first_meet"))
			{
				return;
			}

			var remain_first = _rewards["remain_first_meet"] as Dictionary<string, object>;
			if (remain_first == null)
			{
				return;
			}

			bool isValid = false;
			// When is_valid is not "true" or "false", any non-empty text counts as valid. For
			// example, "1" gives true and an empty string gives false.
			if (!bool.TryParse(remain_first["is_valid"].ToString(), out isValid))
			{
				isValid = !string.IsNullOrEmpty(remain_first["is_valid"].ToString());
			}
			if (!isValid)
			{
				return;
			}

			// remain_first_meetが副作用を起こしている可能性があるので有効時のみ問い合わせ
			var rewardItems = _rewards["reward_items"] as List<object>;
			if (rewardItems == null)
			{
				return;
			}

			int amount = 0;
			int remains = 0;
			// The first reward item with reward_flag 3 supplies the amount, paired with the
			// remains count; later matches are ignored.
			for (int i = 0; i < rewardItems.Count; ++i)
			{
				var rewardItem = rewardItems[i] as Dictionary<string, object>;
				if (rewardItem == null)
				{
					continue;
				}

				// ファーストタイム報酬の発生しているアイテムを探して値を取得
				if (rewardItem.ContainsKey("reward_flag") && rewardItem["reward_flag"].ToInt() == 3)
				{
					amount = rewardItem["amount"].ToInt();
					remains = remain_first["remains"].ToInt();
					break;
				}
			}

			// An amount of zero, meaning no flagged item was found, shows nothing.
			if (amount > 0)
			{
				// AddImmediatelyを使うことで、バトルリザルトの上に表示できる
				PopupManager.Instance.AddImmediately(() =>
				{
					var popup = ReceiveFirstTimeRewardPopup.Show(amount, remains, popupRoot.transform);
					return popup.gameObject;
				});
			}
		}

		/// <summary>
		/// ゲストのオプション画面を非表示.
		/// </summary>
		public void HideConnectBattleOption()
		{
			// Also hides the retire popup, found by the name set in ShowConnectBattleRetirePopup,
			// and removes the back-key handler added when the options opened.
			if (optionsView.activeSelf)
			{
				var popup = popupRoot.transform.Find("retirePopup");
				if (popup != null)
				{
					popup.gameObject.SetActive(false);
				}
				optionsView.SetActive(false);
				SceneManager.Instance.RemoveBackKeyActionEvent();
			}
		}

		/// <summary>
		/// ゲストのオプション画面を表示.
		/// </summary>
		private void ShowConnectBattleOption()
		{
			// The guard adds the back-key handler only once each time the view opens.
			if (!optionsView.activeSelf)
			{
				optionsView.SetActive(true);
				// The back key closes the options view; HideConnectBattleOption and
				// OnHideOptionsView remove this handler again when they close the view.
				SceneManager.Instance.AddBackKeyActionEvent(HideConnectBattleOption);
			}
		}

		/// <summary>
		/// 強制戦闘終了ポップアップ表示.
		/// </summary>
		public void ShowConnectBattleRetirePopup(bool _toGuild = false, System.Action _calcelCallback = null)
		{
			// Shows the stamina value set by SetConsumedStaminaWhenFailure. OK makes listeners
			// leave for home; any other result runs the cancel callback when one is given.
			var retirePopup = ConnectBattleRetirePopup.Show(popupRoot.transform, stamina, _toGuild, (MessageBoxConst.MsgBoxResult _retire) =>
			{
				if (_retire == MessageBoxConst.MsgBoxResult.OK)
				{
					this.notify.Notify<ConnectBattleUIView.IUIViewListener>((_listener) =>
					{
						_listener.NotifyBackHome();
					});
				} else if (_calcelCallback != null)
				{
					_calcelCallback();
				}
			});
			if (retirePopup != null)
			{
				// Named so that HideConnectBattleOption can find and hide it.
				retirePopup.gameObject.name = "retirePopup";
			}
		}

		/// <summary>
		/// オプションのカットイン設定表示.
		/// </summary>
		private void UpdateCutInSetting()
		{
			// Each "off" overlay shows while its option is not selected, and the selected option's
			// text uses style C. For example, ACTIVE2 hides cutinOn's overlay and colours
			// textCutInOn. Any other camera type leaves both overlays shown and both texts in
			// style E.
			this.cutinOff.gameObject.SetActive(QuestBattleSetting.GetCameraType() != BattleConst.CameraType.ACTIVE);
			this.cutinOn.gameObject.SetActive(QuestBattleSetting.GetCameraType() != BattleConst.CameraType.ACTIVE2);
			this.textCutInOn.SetColor(this.colorStyleE);
			this.textCutInOff.SetColor(this.colorStyleE);

			switch (QuestBattleSetting.GetCameraType())
			{
				case BattleConst.CameraType.ACTIVE:
					this.textCutInOff.SetColor(this.colorStyleC);
					break;
				case BattleConst.CameraType.ACTIVE2:
					this.textCutInOn.SetColor(this.colorStyleC);
					break;
				default: break;
			}
		}

		//------------------------
		// カットインイベント
		//------------------------
		/// <summary>
		/// カットイン画像の表示.
		/// </summary>
		public void ShowCutinImage(string _actorId, int _characterId, int _step)
		{
			//　魔法カメラ中に戦闘終了するとキャラクターに対して適用されているシェーダーのマテリアルが
			//　魔法カメラのポストエフェクトでブルーム系になってしまうため.
			//　戦闘終了時にもOutLineシェーダーを適用するように変更.
			this.cutInActorId = _actorId;
			// The image stays hidden until the material callback runs, then appears in white.
			cutinImage.gameObject.SetActive(false);
			Character.CreateStandingOutlineMaterial(_characterId, _step, () =>
			{
				cutinImage.color = Color.white;
				cutinImage.gameObject.SetActive(true);
			}, cutinImage.material);

			Camera cameraComponent = cutinCamera.GetComponent<Camera>();
			cameraComponent.clearFlags = CameraClearFlags.SolidColor;
			cutinCamera.SetActive(true);
			// Damage text and camera touch input are off during the cut-in; CancelCutinImage turns
			// them back on.
			damageArea.gameObject.SetActive(false);
			camraTouchArea.gameObject.SetActive(false);

			Animator animator = cutinCamera.transform.GetComponent<Animator>();
			animator.SetTrigger("CutinStart");
		}

		/// <summary>
		/// CancelCutinImage writes cullingMask, clearFlags and depth back to the main camera only
		/// while depth is non-zero, then resets depth to 0. A second cancel therefore restores
		/// nothing.
		/// </summary>
		public int cullingMask;
		public float depth;
		public string cutInActorId;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;

		public void CancelCutinImage()
		{
			cutinCamera.SetActive(false);
			damageArea.gameObject.SetActive(true);
			camraTouchArea.gameObject.SetActive(true);
			if (this.depth != 0)
			{
				Camera mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
				mainCamera.cullingMask = this.cullingMask;
				mainCamera.clearFlags = this.clearFlags;
				mainCamera.depth = this.depth;
				this.depth = 0;
			}
		}

	

		/// <summary>
		/// 高速ボタンに対して「操作ロック中」テキストを表示する.
		/// </summary>
		private void HighSpeedButtonLockedDescription()
		{
			// Adds an EventTrigger to ButtonFast: pressing shows the locked description and
			// releasing hides it.
			var fastButtonGbject = this.transform.Find("ButtonFast").gameObject;

			if (textLockedDescription != null)
			{
				textLockedDescription.text = I18n.Instance.t("high_speed_locked_description", string.Empty);
			}

			EventTrigger.Entry entryPointerDown = new EventTrigger.Entry();
			entryPointerDown.eventID = EventTriggerType.PointerDown;
			entryPointerDown.callback.AddListener((EventData) =>
			{
				if (LockedDescription != null)
				{
					LockedDescription.SetActive(true);
				}
			});

			EventTrigger.Entry entryPointerUp = new EventTrigger.Entry();
			entryPointerUp.eventID = EventTriggerType.PointerUp;
			entryPointerUp.callback.AddListener((EventData) =>
			{
				if (LockedDescription != null)
				{
					LockedDescription.SetActive(false);
				}
			});

			EventTrigger eventTrigger = fastButtonGbject.AddComponent<EventTrigger>();
			eventTrigger.triggers.Add(entryPointerDown);
			eventTrigger.triggers.Add(entryPointerUp);
		}

		/// <summary>キャラクター追加通知.</summary>
		public void NotifyAddCharacterIcon(CharacterBaseModel _model, int _combo)
		{
			// Icons step 145 units to the left. For example, the first is at x = -80, the second
			// at -225 and the third at -370.
			float _icoPosX = (float)(-characterCount * 145 - 80);
			CharacterUIView ico = CharacterUIView.Create(_model.info, _model.actorId, _model.info.ultimeteSkillId, _model.info.actionSkillId);
			ico.transform.SetParent(partyArea.transform, false);
			ico.transform.localPosition = new Vector3(_icoPosX, -15.0f, 0);

			ico.SkillDetails = skillDetails;

			// A combo badge appears only for combos above one.
			if (_combo > 1)
			{
				ico.SetBurstCombo(_combo);
			}

			// The icon listens to both its character model and this view.
			_model.notify.AddListener(ico);
			this.notify.AddListener(ico);
			characterUIList.Add(_model.actorId, ico);

			characterCount++;
		}

		/// <summary>ボスキャラクター追加通知.</summary>
		public void NotifyAddBossIcon(CharacterBaseModel _model, int _max, int _first, int _second)
		{
			// Only the first boss creates the header view and break gauge. Later bosses just
			// register on the same view.
			if (bossUIView == null)
			{
				bossUIView = BossUIView.Create(_max, _first, _second);
				bossUIView.transform.SetParent(headerArea.transform, false);
				bossUIView.transform.localPosition = new Vector3(45.0f, -32.0f, 0);
				bossUIView.transform.SetAsFirstSibling();
				breakGuage = bossUIView.gameObject.transform.Find("Breakguage").GetComponent<BreakGuageUIView>();
			}
			_model.notify.AddListener(bossUIView);
		}

		public void NotifyAddPlayerInfo(int _playerId, string _name, int _level, int _iconId, int _frameId, bool _isLocal, int _placement)
		{
			// A player id already in the list is ignored, so repeated join notices are harmless.
			for (var i = 0; i < playerList.Count; i++)
			{
				var player = playerList[i];
				if (player != null)
				{
					if (player.playerId == _playerId)
					{
						return;
					}
				}
			}

			// ロード中非表示のステータスもいったん追加し、ロード終了時に反映.
			standbyView.AddPlayer(_playerId, _name, _level, _iconId, _frameId, _isLocal);

			var ui = PlayerUIView.Create(_playerId, _name, _level, _iconId, _frameId, _isLocal, _placement);
			ui.transform.SetParent(headerArea.transform, false);
			playerList.Add(ui);

			// The local player takes slot 0 at y = -45. Others take slots from 1 in list order at
			// y = -45 - 75 × slot, so slot 1 is at -120 and slot 2 at -195, moved up to -190.
			var playerCount = 1;
			for (var i = 0; i < playerList.Count; i++)
			{
				var player = playerList[i];
				if (player == null)
				{
					continue;
				}

				if (player.playerId == GameManager.GetPlayer().playerId)
				{
					player.placement = 0;
					player.transform.localPosition = new Vector3(-465, -45 - 75 * player.placement, 0);
				} else
				{
					player.placement = playerCount;
					player.transform.localPosition = new Vector3(-470, -45 - 75 * player.placement, 0);
					if (player.placement == 2)
					{
						player.transform.localPosition = new Vector3(player.transform.localPosition.x, player.transform.localPosition.y + 5, player.transform.localPosition.z);
					}
					playerCount++;
				}
			}

			if (_isLocal)
			{
				// Moves skill details to the end of its siblings so it draws over the other party
				// widgets.
				skillDetails.transform.SetAsLastSibling();
			}
		}


		public void NotifyRemovePlayerInfo(int _playerId)
		{
			// If the id appears more than once, every match is destroyed but only the last index
			// is removed from the list.
			var removeIndex = -1;
			for (var i = 0; i < playerList.Count; i++)
			{
				var player = playerList[i];
				if (player == null)
				{
					continue;
				}

				if (player.playerId == _playerId)
				{
					// ゲームオブジェクト削除
					removeIndex = i;
					Destroy(player.gameObject);
				}
			}

			standbyView.RemovePlayer(_playerId);

			// リストを削除.
			if (0 <= removeIndex && removeIndex < playerList.Count)
			{
				playerList.RemoveAt(removeIndex);
			}

			// 再配置.
			var playerCount = 1;
			for (var i = 0; i < playerList.Count; i++)
			{
				var player = playerList[i];
				if (player == null)
				{
					continue;
				}

				if (player.playerId == GameManager.GetPlayer().playerId)
				{
					player.transform.localPosition = new Vector3(-465, -45, 0);
				} else
				{
					player.placement = playerCount;
					player.transform.localPosition = new Vector3(-470, -45 - 75 * player.placement, 0);
					playerCount++;
				}
			}
		}


		public void NotifyChangeBattleStartButton(int _playerId, string _key)
		{
			if (standbyView != null)
			{
				standbyView.UpdateStartButton(_playerId, _key);
			}
		}

		public void NotifyChangeBattleReadyIcon(int _playerId, bool _isReady)
		{
			if (standbyView != null)
			{
				standbyView.UpdateReadyIcon(_playerId, _isReady);
			}
		}

		/// <summary>エモートスタンプの表示.</summary>
		public void NotifyShowEmoticon(int _playerId, string _symbol)
		{
			// The image loads asynchronously. While the standby view is active the emoticon goes
			// there, otherwise to the first header entry with a matching id.
			EmoticonDB.Instance.GetEmoticonImage(_symbol, (_view) =>
			{
				if (_view != null)
				{
					if (playerList != null)
					{
						for (var i = 0; i < playerList.Count; i++)
						{
							var player = playerList[i];
							if (player.playerId == _playerId)
							{
								if (standbyView.gameObject.activeSelf)
								{
									standbyView.ShowEmoticon(_playerId, _view);
								} else
								{
									player.AddEmoticon(_view);
								}
								break;
							}
						}
					}
				}
			});
		}


		/// <summary>必殺ゲージ関連の通知.</summary>
		public void NotifyAddUltimateGuage(int _max, int _current)
		{
			ultimateGuage.AddUltimateGuage(_max, _current);
			if (_current >= _max)
			{
				model.GlobalNotifyShowCharacterSerif(15, false);
				foreach (var _ui in characterUIList)
				{
					_ui.Value.SetUltimateMax(_current >= _max);
				}
			} else if (_current <= 0)
			{
				foreach (var _ui in characterUIList)
				{
					_ui.Value.SetUltimateMax(_current >= _max);
				}
			}
		}
        

		public void NotifyAddMana()
		{
		}


		public void MoveAilmentIcons(GameObject _icons)
		{
			if (_icons == null)
			{ return; }

			// Replaces any existing "Ailment" child of the boss view. Without a boss view the
			// icons are left where they are.
			if (bossUIView != null)
			{
				// 以前の状態を抹消する.
				var _before = bossUIView.transform.Find("Ailment");
				if (_before != null)
				{
					DestroyImmediate(_before.gameObject);
				}

				_icons.transform.SetParent(bossUIView.transform, false);
				_icons.transform.localPosition = (Vector2)new Vector2(90f, -32f);
				_icons.transform.localRotation = Quaternion.identity;
				var _grid = _icons.GetComponent<UnityEngine.UI.GridLayoutGroup>();
				if (_grid != null)
				{
					_grid.childAlignment = TextAnchor.MiddleRight;
				}
			}
            
		}

		/// <summary>
		/// HP更新通知.
		/// </summary>		
		public void NotifyUpdateLife(int _playerId, int _max, int _current, bool _isAnimation)
		{
			// Animated updates use UpdateLife; otherwise SetLife applies the values at once.
			for (var i = 0; i < playerList.Count; i++)
			{
				if (playerList[i].playerId == _playerId)
				{
					if (_isAnimation)
					{
						playerList[i].UpdateLife(_max, _current);
					} else
					{
						playerList[i].SetLife(_max, _current);
					}
				}
			}
		}

		/// <summary>ブレイクゲージ.</summary>
		public void NotifyUpdateBreakGuage(int _max, int _current, bool _isAnimation)
		{
			// Chooses animated or instant filling of the break gauge.
			if (_isAnimation)
			{
				breakGuage.UpdateGuage(_max, _current);
			} else
			{
				breakGuage.UpdateInstantly(_max, _current);
			}
		}

		/// <summary>ログメッセージの通知.</summary>
		public void NotifyShowLogMessage(string _name, string _message, StyledText.COLORS _color)
		{
			// ここから今回のログを一番下に.
			if (!logViews[2].IsShow())
			{
				// While the bottom row is empty, the message goes there and no row moves.
				logViews[2].Show(_message, 0, _color);
				return;
			}

			// 前回を上へスライド.
			for (var tempCount = 0; tempCount < 2; ++tempCount)
			{
				// Each row takes the content of the row below it, and hidden rows receive data
				// through SetLog without being shown. For example, rows A, B, C become B, C and
				// the new message.
				if (logViews[tempCount + 1].IsShow())
				{
					logViews[tempCount].Show(logViews[tempCount + 1].GetLog(), logViews[tempCount + 1].GetTime(), _color);
				} else
				{
					logViews[tempCount].SetLog(logViews[tempCount + 1].GetLog(), logViews[tempCount + 1].GetTime(), _color);
				}
			}

			// ここから今回のログを一番下に.
			logViews[2].Show(_message, 0, _color);
		}

		#region 敵ジャマー

		/// <summary>
		/// Waits one second, then pulses for 1.2 seconds. Each frame lowers alpha by 0.03 and grows
		/// both images by roarCounter2 / 10. Image 1 resets to alpha 0.3 and scale 2.2 every 11
		/// frames. Image 2 resets to alpha 0.3 and scale 2.0 until 1.0 second has passed, then
		/// shrinks to zero. The counters go up once per frame, so the pulse rate follows the frame
		/// rate.
		/// </summary>
		private IEnumerator RoarEffect()
		{
			if (roarEffect == null)
			{
				yield break;
			}

			yield return new WaitForSeconds(1.0f);

			roarEffect.SetActive(true);
			roarImage1.gameObject.SetActive(true);
			roarImage2.gameObject.SetActive(true);
			var roarCounter1 = 0;
			var roarCounter2 = 0;

			var endTime = 0.0f;
			while (endTime < 1.2f)
			{
				endTime += Time.deltaTime;

				Color alpha1 = new Color(0.0f, 0.0f, 0.0f, 0.03f);
				roarImage1.color = roarImage1.color - alpha1;
				Vector3 scale1 = new Vector3(roarCounter2 / 10f, roarCounter2 / 10f, roarCounter2 / 10f);
				roarImage1.gameObject.transform.localScale += scale1;

				roarCounter1++;
				if (roarCounter1 > 10)
				{
					roarImage1.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
					roarImage1.gameObject.transform.localScale = new Vector3(2.2f, 2.2f, 2.2f);
					roarCounter1 = 0;
				}

				if (endTime < 1.0f)
				{
					Color alpha2 = new Color(0.0f, 0.0f, 0.0f, 0.03f);
					roarImage2.color = roarImage2.color - alpha2;
					Vector3 scale2 = new Vector3(roarCounter2 / 10f, roarCounter2 / 10f, roarCounter2 / 10f);
					roarImage2.gameObject.transform.localScale += scale2;

					roarCounter2++;
					if (roarCounter2 > 10)
					{
						roarImage2.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
						roarImage2.gameObject.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
						roarCounter2 = 0;
					}
				} else
				{
					roarImage2.gameObject.transform.localScale = new Vector3(0, 0, 0);
				}

				yield return null;
			}

			roarEffect.SetActive(false);
		}

		public void NotifyBossRoarEffect()
		{
			// Starts the effect by method name; a pulse that is already running is not stopped.
			this.StartCoroutine("RoarEffect");
		}
		#endregion

		#region Global
		/// <summary>
		/// Uses the first active camera whose name contains "Cam_EF_Battle", otherwise the main
		/// camera. The world position becomes a screen point and then a point in the damage area
		/// through the UI camera. DODGE, MISS and INVALID show fixed text, HEAL shows a heal
		/// number, and every other type shows damage.
		/// </summary>
		[Saga.Notification.GlobalNotification]
		public void GlobalNotifyShowDamageText(Vector3 _pos, string _text, BattleConst.DamageTextType _textType, BattleConst.Element _elementType, BattleConst.Bonus _weak, BattleConst.COUNTER _counter)
		{
			// "Cam_EF_Battle***"が複数ある場合は"Cam_EF_Battle"が頭にあるカメラのキャプチャエリアにダメージテキストを表示する

			var cameras = UnityEngine.Camera.allCameras;
			var targetCamera = mainCamera;
			for (int i = 0; i < cameras.Length; ++i)
			{
				if (cameras[i].name.Contains("Cam_EF_Battle"))
				{
					targetCamera = cameras[i];
					break;
				}
			}
			if (targetCamera == null)
			{
				return;
			}

			var go = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/damage_text");
			go.transform.SetParent(damageArea, false);
			var script = go.GetComponent<DamageText>();

			var screenPoint = targetCamera.WorldToScreenPoint(_pos);

			Vector3 uiPos = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(script.transform.parent as RectTransform, screenPoint, this.uiCamera, out uiPos);
			script.SetPosition(uiPos);
			if (_textType == BattleConst.DamageTextType.DODGE || _textType == BattleConst.DamageTextType.MISS || _textType == BattleConst.DamageTextType.INVALID)
			{
				script.ShowText(_textType);
			} else if (_textType == BattleConst.DamageTextType.HEAL)
			{
				script.ShowHeal(_text);
			} else
			{
				script.ShowDamageText(_text, _textType, _elementType, _weak, _counter);
			}
		}

		[Saga.Notification.GlobalNotification]
		public void GlobalNotifyChangeUltimateButtonMode(bool _isCharacterMode)
		{
			// A request for the mode already shown does nothing, because OnCharacterModeChange
			// only toggles.
			if (_isCharacterMode == this.isCharacterMode)
			{ return; }

			OnCharacterModeChange();
		}

		[Saga.Notification.GlobalNotification]
		public void GlobalNotifyUpdateBurstCombo(string _actorId = null)
		{
			// Returns unless _actorId belongs to a party actor, so the default null does nothing.
			// Actors with skills disabled or that are not enabled lose their burst effect. Each
			// remaining actor shows how many remaining actors share its ultimate skill id; for
			// example, two actors with skill 10 both show combo 2.
			List<Actor> actors = model.partyManager.playerParty;            // プレイヤーかつ生存数.

			//キャラアイコンをループしてActorIDが一致するものがあるかチェック
			Actor actor = actors.Find(x => x.ActorId == _actorId);
			if (actor == null)
			{
				return;
			}

			Dictionary<int, int> tempCount = new Dictionary<int, int>();
			for (int i = 0; i < actors.Count; ++i)
			{
				Actor itActor = actors[i];
				if (itActor == null)
				{
					continue;
				}
				CharacterBaseController itController = itActor.controller as CharacterBaseController;
				if (!itController.model.IsEnableSkill() || !itActor.controller.IsEnable())
				{
					this.characterUIList[itActor.ActorId].HideBurstEffect();
					continue;
				}

				if (!tempCount.ContainsKey(itController.model.info.ultimeteSkillId))
				{
					tempCount.Add(itController.model.info.ultimeteSkillId, 0);
				}
				tempCount[itController.model.info.ultimeteSkillId]++;
			}

			for (int i = 0; i < actors.Count; ++i)
			{
				Actor itActor = actors[i];
				if (itActor == null)
				{
					continue;
				}
				CharacterBaseController _controller = itActor.controller as CharacterBaseController;
				//  控えキャラは無視.
				if (!_controller.model.IsEnableSkill() || !itActor.controller.IsEnable())
				{      //死亡とpathひびの判定.
					continue;
				}
				int _combo = tempCount[_controller.model.info.ultimeteSkillId];
				characterUIList[itActor.ActorId].SetBurstCombo(_combo);
			}
		}

		#endregion

		#region 高速と自動ボタン
		/// <summary>ホームボタン押下.</summary>
		public void OnHomeButton()
		{
			// While a tutorial is available, home returns to the quest map instead.
			SoundPlayer.Instance.PlayButtonOK();

			// チュートリアル中はクエストに戻したい.
			// メインチュートリアル中にホームに戻ると間違いなく詰みそうですし...
			if (Tutorial.isAvailable)
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_MAP);
			} else
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
			}
		}

		/// <summary>ポーズボタン押下.</summary>
		public void OnPauseButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			ShowConnectBattleOption();
		}

		/// <summary>オートボタン押下.</summary>
		public void OnAutoButton()
		{
			// The overlay and the static preference take the opposite of model.autoPlay. The model
			// itself is left to listeners of NotifyAutoBattle.
			var autoButton = this.autoButton.transform.Find("Press");
			autoButton.gameObject.SetActive(!model.autoPlay);

			if (!model.autoPlay)
			{
				SoundPlayer.Instance.PlayButtonOK();
			} else
			{
				SoundPlayer.Instance.PlayButtonCancel();
			}

			isAutoPlay = !model.autoPlay;
			this.notify.Notify<IUIViewListener>((_listener) =>
			{
				_listener.NotifyAutoBattle();
			});
		}

		/// <summary>バトル開始ボタンが押下.</summary>
		public void OnBattleStartButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.notify.Notify<IUIViewListener>((_listener) =>
			{
				_listener.NotifyBattleStart();
			});
		}

		/// <summary>エモートボタン押下.</summary>
		public void OnEmoticonButton()
		{
			// value is the negation of the stored isVisible flag. When it is true, HideTrigger
			// fires with the cancel sound, otherwise ShowTrigger with the OK sound. The flag is
			// then set to value.
			var value = !emoticonAnimator.GetBool("isVisible");
			if (value)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				emoticonAnimator.SetTrigger("HideTrigger");
			} else
			{
				SoundPlayer.Instance.PlayButtonOK();
				emoticonAnimator.SetTrigger("ShowTrigger");
			}
			emoticonAnimator.SetBool("isVisible", value);
		}


		/// <summary>
		/// 多重入力チェック.
		/// </summary>
		private bool IsMultipleInputConfirmation(double _wait)
		{
			// Accepts input only when at least _wait seconds have passed since the last accepted
			// input. A rejected input does not restart the window; for example, with 0.5, a click
			// 0.3 seconds later is dropped. The default starting time lets the first call pass.
			var timeNow = TimeUtil.UtcNow;
			if ((timeNow - timeInputtableNext).TotalSeconds < _wait)
			{
				return false;
			}
			timeInputtableNext = timeNow;
			return true;
		}

		/// <summary>
		/// エモートを送信.
		/// </summary>
		private void OnClickEmoticonImage(EmoticonUIView _view)
		{
			// Offline, the emoticon is shown locally for the local player. Online it is sent
			// through listeners by its database name.
			if (_view != null && _view.name != null && Regex.IsMatch(_view.name, PATTERN_EMOTICON) && IsMultipleInputConfirmation(0.5))
			{
				SoundPlayer.Instance.PlayButtonOK();
				var model = this.model as ConnectBattleModel;
				if (model != null && model.IsOffline)
				{
					NotifyShowEmoticon(GameManager.GetPlayer().playerId, _view.name);
				} else
				{
					this.notify.Notify<IUIViewListener>((_listener) =>
					{
						_listener.NotifySendEmoticon(_view.name);
					});
				}
			}
		}
		#endregion

		#region 各種ボタン押下

		public void OnCharacterModeChange()
		{
			var toggle = true;
			// XOR with true flips the mode. Character mode calls SwitchIcon(false, false). Skill
			// mode calls SwitchIcon(true, …) with the actor's skill state, which defaults to true
			// when the actor or its model is not found.
			this.isCharacterMode ^= toggle;
			//	必殺ゲージタップボタンを可能/不可能に.
			this.ultimateGuage.ChangeImage();

			foreach (var vo in this.characterUIList)
			{
				if (this.isCharacterMode)
				{
					// キャラ→スキル.
					vo.Value.SwitchIcon(false, false);
				} else
				{
					// スキル→キャラ.
					bool _isEnableSkill = true;
					var actor = model.FindActor(vo.Value.ActorId);
					if (actor != null)
					{
						var _model = actor.model as CharacterBaseModel;
						if (_model != null)
						{
							_isEnableSkill = _model.IsEnableSkill();
						}
					}
					vo.Value.SwitchIcon(true, _isEnableSkill);
				}
			}

			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_PUSH, null);
		}
		#endregion

		#region 非同期ボタン
		/// <summary>
		/// This closes the view and removes the back-key handler that ShowConnectBattleOption
		/// registered.
		/// </summary>
		public void OnHideOptionsView()
		{
			// Does nothing while the view is already hidden, so the handler is not removed twice.
			if (optionsView.activeSelf)
			{
				optionsView.SetActive(false);
				SceneManager.Instance.RemoveBackKeyActionEvent();
			}
		}

		/// <summary>オプション画面のリトライボタン.</summary>
		public void OnRetryButton()
		{
			// Only closes the options view.
			SoundPlayer.Instance.PlayButtonCancel();
			OnHideOptionsView();
		}

		/// <summary>オプション画面のリタイアボタン.</summary>
		public void OnRetireButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.ShowConnectBattleRetirePopup();
		}
		#endregion

		#region カットインボタン

		public void OnCutinOnButton()
		{
			// "On" selects ACTIVE2 and "off" selects ACTIVE; UpdateCutInSetting then redraws both
			// buttons.
			QuestBattleSetting.SetCameraType(BattleConst.CameraType.ACTIVE2);
			SoundPlayer.Instance.PlayButtonOK();
			UpdateCutInSetting();
		}

		public void OnCutinOffButton()
		{
			QuestBattleSetting.SetCameraType(BattleConst.CameraType.ACTIVE);
			SoundPlayer.Instance.PlayButtonOK();
			UpdateCutInSetting();
		}

		#endregion


		#region デバッグ

		/// <summary>
		/// 強制勝利デバッグボタン.
		/// </summary>
		public void OnForceWinButton()
		{
			// Debug buttons return at once outside debug builds.
			if (!Debug.isDebugBuild)
			{
				return;
			}

			SoundPlayer.Instance.PlayButtonOK();

			this.notify.Notify<IUIViewListener>((_listener) =>
			{
				_listener.NotifyForceWin();
			});
		}

		/// <summary>
		/// スキルゲージマックスボタン.
		/// </summary>
		public void OnMaxSkillGaugeButton()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}

			SoundPlayer.Instance.PlayButtonOK();

			for (int i = 0; i < model.partyManager.playerParty.Count; ++i)
			{
				Actor actor = model.partyManager.playerParty[i];
				if (actor != null)
				{
					CharacterBaseModel cm = actor.model as CharacterBaseModel;
					// Adds 100 skill points to each party member that is present.
					cm.AddSkillPoint(100);
				}
			}
		}

		/// <summary>
		/// 爆発ゲージマックスボタン.
		/// </summary>
		public void OnMaxUltimateburstGaugeButton()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}

			SoundPlayer.Instance.PlayButtonOK();

			this.model.AddUltimatePoint(100);
		}

		/// <summary>
		/// カメラ配置変更ボタン.
		/// </summary>
		public void OnSwitchCameraPlacementButton()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}

			SoundPlayer.Instance.PlayButtonOK();

			this.notify.Notify<IUIViewListener>((_listener) =>
			{
				_listener.NotifySwitchCameraPlacement();
			});
		}
		#endregion

		/// <summary>
		/// Events this view raises through notify, from button presses and from the result and
		/// retire flows.
		/// </summary>
		public interface IUIViewListener : NotifyHandler.INotifyListener
		{
			void NotifyAutoBattle();

			void NotifyBackHome();

			void NotifyBattleStart();

			void NotifySendEmoticon(string _message);

			void NotifyPlayerLevelup();

			void NotifyForceWin();

			void NotifySwitchCameraPlacement();
		}
	}

	#endregion
}
