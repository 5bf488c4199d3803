using System.IO;
using System.Linq;
using GameServer;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Resource download (J009, J124, J125) and the network layer's answers to failures (J127).</summary>
	public class ResourceTests
	{
		[Fact]
		public void AChangedBundleIsDownloadedAgainAtTheNextStart()
		{
			string bundles = Path.Combine(Path.GetTempPath(), "saga-bundles-" + System.Guid.NewGuid().ToString("N"));
			CopyFolder(new ServerSettings().BundlesPath, bundles);
			using (Game game = new Game(new ServerSettings { BundlesPath = bundles }))
			{
				game.LogInToHome();
				Assert.Equal("{0} minutes ago", I18n.Instance.t("minutes_ago"));

				string main = Path.Combine(bundles, "Localized", "ja", "Text", "main.txt");
				File.WriteAllLines(main, File.ReadAllLines(main).Select(l => l.StartsWith("minutes_ago\t") ? "minutes_ago\t{0} min. ago" : l));
				game.Servers.RebuildBundles();
				game.Restart();
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				Assert.Equal("{0} min. ago", I18n.Instance.t("minutes_ago"));
			}
		}

		[Fact]
		public void AFailedReplyShowsTheNetworkErrorWithItsPacketAndState()
		{
			ServerSettings settings = new ServerSettings();
			settings.ForcedStates[2201] = 2;
			using (Game game = new Game(settings))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.Tap("No");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("2201-2")));
			}
		}

		private static void CopyFolder(string _from, string _to)
		{
			foreach (string file in Directory.GetFiles(_from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(_to, Path.GetRelativePath(_from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}
	}
}
