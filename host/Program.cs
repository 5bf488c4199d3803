// Starts the stand-in servers (unless --auth names one) and the game, then reads typed lines:
// "Class.Method args" calls a method of the running scene, "screen" prints its texts,
// "key escape" presses back, "quit" (or the end of input, or the game's Application.Quit) stops.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using GameServer;
using UnityEngine.StandIn;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] _args)
		{
			string dataPath = Path.Combine(Directory.GetCurrentDirectory(), ".data");
			string authUrl = null;
			string scene = "Start";
			bool beginnerTutorial = false;
			bool debugBuild = false;
			for (int i = 0; i < _args.Length; i++)
			{
				switch (_args[i])
				{
					case "--beginner-tutorial": beginnerTutorial = true; continue;
					case "--debug-build": debugBuild = true; continue;
				}
				if (i + 1 < _args.Length)
				{
					switch (_args[i])
					{
						case "--data": dataPath = _args[++i]; break;
						case "--auth": authUrl = _args[++i]; break;
						case "--scene": scene = _args[++i]; break;
						case "--link": UnityEngine.AndroidJavaObject.LaunchDataString = _args[++i]; break;
					}
				}
			}
			StandInServers servers = null;
			if (authUrl == null)
			{
				servers = StandInServers.Start(new ServerSettings { Log = _line => Console.Error.WriteLine("[server] " + _line), BeginnerTutorialUnfinished = beginnerTutorial, WorldPath = Path.Combine(dataPath, "server") });
				authUrl = servers.AuthUrl;
				// A second host joins these servers with --auth.
				Console.WriteLine("auth " + authUrl);
			}

			GamePlayer player = new GamePlayer(dataPath, authUrl);
			Engine.DebugBuild = debugBuild;
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() => {
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			player.Start(scene);
			bool quit = false;
			while (!quit && !Engine.QuitRequested)
			{
				string line;
				while (!Engine.QuitRequested && lines.TryTake(out line))
				{
					if (line.Trim() == "quit")
					{
						quit = true;
						break;
					}
					try
					{
						string output = player.Call(line);
						if (output.Length > 0)
						{
							Console.WriteLine(output);
						}
					}
					catch (Exception e)
					{
						Console.WriteLine((e.InnerException ?? e).ToString());
					}
				}
				player.Step();
				lock (player.Log)
				{
					foreach (string entry in player.Log)
					{
						Console.Error.WriteLine(entry);
					}
					player.Log.Clear();
				}
				Thread.Sleep(33);
			}
			if (servers != null)
			{
				servers.Dispose();
			}
			// The Unity player ends its process when it quits, with the game's own threads (the
			// worker of Saga.Threading.WorkerThread is a foreground thread).
			Environment.Exit(0);
			return 0;
		}
	}
}
