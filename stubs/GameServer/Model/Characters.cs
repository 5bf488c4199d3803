// Stands in for the game server's store of each player's characters, items, orbs, equipment,
// parties and tokens, and for the tables behind them (Data/characters.json, items.json,
// equipment.json, starter.json and the growth masters of the bundle folder).
//
// Other handlers give a player things through this model:
//	_player.AddCharacter(101)          a new character (false when already held: nothing changes)
//	_player.AddItem(10001, 3)          items, orbs, fragments, soul stones (amount may be negative)
//	_player.AddEquipment(500001)       one new piece of equipment (its row, with its sequence id)
//	_player.AddToken(5002, 10)         tokens (medals)
// and answer with the rows the client reads:
//	CharacterRows.CharactersJson(_player, ids)    "characters" (ids null: all)
//	CharacterRows.ItemsJson(_player, ids)         "items"
//	CharacterRows.EquipmentsJson(_player, ids)    "equipments"
// (any OK reply carrying "player", "characters", "items" or "equipments" updates the client's models).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>One character a player holds.</summary>
	public sealed class CharacterState
	{
		public int CharacterId { get; set; }

		public int Level { get; set; } = 1;

		/// <summary>Total experience.</summary>
		public int Exp { get; set; }

		public int Grade { get; set; } = 1;

		public int Star { get; set; }

		/// <summary>Which of the six orb slots of the current grade are filled.</summary>
		public bool[] OrbEquipped { get; set; } = new bool[CharacterCatalog.ORB_SLOTS];

		/// <summary>Orb ids used up by the grade-ups so far; their bonuses stay with the character.</summary>
		public List<int> SpentOrbs { get; set; } = new List<int>();

		/// <summary>Equipment sequence ids by equipment type (1 gear, 2 accessory), one per slot, 0 = empty.</summary>
		public Dictionary<int, long[]> Equipped { get; set; } = new Dictionary<int, long[]>();
	}

	/// <summary>One piece of equipment a player holds.</summary>
	public sealed class EquipmentState
	{
		public long SequenceId { get; set; }

		public int EquipmentId { get; set; }

		public int Level { get; set; } = 1;

		/// <summary>Total experience.</summary>
		public int Exp { get; set; }

		public int Star { get; set; }

		public int SkillLevel { get; set; } = 1;

		public bool Favorite { get; set; }

		/// <summary>The character wearing it, 0 when free.</summary>
		public int EquippedCharacterId { get; set; }
	}

	public sealed partial class Player
	{
		/// <summary>Held characters by character id.</summary>
		public Dictionary<int, CharacterState> Characters { get; set; } = new Dictionary<int, CharacterState>();

		/// <summary>Held items (also orbs, fragments, soul stones) by item id: amount.</summary>
		public Dictionary<int, int> Items { get; set; } = new Dictionary<int, int>();

		/// <summary>Held equipment by sequence id.</summary>
		public SortedDictionary<long, EquipmentState> Equipments { get; set; } = new SortedDictionary<long, EquipmentState>();

		/// <summary>Parties by party id: character ids in slot order.</summary>
		public Dictionary<int, List<int>> Parties { get; set; } = new Dictionary<int, List<int>>();

		/// <summary>Tokens (medals) by token id: amount.</summary>
		public Dictionary<int, int> Tokens { get; set; } = new Dictionary<int, int>();

		public long NextEquipmentSequenceId { get; set; } = 1;

		/// <summary>The tables this player's things are made from (set up with the player).</summary>
		[System.Text.Json.Serialization.JsonIgnore]
		public CharacterCatalog Catalog { get; set; }

		/// <summary>
		/// Gives the player a character at level 1, grade 1 and its first star, with empty slots.
		/// False (and nothing changes) when the player holds it already or it is unknown.
		/// </summary>
		public bool AddCharacter(int _characterId)
		{
			Dictionary<string, object> row = this.Catalog.Character(_characterId);
			if (row == null || this.Characters.ContainsKey(_characterId)) {
				return false;
			}
			int slots = CharacterCatalog.EquipSlots(CharacterCatalog.Int(row, "max_grade"));
			this.Characters[_characterId] = new CharacterState {
				CharacterId = _characterId,
				Star = CharacterCatalog.Int(row, "init_star"),
				Equipped = new Dictionary<int, long[]> {
					{ CharacterCatalog.EQUIP_GEAR, new long[slots] },
					{ CharacterCatalog.EQUIP_ACCESSORY, new long[slots] },
				},
			};
			return true;
		}

		/// <summary>The amount of an item held (0 when none).</summary>
		public int ItemAmount(int _itemId)
		{
			int amount;
			return this.Items.TryGetValue(_itemId, out amount) ? amount : 0;
		}

		/// <summary>
		/// Adds (or with a negative amount takes) items. False, with nothing changed, when that would
		/// go below zero or above the item's limit.
		/// </summary>
		public bool AddItem(int _itemId, int _amount)
		{
			int amount = this.ItemAmount(_itemId) + _amount;
			Dictionary<string, object> row = this.Catalog.Item(_itemId);
			int max = (row != null && row.ContainsKey("amount_max")) ? CharacterCatalog.Int(row, "amount_max") : int.MaxValue;
			if (amount < 0 || max < amount) {
				return false;
			}
			this.Items[_itemId] = amount;
			return true;
		}

		/// <summary>A new piece of equipment at level 1 with its first star; null for an unknown id.</summary>
		public EquipmentState AddEquipment(int _equipmentId)
		{
			Dictionary<string, object> row = this.Catalog.Equipment(_equipmentId);
			if (row == null) {
				return null;
			}
			EquipmentState equipment = new EquipmentState {
				SequenceId = this.NextEquipmentSequenceId++,
				EquipmentId = _equipmentId,
				Star = CharacterCatalog.Int(row, "star"),
			};
			this.Equipments[equipment.SequenceId] = equipment;
			return equipment;
		}

		/// <summary>The amount of a token held (0 when none).</summary>
		public int TokenAmount(int _tokenId)
		{
			int amount;
			return this.Tokens.TryGetValue(_tokenId, out amount) ? amount : 0;
		}

		/// <summary>Adds (or takes) tokens; false, with nothing changed, when that would go below zero.</summary>
		public bool AddToken(int _tokenId, int _amount)
		{
			int amount = this.TokenAmount(_tokenId) + _amount;
			if (amount < 0) {
				return false;
			}
			this.Tokens[_tokenId] = amount;
			return true;
		}

		/// <summary>Puts a piece of equipment on a character's slot (0-based), taking it off whoever wore it.</summary>
		public void Equip(CharacterState _character, EquipmentState _equipment, int _slot)
		{
			this.Unequip(_equipment);
			int type = this.Catalog.EquipmentType(_equipment.EquipmentId);
			long[] slots = _character.Equipped[type];
			if (slots[_slot] != 0) {
				this.Unequip(this.Equipments[slots[_slot]]);
			}
			slots[_slot] = _equipment.SequenceId;
			_equipment.EquippedCharacterId = _character.CharacterId;
		}

		/// <summary>Takes a piece of equipment off the character wearing it.</summary>
		public void Unequip(EquipmentState _equipment)
		{
			CharacterState wearer;
			if (_equipment.EquippedCharacterId != 0 && this.Characters.TryGetValue(_equipment.EquippedCharacterId, out wearer)) {
				foreach (long[] slots in wearer.Equipped.Values) {
					for (int i = 0; i < slots.Length; i++) {
						if (slots[i] == _equipment.SequenceId) {
							slots[i] = 0;
						}
					}
				}
			}
			_equipment.EquippedCharacterId = 0;
		}

		/// <summary>Removes pieces of equipment (sold or used up), taking them off their wearers first.</summary>
		public void RemoveEquipments(IEnumerable<long> _sequenceIds)
		{
			foreach (long sequenceId in _sequenceIds.ToList()) {
				EquipmentState equipment;
				if (this.Equipments.TryGetValue(sequenceId, out equipment)) {
					this.Unequip(equipment);
					this.Equipments.Remove(sequenceId);
				}
			}
		}

		/// <summary>Sets up a new player's characters, items, equipment, party and tokens from Data/starter.json.</summary>
		[NewPlayer]
		private static void SetUpCharacters(World _world, Player _player)
		{
			_player.Catalog = CharacterCatalog.Of(_world);
			Dictionary<string, object> starter = (Dictionary<string, object>)_world.ReadData("starter.json");
			foreach (object id in (List<object>)starter["characters"]) {
				_player.AddCharacter(Convert.ToInt32(id));
			}
			foreach (KeyValuePair<string, object> item in (Dictionary<string, object>)starter["items"]) {
				_player.AddItem(int.Parse(item.Key), Convert.ToInt32(item.Value));
			}
			foreach (Dictionary<string, object> row in ((List<object>)starter["equipments"]).Cast<Dictionary<string, object>>()) {
				EquipmentState equipment = _player.AddEquipment(CharacterCatalog.Int(row, "equipment_id"));
				CharacterState character;
				if (row.ContainsKey("character_id") && _player.Characters.TryGetValue(CharacterCatalog.Int(row, "character_id"), out character)) {
					long[] slots = character.Equipped[_player.Catalog.EquipmentType(equipment.EquipmentId)];
					int free = Array.IndexOf(slots, 0L);
					if (free != -1) {
						_player.Equip(character, equipment, free);
					}
				}
			}
			foreach (KeyValuePair<string, object> party in (Dictionary<string, object>)starter["parties"]) {
				_player.Parties[int.Parse(party.Key)] = ((List<object>)party.Value).Select(id => Convert.ToInt32(id)).ToList();
			}
			foreach (KeyValuePair<string, object> token in (Dictionary<string, object>)starter["tokens"]) {
				_player.AddToken(int.Parse(token.Key), Convert.ToInt32(token.Value));
			}
		}
	}

	/// <summary>
	/// The tables of characters, items and equipment (Data/characters.json, items.json,
	/// equipment.json), one per world.
	/// </summary>
	public sealed class CharacterCatalog
	{
		public const int ORB_SLOTS = 6;
		public const int EQUIP_GEAR = 1;
		public const int EQUIP_ACCESSORY = 2;

		/// <summary>Grades at which the frame colour (and so the number of equipment slots) goes up.</summary>
		private static readonly int[] FRAME_GRADES = { 1, 2, 5, 8, 13, 18 };

		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<World, CharacterCatalog> catalogs = new System.Runtime.CompilerServices.ConditionalWeakTable<World, CharacterCatalog>();

		private readonly Dictionary<int, Dictionary<string, object>> characters = new Dictionary<int, Dictionary<string, object>>();
		private readonly Dictionary<int, Dictionary<string, object>> items = new Dictionary<int, Dictionary<string, object>>();
		private readonly Dictionary<int, Dictionary<string, object>> equipments = new Dictionary<int, Dictionary<string, object>>();

		private CharacterCatalog(World _world)
		{
			Dictionary<string, object> characterData = (Dictionary<string, object>)_world.ReadData("characters.json");
			foreach (Dictionary<string, object> row in ((List<object>)characterData["characters"]).Cast<Dictionary<string, object>>()) {
				this.characters[Int(row, "character_id")] = row;
			}
			this.OrbSets = ((List<object>)characterData["orb_sets"]).Select(set => ((List<object>)set).Select(id => Convert.ToInt32(id)).ToArray()).ToList();
			foreach (Dictionary<string, object> row in ((List<object>)((Dictionary<string, object>)_world.ReadData("items.json"))["items"]).Cast<Dictionary<string, object>>()) {
				this.items[Int(row, "item_id")] = row;
			}
			this.EquipmentData = (Dictionary<string, object>)_world.ReadData("equipment.json");
			foreach (Dictionary<string, object> row in ((List<object>)this.EquipmentData["equipments"]).Cast<Dictionary<string, object>>()) {
				this.equipments[Int(row, "equipment_id")] = row;
			}
		}

		public static CharacterCatalog Of(World _world)
		{
			return catalogs.GetValue(_world, w => new CharacterCatalog(w));
		}

		/// <summary>The equipment skill-up rolls' random numbers; a test may replace it.</summary>
		public Random Random { get; set; } = new Random();

		/// <summary>Orb ids of the six slots, by grade - 1 (the last set serves the grades after it).</summary>
		public List<int[]> OrbSets { get; }

		/// <summary>The whole of equipment.json (its growth tables).</summary>
		public Dictionary<string, object> EquipmentData { get; }

		public IEnumerable<int> CharacterIds { get { return this.characters.Keys.OrderBy(id => id); } }

		public Dictionary<string, object> Character(int _characterId)
		{
			Dictionary<string, object> row;
			return this.characters.TryGetValue(_characterId, out row) ? row : null;
		}

		public Dictionary<string, object> Item(int _itemId)
		{
			Dictionary<string, object> row;
			return this.items.TryGetValue(_itemId, out row) ? row : null;
		}

		public Dictionary<string, object> Equipment(int _equipmentId)
		{
			Dictionary<string, object> row;
			return this.equipments.TryGetValue(_equipmentId, out row) ? row : null;
		}

		public int EquipmentType(int _equipmentId)
		{
			return Int(this.Equipment(_equipmentId), "equipment_type");
		}

		/// <summary>The orb ids of a grade's six slots.</summary>
		public int[] OrbSet(int _grade)
		{
			return this.OrbSets[Math.Min(Math.Max(_grade, 1), this.OrbSets.Count) - 1];
		}

		/// <summary>A value of an equipment.json list by star (1-based; the last entry serves higher stars).</summary>
		public int ByStar(string _key, int _star)
		{
			List<object> list = (List<object>)this.EquipmentData[_key];
			return Convert.ToInt32(list[Math.Min(Math.Max(_star, 1), list.Count) - 1]);
		}

		/// <summary>The grade a character needs for its equipment slot (0-based) to open: the grade of that slot's frame colour.</summary>
		public static int SlotReleaseGrade(int _slot)
		{
			return FRAME_GRADES[Math.Min(_slot, FRAME_GRADES.Length - 1)];
		}

		/// <summary>Equipment slots of each type that a character of this top grade has (its top frame colour).</summary>
		public static int EquipSlots(int _maxGrade)
		{
			int slots = 0;
			foreach (int grade in FRAME_GRADES) {
				if (grade <= _maxGrade) {
					slots++;
				}
			}
			return Math.Max(slots, 1);
		}

		public static int Int(Dictionary<string, object> _row, string _key, int _default = 0)
		{
			object value;
			if (_row == null || !_row.TryGetValue(_key, out value) || value == null) {
				return _default;
			}
			return Convert.ToInt32(value);
		}
	}
}
