// Stands in for the game server's giving of what a gacha drew, through the player's characters,
// equipment and items (Model/Characters.cs), and for the master rows a category
// shows for its appeals.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal sealed class GachaGrants
	{
		private readonly Session session;
		private readonly Player player;
		private readonly List<int> characterIds = new List<int>();
		private readonly List<int> itemIds = new List<int>();
		private readonly List<long> equipmentIds = new List<long>();

		public GachaGrants(Session _session)
		{
			this.session = _session;
			this.player = _session.Player;
		}

		/// <summary>Equipment the player holds (the box the draws must fit in).</summary>
		public static int EquipmentCount(Player _player)
		{
			return _player.Equipments.Count;
		}

		/// <summary>The master rows of the contents (appeals and line-up) of one content type (characters or equipment) that exist, once each.</summary>
		public static List<object> Masters(Player _player, IEnumerable<object> _contents, int _contentType)
		{
			List<object> rows = new List<object>();
			foreach (int id in _contents.Cast<Dictionary<string, object>>().Where(a => a.GetInt("content_type") == _contentType).Select(a => a.GetInt("content_id")).Distinct()) {
				if (_contentType == GachaCatalog.CONTENT_CHARACTER && _player.Catalog.Character(id) != null) {
					rows.Add(CharacterRows.CharacterRow(_player, id));
				}
				else if (_contentType == GachaCatalog.CONTENT_EQUIPMENT && _player.Catalog.Equipment(id) != null) {
					rows.Add(_player.Catalog.Equipment(id));
				}
			}
			return rows;
		}

		/// <summary>
		/// Gives one drawn entry and answers its row of the 703 result. A character already held
		/// comes as its soul stones (as many as its initial star converts to).
		/// </summary>
		public Dictionary<string, object> Give(GachaPoolEntry _entry)
		{
			Dictionary<string, object> row = new Dictionary<string, object> {
				{ "type", _entry.ContentType },
				{ "id", _entry.ContentId },
			};
			switch (_entry.ContentType) {
			case GachaCatalog.CONTENT_CHARACTER: {
				bool isNew = this.player.AddCharacter(_entry.ContentId);
				if (!isNew) {
					Dictionary<string, object> master = this.player.Catalog.Character(_entry.ContentId);
					int souls = SoulStones(this.session, master);
					int soulItemId = CharacterCatalog.Int(master, "soul_item_id");
					this.player.AddItem(soulItemId, souls);
					this.itemIds.Add(soulItemId);
				}
				this.characterIds.Add(_entry.ContentId);
				row["is_new"] = isNew;
				break;
			}
			case GachaCatalog.CONTENT_EQUIPMENT: {
				bool isNew = !this.player.Equipments.Values.Any(e => e.EquipmentId == _entry.ContentId);
				EquipmentState equipment = this.player.AddEquipment(_entry.ContentId);
				this.equipmentIds.Add(equipment.SequenceId);
				row["sequence_id"] = equipment.SequenceId;
				row["is_new"] = isNew;
				break;
			}
			case GachaCatalog.CONTENT_ITEM: {
				row["is_new"] = this.player.ItemAmount(_entry.ContentId) == 0;
				this.player.AddItem(_entry.ContentId, _entry.ContentAmount);
				this.itemIds.Add(_entry.ContentId);
				break;
			}
			}
			return row;
		}

		/// <summary>The soul stones a character already held converts to: as many as its initial star gives.</summary>
		public static int SoulStones(Session _session, Dictionary<string, object> _master)
		{
			return CharacterCatalog.Int(GrowthMasters.Of(_session).ConvertSoulStones[CharacterCatalog.Int(_master, "init_star") - 1], "souls");
		}

		/// <summary>The reply keys of the models the draws changed.</summary>
		public Dictionary<string, object> ChangedModels()
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			if (this.characterIds.Count > 0) {
				reply["characters"] = CharacterRows.CharactersJson(this.player, this.characterIds.Distinct());
			}
			if (this.itemIds.Count > 0) {
				reply["items"] = CharacterRows.ItemsJson(this.player, this.itemIds.Distinct());
			}
			if (this.equipmentIds.Count > 0) {
				reply["equipments"] = CharacterRows.EquipmentsJson(this.player, this.equipmentIds);
			}
			return reply;
		}
	}
}
