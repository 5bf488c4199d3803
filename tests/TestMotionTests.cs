/*
 * Checks the TestMotion viewer in one long pass. The default stage loads and a character is
 * chosen. Its star, speed and camera controls are changed and a skill plays. Finally a character
 * the account lacks is added on the server and shown.
 */
using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The motion viewer TestMotion: its character, star, speed, camera, stage and skill controls, and adding a character.</summary>
	public class TestMotionTests
	{
		[Fact]
		public void TheViewerShowsAChosenCharacterOnAStageAndAddsOneTheAccountLacks()
		{
			using (Game game = new Game())
			{
				game.LogInToHome();
				game.OpenScene("TestMotion", SceneManager.SceneId.TEST_MOTION);
				TestMotion motion = game.Player.Find<TestMotion>();
				Assert.True(game.Player.RunUntil(() => motion.battleWorldView.transform.childCount > 0));
				// The stage is battleWorldView's first child, and its clone suffix is removed
				// before the name is compared.
				Assert.Equal("field_coop_501", motion.battleWorldView.transform.GetChild(0).name.Replace("(Clone)", string.Empty));

				game.Typed("TestMotion.OnSelectionPanel 0");
				game.Tap("102");
				// The star is changed once the chosen character shows, as a player sees it.
				System.Func<int, bool> shows = _star => Object.FindObjectsOfType<CharacterBaseView>().Any(v => v.characterBaseModel != null && v.characterBaseModel.info.characterId == 102 && v.characterBaseModel.info.DisplayLevel == _star);
				// The check matches a view with character 102 at the given DisplayLevel and skips
				// views that have no model.
				Assert.True(game.Player.RunUntil(() => shows(1)));
				game.Typed("TestMotion.OnClickRight");
				// The star goes from 1 to 2 at once, while the view catches up later and is
				// checked after the speed and camera changes.
				Assert.Equal(2, motion.star);
				// The slider is set directly, then OnChangeSpeed copies its value into the text as
				// 0.5.
				motion.sliderSpeed.value = 0.5f;
				game.Typed("TestMotion.OnChangeSpeed");
				Assert.Equal("0.5", motion.textSpeed.text);
				game.Typed("TestMotion.OnChangeCamera");
				Assert.Equal("カメラ移動\nXZ", GameObject.Find("UIRoot/ButtonMode/Text").GetComponent<UnityEngine.UI.Text>().text);
				Assert.True(game.Player.RunUntil(() => shows(2)));
				game.Tap("攻撃");
				game.Typed("TestMotion.OnSkill");
				// Three seconds let the skill play, and no loading screen may stay up afterwards.
				game.Player.RunFor(3);
				Assert.False(LoadingManager.Instance.IsShowLoading);

				Assert.False(game.ServerPlayer().Characters.ContainsKey(105));
				game.Typed("TestMotion.AddCharacter 105");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("追加しました")));
				Assert.True(game.ServerPlayer().Characters.ContainsKey(105));
				Assert.True(game.Player.RunUntil(() => Object.FindObjectsOfType<CharacterBaseView>().Any(v => v.characterBaseModel != null && v.characterBaseModel.info.characterId == 105)));
				// If any log line holds Exception, the whole log becomes the failure message.
				Assert.False(game.Logged("Exception"), string.Join("\n", game.Player.Log));
			}
		}
	}
}
