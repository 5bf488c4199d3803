/*
 * Opens the _TestLuaMain scene after log-in and checks, through log lines, that its Lua script ran
 * Awake and Start and received the server-time reply. The second test leaves the scene and sends a
 * server-time request directly, so a handler left behind would show as a new log line.
 */
using System.Linq;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The Lua bridge and its smoke-test scene _TestLuaMain.</summary>
	public class LuaTests
	{
		[Fact]
		public void TestLuaSceneScriptRunsAndReceivesItsPacket()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();

				game.OpenScene("_TestLuaMain");

				Assert.True(game.WaitForLog("[_TestLuaMain] server time"));
				Assert.True(game.Logged("[_TestLuaMain] Awake _TestLuaMain"));
				Assert.True(game.Logged("[_TestLuaMain] Start"));
			}
		}
	
		[Fact]
		public void ALeftSceneScriptNoLongerReceivesItsPackets()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("_TestLuaMain");
				Assert.True(game.WaitForLog("[_TestLuaMain] server time"));

				game.OpenScene("Home", SceneManager.SceneId.HOME);
				// Lines logged before leaving are counted, so only later lines could change the
				// total.
				int before = game.Player.Log.Count(l => l.Contains("[_TestLuaMain] server time"));
				// The request goes straight through the network layer, with no scene asking for
				// it.
				Network.Instance.GameServer.Send2(PacketMessage.Create(Saga.PacketConst.PK_GENERAL_GET_SERVER_TIME, null));
				game.Player.RunFor(1f);

				Assert.Equal(before, game.Player.Log.Count(l => l.Contains("[_TestLuaMain] server time")));
			}
		}
	}
}
