/*
 * Drives crusade battles through the client. The helper stores the scene data that would come from
 * the crusade screen, opens the crusade party through a typed scene command, picks characters and
 * starts the battle. The opponent is built as a server-side player. Its character row is
 * serialized to JSON and decoded with MiniJSON into the shape Enemy.Create reads. Tests then check
 * either a win that advances the server's CrusadeProgress, or a mismatched progress that sends the
 * player home.
 */
using System.Collections.Generic;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Crusade battles: the crusade party against the opponents the crusade screen gives, and the crusade's progress.</summary>
	public class CrusadeBattleTests
	{
		/// <summary>
		/// Opens the crusade party as the crusade screen (no main class in the client) would: the
		/// battle's stage, progress and opponents (another player's characters) are stored for the
		/// battle scene.
		/// </summary>
		private static void StartCrusadeBattle(Game _game, int _progress, params int[] _characterIds)
		{
			// The opponent shares the game player's catalog; its character 102, at level 5 and
			// star 3, becomes the only enemy.
			GameServer.Player opponent = new GameServer.Player { PlayerId = 900003, Catalog = _game.ServerPlayer().Catalog };
			opponent.Characters[102] = new GameServer.CharacterState { CharacterId = 102, Level = 5, Star = 3 };
			Dictionary<string, object> row = (Dictionary<string, object>)MiniJSON.Json.Deserialize(GameServer.Json.Serialize(GameServer.CharacterRows.CharacterRow(opponent, 102)));
			// The equipments are emptied, so the enemy is built without gear.
			row["equipments"] = new Dictionary<string, object>();
			// The data is stored before the party opens, so the battle scene finds the progress,
			// stage 501 and wave1 when it starts.
			SceneManager.Instance.StoreSceneData(SceneManager.SceneId.QUEST_BATTLE, new Dictionary<string, object> {
				{ "progress", _progress }, { "stageId", 501 }, { "wave1", new List<Enemy> { Enemy.Create(row) } } });
			_game.Typed("scene Party party_id=" + CommonConst.PARTY_ID_CRUSADE);
			_game.WaitFor(SceneManager.SceneId.PARTY);
			_game.Await(() => _game.Player.Find<PartyFormation>() != null && _game.Player.Find<PartyFormation>().IsInitialized, "the crusade party");
			foreach (int characterId in _characterIds)
			{
				// Each character is added by tapping its icon, named by id with the suffix _1.
				_game.Tap("icon_character_" + characterId + "_1");
			}
			_game.Typed("PartyFormation.OnStartButton");
			_game.Await(() => _game.Scene == SceneManager.SceneId.QUEST_BATTLE, "the battle scene");
		}

		[Fact]
		public void AWonCrusadeBattleMovesTheCrusadeOnAndGoesBackToTheCrusade()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				StartCrusadeBattle(game, 1, 101, 102, 103);
				game.WaitForBattle();
				// The battle's enemy1 must hold exactly the opponent's character 102.
				Assert.Equal(new[] { 102 }, ((List<Enemy>)BattleController.Instance.model.battleParam["enemy1"]).ConvertAll(e => e.characterId));
				game.TurnOnAuto();
				BattleResultUIView result = game.WaitForResult();
				Assert.True(result.transform.Find("Win").gameObject.activeSelf);
				game.Await(() => game.ServerPlayer().CrusadeProgress == 2, "the crusade's next stage");
				game.Typed("BattleUIView.OnNextButton");
				Assert.True(game.Reaches(SceneManager.SceneId.CRUSADE));
			}
		}

		[Fact]
		public void ABattleForAStageTheCrusadeIsNotAtGoesHome()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// Progress 2 differs from the server's 1, so the battle is refused, the player
				// goes home, and the progress stays 1.
				StartCrusadeBattle(game, 2, 101);
				game.WaitFor(SceneManager.SceneId.HOME);
				Assert.Equal(1, game.ServerPlayer().CrusadeProgress);
			}
		}
	}
}
