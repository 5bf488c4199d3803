namespace Saga
{
	/// <summary>
	/// Ids of the chat-side requests sent to the game server; a request and its reply share the id.
	/// </summary>
	public enum PacketCode
	{
		/// <summary>Another player's profile (PK_PLAYER_OTHER_INFO): sends other_player_id and scene_type, the reply carries other_player.</summary>
		CLIENT_OTHER_PLAYER_INFORMATION = 208,
		/// <summary>The player's world chat room (PK_CHAT_INFO): the reply carries world_room_id and, optionally, world_room_creation.</summary>
		CLIENT_GET_ROOM = 1601,
		/// <summary>Moves to another world channel (PK_CHAT_CHANGE_WORLD_CHANNEL): sends channel_id, the reply carries world_room_id; state 1601 means the channel is full.</summary>
		CLIENT_CHANGE_ROOM = 1602,
	}
}
