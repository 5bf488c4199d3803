/*
 * Drives the quest battle scene end to end through the Game harness, checking both what the client
 * shows and what its in-process server records for the player. Most tests either start quest
 * 1001001 through StartFirstQuest or open the map with quests 1001001 to 1001003 cleared so that
 * 1001004 can start. They then advance frames with Await, RunFor or RunUntil and read BattleModel
 * phases, wave state and server values such as stamina, mana and stars. Tests that press debug
 * buttons set UnityEngine.StandIn.Engine.DebugBuild before the battle starts.
 */
using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Quest battles: start, fight, results, retire, debug buttons, following the helper, the debug battle.</summary>
	public class QuestBattleTests
	{
		/// <summary>Logs in and starts the first quest's battle; with _fight, auto play off and its first wave's fight begun.</summary>
		private static BattleModel StartFirstQuest(Game _game, bool _fight = false)
		{
			_game.OpenQuestMap();
			_game.StartQuestBattle(1001001);
			// The model is read only once StartQuestBattle has returned, so it is the live model
			// of this battle; callers keep the reference and poll its phases.
			BattleModel model = BattleController.Instance.model;
			if (_fight)
			{
				// The auto button is pressed only while autoPlay is set, so a battle that starts
				// with auto off keeps it off.
				if (model.autoPlay)
				{
					_game.Typed("BattleUIView.OnAutoButton");
				}
				// Callers passing true go on to press characters or drag the camera, so they start
				// from the first wave's main phase rather than its opening.
				_game.Await(() => model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN, "the first wave's fight");
			}
			return model;
		}

		[Fact]
		public void AnAutoBattleWinsTheQuestAndItsResultGoesBackToTheMap()
		{
			using (Game game = new Game())
			{
				BattleModel model = StartFirstQuest(game);
				// The player starts with 20 stamina and quest 1001001 costs 5, so 15 is left once
				// the battle starts.
				Assert.Equal(15, game.ServerPlayer().Stamina);
				// Pausing and then tapping RetryButton resumes the battle before auto play is
				// turned on.
				game.Typed("BattleUIView.OnPauseButton");
				game.Tap("RetryButton");
				game.TurnOnAuto();
				BattleResultUIView result = game.WaitForResult();
				Assert.True(result.transform.Find("Win").gameObject.activeSelf);

				GameServer.Player server = game.ServerPlayer();
				Assert.InRange(server.QuestStar(1001001), 1, 3);
				// The rewards are traced from the starting values: 3000 mana plus the quest's 100,
				// 30 player exp, 5 held of item 11001 plus one, and 50 exp for character 101.
				Assert.Equal(3000 + 100, server.Mana);
				Assert.Equal(30, server.Exp);
				Assert.Equal(5 + 1, server.ItemAmount(11001));
				Assert.Equal(50, server.Characters[101].Exp);
				// The client's mana must already match the server's when the result shows.
				Assert.Equal(server.Mana, GameManager.GetPlayer().mana);
				Assert.Contains(1, GameServer.Missions.ClearedIds(game.Servers.World, server));

				// The back key does not leave the result nor resume or pause its battle; its Next does.
				BattleConst.QuestBattlePhase phase = model.currentPhase;
				// The phase was captured just before, so an unchanged phase after a second shows
				// the key neither paused nor resumed the finished battle.
				game.Typed("key escape");
				game.Player.RunFor(1f);
				Assert.Equal(SceneManager.SceneId.QUEST_BATTLE, game.Scene);
				Assert.Equal(phase, model.currentPhase);
				game.Typed("BattleUIView.OnNextButton");
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				// The map's star counter shows the stars earned on 1001001 against 9.
				Assert.True(game.ScreenShows(server.QuestStar(1001001) + "/9"));
			}
		}

		[Fact]
		public void ALostBattleGivesBackTheStaminaBeyondTheFailedCost()
		{
			using (Game game = new Game())
			{
				// Clearing the first three quests opens 1001004, which costs 10 of the 20 stamina
				// to start.
				game.OpenQuestMap(p => p.Clear(1001001, 1001002, 1001003));
				game.StartQuestBattle(1001004);
				Assert.Equal(20 - 10, game.ServerPlayer().Stamina);
				// The stamina clock at the start is kept to compare against after the loss.
				System.DateTime counting = game.ServerPlayer().StaminaChangedAt;
				// The quest's data: a 60 s wave and the big monster's boss camera.
				Assert.InRange(BattleController.Instance.model.waveTimer, 1f, 60f);
				Assert.Equal(1, Singleton<Quest>.Instance.cameraId);
				game.TurnOnAuto();
				BattleResultUIView result = game.WaitForResult();
				Assert.True(result.transform.Find("Failed").gameObject.activeSelf);
				// The defeated party's icons are greyed.
				Assert.True(game.Player.RunUntil(() => result.GetComponentsInChildren<ResultUnitUIView>(true).Length == 3));
				// Each of the three party icons must use a material whose name begins with
				// GrayScale.
				Assert.All(result.GetComponentsInChildren<ResultUnitUIView>(true), u => Assert.StartsWith("GrayScale", u.Icon.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().material.name));

				// A loss keeps only the failed cost of 2, so 8 of the 10 paid come back: 20 - 2 =
				// 18.
				Assert.Equal(20 - 2, game.ServerPlayer().Stamina);
				// The stamina given back keeps the time counted toward the next point since the start.
				Assert.Equal(counting, game.ServerPlayer().StaminaChangedAt, System.TimeSpan.FromMilliseconds(5));
				Assert.Equal(0, game.ServerPlayer().QuestStar(1001004));
				// A loss gives no mana, so the starting 3000 is unchanged.
				Assert.Equal(3000, game.ServerPlayer().Mana);
			}
		}

		[Fact]
		public void TheHighSpeedButtonDoublesTheClockAndTheNextBattleKeepsIt()
		{
			using (Game game = new Game())
			{
				StartFirstQuest(game);
				Assert.False(BattleController.Instance.model.HighSpeedPlay);
				game.Typed("BattleUIView.OnHighSpeedButton true");
				// The high speed button sets the engine clock, not only the model's flag.
				Assert.Equal(2f, Time.timeScale);

				game.Typed("BattleUIView.OnRetireButton");
				game.Tap("OkButton");
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				// Starting the same quest again after retiring shows that the high speed setting
				// carries over to the next battle.
				game.StartQuestBattle(1001001);
				Assert.True(BattleController.Instance.model.HighSpeedPlay);
				game.Typed("BattleUIView.OnHighSpeedButton true");
				// A second press turns high speed off and puts the clock back at 1.
				Assert.False(BattleController.Instance.model.HighSpeedPlay);
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void AChestADefeatedEnemyDropsOpensWhenTappedAndLeavesTheField()
		{
			using (Game game = new Game())
			{
				BattleModel model = StartFirstQuest(game);
				game.TurnOnAuto();
				TresureChildView chest = null;
				// The chest is assigned inside the condition and waited for until its animator is
				// in the waiting state, so the tap reaches an idle chest.
				game.Await(() => (chest = game.Player.Find<TresureChildView>()) != null && chest.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == TresureChildView.WAIT_STATE, "a chest on the field");
				// The count is taken before the tap so the drop by one can be checked after the
				// chest leaves.
				int onField = model.UseTresureCount();
				game.Tap("holybox");
				game.Await(() => !chest.gameObject.activeInHierarchy, "the opened chest to leave the field");
				Assert.Equal(onField - 1, model.UseTresureCount());
				Assert.False(game.Logged("Exception"));
			}
		}

		[Fact]
		public void ALongPressOnACharacterShowsItsSkillsDetailsUntilReleased()
		{
			using (Game game = new Game())
			{
				BattleModel model = StartFirstQuest(game, true);
				game.Typed("CharacterUIView.OnPointerDown");
				game.Player.RunFor(1f);
				// After one second of pointer down, exactly one skill details panel exists and it
				// must show text.
				SkillDetails details = Object.FindObjectsOfType<SkillDetails>().Single();
				Assert.True(details.IsOpen);
				Assert.False(string.IsNullOrEmpty(details.transform.GetComponentsInChildren<UnityEngine.UI.Text>(true).First().text));
				game.Typed("CharacterUIView.OnPointerUp");
				Assert.False(details.IsOpen);
				// A long press only shows details: no character is queued as a skill user.
				Assert.Empty(model.skillUsers);
			}
		}

		[Fact]
		public void TappingACharacterWhenTheBurstGaugeIsFullFiresItsBurstOnEveryEnemy()
		{
			using (Game game = new Game())
			{
				// The debug flag is set before the battle so that the charge button is available.
				UnityEngine.StandIn.Engine.DebugBuild = true;
				BattleModel model = StartFirstQuest(game, true);
				game.Typed("BattleUIView.OnTrinityChargeButton");
				game.Player.RunFor(0.1f);
				Assert.Equal(model.MaxUltimatePoint, model.ultimatePoint);
				// After switching the character mode, a short press and release on a character
				// fires its burst.
				game.Typed("BattleUIView.OnCharacterModeChange");
				game.Typed("CharacterUIView.OnPointerDown");
				game.Typed("CharacterUIView.OnPointerUp");
				Assert.Equal(BattleConst.QuestBattlePhase.ULTIMATE_BURST, model.currentPhase);
				// Firing the burst spends the whole gauge.
				Assert.Equal(0, model.ultimatePoint);
				game.Await(() => model.currentPhase != BattleConst.QuestBattlePhase.ULTIMATE_BURST, "the burst's end");
				// Every enemy must be defeated once the burst phase ends.
				Assert.All(model.partyManager.enemyParty, e => Assert.True(((CharacterBaseModel)e.model).IsDefeat()));
			}
		}

		[Fact]
		public void DraggingTheBattleFieldTurnsTheCameraByTheDragWithinItsLimits()
		{
			using (Game game = new Game())
			{
				StartFirstQuest(game, true);
				CameraView camera = BattleController.Instance.cameraController.view;
				// The first drag at the same point as the initial one gives a baseline angle with
				// no movement.
				game.Typed("mouse 600 300");
				game.Typed("CameraUIView.OnCustomInitDrag");
				game.Typed("mouse 600 300");
				game.Typed("CameraUIView.OnCustomDrag");
				game.Player.RunFor(0.1f);
				Vector2 before = camera.Angle;
				game.Typed("mouse 664 300");
				game.Typed("CameraUIView.OnCustomDrag");
				game.Player.RunFor(0.1f);
				// The turn is 150 degrees per screen width: a 64 pixel drag on a 1920 pixel screen
				// adds 64 * 150 / 1920 = 5 degrees.
				Assert.Equal(before.y + 64 * 150f / Screen.width, camera.Angle.y, 3);
				// A drag far past the screen is clamped so the angle stops at 25 degrees.
				game.Typed("mouse 5000 300");
				game.Typed("CameraUIView.OnCustomDrag");
				game.Player.RunFor(0.1f);
				Assert.Equal(25f, camera.Angle.y, 3);
				game.Typed("CameraUIView.OnCustomEndDrag");
			}
		}

		[Fact]
		public void RetiringAfterAPauseEndsTheQuestForTheRetireStamina()
		{
			using (Game game = new Game())
			{
				BattleModel model = StartFirstQuest(game);
				// The back key pauses as the pause button does.
				game.Typed("key escape");
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.PAUSE, "the pause");
				// Starting quest 1001001 costs 5 of the 20 stamina.
				Assert.Equal(20 - 5, game.ServerPlayer().Stamina);
				float timer = model.waveTimer;
				game.Player.RunFor(3f);
				// While paused, three seconds of frames must leave the wave timer unchanged.
				Assert.Equal(timer, model.waveTimer);
				// Resumed by its button, the menu leaves the back key to pause again and then resume.
				game.Tap("RetryButton");
				game.Await(() => model.waveTimer < timer, "the clock to run again");
				game.Typed("key escape");
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.PAUSE, "the second pause");
				game.Typed("key escape");
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE, "the second resume");

				game.Typed("BattleUIView.OnPauseButton");
				game.Tap("RetireButton");
				// The retire confirmation shows the retire stamina of 1.
				Assert.True(game.ScreenShows("1"));
				game.Tap("OkButton");
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				// Retiring keeps 1 stamina, so 4 of the 5 paid come back and no stars are given.
				Assert.Equal(20 - 1, game.ServerPlayer().Stamina);
				Assert.Equal(0, game.ServerPlayer().QuestStar(1001001));
			}
		}

		[Fact]
		public void InABossWaveThePauseMenuAnswersAndTheBossGaugeFollowsTheBoss()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => p.Clear(1001001, 1001002, 1001003));
				game.StartQuestBattle(1001004);
				BattleModel model = BattleController.Instance.model;
				// The menu is hidden until the first pause.
				Assert.Equal("nothing to tap shows RetryButton", game.Player.Call("tap RetryButton"));
				CharacterBaseModel boss = null;
				// The boss is found among the enemies by IsBoss, and waiting until it is hurt
				// gives the gauge something to follow.
				game.Await(() => (boss = model.partyManager.enemyParty.Select(a => (CharacterBaseModel)a.model).FirstOrDefault(m => m.IsBoss())) != null && boss.currentHp < boss.HP, "the boss's first wound");
				BattleUIView ui = Assert.Single(Object.FindObjectsOfType<BattleUIView>());
				game.Await(() => ui.bossHpGuage.transform.localScale.x < 1f, "the boss gauge to follow the boss");

				game.Typed("key escape");
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.PAUSE, "the pause");
				game.Tap("RetryButton");
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE, "the resume by the menu");
				game.Typed("key escape");
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.PAUSE, "the second pause");
				game.Tap("RetireButton");
				// For quest 1001004 the retire confirmation shows 2, the same cost that a lost
				// battle keeps.
				Assert.True(game.ScreenShows("2"));
			}
		}

		[Fact]
		public void WithoutAutoTheNextWaveWaitsForItsButtonAndTheDebugButtonDefeatsEachWave()
		{
			using (Game game = new Game())
			{
				UnityEngine.StandIn.Engine.DebugBuild = true;
				BattleModel model = StartFirstQuest(game, true);
				game.Typed("BattleUIView.OnSkillChargeButton");
				game.Player.RunFor(0.5f);
				// After the skill charge button every party member has at least 100 skill points.
				Assert.All(model.partyManager.playerParty, a => Assert.True(((CharacterBaseModel)a.model).skillPoint >= 100f));
				game.Typed("BattleUIView.OnAllDefeat");
				game.Await(() => model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_END, "the end of the first wave");
				// Three seconds after the wave ends without auto play, the battle is still on the
				// first wave.
				game.Player.RunFor(3f);
				Assert.Equal(1, model.waveCount);
				game.Typed("BattleUIView.OnNextWave");
				// Only the next wave button moves it on to the second wave's fight.
				game.Await(() => model.waveCount == 2 && model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN, "the second wave's fight");
				game.Typed("BattleUIView.OnAllDefeat");
				game.WaitForResult();
				Assert.InRange(game.ServerPlayer().QuestStar(1001001), 1, 3);
			}
		}
	
		[Fact]
		public void TheDebugDefeatAllButtonDefeatsTheDragonAtOnce()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => p.Clear(1001001, 1001002, 1001003));
				// The debug flag is set after the map opens but before the battle starts.
				UnityEngine.StandIn.Engine.DebugBuild = true;
				game.StartQuestBattle(1001004);
				BattleModel model = BattleController.Instance.model;
				game.Await(() => model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN, "the fight");
				game.Typed("BattleUIView.OnAllDefeat");
				// Waiting for either a win or a loss lets a loss fail the assertion below instead
				// of timing out.
				game.Await(() => model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WIN || model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_LOSE, "the battle's end");
				Assert.Equal(BattleConst.QuestBattlePhase.BATTLE_WIN, model.currentPhase);
			}
		}
	
		[Fact]
		public void TheBattleSceneOpenedOnItsOwnFightsItsParametersBattleAndGoesHome()
		{
			using (Game game = new Game())
			{
				UnityEngine.StandIn.Engine.DebugBuild = true;
				game.LogInToHome();
				// The battle scene opened by name, without a quest, runs on its own parameters.
				game.Typed("scene QuestBattle");
				game.WaitForBattle();
				BattleModel model = BattleController.Instance.model;
				// Those parameters give characters 101 and 102, a single wave and enemy 103.
				Assert.Equal(new[] { 101, 102 }, model.PartyUnits.Select(c => c.characterId));
				Assert.Equal(1, model.WaveMaxCount);
				Assert.Equal(new[] { 103 }, ((System.Collections.Generic.List<Enemy>)model.battleParam["enemy1"]).Select(e => e.characterId));
				game.TurnOnAuto();
				game.WaitForResult();
				game.Typed("BattleUIView.OnNextButton");
				// With no quest behind it, Next returns to HOME instead of the quest map.
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}
	
		/// <summary>Wins quest 1001001 with Aria, a helper not yet followed, while the wandering merchant is sure to come: its notice shows first.</summary>
		private static void WinWithAHelperAndTheMerchant(Game _game)
		{
			// A merchant chance of 1 makes the wandering merchant sure to come after the win.
			_game.OpenQuestMap(p => p.WanderingMerchantChance = 1);
			_game.OpenQuest(1001001);
			_game.Typed("QuestDetailUIView.QuestStart");
			// The formation must both exist and be initialized before the helper area can be
			// opened.
			_game.Await(() => _game.Player.Find<PartyFormation>() != null && _game.Player.Find<PartyFormation>().IsInitialized, "the party formation");
			_game.Typed("UIScrollUnitContainer.ShowMercenaryArea");
			_game.Tap("Aria");
			_game.Typed("PartyFormation.OnStartButton");
			_game.WaitForBattle();
			// The server records the chosen helper under player id 900001.
			Assert.Equal(900001, _game.ServerPlayer().CurrentQuest.RentalPlayerId);
			_game.TurnOnAuto();
			_game.WaitForResult();
			_game.WaitForText("Wandering merchant is here!");
			// The merchant notice is waited for and then given time to settle before the callers
			// tap its buttons.
			_game.Player.RunFor(1.5f);
		}

		[Fact]
		public void AfterAWinWithAHelperTheFollowQuestionFollowsTheHelper()
		{
			using (Game game = new Game())
			{
				WinWithAHelperAndTheMerchant(game);
				// Dismissing the merchant notice with Later lets the follow question come next.
				game.Tap("Later");

				game.Await(() => Object.FindObjectsOfType<FollowConfirmPopup>().Length > 0, "the follow question");
				game.Tap("ButtonOK");
				game.WaitForText("You are now following Aria.");
				Assert.Contains(900001, game.ServerPlayer().Follows);
			}
		}

		[Fact]
		public void ThePopupsQueuedOnTheResultGoWithItAndTheBackKeyWorksWhereThePlayerGoes()
		{
			using (Game game = new Game())
			{
				WinWithAHelperAndTheMerchant(game);
				game.Tap("Go to Wandering merchant");
				game.WaitFor(SceneManager.SceneId.SHOP);
				// The merchant opens shop 2 with three rows.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ShopMain>().shopId == 2 && game.ShopRows().Count == 3));
				game.Player.RunFor(1f);
				// Going to the merchant drops the follow question that was queued on the result.
				Assert.Empty(Object.FindObjectsOfType<FollowConfirmPopup>());

				// The first key closes the side panel, the next ones go back.
				game.Typed("key escape");
				game.Player.RunFor(0.5f);
				game.Typed("key escape");
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				// From the quest map the back key returns HOME.
				game.Typed("key escape");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}
	}
}
