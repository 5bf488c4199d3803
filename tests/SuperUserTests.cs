/*
 * Exercises the SuperUser admin scene after a normal log-in. Its controls are driven through
 * Player.Call, using a handler name and arguments, or by tapping labelled buttons. Each answer is
 * checked twice: on screen, where a popup names the PacketType that came back, and in the server
 * world's single account. Server refusals are forced through Servers.Settings.ForcedStates, keyed
 * by packet number. Every test runs LogInToHome before OpenScene, because the admin packets act on
 * the logged-in player.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The admin screen SuperUser and the stand-in's admin packets 100001-100034.</summary>
	public class SuperUserTests
	{
		[Fact]
		public void PickingALackingCharacterAddsItToThePlayer()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");

				game.Player.Call("SuperUser.OnSelectCharacterId");
				// Tapping 104 picks that id from the character list. The popup, the server account
				// and the client's charactersHolder must all then show it.
				game.Tap("104");

				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_CHARACTER_ADD_CHARACTER")));
				Assert.True(game.Servers.World.Accounts.Single().Player.Characters.ContainsKey(104));
				Assert.NotNull(GameManager.Instance.charactersHolder.Get(104));
			}
		}
	
		[Fact]
		public void ItemSearchNarrowsTheListAndARowSelectsItsItem()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				// Page 3 holds the item list. The search word acts as a regular expression, so
				// ^1100[24] keeps ids 11002 and 11004 and drops 11001.
				game.Player.Call("SuperUser.ChangePage 3");

				game.Player.Call("type inputSearchWord ^1100[24]");
				game.Player.Call("SuperUser.NarrowDownItem");
				// A tenth of a second lets the list rebuild before its texts are read.
				game.Player.RunFor(0.1f);

				Assert.True(game.ScreenShows("11002@Stamina drink"));
				Assert.True(game.ScreenShows("11004@EXP scroll"));
				Assert.False(game.ScreenShows("11001@Potion"));
				// Clicking the row puts its id, 11002, into the selected id field.
				game.Player.Call("SUAddItemUIView.OnClick");
				Assert.Equal("11002", UnityEngine.GameObject.Find("SuperUserMain/selectedItemIdText").GetComponent<UnityEngine.UI.InputField>().text);
			}
		}

		[Fact]
		public void AnAdminAnswerUpdatesThePlayerAndADeniedOneSaysSo()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				int mana = GameManager.GetPlayer().mana;

				// OnSendPacket takes the packet number followed by name=value fields. Here 100007
				// with num=5000 raises mana by 5000 on client and server, so 1200 would become
				// 6200.
				game.Player.Call("SuperUser.OnSendPacket 100007 num=5000");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_PLAYER_MODIFY_MANA")));
				Assert.Equal(mana + 5000, GameManager.GetPlayer().mana);
				game.Tap("OK");

				// Forcing state 4 on 100007 makes the server refuse it. The denial text shows and
				// server mana stays at mana + 5000, the value after the first send.
				game.Servers.Settings.ForcedStates[100007] = 4;
				game.Player.Call("SuperUser.OnSendPacket 100007 num=5000");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("アクセス権がありません")));
				Assert.Equal(mana + 5000, game.Servers.World.Accounts.Single().Player.Mana);
			}
		}

		[Fact]
		public void PaidGemsAreDeniedUnlessTheServerAllowsThem()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");

				// With default settings the server refuses 100009, so GemPaid stays 0.
				game.Player.Call("SuperUser.OnSendPacket 100009 num=200");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("アクセス権がありません")));
				Assert.Equal(0, game.Servers.World.Accounts.Single().Player.GemPaid);
			}
		}

		[Fact]
		public void AnAdminButtonSendsItsFieldsAndRefusesAnEmptyOneOrANoughtId()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");

				// The button reads its id field. An empty field gives one message and 0 gives
				// another, and only 2 is sent. Each message is closed with OK before the next tap.
				game.Tap("PK_DEBUG_PLAYER_MODIFY_ICON_FRAME");
				Assert.True(game.ScreenShows("数字を入力してください"));
				game.Tap("OK");
				game.Player.Call("type id 0");
				game.Tap("PK_DEBUG_PLAYER_MODIFY_ICON_FRAME");
				Assert.True(game.ScreenShows("IDを入力してください"));
				game.Tap("OK");
				game.Player.Call("type id 2");
				game.Tap("PK_DEBUG_PLAYER_MODIFY_ICON_FRAME");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_PLAYER_MODIFY_ICON_FRAME")));
				Assert.Equal(2, game.Servers.World.Accounts.Single().Player.IconFrameId);
			}
		}
	
		[Fact]
		public void AdminPresentsGoToTheBoxSilentlyAndAreCleared()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				GameServer.Player player = game.Servers.World.Accounts.Single().Player;
				// Presents are cleared first so that the counts below hold only what the two
				// packets add.
				player.Presents.Clear();

				game.Player.Call("SuperUser.OnSendPacket 100030 type=3 id=10001 num=2");
				game.Player.Call("SuperUser.OnSendPacket 100034");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_INBOX_SEND_ALL_ORB")));
				// 100030 adds type 3, id 10001, amount 2 without a popup of its own, so only the
				// send-all answer shows.
				Assert.DoesNotContain(game.Player.ScreenTexts(), t => t.EndsWith("PacketType:PK_DEBUG_INBOX_SEND"));
				Assert.Equal(2, player.Presents.Single(p => p.Content.Id == 10001).Content.Amount);
				// Integer division by 10000 picks ids 610000 to 619999, and seven of these are
				// expected from the send-all packet.
				Assert.Equal(7, player.Presents.Count(p => p.Content.Id / 10000 == 61));

				game.Player.Call("SuperUser.OnSendPacket 100027");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_INBOX_REMOVE_ALL")));
				// 100027 removes every present, leaving the server's list empty.
				Assert.Empty(player.Presents);
			}
		}
	
		[Fact]
		public void MaxManaAndGemsComeFromTheCommonMasterAndTheServerKeepsTheLimit()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				// The limits come from the client's common master data, which is what the max
				// buttons use to fill the fields.
				CommonMaster.MasterData limits = GameManager.Instance.master.CommonMaster.Data;

				game.Player.Call("SuperUser.OnMaxMana");
				game.Player.Call("SuperUser.OnMaxGem");
				string mana = UnityEngine.GameObject.Find("SuperUserMain/Page0/PK_DEBUG_PLAYER_MODIFY_MANA/num").GetComponent<UnityEngine.UI.InputField>().text;
				string gems = UnityEngine.GameObject.Find("SuperUserMain/Page0/PK_DEBUG_PLAYER_MODIFY_GEM_FREE/num").GetComponent<UnityEngine.UI.InputField>().text;
				Assert.Equal(limits.MANA_LIMIT.ToString(), mana);
				// The gem field holds the room left, GEM_LIMIT minus the current free gems, so a
				// limit of 3000 with 500 free gives 2500.
				Assert.Equal((limits.GEM_LIMIT - GameManager.GetPlayer().gemFree).ToString(), gems);

				game.Tap("PK_DEBUG_PLAYER_MODIFY_MANA");
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().mana == limits.MANA_LIMIT));
				game.Tap("OK");
				game.Tap("PK_DEBUG_PLAYER_MODIFY_GEM_FREE");
				// After the free-gem packet, free and paid gems together must reach the limit.
				Assert.True(game.Player.RunUntil(() => GameManager.GetPlayer().gemFree + GameManager.GetPlayer().gemPaid == limits.GEM_LIMIT));
			}
		}
	}
}
