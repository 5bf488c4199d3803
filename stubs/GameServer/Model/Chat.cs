// Stands in for the chat's server state: the world channels the game server hands out (Data/chat.json)
// and each player's chat part (channel, private-chat partners, profile card).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	/// <summary>A player's part of the chat.</summary>
	public sealed partial class Player
	{
		/// <summary>The world channel the player is in; 0 before the first ask.</summary>
		public int WorldChannel { get; set; }

		/// <summary>Private-chat partners kept on the chat server (its roster), by player id.</summary>
		public List<int> ChatRoster { get; } = new List<int>();

		/// <summary>The profile card the player published on the chat server (its vCard), or null.</summary>
		public ChatCard ChatCard { get; set; }
	}

	public sealed class ChatCard
	{
		public string Nickname { get; set; }

		public string Description { get; set; }

		/// <summary>Base64 of a PNG, or null.</summary>
		public string Photo { get; set; }
	}

	/// <summary>The world channels of one World: how many there are and how many players each holds.</summary>
	public sealed class ChatWorld
	{
		private static readonly ConditionalWeakTable<World, ChatWorld> worlds = new ConditionalWeakTable<World, ChatWorld>();

		private ChatWorld(World _world)
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)_world.ReadData("chat.json");
			this.Channels = rules.GetInt("channels");
			this.ChannelCapacity = rules.GetInt("channel_capacity");
			this.RoomHistory = rules.GetInt("room_history");
		}

		public static ChatWorld Of(World _world)
		{
			return worlds.GetValue(_world, w => new ChatWorld(w));
		}

		public int Channels { get; set; }

		/// <summary>Players a channel holds.</summary>
		public int ChannelCapacity { get; set; }

		/// <summary>Messages a chat room keeps for those who enter it.</summary>
		public int RoomHistory { get; set; }

		/// <summary>World room name of a channel on the chat server.</summary>
		public static string WorldRoom(int _channel)
		{
			return "world_" + _channel;
		}

		/// <summary>Online players (with a game server connection) in each channel.</summary>
		public Dictionary<int, int> Occupancy(StandInServers _servers)
		{
			return _servers.GetSessions(ServerRole.Game)
				.Where(s => s.Player != null && s.Player.WorldChannel != 0)
				.Select(s => s.Player).Distinct()
				.GroupBy(p => p.WorldChannel)
				.ToDictionary(g => g.Key, g => g.Count());
		}
	}
}
