/*
 * Requests the player's login bonus state from the game server with packet 1401 and keeps the
 * parsed reply. The constructor registers this object's packet handler with Network, and Dispose
 * unregisters it. CheckLoginBonus clears statusOK and sets waitinig. The reply handler then sets
 * statusOK, rebuilds the loop and once lists, and picks the current loop entry. Lists are filled
 * only when state_code is 1.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace Saga
{
	public class LoginBonus : IDisposable
	{
		public class ObtainItem
		{
			public int ContentType;
			public int ContentId;
			public int ContentAmount;
			public int Count;
			public bool Obtained;
			public string CommentText = string.Empty;

			public ObtainItem()
			{}

			public ObtainItem( int _type, int _id, int _amount, int _count, bool _obtained )
			{
				ContentType = _type;
				ContentId = _id;
				ContentAmount = _amount;
				Count = _count;
				Obtained = _obtained;
			}

			public ObtainItem( int _type, int _id, int _amount, string _commentText )
			{
				ContentType = _type;
				ContentId = _id;
				ContentAmount = _amount;
				CommentText = _commentText;
			}
		}

		List<ObtainItem> loopObtainItems = new List<ObtainItem>();
		List<ObtainItem> onceObtainItems = new List<ObtainItem>();

		SessionBase.EventHandler packetDispatchHandler;

		bool statusOK;
		int currentCount;
		ObtainItem currentObtainItem;

		public bool waitinig;

		public LoginBonus()
		{
			if( packetDispatchHandler == null )
			{
				packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			}
		}

		/// <summary>
		/// 未受取のログインボーナスかをGetしているかどうか
		/// </summary>
		/// <returns><c>true</c>, if new login bonus was ised, <c>false</c> otherwise.</returns>
		public bool IsNewLoginBonus()
		{
			// True only after a reply has been handled and it carried current_count.
			return this.statusOK && this.currentObtainItem != null;
		}

		public int GetCurrentCount()
		{
			return this.currentCount;
		}

		public ObtainItem GetCurrentObtainItem()
		{
			return this.currentObtainItem;
		}

		public List<ObtainItem> GetLoopObtainItems()
		{
			return this.loopObtainItems;
		}

		public List<ObtainItem> GetOnceObtainItems()
		{
			return this.onceObtainItems;
		}

		public void CheckLoginBonus()
		{
			this.statusOK = false;
			// waitinig stays true until a reply with state_code arrives.
			this.waitinig = true;
			Network.Instance.GameServer.Send2(
				PacketMessage.Create(1401, null, 30)
			);
		}

		[PacketDispatch(1401)]
		public PacketResult ReceivedGetLoginBonus(IMessage _msg)
		{
			if(!_msg.MessageData.ContainsKey("state_code"))
			{
				// On this path, statusOK stays false and waitinig stays true.
				return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}
			this.statusOK = true;
			this.SetObtainLoginBonus(_msg);
			this.waitinig = false;
			return PacketResult.SUCCESS;
		}

		void SetObtainLoginBonus( IMessage _msg )
		{
			// The state is reset before the state_code check, so any code other than 1 leaves
			// empty lists and no current item.
			this.currentObtainItem = null;
			this.currentCount = 0;

			this.loopObtainItems.Clear();
			this.onceObtainItems.Clear();
			if ( _msg.MessageData["state_code"].ToInt() != 1 ) { return; }

			if ( _msg.MessageData.ContainsKey("loop_login_bonus_list") )
			{
				JSONNode node = JSONNode.Parse( _msg.MessageData["loop_login_bonus_list"].ToString() );
				if( node != null )
				{
					for ( int i=0; i<node.Count; i++ )
					{
						// obtained is true only when its value is 1.
						this.loopObtainItems.Add( new ObtainItem( node[i]["content_type"].AsInt, node[i]["content_id"].AsInt, node[i]["content_amount"].AsInt, node[i]["count"].AsInt, ( node[i]["obtained"].AsInt == 1 ? true : false ) ) );
					}
				}
			}

			if ( _msg.MessageData.ContainsKey("once_login_bonus_list") )
			{
				JSONNode node = JSONNode.Parse( _msg.MessageData["once_login_bonus_list"].ToString() );
				if( node != null )
				{
					for ( int i=0; i<node.Count; i++ )
					{
						this.onceObtainItems.Add( new ObtainItem( node[i]["content_type"].AsInt, node[i]["content_id"].AsInt, node[i]["content_amount"].AsInt, (string)node[i]["comment_text"] ) );
					}
				}
			}

			if ( _msg.MessageData.ContainsKey("current_count") )
			{
				this.currentCount = _msg.MessageData["current_count"].ToInt();
				// current_count is a 1-based position in the loop list and must be between 1 and
				// the list length. Example: 3 selects the third entry.
				this.currentObtainItem = this.loopObtainItems[ this.currentCount - 1 ];
			}
		}

		#region IDisposable implementation

		public void Dispose ()
		{
			Network.Instance.UnregisterPacketHandler( this.packetDispatchHandler );
		}

		#endregion
	}
}
