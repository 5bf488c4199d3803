/*
 * Drives the game through a Game session against its in-process server: each test logs in to home,
 * starts an arena battle against a rival on the board, waits for the fight or its refusal, and
 * then checks the server's player and the client's player side by side. A win moves the player to
 * the rival's ranking and pays gems and mana. A loss or a refused start leaves the ranking where
 * it was.
 */
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Arena battles: the arena party against a rival of the board, its end and its ranking.</summary>
	public class ArenaBattleTests
	{
		[Fact]
		public void AWonArenaBattleTakesTheRivalsRankingWithItsRewardsAndGoesBackToTheArena()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// Every character is raised on the server's side before the battle, so the party
				// wins.
				game.PlayAgainAfter(p => {
					foreach (GameServer.CharacterState character in p.Characters.Values)
					{
						character.Level = 50;
						character.Grade = 3;
					}
				});
				int gems = GameManager.GetPlayer().gemFree;
				game.StartArenaBattle(900003, "Cleo", 3, 101, 102, 103);
				game.Await(() => BattleController.Instance != null && BattleController.Instance.model != null
					&& BattleController.Instance.model.currentWavePhase == BattleConst.QuestBattleWavePhase.BATTLE_WAVE_MAIN, "the fight");
				Assert.Equal(new[] { 102 }, ((System.Collections.Generic.List<Enemy>)BattleController.Instance.model.battleParam["enemy1"]).ConvertAll(e => e.characterId));
				BattleResultUIView result = game.WaitForResult();
				Assert.True(result.transform.Find("Win").gameObject.activeSelf);

				GameServer.Player server = game.ServerPlayer();
				Assert.Equal(3, server.ArenaRanking);
				// The reward is 101 less the won ranking, so ranking 3 gives 98 gems, the figure
				// the screen shows, and 100 mana for each of them: 3000 + 9800 = 12800 mana.
				Assert.Equal(gems + 101 - 3, GameManager.GetPlayer().gemFree);
				Assert.Equal(3000 + (101 - 3) * 100, server.Mana);
				Assert.True(game.ScreenShows("98"));
				game.Typed("BattleUIView.OnNextButton");
				// The arena (no main class in the code) ends its loading screen and has the side menu.
				game.WaitFor(SceneManager.SceneId.ARENA);
				game.Typed("HomeMainMenu.PressToHome");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}

		[Fact]
		public void ALostArenaBattleKeepsTheRankingAndAGoneRivalEndsTheBattle()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.StartArenaBattle(900001, "Aria", 2, 101);
				game.Await(() => game.ScreenShows(I18n.Instance.t("error_connection", "error")), "the refusal of a rival no longer at that ranking");
				game.Tap("OK");
				Assert.True(game.Reaches(SceneManager.SceneId.ARENA));

				game.StartArenaBattle(900001, "Aria", 1);
				BattleResultUIView result = game.WaitForResult();
				Assert.True(result.transform.Find("Failed").gameObject.activeSelf);
				Assert.Equal(0, game.ServerPlayer().ArenaRanking);
				Assert.Null(game.ServerPlayer().CurrentArena);
			}
		}
	}
}
