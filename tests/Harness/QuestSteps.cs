using System;
using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Steps of the quest map and the quest battles, taken as a player takes them.</summary>
	public static class QuestSteps
	{
		/// <summary>A typed call that must find its target.</summary>
		public static void Typed(this Game _game, string _line)
		{
			string answer = _game.Player.Call(_line);
			Assert.True(answer.Length == 0, _line + ": " + answer);
		}

		public static void Await(this Game _game, Func<bool> _condition, string _what)
		{
			Assert.True(_game.Player.RunUntil(_condition), "timed out waiting for " + _what + "; screen: " + string.Join(" | ", _game.Player.ScreenTexts())
				+ "\n" + string.Join("\n", _game.Player.Log.Where(l => l.StartsWith("Exception")).Take(3)));
		}

		/// <summary>Logs in, sets up the server's player (as if played before) and opens the quest map from HOME.</summary>
		public static void OpenQuestMap(this Game _game, Action<GameServer.Player> _before = null)
		{
			_game.LogInToHome();
			if (_before != null)
			{
				_game.ReopenQuestMap(_before);
				return;
			}
			_game.Typed("HomeMain.PressQuestButton");
			_game.WaitFor(SceneManager.SceneId.QUEST_MAP);
		}

		/// <summary>Changes the server's player (as if played on), starts the app again on the same device and opens the quest map.</summary>
		public static void ReopenQuestMap(this Game _game, Action<GameServer.Player> _change)
		{
			_game.PlayAgainAfter(_change);
			_game.Typed("HomeMain.PressQuestButton");
			_game.WaitFor(SceneManager.SceneId.QUEST_MAP);
		}

		/// <summary>Changes the server's player (as if played on) and starts the app again on the same device, to HOME.</summary>
		public static void PlayAgainAfter(this Game _game, Action<GameServer.Player> _change)
		{
			_change(_game.ServerPlayer());
			_game.Restart();
			_game.Player.RunFor(0.5f);
			_game.Typed("StartMain.OnStartButton");
			_game.WaitFor(SceneManager.SceneId.HOME);
		}

		/// <summary>Taps a quest of the shown chapter and waits for its details.</summary>
		public static QuestDetailUIView OpenQuest(this Game _game, int _questId)
		{
			_game.Typed("QuestMapUIView.OnTapQuest " + _questId);
			_game.Await(() => _game.Player.Find<QuestDetailUIView>() != null && !LoadingManager.Instance.IsShowLoading, "the details of quest " + _questId);
			return _game.Player.Find<QuestDetailUIView>();
		}

		/// <summary>From the map: opens the quest, starts it with the saved party and waits for the battle to begin.</summary>
		public static void StartQuestBattle(this Game _game, int _questId)
		{
			_game.OpenQuest(_questId);
			_game.Typed("QuestDetailUIView.QuestStart");
			_game.Await(() => _game.Player.Find<PartyFormation>() != null && _game.Player.Find<PartyFormation>().IsInitialized, "the party formation");
			_game.Typed("PartyFormation.OnStartButton");
			_game.WaitForBattle();
		}

		/// <summary>Waits until the battle scene's first wave has begun.</summary>
		public static void WaitForBattle(this Game _game)
		{
			_game.WaitFor(SceneManager.SceneId.QUEST_BATTLE);
			_game.Await(() => BattleController.Instance != null && BattleController.Instance.model != null && BattleController.Instance.model.currentPhase == BattleConst.QuestBattlePhase.BATTLE_WAVE, "the first wave");
		}

		/// <summary>Turns the battle's auto play on with its button (the setting outlives a battle).</summary>
		public static void TurnOnAuto(this Game _game)
		{
			if (!BattleController.Instance.model.autoPlay)
			{
				_game.Typed("BattleUIView.OnAutoButton");
			}
			Assert.True(BattleController.Instance.model.autoPlay);
		}

		/// <summary>Waits until the battle's result shows its Next button.</summary>
		public static BattleResultUIView WaitForResult(this Game _game)
		{
			BattleUIView ui = BattleController.Instance.uiView;
			_game.Await(() => ui.resultView != null && ui.resultView.transform.Find(ui.resultView.winOrFailedNext()).gameObject.activeSelf, "the battle's result");
			return ui.resultView;
		}

		private static string winOrFailedNext(this BattleResultUIView _view)
		{
			return _view.transform.Find("Win").gameObject.activeSelf ? "Win/ButtnNext" : "Failed/ButtnNext";
		}

		/// <summary>
		/// Opens the arena party against a rival of the arena board (as the arena screen, which has
		/// no main class, would), forms it with the characters and starts the battle.
		/// </summary>
		public static void StartArenaBattle(this Game _game, int _rivalId, string _rivalName, int _rivalRanking, params int[] _characterIds)
		{
			_game.Typed("scene Party party_id=" + CommonConst.PARTY_ID_ARENA + " playerId=" + _rivalId + " playerName=" + _rivalName + " ranking=" + _rivalRanking
				+ " iconId=10101 frameId=1 interval=600 own_ranking=0 questId=0");
			_game.WaitFor(SceneManager.SceneId.PARTY);
			_game.Await(() => _game.Player.Find<PartyFormation>() != null && _game.Player.Find<PartyFormation>().IsInitialized, "the arena party");
			foreach (int characterId in _characterIds)
			{
				_game.Tap("icon_character_" + characterId + "_1");
			}
			_game.Typed("PartyFormation.OnStartButton");
			_game.Await(() => _game.Scene == SceneManager.SceneId.QUEST_BATTLE, "the battle scene");
		}

		/// <summary>Marks quests cleared with three stars (as if played before).</summary>
		public static void Clear(this GameServer.Player _player, params int[] _questIds)
		{
			foreach (int questId in _questIds)
			{
				_player.QuestStars[questId] = 3;
			}
		}
	}
}
