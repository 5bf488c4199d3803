using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// The present box (stash), one page at a time.
	/// Packets: 1501 INBOX_LIST {page} -> {inbox_count, max_page, inbox: JSON array of StashData};
	/// 1502 INBOX_GET {inbox_id} and 1503 INBOX_GET_ALL {} -> {received: JSON array of StashData,
	/// converted: array of convert types}. Receive replies may carry player/items/equipments/
	/// characters, which GameManager.UpdateGameModels applies. state holds the last reply's
	/// state code.
	/// </summary>
	public class Stash : IDisposable
	{
		public const int PACKET_INBOX_LIST = 1501;
		public const int PACKET_INBOX_GET = 1502;
		public const int PACKET_INBOX_GET_ALL = 1503;

		private SessionBase.EventHandler packetDispatchHandler;
		private List<long> stashIds = new List<long>();
		private Dictionary<long, StashData> stashDatas = new Dictionary<long, StashData>();
		private List<StashData> receivedItems = new List<StashData>();
		private List<int> convertedItems = new List<int>();
		private int requestedPage = 1;

		public Stash()
		{
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			SceneManager.Instance.SetDisposable(this);
			this.currentPageNum = 1;
			this.maxPageNum = 1;
			this.state = 1;
		}

		public bool waiting { get; private set; }
		public int state { get; private set; }
		public int inboxCount { get; private set; }
		public int currentPageNum { get; private set; }
		public int maxPageNum { get; private set; }

		/// <summary>Loads the first page.</summary>
		public void Initialize()
		{
			this.GetServerDataWithNum(1);
		}

		public void GetServerDataWithNum(int _pageNum)
		{
			this.waiting = true;
			this.requestedPage = _pageNum;
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_INBOX_LIST, new Dictionary<string, object>()
			{
				{ "page", _pageNum },
			}, 30));
		}

		/// <summary>Ids of the presents on the current page, in server order.</summary>
		public List<long> GetStashIds()
		{
			return this.stashIds;
		}

		public StashData GetWithId(long _id)
		{
			StashData data;
			return this.stashDatas.TryGetValue(_id, out data) ? data : null;
		}

		public void ReceiveItem(long _id)
		{
			this.waiting = true;
			this.receivedItems = new List<StashData>();
			this.convertedItems = new List<int>();
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_INBOX_GET, new Dictionary<string, object>()
			{
				{ "inbox_id", _id },
			}, 30));
		}

		public void ReceiveAllItem()
		{
			this.waiting = true;
			this.receivedItems = new List<StashData>();
			this.convertedItems = new List<int>();
			Network.Instance.GameServer.Send2(PacketMessage.Create(PACKET_INBOX_GET_ALL, new Dictionary<string, object>(), 30));
		}

		/// <summary>Presents taken by the last receive.</summary>
		public List<StashData> GetReceivedItems()
		{
			return this.receivedItems;
		}

		/// <summary>Kinds of resource that the last receive converted because a limit was reached.</summary>
		public List<int> GetConvertedItems()
		{
			return this.convertedItems;
		}

		[PacketDispatch(PACKET_INBOX_LIST)]
		public PacketResult ReceiveInboxList(IMessage _msg)
		{
			// The present box checker asks for the same packet; only a request of this stash is
			// answered here.
			if (!this.waiting)
			{
				return PacketResult.SUCCESS;
			}
			this.state = _msg.StateCode;
			if (_msg.IsStateOK)
			{
				Dictionary<string, object> data = _msg.MessageData;
				this.stashIds = new List<long>();
				this.stashDatas = new Dictionary<long, StashData>();
				foreach (Dictionary<string, object> row in GetRows(data, "inbox"))
				{
					StashData stash = new StashData(row);
					if (!this.stashDatas.ContainsKey(stash.id))
					{
						this.stashIds.Add(stash.id);
					}
					this.stashDatas[stash.id] = stash;
				}
				this.inboxCount = data.ContainsKey("inbox_count") ? data["inbox_count"].ToInt() : this.stashIds.Count;
				this.maxPageNum = Math.Max(1, data.ContainsKey("max_page") ? data["max_page"].ToInt() : 1);
				this.currentPageNum = Math.Min(Math.Max(1, this.requestedPage), this.maxPageNum);
				GameManager.GetGameAnnounce().PresentBoxCount = this.inboxCount;
			}
			this.waiting = false;
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(PACKET_INBOX_GET)]
		[PacketDispatch(PACKET_INBOX_GET_ALL)]
		public PacketResult ReceiveInboxGet(IMessage _msg)
		{
			this.state = _msg.StateCode;
			if (_msg.IsStateOK)
			{
				this.receivedItems = new List<StashData>();
				foreach (Dictionary<string, object> row in GetRows(_msg.MessageData, "received"))
				{
					StashData stash = new StashData(row);
					this.receivedItems.Add(stash);
				}
				this.convertedItems = new List<int>();
				IList converted = _msg.MessageData.ContainsKey("converted") ? _msg.MessageData["converted"] as IList : null;
				if (converted != null)
				{
					foreach (object type in converted)
					{
						this.convertedItems.Add(type.ToInt());
					}
				}
			}
			this.waiting = false;
			return PacketResult.SUCCESS;
		}

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
			this.waiting = false;
		}

		/// <summary>Rows of a list given natively or as a JSON string.</summary>
		private static List<Dictionary<string, object>> GetRows(Dictionary<string, object> _data, string _key)
		{
			if (!_data.ContainsKey(_key) || _data[_key] == null)
			{
				return new List<Dictionary<string, object>>();
			}
			object value = _data[_key];
			if (value is string)
			{
				value = MiniJSON.Json.Deserialize((string)value);
			}
			return Master.GetRows(value, null);
		}
	}
}
