using System.Linq;
using GameServer;
using Saga;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The guild scene (J086-J099, J101) against the stand-in guild server, with a second player where a job needs one.</summary>
	public class GuildTests
	{
		/// <summary>Logs in and opens the guild scene from HOME.</summary>
		private static Game OpenGuild(ServerSettings _settings = null)
		{
			Game game = new Game(_settings);
			game.LogInToHome();
			game.Player.Call("HomeMain.PressGuildButton");
			game.WaitFor(SceneManager.SceneId.GUILD);
			return game;
		}

		private static GuildWorld Guilds(Game _game)
		{
			return GuildWorld.Of(_game.Servers.World);
		}

		private static GameServer.Player Me(Game _game)
		{
			return _game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
		}

		[Fact]
		public void CreatingAGuildMakesThePlayerItsMaster()
		{
			using (Game game = OpenGuild()) {
				game.Player.Call("GuildMain.ShowGenerate");
				game.Player.Call("GuildGenerateUIView.EditGuildName");
				Wiring.Field<InputField>(game.Player.Find<GuildGenerateUIView>(), "inputField").text = "Knights";
				game.Player.Call("GuildGenerateUIView.ChangeGuildName");
				game.Player.Call("GuildGenerateUIView.ShowActivityPopup");
				game.Player.RunFor(0.2f);
				Assert.True(game.Player.Tap("Every day"));
				game.Player.Call("GuildGenerateUIView.CreateGuild");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("The guild was created.")));
				game.Player.Call("UIRecommend.OnOk");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Player joined Knights.")), string.Join("|", game.Player.ScreenTexts()) + string.Join("\n", game.Player.Log.TakeLast(30)));

				GuildRecord guild = Guilds(game).Guilds.Values.Single();
				Assert.Equal("Knights", guild.Name);
				Assert.Equal(1, guild.CfgActivity);
				Assert.Equal(GuildRoleId.MASTER, guild.Member(Me(game).PlayerId).Role);
				Assert.True(game.ScreenShows("1/30"));
				Assert.Equal(GuildConst.ROLE.MASTER, GameManager.GetGuild().playerRole);
			}
		}
	}
}
