/*
 * A debug scene that loads a player character and an enemy target into a PreviewBattleModel.
 * Buttons play each character state with a matching voice, and the UI lets the user walk the
 * character, cycle star levels, set the scale, pick a stage and camera mode, and fire skills.
 * Start sets up the camera, restores settings from the "debug_test_motion" pref, builds the state
 * buttons and launches Init. Init waits for the scene, skill data and shared bundles before it
 * creates both characters and the stage. Each frame, Update moves the character, runs the camera
 * and executes battle commands. OnDestroy writes camera, position and character ids back into the
 * same comma-separated pref.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Saga;

namespace Saga
{
	/// <summary>
	/// Scene controller on top of SceneMainBase. The base class's readyForStart flag gates both
	/// Init and Update.
	/// </summary>
	public class TestMotion : SceneMainBase
	{
		public override string GetTutorialName()
		{
			return "none";
		}

		[HideInInspector]
		public int characterId = 101001;

		[HideInInspector]
		public int enemyCharacterId = 103001;

		/// <summary>
		/// Bounds of the star cycle used by OnClickRight and OnClickLeft: 1, 2, 1, and so on.
		/// CharacterLoad sends STAR_MAX to the server parameters as level 5.
		/// </summary>
		public const int STAR_MIN = 1;
		public const int STAR_MAX = 2;
		[HideInInspector]
		public int star = STAR_MIN;

		[HideInInspector]
		public int starEnemy = STAR_MIN;

		/// <summary>
		/// Template that is cloned once per stateList entry. The clones are parented under buttons.
		/// </summary>
		public GameObject button;

		public GameObject buttons;

		public Slider sliderSpeed;

		public Text			textSpeed;

		public Text			textStar;

		public Text			textStarEnemy;

		public const string ACTOR_ID = "1";

		/// <summary>
		/// Player actor with id ACTOR_ID. It is null until CharacterLoad finishes, and it is
		/// cleared while ReloadCharacter swaps models.
		/// </summary>
		private Actor actor;

		/// <summary>
		/// The ATTACK button puts this id in the target list of the AttackInformation it builds.
		/// </summary>
		public const string TARGET_ACTOR_ID = "2";

		private Actor skillActor;

		private Animator animator;

		private PreviewBattleModel		battleModel;

		private TestMotionCameraController	cameraController;

		[SerializeField]
		public Dropdown			skills;

		[SerializeField]
		public Dropdown			skillMotions;

		[SerializeField]
		public Dropdown			stages;

		[SerializeField]
		public BattleWorldView		battleWorldView;

		[SerializeField]
		public DebugCharacterList	debugCharacterList;

		[SerializeField]
		private InputField			scaleInput;
		/// <summary>
		/// Scale in percent, where 100 means normal size. Any value above 100 sets boss_flag and
		/// adds 200000 to the action skill id. For example, an input of "1.5" becomes 150.
		/// </summary>
		private float				scale = 100.0f;

		/// <summary>
		/// Animator state that the move buttons play. CharacterLoad switches it to "run_start" when
		/// the controller has a clip with that name.
		/// </summary>
		private string				runName	= "run_loop";

		/// <summary>
		/// Set by OnSelectionPanel. A value of 0 sends the list pick to the player character; any
		/// other value sends it to the enemy.
		/// </summary>
		private int					selectCharacterIndex;

		/// <summary>
		/// Each entry becomes one button whose label is the value. The key picks the branch in that
		/// button's click handler.
		/// </summary>
		Dictionary<CharacterConst.CharacterState, string> stateList = new Dictionary<CharacterConst.CharacterState, string>{
			{CharacterConst.CharacterState.IDLE, "待機"},
			{CharacterConst.CharacterState.HOME_WAIT, "ホーム待機"},
			{CharacterConst.CharacterState.MOVE, "移動"},
			{CharacterConst.CharacterState.ATTACK, "攻撃"},
			{CharacterConst.CharacterState.DAMAGE, "ダメージ"},
			{CharacterConst.CharacterState.DAMAGE_HEAVY, "ダメージ(大)"},
			{CharacterConst.CharacterState.DEFEAT, "死亡"},
			{CharacterConst.CharacterState.WIN, "勝利"},
			{CharacterConst.CharacterState.SKILL, "アクションスキル"},
			{CharacterConst.CharacterState.AUTO_01, "オートスキル01"},
			{CharacterConst.CharacterState.AUTO_02, "オートスキル02"},
			{CharacterConst.CharacterState.BURST, "バースト"},
		};

		/// <summary>
		/// Last character position, written by MoveUpdate and OnReset. OnDestroy saves its x and z
		/// while an actor exists.
		/// </summary>
		private Vector3 playerPos = Vector3.zero;

		protected override void Start()
		{
			base.Start();
			StartCoroutine(Init());

			// カメラ初期化
			cameraController = new TestMotionCameraController();
			cameraController.Init();
			cameraController.CreateCameraTarget(this.transform, Vector3.zero);
			cameraController.view.lookTargetYtop = 0.0f;
			cameraController.view.lookTargetYbottom = 0.0f;

			// Saved layout: fields 0 to 2 are the camera look target, 3 and 4 are the camera
			// angle, 5 and 6 are the player x and z, 7 is characterId and 8 is enemyCharacterId.
			string storeSettings = EncryptedPlayerPrefs.GetString("debug_test_motion", string.Empty);
			if (!string.IsNullOrEmpty(storeSettings))
			{
				string[] param = storeSettings.Split(',');

				cameraController.view.lookTarget.transform.position = new Vector3(float.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]));
				cameraController.view.Angle = new Vector2(float.Parse(param[3]), float.Parse(param[4]));
				// Length above 7 means index 7 exists, so older five- or seven-field strings still
				// load. The same reasoning covers index 8 below.
				if (param.Length > 7)
				{
					characterId = int.Parse(param[7]);
				}
				if (param.Length > 8)
				{
					enemyCharacterId = int.Parse(param[8]);
				}
			}

			// name and animId are declared inside the loop, so each button's lambda captures its
			// own state rather than the last one.
			foreach (KeyValuePair<CharacterConst.CharacterState, string> item in stateList)
			{
				string name = item.Value;
				CharacterConst.CharacterState animId = item.Key;
				GameObject _button = GameObject.Instantiate(button);
				_button.SetActive(true);
				_button.transform.SetParent(buttons.transform, false);
				_button.transform.Find("Text").GetComponent<Text>().text = name;
				_button.GetComponent<Button>().onClick.AddListener(() => {

					// A value of -1 means the state has no voice; only states that set a type play
					// one.
					int voiceType = -1;

					var charaView = actor.view as CharacterBaseView;
					// The view is reactivated first so that a hidden model can still show the
					// requested motion.
					if (!charaView.gameObject.activeSelf)
					{
						charaView.SetActive(true);
					}

					var charaModel = actor.model as CharacterBaseModel;
					// MOVE restarts the run state at time 0 and clears onDefeat and onMoveEnd, so
					// no pending trigger pulls the animator out of running.
					if (animId == CharacterConst.CharacterState.MOVE)
					{
						animator.Play(runName, 0, 0);
						animator.ResetTrigger("onDefeat");
						animator.ResetTrigger("onMoveEnd");
					}
					else if (animId == CharacterConst.CharacterState.IDLE)
					{
						// IDLE and HOME_WAIT both leave running through onMoveEnd and set the IDLE
						// animation. They differ only in the SetHomeWait flag and the voice type.
						animator.SetTrigger("onMoveEnd");
						charaModel.SetAnimation(CharacterConst.CharacterState.IDLE);
						charaView.SetHomeWait(false);
						voiceType = (int)CharacterConst.VoiceType.POSITION;
					}
					else if (animId == CharacterConst.CharacterState.HOME_WAIT)
					{
						animator.SetTrigger("onMoveEnd");
						charaModel.SetAnimation(CharacterConst.CharacterState.IDLE);
						charaView.SetHomeWait(true);
						voiceType = (int)CharacterConst.VoiceType.HOME_WAIT;
					}
					else
					{
						charaModel.SetAnimation(animId);

						if (animId == CharacterConst.CharacterState.SKILL)
						{
							// The skill itself is created by OnActionSkill once its data has
							// loaded. This handler only sets the SKILL animation and the voice.
							StartCoroutine("OnActionSkill");
							voiceType = (int)CharacterConst.VoiceType.ACTION_SKILL;
						}
						else if (animId == CharacterConst.CharacterState.ATTACK)
						{
							// The stored atkInfo is what GlobalNotifyArrowCreate later posts with
							// GlobalNotifyAttackHitCheck. Here it marks actor "1" hitting actor
							// "2" without a critical.
							AttackInformation _atkInfo = new AttackInformation();
							_atkInfo.targets = new List<string>{ TARGET_ACTOR_ID };
							_atkInfo.IsCritical = false;
							_atkInfo.SetActorId(ACTOR_ID);
							charaModel.atkInfo = _atkInfo;
							voiceType = (int)CharacterConst.VoiceType.ATTACK;
						}
						else if (animId == CharacterConst.CharacterState.WIN)
						{
							voiceType = (int)CharacterConst.VoiceType.WIN;
						}
						else if (animId == CharacterConst.CharacterState.BURST)
						{
							voiceType = (int)CharacterConst.VoiceType.BURST;
						}
						else if (animId == CharacterConst.CharacterState.AUTO_01)
						{
							voiceType = (int)CharacterConst.VoiceType.ATTACK;
						}
						else if (animId == CharacterConst.CharacterState.AUTO_02)
						{
							voiceType = (int)CharacterConst.VoiceType.ATTACK;
						}
					}

					if (voiceType != -1)
					{
						SoundPlayer.Instance.PlayCharacterVoice(charaModel.info.characterId, (CharacterConst.VoiceType)voiceType, true);
					}
				});
			}

			// Created after the buttons. The handlers only use it on click, by which time Init has
			// filled it.
			battleModel = new PreviewBattleModel();

			NotificationCenter notification = Singleton<NotificationCenter>.Instance;
			// Only the arrow notification is registered here. OnDestroy removes every observer for
			// this object.
			notification.AddObserver(this, "GlobalNotifyArrowCreate");

			if (debugCharacterList != null)
			{
				// If hasChara is true, the pick replaces the player or the enemy, depending on
				// selectCharacterIndex, and the list closes. If it is false, AddCharacter asks the
				// server to grant the character, and ReceivedSuperUserPlayerModify closes the list
				// on success.
				debugCharacterList.clickCallback = (hasChara, id) =>
				{
					if (hasChara)
					{
						if (selectCharacterIndex == 0)
						{
							CharacterChange(id);
						}
						else
						{
							StartCoroutine(ChangeEnemyCharacter(id));
						}

						debugCharacterList.OnClose();
					}
					else
					{
						AddCharacter(id);
					}
				};
			}
		}

		/// <summary>
		/// Requests the model bundle at the current starEnemy and polls Fetch every frame until the
		/// prefab is available. Only after that are enemyCharacterId and the target actor updated,
		/// so a load that never completes leaves the loading overlay shown.
		/// </summary>
		private IEnumerator ChangeEnemyCharacter(int _id)
		{
			LoadingManager.Instance.ShowLoading(1.0f);

			string path = Character.GetModelPrefabPath(_id, this.starEnemy);
			Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.COMMON, false);
			while (Singleton<ResourceManager>.Instance.Fetch<GameObject>(path) == null)
			{
				yield return null;
			}

			enemyCharacterId = _id;

			battleModel.InitTarget(_id, this.starEnemy);

			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Loads the player's action skill. It uses the same 200000 offset as CharacterLoad when
		/// scale is above 100, so 1234 at scale 150 becomes 201234. Loading is hidden before the
		/// param check, so a skill without param ends quietly.
		/// </summary>
		private IEnumerator OnActionSkill()
		{
			LoadingManager.Instance.ShowLoading(1.0f);

			CharacterBaseModel model = actor.model as CharacterBaseModel;

			Skill skill = new Skill();
			int skillId = model.info.actionSkillId;
			if (scale > 100.0f)
			{
				skillId += 200000;
			}

			skill.SkillUpdate(skillId, 1, SkillConst.Type.TYPE_ACTION);
			while (!skill.isReady)
				yield return null;

			LoadingManager.Instance.HideLoading();

			if (skill.param == null)
				yield break;

			SkillCreate(model.actorId, skill);
		}

		/// <summary>
		/// Runs the startup order. It waits for readiness, waits for the current character's skills
		/// and the buff sprite sheet, loads the enemy model, then creates the player, the target
		/// and the stage.
		/// </summary>
		private IEnumerator Init()
		{
			// 初期化完了まで待つ
			while (!readyForStart)
			{
				yield return null;
			}

			if (!GameManager.Instance.charactersHolder.IsInitialized())
			{
				yield return null;
			}

			List<Skill> skills = new List<Skill>();

			Character chara = GameManager.Instance.charactersHolder.Get(characterId);
			if (chara != null)
			{
				skills.Add(chara.GetActionSkill());
				skills.AddRange(chara.GetsAutoSkill());
				// Skills that return null are dropped here, so the isReady loop below never
				// dereferences null. An empty list passes at once because 0 >= 0.
				skills.RemoveAll(skill => skill == null);
			}

			bool isWait = true;
			while (isWait)
			{
				int count = 0;
				foreach(var skill in skills)
				{
					if (skill.isReady)
					{
						count++;
					}
				}

				// すべて完了したら終了
				if (count >= skills.Count)
				{
					isWait = false;
				}
				else
				{
					// 読み込みが終わってないので抜ける
					yield return null;
				}
			}

			// Only the bufdebuf callback clears isWait. The damage_text request has an empty
			// callback and is not awaited.
			isWait = true;
			// 必要なアップロードの読み込みをする
			Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Images/bufdebuf", AssetType.SPRITESHEET, false, _res =>
			{
				isWait = false;
			});
			// ダメージテキスト
			Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Effects/Battle/Common/Prefab/damage_text", AssetType.COMMON, false, _res =>
			{
			});

			while (isWait)
			{
				yield return null;
			}

			string path = Character.GetModelPrefabPath(enemyCharacterId, 1);
			Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.COMMON, false);
			while (Singleton<ResourceManager>.Instance.Fetch<GameObject>(path) == null)
			{
				yield return null;
			}

			// CharacterChange starts the asynchronous player load through ReloadCharacter. The
			// target is built straight after, from the enemy model that was just fetched.
			CharacterChange(characterId);
			battleModel.InitTarget(enemyCharacterId, this.starEnemy);

			LoadingManager.Instance.FadeIn(0.2f);

			Singleton<EffectManager>.Instance.LoadAssetBundle("Additional/Effects/Battle/Common/Prefab/EF_Battle_0012");

			// 星
			textStar.text = star.ToString();

			// Loads the stage shown in the stages dropdown, so the first stage comes from the
			// dropdown's initial caption.
			OnStageChange();
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Rebuilds the saved string from the stored values, then overrides them with live camera
		/// and player data where available. For example, the result can be
		/// "0,1,-5,10,20,0.5,1.2,101001,103001".
		/// </summary>
		public void OnDestroy()
		{
			Singleton<NotificationCenter>.Instance.RemoveAllObserver(this);

			Vector3 pos = Vector3.zero;
			Vector2 angle = Vector2.zero;
			// This local shadows the field. The field is copied in only when an actor exists;
			// otherwise the stored x and z are kept.
			Vector3 playerPos = Vector3.zero;
			string storeSettings = EncryptedPlayerPrefs.GetString("debug_test_motion", string.Empty);
			if (!string.IsNullOrEmpty(storeSettings))
			{
				string[] param = storeSettings.Split(',');

				pos = new Vector3(float.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]));
				angle = new Vector2(float.Parse(param[3]), float.Parse(param[4]));

				// プレイヤーの位置を保存.
				if (param.Length >= 6)
				{
					playerPos.x = float.Parse(param[5]);
					playerPos.z = float.Parse(param[6]);
				}
			}

			if (cameraController != null)
			{
				pos = cameraController.view.lookTarget.transform.position;
				angle = cameraController.view.Angle;
			}
			// モデルの位置
			if (actor != null)
			{
				playerPos = this.playerPos;
			}

			storeSettings = pos.x + "," + pos.y + "," + pos.z + "," + angle.x + "," + angle.y;
			storeSettings += "," + playerPos.x + "," + playerPos.z;
			storeSettings += "," + characterId + "," + enemyCharacterId;

			EncryptedPlayerPrefs.SetString("debug_test_motion", storeSettings);
		}

		/// <summary>
		/// Nothing runs until the base class reports readiness. Movement comes before the camera
		/// run so that COMPLIANCE mode follows this frame's step.
		/// </summary>
		protected override void Update()
		{
			if (!readyForStart)
			{
				return;
			}

			base.Update();

			MoveUpdate();

			cameraController.Run();

			List<BattleCommand> list = new List<BattleCommand>();

			// 自分のスキル
			if (actor != null)
			{
				if (actor.CurrentLogic != null)
				{
					// Commands from the player's current logic are sent to whichever actor their
					// actorId names. Ids missing from battleModel are skipped.
					list = actor.CurrentLogic.RunBattleWaveMain();
					foreach(var command in list)
					{
						Actor currentActor = battleModel.FindActor(command.actorId);
						if (currentActor == null) continue;

						currentActor.controller.ExecuteCommand(command.method, command.param);
					}

					list.Clear();
				}
			}

			// スキルアクター
			for(int i = battleModel.partyManager.skillActors.Count - 1; i >= 0; i--)
			{
				Actor skillActor = battleModel.partyManager.skillActors[i];
				if (skillActor.logic == null) continue;

				skillActor.logic.RunBattleWaveMain();
			}

			if (actor != null)
			{
				var charaModel = actor.model as CharacterBaseModel;
				var charaView = actor.view as CharacterBaseView;
				// For ODIN aviation, the move effect is shown only while the base layer is in
				// Run.run_loop. It is hidden during every other state, including run_start.
				if (charaModel.info.aviation == CharacterConst.Aviation.ODIN)
				{
					if (charaView.moveEffect != null)
					{
						var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
						if (animator.runtimeAnimatorController != null && Animator.StringToHash("Base Layer.Run.run_loop") == stateInfo.fullPathHash)
						{
							charaView.moveEffect.SetActive(true);
						}
						else
						{
							charaView.moveEffect.SetActive(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the player model with characterId at the current star. The old actor's attack
		/// effect, GameObject and party entries are removed, and its position is reused. On first
		/// load, the saved x and z are used instead. CharacterLoad then runs from the bundle
		/// callback.
		/// </summary>
		private void ReloadCharacter()
		{
			string path;
			Vector3 pos = Vector3.zero;
			// A missing model is reported before the shown character is taken away, so it stays.
			path = Character.GetModelPrefabPath(characterId, this.star);
			if (!Singleton<ResourceManager>.Instance.IsExist(path))
			{
				MessageBox.Show("データが見つかりませんでした", "エラー", (_sender, _result) => { },
					TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK);
				return;
			}

			if (actor)
			{
				// 前のキャラを消す
				var oldCharacterView = actor.view as CharacterBaseView;
				// アタックエフェクトを削除
				string atkEffectPath = oldCharacterView.GetAttackEffectPath();
				GameObject atkEffect = Singleton<EffectManager>.Instance.Get(atkEffectPath);
				if (atkEffect != null)
				{
					Singleton<EffectManager>.Instance.Release(atkEffect);
				}

				pos = oldCharacterView.transform.position;
				oldCharacterView.gameObject.SetActive(true);
				GameObject.Destroy(oldCharacterView.gameObject);

				// The actor is removed from battleModel and playerParty, so FindActor and party
				// loops no longer reach the destroyed view.
				battleModel.RemoveActor(actor);
				battleModel.RemoveActorUpdate();
				battleModel.partyManager.playerParty.Remove(actor);
				actor = null;
			}
			else
			{
				// With no previous actor, the start position comes from saved fields 5 and 6; y
				// stays at 0.
				var storeSettings = EncryptedPlayerPrefs.GetString("debug_test_motion", string.Empty);
				if (!string.IsNullOrEmpty(storeSettings))
				{
					var param = storeSettings.Split(',');
					// プレイヤーの位置を保存.
					if (param.Length >= 6)
					{
						pos.x = float.Parse(param[5]);
						pos.z = float.Parse(param[6]);
					}
				}
			}

			Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.COMMON, false, _res =>
			{
				StartCoroutine(CharacterLoad(path, pos));
			});
		}

		private IEnumerator CharacterLoad(string path, Vector3 _pos)
		{
			while (Singleton<ResourceManager>.Instance.Fetch<GameObject>(path) == null)
			{
				yield return null;
			}

			// Star 1 is sent as star 1 and star 2 as star 5, with init_star fixed at 1.
			int level = this.star;
			if (level == STAR_MAX)
			{
				level = 5;
			}

			List<string> effectPath = new List<string>();
			// Characters missing from charactersHolder get a minimal Character with empty
			// equipment lists for slots "1" and "2", so debug characters can still be shown.
			Character chara = GameManager.Instance.charactersHolder.Get(characterId, false);
			if (chara == null)
			{
				chara = new Character();
				chara.Initialize(new Dictionary<string, object>() { 
					{ "character_id", characterId }, 
					{ "equipped_sequence_ids", new Dictionary<string, object>() {
						{ "1", new List<object>() }, 
						{ "2", new List<object>() }, 
					} } 
				}, new Saga.CharacterEquipmentDisposable());
			}
			// A scale of 150 sends scale_rate 150 and boss_flag true. A scale of 100 sends
			// boss_flag false.
			chara.UpdateByServerParameters(new Dictionary<string, object>() { 
				{ "star", level },
				{ "init_star", 1 },
				{ "scale_rate", scale },
				{ "boss_flag", (scale > 100.0f) },
			});
			actor = Actor.CreateCharacterBase(ACTOR_ID, chara, false);
			var model = actor.model as CharacterBaseModel;
			var view = actor.view as CharacterBaseView;
			// The animator is cached here and used by the state buttons, the move buttons, the
			// speed controls and Update.
			animator = view.GetComponent<Animator>();
			battleModel.AddActor(actor);
			battleModel.partyManager.playerParty.Add(actor);
			model.SetDebugMode();

			// 移動位置
			view.NotifyLookAt(new Vector3(5.0f, 0.0f, 0.0f));
			view.TargetPosition = new Vector3(5.0f, 0.0f, 0.0f);
			view.transform.position = _pos;

			// スケール設定
			if (model.info.scale > 1.0f)
			{
				model.SetScale(model.info.scale);
			}

			List<Skill> skills = chara.GetsAutoSkill();
			// アクションスキル
			Skill actionSkill = new Skill();
			int skillId = model.info.actionSkillId;
			if (scale > 100.0f)
			{
				skillId += 200000;
			}
			// The same 200000 offset as in OnActionSkill applies, so preloaded effects match the
			// skill that will play.
			actionSkill.SkillUpdate(skillId, 1, SkillConst.Type.TYPE_ACTION);
			while (!actionSkill.isReady)
				yield return null;


			skills.Add(actionSkill);

			foreach (var _skill in skills)
			{
				if (_skill == null)
					continue;

				List<string> effects = _skill.GetEffectPath();
				if (effects == null)
					continue;

				effectPath.AddRange(effects);
			}

			path = view.GetAttackEffectPath();
			if (path != null)
				effectPath.Add(path);

			Singleton<EffectManager>.Instance.LoadAssetBundles(effectPath.ToArray());

			// 前後に走るやつあるかチェック
			runName = "run_loop";
			var clips = animator.runtimeAnimatorController.animationClips;
			foreach(var clip in clips)
			{
				if (clip.name.Contains("run_start"))
				{
					runName = "run_start";
					break;
				}
			}
		}

		/// <summary>
		/// Builds a BattleSkillAI that binds the skill to the current actor inside battleModel. A
		/// null skill does nothing.
		/// </summary>
		public void SkillCreate(string _ownerActorId, Skill _skill)
		{
			//分岐無しでスキルアクターを作る.
			if (_skill == null)
			{
				return;
			}
			var ai = new Saga.BattleSkillAI(battleModel, actor, _skill, true);
		}


		/// <summary>
		/// The input is a multiplier and scale is a percentage. For example, "2" gives 200, which
		/// turns on boss_flag and the skill offset before the reload.
		/// </summary>
		public void OnScaleSet()
		{
			// 100を基準とする
			scale = (Extensions.ToFloat(scaleInput.text) * 100.0f);
			ReloadCharacter();
		}

		[GlobalNotification]
		public void GlobalNotifySkillRemove(string _actorId)
		{
			skillActor.Dispose(false);
			skillActor = null;
		}

		[GlobalNotification]
		public void GlobalNotifyArrowCreate(string _attackActorId, string _defenceActorId)
		{
			Actor attackActor = this.actor;
			CharacterBaseController attackController = attackActor.controller as CharacterBaseController;
			Actor defenceActor = battleModel.TargetActor;
			CharacterBaseController defenceController = defenceActor.controller as CharacterBaseController;

			// 攻撃の作成
			GameObject attackView = Singleton<EffectManager>.Instance.Get(attackController.view.GetAttackEffectPath());
			if (attackView == null)
				return;

			// 位置のセット
			attackView.transform.localPosition = attackController.view.Emitter.position;

			// 移動コンポーネント
			MoveLinear linear = attackView.AddComponent<MoveLinear>();
			ActorModel aaaaactorModel = new ActorModel("4");
			linear.SetTarget(defenceController.view.transform);

			// エフェクト更新処理終わった
			linear.OnUpdateEndDelegate = delegate ()
			{
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyAttackHitCheck", attackController.model.atkInfo);

				// 消去
				GameObject.Destroy(attackView);
			};

			// 移動タイプが前衛じゃない場合は速度を上げる
			if (attackController.model.info.type == CharacterConst.FormationType.MAGIC)
			{
				linear.Speed = 1.0f;
			}
			if (attackController.model.info.type == CharacterConst.FormationType.REAR)
			{
				linear.Speed = 2.0f;
			}
		}

		/// <summary>
		/// キャラ切り替え
		/// </summary>
		/// <param name="_characterId"></param>
		public void CharacterChange(int _characterId)
		{
			// Scale returns to 100 and the input to "1" on every switch, so a new character never
			// inherits boss scaling.
			characterId = _characterId;
			scale = 100f;
			scaleInput.text = "1";
			ReloadCharacter();
		}

		/// <summary>
		/// キャラ追加
		/// </summary>
		/// <param name="_characterId"></param>
		public void AddCharacter(int _characterId)
		{
			// characterId is set before the server replies. ReceivedSuperUserPlayerModify reads it
			// to switch to the granted character.
			characterId = _characterId;

			Dictionary<string, object> param = new Dictionary<string, object>();
			param["id"] = characterId;
			var characterMessage = PacketMessage.Create(PacketMessage.RequestType.SUPER_USER_PLAYER_MODIFY, param);
			Network.Instance.GameServer.Send2(characterMessage);
		}

		[PacketDispatch(PacketMessage.RequestType.SUPER_USER_PLAYER_MODIFY)]
		public PacketResult ReceivedSuperUserPlayerModify(IMessage _msg)
		{
			string msg = "\n[Socket] Received PacketType : " + _msg.PacketType +
				"<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<" +
				"[JsonParameters]\n" + Utility.FormatJson(_msg.JsonMessage);
			// A failure only shows a message, and the list stays open. Both paths return SUCCESS.
			if (!_msg.IsStateOK)
			{
				MessageBox.Show("追加失敗しました", "エラー", (_sender, _result) => { },
					TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK);
				return PacketResult.SUCCESS;
			}

			MessageBox.Show("追加しました", string.Empty, (_sender, _result) => { },
				TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK);

			// キャラ変更
			CharacterChange(characterId);

			// close
			debugCharacterList.OnClose();

			return PacketResult.SUCCESS;
		}

		public void OnSelectionPanel(int index)
		{
			// Records which slot the list pick should replace; see the clickCallback in Start.
			selectCharacterIndex = index;
			debugCharacterList.Open(true);
		}

		public void OnChangeCamera()
		{
			// Advances the camera mode and wraps back to ROTATION once it passes 3. The button
			// label is then found by scene path and updated.
			cameraController.cameraMode++;
			if ((int)cameraController.cameraMode > 3)
			{
				cameraController.cameraMode = TestMotionCameraController.CameraType.ROTATION;
			}
			var text = GameObject.Find("UIRoot/ButtonMode/Text").GetComponent<Text>();
			if (cameraController.cameraMode == TestMotionCameraController.CameraType.COMPLIANCE)
			{
				text.text = "カメラ追従";
			}
			else if (cameraController.cameraMode == TestMotionCameraController.CameraType.MOVE1)
			{
				text.text = "カメラ移動\nXZ";
			}
			else if (cameraController.cameraMode == TestMotionCameraController.CameraType.MOVE2)
			{
				text.text = "カメラ移動\nXY";
			}
			else
			{
				text.text = "カメラ回転";
			}
		}

		public void OnReset()
		{
			cameraController.view.lookTarget.transform.position = Vector3.zero;
			cameraController.view.Angle = Vector2.zero;

			CharacterBaseView view = actor.view as CharacterBaseView;
			view.transform.position = Vector3.zero;
			// playerPos is synced so that OnDestroy saves the origin rather than the last walked
			// position.
			playerPos = view.transform.position;
		}

		/// <summary>
		/// モーション速度変更
		/// </summary>
		public void OnChangeSpeed()
		{
			// The slider value becomes the animator speed directly, so 0 pauses the motion.
			animator.speed = sliderSpeed.value;
			textSpeed.text = sliderSpeed.value.ToString();
		}

		/// <summary>
		/// モーション速度リセット
		/// </summary>
		public void OnResetSpeed()
		{
			sliderSpeed.value = 1.0f;
			animator.speed = sliderSpeed.value;
			textSpeed.text = sliderSpeed.value.ToString();
		}

		public void OnClickRight()
		{
			// Cycles the player star 1 to 2 and back to 1, then reloads the same character at that
			// star.
			star++;
			if (star > STAR_MAX)
			{
				star = STAR_MIN;
			}
			textStar.text = star.ToString();
			CharacterChange(characterId);
		}

		public void OnClickLeft()
		{
			// Cycles the enemy star the same way and reloads the current enemy id through
			// ChangeEnemyCharacter.
			this.starEnemy++;
			if (starEnemy > STAR_MAX)
			{
				starEnemy = STAR_MIN;
			}
			textStarEnemy.text = starEnemy.ToString();
			StartCoroutine(ChangeEnemyCharacter(enemyCharacterId));
		}

		/// <summary>
		/// Combines the held direction flags into a step of 0.15 per frame on x and z, and turns
		/// the character to face that way. Opposite flags cancel. For example, UP and RIGHT give
		/// (0.15, 0, 0.15) and a yaw of 45 degrees.
		/// </summary>
		public void MoveUpdate()
		{
			if (actor == null)
				return;

			// With no direction held, the dust effect is hidden and nothing moves.
			if (moveFlags == MoveFlag.NONE)
			{
				var charaView_ = actor.view as CharacterBaseView;
				if (charaView_ != null && charaView_.MoveDust) charaView_.MoveDust.SetActive(false);
				return;
			}
			var charaView = actor.view as CharacterBaseView;
			Vector3 vec = Vector3.zero;
			if(charaView.MoveDust)	charaView.MoveDust.SetActive(true);
			if ((moveFlags & MoveFlag.UP) == MoveFlag.UP)
			{
				vec.z += 0.15f;
			}
			if ((moveFlags & MoveFlag.DOWN) == MoveFlag.DOWN)
			{
				vec.z -= 0.15f;
			}
			if ((moveFlags & MoveFlag.RIGHT) == MoveFlag.RIGHT)
			{
				vec.x += 0.15f;
			}
			if ((moveFlags & MoveFlag.LEFT) == MoveFlag.LEFT)
			{
				vec.x -= 0.15f;
			}

			Vector3 dir = Quaternion.LookRotation(vec).eulerAngles;
			dir.x = 0;
			dir.z = 0;
			charaView.transform.rotation = Quaternion.Euler(dir);

			var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			// Position changes only in Base Layer.Run.run_loop. During run_start or any other
			// state, only the facing updates.
			if (animator.runtimeAnimatorController != null && Animator.StringToHash("Base Layer.Run.run_loop") != stateInfo.fullPathHash)
			{
				return;
			}
			charaView.transform.position += vec;

			// In follow mode, the camera target moves by the same step so the view keeps its
			// offset.
			if (cameraController.cameraMode == TestMotionCameraController.CameraType.COMPLIANCE)
			{
				cameraController.view.lookTarget.transform.position += vec;
			}

			playerPos = charaView.transform.position;
		}

		/// <summary>
		/// Each press adds its direction bit and restarts the run animation from time 0, clearing
		/// onMoveEnd so running is not cut short.
		/// </summary>
		public void OnClickMoveDown(int pos)
		{
			switch (pos)
			{
				case 0:
					moveFlags |= MoveFlag.UP;
					break;
				case 1:
					moveFlags |= MoveFlag.DOWN;
					break;
				case 2:
					moveFlags |= MoveFlag.RIGHT;
					break;
				case 3:
					moveFlags |= MoveFlag.LEFT;
					break;
			}

			animator.Play(runName, 0, 0);
			animator.ResetTrigger("onMoveEnd");
		}

		/// <summary>
		/// Clears only the released direction's bit, then plays wait_switch to end the run motion.
		/// </summary>
		public void OnClickMoveUp(int pos)
		{
			switch (pos)
			{
				case 0:
					moveFlags &= ~MoveFlag.UP;
					break;
				case 1:
					moveFlags &= ~MoveFlag.DOWN;
					break;
				case 2:
					moveFlags &= ~MoveFlag.RIGHT;
					break;
				case 3:
					moveFlags &= ~MoveFlag.LEFT;
					break;
			}

			// 移動処理終了
			animator.Play("wait_switch", 0, 0);
		}

		public void OnStartDrag()
		{

		}

		public void OnDrag()
		{
			Event ev = Event.current;
		}

		public void OnEndDrag()
		{

		}

		public void OnSkillChange(int index)
		{
		}

		public void OnSkillMotionChange()
		{
		}

		/// <summary>
		/// The stage id is the part of the caption before '@'. For example, "12@Field" gives 12.
		/// The old field and effects are removed before LoadModelData starts.
		/// </summary>
		public void OnStageChange()
		{
			string[] selectStageArray = stages.captionText.text.Split('@');
			int selectStageId = Extensions.ToInt(selectStageArray[0]);
			LoadingManager.Instance.ShowLoading(1.0f);

			battleWorldView.RemoveField();
			battleWorldView.RemoveEffect();

			StartCoroutine(LoadModelData(selectStageId));
		}

		/// <summary>
		/// Checks that the stage asset exists, loads it, and gathers the skybox, background, field
		/// and effect paths. It loads them all in one request, then builds the field. A missing
		/// stage shows an error and hides loading.
		/// </summary>
		private IEnumerator LoadModelData(int _stageId)
		{
			// Paths are keys of this dictionary, with every entry loaded as AssetType.COMMON.
			var modelPath = new Dictionary<string, AssetType>();

			string path = "Additional/Stages/" + _stageId;
			if (!Singleton<ResourceManager>.Instance.IsExist(path))
			{
				MessageBox.Show("データが見つかりませんでした", "エラー", (_sender, _result) => { },
					TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK);
				LoadingManager.Instance.HideLoading();
				yield break;
			}


			StageScriptableObject stageObj = null;
			bool loadFinished = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.COMMON, false, _res =>
			{
				stageObj = (StageScriptableObject)Singleton<ResourceManager>.Instance.Fetch(path);
				loadFinished = true;
			});
			while (!loadFinished)
				yield return null;

			if (stageObj != null)
			{
				string skyboxPath = stageObj.skyBoxPath;
				if (!string.IsNullOrEmpty(skyboxPath))
				{
					modelPath.Add(skyboxPath, AssetType.COMMON);
				}

				string backgroundPath = stageObj.backGround;
				if (!string.IsNullOrEmpty(backgroundPath))
				{
					modelPath.Add(backgroundPath, AssetType.COMMON);
				}

				for (int i = 0; i < stageObj.fieldPath.Length; i++)
				{
					string fieldName = stageObj.fieldPath[i];
					if (!string.IsNullOrEmpty(fieldName))
					{
						modelPath.Add(fieldName, AssetType.COMMON);
					}
				}

				for (int o = 0; o < stageObj.effects.Length; o++)
				{
					string effectName = stageObj.effects[o];
					if (!string.IsNullOrEmpty(effectName))
					{
						modelPath.Add(effectName, AssetType.COMMON);
					}
				}
			}

			loadFinished = false;
			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPath, false, _res =>
			{
				loadFinished = true;
			});
			while (!loadFinished)
				yield return null;

			battleWorldView.CreateField(stageObj);

			LoadingManager.Instance.HideLoading();
		}

		// スキル使用状態
		private bool isSkill = false;

		public void OnSkill()
		{
			// 使用中なら使用不可
			if (isSkill)
				return;

			// The flag is set once StartCoroutine returns at the coroutine's first yield.
			// SkillStart always yields at least once, at the 2-second wait, before clearing it.
			StartCoroutine("SkillStart");
			isSkill = true;

			LoadingManager.Instance.ShowLoading(1.0f);
		}

		/// <summary>
		/// Clears the target's ailments and effect parameters, then loads the skill whose id
		/// prefixes the skills caption. It preloads the effects, waits 2 seconds, plays the chosen
		/// motion and creates the skill. Only "Action" uses the action type. "Auto01" and "Auto02"
		/// choose their own animations, and any other caption keeps the SKILL animation with the
		/// auto type.
		/// </summary>
		private IEnumerator SkillStart()
		{
			Actor defenceActor = battleModel.TargetActor;
			CharacterBaseModel defenceActorModel = defenceActor.model as CharacterBaseModel;
			defenceActorModel.RemoveAllAilment(true);
			defenceActorModel.RemoveAllEffectParam(true);

			// アニメーション
			string animationName = skillMotions.captionText.text;
			CharacterConst.CharacterState animId = CharacterConst.CharacterState.SKILL;
			SkillConst.Type type = SkillConst.Type.TYPE_ACTION;
			if (animationName.CompareTo("Action") != 0)
				type = SkillConst.Type.TYPE_AUTO;

			switch (animationName)
			{
				case "Auto01":
					animId = CharacterConst.CharacterState.AUTO_01;
					break;
				case "Auto02":
					animId = CharacterConst.CharacterState.AUTO_02;
					break;
			}

			Skill skill = new Skill();
			string[] names = skills.captionText.text.Split('@');
			skill.SkillUpdate(Extensions.ToInt(names[0]), 1, type);
			while (!skill.isReady)
				yield return null;

			// スキルエフェクト事前読み込み
			List<string> effects = skill.GetEffectPath();
			Singleton<EffectManager>.Instance.LoadAssetBundles(effects.ToArray());

			// 2秒くらい待つ
			yield return new WaitForSeconds(2.0f);

			// スキル生成
			var model = actor.model as CharacterBaseModel;
			model.SetAnimation(animId);
			SkillCreate(model.actorId, skill);

			isSkill = false;

			LoadingManager.Instance.HideLoading();
		}


		/// <summary>
		/// Bit values, so several held directions can coexist in moveFlags.
		/// </summary>
		enum MoveFlag
		{
			NONE	= 0,
			UP		= 1,
			DOWN	= 2,
			RIGHT	= 4,
			LEFT	= 8,
		}
		private MoveFlag moveFlags;
	}
}
