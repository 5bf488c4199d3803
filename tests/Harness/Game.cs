using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using Host;
using Saga;
using UnityEngine;
using UnityEngine.StandIn;

namespace Tests
{
	/// <summary>
	/// The program as the host runs it, with the stand-in servers in-process: a fresh device
	/// (data folder), the game's singletons cleared, START loaded.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public readonly StandInServers Servers;
		private readonly System.Collections.Generic.List<string> expectedExceptions = new System.Collections.Generic.List<string>();
		public GamePlayer Player { get; private set; }
		public string DataPath { get; private set; }

		static Game()
		{
			// The servers and the clients of a long run share the thread pool; threads it adds
			// slowly would hold replies back while the engine clock runs on.
			System.Threading.ThreadPool.SetMinThreads(64, 64);
		}

		public Game(ServerSettings _settings = null, string _dataPath = null)
		{
			ClearSingletons();
			this.Servers = StandInServers.Start(_settings ?? new ServerSettings());
			// The wandering merchant comes only where a test makes its chance certain.
			this.Servers.World.Seed.Player.WanderingMerchantChance = 0;
			this.DataPath = _dataPath ?? Path.Combine(Path.GetTempPath(), "saga-test-" + Guid.NewGuid().ToString("N"));
			this.Player = new GamePlayer(this.DataPath, this.Servers.AuthUrl);
			this.Player.Start();
		}

		/// <summary>
		/// A fresh start of the app on the same servers: on the same device, or on a new one when
		/// asked (a new engine; the same or a new data folder).
		/// </summary>
		public void Restart(bool _newDevice = false)
		{
			this.CheckExceptions();
			ClearSingletons();
			if (_newDevice)
			{
				this.DataPath = Path.Combine(Path.GetTempPath(), "saga-test-" + Guid.NewGuid().ToString("N"));
			}
			this.Player = new GamePlayer(this.DataPath, this.Servers.AuthUrl);
			this.Player.Start();
		}

		public SceneManager.SceneId Scene
		{
			get { return SceneManager.Instance.CurrentScene; }
		}

		/// <summary>True when the scene is up: its start-up is done and the loading screen is gone.</summary>
		public bool IsShowing(SceneManager.SceneId _scene)
		{
			if (this.Scene != _scene || LoadingManager.Instance.IsShowLoading)
			{
				return false;
			}
			SceneMainBase main = UnityEngine.Object.FindObjectOfType<SceneMainBase>();
			return main == null || (bool)typeof(SceneMainBase).GetField("readyForStart", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
		}

		/// <summary>Taps START and answers the first-login question with "No" (this device's own new player).</summary>
		public void LogInToHome()
		{
			this.Player.RunFor(0.5f);
			this.Player.Call("StartMain.OnStartButton");
			this.Tap("No");
			this.WaitFor(SceneManager.SceneId.HOME);
		}

		/// <summary>Waits until something shows the label and taps it (the typed "tap label").</summary>
		public void Tap(string _label)
		{
			// As a finger waits for the loading screen or a popup over the label to go.
			if (!this.Player.RunUntil(() => this.Player.CoveredBy(_label) == null && this.Player.Call("tap " + _label).Length == 0, 30f))
			{
				throw new TimeoutException("nothing to tap shows \"" + _label + "\" on screen, or something lies over it (" + this.Player.CoveredBy(_label) + "): " + string.Join(" | ", this.Player.ScreenTexts()));
			}
		}

		public void WaitFor(SceneManager.SceneId _scene)
		{
			// The real-time deadline bounds the wait: a reply held back on a loaded machine must not
			// run the engine clock out first.
			if (!this.Player.RunUntil(() => this.IsShowing(_scene), 1000f))
			{
				throw new TimeoutException("did not reach " + _scene + " (at " + this.Scene + ")\nscreen: " + string.Join(" | ", this.Player.ScreenTexts()) + "\n" + string.Join("\n", this.Player.Log.TakeLast(20)));
			}
			this.Player.RunFor(0.5f);
		}

		public bool ScreenShows(string _text)
		{
			return this.Player.ScreenTexts().Any(t => t.Contains(_text));
		}

		/// <summary>The test runs an error path on which the game logs an exception whose line holds the text.</summary>
		public void ExpectException(string _text)
		{
			this.expectedExceptions.Add(_text);
		}

		/// <summary>Fails the test with each exception the game logged that the test does not expect.</summary>
		private void CheckExceptions()
		{
			string[] unexpected;
			lock (this.Player.Log)
			{
				unexpected = this.Player.Log.Where(l => l.StartsWith("Exception") && !this.expectedExceptions.Any(l.Contains)).ToArray();
			}
			if (unexpected.Length > 0)
			{
				throw new Xunit.Sdk.XunitException("the game logged an exception:\n" + string.Join("\n", unexpected));
			}
		}

		public void Dispose()
		{
			try
			{
				this.CheckExceptions();
			}
			finally
			{
				Engine.Reset();
				this.Servers.Dispose();
			}
		}

		/// <summary>
		/// Clears the game's static singletons (a new process would start without them): every
		/// static field of a game type that holds an instance of its own type, and the instance of
		/// every Singleton&lt;T&gt;.
		/// </summary>
		private static void ClearSingletons()
		{
			Engine.Reset();
			VoxelBusters.NativePlugins.WebView.RequestedUrls.Clear();
			foreach (Type type in typeof(StartMain).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
					{
						t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
					}
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsLiteral && !field.IsInitOnly && field.FieldType == type)
					{
						// The old one goes unfinalized: WorkerThread's finalizer would clear the next start's instance.
						if (field.GetValue(null) != null)
						{
							GC.SuppressFinalize(field.GetValue(null));
						}
						field.SetValue(null, null);
					}
				}
			}
		}
	}
}
