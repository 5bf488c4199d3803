// Stands in for the game's server deployment: runs the stand-in servers on fixed loopback ports until stopped.
using System;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Usage: GameServer [--auth-port N] [--game-port N] [--battle-port N] [--res-port N] [--chat-port N]
	/// [--bundles DIR] [--seed FILE] [--quiet] [--no-stdin]. Defaults: auth 19000, game 19004,
	/// battle 19006, res 19080, chat 19222. Runs until standard input closes (or, with --no-stdin, until killed).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] _args)
		{
			ServerSettings settings = new ServerSettings {
				AuthPort = 19000,
				GamePort = 19004,
				BattlePort = 19006,
				ResourcePort = 19080,
				ChatPort = 19222,
				Log = Console.WriteLine,
			};
			bool waitForStdin = true;
			for (int i = 0; i < _args.Length; i++) {
				string arg = _args[i];
				string value = i + 1 < _args.Length ? _args[i + 1] : null;
				switch (arg) {
				case "--auth-port": settings.AuthPort = int.Parse(value); i++; break;
				case "--game-port": settings.GamePort = int.Parse(value); i++; break;
				case "--battle-port": settings.BattlePort = int.Parse(value); i++; break;
				case "--res-port": settings.ResourcePort = int.Parse(value); i++; break;
				case "--chat-port": settings.ChatPort = int.Parse(value); i++; break;
				case "--bundles": settings.BundlesPath = value; i++; break;
				case "--seed": settings.SeedPath = value; i++; break;
				case "--quiet": settings.Log = null; break;
				case "--no-stdin": waitForStdin = false; break;
				default:
					Console.Error.WriteLine("unknown argument: " + arg);
					return 2;
				}
			}

			using (StandInServers servers = StandInServers.Start(settings)) {
				Console.WriteLine("auth     " + servers.AuthUrl);
				Console.WriteLine("game     " + servers.GameUrl);
				Console.WriteLine("battle   " + servers.BattleUrl);
				Console.WriteLine("resource " + servers.ResourceUrl + ResourceServer.PATH_PREFIX);
				Console.WriteLine("chat     " + StandInServers.HOST + ":" + servers.ChatPort);
				Console.WriteLine("res_hash " + servers.Bundles.ResHash);

				ManualResetEventSlim stop = new ManualResetEventSlim(false);
				Console.CancelKeyPress += (sender, e) => {
					e.Cancel = true;
					stop.Set();
				};
				AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
				if (waitForStdin) {
					new Thread(() => {
						while (Console.In.ReadLine() != null) {
						}
						stop.Set();
					}) { IsBackground = true }.Start();
				}
				stop.Wait();
			}
			return 0;
		}
	}
}
