// Stands in for the game server's giving of what a gacha drew: through the player's characters,
// equipment and items (area B's model), and the master rows a category shows for its appeals.
using System.Collections.Generic;

namespace GameServer
{
	internal sealed class GachaGrants
	{
		private readonly World world;
		private readonly Player player;

		public GachaGrants(World _world, Player _player)
		{
			this.world = _world;
			this.player = _player;
		}

		/// <summary>Equipment the player holds (the box the draws must fit in).</summary>
		public static int EquipmentCount(Player _player)
		{
			return 0;
		}

		/// <summary>The master rows of the appeals of one content type (characters or equipment).</summary>
		public static List<object> Masters(World _world, List<object> _appeals, int _contentType)
		{
			return new List<object>();
		}

		/// <summary>Gives one drawn entry; answers its row of the 703 result.</summary>
		public Dictionary<string, object> Give(GachaPoolEntry _entry)
		{
			return new Dictionary<string, object> {
				{ "type", _entry.ContentType },
				{ "id", _entry.ContentId },
			};
		}

		/// <summary>The reply keys of the models the draws changed.</summary>
		public Dictionary<string, object> ChangedModels()
		{
			return new Dictionary<string, object>();
		}
	}
}
