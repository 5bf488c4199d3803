// Stands in for the game's server deployment: runs the stand-in servers on fixed loopback ports until stopped.
using System;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Usage: GameServer [--auth-port N] [--game-port N] [--battle-port N] [--res-port N] [--chat-port N]
	/// [--bundles DIR] [--seed FILE] [--quiet] [--no-stdin] [--maintenance] [--maintenance-notice]
	/// [--move-game] [--drop-on PACKET]. Defaults: auth 19000, game 19004, battle 19006, res 19080,
	/// chat 19222. Runs until standard input closes (or, with --no-stdin, until killed).
	/// The servers' states for a host that joins (--auth): --maintenance answers the log-in (103,
	/// ServerSettings.AuthStateCode) and the game server's requests (GameMaintenance) with state 19,
	/// --maintenance-notice pushes the maintenance notice, state 24 (MaintenanceReserved), --move-game
	/// the move to another game server, packet 8 (RedirectGame), --drop-on drops the connection on
	/// that packet (DropConnectionOn).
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
			if (!Options(_args, settings, ref waitForStdin)) {
				return 2;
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

		/// <summary>Sets what the arguments give (see the usage above); false at an unknown one.</summary>
		public static bool Options(string[] _args, ServerSettings _settings, ref bool _waitForStdin)
		{
			for (int i = 0; i < _args.Length; i++) {
				string arg = _args[i];
				string value = i + 1 < _args.Length ? _args[i + 1] : null;
				switch (arg) {
				case "--auth-port": _settings.AuthPort = int.Parse(value); i++; break;
				case "--game-port": _settings.GamePort = int.Parse(value); i++; break;
				case "--battle-port": _settings.BattlePort = int.Parse(value); i++; break;
				case "--res-port": _settings.ResourcePort = int.Parse(value); i++; break;
				case "--chat-port": _settings.ChatPort = int.Parse(value); i++; break;
				case "--bundles": _settings.BundlesPath = value; i++; break;
				case "--seed": _settings.SeedPath = value; i++; break;
				case "--quiet": _settings.Log = null; break;
				case "--no-stdin": _waitForStdin = false; break;
				case "--maintenance": _settings.AuthStateCode = 19; _settings.GameMaintenance = true; break;
				case "--maintenance-notice": _settings.MaintenanceReserved = true; break;
				case "--move-game": _settings.RedirectGame = true; break;
				case "--drop-on": _settings.DropConnectionOn = int.Parse(value); i++; break;
				default:
					Console.Error.WriteLine("unknown argument: " + arg);
					return false;
				}
			}
			return true;
		}
	}
}
