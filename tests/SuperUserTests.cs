using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The admin screen SuperUser (J115) and the stand-in's admin packets 100001-100034.</summary>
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
				Assert.True(game.Player.Tap("104"));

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
				game.Player.Call("SuperUser.ChangePage 3");

				game.Player.Call("type inputSearchWord ^1000[24]");
				game.Player.Call("SuperUser.NarrowDownItem");
				game.Player.RunFor(0.1f);

				Assert.True(game.ScreenShows("10002@Stamina drink"));
				Assert.True(game.ScreenShows("10004@EXP scroll"));
				Assert.False(game.ScreenShows("10003@Speed ticket"));
				game.Player.Call("SUAddItemUIView.OnClick");
				Assert.Equal("10002", UnityEngine.GameObject.Find("SuperUserMain/selectedItemIdText").GetComponent<UnityEngine.UI.InputField>().text);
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

				game.Player.Call("SuperUser.OnSendPacket 100007 num=5000");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_PLAYER_MODIFY_MANA")));
				Assert.Equal(mana + 5000, GameManager.GetPlayer().mana);
				game.Player.Tap("OK");

				game.Servers.Settings.ForcedStates[100007] = 4;
				game.Player.Call("SuperUser.OnSendPacket 100007 num=5000");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("アクセス権がありません")));
				Assert.Equal(mana + 5000, game.Servers.World.Accounts.Single().Player.Mana);
			}
		}

		[Fact]
		public void AnAdminButtonSendsItsFieldsAndRefusesAnEmptyOneOrANoughtId()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("SuperUser");
				UnityEngine.GameObject root = new UnityEngine.GameObject("AddCharacter");
				new UnityEngine.GameObject("Button").AddComponent<UnityEngine.UI.Button>().transform.SetParent(root.transform, false);
				AdminSocketButton button = root.AddComponent<AdminSocketButton>();
				UnityEngine.UI.InputField id = new UnityEngine.GameObject("id").AddComponent<UnityEngine.UI.InputField>();
				button.param.Add(id);
				button.packet = 100011;

				button.onClick();
				Assert.True(game.ScreenShows("数字を入力してください"));
				id.text = "0";
				button.onClick();
				Assert.True(game.ScreenShows("IDを入力してください"));
				id.text = "105";
				button.onClick();
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("PacketType:PK_DEBUG_CHARACTER_ADD_CHARACTER")));
				Assert.True(game.Servers.World.Accounts.Single().Player.Characters.ContainsKey(105));
			}
		}
	}
}
