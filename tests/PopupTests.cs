/*
 * Opens popups directly through their static Show methods, some without logging in. It checks
 * their texts and that their callbacks report the tapped choice. Taps go through the harness, and
 * RunUntil waits for a popup to leave the scene.
 */
using System.Collections.Generic;
using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Popups whose opener the code does not name: server choice, help, common, character list, lending, follow after a quest.</summary>
	public class PopupTests
	{
		[Fact]
		public void TheServerChoiceReportsTheTappedServer()
		{
			using (Game game = new Game())
			{
				// Runs half a second before the popup, with no log-in.
				game.Player.RunFor(0.5f);
				string chosen = null;
				ServerSelectDialog.Show(new Dictionary<string, string> { { "local", "ws://127.0.0.1" }, { "staging", "ws://127.0.0.2" } }, "Servers", (_sender, _result) =>
				{
					// The callback records the dialog's server key on OK and "none" on any other
					// result.
					chosen = _result == MessageBoxConst.MsgBoxResult.OK ? ((ServerSelectDialog)_sender).serverKey : "none";
				});
				Assert.True(game.ScreenShows("local"));
				game.Typed("ScrollItemServer.OnSelect@staging");
				// The choice is checked right after the tap, so the callback must have run by
				// then.
				Assert.Equal("staging", chosen);
				Assert.True(game.Player.RunUntil(() => Object.FindObjectOfType<ServerSelectDialog>() == null));
			}
		}

		[Fact]
		public void HelpAndCommonPopupsShowTheirTextsAndClose()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				HelpPopup.Show("Help", "How to play");
				Assert.True(game.ScreenShows("How to play"));

				// Loads the help panel prefab and adds UIHelpPopup to it.
				UIHelpPopup panel = Object.Instantiate(Resources.Load<GameObject>("UI/HelpPanel")).AddComponent<UIHelpPopup>();
				panel.Show("Arena", "Win to climb.");
				Assert.True(game.ScreenShows("Win to climb."));
				panel.Hide();
				Assert.False(panel.gameObject.activeSelf);

				bool closed = false;
				// The closing callback sets closed, and the OK tap must have run it.
				CommonPopup.Show().SetContents("Notice", "Maintenance tonight.", () => closed = true);
				Assert.True(game.ScreenShows("Maintenance tonight."));
				game.Tap("OkButton");
				Assert.True(closed);
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Maintenance tonight.")));
			}
		}

		[Fact]
		public void TheCharacterListReportsTheTappedCharacterAndCloses()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				Character picked = null;
				// The first callback reports the tapped character, and the second does nothing.
				CharacterListPopup.Show(_character => picked = _character, _character => { });
				game.Tap("icon_character_102_1");
				Assert.Equal(102, picked.characterId);
				Assert.True(game.Player.RunUntil(() => Object.FindObjectOfType<CharacterListPopup>() == null));
			}
		}

		[Fact]
		public void TheLendingPopupsConfirmAndShowTheReward()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				// Loads the rental texts and waits until they are loaded before the popups use
				// them.
				I18n.Instance.Load("rental");
				Assert.True(game.Player.RunUntil(() => I18n.Instance.IsLoaded("rental")));
				Character lent = null;
				RentalRegistConfirm.Show(RentalRegistConfirm.Type.SET, GameManager.Instance.charactersHolder.Get(101), _character => lent = _character);
				Assert.True(game.ScreenShows("Lend this character?"));
				game.Tap("Ok");
				Assert.Equal(101, lent.characterId);

				RentalRegistConfirm.Show(RentalRegistConfirm.Type.UNSET, GameManager.Instance.charactersHolder.Get(101), _character => { });
				Assert.True(game.ScreenShows("Stop lending this character?"));
				// Last() takes the newest confirm, the unset one. Its Cancel button is found even
				// while inactive and must be hidden.
				Assert.False(Object.FindObjectsOfType<RentalRegistConfirm>().Last().GetComponentsInChildren<Transform>(true).Single(t => t.name == "Cancel").gameObject.activeSelf);

				RentalReward.Show(SimpleJSON.JSON.Parse("{\"type\": 5, \"id\": 4, \"amount\": 30}"), 12);
				game.WaitForText("Rental medal");
				Assert.True(game.ScreenShows("x30"));
				Assert.True(game.ScreenShows("18"));
			}
		}

		[Fact]
		public void TheFollowAskedAfterAQuestFollowsAndShowsTheCount()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				GameServer.World world = game.Servers.World;
				// Dax (900004) is built from the server's JSON, the way the client would receive
				// him.
				OtherPlayer dax = new OtherPlayer(SimpleJSON.JSON.Parse(GameServer.Json.Serialize(GameServer.Social.ToJson(world, GameServer.Social.Find(world, 900004), game.ServerPlayer(), false))));
				FollowConfirmPopup.Show(dax);
				Assert.True(game.ScreenShows("Just started!"));
				game.Tap("ButtonOK");
				game.WaitForText("You are now following Dax.");
				// Following Dax brings the count to 1 of 30, and the server lists him among the
				// follows.
				Assert.True(game.ScreenShows("Following: 1/30"));
				Assert.Contains(900004, game.ServerPlayer().Follows);
			}
		}
	}
}
