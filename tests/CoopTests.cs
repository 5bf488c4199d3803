/*
 * Drives the game client against in-process servers to check the co-op flow end to end. Each test
 * builds a Game and reaches HOME or a co-op room through its helpers. It then changes server state
 * reached through CoopWorld.Of(game.Servers.World), or acts through a second CoopClient, and
 * asserts on both the client's screens and the server's seats. The world holds a single co-op
 * room, so tests read it with Rooms.Values.Single(), which throws on zero rooms or more than one.
 * Server tweaks such as MaxPlayers or TimeReserve are made before the client acts, so its next
 * request or poll meets them. Each Game, and any second client, is disposed at the end of its
 * using block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The co-op lobby (its badge, matching and reservation, request list and history) and the co-op battle.</summary>
	public class CoopTests
	{
		/// <summary>Logs in, closes the login bonus (its popup covers HOME) and waits for the co-op badge; with _tap, taps it and waits for the party it reserved a seat for.</summary>
		private static void LogInToTheBadge(Game _game, bool _tap = false)
		{
			_game.LogInToHomeScreen();
			// The badge turns active only after the client hears from the server, so the condition
			// is polled; the 10 passed to RunUntil bounds that wait.
			Assert.True(_game.Player.RunUntil(() => _game.CoopBadge().activeSelf, 10));
			if (_tap)
			{
				// One tap both matches a request and reserves a seat. WaitFor(PARTY) blocks until
				// the scene has switched, so callers can read the reservation right after.
				_game.Tap("connectBadge");
				_game.WaitFor(SceneManager.SceneId.PARTY);
			}
		}

		[Fact]
		public void TheBadgeShowsWhileACoopRequestHasAFreeSeat()
		{
			using (Game game = new Game())
			{
				LogInToTheBadge(game);

				// Another player takes the last seat of the only request: the next poll hides the badge.
				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				// With one seat per request, the other client's request below fills the room,
				// leaving no free seat for the badge.
				room.Battle.MaxPlayers = 1;
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					// The other client sends message 5003 with this room's id; the test relies on
					// this taking the room's only seat.
					other.Battle(5003, new Dictionary<string, object> { { "room_id", room.Id } });
					// Runs 61 seconds of client time so that the poll mentioned above can happen
					// before the badge is checked.
					game.Player.RunFor(61);
					Assert.False(game.CoopBadge().activeSelf);
				}
			}
		}

		[Fact]
		public void TheBadgeMatchesARequestAndReservesASeatForTheParty()
		{
			using (Game game = new Game())
			{
				LogInToTheBadge(game, true);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				// The seat is looked up by the client's playerId. It is RESERVED right after the
				// tap; later tests show the same seat becoming IN_BATTLE once the room is entered.
				Assert.Equal(CoopPartyState.RESERVED, room.Find(GameManager.GetPlayer().playerId).PartyState);
				// Matching already opens the battle-server connection while on the party screen;
				// the run-out test checks that it closes again.
				Assert.True(Network.Instance.ConnectBattleServer.IsConnected());
			}
		}
	
		[Fact]
		public void MatchingFailsWhenTheLastSeatWasTakenMeanwhile()
		{
			using (Game game = new Game())
			{
				LogInToTheBadge(game);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				room.Battle.MaxPlayers = 1;
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					other.Battle(5003, new Dictionary<string, object> { { "room_id", room.Id } });
					// The seat was taken between the badge showing and this tap, so matching finds
					// nothing; the client shows a notice and stays on HOME.
					game.Tap("connectBadge");
					Assert.True(game.Player.RunUntil(() => game.ScreenShows("No players were found.")));
					Assert.Equal(SceneManager.SceneId.HOME, game.Scene);
				}
			}
		}

		[Fact]
		public void LeavingTheCoopPartyCancelsTheReservation()
		{
			using (Game game = new Game())
			{
				LogInToTheBadge(game, true);

				// Leaving the party must release the reservation on the server, so the seat lookup
				// below returns null.
				game.Player.Call("PartyMain.PressBackButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				Assert.Null(room.Find(GameManager.GetPlayer().playerId));
			}
		}

		[Fact]
		public void AReservationThatRunsOutSendsThePlayerHome()
		{
			using (Game game = new Game())
			{
				// Battle 1's reservation time is cut to 2 before login, so the reservation made by
				// the tap runs out while the player waits on the party screen.
				CoopWorld.Of(game.Servers.World).Battles[1].TimeReserve = 2;
				LogInToTheBadge(game, true);

				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Time is up.")));
				game.Tap("OK");
				game.WaitFor(SceneManager.SceneId.HOME);
				// After the expiry the battle connection is closed, and no seat in the room is
				// counted as taken at the current UTC time.
				Assert.False(Network.Instance.ConnectBattleServer.IsConnected());
				Assert.Equal(0, CoopWorld.Of(game.Servers.World).Rooms.Values.Single().SeatsTaken(System.DateTime.UtcNow));
			}
		}

		[Fact]
		public void TheLockedPartyEntersTheRoomAndWaitsForTheStart()
		{
			using (Game game = new Game())
			{
				// The party is characters 101 and 102, so the actor order check below has two ids
				// to compare against.
				game.EnterCoopRoom(101, 102);
				// Five seconds lets the room finish loading before the seat and actors are read.
				game.Player.RunFor(5);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				Assert.Equal(CoopPartyState.IN_BATTLE, room.Find(GameManager.GetPlayer().playerId).PartyState);
				// The local player's actors must carry the party's characters in party order, read
				// through each actor's CharacterBaseModel.
				Assert.Equal(new[] { 101, 102 }, game.CoopModel().localPlayer.Actors.Select(a => ((CharacterBaseModel)a.model).info.characterId));
				// Logged searches the client log, so any exception while entering fails the test
				// even when the state looks right.
				Assert.False(game.Logged("Exception"));
			}
		}

		[Fact]
		public void TheMasterStartsAloneAndTheDebugButtonWinsTheBattle()
		{
			using (Game game = new Game())
			{
				// DebugBuild is turned on before entering, so the force-win button below works;
				// the gauge test shows such buttons do nothing otherwise.
				UnityEngine.StandIn.Engine.DebugBuild = true;
				game.EnterCoopRoom(101);

				game.StartCoopBattleAlone();

				GameServer.Player server = game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
				// The server's exp, mana and amount of item 11001 are snapshotted before the win,
				// so the rewards are checked as differences.
				int exp = server.Exp, mana = server.Mana, item = server.ItemAmount(11001);
				game.Player.Call("ConnectBattleUIView.OnForceWinButton");
				game.WaitForCoopSequence("RESULT");
				// resultView is null until the result opens, hence the ?. and the == true. The Win
				// next button is only active once the win result is laid out.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ConnectBattleUIView>().resultView?.transform.Find("Win/ButtnNext").gameObject.activeInHierarchy == true));
				// A forced win gives 60 exp, 500 mana and 2 of item 11001 here; for example, exp
				// 100 before becomes 160.
				Assert.Equal(exp + 60, server.Exp);
				Assert.Equal(mana + 500, server.Mana);
				Assert.Equal(item + 2, server.ItemAmount(11001));
				// The client's cached mana must equal the server's value, so the result also
				// updated the local player.
				Assert.Equal(server.Mana, GameManager.GetPlayer().mana);

				game.Player.Call("ConnectBattleUIView.OnHomeButton");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}
	

		[Fact]
		public void RetiringFromTheRoomLeavesItForHome()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);

				game.Player.Call("ConnectBattleUIView.OnRetireButton");
				// Retiring first asks for confirmation; this popup's button is OkButton, not the
				// OK used elsewhere.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Leave the co-op battle you joined?")));
				game.Tap("OkButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				// Retiring keeps the seat in the room but marks it LEFT. Leaving the party before
				// entering removes the seat instead.
				Assert.Equal(CoopPartyState.LEFT, room.Find(GameManager.GetPlayer().playerId).PartyState);
			}
		}
	

		[Fact]
		public void TheBackKeyOpensAndClosesTheBattlesOptionsAlsoAfterTheirResume()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);
				game.StartCoopBattleAlone();
				// optionsView is private, so it is read by reflection; the same GameObject is then
				// watched through every step.
				GameObject options = (GameObject)typeof(ConnectBattleUIView).GetField("optionsView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Player.Find<ConnectBattleUIView>());
				Assert.False(options.activeSelf);
				// Each line must flip the options, starting hidden. Escape shows them, retry hides
				// them, pause shows, retry hides, then escape shows, hides and shows again,
				// proving the back key still works after a resume.
				foreach (string line in new[] { "key escape", "ConnectBattleUIView.OnRetryButton", "ConnectBattleUIView.OnPauseButton", "ConnectBattleUIView.OnRetryButton", "key escape", "key escape", "key escape" })
				{
					// shown is the state expected after the line: the opposite of the current one.
					bool shown = !options.activeSelf;
					game.Typed(line);
					// On failure, Await reports the text built here, for example "key escape to
					// show the options", which names the step that did not flip.
					game.Await(() => options.activeSelf == shown, line + (shown ? " to show" : " to hide") + " the options");
				}
				game.Typed("ConnectBattleUIView.OnRetireButton");
				game.WaitForText("Leave the co-op battle you joined?");
				game.Tap("OkButton");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TheGuildReachedFromTheBattlesChatGoesBackHomeNotIntoTheRoomLeft(bool _fromTheResult)
		{
			List<string> log = new List<string>();
			// The server's log callback may run on another thread, so every read and write of the
			// list happens under a lock on it.
			using (Game game = new Game(new ServerSettings { Log = _line => { lock (log) { log.Add(_line); } } }))
			{
				// Only the result variant needs the force-win button, so DebugBuild follows the
				// parameter.
				UnityEngine.StandIn.Engine.DebugBuild = _fromTheResult;
				game.LogInToHome();
				// The guild Knights is created on the server for the player through
				// PlayAgainAfter, so the player is a member when entering the room.
				game.PlayAgainAfter(p => GuildWorld.Of(game.Servers.World).Create(p, "Knights"));
				game.CloseLoginBonus();
				game.EnterCoopRoomFromHome(101);
				// Waits until the chat server lists the player in its guild's channel, named
				// guild_ followed by the guild id. Only then can the guild be reached from the
				// battle's chat.
				Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("guild_" + game.ServerPlayer().GuildId).Contains(GameManager.GetPlayer().playerId.ToString())));
				if (_fromTheResult)
				{
					game.StartCoopBattleAlone();
					game.Player.Call("ConnectBattleUIView.OnForceWinButton");
					game.WaitForCoopSequence("RESULT");
				}

				game.Tap("openButton");
				game.Tap("guildTab");
				game.Tap("guildButton");
				game.WaitForText("Leave the co-op battle and go to the guild?");
				game.Tap("OkButton");
				game.WaitFor(SceneManager.SceneId.GUILD);
				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				// Going to the guild from the result leaves the seat FINISHED; going from the
				// standby screen leaves it LEFT.
				Assert.Equal(_fromTheResult ? CoopPartyState.FINISHED : CoopPartyState.LEFT, room.Find(GameManager.GetPlayer().playerId).PartyState);
				// The log is cleared just before the back key, so only what follows the key is
				// checked.
				lock (log) { log.Clear(); }
				game.Typed("key escape");
				game.WaitFor(SceneManager.SceneId.HOME);
				// The claim in the test's name is checked as the absence of the log line "[Battle]
				// <- 5002" after the back key.
				lock (log) { Assert.DoesNotContain("[Battle] <- 5002", log); }
			}
		}

		[Fact]
		public void AnEmoticonReachesTheOtherPlayerOfTheRoom()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);
				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					// The second client joins after the game is already in the room. The wait
					// below lasts until it appears in the view's private playerList.
					other.JoinRoom(room.Id);
					Assert.True(game.Player.RunUntil(() => Wiring.Field<List<PlayerUIView>>(game.Player.Find<ConnectBattleUIView>(), "playerList").Any(p => p.playerId == other.PlayerId)));

					game.Player.Call("ConnectBattleUIView.OnEmoticonButton");
					game.Tap("Emoticon2");
					// WaitPush blocks until the other client receives message 5021; its id and msg
					// carry the sender and the tapped emoticon's name.
					Dictionary<string, object> shown = other.WaitPush(5021);
					// Convert.ToInt32 accepts whatever numeric type id was decoded as, before
					// comparing it with the int playerId.
					Assert.Equal(GameManager.GetPlayer().playerId, System.Convert.ToInt32(shown["id"]));
					Assert.Equal("Emoticon2", shown["msg"]);

					// The other player's emoticon shows in its balloon on the standby screen.
					other.BattleSend(5015, new Dictionary<string, object> { { "room_id", room.Id }, { "id", other.PlayerId }, { "msg", "Emoticon3" } });
					// Searches every balloon in the scene for a child EmoticonUIView named
					// Emoticon3, the name the other client sent.
					Assert.True(game.Player.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EmoticonBalloonUIView>().Any(b => b.GetComponentsInChildren<EmoticonUIView>().Any(e => e.name == "Emoticon3"))));
				}
			}
		}
	

		[Fact]
		public void AfterAPauseThePlayerReconnectsToTheRoom()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);
				CoopRoomPlayer seat = CoopWorld.Of(game.Servers.World).Rooms.Values.Single().Find(GameManager.GetPlayer().playerId);

				// The pause command must lead the server to mark the seat SUSPENDED while keeping
				// it in the room.
				game.Player.Call("pause");
				Assert.True(game.Player.RunUntil(() => seat.PartyState == CoopPartyState.SUSPENDED));
				game.Typed("resume");
				// After resume the client reports the ended session instead of carrying on;
				// Reconnect then returns the same seat to IN_BATTLE.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The co-op battle session has ended.")));
				game.Tap("Reconnect");

				Assert.True(game.Player.RunUntil(() => seat.PartyState == CoopPartyState.IN_BATTLE));
				// The room must reach its INTERVAL sequence again after reconnecting.
				game.WaitForCoopSequence("INTERVAL");
			}
		}
	

		[Fact]
		public void HomeOffersToGoBackToASuspendedCoopBattle()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);
				CoopRoomPlayer seat = CoopWorld.Of(game.Servers.World).Rooms.Values.Single().Find(GameManager.GetPlayer().playerId);
				game.Player.Call("pause");
				Assert.True(game.Player.RunUntil(() => seat.PartyState == CoopPartyState.SUSPENDED));

				// Restart relaunches the client while the server still holds the SUSPENDED seat,
				// which is what makes HOME offer the way back.
				game.Restart();
				// Half a second lets the start screen load before its start button is called.
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("You have an unfinished battle. Go back to it?")));
				// Choosing Back reopens the co-op battle scene, and the same seat object returns
				// to IN_BATTLE.
				game.Tap("Back");

				game.WaitFor(SceneManager.SceneId.CONNECT_BATTLE);
				game.WaitForCoopSequence("INTERVAL");
				Assert.Equal(CoopPartyState.IN_BATTLE, seat.PartyState);
				// The standby screen reads the co-op text table: its button and countdown.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Starts in ")));
				Assert.Contains("Start", game.Player.ScreenTexts());
			}
		}
	

		[Fact]
		public void ARequestOfTheChatsCoopListJoinsItsRoom()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Tap("openButton");
				game.Tap("connectTab");
				// Spring festival is the title of a request in the test data; it shows once the
				// co-op list has loaded.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Spring festival")));

				// entryButton joins the listed request's room and reserves a seat, as the badge
				// does.
				game.Tap("entryButton");
				game.WaitFor(SceneManager.SceneId.PARTY);

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				Assert.Equal(CoopPartyState.RESERVED, room.Find(GameManager.GetPlayer().playerId).PartyState);
			}
		}
	

		[Fact]
		public void TheHistoryListsAFoughtBattleAndItsDetailShowsThePlayersDamage()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);
				// The player retires without fighting, so the history later shows 0 damage for
				// this player.
				game.Player.Call("ConnectBattleUIView.OnRetireButton");
				game.Tap("OkButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				game.Tap("openButton");
				game.Tap("connectTab");
				// The request list must exist before its history button is tapped, and the history
				// before its detail button.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ConnectBattleRequestListUIView>() != null));
				game.Tap("battleLogButton");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ConnectBattleHistoryUIView>() != null));

				game.Tap("detailButton");
				// The popup's text fields are private and read through Wiring. The name Player
				// must show before the damage field is read.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ConnectBattlePlayerPopup>() != null && Wiring.Field<UnityEngine.UI.Text>(game.Player.Find<ConnectBattlePlayerPopup>(), "textPlayerName").text == "Player"));
				Assert.Equal("0", Wiring.Field<UnityEngine.UI.Text>(game.Player.Find<ConnectBattlePlayerPopup>(), "textDamage").text);
			}
		}
	

		[Fact]
		public void WinningWithAPlayerMetForTheFirstTimeGivesTheFirstMeetGems()
		{
			using (Game game = new Game())
			{
				UnityEngine.StandIn.Engine.DebugBuild = true;
				game.EnterCoopRoom(101);
				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					other.JoinRoom(room.Id);
					// The room must count both players, or the prompt about not waiting for others
					// would not follow.
					Assert.True(game.Player.RunUntil(() => game.CoopModel().PlayerCount == 2));
					game.Player.Call("ConnectBattleUIView.OnBattleStartButton");
					// Two confirmations follow the start button: first OK, then the prompt about
					// starting without waiting for others.
					game.Tap("OK");
					Assert.True(game.Player.RunUntil(() => game.ScreenShows("Start right away without waiting for others?")));
					game.Tap("OK");
					game.WaitForCoopSequence("BATTLE");

					GameServer.Player server = game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
					// Free gems are read before the win, to show that the first-meet reward does
					// not add to them directly.
					int gems = server.GemFree;
					game.Player.Call("ConnectBattleUIView.OnForceWinButton");
					Assert.True(game.Player.RunUntil(() => game.Player.Find<ReceiveFirstTimeRewardPopup>() != null));
					Assert.True(game.ScreenShows("Gems x5"));
					// The 5 gems shown in the popup go to the presents instead: GemFree is
					// unchanged, and a present of Content.GEM with amount 5 exists.
					Assert.Equal(gems, server.GemFree);
					Assert.Contains(server.Presents, p => p.Content.Type == Content.GEM && p.Content.Amount == 5);
				}
			}
		}
	

		[Fact]
		public void TheDebugGaugeButtonsFillTheGaugesInADebugBuildOnly()
		{
			using (Game game = new Game())
			{
				game.EnterCoopRoom(101);
				game.StartCoopBattleAlone();
				ConnectBattleModel model = game.CoopModel();
				CharacterBaseModel character = (CharacterBaseModel)model.partyManager.playerParty[0].model;

				// DebugBuild is still off here, so the button has no effect and the skill gauge
				// stays below 100.
				game.Player.Call("ConnectBattleUIView.OnMaxSkillGaugeButton");
				Assert.True(character.skillPoint < 100f);

				// Turning DebugBuild on mid-battle takes effect at the next button press, without
				// re-entering the room.
				UnityEngine.StandIn.Engine.DebugBuild = true;
				// ultimatePoint is read before the press, so only a rise is asserted, not a full
				// gauge.
				int ultimate = model.ultimatePoint;
				game.Player.Call("ConnectBattleUIView.OnMaxSkillGaugeButton");
				game.Player.Call("ConnectBattleUIView.OnMaxUltimateburstGaugeButton");
				Assert.True(character.skillPoint >= 100f);
				Assert.True(model.ultimatePoint > ultimate);
			}
		}
	

		[Fact]
		public void TheDebugCameraCutinAndAutoButtonsSwitchTheSeatTheCutinModeAndAutoPlay()
		{
			using (Game game = new Game())
			{
				UnityEngine.StandIn.Engine.DebugBuild = true;
				game.EnterCoopRoom(101);
				game.StartCoopBattleAlone();
				ConnectBattleModel model = game.CoopModel();
				ConnectBattleUIView ui = game.Player.Find<ConnectBattleUIView>();

				// The camera goes round the seats 0, 1, 3 (2 is skipped).
				game.Player.Call("ConnectBattleUIView.OnSwitchCameraPlacementButton");
				// cameraPlacementId is private on the co-op main. Seat 1 turns the camera to y 60,
				// and seat 3 turns it to y -60.
				Assert.Equal(1, Wiring.Field<int>(game.CoopMain(), "cameraPlacementId"));
				Assert.Equal(60f, game.Player.Find<CameraView>().Angle.y);
				game.Player.Call("ConnectBattleUIView.OnSwitchCameraPlacementButton");
				Assert.Equal(3, Wiring.Field<int>(game.CoopMain(), "cameraPlacementId"));
				Assert.Equal(-60f, game.Player.Find<CameraView>().Angle.y);

				game.Player.Call("ConnectBattleUIView.OnCutinOffButton");
				// Cut-in off selects ACTIVE and swaps the visible button to cutinOn; cut-in on
				// selects ACTIVE2 and shows cutinOff again.
				Assert.Equal(BattleConst.CameraType.ACTIVE, QuestBattleSetting.GetCameraType());
				Assert.False(Wiring.Field<UnityEngine.GameObject>(ui, "cutinOff").activeSelf);
				Assert.True(Wiring.Field<UnityEngine.GameObject>(ui, "cutinOn").activeSelf);
				game.Player.Call("ConnectBattleUIView.OnCutinOnButton");
				Assert.Equal(BattleConst.CameraType.ACTIVE2, QuestBattleSetting.GetCameraType());
				Assert.True(Wiring.Field<UnityEngine.GameObject>(ui, "cutinOff").activeSelf);

				// A full ultimate gauge waits for a tap; with auto on, the burst starts by itself
				// and the gauge the server gets drops.
				CoopRoomPlayer seat = CoopWorld.Of(game.Servers.World).Rooms.Values.Single().Find(GameManager.GetPlayer().playerId);
				game.Player.Call("ConnectBattleUIView.OnMaxUltimateburstGaugeButton");
				// After two seconds without auto, the battle must still be in BATTLE_WAVE while
				// the server already holds the full gauge.
				game.Player.RunFor(2);
				Assert.Equal(BattleConst.QuestBattlePhase.BATTLE_WAVE, model.currentPhase);
				Assert.Equal(model.MaxUltimatePoint, seat.UltimatePoint);
				game.Player.Call("ConnectBattleUIView.OnAutoButton");
				Assert.True(model.autoPlay);
				// Allows up to 5 seconds for auto play to start the burst and for the server's
				// copy of the gauge to fall to 0.
				Assert.True(game.Player.RunUntil(() => model.currentPhase == BattleConst.QuestBattlePhase.ULTIMATE_BURST && seat.UltimatePoint == 0, 5));
				// The button toggles, so the second press turns auto play off again.
				game.Player.Call("ConnectBattleUIView.OnAutoButton");
				Assert.False(model.autoPlay);
			}
		}

		[Fact]
		public void TheEventBannerShowsTheOpenEventAndItsTapOpensTheEventScene()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// bannerButton is private on UIEventBanner. Its activity is polled because it
				// shows only once the open event is known, and the sprite check proves its image
				// loaded.
				UnityEngine.UI.Button banner = Wiring.Field<UnityEngine.UI.Button>(game.Player.Find<UIEventBanner>(), "bannerButton");
				Assert.True(game.Player.RunUntil(() => banner.gameObject.activeSelf));
				Assert.NotNull(banner.GetComponent<UnityEngine.UI.Image>().sprite);

				game.Tap("bannerButton");
				// Reaches reports whether the EVENT scene was reached, so a failed switch fails
				// the assert.
				Assert.True(game.Reaches(SceneManager.SceneId.EVENT));
			}
		}

		[Fact]
		public void AGuestGetsReadyAndTheMastersStartBeginsTheBattle()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				using (CoopClient master = CoopClient.LogIn(game.Servers))
				{
					// The other client joins first and so is the room's master; the game then
					// enters as a guest.
					master.JoinRoom(room.Id);
					game.EnterCoopRoomFromHome(101);
					Assert.Equal(master.PlayerId, game.CoopModel().MasterClient.PlayerId);

					game.Player.Call("ConnectBattleUIView.OnBattleStartButton");
					// The filter skips pushes of message 5039 about other players; is_ok must be
					// true for this player's ready.
					Dictionary<string, object> ready = master.WaitPush(5039, m => System.Convert.ToInt32(m["player_id"]) == GameManager.GetPlayer().playerId);
					Assert.True((bool)ready["is_ok"]);

					// The master then sends message 5014 for the room, after which the guest's
					// client must reach the BATTLE sequence.
					master.Battle(5014, new Dictionary<string, object> { { "room_id", room.Id } });
					game.WaitForCoopSequence("BATTLE");
				}
			}
		}
	

		[Fact]
		public void ABattleThatRunsOutOfTimeEndsInATimeOverWithoutRewards()
		{
			using (Game game = new Game())
			{
				// A short fight against a boss too strong to fall in it.
				CoopBattle battle = CoopWorld.Of(game.Servers.World).Battles[1];
				// The battle time of 3 keeps the fight short. The boss's hp is raised both in step
				// 0's data and in the room's own Boss actor, which is held separately.
				battle.TimeBattle = 3;
				// Step 0's first enemy is reached through nested casts on the decoded
				// dictionaries, and its base_parameters hp is raised.
				Dictionary<string, object> boss = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)battle.Steps[0])["enemies"])[0];
				((Dictionary<string, object>)boss["base_parameters"])["hp"] = 10000000;
				CoopActor roomBoss = CoopWorld.Of(game.Servers.World).Rooms.Values.Single().Boss;
				roomBoss.Hp = roomBoss.MaxHp = 10000000;
				game.EnterCoopRoom(101);
				GameServer.Player server = game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
				int exp = server.Exp;
				game.StartCoopBattleAlone();

				game.WaitForCoopSequence("RESULT");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ConnectBattleUIView>().resultView?.transform.Find("Failed/ButtnNext").gameObject.activeInHierarchy == true));
				// A time over shows the Timeover node and hides the Failed one, which tells it
				// apart from a defeat.
				Assert.True(game.Player.Find<ConnectBattleUIView>().resultView.transform.Find("Failed/Timeover").gameObject.activeSelf);
				Assert.False(game.Player.Find<ConnectBattleUIView>().resultView.transform.Find("Failed/Failed").gameObject.activeSelf);
				// Exp is unchanged, because a time over gives no rewards.
				Assert.Equal(exp, server.Exp);
			}
		}
	

		[Fact]
		public void ARequestFilledMeanwhileIsRefusedAsFull()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				game.Tap("openButton");
				game.Tap("connectTab");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Spring festival")));

				CoopRoom room = CoopWorld.Of(game.Servers.World).Rooms.Values.Single();
				room.Battle.MaxPlayers = 1;
				using (CoopClient other = CoopClient.LogIn(game.Servers))
				{
					other.Battle(5003, new Dictionary<string, object> { { "room_id", room.Id } });
					// The room filled after the list was shown. The entry is refused with a full
					// message, unlike the badge's no-players notice, and no battle connection
					// remains.
					game.Tap("entryButton");
					Assert.True(game.Player.RunUntil(() => game.ScreenShows("This battle is full.")));
					Assert.Equal(SceneManager.SceneId.HOME, game.Scene);
					Assert.False(Network.Instance.ConnectBattleServer.IsConnected());
				}
			}
		}
	}
}
