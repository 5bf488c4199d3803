// Stands in for the game server's chat-room packets: the world channel a player chats in (1601-1603).
using System.Collections.Generic;

namespace GameServer
{
	internal static class ChatHandlers
	{
		/// <summary>Room state by fill: room to spare, half full or more, full.</summary>
		private const int ROOM_FREE = 0;
		private const int ROOM_BUSY = 1;
		private const int ROOM_FULL = 2;

		/// <summary>State code of a full channel.</summary>
		private const int CHANNEL_FULL = 1601;

		/// <summary>
		/// 1601 {} -> {world_room_id, world_room_creation}: the player's world channel (a first ask
		/// puts the player in the first channel with room) and the number of channels.
		/// </summary>
		[Packet(1601)]
		private static Dictionary<string, object> GetRoom(Session _session, Dictionary<string, object> _request)
		{
			ChatWorld chat = ChatWorld.Of(_session.World);
			Player me = _session.Player;
			if (me.WorldChannel == 0) {
				Dictionary<int, int> occupancy = chat.Occupancy(_session.Servers);
				int channel = 1;
				int count;
				while (channel < chat.Channels && occupancy.TryGetValue(channel, out count) && count >= chat.ChannelCapacity) {
					channel++;
				}
				me.WorldChannel = channel;
			}
			return new Dictionary<string, object> {
				{ "world_room_id", me.WorldChannel },
				{ "world_room_creation", chat.Channels },
			};
		}

		/// <summary>
		/// 1602 {channel_id} -> {world_room_id}: moves the player to that channel. Errors: full 1601,
		/// no such channel 2.
		/// </summary>
		[Packet(1602)]
		private static Dictionary<string, object> ChangeRoom(Session _session, Dictionary<string, object> _request)
		{
			ChatWorld chat = ChatWorld.Of(_session.World);
			Player me = _session.Player;
			int channel = _request.GetInt("channel_id");
			if (channel < 1 || channel > chat.Channels) {
				return new Dictionary<string, object> { { "state_code", 2 } };
			}
			int count;
			if (channel != me.WorldChannel && chat.Occupancy(_session.Servers).TryGetValue(channel, out count) && count >= chat.ChannelCapacity) {
				return new Dictionary<string, object> { { "state_code", CHANNEL_FULL } };
			}
			me.WorldChannel = channel;
			return new Dictionary<string, object> { { "world_room_id", channel } };
		}

		/// <summary>
		/// 1603 {channel_from, channel_to} -> {json_room_info}: each channel of the range, by number,
		/// with its state (0 room to spare, 1 half full or more, 2 full).
		/// </summary>
		[Packet(1603)]
		private static Dictionary<string, object> RoomInfo(Session _session, Dictionary<string, object> _request)
		{
			ChatWorld chat = ChatWorld.Of(_session.World);
			Dictionary<int, int> occupancy = chat.Occupancy(_session.Servers);
			Dictionary<string, object> rooms = new Dictionary<string, object>();
			int to = System.Math.Min(_request.GetInt("channel_to"), chat.Channels);
			for (int channel = System.Math.Max(1, _request.GetInt("channel_from")); channel <= to; channel++) {
				int count;
				occupancy.TryGetValue(channel, out count);
				int state = count >= chat.ChannelCapacity ? ROOM_FULL : (count * 2 >= chat.ChannelCapacity ? ROOM_BUSY : ROOM_FREE);
				rooms[channel.ToString()] = state.ToString();
			}
			return new Dictionary<string, object> { { "json_room_info", Json.Serialize(rooms) } };
		}
	}
}
