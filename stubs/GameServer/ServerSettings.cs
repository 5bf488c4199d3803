// Stands in for the game servers' configuration: ports, data folders, and the error answers a test asks for.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	/// <summary>
	/// Settings of the stand-in servers. Ports are read at Start (0 = a free port). The answer
	/// settings are read on each request, so a test may change them while the servers run.
	/// </summary>
	public sealed class ServerSettings
	{
		/// <summary>The client version the code sends and checks.</summary>
		public const int CLIENT_VERSION = 102;

		public int AuthPort { get; set; }

		public int GamePort { get; set; }

		public int BattlePort { get; set; }

		public int ResourcePort { get; set; }

		public int ChatPort { get; set; }

		/// <summary>Folder of source assets by logical path; default: Bundles beside the server's assembly.</summary>
		public string BundlesPath { get; set; } = Path.Combine(AssemblyDirectory(), "Bundles");

		/// <summary>The seed data file; default: Data/seed.json beside the server's assembly.</summary>
		public string SeedPath { get; set; } = Path.Combine(AssemblyDirectory(), "Data", "seed.json");

		/// <summary>
		/// State code that answers packet 103 (information) when not 1: 110 app update, 111-113 ban
		/// (111 carries remain_limit_time), 19 or 20 maintenance (a packet 6 notice goes first), or
		/// any other failure.
		/// </summary>
		public int AuthStateCode { get; set; } = 1;

		/// <summary>Seconds left of a temporary ban (state 111).</summary>
		public long BanRemainSeconds { get; set; } = 3600;

		/// <summary>End of maintenance as shown to the player; null: one hour from now, local time.</summary>
		public string MaintenanceEndDate { get; set; }

		/// <summary>Client versions accepted by 105 and listed by 4 (ver_master_version).</summary>
		public List<int> AcceptedClientVersions { get; set; } = new List<int> { CLIENT_VERSION };

		/// <summary>Resource hashes listed by 4 (ver_master_res_hash); null: the current bundle set's hash.</summary>
		public List<string> AcceptedResHashes { get; set; }

		/// <summary>
		/// The folder where the servers keep their world (accounts with their players, guilds) across
		/// runs: read at Start, written after each request. Null: the world lives in memory only.
		/// </summary>
		public string WorldPath { get; set; }

		/// <summary>
		/// The member who is signed in on the stand-in sign-in page (StandInServers.SignInPage): its
		/// authorize URL redirects with a code for this member. Null: nobody signs in, the page stays.
		/// </summary>
		public string SignInMember { get; set; } = "member";

		/// <summary>When set, an account created from now on has the beginner tutorial and the scene tutorials unfinished.</summary>
		public bool BeginnerTutorialUnfinished { get; set; }

		/// <summary>
		/// When set, the game server answers every request but 5 (link session) with state 19
		/// (maintenance).
		/// </summary>
		public bool GameMaintenance { get; set; }

		/// <summary>
		/// When set, the game server pushes packet 8 with state 24 (maintenance reserved) before each
		/// reply: the client stops at its next scene.
		/// </summary>
		public bool MaintenanceReserved { get; set; }

		/// <summary>
		/// When set, the game server pushes packet 8 {game_addr, game_port} (its own address) before
		/// each reply: the client reconnects there at its next scene.
		/// </summary>
		public bool RedirectGame { get; set; }

		/// <summary>
		/// The public key (PEM) of the store whose receipts 1003 accepts: a test gives the store
		/// stand-in's (StandInStore.PublicKey). Null: no receipt is valid.
		/// </summary>
		public string StorePublicKey { get; set; }

		/// <summary>When a test sets it, 1004 (debug purchase) and admin 100009 (paid gems) are answered; else they are denied (4).</summary>
		public bool AllowDebugPurchases { get; set; }

		/// <summary>A packet id the game server answers by closing the connection (the client's 90002); 0: none.</summary>
		public int DropConnectionOn { get; set; }

		/// <summary>Where the servers report requests and errors; null: nowhere.</summary>
		public Action<string> Log { get; set; }

		/// <summary>
		/// Error answers a test asks for: a packet id here is answered with that state code alone,
		/// without running its handler (a server failure, a maintenance state, ...).
		/// </summary>
		public System.Collections.Concurrent.ConcurrentDictionary<int, int> ForcedStates { get; } = new System.Collections.Concurrent.ConcurrentDictionary<int, int>();

		private static string AssemblyDirectory()
		{
			return Path.GetDirectoryName(typeof(ServerSettings).Assembly.Location) ?? AppContext.BaseDirectory;
		}
	}
}
