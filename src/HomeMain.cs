/*
 * Builds the home screen. Awake starts Initialize, which waits for the base scene and starts
 * background art and text tables loading. It then runs banner, login-bonus, mission, rental, arena
 * and guild checks one after another, polling each to completion. Once the home party is ready and
 * every asset has loaded, it checks presents and any suspended battle, fades in (through the
 * login-bonus scene when a new bonus exists), plays the intro animation and opens new
 * announcements. The stash buttons share one Stash instance, which the static GetStash delegate
 * also exposes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class HomeMain : SceneMainBase
	{
		private HomePlayerInfo homePlayerInfo = null;
		private StashPopup stashPopup = null;
		/// <summary>
		/// Starts suspended in Initialize and is released only by the intro animation's end
		/// callback.
		/// </summary>
		[SerializeField]	private Home2DCharacterController home2DCharacterController = null;
		[SerializeField]	private HomeUIAnimationController homeUIAnimationController = null;

		[SerializeField]	private Image BackgroundImage = null;
		[SerializeField]	private Transform BackgroundEffectRoot = null;

		private Stash stash = null;
		private GameNewInfoChecker infoChecker = null;
		[SerializeField]	private GameObject playerInfo = null;
		[SerializeField]	private BannerScrollView bannerScrollView = null;
		[SerializeField]	private Transform uiRoot = null;
		[SerializeField]	private Button GuildButton = null;
		[SerializeField]	private Button GuildOffButton = null;
		[SerializeField]	private Button ArenaButton = null;
		[SerializeField]	private Button ArenaOffButton = null;
		[SerializeField]	private UIEventBanner eventBanner = null;
		[SerializeField]	private GameObject goGuildNotifyBadge = null;
		public Sprite debugBannerSprite;

		public override string GetTutorialName()
		{
			return "home";
		}

		protected override void Awake()
		{
			base.Awake();

			homePlayerInfo = playerInfo.GetComponent<HomePlayerInfo>();

			StartCoroutine(Initialize());

			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.HOME);

			// Start and Initialize Stash class
			this.stash = new Stash();
			// The lambda returns null once this component is destroyed, because Unity's overloaded
			// == treats a destroyed object as null; Dispose clears the delegate itself, so callers
			// after Dispose must check GetStash before invoking it.
			GetStash = () => this == null ? null : this.stash;
		}

		/// <summary>
		/// Static accessor set in Awake; within this class ReceiveStashAll and
		/// ReceiveStashCoroutine read the stash through it, while other methods use the instance
		/// field.
		/// </summary>
		public static Func<Stash> GetStash { get; private set; }

		public override void Dispose()
		{
			base.Dispose();

			// infoChecker is created only late in Initialize, so it is still null if the scene is
			// left before then.
			if (this.infoChecker != null)
				{ this.infoChecker.Dispose(); }

			GetStash = null;

			// Undoes the AddPlayerListener call made in Initialize.
			GameManager.Instance.RemovePlayerListener(homePlayerInfo);
		}

		protected override void Update()
		{
			base.Update();
		}

		private IEnumerator Initialize()
		{
			// readyForStart comes from SceneMainBase; nothing below runs until it turns true.
			while (!readyForStart)
			{
				yield return null;
			}

			GameManager.Instance.AddPlayerListener(homePlayerInfo);

			// The background sprite and effect load alongside the checks below; these flags, set
			// either at once or from the load callback, are awaited just before the present-box
			// check.
			bool bgImageLoaded = false;

			string spritePath = "Additional/Images/Backgrounds/bg_home";
			if (ResourceManager.Instance.GetLoadingState(spritePath) == Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED)
			{
				BackgroundImage.sprite = ResourceManager.Instance.Fetch<Sprite>(spritePath);
				bgImageLoaded = true;
			}
			else
			{
				ResourceManager.Instance.GetAssetBundle(spritePath, AssetType.SPRITE, false, (res) =>
				{
					BackgroundImage.sprite = ResourceManager.Instance.Fetch<Sprite>(spritePath);
					bgImageLoaded = true;
				});
			}

			bool isEffectLoaded = false;

			string effectPath = "Additional/Effects/EF_UI/Prefab/EF_UI_bg_101";
			if (ResourceManager.Instance.GetLoadingState(effectPath) == Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED)
			{
				GameObject go = Instantiate<GameObject>(ResourceManager.Instance.Fetch<GameObject>(effectPath));
				go.SetLayerRecursively(LayerMask.NameToLayer("UI"));
				Transform tr = go.transform;
				tr.SetParent(BackgroundEffectRoot, false);
				tr.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				tr.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
				isEffectLoaded = true;
			}
			else
			{
				ResourceManager.Instance.GetAssetBundle(effectPath, AssetType.COMMON, false, (res) =>
				{
					GameObject go = Instantiate<GameObject>(ResourceManager.Instance.Fetch<GameObject>(effectPath));
					go.SetLayerRecursively(LayerMask.NameToLayer("UI"));
					Transform tr = go.transform;
					tr.SetParent(BackgroundEffectRoot, false);
					tr.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					tr.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					isEffectLoaded = true;
				});
			}

			// Loads are only started here; IsLoaded is polled for all three tables in the wait
			// loop further down.
			if (!I18n.Instance.IsLoaded("stash"))
			{
				I18n.Instance.Load("stash");
			}
			if (!I18n.Instance.IsLoaded("home"))
			{
				I18n.Instance.Load("home");
			}
			if (!I18n.Instance.IsLoaded("arena"))
			{
				I18n.Instance.Load("arena");
			}

			// Auto-rotation stays off until the intro animation's end callback turns it back on.
			bannerScrollView.autoRotateEnabled = false;
			bannerScrollView.checkBanner();
			// Each check below is started, polled every frame until its flag clears, and for the
			// checkers disposed before the next starts, so they run strictly one after another.
			while (this.bannerScrollView.waitinig) { yield return null; }

			eventBanner.CheckBanner();
			while (this.eventBanner.waitinig) { yield return null; }

			// loginBonus is kept until after the fade, because IsNewLoginBonus decides below
			// whether to go through the login-bonus scene.
			LoginBonus loginBonus = new LoginBonus();
			loginBonus.CheckLoginBonus();
			while (loginBonus.waitinig) { yield return null; }

			// NOTE: check checker end
			GameMissionChecker missionChecker = new GameMissionChecker();
			missionChecker.FreeStaminaCheckStart();
			while (!missionChecker.IsCompleted)
				{ yield return null; }
			missionChecker.Dispose();

			GameRentalRewardChecker rentalChecker = new GameRentalRewardChecker();
			rentalChecker.CheckStart();
			while (!rentalChecker.IsCompleted)
				{ yield return null; }
			rentalChecker.Dispose();

			GameArenaRewardChecker arenaRewardChecker = new GameArenaRewardChecker();
			arenaRewardChecker.CheckStart();
			while (!arenaRewardChecker.IsCompleted)
				{ yield return null; }
			arenaRewardChecker.Dispose();

			GameArenaDailyChecker arenaDailyChecker = new GameArenaDailyChecker();
			arenaDailyChecker.CheckStart();
			while (!arenaDailyChecker.IsCompleted)
				{ yield return null; }
			arenaDailyChecker.Dispose();

			// Only a guild master or sub master refreshes guild data, and the badge shows when
			// enrollNum is greater than 0; for any other role the badge is hidden.
			if (goGuildNotifyBadge != null)
			{
				bool isActiveGuildNotify = false;
				Guild guild = GameManager.GetGuild();
				switch (guild.playerRole)
				{
					case GuildConst.ROLE.MASTER:
					case GuildConst.ROLE.SUB_MASTER:
						guild.UpdateData();
						while (guild.waiting)
						{
							yield return null;
						}
						isActiveGuildNotify = (0 < guild.enrollNum);
						break;
				}
				goGuildNotifyBadge.SetActive(isActiveGuildNotify);
			}

			// The HOME party is initialized once; later visits reuse it and only wait for ready.
			if (!(GameManager.Instance.partyHolder.IsInitializedWithType((int)HeroConst.PartyCategory.HOME)))
			{
				GameManager.Instance.partyHolder.InitializeWithType((int)HeroConst.PartyCategory.HOME);
			}

			while (!(GameManager.Instance.partyHolder.ready))
			{
				yield return null;
			}

			Party party = GameManager.Instance.partyHolder.Get((int)HeroConst.PartyCategory.HOME);
			home2DCharacterController.Initialize(party);
			home2DCharacterController.IsSuspend = true;

			while (!this.home2DCharacterController.IsReady) { yield return null; }

			// Each feature owns a pair of buttons and exactly one of the pair is shown: the normal
			// one if unlocked, the Off one if not.
			Feature feature = GameManager.GetFeature();
			if (feature.IsUnlock("guild")) {
				GuildButton.gameObject.SetActive(true);
				GuildOffButton.gameObject.SetActive(false);
			} else {
				GuildButton.gameObject.SetActive(false);
				GuildOffButton.gameObject.SetActive(true);
			}
			if (feature.IsUnlock("arena")) {
				ArenaButton.gameObject.SetActive(true);
				ArenaOffButton.gameObject.SetActive(false);
			} else {
				ArenaButton.gameObject.SetActive(false);
				ArenaOffButton.gameObject.SetActive(true);
			}

			// Joins the asynchronous loads started at the top; the screen is not faded in until
			// the background, effect and all three text tables are present.
			while (!bgImageLoaded ||
				 !isEffectLoaded ||
				 !I18n.Instance.IsLoaded("stash") ||
				 !I18n.Instance.IsLoaded("home") ||
				 !I18n.Instance.IsLoaded("arena"))
			{
				yield return null;
			}

			GameManager.Instance.CheckPresentBoxCount();
			while (GameManager.Instance.isCheckPresentBox)
			{
				yield return null;
			}

			this.infoChecker = new GameNewInfoChecker();
			// Started without waiting; NewInfoCoroutine polls IsCompleted after the intro
			// animation.
			infoChecker.CheckStart(); // NOTE: wait checker end if it is needed

			if (ChatRoot.Instance.ChatWindow != null)
			{
				ChatRoot.Instance.ChatWindow.SetVisible(false);
				ConnectBattleRequester requester = ChatRoot.Instance.ChatWindow.GetConnectBattleRequester();
				// The suspended-battle query is sent only if it has not already been answered.
				if (requester != null && !requester.IsSuspendedCheck)
				{
					requester.RequestExistSuspendedBattle();
					while (!requester.IsSuspendedCheck)
					{
						yield return null;
					}

					if (requester.IsSuspendedBattle)
					{
						// This local shadows the uiRoot field; it only gates the prompt on a scene
						// object named UIRoot existing.
						GameObject uiRoot = GameObject.Find("UIRoot");
						if (uiRoot != null)
						{
							// The message box is queued with PopupManager rather than shown now;
							// choosing RETRY asks the requester to rejoin the suspended battle.
							PopupManager.Instance.AddWaitForHomeScene(() =>
							{
								GameObject ret = MessageBox.Show(
										I18n.Instance.t("suspended_battle_return", string.Empty),
										(sender, result) =>
										{
											if (result == MessageBoxConst.MsgBoxResult.RETRY)
											{
												requester.RequestSuspendedBattleJoin();
											}
										},
										MessageBoxConst.MsgBoxButton.RETURN_RETIRE,
										MessageBox.WindowSize.DEFAULT
									).gameObject;
								return ret;
							});
						}
					}
				}
			}

			homeUIAnimationController.WaitState();

			// With a new login bonus the fade-in happens inside LoginBonusCoroutine; otherwise the
			// screen fades in here after one frame, and if a fade is running only one more frame
			// is waited, not the whole fade.
			if (loginBonus.IsNewLoginBonus())
			{
				yield return StartCoroutine(LoginBonusCoroutine(loginBonus));
			}
			else
			{
				yield return null;	// NOTE: Next Frame
				LoadingManager.Instance.FadeIn(0.2f, false);
				if (LoadingManager.Instance.isFadeing)
				{
					yield return null;
				}
			}

			// The banners and login bonus are disposed here, after their results have been used.
			loginBonus.Dispose();
			bannerScrollView.Dispose();
			eventBanner.Dispose();
			bool isHomeUIAnimationPlaying = true;

			// The callback runs from the animation controller's OnEndAnimation, one frame after
			// the end is reported; it re-enables banner rotation, releases the character, plays
			// its voice and lets the loop below continue.
			homeUIAnimationController.StartAnimation(() =>
			{
				bannerScrollView.autoRotateEnabled = true;
				home2DCharacterController.IsSuspend = false;
				home2DCharacterController.PlayHomeVoice();
				isHomeUIAnimationPlaying = false;
			});

			// A level-1 player gets both keys seeded with an empty JSON array, without overwriting
			// values that already exist.
			if (GameManager.GetPlayer().level == 1)
			{
				if (!EncryptedPlayerPrefs.HasKey("equipment_ids"))
				{
					EncryptedPlayerPrefs.SetString("equipment_ids", "[]");
				}
				if (!EncryptedPlayerPrefs.HasKey("character_quest_ids"))
				{
					EncryptedPlayerPrefs.SetString("character_quest_ids", "[]");
				}
			}

			while (isHomeUIAnimationPlaying)
			{
				yield return null;
			}

			// The flag lives on GameManager and NewInfoCoroutine sets it whether or not there was
			// news, so later home visits skip the automatic announcement check.
			if (!(GameManager.Instance.IsShowInfo))
			{
				yield return StartCoroutine(NewInfoCoroutine());
			}

			// StartAnimation turned the event system off; after the long intro it is switched back
			// on here.
			if (homeUIAnimationController.isLongAnimation)
			{
				homeUIAnimationController.SetActiveEventSystem();	// NOTE: Cannot operate UI until this method is called
			}

			PopupManager.Instance.CheckContents();
		}

		private IEnumerator LoginBonusCoroutine(LoginBonus loginBonus)
		{
			// Loads the login-bonus scene asynchronously and waits for it before its asset loader
			// can be used.
			AsyncOperation op = LoginBonusMain.Load();

			while (!op.isDone)
			{
				yield return null;
			}

			LoginBonusAssetLoader loader = LoginBonusMain.Instance.GetAssetLoader();
			yield return StartCoroutine(loader.InitCoroutine());

			LoginBonusMain.Instance.SetLoginBonusData(loginBonus);
			LoginBonusMain.Instance.StartAnmation();

			yield return null;	// NOTE: Next Frame

			// Fades in over the login-bonus scene, then holds home's initialization until
			// LoginBonusMain.IsLevelWasLoaded turns false.
			LoadingManager.Instance.FadeIn(0.2f, false);
			while (LoginBonusMain.IsLevelWasLoaded)
			{
				yield return null;
			}
		}

		public void PressInfoButton()
		{
			// Does nothing while uiRoot is unassigned; the checker is told through
			// RequestSetInfoLatest only once Initialize has created it.
			if (uiRoot != null)
			{
				InformationPopup popup = InformationPopup.Show(980f, 660f);
				popup.LoadRequestInfo();
				if ( this.infoChecker != null)
				{
					infoChecker.RequestSetInfoLatest(-1L);
				}
				SoundPlayer.Instance.PlayButtonOK();
			}
		}

		private IEnumerator NewInfoCoroutine()
		{
			while (!this.infoChecker.IsCompleted)
			{
				yield return null;
			}

			if (GameManager.GetGameAnnounce().IsNewInfo)
			{
				PressInfoButton();
			}

			GameManager.Instance.IsShowInfo = true;
		}

		public void PressStashButton()
		{
			StartCoroutine(PressStashButtonCoroutine());
			SoundPlayer.Instance.PlayButtonOK();
		}

		private IEnumerator PressStashButtonCoroutine()
		{
			// The loading overlay covers the stash request and is hidden once the popup is built.
			LoadingManager.Instance.ShowLoading(1f);

			stash.Initialize();

			while (stash.waiting)
				{ yield return null; }

			// Both callbacks are bound to this instance, so receive actions in the popup start
			// ReceiveStashCoroutine here.
			stashPopup = StashPopup.Show();
			stashPopup.SetContents(
				new UnityEngine.Events.UnityAction<long>(ReceiveStash),
				ReceiveStashAll
			);
			stashPopup.transform.SetParent(uiRoot, false);

			LoadingManager.Instance.HideLoading();
		}

		public void ReceiveStash(long _id)
		{
			SoundPlayer.Instance.PlayButtonOK();

			StartCoroutine(ReceiveStashCoroutine(false, _id));
		}

		public void ReceiveStashAll()
		{
			// Receive-all does nothing, not even a sound, when the stash holds no ids.
			if (0 < GetStash().GetStashIds().Count)
			{
				SoundPlayer.Instance.PlayButtonOK();

				StartCoroutine(ReceiveStashCoroutine(true));
			}
		}

		private IEnumerator ReceiveStashCoroutine(bool _allReceive = true, long _id = 0)
		{
			LoadingManager.Instance.ShowLoading(1f);

			// state 1 means the request goes ahead; any other value is a code handed to
			// ItemReceivedPopup and skips the receive call.
			int state = 1;

			if (_allReceive)
			{
				stash.ReceiveAllItem();
			}
			else
			{
				StashData item = stash.GetWithId(_id);

				// Only content types 2, 6 and 8 have a local limit check; for example a type-6
				// item while IsStaminaLimit is true sets state to 204, ReceiveItem is not called,
				// and the popup is shown with 204. Other types are always requested.
				switch (item.contentType)
				{
				case 2:
					if (LimitChecker.WillGemLimit(item.contentAmount))
					{
						state = 209;
					}
					break;

				case 6:
					if (LimitChecker.IsStaminaLimit())
					{
						state = 204;
					}
					break;

				case 8:
					if (LimitChecker.IsEquipmentLimit())
					{
						state = 219;
					}
					break;
				}

				if (state == 1)
				{
					stash.ReceiveItem(_id);
				}
			}

			if (state == 1)
			{
				while (stash.waiting)
				{
					yield return null;
				}

				// After a request, the stash's own state replaces 1 and is what the popup reports.
				state = stash.state;
			}

			// The page is refreshed and the popup shown in every case, including when a limit
			// blocked the request.
			stashPopup.GetStashUIView().UpdatePage();
			ItemReceivedPopup.Show(
				GetStash().GetReceivedItems(),
				uiRoot,
				state,
				GetStash().GetConvertedItems()
			);
		}

		/// <summary>
		/// Each navigation button here loads its scene and then plays the OK sound.
		/// </summary>
		public void PressQuestButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_MAP);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void PressArenaButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.ARENA);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void PressShopButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.SHOP);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void PressGuildButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.GUILD);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void PressRankingButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.RANKING);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void PressConnectBattleButton()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.EVENT);
			SoundPlayer.Instance.PlayButtonOK();
		}
	}
}
