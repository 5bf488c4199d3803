namespace Saga
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Drives the co-op (connect) battle scene for ConnectBattleMain: the UI view, the camera,
	/// the ultimate burst staging, the timers, the players' and enemies' logic, and the command
	/// exchange with the co-op battle server.
	/// </summary>
	/// <remarks>
	/// Each client computes only what it owns: the local player's characters (and, offline, the
	/// NPC players' characters) and, on the master client, the enemies. The commands those
	/// produce are run here and, online, sent to the server with 5012 so the other clients replay
	/// them; their commands come back through EnqueueCommands. An ultimate burst effect is sent
	/// with 5011.
	/// </remarks>
	public class ConnectBattleController : MonoBehaviour, IDisposable, NotifyHandler.INotifyListener
	{
		/// <summary>
		/// Packet sent with the local commands (bridged to the other players).
		/// </summary>
		private const int PACKET_BRIDGE = 5012;

		/// <summary>
		/// Packet sent with the ultimate burst effect of the local player.
		/// </summary>
		private const int PACKET_ULTIMATE = 5011;

		/// <summary>
		/// The camera controller of the co-op battle.
		/// </summary>
		public ConnectBattleCameraController cameraController;

		/// <summary>
		/// The scene that owns this controller; it listens to the UI view.
		/// </summary>
		private ConnectBattleMain main;

		/// <summary>
		/// The battle model.
		/// </summary>
		private ConnectBattleModel model;

		/// <summary>
		/// The battle UI.
		/// </summary>
		private ConnectBattleUIView uiView;

		/// <summary>
		/// The ultimate burst staging of the local party.
		/// </summary>
		private UltimateburstController ultimateburstController;

		/// <summary>
		/// Room id on the co-op battle server (0 offline).
		/// </summary>
		private int roomId;

		/// <summary>
		/// The optional battle start / next wave / final battle effect.
		/// </summary>
		private Animator battleEffect;

		/// <summary>
		/// Commands received from the other players, run on the next Run.
		/// </summary>
		private List<BattleCommand> receivedCommands = new List<BattleCommand>();

		/// <summary>
		/// Actors whose passive skills have been started, so they are started once.
		/// </summary>
		private List<string> passiveSkillActors = new List<string>();

		/// <summary>
		/// Ultimate skills of the NPC players' characters, by ultimate skill id.
		/// </summary>
		private Dictionary<int, Skill> npcUltimateSkills = new Dictionary<int, Skill>();

		/// <summary>
		/// Running ultimate bursts of NPC players.
		/// </summary>
		private List<BattleSkillAI> npcUltimateLogics = new List<BattleSkillAI>();

		/// <summary>
		/// True once the fight itself has started (the interval is over).
		/// </summary>
		private bool isBattleRunning;

		/// <summary>
		/// True once the result view is shown; the battle no longer runs.
		/// </summary>
		private bool isResult;

		/// <summary>
		/// True once Run has reported a judge.
		/// </summary>
		private bool isJudged;

		/// <summary>
		/// True between StartTimer and EndTimer.
		/// </summary>
		private bool isTimerRunning;

		/// <summary>
		/// Remaining seconds of the waiting interval.
		/// </summary>
		private float intervalRemain;

		/// <summary>
		/// Remaining seconds of the battle.
		/// </summary>
		private float battleRemain;

		/// <summary>
		/// The running cut-in of an action skill.
		/// </summary>
		private Coroutine skillCutInEffect;

		#region MonoBehaviour

		/// <summary>
		/// Effects and the scheduled pieces (camera, ultimate burst staging) run every frame.
		/// </summary>
		private void Update()
		{
			if (this.model == null)
			{
				return;
			}
			Singleton<EffectManager>.Instance.Run();
			Singleton<Scheduler>.Instance.Run();
		}

		#endregion

		#region Public (set up)

		/// <summary>
		/// Connects the model, the UI view and the camera, and registers the global notifications
		/// the battle reacts to. _stamina is the stamina a retire costs.
		/// </summary>
		public void Initialize(ConnectBattleMain _main, ConnectBattleModel _model, int _roomId, int _stamina)
		{
			this.main = _main;
			this.model = _model;
			this.roomId = _roomId;
			this.isBattleRunning = false;
			this.isResult = false;
			this.isJudged = false;
			this.isTimerRunning = false;
			this.receivedCommands.Clear();
			this.passiveSkillActors.Clear();

			// A battle entered straight from HOME (a suspended one) passed no party screen that
			// loads the co-op texts; the scene's Dispose unloads them.
			I18n.Instance.Load("connectbattle");

			this.model.currentPhase = BattleConst.QuestBattlePhase.BATTLE_WAVE;
			this.model.nextPhase = BattleConst.QuestBattlePhase.BATTLE_WAVE;
			this.model.currentWavePhase = BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN;
			this.model.nextWavePhase = BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN;

			GameObject uiRoot = GameObject.Find("UIRoot");
			this.uiView = uiRoot.GetComponent<ConnectBattleUIView>();
			if (this.uiView == null)
			{
				this.uiView = uiRoot.AddComponent<ConnectBattleUIView>();
			}
			this.uiView.model = this.model;
			this.uiView.SetConsumedStaminaWhenFailure(_stamina);
			this.uiView.SetInitAutoPlay();

			this.cameraController = new ConnectBattleCameraController();
			this.cameraController.Init();

			// The scene answers the UI buttons; the UI and the camera follow the model.
			this.uiView.notify.AddListener(this.main);
			this.model.notify.AddListener(this.uiView);
			this.model.notify.AddListener(this.cameraController);

			NotificationCenter notificationCenter = Singleton<NotificationCenter>.Instance;
			notificationCenter.AddObserver(this, "GlobalNotifyAttackHitCheck");
			notificationCenter.AddObserver(this, "GlobalNotifySkillCreate");
			notificationCenter.AddObserver(this, "GlobalNotifySkillCreateCommand");
			notificationCenter.AddObserver(this, "GlobalNotifySkillCancel");
			notificationCenter.AddObserver(this, "GlobalNotifyUltimateBurst");
			notificationCenter.AddObserver(this, "GlobalNotifyUltimateburstEnd");
			notificationCenter.AddObserver(this, "GlobalNotifyUltimateburstExecute");
			notificationCenter.AddObserver(this, "GlobalNotifyDefeatCharacter");
			notificationCenter.AddObserver(this.model, "GlobalNotifyShowCharacterSerif");
			notificationCenter.AddObserver(this.model, "GlobalNotifyArrowCreate");
			notificationCenter.AddObserver(this.uiView, "GlobalNotifyShowDamageText");
			notificationCenter.AddObserver(this.uiView, "GlobalNotifyChangeUltimateButtonMode");
			notificationCenter.AddObserver(this.uiView, "GlobalNotifyUpdateBurstCombo");
			notificationCenter.AddObserver(this.cameraController, "GlobalNotifyCameraShake");
			notificationCenter.AddObserver(this.cameraController, "GlobalNotifyCameraBlur");

			Singleton<BattleLogicManager>.Instance.SetBattleModel(this.model);
			Singleton<EffectManager>.Instance.Initialize();
			Singleton<Scheduler>.Instance.AddScheduler(this.cameraController);
		}

		/// <summary>
		/// Creates the ultimate burst staging once the local party exists, and prepares the
		/// ultimate skills of the NPC players.
		/// </summary>
		public void InitUltimateburstController()
		{
			if (this.ultimateburstController != null)
			{
				this.ultimateburstController.Dispose();
			}
			this.ultimateburstController = new UltimateburstController();
			this.ultimateburstController.Init(this.model);

			this.npcUltimateSkills.Clear();
			for (int i = 0; i < this.model.PlayerCount; i++)
			{
				ConnectBattlePlayer player = this.model.Players[i];
				if (player == null || !player.IsNpc)
				{
					continue;
				}
				for (int j = 0; j < player.ActorCount; j++)
				{
					CharacterBaseModel charaModel = player.Actors[j].model as CharacterBaseModel;
					if (charaModel == null)
					{
						continue;
					}
					int skillId = charaModel.info.ultimeteSkillId;
					if (skillId != 0 && !this.npcUltimateSkills.ContainsKey(skillId))
					{
						Skill skill = new Skill();
						skill.SkillUpdate(skillId, 1, SkillConst.Type.TYPE_ULTIMATE);
						this.npcUltimateSkills[skillId] = skill;
					}
				}
			}
		}

		/// <summary>
		/// Hands the optional battle effect animator to the UI.
		/// </summary>
		public void SetBattleEffect(Animator _animator)
		{
			this.battleEffect = _animator;
			this.uiView.SetBattleStartEffect(_animator);
		}

		/// <summary>
		/// Plays "battle_start", "next_wave" or "final_battle" when the battle effect was loaded.
		/// </summary>
		public void ExecuteBattleEffect(string _effectName)
		{
			if (this.battleEffect == null)
			{
				return;
			}
			this.uiView.ShowBattleStartEffect(_effectName);
		}

		/// <summary>
		/// Moves the boss's ailment icons into the boss panel.
		/// </summary>
		public void MoveBossAilmentIcons(GameObject _icons)
		{
			this.uiView.MoveAilmentIcons(_icons);
		}

		/// <summary>
		/// Turns the camera to the seat (placement) of a player.
		/// </summary>
		public void UpdateCamera(int _placement)
		{
			this.cameraController.UpdateCameraAngle(_placement);
		}

		/// <summary>
		/// The player's experience before the battle, for the result.
		/// </summary>
		public void UpdateCurrentPlayerExp(int _exp)
		{
			this.uiView.currentPlayerExp = _exp;
		}

		/// <summary>
		/// Camera shot introducing the boss at the battle start.
		/// </summary>
		public void ExecuteStartCamera(CharacterBaseView _view)
		{
			this.cameraController.SetStartEvent(_view);
		}

		/// <summary>
		/// Camera shot on the boss at a wave or boss-phase change.
		/// </summary>
		public void ExecuteTransCamera(CharacterBaseView _view)
		{
			this.cameraController.SetTransEvent(_view);
		}

		#endregion

		#region Public (timer)

		/// <summary>
		/// (Re)starts the count-down from the model's IntervalTime and BattleTime. The interval
		/// counts first; the battle time counts only while the fight is on.
		/// </summary>
		public void StartTimer()
		{
			this.isTimerRunning = true;
			this.intervalRemain = Mathf.Max(this.model.IntervalTime, 0);
			this.battleRemain = Mathf.Max(this.model.BattleTime, 0);
			this.uiView.TimeUpdate(this.model.IntervalTime, this.model.BattleTime);
		}

		/// <summary>
		/// Stops the count-down; the display keeps its last value.
		/// </summary>
		public void EndTimer()
		{
			this.isTimerRunning = false;
		}

		#endregion

		#region Public (per frame)

		/// <summary>
		/// One frame of the battle. During the interval only the timer runs and waiting commands
		/// are sent and run. In battle it runs the received commands, the players' and enemies'
		/// logic, sends and runs the new commands, and returns WIN once the boss (or, without one,
		/// every enemy) is defeated; offline it also returns FAILED when the local party is
		/// defeated and TIMEOUT when the time is up. Online those two come from the server. A
		/// judge is returned once.
		/// </summary>
		public BattleConst.Judge Run(bool _isInterval)
		{
			if (this.model == null || this.isResult)
			{
				return BattleConst.Judge.NONE;
			}

			this.UpdateTimer(_isInterval);

			if (_isInterval)
			{
				// Only the commands of the starting passive skills can be waiting here.
				this.FlushCommands();
				return BattleConst.Judge.NONE;
			}
			this.isBattleRunning = true;

			this.ExecuteReceivedCommands();

			// A wave change pauses the model; the logic waits until the new enemies stand.
			if (!this.model.Paused)
			{
				for (int i = 0; i < this.model.PlayerCount; i++)
				{
					ConnectBattlePlayer player = this.model.Players[i];
					if (player == null)
					{
						continue;
					}
					player.Update(this.model);
					player.AutoPlay(this, this.model);
				}

				this.RunEnemies();
				Singleton<BattleLogicManager>.Instance.RunPassivSkill();
				this.RunSkillActors();
				this.RunNpcUltimateburst();

				this.model.CalculatePlayerLife();
			}

			this.FlushCommands();

			return this.Judge();
		}

		/// <summary>
		/// Queues the commands of another player's 5011/5012 message (keys player_id, commands).
		/// An ultimate burst effect is shown at once; the rest runs on the next Run. The local
		/// player's own commands are already applied and are skipped.
		/// </summary>
		public void EnqueueCommands(IMessage _msg)
		{
			if (this.model == null || _msg == null || this.isResult)
			{
				return;
			}
			if (_msg.MessageData.ContainsKey("player_id") && _msg.MessageData["player_id"].ToInt() == GameManager.GetPlayer().playerId)
			{
				return;
			}
			List<object> commands = _msg.MessageData["commands"] as List<object>;
			if (commands == null)
			{
				return;
			}
			BattleLogicManager logicManager = Singleton<BattleLogicManager>.Instance;
			for (int i = 0; i < commands.Count; i++)
			{
				Dictionary<string, object> data = commands[i] as Dictionary<string, object>;
				if (data == null || !data.ContainsKey("actorId") || !data.ContainsKey("method"))
				{
					continue;
				}
				BattleCommand command = logicManager.ConvertToBattleCommand(data);
				if (command.method == "Ultimateburst")
				{
					this.ShowUltimateburstEffect(command.param);
				}
				else
				{
					this.receivedCommands.Add(command);
				}
			}
		}

		#endregion

		#region Public (skills)

		/// <summary>
		/// Starts the passive skills of the local (and NPC) players' characters, and with
		/// _withEnemies those of the enemies on the master client. Each actor's passives start
		/// once.
		/// </summary>
		public void CreatePassiveSkills(bool _withEnemies)
		{
			if (this.model == null)
			{
				return;
			}

			for (int i = 0; i < this.model.PlayerCount; i++)
			{
				ConnectBattlePlayer player = this.model.Players[i];
				if (player == null || !(player.IsLocal || player.IsNpc))
				{
					continue;
				}
				for (int j = 0; j < player.ActorCount; j++)
				{
					this.CreatePassiveSkills(player.Actors[j]);
				}
			}

			if (_withEnemies && this.IsMasterClient())
			{
				List<Actor> enemies = new List<Actor>(this.model.partyManager.enemyParty);
				for (int i = 0; i < enemies.Count; i++)
				{
					this.CreatePassiveSkills(enemies[i]);
				}
			}
		}

		/// <summary>
		/// Starts a skill of a character this client computes (a null skill means its action
		/// skill). Enemy skills start only on the master client. The other clients replay it from
		/// the CreateSkillNotification command.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifySkillCreate(string _ownerActorId, Skill _skill)
		{
			if (this.model == null || this.isResult)
			{
				return;
			}
			// Before the fight and during an ultimate burst only passives are accepted.
			bool isPassive = _skill != null && _skill.skillType == SkillConst.Type.TYPE_PASSIVE;
			if (!isPassive && (!this.isBattleRunning || this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE))
			{
				return;
			}

			Actor ownerActor = this.model.FindActor(_ownerActorId);
			if (ownerActor == null)
			{
				return;
			}
			CharacterBaseController ownerController = ownerActor.controller as CharacterBaseController;
			if (ownerController == null || ownerController.model == null)
			{
				return;
			}
			bool isPlayerSide = CharacterConst.IsPartyTypePlayer(ownerController.model.partyType);
			if (!isPlayerSide && !this.IsMasterClient())
			{
				return;
			}
			// No skill starts once the other side is down: the enemies for a player's character,
			// every player's characters for an enemy.
			if (isPlayerSide ? this.model.IsDefeatParty(CharacterConst.PartyType.ENEMY) : !this.IsAnyPlayerActorEnable())
			{
				return;
			}

			if (_skill == null)
			{
				_skill = ownerController.model.info.GetActionSkill();
			}
			if (_skill == null || _skill.param == null)
			{
				return;
			}
			if (_skill.skillType == SkillConst.Type.TYPE_ACTION && (!ownerController.model.IsActionSkillEnable || !ownerController.model.IsActionSkillPointFull()))
			{
				return;
			}

			this.model.CreateSkill(ownerActor, _skill);

			List<BattleCommand> commands = new List<BattleCommand>();
			// The other clients create the same skill, without computing its results.
			commands.Add(new BattleCommand(_ownerActorId, "CreateSkillNotification", new List<object>() { GameManager.GetPlayer().playerId, _skill.skillId }));

			if (_skill.skillType == SkillConst.Type.TYPE_ACTION)
			{
				SoundPlayer.Instance.PlayCharacterVoice(ownerController.model.info.characterId, CharacterConst.VoiceType.ACTION_SKILL, false, ownerController.view.gameObject);
				commands.Add(new BattleCommand(_ownerActorId, "SetAnimation", new List<object>() { CharacterConst.CharacterState.SKILL }));
				ownerController.model.ResetSkillPoint();

				bool isLocalParty = this.model.partyManager.playerParty.Contains(ownerActor);
				if (isLocalParty && QuestBattleSetting.GetCameraType() == BattleConst.CameraType.ACTIVE2)
				{
					this.skillCutInEffect = this.StartCoroutine(this.SkillCutInEffect(_ownerActorId));
				}
				else
				{
					if (!ownerController.model.IsBoss())
					{
						ownerController.view.ShowSerifText(1, _skill.skillName);
					}
					else
					{
						this.cameraController.SetBossActionSkillEvent(ownerController.view);
					}
					commands.Add(new BattleCommand(_ownerActorId, "ShowEffectRoot", new List<object>() { "Additional/Effects/Battle/Common/Prefab/skill_start_effect" }));
					if (isLocalParty)
					{
						this.model.SkillEffect(ownerActor);
					}
					this.StartCoroutine(this.SkillStartEffectEnd(_ownerActorId));
				}

				this.model.skillUsers.Add(_ownerActorId);
				if (isLocalParty)
				{
					this.model.AddUltimatePoint(CalculateBattle.UltimateburstSkillCharge());
				}
				this.model.AddBattleValuesActionSkill(_ownerActorId, 1);
			}

			if (_skill.skillType == SkillConst.Type.TYPE_AUTO)
			{
				CharacterConst.CharacterState state = CharacterConst.CharacterState.SKILL;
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
				if (isPlayerSide && !ownerController.model.IsBoss())
				{
					ownerController.view.ShowSerifText(1, _skill.skillName);
				}
				this.model.AddBattleValuesAutoSkill(_ownerActorId, 1);
				if (this.model.partyManager.playerParty.Contains(ownerActor))
				{
					this.cameraController.SetAttackEvent(ownerController.view, false);
				}
			}

			if (_skill.skillType == SkillConst.Type.TYPE_PASSIVE)
			{
				commands.Add(new BattleCommand(_ownerActorId, "ShowEffectRoot", new List<object>() { "Additional/Effects/Battle/AutoSkill/Prefab/EF_Battle_1045" }));
				this.model.AddBattleValuesAutoSkill(_ownerActorId, 1);
			}

			Singleton<BattleLogicManager>.Instance.AddRange(commands);
		}

		/// <summary>
		/// The CreateSkillNotification command of another player: the skill is created on this
		/// client for its look, with its results coming from that player.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifySkillCreateCommand(int _playerId, string _actorId, int _skillId)
		{
			if (this.model == null || this.isResult)
			{
				return;
			}
			if (_playerId == GameManager.GetPlayer().playerId)
			{
				return;
			}
			this.model.CreateSkillWithId(_actorId, _skillId);
		}

		/// <summary>
		/// A skill was interrupted: its start effect, cut-in and logic end.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifySkillCancel(string _ownerActorId)
		{
			if (this.model == null)
			{
				return;
			}
			if (this.model.skillUsers.Contains(_ownerActorId))
			{
				this.model.skillUsers.Remove(_ownerActorId);
			}
			if (this.model.skillUsers.Count <= 0)
			{
				this.model.ResumeSkillEffect();
			}

			if (this.uiView.cutInActorId == _ownerActorId && this.uiView.depth != 0f)
			{
				this.uiView.CancelCutinImage();
				if (this.skillCutInEffect != null)
				{
					this.StopCoroutine(this.skillCutInEffect);
					this.skillCutInEffect = null;
				}
				this.cameraController.CancelActionSkillAttackEvent();
				this.cameraController.view.MainCameraUpdate();
			}

			Actor ownerActor = this.FindAnyActor(_ownerActorId);
			if (ownerActor == null)
			{
				return;
			}
			BattleSkillAI skillLogic = ownerActor.CurrentLogic as BattleSkillAI;
			if (skillLogic != null)
			{
				skillLogic.Cancel();
			}
			CharacterBaseController ownerController = ownerActor.controller as CharacterBaseController;
			if (ownerController != null && ownerController.view != null)
			{
				ownerController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
			}
		}

		/// <summary>
		/// An attack reached its hit frame. The damage is computed by the client that owns the
		/// attacker: the local (or NPC) characters here, the enemies on the master client.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifyAttackHitCheck(AttackInformation _attackInfo)
		{
			if (this.model == null || _attackInfo == null || this.isResult)
			{
				return;
			}
			Actor atkActor = this.model.FindActor(_attackInfo.actorId);
			if (atkActor == null)
			{
				return;
			}
			CharacterBaseController atkController = atkActor.controller as CharacterBaseController;
			if (atkController == null || atkController.model == null)
			{
				return;
			}
			if (!CharacterConst.IsPartyTypePlayer(atkController.model.partyType) && !this.IsMasterClient())
			{
				return;
			}
			if (_attackInfo.targets == null)
			{
				return;
			}
			for (int i = 0; i < _attackInfo.targets.Count; i++)
			{
				Actor target = this.FindAnyActor(_attackInfo.targets[i]);
				if (target == null)
				{
					continue;
				}
				Singleton<BattleLogicManager>.Instance.AddRange(CalculateCharacterBase.Damage(this.model, target, _attackInfo, true, BattleConst.Bonus.NORMAL));
			}
		}

		/// <summary>
		/// A character fell: the burst combos of the local party are recounted and a local
		/// character says its line.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifyDefeatCharacter(string _atkActorId, string _defActorId)
		{
			if (this.model == null)
			{
				return;
			}
			Actor defActor = this.FindAnyActor(_defActorId);
			if (defActor == null)
			{
				return;
			}
			CharacterBaseModel defModel = defActor.model as CharacterBaseModel;
			if (defModel == null)
			{
				return;
			}
			if (defModel.partyType == CharacterConst.PartyType.ENEMY)
			{
				this.model.defeatEnemies++;
			}
			else if (this.model.partyManager.playerParty.Contains(defActor))
			{
				this.uiView.GlobalNotifyUpdateBurstCombo(_defActorId);
				this.model.GlobalNotifyShowCharacterSerif(18, false, _defActorId);
			}
			// The battle values record only defeats between characters of this client's model.
			if (this.model.FindActor(_atkActorId) != null && this.model.FindActor(_defActorId) != null)
			{
				this.model.AddBattleValuesDefeat(_atkActorId, _defActorId);
			}
		}

		#endregion

		#region Public (ultimate burst)

		/// <summary>
		/// The ultimate burst of a local character (button or auto play), with the local gauge.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifyUltimateBurst(int _ultimateId, int _mainCharaId, string _mainActorId)
		{
			if (this.model == null || this.isResult || !this.isBattleRunning || this.ultimateburstController == null)
			{
				return;
			}
			if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
			{
				return;
			}
			Actor actor = this.model.FindActor(_mainActorId);
			if (actor == null || !this.model.partyManager.playerParty.Contains(actor))
			{
				return;
			}
			CharacterBaseModel mainModel = actor.model as CharacterBaseModel;
			if (mainModel == null || !mainModel.IsEnableSkill())
			{
				return;
			}
			if (this.model.ultimatePoint < this.model.MaxUltimatePoint || this.model.GetActiveCount(CharacterConst.PartyType.ENEMY) <= 0)
			{
				return;
			}

			// Running skills give way to the burst.
			for (int i = this.model.skillUsers.Count - 1; i >= 0; --i)
			{
				this.GlobalNotifySkillCancel(this.model.skillUsers[i]);
			}
			if (this.skillCutInEffect != null)
			{
				this.StopCoroutine(this.skillCutInEffect);
				this.skillCutInEffect = null;
			}

			this.model.AddBattleValuesBurst(_mainActorId, 1);
			this.model.ResetUltimetePoint();
			this.uiView.GlobalNotifyChangeUltimateButtonMode(true);

			// The local party cannot be hurt while the burst plays; the end removes it again.
			List<Actor> users = this.model.partyManager.playerParty;
			for (int i = 0; i < users.Count; i++)
			{
				if (users[i] == null || !users[i].controller.IsEnable())
				{
					continue;
				}
				Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(users[i].ActorId, "AddAilment", new List<object>() { SkillConst.StatusAliment.INVINCIBLE, 99, 0, BattleConst.AttackType.PHYSICAL, BattleConst.Element.NONE, BattleConst.EffectParamsType.TEMPORARY }));
			}

			this.ultimateburstController.SetUltimateburstId(_ultimateId, _mainCharaId, _mainActorId);
			this.SetNextPhase(BattleConst.QuestBattlePhase.ULTIMATE_BURST);
		}

		/// <summary>
		/// The burst staging ended: the invincibility goes and the battle returns to _phase.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifyUltimateburstEnd(BattleConst.QuestBattlePhase _phase)
		{
			if (this.model == null)
			{
				return;
			}
			List<Actor> users = this.model.partyManager.playerParty;
			for (int i = 0; i < users.Count; i++)
			{
				if (users[i] == null || !users[i].controller.IsEnable())
				{
					continue;
				}
				Singleton<BattleLogicManager>.Instance.AddCommand(new BattleCommand(users[i].ActorId, "RemoveAilment", new List<object>() { SkillConst.StatusAliment.INVINCIBLE }));
			}
			this.SetNextPhase(_phase);
		}

		/// <summary>
		/// The local burst's effect appeared: online it is sent with 5011 so the other players see
		/// it at the same place.
		/// </summary>
		[GlobalNotification]
		public void GlobalNotifyUltimateburstExecute(string _path, Vector3 _position, Quaternion _rotation)
		{
			if (this.model == null || this.model.IsOffline || this.ultimateburstController == null)
			{
				return;
			}
			if (this.model.currentPhase != BattleConst.QuestBattlePhase.ULTIMATE_BURST)
			{
				return;
			}
			List<Dictionary<string, object>> commands = new List<Dictionary<string, object>>();
			commands.Add(new Dictionary<string, object>()
			{
				{ "actorId", this.ultimateburstController.mainActorId ?? string.Empty },
				{ "method", "Ultimateburst" },
				{ "param", new object[] { _path, _position.x, _position.y, _position.z, _rotation.x, _rotation.y, _rotation.z, _rotation.w } },
			});
			Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(PACKET_ULTIMATE, new Dictionary<string, object>()
			{
				{ "room_id", this.roomId },
				{ "commands", commands },
			}, 30));
		}

		/// <summary>
		/// Auto play with a full gauge: the ultimate button turns to the burst mode.
		/// </summary>
		public void AutoUltimateMode()
		{
			this.uiView.GlobalNotifyChangeUltimateButtonMode(false);
		}

		/// <summary>
		/// Fires the ultimate burst of a player under auto play: a random usable character of the
		/// local player bursts through the normal staging, an NPC player's burst runs directly.
		/// </summary>
		public void AutoUltimateBurst(ConnectBattlePlayer _player)
		{
			if (this.model == null || _player == null || this.isResult || !this.isBattleRunning)
			{
				return;
			}
			if (this.model.currentPhase != BattleConst.QuestBattlePhase.BATTLE_WAVE)
			{
				return;
			}

			List<Actor> canUses = new List<Actor>();
			for (int i = 0; i < _player.ActorCount; i++)
			{
				Actor actor = _player.Actors[i];
				if (actor == null || actor.controller == null || !actor.controller.IsEnable())
				{
					continue;
				}
				CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
				if (charaModel == null || !charaModel.IsEnableSkill())
				{
					continue;
				}
				canUses.Add(actor);
			}
			if (canUses.Count <= 0)
			{
				return;
			}

			Actor user = canUses[BattleRandom.Next(0, canUses.Count)];
			CharacterBaseModel userModel = user.model as CharacterBaseModel;
			if (_player.IsLocal)
			{
				this.GlobalNotifyUltimateBurst(userModel.info.ultimeteSkillId, userModel.info.characterId, userModel.actorId);
			}
			else if (_player.IsNpc)
			{
				this.ExecuteNpcUltimateburst(_player, user, canUses);
			}
		}

		#endregion

		#region Public (UI)

		/// <summary>
		/// Opens the options view (back key).
		/// </summary>
		public void ShowOptionsPopup()
		{
			this.uiView.OnPauseButton();
		}

		/// <summary>
		/// Closes the options view.
		/// </summary>
		public void HideOptionView()
		{
			this.uiView.HideConnectBattleOption();
		}

		/// <summary>
		/// Asks to leave the battle for the guild; _cancelCallback runs when the player stays.
		/// </summary>
		public void RequestEnrollGuild(Action _cancelCallback)
		{
			this.uiView.ShowConnectBattleRetirePopup(true, _cancelCallback);
		}

		/// <summary>
		/// Keeps the room of the result for its detail request.
		/// </summary>
		public void SetResultSaverInformation(int _serverId, int _roomId, string _createdAt)
		{
			this.uiView.SetResultViewServerInformation(_serverId, _roomId, _createdAt);
		}

		/// <summary>
		/// Ends the battle and shows the result with the rewards.
		/// </summary>
		public void ShowResultView(BattleConst.Judge _judge, Dictionary<string, object> _rewards)
		{
			this.isResult = true;
			this.EndTimer();
			if (this.skillCutInEffect != null)
			{
				this.StopCoroutine(this.skillCutInEffect);
				this.skillCutInEffect = null;
			}
			if (this.uiView.depth != 0f)
			{
				this.uiView.CancelCutinImage();
			}
			this.uiView.SetupResultView(_judge, _rewards);
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// Releases what Initialize registered. The model is disposed by the scene.
		/// </summary>
		public void Dispose()
		{
			this.StopAllCoroutines();
			Time.timeScale = 1f;

			if (this.model != null)
			{
				this.model.Resume(Actor.PauseLevel.SKILL);
			}

			Singleton<EffectManager>.Instance.Dispose();
			Singleton<BattleLogicManager>.Instance.Dispose();

			Scheduler scheduler = Singleton<Scheduler>.Instance;
			if (this.cameraController != null)
			{
				scheduler.RemoveScheduler(this.cameraController);
			}
			scheduler.RemoveUpdate();

			NotificationCenter notificationCenter = Singleton<NotificationCenter>.Instance;
			notificationCenter.RemoveAllObserver(this);
			if (this.model != null)
			{
				notificationCenter.RemoveAllObserver(this.model);
			}
			if (this.uiView != null)
			{
				notificationCenter.RemoveAllObserver(this.uiView);
				this.uiView.Dispose();
			}
			if (this.cameraController != null)
			{
				notificationCenter.RemoveAllObserver(this.cameraController);
				this.cameraController.Dispose();
			}
			if (this.ultimateburstController != null)
			{
				this.ultimateburstController.Dispose();
			}

			this.receivedCommands.Clear();
			this.npcUltimateLogics.Clear();
			this.npcUltimateSkills.Clear();
			this.passiveSkillActors.Clear();

			this.model = null;
			this.uiView = null;
			this.cameraController = null;
			this.ultimateburstController = null;
			this.battleEffect = null;
			this.main = null;
		}

		#endregion

		#region Private

		/// <summary>
		/// The master client (always true offline) runs the enemies.
		/// </summary>
		private bool IsMasterClient()
		{
			if (this.model.IsOffline)
			{
				return true;
			}
			return this.model.MasterClient != null && this.model.MasterClient.PlayerId == GameManager.GetPlayer().playerId;
		}

		/// <summary>
		/// True while some player in the battle has a character standing.
		/// </summary>
		private bool IsAnyPlayerActorEnable()
		{
			for (int i = 0; i < this.model.PlayerCount; i++)
			{
				ConnectBattlePlayer player = this.model.Players[i];
				if (player == null || !player.OnBattle)
				{
					continue;
				}
				for (int j = 0; j < player.ActorCount; j++)
				{
					Actor actor = player.Actors[j];
					if (actor != null && actor.controller != null && actor.controller.IsEnable())
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// An actor of this client's model or of any player.
		/// </summary>
		private Actor FindAnyActor(string _actorId)
		{
			Actor actor = this.model.FindActor(_actorId);
			if (actor == null)
			{
				actor = this.model.FindPlayerActor(_actorId);
			}
			return actor;
		}

		/// <summary>
		/// True for the characters every client knows by the same id: the players' characters and
		/// the enemies. Skill objects and arrows have ids of this client only.
		/// </summary>
		private bool IsSharedActor(string _actorId)
		{
			if (string.IsNullOrEmpty(_actorId))
			{
				return false;
			}
			List<Actor> enemies = this.model.partyManager.enemyParty;
			for (int i = 0; i < enemies.Count; i++)
			{
				if (enemies[i] != null && enemies[i].ActorId == _actorId)
				{
					return true;
				}
			}
			return this.model.FindPlayerActor(_actorId) != null;
		}

		/// <summary>
		/// Changes the battle phase; the ultimate burst phase starts the staging, which later
		/// reports the phase to return to.
		/// </summary>
		private void SetNextPhase(BattleConst.QuestBattlePhase _phase)
		{
			if (this.model.currentPhase == _phase)
			{
				return;
			}
			BattleConst.QuestBattlePhase prevPhase = this.model.currentPhase;
			this.model.nextPhase = _phase;
			// Set before the staging starts, since a staging that cannot play ends at once and
			// already reports the phase to return to.
			this.model.currentPhase = _phase;
			if (_phase == BattleConst.QuestBattlePhase.ULTIMATE_BURST)
			{
				this.ultimateburstController.preGamePhase = prevPhase;
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_START);
				this.ultimateburstController.SetNextPhase(UltimateburstController.Phase.ULTIMATEBURST_START);
			}
		}

		/// <summary>
		/// Counts the interval down, then (in battle) the battle time, and shows both. The model
		/// keeps the remaining whole seconds.
		/// </summary>
		private void UpdateTimer(bool _isInterval)
		{
			if (!this.isTimerRunning)
			{
				return;
			}
			float deltaTime = Time.unscaledDeltaTime;
			if (this.intervalRemain > 0f)
			{
				this.intervalRemain = Mathf.Max(this.intervalRemain - deltaTime, 0f);
				this.model.IntervalTime = Mathf.CeilToInt(this.intervalRemain);
			}
			else if (!_isInterval && this.battleRemain > 0f)
			{
				this.battleRemain = Mathf.Max(this.battleRemain - deltaTime, 0f);
				this.model.BattleTime = Mathf.CeilToInt(this.battleRemain);
			}
			this.uiView.TimeUpdate(this.model.IntervalTime, this.model.BattleTime);
		}

		/// <summary>
		/// Runs the commands received from the other players on their actors.
		/// </summary>
		private void ExecuteReceivedCommands()
		{
			if (this.receivedCommands.Count <= 0)
			{
				return;
			}
			List<BattleCommand> commands = new List<BattleCommand>(this.receivedCommands);
			this.receivedCommands.Clear();
			for (int i = 0; i < commands.Count; i++)
			{
				Actor actor = this.FindAnyActor(commands[i].actorId);
				if (actor != null && actor.controller != null)
				{
					actor.controller.ExecuteCommand(commands[i].method, commands[i].param);
				}
			}
		}

		/// <summary>
		/// The master client thinks for the enemies; the others only play out the enemy skills
		/// already running.
		/// </summary>
		private void RunEnemies()
		{
			BattleLogicManager logicManager = Singleton<BattleLogicManager>.Instance;
			bool isMaster = this.IsMasterClient();
			List<Actor> enemies = new List<Actor>(this.model.partyManager.enemyParty);
			for (int i = 0; i < enemies.Count; i++)
			{
				Actor actor = enemies[i];
				if (actor == null)
				{
					continue;
				}
				if (isMaster)
				{
					ActorAI ai = actor.CurrentLogic;
					if (ai != null)
					{
						logicManager.AddRange(ai.RunBattleWaveMain());
					}
				}
				else if (actor.skillLogic != null)
				{
					logicManager.AddRange(actor.skillLogic.RunBattleWaveMain());
				}
			}
		}

		/// <summary>
		/// Runs the skill objects (projectiles and the like).
		/// </summary>
		private void RunSkillActors()
		{
			BattleLogicManager logicManager = Singleton<BattleLogicManager>.Instance;
			List<Actor> skillActors = new List<Actor>(this.model.partyManager.skillActors);
			for (int i = 0; i < skillActors.Count; i++)
			{
				Actor actor = skillActors[i];
				ActorAI ai = (actor != null) ? actor.CurrentLogic : null;
				if (ai != null)
				{
					logicManager.AddRange(ai.RunBattleWaveMain());
				}
			}
		}

		/// <summary>
		/// Runs the NPC bursts until each completes.
		/// </summary>
		private void RunNpcUltimateburst()
		{
			BattleLogicManager logicManager = Singleton<BattleLogicManager>.Instance;
			for (int i = this.npcUltimateLogics.Count - 1; i >= 0; i--)
			{
				BattleSkillAI logic = this.npcUltimateLogics[i];
				logicManager.AddRange(logic.RunBattleWaveMain());
				if (logic.IsComplete())
				{
					this.npcUltimateLogics.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Online, sends the new commands of the characters every client knows with 5012 (with
		/// the local skill points and ultimate point); then runs all new commands here.
		/// </summary>
		private void FlushCommands()
		{
			BattleLogicManager logicManager = Singleton<BattleLogicManager>.Instance;
			if (!this.model.IsOffline)
			{
				Dictionary<string, object> packet = logicManager.ConvertToPacket(this.roomId);
				List<Dictionary<string, object>> commands = (packet != null) ? packet["commands"] as List<Dictionary<string, object>> : null;
				if (commands != null)
				{
					List<Dictionary<string, object>> sharedCommands = commands.FindAll((Dictionary<string, object> _command) => this.IsSharedActor(_command["actorId"] as string));
					if (sharedCommands.Count > 0)
					{
						Network.Instance.ConnectBattleServer.Send2(PacketMessage.Create(PACKET_BRIDGE, new Dictionary<string, object>()
						{
							{ "room_id", this.roomId },
							{ "commands", sharedCommands },
							{ "skill_points", new Dictionary<string, int>(this.model.GetSkillPoints()) },
							{ "ultimate_point", this.model.ultimatePoint },
						}, 30));
					}
				}
			}
			logicManager.ExecuteCommand(this.model);
			this.model.RemoveActorUpdate();
		}

		/// <summary>
		/// WIN when the boss (or every enemy, with no boss) is defeated; offline also FAILED and
		/// TIMEOUT. Reported once.
		/// </summary>
		private BattleConst.Judge Judge()
		{
			if (this.isJudged)
			{
				return BattleConst.Judge.NONE;
			}
			BattleConst.Judge judge = BattleConst.Judge.NONE;
			if (!this.model.Paused && this.model.partyManager.enemyParty.Count > 0)
			{
				Actor boss = this.model.GetBossActor();
				bool isWin = (boss != null) ? (boss.controller != null && !boss.controller.IsEnable()) : this.model.GetActiveCount(CharacterConst.PartyType.ENEMY) <= 0;
				if (isWin)
				{
					judge = BattleConst.Judge.WIN;
				}
			}
			if (judge == BattleConst.Judge.NONE && this.model.IsOffline)
			{
				if (this.model.partyManager.playerParty.Count > 0 && this.model.GetActiveCount(CharacterConst.PartyType.PLAYER) <= 0)
				{
					judge = BattleConst.Judge.FAILED;
				}
				else if (this.isTimerRunning && this.intervalRemain <= 0f && this.battleRemain <= 0f)
				{
					judge = BattleConst.Judge.TIMEOUT;
				}
			}
			if (judge != BattleConst.Judge.NONE)
			{
				this.isJudged = true;
			}
			return judge;
		}

		/// <summary>
		/// Starts the passive skills of one character, once.
		/// </summary>
		private void CreatePassiveSkills(Actor _actor)
		{
			if (_actor == null || this.passiveSkillActors.Contains(_actor.ActorId))
			{
				return;
			}
			CharacterBaseController controller = _actor.controller as CharacterBaseController;
			if (controller == null || controller.model == null)
			{
				return;
			}
			this.passiveSkillActors.Add(_actor.ActorId);
			List<Skill> skills = controller.model.info.GetsPassiveSkill();
			if (skills == null)
			{
				return;
			}
			for (int i = 0; i < skills.Count; i++)
			{
				if (skills[i] != null)
				{
					this.GlobalNotifySkillCreate(controller.model.actorId, skills[i]);
				}
			}
		}

		/// <summary>
		/// An NPC player's burst: the ultimate skill of _user runs at once, stronger by a tenth
		/// for each of the NPC's usable characters sharing it, and the NPC's gauge empties.
		/// </summary>
		private void ExecuteNpcUltimateburst(ConnectBattlePlayer _player, Actor _user, List<Actor> _canUses)
		{
			if (_player.UltimatePoint < this.model.MaxUltimatePoint || this.model.GetActiveCount(CharacterConst.PartyType.ENEMY) <= 0)
			{
				return;
			}
			CharacterBaseModel userModel = _user.model as CharacterBaseModel;
			int ultimateId = userModel.info.ultimeteSkillId;
			Skill skill = null;
			if (!this.npcUltimateSkills.TryGetValue(ultimateId, out skill) || skill == null || skill.param == null)
			{
				return;
			}
			int sameUltimateCount = 0;
			for (int i = 0; i < _canUses.Count; i++)
			{
				CharacterBaseModel charaModel = _canUses[i].model as CharacterBaseModel;
				if (charaModel.info.ultimeteSkillId == ultimateId)
				{
					sameUltimateCount++;
				}
			}
			BattleSkillAI logic = new BattleSkillAI(this.model, _user, skill, true);
			logic.SetUltimateCombo((sameUltimateCount > 1) ? 1.0f + ((float)sameUltimateCount / 10.0f) : 1.0f);
			this.npcUltimateLogics.Add(logic);
			_player.ResetNpcUltimatePoint();
			SoundPlayer.Instance.PlayCharacterVoice(userModel.info.characterId, CharacterConst.VoiceType.BURST, false);
		}

		/// <summary>
		/// Shows another player's burst effect (command "Ultimateburst": path, position x/y/z,
		/// rotation x/y/z/w).
		/// </summary>
		private void ShowUltimateburstEffect(List<object> _param)
		{
			if (_param == null || _param.Count < 8)
			{
				return;
			}
			GameObject effect = Singleton<EffectManager>.Instance.Get(_param[0].ToString());
			if (effect == null)
			{
				return;
			}
			effect.transform.position = new Vector3(_param[1].ToFloat(), _param[2].ToFloat(), _param[3].ToFloat());
			effect.transform.rotation = new Quaternion(_param[4].ToFloat(), _param[5].ToFloat(), _param[6].ToFloat(), _param[7].ToFloat());
			effect.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
			effect.SetActive(true);
		}

		/// <summary>
		/// Ends a skill's start effect after 0.8 seconds; the dimmed field comes back when no
		/// skill is starting any more.
		/// </summary>
		private IEnumerator SkillStartEffectEnd(string _ownerActorId)
		{
			yield return new WaitForSeconds(0.8f);
			if (this.model == null)
			{
				yield break;
			}
			if (this.model.skillUsers.Contains(_ownerActorId))
			{
				this.model.skillUsers.Remove(_ownerActorId);
			}
			if (this.model.skillUsers.Count <= 0)
			{
				this.model.ResumeSkillEffect();
			}
		}

		/// <summary>
		/// The cut-in of a local action skill: the main camera draws only the caster for 0.8
		/// seconds over the cut-in image, then the camera settings come back.
		/// </summary>
		private IEnumerator SkillCutInEffect(string _ownerActorId)
		{
			Actor ownerActor = this.model.FindActor(_ownerActorId);
			CharacterBaseController ownerController = ownerActor.controller as CharacterBaseController;

			// Other starting skills are cut short so only the caster is drawn.
			for (int i = this.model.skillUsers.Count - 1; i >= 0; --i)
			{
				if (_ownerActorId == this.model.skillUsers[i])
				{
					continue;
				}
				Actor otherActor = this.model.FindActor(this.model.skillUsers[i]);
				if (otherActor != null)
				{
					CharacterBaseController otherController = otherActor.controller as CharacterBaseController;
					otherController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
				}
				this.model.skillUsers.Remove(this.model.skillUsers[i]);
			}

			this.cameraController.SetActionSkillEvent(ownerController.view);

			Camera mainCamera = this.cameraController.mainCamera;
			// Settings saved by an earlier cut-in are restored first.
			if (this.uiView.depth != 0f)
			{
				mainCamera.cullingMask = this.uiView.cullingMask;
				mainCamera.clearFlags = this.uiView.clearFlags;
				mainCamera.depth = this.uiView.depth;
				this.uiView.depth = 0f;
				this.uiView.cutinCamera.SetActive(false);
			}
			if (mainCamera.cullingMask != (1 << LayerMask.NameToLayer("CI")))
			{
				this.uiView.cullingMask = mainCamera.cullingMask;
				this.uiView.depth = mainCamera.depth;
				this.uiView.clearFlags = mainCamera.clearFlags;

				mainCamera.cullingMask = (1 << LayerMask.NameToLayer("CI"));
				mainCamera.depth = 15;
				mainCamera.clearFlags = CameraClearFlags.Depth;
			}

			this.uiView.ShowCutinImage(_ownerActorId, ownerController.model.info.characterId, ownerController.model.info.DisplayLevel);
			ownerController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("CI"));
			ownerController.view.LifeCanvas.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
			ownerController.view.SetAilmentEffectLayer(LayerMask.NameToLayer("FieldObject"));

			Quaternion initRot = ownerController.view.transform.localRotation;
			Vector3 lookPos = ownerController.view.transform.position;
			lookPos.x += 1.0f;
			lookPos.z -= 1.0f;
			ownerController.view.NotifyLookAt(lookPos);

			yield return new WaitForSeconds(0.8f);

			ownerController.view.transform.localRotation = initRot;

			if (this.model.skillUsers.Contains(_ownerActorId))
			{
				this.model.skillUsers.Remove(_ownerActorId);
			}
			if (this.model.skillUsers.Count <= 0)
			{
				this.model.ResumeSkillEffect();
			}

			// Only the latest cut-in gives the camera back.
			if (this.uiView.cutInActorId == _ownerActorId)
			{
				mainCamera.cullingMask = this.uiView.cullingMask;
				mainCamera.clearFlags = this.uiView.clearFlags;
				mainCamera.depth = this.uiView.depth;
				this.uiView.depth = 0f;

				if (!ownerController.model.IsBoss())
				{
					Skill skill = ownerController.model.info.GetActionSkill();
					if (skill != null)
					{
						ownerController.view.ShowSerifText(1, skill.skillName);
					}
				}

				Camera cutinCamera = this.uiView.cutinCamera.GetComponent<Camera>();
				cutinCamera.clearFlags = CameraClearFlags.Depth;
				this.uiView.cutinCamera.SetActive(false);
				this.uiView.damageArea.gameObject.SetActive(true);
				this.uiView.camraTouchArea.gameObject.SetActive(true);

				this.cameraController.EndActionSkillEvent();
			}
			ownerController.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
			this.skillCutInEffect = null;
		}

		#endregion
	}
}
