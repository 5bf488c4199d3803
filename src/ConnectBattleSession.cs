/*
 * Holds the websocket session for the server whose close notices carry SERVER_TYPE.CONNECT_BATTLE.
 * Its address is built from serverAddr and serverPort, which callers set before Connect. On open
 * it sends a packet 5 message with the account id, and every incoming message first goes through
 * LinkSession, so the packet 5 reply decides whether IsConnected can become true. Outgoing
 * messages are cached by packet type for timeout tracking, except four types. CheckTimeout, called
 * by Network each frame, reports expired entries and removes them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	public class ConnectBattleSession : SessionBase
	{
		private Dictionary<int, IMessage> messageCache = new Dictionary<int, IMessage>();

		public ConnectBattleSession()
		{
		}

		public string Url { 
			get {
				return (this.ValidUrl()) ? string.Format("ws://{0}:{1}", this.serverAddr, this.serverPort) : null;
			}
		}

		public string serverAddr;
		public int serverPort;

		public bool ValidUrl()
		{
			return !string.IsNullOrEmpty(this.serverAddr) && this.serverPort != 0;
		}

		/// <summary>
		/// After this, ValidUrl stays false and Url stays null until both fields are set again.
		/// </summary>
		public void ResetUrl()
		{
			this.serverAddr = null;
			this.serverPort = 0;
		}

		public void Connect()
		{
			this.Connect(this.Url);
		}

		public override void Connect(string _url)
		{
			base.Connect(_url);
			if (this.socket == null) {
				return;
			}

			this.socket.Opened += (object sender, System.EventArgs args) => {
                // The account id was read from preferences by base.Connect just before the socket
                // was created; the server's packet 5 reply is what LinkSession inspects.
                PacketMessage message = PacketMessage.Create(5,
					new Dictionary<string, object> {
					{ Constant.DataKey.ACCOUNT_ID, this.accountId },
				});

				this.socket.Send2(message);
			};
			this.socket.Message += (object sender, SocketMessageEventArgs args) => {
				// LinkSession runs before the handler, so a packet 5 reply has already set
				// isLinkSession, or Network's IsLinkSessionFail, before any listener receives it.
				this.LinkSession(args.Message);
				if (this.handler != null) {
					this.handler(args.Message);
				}
			};
			this.socket.Closed += (object sender, System.EventArgs args) => {
				if (this.handler != null) {
					// Server type 2 matches SERVER_TYPE.CONNECT_BATTLE, so listeners can tell this
					// close apart from the other sessions.
					PacketMessage message = PacketMessage.Create(90002,
						new Dictionary<string, object> {
						{ Constant.DataKey.PACKET_TYPE, 90002 },
						{ Constant.DataKey.SERVER_TYPE, 2 },
                    });

					this.handler(message);
				}
			};
			this.socket.Error += (object sender, SocketErrorEventArgs args) => {
				if (this.handler != null) {
					// A socket error becomes a packet type 1 message with error code 2, carrying
					// the socket's text and exception.
					PacketMessage message = PacketMessage.Create(1,
						new Dictionary<string, object> {
						{ Constant.DataKey.PACKET_TYPE, 1 },
						{ Constant.DataKey.ERROR_CODE, 2 },
						{ Constant.DataKey.MESSAGE, args.Message },
						{ Constant.DataKey.EXCEPTION, args.Exception },
					});

					this.handler(message);
				}
			};

			this.socket.Connect();
		}

		public override void Disconnect()
		{
			if (this.messageCache != null) {
				this.messageCache.Clear();
			}

			base.Disconnect();
		}

		/// <summary>
		/// Send the specified message.
		/// </summary>
		/// <param name="_msg">Message</param>
		public override void Send(IMessage _msg)
		{
			// Packet types 5011, 5012, 5015 and 5038 are never cached, so they are never timed out
			// here, and replies to them find nothing to clear.
			System.Diagnostics.Debug.Assert(_msg != null, GetType() + ".Send PacketMessage == null");

			// NOTE:ネットワークキュー対策
			if (_msg.PacketType != 5011 && _msg.PacketType != 5012 &&
			    _msg.PacketType != 5015 && _msg.PacketType != 5038) {
				// No null check is needed because the cache is created at declaration and this
				// class never reassigns it.
				if (this.messageCache.ContainsKey(_msg.PacketType)) {
					this.messageCache[_msg.PacketType] = _msg;
				} else {
					this.messageCache.Add(_msg.PacketType, _msg);
				}
			}

			base.Send(_msg);
		}

		/// <summary>
		/// Send2 the specified message.
		/// </summary>
		/// <param name="_msg">Message</param>
		public override void Send2(IMessage _msg)
		{
			System.Diagnostics.Debug.Assert(_msg != null, GetType() + ".Send2 PacketMessage == null");

			// NOTE:ネットワークキュー対策(タイムアウトを使わない)
			if (_msg.PacketType != 5011 && _msg.PacketType != 5012 &&
			    _msg.PacketType != 5015 && _msg.PacketType != 5038) {
				if (this.messageCache.ContainsKey(_msg.PacketType)) {
					this.messageCache[_msg.PacketType] = _msg;
				} else {
					this.messageCache.Add(_msg.PacketType, _msg);
				}
			}
			base.Send2(_msg);
		}

		public void ClearCachedMessage(int _packetId)
		{
			// An empty cache returns at once. Otherwise a missing key is simply a no-op.
			if (this.messageCache.Count == 0) {
				return;
			}

			if (this.messageCache.ContainsKey(_packetId)) {
				this.messageCache.Remove(_packetId);
			}
		}

		public void CheckTimeout()
		{
			if (this.messageCache == null) {
				return;
			}

			List<int> deleteMigrateMessage = new List<int>();
			foreach (var iter in this.messageCache) {
				Message msg = iter.Value as Message;
				if (msg == null) {
					continue;
				}
				if (msg.TimeOutSecond <= 0) {
					continue;
				}

				double timeout = (TimeUtil.UtcNow - msg.TimeOutStartTime).TotalSeconds;
				// The elapsed time must strictly exceed TimeOutSecond. A 5 s limit therefore fails
				// at 5.1 s, not at 5.0 s.
				if (timeout > msg.TimeOutSecond) {
					if (msg.MessageData.ContainsKey(Constant.DataKey.STATE_CODE)) {
						msg.MessageData[Constant.DataKey.STATE_CODE] = 3;
					} else {
						msg.MessageData.Add(Constant.DataKey.STATE_CODE, 3);
					}
					msg.StateCode = 3;
					msg.IsStateOK = false;
					if (msg.MessageData.ContainsKey(Constant.DataKey.CLIENT_ERROR)) {
						msg.MessageData[Constant.DataKey.CLIENT_ERROR] = string.Format("Client TimeOut, SendState:{0}", msg.SendState);
					} else {
						msg.MessageData.Add(Constant.DataKey.CLIENT_ERROR, string.Format("Client TimeOut, SendState:{0}", msg.SendState));
					}

					if (this.handler != null) {
						this.handler(msg);
					}

					deleteMigrateMessage.Add(msg.PacketType);

					if (this.socket != null) {
						// The socket is told the send was abandoned after the handler has received
						// the failed message.
						this.socket.OnMessageSendAbort(msg);
					}
				}
			}

			// Keys are collected first and removed afterwards, because removing inside the foreach
			// would invalidate the enumerator.
			for (int i = 0; i < deleteMigrateMessage.Count; i++) {
				this.ClearCachedMessage(deleteMigrateMessage[i]);
			}
		}
	}
}
