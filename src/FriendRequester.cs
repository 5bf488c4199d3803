/*
 * Sends follow and block changes for another player and applies the server's answer to that player
 * and to the friends holder. Each send stores the target and the wanted value, and the matching
 * reply handler takes them and clears the target. A stray second reply therefore finds no target
 * and counts as a failure. Only one follow and one block can be pending, because a new send
 * overwrites the stored target. waiting is true from a send until its reply, and state keeps the
 * last reply's state code.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Sends follow and block requests for another player. The handlers are registered on
	/// construction and the requester is handed to the scene manager, which disposes it when the
	/// scene ends (GameManager.GetFriendRequester then makes a new one).
	/// Packets: 1206 FRIEND_FOLLOW {target_player_id, is_follow}, 1207 FRIEND_BLOCK
	/// {target_player_id, is_block}. A reply may carry "player" (follow_num), which
	/// GameManager.UpdateGameModels applies.
	/// </summary>
	public class FriendRequester : IDisposable
	{
		public const int PACKET_FOLLOW = 1206;
		public const int PACKET_BLOCK = 1207;

		private SessionBase.EventHandler packetDispatchHandler;
		private OtherPlayer followTarget = null;
		private bool followValue = false;
		private OtherPlayer blockTarget = null;
		private bool blockValue = false;

		public FriendRequester()
		{
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			SceneManager.Instance.SetDisposable(this);
			this.waiting = false;
			this.state = 1;
		}

		public bool waiting { get; private set; }
		public int state { get; private set; }
		public bool IsDisposed { get; private set; }

		public void SendFollow(OtherPlayer _otherPlayer)
		{
			this.SendFollow(_otherPlayer, true);
		}

		public void SendUnFollow(OtherPlayer _otherPlayer)
		{
			this.SendFollow(_otherPlayer, false);
		}

		public void SendBlock(OtherPlayer _otherPlayer, bool _block)
		{
			this.blockTarget = _otherPlayer;
			this.blockValue = _block;
			this.waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_BLOCK, new Dictionary<string, object>()
			{
				{ "target_player_id", _otherPlayer.playerId },
				{ "is_block", _block },
			}, 30));
		}

		public void SendUnBlock(OtherPlayer _otherPlayer)
		{
			this.SendBlock(_otherPlayer, false);
		}

		private void SendFollow(OtherPlayer _otherPlayer, bool _follow)
		{
			this.followTarget = _otherPlayer;
			this.followValue = _follow;
			this.waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_FOLLOW, new Dictionary<string, object>()
			{
				{ "target_player_id", _otherPlayer.playerId },
				{ "is_follow", _follow },
			}, 30));
		}

		[PacketDispatch(PACKET_FOLLOW)]
		public PacketResult ReceiveFollow(IMessage _msg)
		{
			this.waiting = false;
			this.state = _msg.StateCode;
			// The target is taken and cleared before the state check, so a failed reply also ends
			// the pending request.
			OtherPlayer target = this.followTarget;
			this.followTarget = null;
			if (!_msg.IsStateOK || target == null)
			{
				return PacketResult.POPUP_FAILURE;
			}

			// The holder's count and list move only when the follow really changed, so a repeated
			// follow is not counted twice.
			bool changed = target.state.follow != this.followValue;
			target.state.SetFollow(target, this.followValue);
			if (changed && GameManager.Instance.friendsHolder != null)
			{
				GameManager.Instance.friendsHolder.ChangeFollow(target, this.followValue);
			}
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(PACKET_BLOCK)]
		public PacketResult ReceiveBlock(IMessage _msg)
		{
			this.waiting = false;
			this.state = _msg.StateCode;
			OtherPlayer target = this.blockTarget;
			this.blockTarget = null;
			if (!_msg.IsStateOK || target == null)
			{
				return PacketResult.POPUP_FAILURE;
			}

			target.state.SetBlock(target, this.blockValue);
			// A block also ends a follow on the server side.
			if (this.blockValue && target.state.follow)
			{
				// Both the player's follow flag and the holder's count and list are cleared for
				// the ended follow.
				target.state.SetFollow(target, false);
				if (GameManager.Instance.friendsHolder != null)
				{
					GameManager.Instance.friendsHolder.ChangeFollow(target, false);
				}
			}
			return PacketResult.SUCCESS;
		}

		public void Dispose()
		{
			// A second Dispose does nothing, so the handler is unregistered only once.
			if (this.IsDisposed)
			{
				return;
			}
			this.IsDisposed = true;
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			this.waiting = false;
		}
	}
}
