using System.Linq;
using Saga;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>J130: each scene sets its music, which the sound player loads and plays.</summary>
	public class SoundTests
	{
		[Fact]
		public void StartPlaysTheThemeAndHomeItsOwnMusic()
		{
			using (Game game = new Game())
			{
				game.Player.RunFor(0.5f);
				Assert.Equal(SoundPlayer.BGM.MAIN_THEMA, SoundPlayer.Instance.currentBGM);
				Assert.Contains(SoundPlayer.Instance.GetComponentsInChildren<AudioSource>(true), s => s.isPlaying && s.clip.name == "main_thema");

				game.LogInToHome();
				Assert.Equal(SoundPlayer.BGM.HOME, SoundPlayer.Instance.currentBGM);
				Assert.Contains(SoundPlayer.Instance.GetComponentsInChildren<AudioSource>(true), s => s.clip != null && s.clip.name == "home_loop");
			}
		}
	}
}
