/*
 * Starts the game against its own servers and checks how resources are fetched and how a failed
 * reply is shown. The first test starts the app twice on one device: between the starts it edits
 * one bundle, and it compares the server's GET log lines to show which files are fetched again.
 * The second test forces one reply into a failure state. CopyFolder gives the first test its own
 * copy of the bundles, so the edit never touches the shared set.
 */
using System.IO;
using System.Linq;
using GameServer;
using Saga;
using Xunit;

namespace Tests
{
	/// <summary>Resource download and the network layer's answers to failures.</summary>
	public class ResourceTests
	{
		[Fact]
		public void AChangedBundleIsDownloadedAgainAtTheNextStart()
		{
			// Each run gets a fresh folder, so CopyFolder never meets an existing file and the
			// edit below stays within this test.
			string bundles = Path.Combine(Path.GetTempPath(), "saga-bundles-" + System.Guid.NewGuid().ToString("N"));
			CopyFolder(new ServerSettings().BundlesPath, bundles);
			string world = bundles + "-world";
			System.Collections.Concurrent.ConcurrentQueue<string> fetched = new System.Collections.Concurrent.ConcurrentQueue<string>();
			// A factory, so each start gets new settings on the same bundle and world folders; the
			// log filter keeps only the server's GET lines.
			System.Func<ServerSettings> servers = () => new ServerSettings { BundlesPath = bundles, WorldPath = world,
				Log = _line => { if (_line.StartsWith("[res] GET")) fetched.Enqueue(_line); } };
			string device;
			using (Game game = new Game(servers()))
			{
				game.LogInToHome();
				Assert.Equal("{0} minutes ago", I18n.Instance.t("minutes_ago"));
				// Kept so that the second start runs on the same device data, with the bundles the
				// first start cached.
				device = game.DataPath;
			}

			string main = Path.Combine(bundles, "Localized", "ja", "Text", "main.txt");
			// Only the minutes_ago line changes, and it keeps its key and tab.
			File.WriteAllLines(main, File.ReadAllLines(main).Select(l => l.StartsWith("minutes_ago\t") ? "minutes_ago\t{0} min. ago" : l));
			string[] first = fetched.ToArray();
			fetched.Clear();
			// The app starts again on the same device; the servers start again too, on other ports.
			using (Game game = new Game(servers(), device))
			{
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);

				Assert.Equal("{0} min. ago", I18n.Instance.t("minutes_ago"));
				// Of what the first start fetched, only the changed bundle and the manifest come again.
				Assert.Equal(new[] { "[res] GET /AssetBundles/Manifest.unity3d -> 200", "[res] GET /AssetBundles/localized_ja_text_main.unity3d -> 200" }, fetched.Intersect(first));
			}
		}

		[Fact]
		public void AFailedReplyShowsTheNetworkErrorWithItsPacketAndState()
		{
			ServerSettings settings = new ServerSettings();
			// Reply 2201 is answered with state 2, and the screen must show the two together as
			// "2201-2".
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
			// Walks every subfolder, and each file keeps its path relative to the source; its
			// folder is made first because File.Copy makes no folders.
			foreach (string file in Directory.GetFiles(_from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(_to, Path.GetRelativePath(_from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}
	}
}
