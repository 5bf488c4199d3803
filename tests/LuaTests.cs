using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The Lua bridge (J126) and its smoke-test scene _TestLuaMain (J118).</summary>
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
	}
}
