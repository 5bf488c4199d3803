/*
 * Controls the character list scene. Awake loads the background sprite asynchronously and starts
 * Initialize, which waits for scene readiness and three i18n tables, then picks the current
 * character from the tutorial preset or from saved scene data. Listeners in notifyGameObjects are
 * told through ExecuteEvents. When saved state names the ORB or EQUIPMENT view, that view is
 * reopened, and for ORB the item wizard is rebuilt step by step. Dispose saves the character id,
 * orb index, combine ids and viewState to SceneManager for the next visit, then sends dispose
 * notifications.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Saga.Tutorials;

namespace Saga.Characters
{
	public class CharactersMain : SceneMainBase, IDisposable
	{
		public override string GetTutorialName() { return "characters"; }

		[SerializeField] private ItemWizard itemWizardForResore;
		[SerializeField] private CharactersViewState viewStateForRestore;
		[SerializeField] private Image background;
		[SerializeField] private Image backgroundOrb;
		private GameObject UIRoot;
		public CharactersViewState.ViewState viewState;
		/// <summary>
		/// Saved as orbIdx when no item wizard was open, so restore skips rebuilding it.
		/// </summary>
		private const int DISABLED_ITEM_WIZARD = -1;
		public List<GameObject> notifyGameObjects = new List<GameObject>();

		public event Action restoredAction;

		public int currentCharacterId { get; private set; }

		/// <summary>
		/// Snapshot stored under the CHARACTER_LIST scene id in Dispose and read back in
		/// Initialize.
		/// </summary>
		private class RestoreData
		{
			public int characterId { get; private set; }
			public int orbIdx { get; private set; }
			public List<int> combinesId { get; private set; }
			public CharactersViewState.ViewState viewState { get; private set; }

			public RestoreData(int _charaId, int _equipNum, List<int> _combinesId, CharactersViewState.ViewState _viewState)
			{
				this.characterId = _charaId;
				this.orbIdx = _equipNum;
				this.combinesId = _combinesId;
				this.viewState = _viewState;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			
			UIRoot = GameObject.Find("UIRoot");
			
			var bgPath = "Additional/Images/Backgrounds/bg_chara_detail";

			Singleton<ResourceManager>.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, false, (UnityEngine.Object _res) =>
			{
				// The load finishes later, so the Image is checked in case it was destroyed first.
				if(background != null)
				{
					background.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(bgPath);
					background.color = new Color(1, 1, 1, 1);
				}
			});

			StartCoroutine(Initialize());
		}
		
		private System.Collections.IEnumerator Initialize()
		{
			// 各種準備完了待ち
			while(readyForStart == false) { yield return null; }
			
			// 国際化リソース読み込み
			I18n.Instance.Load("character_list");
			I18n.Instance.Load("blacksmith");
			I18n.Instance.Load("quest");

			// 国際化リソース読み込み完了待ち
			while(I18n.Instance.IsLoaded("character_list") == false || I18n.Instance.IsLoaded("blacksmith") == false || I18n.Instance.IsLoaded("quest") == false) { yield return null; }

			// During a tutorial the preset character is used, and it also overrides a restored id
			// in the restore branch below.
			if(Tutorial.isAvailable)
			{
				currentCharacterId = Tutorial.CharacterPresetId;
			}
			
			var restoreData = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.CHARACTER_LIST) as RestoreData;

			// Restore only applies when saved data exists with a nonzero character id; otherwise
			// listeners are simply told the scene is ready.
			if(restoreData != null && restoreData.characterId != 0)
			{
				currentCharacterId = restoreData.characterId;
				
				if(Tutorial.isAvailable)
				{
					currentCharacterId = Tutorial.CharacterPresetId;
				}
				
				var chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
				var orbIdx = restoreData.orbIdx;

				// Listeners get OnReady before the saved view is reopened.
				NotifyReady();

				if(restoreData.viewState == CharactersViewState.ViewState.ORB)
				{
					viewStateForRestore.OnPressOrb(false);

					if(restoreData.orbIdx != DISABLED_ITEM_WIZARD)
					{
						// The wizard is rebuilt in two stages: the left side for the orb at
						// orbIdx, polled until LEFT_CREATED, then the right side only when combine
						// ids were saved, polled until RIGHT_CREATED.
						itemWizardForResore.AsyncCreateWizard(GameManager.Instance.itemHolder.Get(chara.GetOrbId(orbIdx)), chara, orbIdx, viewStateForRestore.GetOrbViewForRestore());
						
						while(itemWizardForResore.createState != ItemWizard.ContentLoadingState.LEFT_CREATED)
						{
							yield return null;	
						}

						if(restoreData.combinesId.Count != 0)
						{
							itemWizardForResore.AsyncCreateRightContent(restoreData.combinesId);

							while(itemWizardForResore.createState != ItemWizard.ContentLoadingState.RIGHT_CREATED)
							{
								yield return null;	
							}
						}
					}
				}
				else if(restoreData.viewState == CharactersViewState.ViewState.EQUIPMENT)
				{
					viewStateForRestore.OnPressEquip(true);
				}

				// restoredAction runs only after a restore and is cleared, so each subscription
				// fires at most once.
				if(restoredAction != null)
				{
					restoredAction();
					restoredAction = null;
				}
			}
			else
			{
				NotifyReady();
			}
			
			// The home BGM and fade-in run after either branch.
			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.HOME);
			LoadingManager.Instance.FadeIn();
		}

		public void SetCharacterId(int _characterId)
		{
			currentCharacterId = _characterId;
			NotifySelect();
		}
			
		public override void Dispose()
		{
			var wizardState = DISABLED_ITEM_WIZARD;

			// The wizard's orbIndex is saved only when its state is not NONE; otherwise -1 is
			// stored.
			if(itemWizardForResore.createState != ItemWizard.ContentLoadingState.NONE)
			{
				wizardState = this.itemWizardForResore.orbIndex;
			}

			// The RestoreData is saved before the dispose notifications and before the base
			// Dispose runs.
			var saveData = new RestoreData(currentCharacterId, wizardState, itemWizardForResore.GetCombinesList(), viewState);
			SceneManager.Instance.StoreSceneData(SceneManager.SceneId.CHARACTER_LIST, saveData);
			
			NotifyDispose();
			
			base.Dispose();
		}
		
		private void NotifyReady()
		{
			for(int i = 0; i < notifyGameObjects.Count; i++)
			{
				var go = notifyGameObjects[i];

				// ExecuteEvents only calls components on the object that implement the interface;
				// objects without one are passed over.
				ExecuteEvents.Execute<IReadyListener>(go, null, (tar, data) =>
				                                      {
					tar.OnReady(this);
				});
			}
		}
		
		private void NotifySelect()
		{
			for(int i = 0; i < notifyGameObjects.Count; i++)
			{
				var go = notifyGameObjects[i];
				
				ExecuteEvents.Execute<ISelectListener>(go, null, (tar, data) =>
				                                       {
					tar.OnSelect(currentCharacterId);
				});
			}
		}
		
		private void NotifyDispose()
		{
			for(int i = 0; i < notifyGameObjects.Count; i++)
			{
				var go = notifyGameObjects[i];
				
				ExecuteEvents.Execute<IDisposeListener>(go, null, (tar, data) =>
				                        {
					tar.OnDispose(currentCharacterId);
				});
			}
		}
		
		public void JumpToBlackSmith()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.BLACKSMITH);
		}
		
		/// <summary>
		/// The setter ignores the value, so the property only reads the base readiness flag.
		/// </summary>
		public bool ReadyForStart
		{
			get { return readyForStart; }
			set { }
		}
			
		public interface IReadyListener : IEventSystemHandler
		{
			void OnReady(CharactersMain _mainScript);
		}
		
		public interface ISelectListener : IEventSystemHandler
		{
			void OnSelect(int _characterId);
		}
		
		public interface IDisposeListener : IEventSystemHandler
		{
			void OnDispose(int _characterId);
		}
	}
}
