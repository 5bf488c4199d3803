using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Main of the QUEST_MAP scene. It loads the chapters through GameManager.questMapHolder (the
	/// main quests, or a character's quests), shows a chapter page with its star chests and the
	/// walking character, opens a quest's details, plays the scenario of a story quest, lists the
	/// character quests and claims star chest rewards.
	/// </summary>
	public class QuestMapMain : SceneMainBase
	{
		/// <summary>Quest type that plays a scenario instead of a battle (drawn with the story icon).</summary>
		private const int QUEST_TYPE_STORY = 1;

		[SerializeField]
		private QuestMapUIView questMapUIView;
		[SerializeField]
		private QuestDetailUIView questDetailUIView;
		[SerializeField]
		private StarTreasureUIView starTreasureUIView;
		[SerializeField]
		private CharacterQuestListUIView characterQuestListUIView;
		[SerializeField]
		private Camera characterRenderCamera;

		private QuestMaps questMaps;
		private QuestMapCharacterController characterController;
		private Action<int> starRewardCallback;
		private bool isStoryEnded;
		private bool isCharacterQuestListCreated;

		public override string GetTutorialName()
		{
			return "quest_map";
		}

		protected override void Awake()
		{
			base.Awake();
			I18n.Instance.Load("quest");
			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.MAP);
			this.StartCoroutine(this.Initialize());
		}

		/// <summary>
		/// Waits for the scene to be ready, then opens the chapter stored for this scene (the one
		/// a battle started from), or the chapter of the current quest.
		/// </summary>
		private IEnumerator Initialize()
		{
			while (!this.readyForStart)
			{
				yield return null;
			}

			this.questDetailUIView.gameObject.SetActive(false);
			this.characterQuestListUIView.gameObject.SetActive(false);

			this.characterController = new QuestMapCharacterController();
			this.characterController.SetMain(this, this.characterRenderCamera);

			Dictionary<string, object> sceneData = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.QUEST_MAP) as Dictionary<string, object>;
			int? chapterId = null;
			int? characterId = null;
			if (sceneData != null)
			{
				if (sceneData.ContainsKey("chapterId") && sceneData["chapterId"].ToInt() > 0)
				{
					chapterId = sceneData["chapterId"].ToInt();
				}
				if (sceneData.ContainsKey("characterId"))
				{
					characterId = sceneData["characterId"].ToInt();
				}
			}

			yield return this.StartCoroutine(this.LoadQuestMaps(characterId, chapterId));
			this.ShowQuestMaps(chapterId);

			LoadingManager.Instance.FadeIn(0.2f);
		}

		/// <summary>
		/// Loads the main quest maps, or the quest maps of _characterId, for _chapterId (null for
		/// the chapter the server picks).
		/// </summary>
		private IEnumerator LoadQuestMaps(int? _characterId, int? _chapterId)
		{
			QuestMapHolder holder = GameManager.Instance.questMapHolder;
			if (_characterId != null)
			{
				bool isLoaded = false;
				holder.GetCharacterQuestMapInfo(_characterId.Value, _chapterId, () => { isLoaded = true; });
				while (holder.waiting && !isLoaded)
				{
					yield return null;
				}
				this.questMaps = holder.GetCharacterQuestMaps(_characterId.Value);
			}
			else
			{
				holder.LoadChapterDataFromServer(_chapterId);
				while (holder.waiting)
				{
					yield return null;
				}
				this.questMaps = holder.GetQuestMaps();
			}
		}

		/// <summary>
		/// Shows the loaded chapter _chapterId, or the current chapter, with its chests and the
		/// walking character (the quest partner on a character's quests).
		/// </summary>
		private void ShowQuestMaps(int? _chapterId)
		{
			if (this.questMaps == null || !this.questMaps.IsInitialized())
			{
				return;
			}

			int chapterId = _chapterId ?? this.questMaps.GetCurrentChapterId();
			if (!this.questMaps.IsQuestMapData(chapterId))
			{
				foreach (int loadedChapterId in this.questMaps.Gets().Keys)
				{
					chapterId = loadedChapterId;
				}
			}
			this.ShowChapter(chapterId);

			if (this.questMaps.IsCharacterQuest())
			{
				this.characterController.GenerateCharacter(this.questMaps.characterId.Value);
			}
			else
			{
				this.characterController.GenerateCharacter();
			}
		}

		/// <summary>
		/// Shows the page of a loaded chapter with its star chests.
		/// </summary>
		public void ShowChapter(int _chapterId)
		{
			this.questMapUIView.Show(this.questMaps, _chapterId);
			QuestMap questMap = this.questMaps.Get(_chapterId);
			if (questMap != null)
			{
				this.starTreasureUIView.Initialize(questMap);
			}
		}

		/// <summary>
		/// A tapped quest: a story quest plays its scenario, any other quest opens its details once
		/// they arrive from the server.
		/// </summary>
		public void SelectQuest(QuestMap.QuestInformation _information)
		{
			if (_information.type == QUEST_TYPE_STORY)
			{
				this.StartCoroutine(this.PlayStory(_information));
			}
			else
			{
				this.StartCoroutine(this.ShowQuestDetail(_information));
			}
		}

		private IEnumerator ShowQuestDetail(QuestMap.QuestInformation _information)
		{
			LoadingManager.Instance.ShowLoading(1f);
			QuestMap questMap = _information.questMap;
			QuestMaps maps = questMap.questMaps;
			maps.GetQuestDetailFromServer(questMap.chapterId, _information.questId);
			while (maps.questInformationFromServer == null)
			{
				// A failed request reloads the scene through the failure popup.
				yield return null;
			}
			LoadingManager.Instance.HideLoading();

			QuestMap.QuestInformation information = maps.questInformationFromServer;
			int battleType = information.type == (int)Constant.ExploreQuestType.BOSS ? BattleConst.BATTLE_ID_BOSS : BattleConst.BATTLE_ID_QUEST;
			Singleton<Quest>.Instance.SetQuestInformation(information.questId, questMap.chapterId, information.type, battleType, questMap, information.spendStamina, maps.characterId);

			this.questDetailUIView.gameObject.SetActive(true);
			this.questDetailUIView.SetupDetail(information);
		}

		/// <summary>
		/// Closes the quest details.
		/// </summary>
		public void CloseQuestDetail()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			this.questDetailUIView.gameObject.SetActive(false);
		}

		/// <summary>
		/// Back closes the quest details, then the character quest list, then leaves a character's
		/// quests for the main quests, and only then leaves the scene.
		/// </summary>
		public override void PressBackButton()
		{
			if (this.questDetailUIView.gameObject.activeSelf)
			{
				this.CloseQuestDetail();
			}
			else if (this.characterQuestListUIView.gameObject.activeSelf)
			{
				this.CloseCharacterQuestList();
			}
			else if (this.questMaps != null && this.questMaps.IsCharacterQuest())
			{
				SoundPlayer.Instance.PlayButtonCancel();
				this.StartCoroutine(this.ShowMainQuestCoroutine());
			}
			else
			{
				base.PressBackButton();
			}
		}

		/// <summary>
		/// Plays the scenario of a story quest, tells the server the story was read (608, or the
		/// character quest's own start when on a character's quests) and reloads the chapter.
		/// </summary>
		private IEnumerator PlayStory(QuestMap.QuestInformation _information)
		{
			QuestMap questMap = _information.questMap;
			bool isEnded = false;
			UIStoryQuest.StartStoryQuest(_information.questId, () => { isEnded = true; }, true);
			while (!isEnded)
			{
				yield return null;
			}

			LoadingManager.Instance.ShowLoading(1f);
			this.isStoryEnded = false;
			Network.Instance.GameServer.Send2(PacketMessage.Create(608, new Dictionary<string, object>
			{
				{ "quest_id", _information.questId },
				{ "chapter_id", questMap.chapterId },
				{ "additional_id", questMap.questMaps.characterId ?? 0 },
			}, 30));
			while (!this.isStoryEnded)
			{
				yield return null;
			}

			yield return this.StartCoroutine(this.LoadQuestMaps(questMap.questMaps.characterId, questMap.chapterId));
			this.ShowQuestMaps(this.questMapUIView.chapterId);
			LoadingManager.Instance.HideLoading();
			LoadingManager.Instance.FadeIn(0.2f);
		}

		[PacketDispatch(608)]
		public PacketResult ReceivedQuestStoryEnd(IMessage _msg)
		{
			this.isStoryEnded = true;
			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Opens the list of character quests.
		/// </summary>
		public void ShowCharacterQuestList()
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.StartCoroutine(this.ShowCharacterQuestListCoroutine());
		}

		private IEnumerator ShowCharacterQuestListCoroutine()
		{
			LoadingManager.Instance.ShowLoading(1f);
			this.characterQuestListUIView.gameObject.SetActive(true);
			// The panels are built once and kept for later openings.
			if (!this.isCharacterQuestListCreated)
			{
				bool isCreated = false;
				yield return this.StartCoroutine(this.characterQuestListUIView.InitializeCoroutine(() => { isCreated = true; }));
				while (!isCreated)
				{
					yield return null;
				}
				this.isCharacterQuestListCreated = true;
			}
			this.characterQuestListUIView.Show();
			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Closes the list of character quests.
		/// </summary>
		public void CloseCharacterQuestList()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			this.characterQuestListUIView.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the quest map of _character's quests.
		/// </summary>
		public void ShowCharacterQuest(Character _character)
		{
			this.StartCoroutine(this.ShowCharacterQuestCoroutine(_character));
		}

		private IEnumerator ShowCharacterQuestCoroutine(Character _character)
		{
			LoadingManager.Instance.ShowLoading(1f);
			yield return this.StartCoroutine(this.LoadQuestMaps(_character.characterId, null));
			LoadingManager.Instance.HideLoading();
			if (this.questMaps == null)
			{
				yield break;
			}
			this.characterQuestListUIView.gameObject.SetActive(false);
			this.ShowQuestMaps(null);
		}

		private IEnumerator ShowMainQuestCoroutine()
		{
			LoadingManager.Instance.ShowLoading(1f);
			yield return this.StartCoroutine(this.LoadQuestMaps(null, null));
			LoadingManager.Instance.HideLoading();
			this.ShowQuestMaps(null);
		}

		/// <summary>
		/// Claims the chest of chapter _chapterId that opens at _starNum stars (607, or 2503 on a
		/// character's quests); _callback gets the reply's state code, 1 when the chest opened.
		/// </summary>
		public void RequestGetStarReward(int _chapterId, int _starNum, int? _characterId, Action<int> _callback)
		{
			LoadingManager.Instance.ShowLoading(1f);
			this.starRewardCallback = _callback;
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{ "chapter_id", _chapterId },
				{ "star_num", _starNum },
			};
			if (_characterId != null)
			{
				param.Add("character_id", _characterId.Value);
				Network.Instance.GameServer.Send2(PacketMessage.Create(2503, param, 30));
			}
			else
			{
				Network.Instance.GameServer.Send2(PacketMessage.Create(607, param, 30));
			}
		}

		[PacketDispatch(607)]
		[PacketDispatch(2503)]
		public PacketResult ReceivedGetStarReward(IMessage _msg)
		{
			// The callback shows the message of each state and hides the loading overlay.
			Action<int> callback = this.starRewardCallback;
			this.starRewardCallback = null;
			if (callback != null)
			{
				callback(_msg.StateCode);
			}
			else
			{
				LoadingManager.Instance.HideLoading();
			}
			return PacketResult.SUCCESS;
		}
	}
}
