// Stands in for the game servers' database: accounts and players in memory, seeded from Data/seed.json,
// and kept in a folder across runs when a setting names one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
	/// <summary>
	/// All server state. Handlers run one at a time (see PacketDispatcher), so nothing here locks.
	/// A fresh login (no known account) creates a new account whose player is a copy of the seed.
	/// </summary>
	public sealed class World
	{
		private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
		private readonly Dictionary<string, Account> linkTokens = new Dictionary<string, Account>();
		private int nextPlayerId;
		private readonly Dictionary<string, object> dataFiles = new Dictionary<string, object>();

		/// <summary>The world file of a folder that keeps the world across runs.</summary>
		private const string WORLD_FILE = "world.json";

		/// <summary>Collections a property only gets (a player's presents, ...) are filled in place when read back.</summary>
		private static readonly JsonSerializerOptions savedOptions = new JsonSerializerOptions { PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate };

		private static readonly List<System.Reflection.MethodInfo> newPlayerInits = FindNewPlayerInits();

		private static List<System.Reflection.MethodInfo> FindNewPlayerInits()
		{
			List<System.Reflection.MethodInfo> found = new List<System.Reflection.MethodInfo>();
			foreach (Type type in typeof(World).Assembly.GetTypes()) {
				foreach (System.Reflection.MethodInfo method in type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) {
					if (method.IsDefined(typeof(NewPlayerAttribute), false)) {
						found.Add(method);
					}
				}
			}
			return found;
		}

		/// <summary>The folder the seed and the other data files are read from.</summary>
		public string DataPath { get; set; }

		/// <summary>
		/// A data file of Data/ (a seed or a table) as plain values (objects as
		/// Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;), read once.
		/// </summary>
		public object ReadData(string _fileName)
		{
			object data;
			if (!this.dataFiles.TryGetValue(_fileName, out data)) {
				data = Json.Parse(File.ReadAllText(Path.Combine(this.DataPath, _fileName)));
				this.dataFiles[_fileName] = data;
			}
			return data;
		}

		/// <summary>
		/// A data file of Data/ read once into the world's own T (a catalog that a test may change):
		/// _read makes it from the file's plain values.
		/// </summary>
		public T ReadData<T>(string _fileName, Func<Dictionary<string, object>, T> _read)
		{
			object data;
			if (!this.dataFiles.TryGetValue(typeof(T).FullName, out data)) {
				data = _read((Dictionary<string, object>)this.ReadData(_fileName));
				this.dataFiles[typeof(T).FullName] = data;
			}
			return (T)data;
		}

		public World(Seed _seed, IDictionary<string, int> _tutorialVersions)
		{
			this.Seed = _seed;
			this.TutorialVersions = new Dictionary<string, int>(_tutorialVersions);
			this.nextPlayerId = _seed.FirstPlayerId;
		}

		public Seed Seed { get; }

		/// <summary>The member sign-in site's stand-in (account-id links).</summary>
		public MemberSignIn SignIn { get; } = new MemberSignIn();

		/// <summary>Every tutorial of the bundle set's tutorial defines, with its current version.</summary>
		public Dictionary<string, int> TutorialVersions { get; }

		public IEnumerable<Account> Accounts { get { return this.accounts.Values; } }

		/// <summary>When the world was first opened (UTC): limited gachas' and shops' periods count from it.</summary>
		public DateTime OpenedAt { get; set; } = DateTime.UtcNow;

		public static World Load(string _seedPath, IDictionary<string, int> _tutorialVersions)
		{
			Seed seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(_seedPath));
			World world = new World(seed, _tutorialVersions);
			world.DataPath = Path.GetDirectoryName(Path.GetFullPath(_seedPath));
			return world;
		}

		/// <summary>
		/// Makes an account with a new id and secret hashcode, and its player from the seed.
		/// </summary>
		public Account CreateAccount(string _timeZone, bool _beginnerTutorialUnfinished)
		{
			Player player = this.Seed.NewPlayer(this.nextPlayerId++);
			foreach (System.Reflection.MethodInfo init in newPlayerInits) {
				init.Invoke(null, new object[] { this, player });
			}
			foreach (KeyValuePair<string, int> tutorial in this.TutorialVersions) {
				player.Tutorials[tutorial.Key] = new TutorialProgress {
					Version = tutorial.Value,
					Step = 0,
					Phase = _beginnerTutorialUnfinished ? 0 : TutorialProgress.PHASE_FINISHED,
				};
			}

			Account account = new Account {
				AccountId = Guid.NewGuid().ToString("D"),
				Hashcode = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
				TimeZone = string.IsNullOrEmpty(_timeZone) ? this.Seed.TimeZone : _timeZone,
				Player = player,
			};
			this.accounts[account.AccountId] = account;
			this.players[player.PlayerId] = player;
			return account;
		}

		/// <summary>Writes the accounts with their players, the guilds and the opening time to the folder's world file (a new file replaces the old one whole).</summary>
		public void Save(string _folder)
		{
			GuildWorld guilds = GuildWorld.Of(this);
			SavedWorld saved = new SavedWorld { OpenedAt = this.OpenedAt, NextPlayerId = this.nextPlayerId, Accounts = new List<Account>(this.accounts.Values), NextGuildId = guilds.NextGuildId, Guilds = new List<GuildRecord>(guilds.Guilds.Values) };
			string path = Path.Combine(_folder, WORLD_FILE);
			Directory.CreateDirectory(_folder);
			File.WriteAllText(path + ".new", JsonSerializer.Serialize(saved, savedOptions));
			File.Move(path + ".new", path, true);
		}

		/// <summary>Takes back what Save wrote to the folder, when it holds a world file.</summary>
		public void Restore(string _folder)
		{
			string path = Path.Combine(_folder, WORLD_FILE);
			if (!File.Exists(path)) {
				return;
			}
			SavedWorld saved = JsonSerializer.Deserialize<SavedWorld>(File.ReadAllText(path), savedOptions);
			this.OpenedAt = saved.OpenedAt;
			this.nextPlayerId = saved.NextPlayerId;
			foreach (Account account in saved.Accounts) {
				account.Player.Catalog = CharacterCatalog.Of(this);
				this.accounts[account.AccountId] = account;
				this.players[account.Player.PlayerId] = account.Player;
			}
			GuildWorld guilds = GuildWorld.Of(this);
			guilds.NextGuildId = saved.NextGuildId;
			foreach (GuildRecord guild in saved.Guilds) {
				guilds.Guilds[guild.Id] = guild;
			}
		}

		public Account FindAccount(string _accountId)
		{
			Account account;
			if (_accountId != null && this.accounts.TryGetValue(_accountId, out account)) {
				return account;
			}
			return null;
		}

		public Player FindPlayer(int _playerId)
		{
			Player player;
			return this.players.TryGetValue(_playerId, out player) ? player : null;
		}

		/// <summary>
		/// Records the account id that the auth server handed out encrypted (the client's
		/// enc_account_id), which the game and battle servers accept in packet 5.
		/// </summary>
		public void AddLinkToken(string _token, Account _account)
		{
			this.linkTokens[_token] = _account;
		}

		public Account FindByLinkToken(string _token)
		{
			Account account;
			if (_token != null && this.linkTokens.TryGetValue(_token, out account)) {
				return account;
			}
			return null;
		}
	}

	/// <summary>What a world keeps across runs.</summary>
	internal sealed class SavedWorld
	{
		/// <summary>A world file written before it was kept counts the periods from now.</summary>
		public DateTime OpenedAt { get; set; } = DateTime.UtcNow;

		public int NextPlayerId { get; set; }

		public List<Account> Accounts { get; set; }

		public int NextGuildId { get; set; }

		public List<GuildRecord> Guilds { get; set; }
	}

	public sealed partial class Account
	{
		public string AccountId { get; set; }

		/// <summary>The secret the client keeps and sends back at its next login.</summary>
		public string Hashcode { get; set; }

		public string TimeZone { get; set; }

		public Player Player { get; set; }

		/// <summary>The RC4 key of the account's last login (102): the game server's encrypted payloads use it.</summary>
		[System.Text.Json.Serialization.JsonIgnore]
		public byte[] SharedKey { get; set; }
	}

	/// <summary>
	/// A player's state. Each part of the game keeps its own part of it in a partial file of its
	/// own (Model/*.cs), and sets up a new player in a [NewPlayer] method.
	/// </summary>
	public sealed partial class Player
	{
		public int PlayerId { get; set; }

		public string Name { get; set; }

		public string Comment { get; set; } = string.Empty;

		public int Level { get; set; }

		/// <summary>Total experience.</summary>
		public int Exp { get; set; }

		public int Mana { get; set; }

		public int GemFree { get; set; }

		public int GemPaid { get; set; }

		/// <summary>
		/// Stamina as of now: the points of its last change and one more for each
		/// StaminaRecoverInterval since, up to StaminaMax. Setting it is a change, which keeps the time
		/// already counted toward the next point.
		/// </summary>
		[JsonIgnore]
		public int Stamina
		{
			get { return this.StaminaPoints >= this.StaminaMax ? this.StaminaPoints : (int)Math.Min(this.StaminaMax, this.StaminaPoints + this.SecondsSinceStaminaChange() / this.StaminaRecoverInterval); }
			set
			{
				double counted = this.Stamina < this.StaminaMax ? (DateTime.UtcNow - this.StaminaChangedAt).TotalSeconds % this.StaminaRecoverInterval : 0;
				this.StaminaPoints = value;
				this.StaminaChangedAt = DateTime.UtcNow.AddSeconds(-counted);
			}
		}

		/// <summary>Stamina at its last change.</summary>
		public int StaminaPoints { get; set; }

		/// <summary>When the stamina last changed (UTC).</summary>
		public DateTime StaminaChangedAt { get; set; }

		public int StaminaMax { get; set; }

		/// <summary>Seconds for one point of stamina to come back.</summary>
		public int StaminaRecoverInterval { get; set; }

		/// <summary>Seconds until the stamina is full (0 when it is): the client counts them down, and the next point from them.</summary>
		public long StaminaRecoverRemainTime()
		{
			return Math.Max(0, (long)(this.StaminaMax - this.StaminaPoints) * this.StaminaRecoverInterval - this.SecondsSinceStaminaChange());
		}

		private long SecondsSinceStaminaChange()
		{
			return (long)(DateTime.UtcNow - this.StaminaChangedAt).TotalSeconds;
		}

		public int EquipmentMax { get; set; }

		public int FollowLimit { get; set; }

		public int IconId { get; set; }

		public int IconFrameId { get; set; }

		public int GuildId { get; set; }

		/// <summary>Tutorial progress by tutorial name.</summary>
		public Dictionary<string, TutorialProgress> Tutorials { get; set; } = new Dictionary<string, TutorialProgress>();
	}

	public sealed class TutorialProgress
	{
		public const string BEGINNER = "beginner";
		public const int PHASE_FINISHED = 9999;

		public int Version { get; set; }

		public int Step { get; set; }

		public int Phase { get; set; }
	}

	/// <summary>The contents of Data/seed.json: what every new player starts with (the other parts are in their own data files).</summary>
	public sealed class Seed
	{
		[JsonPropertyName("time_zone")]
		public string TimeZone { get; set; } = "Asia/Tokyo";

		[JsonPropertyName("first_player_id")]
		public int FirstPlayerId { get; set; } = 100001;

		[JsonPropertyName("player")]
		public SeedPlayer Player { get; set; } = new SeedPlayer();

		public Player NewPlayer(int _playerId)
		{
			return new Player {
				PlayerId = _playerId,
				Name = this.Player.Name,
				Comment = this.Player.Comment,
				Level = this.Player.Level,
				Exp = this.Player.Exp,
				Mana = this.Player.Mana,
				GemFree = this.Player.GemFree,
				GemPaid = this.Player.GemPaid,
				Stamina = this.Player.Stamina,
				StaminaMax = this.Player.StaminaMax,
				StaminaRecoverInterval = this.Player.StaminaRecoverInterval,
				WanderingMerchantChance = this.Player.WanderingMerchantChance,
				EquipmentMax = this.Player.EquipmentMax,
				FollowLimit = this.Player.FollowLimit,
				IconId = this.Player.IconId,
				IconFrameId = this.Player.IconFrameId,
			};
		}
	}

	public sealed class SeedPlayer
	{
		[JsonPropertyName("name")]
		public string Name { get; set; } = "Player";

		[JsonPropertyName("comment")]
		public string Comment { get; set; } = string.Empty;

		[JsonPropertyName("level")]
		public int Level { get; set; } = 1;

		[JsonPropertyName("exp")]
		public int Exp { get; set; }

		[JsonPropertyName("mana")]
		public int Mana { get; set; }

		[JsonPropertyName("gem_free")]
		public int GemFree { get; set; }

		[JsonPropertyName("gem_paid")]
		public int GemPaid { get; set; }

		[JsonPropertyName("stamina")]
		public int Stamina { get; set; }

		[JsonPropertyName("stamina_max")]
		public int StaminaMax { get; set; }

		[JsonPropertyName("stamina_recover_interval")]
		public int StaminaRecoverInterval { get; set; } = 300;

		[JsonPropertyName("wandering_merchant_chance")]
		public double WanderingMerchantChance { get; set; }

		[JsonPropertyName("equipment_max")]
		public int EquipmentMax { get; set; } = 100;

		[JsonPropertyName("follow_limit")]
		public int FollowLimit { get; set; } = 30;

		[JsonPropertyName("icon_id")]
		public int IconId { get; set; }

		[JsonPropertyName("icon_frame_id")]
		public int IconFrameId { get; set; }
	}

	/// <summary>
	/// Marks a method that sets up each new player's part of the state: <c>[NewPlayer] static void
	/// Name(World _world, Player _player)</c>; found by reflection, run when an account is made.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NewPlayerAttribute : Attribute
	{
	}
}
