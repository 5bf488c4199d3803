using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Main of the QUEST_BATTLE scene. It picks the battle process by the scene data's battleId
	/// (quest, boss, crusade, arena, test or debug), waits for the process to fetch its battle,
	/// builds the battle model, the stage, the actors of the party and of every wave, loads their
	/// effects and then starts the battle controller.
	/// </summary>
	public class QuestBattleScene : SceneMainBase
	{
		private const string STAGE_PATH = "Additional/Stages/";
		private const string TRESURE_BOX_PATH = "QuestBattle/TresureBox";

		/// <summary>Effects every battle uses.</summary>
		private static readonly string[] PRELOAD_EFFECTS = new string[]
		{
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0000",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0001",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0002",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0012",
			"Additional/Effects/Battle/Common/Prefab/damage_text",
			"Additional/Effects/Battle/Common/Prefab/death_normal001",
			"Additional/Effects/Battle/Common/Prefab/skill_start_effect",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_AutoSkill_Start",
			"Additional/Effects/Battle/ActionSkill/Prefab/EF_Battle_3008",
			"Additional/Effects/Battle/AutoSkill/Prefab/EF_Battle_1045",
			"Additional/Effects/Battle/UltimateBurst/Prefab/EF_Ultimateburst",
			"Additional/Effects/Battle/UltimateBurst/Prefab/EF_BurstName",
			"Additional/Effects/Battle/UltimateBurst/Prefab/EF_Burst",
		};

		/// <summary>
		/// The battle's controller; the scene wires its UI view and world view, which this main
		/// uses too.
		/// </summary>
		[SerializeField]
		private BattleController battleController;

		/// <summary>
		/// The process of the running battle: it talks to the server and decides where the scene
		/// goes back to.
		/// </summary>
		public BattleProcess process { get; private set; }

		public override string GetTutorialName()
		{
			return "quest_battle";
		}

		protected override void Awake()
		{
			base.Awake();
			I18n.Instance.Load("quest");
			I18n.Instance.Load("skills");
			this.StartCoroutine(this.Initialize());
		}

		public override void Dispose()
		{
			// Only a started battle has anything to release.
			if (this.battleController != null && this.battleController.model != null)
			{
				this.battleController.Dispose();
			}
			if (this.process != null)
			{
				this.process.Dispose();
			}
			base.Dispose();
		}

		/// <summary>
		/// The back key pauses a running wave as the pause button does; before the battle and on its
		/// result it does nothing, and the result is left by its own buttons.
		/// </summary>
		public override void PressBackButton()
		{
			if (this.battleController.model != null)
			{
				this.battleController.uiView.OnPauseButton();
			}
		}

		/// <summary>
		/// The battle process for a battle id; ids that are not a quest, boss, crusade, arena or
		/// test battle run the debug battle set up in the scene.
		/// </summary>
		private BattleProcess CreateProcess(int _battleId)
		{
			switch (_battleId)
			{
				case BattleConst.BATTLE_ID_QUEST:
				case BattleConst.BATTLE_ID_BOSS:
					return this.gameObject.AddComponent<QuestBattleProcess>();
				case BattleConst.BATTLE_ID_CRUSADE:
					return this.gameObject.AddComponent<CrusadeBattleProcess>();
				case BattleConst.BATTLE_ID_ARENA:
					return this.gameObject.AddComponent<ArenaBattleProcess>();
				case BattleConst.BATTLE_ID_TEST:
					return this.gameObject.AddComponent<BattleTestProcess>();
				default:
					return this.gameObject.AddComponent<DebugBattleProcess>();
			}
		}

		private IEnumerator Initialize()
		{
			while (!this.readyForStart)
			{
				yield return null;
			}

			LoadingManager.Instance.ShowLoading(0f);

			// Without scene data (the scene was opened on its own) the debug battle runs.
			Dictionary<string, object> sceneData = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.QUEST_BATTLE) as Dictionary<string, object>;
			if (sceneData == null)
			{
				sceneData = new Dictionary<string, object>();
			}
			int battleId = sceneData.ContainsKey("battleId") ? sceneData["battleId"].ToInt() : BattleConst.BATTLE_ID_DEBUG;

			this.process = this.CreateProcess(battleId);
			this.process.battleId = battleId;
			this.process.BattleStart(sceneData);

			// A process that fails shows its own message and leaves the scene.
			while (!this.process.readyForStart)
			{
				yield return null;
			}
			yield return this.StartCoroutine(this.process.WaitForLoadSkillData());

			// バトルモデル
			BattleModel model = new BattleModel();
			model.player = GameManager.GetPlayer();
			model.InitBattle(this.process.GetBattleData());
			model.autoPlay = this.process.AutoPlay;
			model.HighSpeedPlay = this.process.HighSpeedPlay;

			yield return this.StartCoroutine(this.WaitForLoadSkillData(model.PartyUnits));
			yield return this.StartCoroutine(this.CreateField(model.StageId));
			yield return this.StartCoroutine(this.CreateActors(model));

			// バトルコントローラ
			this.battleController.worldView.model = model;
			this.battleController.uiView.model = model;
			this.battleController.model = model;
			this.battleController.questBattleScene = this;
			this.battleController.cameraController = this.CreateCameraController(model.BattleId);
			this.battleController.cameraController.Init(model);
			yield return this.StartCoroutine(this.battleController.uiView.Init());

			switch (model.BattleId)
			{
				case BattleConst.BATTLE_ID_ARENA:
					SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.ARENA);
					break;
				case BattleConst.BATTLE_ID_BOSS:
					SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.BATTLE_04);
					break;
				default:
					SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.BATTLE_01);
					break;
			}

			LoadingManager.Instance.HideLoading();

			// The controller fades the scene in when the first wave starts.
			this.battleController.Init();
		}

		private BattleCameraController CreateCameraController(int _battleId)
		{
			switch (_battleId)
			{
				case BattleConst.BATTLE_ID_BOSS:
					return new BossCameraController();
				case BattleConst.BATTLE_ID_ARENA:
					return new ArenaCameraController();
				default:
					return new BattleCameraController();
			}
		}

		/// <summary>
		/// Waits until the action and auto skills of the characters are loaded.
		/// </summary>
		private IEnumerator WaitForLoadSkillData(List<Character> _characters)
		{
			List<Skill> skills = new List<Skill>();
			foreach (Character character in _characters)
			{
				if (character == null)
				{
					continue;
				}
				skills.Add(character.GetActionSkill());
				skills.AddRange(character.GetsAutoSkill());
			}
			skills.RemoveAll((Skill _skill) => _skill == null);

			while (skills.Exists((Skill _skill) => !_skill.isReady))
			{
				yield return null;
			}
		}

		/// <summary>
		/// Loads the stage asset, then the skybox, background, field and effect assets it names, and
		/// builds the stage.
		/// </summary>
		private IEnumerator CreateField(int _stageId)
		{
			string stagePath = STAGE_PATH + _stageId;
			bool isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(new Dictionary<string, AssetType> { { stagePath, AssetType.COMMON } }, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}

			StageScriptableObject stage = Singleton<ResourceManager>.Instance.Fetch(stagePath) as StageScriptableObject;
			if (stage == null)
			{
				yield break;
			}

			Dictionary<string, AssetType> paths = new Dictionary<string, AssetType>();
			List<string> stagePaths = new List<string>();
			stagePaths.Add(stage.skyBoxPath);
			stagePaths.Add(stage.backGround);
			if (stage.fieldPath != null)
			{
				stagePaths.AddRange(stage.fieldPath);
			}
			if (stage.effects != null)
			{
				stagePaths.AddRange(stage.effects);
			}
			foreach (string path in stagePaths)
			{
				if (!string.IsNullOrEmpty(path) && !paths.ContainsKey(path))
				{
					paths.Add(path, AssetType.COMMON);
				}
			}

			isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(paths, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}

			this.battleController.worldView.CreateField(stage);
		}

		/// <summary>
		/// Creates the party's actors and, hidden until their wave, the enemy actors of every wave,
		/// the treasure boxes their drops need, and preloads the effects they use.
		/// </summary>
		private IEnumerator CreateActors(BattleModel _model)
		{
			List<Character> party = _model.PartyUnits;
			Dictionary<int, List<Enemy>> waves = new Dictionary<int, List<Enemy>>();
			for (int wave = 1; wave <= _model.WaveMaxCount; wave++)
			{
				waves.Add(wave, (List<Enemy>)_model.battleParam["enemy" + wave]);
			}

			// モデル、セリフ
			List<Character> characters = new List<Character>(party);
			foreach (List<Enemy> enemies in waves.Values)
			{
				characters.AddRange(enemies.ConvertAll((Enemy _enemy) => (Character)_enemy));
			}
			Dictionary<string, AssetType> modelPaths = new Dictionary<string, AssetType>();
			List<string> effectPaths = new List<string>(PRELOAD_EFFECTS);
			foreach (Character character in characters)
			{
				string modelPath = Character.GetModelPrefabPath(character.characterId, character.DisplayLevel);
				if (!modelPaths.ContainsKey(modelPath))
				{
					modelPaths.Add(modelPath, AssetType.COMMON);
				}
				string serifPath = "Localized/" + I18n.Instance.localeString + "/Story/battleSerif_" + character.characterId;
				if (!modelPaths.ContainsKey(serifPath) && Singleton<ResourceManager>.Instance.IsExist(serifPath))
				{
					modelPaths.Add(serifPath, AssetType.COMMON);
				}
				this.AddSkillEffectPaths(character, effectPaths);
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

			// 味方
			foreach (Character character in party)
			{
				Actor actor = _model.CreateActor(character, CharacterConst.PartyType.PLAYER);
				_model.partyManager.playerParty.Add(actor);
				this.AddActorEffectPaths(actor, effectPaths);
				effectPaths.Add(UltimateburstController.GetEffectPath(character.ultimeteSkillId));
			}

			// 敵
			int dropCount = 0;
			foreach (KeyValuePair<int, List<Enemy>> wave in waves)
			{
				List<Actor> enemyActors = new List<Actor>();
				foreach (Enemy enemy in wave.Value)
				{
					Actor actor = _model.CreateActor(enemy, CharacterConst.PartyType.ENEMY);
					(actor.view as CharacterBaseView).SetActive(false);
					enemyActors.Add(actor);
					this.AddActorEffectPaths(actor, effectPaths);
					dropCount += enemy.dropItems.Count;
				}
				_model.partyManager.enemyStackParty[wave.Key] = enemyActors;
			}

			foreach (string modelPath in modelPaths.Keys)
			{
				if (!modelPath.StartsWith("Localized/"))
				{
					Singleton<ResourceManager>.Instance.Unload(modelPath, false);
				}
			}

			// 宝箱
			if (dropCount > 0)
			{
				Object tresureBox = Resources.Load<GameObject>(TRESURE_BOX_PATH);
				for (int i = 0; i < dropCount; i++)
				{
					_model.CreateTresureBox(tresureBox);
				}
			}

			effectPaths.RemoveAll((string _path) => string.IsNullOrEmpty(_path));
			yield return this.StartCoroutine(Singleton<EffectManager>.Instance.PreloadAssetBundles(effectPaths.ToArray()));

			// The battle views read these sheets as soon as they are built.
			isLoaded = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(new Dictionary<string, AssetType>
			{
				{ BattleConst.AILMENT_ICON_PATH, AssetType.SPRITESHEET },
				{ BattleConst.ULTIMATE_ICON_PATH, AssetType.SPRITESHEET },
			}, false, delegate(string[] _paths)
			{
				isLoaded = true;
			});
			while (!isLoaded)
			{
				yield return null;
			}
		}

		private void AddSkillEffectPaths(Character _character, List<string> _effectPaths)
		{
			List<Skill> skills = new List<Skill>(_character.GetsAutoSkill());
			skills.Add(_character.GetActionSkill());
			List<Skill> passives = _character.GetsPassiveSkill();
			if (passives != null)
			{
				skills.AddRange(passives);
			}
			foreach (Skill skill in skills)
			{
				if (skill == null)
				{
					continue;
				}
				List<string> paths = skill.GetEffectPath();
				if (paths == null)
				{
					continue;
				}
				foreach (string path in paths)
				{
					if (!string.IsNullOrEmpty(path) && !_effectPaths.Contains(path))
					{
						_effectPaths.Add(path);
					}
				}
			}
		}

		private void AddActorEffectPaths(Actor _actor, List<string> _effectPaths)
		{
			CharacterBaseView view = _actor.view as CharacterBaseView;
			if (view == null)
			{
				return;
			}
			string attackEffectPath = view.GetAttackEffectPath();
			if (!string.IsNullOrEmpty(attackEffectPath) && !_effectPaths.Contains(attackEffectPath))
			{
				_effectPaths.Add(attackEffectPath);
			}
		}
	}
}
