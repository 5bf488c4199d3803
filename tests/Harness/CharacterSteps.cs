using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Saga;

namespace Tests
{
	/// <summary>Helpers of the character, party, inventory and blacksmith tests.</summary>
	public static class CharacterSteps
	{
		/// <summary>
		/// Server settings whose new players start from a changed seed (a copy of the data folder),
		/// e.g. a player of a higher level or with more mana.
		/// </summary>
		public static ServerSettings WithSeed(Action<JsonObject> _editPlayer)
		{
			ServerSettings settings = new ServerSettings();
			string source = Path.GetDirectoryName(settings.SeedPath);
			string folder = Path.Combine(Path.GetTempPath(), "saga-data-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(source))
			{
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
			}
			string seedPath = Path.Combine(folder, Path.GetFileName(settings.SeedPath));
			JsonObject seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
			_editPlayer(seed["player"].AsObject());
			File.WriteAllText(seedPath, seed.ToJsonString());
			settings.SeedPath = seedPath;
			return settings;
		}

		/// <summary>From HOME through the side menu to a scene, once it is up.</summary>
		public static void OpenFromMenu(this Game _game, string _menuMethod, SceneManager.SceneId _scene)
		{
			_game.Player.Call("HomeMainMenu." + _menuMethod);
			_game.WaitFor(_scene);
		}

		/// <summary>Logs in and opens the character screen on one character.</summary>
		public static void OpenCharacter(this Game _game, int _characterId)
		{
			_game.LogInToHome();
			_game.OpenFromMenu("PressToCharacterList", SceneManager.SceneId.CHARACTER_LIST);
			_game.Player.Call("HorizonScrollCharacters.OnSelect " + _characterId);
			_game.Player.RunFor(0.5f);
		}

		/// <summary>The active components of a type that match.</summary>
		public static T Find<T>(this Game _game, Func<T, bool> _match) where T : UnityEngine.Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(_match);
		}

		/// <summary>Runs until the condition holds or fails the test with the game's last log lines.</summary>
		public static void Expect(this Game _game, Func<bool> _condition, string _what)
		{
			if (!_game.Player.RunUntil(_condition, 60f))
			{
				throw new Xunit.Sdk.XunitException("never: " + _what + "\n" + string.Join("\n", _game.Player.Log.TakeLast(15)));
			}
		}
	}
}
