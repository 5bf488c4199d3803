/*
 * Drives the quest map on a logged-in client whose server player each test sets up through
 * OpenQuestMap's lambda: cleared quests, items, stamina, gems, recovery interval and merchant
 * chance. Tests open chapters, quest details, sweeps, story quests and star chests through
 * handlers typed by name. They wait with Await for a text to show or for loading to finish. Each
 * result is checked against both the screen and the server's player record. Clear gives a quest
 * three stars, which is how the chapter counters reach 9/9.
 */
using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The quest map: chapters, quest details, sweeps, star chests, character quests, stamina, stories.</summary>
	public class QuestMapTests
	{
		[Fact]
		public void TheMapOpensTheChapterOfTheCurrentQuestAndPagesBackToClearedOnes()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap();
				Assert.True(game.ScreenShows("Chapter 1: Setting out"));
				Assert.True(game.ScreenShows("0/9"));
				// With no later chapter open, the map's next-page button stays hidden.
				Assert.False(game.Player.Find<QuestMapUIView>().transform.Find("nextPageButton").gameObject.activeSelf);

				// With all four quests of chapter 1 cleared, the map reopens on chapter 2.
				game.ReopenQuestMap(p => p.Clear(1001001, 1001002, 1001003, 1001004));
				Assert.True(game.ScreenShows("Chapter 2: The hills"));
				game.Typed("QuestMapUIView.OnPrevPageButton");
				game.Await(() => game.ScreenShows("Chapter 1: Setting out"), "chapter 1");
				// The chest test reaches 9/9 without 1001002, so these 9 stars come from the three
				// battle quests at 3 stars each.
				Assert.True(game.ScreenShows("9/9"));
			}
		}

		[Fact]
		public void TheAdminQuestProgressClearsTheLineUpToItsQuest()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				// Packet 100028 with an id that no quest has is refused with an error popup, which
				// OK closes.
				game.Typed("SuperUser.OnSendPacket 100028 id=1999999");
				game.Await(() => game.ScreenShows("更新失敗しました"), "the refusal of an unknown quest");
				game.Tap("OK");

				// With a known id and star=2, quest 1001004 holds 2 stars while chapter 2's first
				// quest stays at 0.
				game.Typed("SuperUser.OnSendPacket 100028 id=1001004 star=2");
				game.Await(() => game.ScreenShows("PacketType:PK_DEBUG_QUEST_MODIFY_PROGRESS"), "the admin answer");
				Assert.Equal(2, game.ServerPlayer().QuestStar(1001004));
				Assert.Equal(0, game.ServerPlayer().QuestStar(1002001));
				game.Tap("OK");
				game.Typed("scene QuestMap");
				game.WaitFor(SceneManager.SceneId.QUEST_MAP);
				// Reopened, the map starts on chapter 2.
				Assert.True(game.ScreenShows("Chapter 2: The hills"));
			}
		}

		[Fact]
		public void AQuestShowsItsDetailsAndItsEnemiesInformation()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => p.Clear(1001001, 1001002));
				game.OpenQuest(1001003);
				Assert.True(game.ScreenShows("The old bridge"));
				Assert.True(game.ScreenShows("Cross the old bridge and defeat its guard."));
				Assert.True(game.ScreenShows("8"));
				// No speed tickets: the sweep area and its texts are hidden.
				Assert.False(game.ScreenShows("X 0") || game.ScreenShows("Clear 0 times"));

				// The boss's icon (the list's first): enemy icons show no picture in the stand-in.
				game.Tap("IconChara(Clone)#1");
				game.Await(() => game.ScreenShows("Bridge troll"), "the enemy's information");
				Assert.True(game.ScreenShows("Guards the old bridge and takes a toll in blood."));
			}
		}
	
		[Fact]
		public void AClearedBossQuestShowsItsClearStars()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => p.Clear(1001001, 1001002, 1001003));
				QuestDetailUIView detail = game.OpenQuest(1001003);
				Assert.True(game.ScreenShows("The old bridge"));
				// The details panel holds three ClearStar objects, one for each star that Clear
				// gives.
				Assert.Equal(3, detail.GetComponentsInChildren<Transform>().Count(t => t.name == "ClearStar"));
			}
		}

		[Fact]
		public void ASweepWithTooLittleStaminaOffersTheRecoveryWhichGemsBuy()
		{
			using (Game game = new Game())
			{
				// 3 stamina is below the 5 that one run costs, and 50 free gems pay for the
				// recovery.
				game.OpenQuestMap(p => { p.Clear(1001001); p.AddItem(19001, 5); p.Stamina = 3; p.GemFree = 50; });
				game.OpenQuest(1001001);
				game.Typed("QuestDetailUIView.StartRaid");
				game.Await(() => game.ScreenShows("Not enough stamina."), "the stamina recommendation");

				game.Tap("Buy");
				game.Await(() => game.ScreenShows("Recover 20 stamina?"), "the stamina recovery");
				game.Tap("ButtonBuy");
				// Recovery adds 20 to the 3 held, making 23, and costs 10 of the 50 gems.
				game.Await(() => GameManager.GetPlayer().stamina == 23, "the recovered stamina");
				Assert.Equal(40, game.ServerPlayer().GemFree);
				// The client's gem count follows the server's free gems.
				Assert.Equal(40, GameManager.GetPlayer().gem);
			}
		}

		[Fact]
		public void ASweepRaisedWithTooLittleStaminaForOneRunStillAsksForTheStamina()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => { p.Clear(1001001); p.AddItem(19001, 5); p.Stamina = 3; });
				game.OpenQuest(1001001);
				// PlusRaidNum raises the sweep count, yet the stamina offer shows and no question
				// about 0 speed tickets appears.
				game.Typed("QuestDetailUIView.PlusRaidNum");
				game.Typed("QuestDetailUIView.StartRaidSeveralTimes");
				game.Await(() => game.ScreenShows("Not enough stamina."), "the stamina recommendation");
				Assert.False(game.ScreenShows("Use 0 speed tickets?"));
			}
		}

		[Fact]
		public void APointThatComesBackWhileTheRecoveryIsOfferedIsCounted()
		{
			using (Game game = new Game())
			{
				// A 6 s recovery interval and empty stamina keep points coming back while the
				// recovery offer is on screen.
				game.OpenQuestMap(p => { p.StaminaRecoverInterval = 6; p.Stamina = 0; });
				game.OpenQuest(1001001);
				game.Typed("QuestDetailUIView.QuestStart");
				game.Await(() => game.ScreenShows("Not enough stamina."), "the stamina recommendation");
				game.Tap("Buy");
				game.Await(() => game.ScreenShows("Recover 20 stamina?"), "the stamina recovery");
				// The stamina shown when the offer opens is the baseline for the next point that
				// comes back.
				int shown = GameManager.GetPlayer().stamina;

				// The server gives a point back every 6 s of real time.
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().stamina > shown && game.ScreenShows(GameManager.GetPlayer().stamina + "/20"), float.MaxValue), "no point back in the header");
				// With a 6 s interval the countdown stays under ten seconds, so it reads 00:0
				// followed by one digit.
				Assert.Contains(game.Player.ScreenTexts(), t => t.StartsWith("Next point in 00:0"));
			}
		}

		[Fact]
		public void APointThatComesBackWhilePlayingStartsAQuest()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => { p.StaminaRecoverInterval = 8; p.Stamina = 4; });
				Assert.True(game.ScreenShows("4/20"));

				// The server gives a point back every 8 s of real time; the quest costs 5.
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("5/20"), float.MaxValue), "no point back in the header");
				game.StartQuestBattle(1001001);
				// The returned point makes 5, exactly the quest's cost, so the start leaves 0.
				Assert.Equal(0, game.ServerPlayer().Stamina);
			}
		}

		[Fact]
		public void ASweepSpendsStaminaAndTicketsAndReturnsEachRunsRewards()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => { p.Clear(1001001); p.AddItem(19001, 5); p.WanderingMerchantChance = 1; });
				game.OpenQuest(1001001);
				// X 5 is the five of item 19001 added in the setup.
				Assert.True(game.ScreenShows("X 5"));
				game.Typed("QuestDetailUIView.StartRaidSeveralTimes");
				// Without PlusRaidNum the sweep asks for 3 tickets.
				game.Await(() => game.ScreenShows("Use 3 speed tickets?"), "the sweep confirmation");
				game.Tap("OK");
				// The results are read only after the popup's animation has finished.
				game.Await(() => game.Player.Find<RaidResultPopupUIView>() != null && game.Player.Find<RaidResultPopupUIView>().IsFinishAnimation(), "the sweep results");

				GameServer.Player server = game.ServerPlayer();
				// Three runs at 5 stamina each leave 20 − 15 = 5, and the tickets drop from 5 to
				// 2.
				Assert.Equal(20 - 3 * 5, server.Stamina);
				Assert.Equal(2, server.ItemAmount(19001));
				// Mana rises by 100 per run plus 30 more, and item 11001 rises by one per run.
				Assert.Equal(3000 + 3 * 100 + 30, server.Mana);
				Assert.Equal(5 + 3, server.ItemAmount(11001));
				// The raid result holds one entry for each run plus one more.
				Assert.Equal(3 + 1, Quest.Instance.GetRaidResult().Count);
				Assert.Equal(server.Mana, GameManager.GetPlayer().mana);
				Assert.True(game.ScreenShows("X 2"));

				// The wandering merchant came with the sweep: its notice follows the results.
				game.Tap("CloseButton");
				game.WaitForText("Wandering merchant is here!");
				game.Player.RunFor(1.5f);
				game.Tap("Go to Wandering merchant");
				game.WaitFor(SceneManager.SceneId.SHOP);
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ShopMain>().shopId == 2 && game.ShopRows().Count == 3));
			}
		}
	
		[Fact]
		public void AChestOpensOnceWhenTheChapterHasItsStars()
		{
			using (Game game = new Game())
			{
				// 1001002 is left out, yet the counter shows 9/9, so the chest can open.
				game.OpenQuestMap(p => p.Clear(1001001, 1001003, 1001004));
				Assert.True(game.ScreenShows("9/9"));
				game.Tap("treasures1");
				game.Await(() => GameManager.GetPlayer().gem == 60, "the chest's gems");
				// The server records the opened reward under the chapter's key, and the chest's
				// opened image shows.
				Assert.Equal(new[] { 6 }, game.ServerPlayer().OpenedStarRewards["0_1"]);
				Assert.True(game.Player.Find<StarTreasureUIView>().transform.Find("treasures1/openedImage").gameObject.activeSelf);

				game.Player.RunFor(3f);
				// The popup of the received gems covers the map until it is closed.
				game.Typed("key escape");
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("You received:")));
				game.Tap("treasures1");
				// A second tap on the opened chest is refused, and the gems stay at 60.
				game.Await(() => game.ScreenShows("The item could not be received."), "the refusal of an opened chest");
				Assert.Equal(60, game.ServerPlayer().GemFree);
			}
		}
	
		[Fact]
		public void ACharacterOfTheListOpensItsOwnQuestsWithTheirDailyChances()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap();
				game.Typed("QuestMapMain.ShowCharacterQuestList");
				game.Await(() => game.ScreenShows("Aria") && !LoadingManager.Instance.IsShowLoading, "the character quest list");
				// The character quest list shows Aria but not Enno.
				Assert.False(game.ScreenShows("Enno"));

				game.Typed("CharacterQuestListPanelUIView.OnTap");
				// Tapping the panel opens that character's quests, with none cleared yet.
				game.Await(() => game.ScreenShows("0/3") && !LoadingManager.Instance.IsShowLoading, "Aria's quests");
				game.OpenQuest(2101001);
				Assert.True(game.ScreenShows("Aria's first trial"));
				// The quest's details show 3 of 3 daily chances.
				Assert.True(game.ScreenShows("3/3"));

				game.Typed("QuestMapMain.PressBackButton");
				// Two back presses leave the quest list and then the character list for the main
				// quests.
				game.Typed("QuestMapMain.PressBackButton");
				game.Await(() => game.ScreenShows("0/9") && !LoadingManager.Instance.IsShowLoading, "the main quests");
			}
		}
	
		[Fact]
		public void AStoryQuestPlaysItsScenarioAndOpensTheNextQuest()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap(p => p.Clear(1001001));
				// Tapping story quest 1001002 plays its scenario line by line.
				game.Typed("QuestMapUIView.OnTapQuest 1001002");
				game.Await(() => game.ScreenShows("Wolves live in these woods. Stay close."), "the story's first line");
				game.Typed("UIStoryQuestViewControl.OnNextButtonClick");
				game.Await(() => game.ScreenShows("Then we go through them, and we go fast."), "the story's second line");
				game.Typed("UIStoryQuestViewControl.OnNextButtonClick");

				// The story counts as cleared once the server gives it stars and both the story
				// view and loading have gone.
				game.Await(() => game.ServerPlayer().QuestStar(1001002) > 0 && UIStoryQuest.instance == null && !LoadingManager.Instance.IsShowLoading, "the end of the story");
				game.OpenQuest(1001003);
				// With the story cleared, quest 1001003's details open.
				Assert.True(game.ScreenShows("The old bridge"));
			}
		}
	}
}
