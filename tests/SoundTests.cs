using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Each scene sets its music, which the sound player loads and plays.</summary>
	public class SoundTests
	{
		[Fact]
		public void StartPlaysTheThemeAndHomeItsOwnMusic()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				Assert.Equal(SoundPlayer.BGM.MAIN_THEMA, SoundPlayer.Instance.currentBGM);
				AudioSource theme = SoundPlayer.Instance.GetComponentsInChildren<AudioSource>(true).Single(s => s.clip != null && s.clip.name == "main_thema");
				// The music loops: it still plays once its clip has run through.
				game.Player.RunFor(theme.clip.length + 0.5f);
				Assert.True(theme.isPlaying);

				game.LogInToHome();
				Assert.Equal(SoundPlayer.BGM.HOME, SoundPlayer.Instance.currentBGM);
				AudioSource home = SoundPlayer.Instance.GetComponentsInChildren<AudioSource>(true).Single(s => s.clip != null && s.clip.name == "home_loop");
				game.Player.RunFor(home.clip.length + 0.5f);
				Assert.True(home.isPlaying);
			}
		}
	}
}
