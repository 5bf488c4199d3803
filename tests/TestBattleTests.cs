/*
 * Drives the TestBattle builder scene. A unit is given a character and gear, set-ups are saved and
 * loaded, and a full battle runs and returns to the builder. Shown reads a Text component under
 * the TestBattle root. Each step waits with RunUntil on those texts, because the parameters arrive
 * from the server after a pick.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The battle builder TestBattle: units, equipment, parameters from 100029/100031, saved setups.</summary>
	public class TestBattleTests
	{
		/// <summary>
		/// A missing object or Text component under the path throws here, which fails the test at
		/// once.
		/// </summary>
		private static string Shown(Game _game, string _field)
		{
			return UnityEngine.GameObject.Find("TestBattle/" + _field).GetComponent<UnityEngine.UI.Text>().text;
		}

		[Fact]
		public void AUnitTakesACharacterAndGearAndShowsTheServersParameters()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("TestBattle", SceneManager.SceneId.TEST_BATTLE);

				game.Player.Call("TestBattle.OnSelectCharacterButton");
				game.Tap("101");
				// hp reads 0 until the server's parameters arrive, so the test waits on it before
				// reading the numbers.
				Assert.True(game.Player.RunUntil(() => Shown(game, "hpText") != "0"));
				Assert.Equal("Aria", Shown(game, "selectCharacterName"));
				int hp = int.Parse(Shown(game, "hpText"));
				int power = int.Parse(Shown(game, "totalPowerText"));

				// Gear is chosen by tapping the equipment button and then item 500001. Power must
				// rise above the bare value, and hp must not fall.
				game.Tap("武器防具選択");
				game.Tap("500001");
				Assert.True(game.Player.RunUntil(() => int.Parse(Shown(game, "totalPowerText")) > power));
				Assert.True(game.ScreenShows("Iron sword"));
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Counter")));
				Assert.True(int.Parse(Shown(game, "hpText")) >= hp);
			}
		}

		[Fact]
		public void ASavedSetupLoadsBackIntoItsUnits()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("TestBattle", SceneManager.SceneId.TEST_BATTLE);
				game.Player.Call("TestBattle.OnSelectCharacterButton");
				game.Tap("102");
				Assert.True(game.Player.RunUntil(() => Shown(game, "selectCharacterName") == "Bran"));

				game.Player.Call("TestBattle.OnSaveButton");
				// Slot 1 is chosen and the save confirmed, then the unit is cleared so the load
				// below can be told apart.
				game.Tap("1");
				game.Player.Call("TestBattleSavePopup.OnSaveButton");
				game.Tap("Yes");
				game.Player.Call("TestBattle.OnUnsetCharacterButton");
				Assert.Equal("未選択", Shown(game, "selectCharacterName"));

				game.Player.Call("TestBattleSavePopup.OnLoadButton");
				game.Tap("Yes");
				// Loading the slot must bring back Bran.
				Assert.True(game.Player.RunUntil(() => Shown(game, "selectCharacterName") == "Bran"));
			}
		}

		[Fact]
		public void ABattleAgainstTheDefaultEnemyWavesRunsToItsEndAndComesBackToTheBuilder()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("TestBattle", SceneManager.SceneId.TEST_BATTLE);
				// 101-104 at their strongest, 104 not held by the account: they win.
				for (int unit = 0; unit < 4; unit++)
				{
					// Unit n takes character "10" + (n + 1), so unit 2 gets 103.
					game.Player.Call("TestBattle.OnUnitButton " + unit);
					game.Player.Call("TestBattle.OnSelectCharacterButton");
					game.Tap("10" + (unit + 1));
					Assert.True(game.Player.RunUntil(() => Shown(game, "hpText") != "0"));
					game.Player.Call("TestBattle.OnStrongestButton");
				}

				game.Player.Call("TestBattle.OnBattleButton");
				game.Tap("Yes");
				game.WaitForBattle();
				// Auto play runs the battle to its end, and the result view's Win child must be
				// active.
				game.TurnOnAuto();
				Assert.True(game.WaitForResult().transform.Find("Win").gameObject.activeSelf);
				game.Typed("BattleUIView.OnNextButton");
				game.WaitFor(SceneManager.SceneId.TEST_BATTLE);
				// Back in the builder the first unit shows Aria again, so the units survive the
				// battle.
				Assert.True(game.Player.RunUntil(() => Shown(game, "selectCharacterName") == "Aria"));
			}
		}
	}
}
