/*
 * Opens debug scenes and dialogs through typed commands and checks their effects: saved accounts
 * in both storages, fog settings and cached sprites, animator states, and a server choice
 * callback. Each test waits for the scene's main object, found by name, before calling into it.
 */
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>The debug windows and scenes: the account window, the effect test scene, the win-pose test and the server choice</summary>
	public class DebugToolTests
	{
		[Fact]
		public void AccountWindowShowsChangesAndClearsTheSavedAccount()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				int playerId = GameManager.GetPlayer().playerId;
				game.Player.Call("scene AccountDebugWindow");
				Assert.True(game.Player.RunUntil(() => game.Player.Find("AccountDebugWindow") != null));
				// The window must show the logged-in id under both labels, which match the two
				// storages checked below.
				Assert.True(game.ScreenShows("[揮発] PID:" + playerId));
				Assert.True(game.ScreenShows("[不揮発] PID:" + playerId));

				game.Player.Call("type playerIDText 4321");
				// The change button writes the typed id into both storages at once; each is loaded
				// fresh to check.
				game.Player.Call("AccountDebugWindow.OnPIDChangeButton");
				Assert.Equal(4321, Account.LoadFromVolatileStorage().playerId);
				Assert.Equal(4321, Account.LoadFromInvolatileStorage().playerId);
				Assert.True(game.ScreenShows("[不揮発] PID:4321"));

				game.Player.Call("AccountDebugWindow.OnAccountClearButton");
				// Clearing empties both storages, again read back fresh.
				Assert.True(Account.LoadFromVolatileStorage().isEmpty);
				Assert.True(Account.LoadFromInvolatileStorage().isEmpty);
			}
		}
	
		[Fact]
		public void EffectSceneSetsItsFogAndLoadsItsSpriteSheet()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.Player.Call("scene _TestEffectMain");
				Assert.True(game.Player.RunUntil(() => game.Player.Find("_TestEffectMain") != null));
				// One second lets the scene finish starting, which sets black fog ending at 60.
				game.Player.RunFor(1f);

				Assert.Equal(UnityEngine.Color.black, ShaderSetting.fogColor);
				Assert.Equal(60f, ShaderSetting.fogEnd);
				Assert.True(game.Player.RunUntil(() => ResourceManager.Instance.IsCached("additional/images/icon_quest_001")));
				Assert.False(game.Logged("Exception"));
				game.Player.Call("_TestEffectMain.ReloadScene");
				// Reloading the scene switches the fog color to red.
				Assert.Equal(UnityEngine.Color.red, ShaderSetting.fogColor);
			}
		}
	
		[Fact]
		public void WinPoseTestTriggersTheCharactersAndTheCamera()
		{
			using (Game game = new Game())
			{
				game.Player.Call("scene _CreateAnimation");
				Assert.True(game.Player.RunUntil(() => game.Player.Find("_CreateAnimation") != null));
				game.Player.RunFor(0.1f);

				game.Player.Call("_CreateAnimation.OnWin2");
				game.Player.RunFor(0.1f);

				UnityEngine.GameObject main = game.Player.Find("_CreateAnimation").gameObject;
				// OnWin2 must put chr101_1 into its win state and the camera into onWin2, both on
				// animator layer 0.
				Assert.True(main.transform.Find("chr101_1").GetComponent<UnityEngine.Animator>().GetCurrentAnimatorStateInfo(0).IsName("win"));
				Assert.True(main.transform.Find("mainCamera").GetComponent<UnityEngine.Animator>().GetCurrentAnimatorStateInfo(0).IsName("onWin2"));
				Assert.False(game.Logged("Exception"));
			}
		}
	
		[Fact]
		public void ServerChoiceReportsThePickedServer()
		{
			using (Game game = new Game())
			{
				// Half a second lets the client start before the dialog is shown over it.
				game.Player.RunFor(0.5f);
				string picked = null;
				ServerSelectDialog.Show(new System.Collections.Generic.Dictionary<string, string> { { "dev", "ws://127.0.0.1:1" }, { "staging", "ws://127.0.0.1:2" } }, "Server",
					(_sender, _result) => picked = ((ServerSelectDialog)_sender).serverKey);
				game.Player.RunFor(0.2f);

				game.Tap("staging");
				game.Player.RunFor(0.2f);
				Assert.Equal("staging", picked);
			}
		}
	}
}
