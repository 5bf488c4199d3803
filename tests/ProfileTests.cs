/*
 * Drives the player's profile popup through a logged-in client and checks each edit both on the
 * screen and on the server's player record. Every test builds a Game in a using block, so the game
 * is disposed at the end. Each test opens the popup through OpenProfile before it touches any of
 * the popup's buttons. Edits go through the view's handlers called by name and through typed
 * fields, and RunUntil waits for the client to settle before the checks.
 */
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The player's own profile and its edits: name, comment, avatar, id copy and guild.</summary>
	public class ProfileTests
	{
		/// <summary>
		/// Logs in, calls the home screen's player-info handler and asserts that the popup view
		/// exists. A failed open therefore stops the test here rather than at some later step.
		/// </summary>
		private static void OpenProfile(Game _game)
		{
			_game.LogInToHomeScreen();
			_game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
			Assert.True(_game.Player.RunUntil(() => _game.Player.Find<PlayerInformationUIView>() != null));
		}

		[Fact]
		public void TheProfileShowsThePlayer()
		{
			using (Game game = new Game())
			{
				OpenProfile(game);
				// The id, the exp still needed, the total power the server computes and the guild
				// line must all be on screen at once.
				Assert.True(game.ScreenShows(game.ServerPlayer().PlayerId.ToString()));
				Assert.True(game.ScreenShows("100 EXP to next level"));
				Assert.True(game.ScreenShows(GameServer.Social.TotalPower(game.ServerPlayer()).ToString()));
				Assert.True(game.ScreenShows("No guild"));

				// The popup's backdrop takes a touch on HOME's banner behind it, and closes the popup.
				Assert.EndsWith("took the touch", game.Player.Call("tap banner_home_1"));
				// Two seconds give the popup time to close before the test looks for its view.
				game.Player.RunFor(2f);
				Assert.Null(game.Player.Find<PlayerInformationUIView>());
				Assert.Equal(SceneManager.SceneId.HOME, game.Scene);
			}
		}

		[Fact]
		public void ANameTooLongIsRefusedAndAGoodOneIsKept()
		{
			using (Game game = new Game())
			{
				OpenProfile(game);
				game.Player.Call("PlayerInformationUIView.EditPlayerName");
				// The twenty-letter name is twice the ten-character limit the dialog names, so the
				// name is refused and the server keeps the default "Player".
				game.Player.Call("type inputNameField Alexandrina Victoria");
				game.Player.Call("PlayerInformationUIView.ChangePlayerName");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Please use 10 characters or fewer.")));
				game.Tap("OK");
				Assert.Equal("Player", game.ServerPlayer().Name);

				game.Player.Call("PlayerInformationUIView.EditPlayerName");
				game.Player.Call("type inputNameField Rin");
				game.Player.Call("PlayerInformationUIView.ChangePlayerName");
				// Waiting on the client's own player name ensures the server has answered before
				// the server record and the screen texts are checked.
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().name == "Rin"));
				Assert.Equal("Rin", game.ServerPlayer().Name);
				Assert.DoesNotContain("Player", game.Player.ScreenTexts());
			}
		}

		[Fact]
		public void TheServerRefusesNgWordsAndBlankNames()
		{
			using (Game game = new Game())
			{
				OpenProfile(game);
				game.Player.Call("PlayerInformationUIView.EditPlayerName");
				game.Player.Call("type inputNameField Cheater");
				game.Player.Call("PlayerInformationUIView.ChangePlayerName");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The text has words that cannot be used.")));
				game.Tap("OK");

				game.Player.Call("PlayerInformationUIView.EditPlayerName");
				// Player.Type takes the text as its own argument, so the field holds exactly three
				// spaces.
				game.Player.Type("inputNameField", "   ");
				game.Player.Call("PlayerInformationUIView.ChangePlayerName");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The text cannot be only spaces.")));
				// Neither refusal changed the name on the server.
				Assert.Equal("Player", game.ServerPlayer().Name);
			}
		}

		[Fact]
		public void ANewCommentShowsOnTheProfile()
		{
			using (Game game = new Game())
			{
				OpenProfile(game);
				game.Player.Call("PlayerInformationUIView.EditComment");
				game.Player.Call("type inputCommentField Looking for a guild");
				game.Player.Call("PlayerInformationUIView.ChangeComment");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Looking for a guild")));
				Assert.Equal("Looking for a guild", game.ServerPlayer().Comment);
			}
		}

		[Fact]
		public void APickedFaceBecomesTheAvatar()
		{
			using (Game game = new Game())
			{
				OpenProfile(game);
				game.Player.Call("PlayerInformationUIView.ShowAvatorEditor");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<AvatarEditorUIView>() != null));
				// The owned faces show; the second look of a character still at its first can't be picked.
				game.Tap("icon_character_102_1");
				game.Tap("icon_character_102_2");
				game.Tap("buttonDecide");
				// 10201 is the first face tapped, and the second tap left it unchanged. The editor
				// closes after Decide.
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().iconId == 10201));
				Assert.Equal(10201, game.ServerPlayer().IconId);
				Assert.True(game.Player.RunUntil(() => game.Player.Find<AvatarEditorUIView>() == null));
			}
		}

		[Fact]
		public void ThePlayerIdIsCopiedAndTheGuildButtonLeavesForTheGuild()
		{
			using (Game game = new Game())
			{
				OpenProfile(game);
				game.Player.Call("PlayerInformationUIView.CopyPlayerId");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Copied.")));
				// The id must reach the system clipboard as the same digits the server holds.
				Assert.Equal(game.ServerPlayer().PlayerId.ToString(), GUIUtility.systemCopyBuffer);
				game.Tap("OK");

				game.Player.Call("PlayerInformationUIView.EditGuild");
				Assert.True(game.Reaches(SceneManager.SceneId.GUILD));
			}
		}
	}
}
