/*
 * Drives party formation from the home screen's coop badge or from a quest's start button. It
 * picks characters and helpers by tapping their icons or names, then checks what the server saved
 * or started. The quest tests play the battle on auto so that the win's helper reward reaches the
 * server.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Party formation: forming and saving a party, picking a helper for a quest.</summary>
	public class PartyTests
	{
		[Fact]
		public void TheFormedPartyIsSavedWhenItSetsOut()
		{
			using (Game game = new Game())
			{
				game.LogInToHomeScreen();
				// Waits up to 10 for the coop badge to appear.
				Assert.True(game.Player.RunUntil(() => game.CoopBadge().activeSelf, 10));
				game.Tap("connectBadge");
				game.WaitFor(SceneManager.SceneId.PARTY);
				game.Expect(() => game.Player.Find<PartyFormation>().IsInitialized, "the party formation");

				game.Tap("icon_character_103_1");
				// Tapping 103 and then 101 fills the slots in that order.
				game.Tap("icon_character_101_1");
				game.Player.Call("PartyFormation.OnStartButton");

				// Some party other than slot 1 must be saved as exactly 103 then 101. Slot 1 keeps
				// 101, 102, 103.
				game.Expect(() => game.Servers.Change(_world => game.ServerPlayer().Parties.Any(_party => _party.Key != 1 && _party.Value.SequenceEqual(new[] { 103, 101 }))), "the party saved in slot order");
				Assert.Equal(new[] { 101, 102, 103 }, game.ServerPlayer().Parties[1]);
			}
		}

		[Fact]
		public void AHelperPickedForAQuestGoesIntoTheBattle()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap();
				game.OpenQuest(1001001);
				game.Typed("QuestDetailUIView.QuestStart");
				game.Expect(() => game.Player.Find<PartyFormation>() != null && game.Player.Find<PartyFormation>().IsInitialized, "the party formation");

				game.Typed("UIScrollUnitContainer.ShowMercenaryArea");
				// The seeded players lend their first characters: Aria (900001) her 101.
				game.Tap("Aria");
				// The battle runs with the helper recorded on the server's current quest, while
				// the party itself stays 101, 102, 103.
				game.Player.Call("PartyFormation.OnStartButton");
				game.WaitForBattle();

				Assert.Equal(900001, game.ServerPlayer().CurrentQuest.RentalPlayerId);
				Assert.Equal(101, game.ServerPlayer().CurrentQuest.RentalCharacterId);
				Assert.Equal(new[] { 101, 102, 103 }, game.ServerPlayer().CurrentQuest.Party);

				// The won quest brings the helper's reward in friend points (gold medals, 1305).
				int gold = game.ServerPlayer().TokenAmount(5001);
				game.TurnOnAuto();
				Assert.True(game.WaitForResult().transform.Find("Win").gameObject.activeSelf);
				game.Expect(() => game.ServerPlayer().TokenAmount(5001) == gold + 10, "the helper's reward in gold medals");
				game.Player.RunFor(1f);
				// After the win, no error with code 1305-2 may show.
				Assert.False(game.ScreenShows("A network error occurred. 1305-2"));
			}
		}

		[Fact]
		public void ABlockedPlayerLendsNoHelperAndASecondPickReplacesTheFirst()
		{
			using (Game game = new Game())
			{
				game.OpenQuestMap();
				// Blocking 900002 drops that player's helper from the list.
				game.ServerPlayer().Blocks.Add(900002);
				game.OpenQuest(1001001);
				game.Typed("QuestDetailUIView.QuestStart");
				game.Expect(() => game.Player.Find<PartyFormation>() != null && game.Player.Find<PartyFormation>().IsInitialized, "the party formation");
				game.Typed("UIScrollUnitContainer.ShowMercenaryArea");
				game.Player.RunFor(0.2f);

				// Helpers are the icons whose character belongs to a player id of 900000 or more.
				CharacterIcon[] helpers = UnityEngine.Object.FindObjectsOfType<CharacterIcon>().Where(_icon => _icon.character != null && _icon.character.ownerPlayerId >= 900000).ToArray();
				Assert.Equal(new[] { 900001, 900003, 900004, 900005 }, helpers.Select(_icon => _icon.character.ownerPlayerId).OrderBy(_id => _id));
				game.Tap("Aria");
				// A second pick replaces the first: the quest starts with Cleo (900003) and her
				// 102.
				game.Tap("Cleo");
				game.Player.Call("PartyFormation.OnStartButton");
				game.WaitForBattle();

				Assert.Equal(900003, game.ServerPlayer().CurrentQuest.RentalPlayerId);
				Assert.Equal(102, game.ServerPlayer().CurrentQuest.RentalCharacterId);
			}
		}
	}
}
