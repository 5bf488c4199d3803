// Stands in for the game servers' database: accounts and players in memory, seeded from Data/seed.json.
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

		public World(Seed _seed, IDictionary<string, int> _tutorialVersions)
		{
			this.Seed = _seed;
			this.TutorialVersions = new Dictionary<string, int>(_tutorialVersions);
			this.nextPlayerId = _seed.FirstPlayerId;
		}

		public Seed Seed { get; }

		/// <summary>Every tutorial of the bundle set's tutorial defines, with its current version.</summary>
		public Dictionary<string, int> TutorialVersions { get; }

		public IEnumerable<Account> Accounts { get { return this.accounts.Values; } }

		public static World Load(string _seedPath, IDictionary<string, int> _tutorialVersions)
		{
			Seed seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(_seedPath));
			return new World(seed, _tutorialVersions);
		}

		/// <summary>
		/// Makes an account with a new id and secret hashcode, and its player from the seed.
		/// </summary>
		public Account CreateAccount(string _timeZone, bool _beginnerTutorialUnfinished)
		{
			Player player = this.Seed.NewPlayer(this.nextPlayerId++);
			foreach (KeyValuePair<string, int> tutorial in this.TutorialVersions) {
				bool unfinished = _beginnerTutorialUnfinished && tutorial.Key == TutorialProgress.BEGINNER;
				player.Tutorials[tutorial.Key] = new TutorialProgress {
					Version = tutorial.Value,
					Step = 0,
					Phase = unfinished ? 0 : TutorialProgress.PHASE_FINISHED,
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

	public sealed class Account
	{
		public string AccountId { get; set; }

		/// <summary>The secret the client keeps and sends back at its next login.</summary>
		public string Hashcode { get; set; }

		public string TimeZone { get; set; }

		public Player Player { get; set; }
	}

	public sealed class Player
	{
		public int PlayerId { get; set; }

		public string Name { get; set; }

		public int Level { get; set; }

		public int Exp { get; set; }

		public int Mana { get; set; }

		public int Gem { get; set; }

		public int Stamina { get; set; }

		public int StaminaMax { get; set; }

		public List<CharacterRow> Characters { get; set; } = new List<CharacterRow>();

		public List<ItemRow> Items { get; set; } = new List<ItemRow>();

		public List<EquipmentRow> Equipments { get; set; } = new List<EquipmentRow>();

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

	public sealed class CharacterRow
	{
		[JsonPropertyName("character_id")]
		public int CharacterId { get; set; }

		[JsonPropertyName("level")]
		public int Level { get; set; }
	}

	public sealed class ItemRow
	{
		[JsonPropertyName("item_id")]
		public int ItemId { get; set; }

		[JsonPropertyName("amount")]
		public int Amount { get; set; }
	}

	public sealed class EquipmentRow
	{
		[JsonPropertyName("equipment_id")]
		public int EquipmentId { get; set; }
	}

	/// <summary>The contents of Data/seed.json: what every new player starts with.</summary>
	public sealed class Seed
	{
		[JsonPropertyName("time_zone")]
		public string TimeZone { get; set; } = "Asia/Tokyo";

		[JsonPropertyName("first_player_id")]
		public int FirstPlayerId { get; set; } = 100001;

		[JsonPropertyName("player")]
		public SeedPlayer Player { get; set; } = new SeedPlayer();

		[JsonPropertyName("characters")]
		public List<CharacterRow> Characters { get; set; } = new List<CharacterRow>();

		[JsonPropertyName("items")]
		public List<ItemRow> Items { get; set; } = new List<ItemRow>();

		[JsonPropertyName("equipments")]
		public List<EquipmentRow> Equipments { get; set; } = new List<EquipmentRow>();

		public Player NewPlayer(int _playerId)
		{
			Player player = new Player {
				PlayerId = _playerId,
				Name = this.Player.Name,
				Level = this.Player.Level,
				Exp = this.Player.Exp,
				Mana = this.Player.Mana,
				Gem = this.Player.Gem,
				Stamina = this.Player.Stamina,
				StaminaMax = this.Player.StaminaMax,
			};
			foreach (CharacterRow row in this.Characters) {
				player.Characters.Add(new CharacterRow { CharacterId = row.CharacterId, Level = row.Level });
			}
			foreach (ItemRow row in this.Items) {
				player.Items.Add(new ItemRow { ItemId = row.ItemId, Amount = row.Amount });
			}
			foreach (EquipmentRow row in this.Equipments) {
				player.Equipments.Add(new EquipmentRow { EquipmentId = row.EquipmentId });
			}
			return player;
		}
	}

	public sealed class SeedPlayer
	{
		[JsonPropertyName("name")]
		public string Name { get; set; } = "Player";

		[JsonPropertyName("level")]
		public int Level { get; set; } = 1;

		[JsonPropertyName("exp")]
		public int Exp { get; set; }

		[JsonPropertyName("mana")]
		public int Mana { get; set; }

		[JsonPropertyName("gem")]
		public int Gem { get; set; }

		[JsonPropertyName("stamina")]
		public int Stamina { get; set; }

		[JsonPropertyName("stamina_max")]
		public int StaminaMax { get; set; }
	}
}
