/*
 * Holds one chat message between a sender, in the unprefixed fields, and a recipient, in the To
 * fields. The Target properties pick the other party as the local player sees it: for an own
 * message they return the recipient, and otherwise the sender.
 */
using UnityEngine;

namespace Saga
{
	public class ChatContent
	{
		public bool isOwnMessage { get; set; }
		public int AvatarIcon { get; set; }
		public int AvatarFrame { get; set; }
		public int ToAvatarIcon { get; set; }
		public int ToAvatarFrame { get; set; }
		public string Content { get; set; }
		public string PlayerName { get; set; }
		public string ToPlayerName { get; set; }
		public string FromId { get; set; }
		public string ToId { get; set; }
		public long dateTime { get; set; }
		public long lastReadTime { get; set; }
		public string Link { get; set; }

		public string TargetId { get { return this.isOwnMessage ? this.ToId : this.FromId; } }
		public string TargetName { get { return this.isOwnMessage ? this.ToPlayerName : this.PlayerName; } }
		public int TargetAvatarIcon { get { return this.isOwnMessage ? this.ToAvatarIcon : this.AvatarIcon; } }
		public int TargetAvatarFrame { get { return this.isOwnMessage ? this.ToAvatarFrame : this.AvatarFrame; } }
	}
}
