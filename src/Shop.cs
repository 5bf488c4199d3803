/*
 * Keeps the shop tabs and the currently open shop's data, exchanging packets with the game server.
 * Request methods set waiting and send a packet; the handlers marked with PacketDispatch apply the
 * reply and record its state code. The handler is registered in the constructor and unregistered
 * in Dispose, so an instance keeps receiving packets until it is disposed. SetReceivedShopDatas
 * parses replies, applying the tab, shop and assort sections in that order, and the assort section
 * fills whichever shop the shop section made current. Buy and sell replies update the token object
 * passed in through SetTokenClass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace Saga
{
	/// <summary>
	/// ショップ画面情報クラス
	/// </summary>
	public class Shop : IDisposable
	{
		private const char SEPARATOR = '\t';
		private const string DEFAULT_ICON_NAME = "icon_shop_merchant";
		private const int DEFAULT_ASSISTANT_ID = 201006;

		/// <summary>
		/// Shop ids in the order first received, used for page lookups; shopDatas holds the data by
		/// id.
		/// </summary>
		private List<int> shopIds = new List<int>();
		private Dictionary<int, ShopData> shopDatas = new Dictionary<int, ShopData> ();
		/// <summary>
		/// Set by a reply's shop section; Buy and the assort section both act on it.
		/// </summary>
		private ShopData currentShopData;
		private SessionBase.EventHandler packetDispatchHandler;
		private Token token; 
		private Dictionary<string, object> shopParams;

		public Shop()
		{
			if (this.packetDispatchHandler == null)
			{
				this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			}	
		}

		public bool IsInitialized()
		{
			return this.shopDatas != null && 0 < this.shopDatas.Count;
		}

		public bool waiting
		{
			get;
			private set;
		}

		public int state
		{
			get;
			private set;
		}

		public int Count
		{
			get
			{
				return this.shopIds.Count;
			}
		}

		/// <summary>
		/// Clears the held shops and sends a tab request, whose reply is handled by
		/// ReceivedShopInfoTab and fills the list. waiting is cleared here and not raised for this
		/// request, unlike the other requests.
		/// </summary>
		public void Initialize(int _shopId)
		{
			this.shopIds = new List<int>();
			this.shopDatas = new Dictionary<int,ShopData>();
			this.waiting = false;
			this.state = (int)ResultCode.OK;
			// Copies the game announcer's next-update and close-time lists at start.
			tabNotifyIconNextUpdateTimeList = GameManager.GetGameAnnounce ().NextShopTimeList;
			tabNotifyIconCloseTimeList = GameManager.GetGameAnnounce ().LimitShopCloseTimeList;

			Network.Instance.GameServer.Send2(PacketMessage.Create((int)Constant.PacketType.SHOP_TAB, new Dictionary<string, object>
				{
					{"shop_id", _shopId}   
				},
				30));
		}

		/// <summary>
		/// ショップデータの取得
		/// </summary>
		public void GetShopDataRequest(int _shopId)
		{
			// waiting stays true until ReceivedShopInfo clears it.
			this.waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)Constant.PacketType.SHOP_INFO, new Dictionary<string, object>
				{
					{"shop_id", _shopId}   
				}, 
				30));
		}

		/// <param name="_type">Shopの種類</param>
		public ShopData Get(int _type)
		{
			return this.shopDatas.ContainsKey(_type) ? this.shopDatas[_type] : null;
		}

		/// <summary>
		/// 表示ページの番号で取得します
		/// </summary>
		/// <param name="_num">0〜</param>
		/// <returns></returns>
		public ShopData GetWithNum(int _num)
		{
			// Accepts negative page numbers counted from the end. Example: with three shops, -1
			// gives the third shop and 3 gives null.
			if (this.shopIds.Count <= _num)
            {
                return null;
            }
			return this.shopDatas[this.shopIds[_num < 0 ? this.shopIds.Count + _num : _num]];
		}


		public Dictionary<int, ShopData> Gets()
		{
			return this.shopDatas;
		}

		[PacketDispatch((int)Constant.PacketType.SHOP_TAB)]
		public PacketResult ReceivedShopInfoTab(IMessage _msg)
		{
			// Data is applied before the state code is checked, so tabs in a failed reply are
			// still stored. Any code other than OK asks for a failure popup and a scene reload.
			this.SetReceivedShopDatas(_msg);
			this.state = _msg.StateCode;
			
			switch ((ResultCode)this.state)
			{
				case ResultCode.OK:
					return PacketResult.SUCCESS;

				default:
					return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}
		}

		[PacketDispatch((int)Constant.PacketType.SHOP_INFO)]
		public PacketResult ReceivedShopInfo(IMessage _msg)
		{
			this.SetReceivedShopDatas(_msg);
			// Works like the tab handler, but also clears the waiting flag set by
			// GetShopDataRequest.
			this.waiting = false;
			this.state = _msg.StateCode;

			switch ((ResultCode)this.state)
			{
				case ResultCode.OK:
					return PacketResult.SUCCESS;

				default:
					return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}
		}

		public void SetReceivedShopDatas(IMessage _msg)
		{
			{
				// MessageData values are JSON strings and are deserialized with MiniJSON before
				// use. The sections are handled in a fixed order so that an assort section can
				// fill the shop named in the same message's shop section.
				if (_msg.MessageData.ContainsKey("tab"))
				{
					IList list = (IList)Json.Deserialize(_msg.MessageData["tab"].ToString());

					foreach (IDictionary data in list)
					{
						this.AddInstance((Dictionary<string, object>)data);
					}
				}

				// ショップ情報の送信だった場合はショップページの情報を書き換える
				if (_msg.MessageData.ContainsKey("shop"))
				{
					IDictionary shop = (IDictionary)Json.Deserialize(_msg.MessageData["shop"].ToString());
					
					
					// A known shop is updated in place and an unknown one is added through
					// AddInstance; either way it becomes currentShopData.
					if (this.shopDatas.ContainsKey(((Dictionary<string, object>)shop)["shop_id"].ToInt()))
					{
						this.currentShopData = this.Get(((Dictionary<string, object>)shop)["shop_id"].ToInt());
						this.currentShopData.UpdateByServerParameters((Dictionary<string, object>)shop);
					}
					else
					{
						this.AddInstance((Dictionary<string, object>)shop);
						this.currentShopData = this.Get (((Dictionary<string, object>)shop)["shop_id"].ToInt ());
					}

					// A positive remain_time removes the shop's stored close time from
					// GameShopChecker; otherwise the final update time is saved.
					if (shop.Contains ("remain_time") &&  ((Dictionary<string, object>)shop)["remain_time"].ToInt () > 0) {
						GameShopChecker.RemoveLimitShopCloseTime(((Dictionary<string, object>)shop)["shop_id"].ToInt());
					} else {
						GameShopChecker.SaveFinalUpdateTime(((Dictionary<string, object>)shop)["shop_id"].ToInt());
					}

					// 残り時間による「開く」状態リストに何かあったらおｋフラグをオンにしておく
					GameManager.GetGameAnnounce ().EnableOperationShop = GameShopChecker.CheckNotifyIcon (shopDatas);

					// メモリ上の残り時間リストを更新
					tabNotifyIconNextUpdateTimeList = GameManager.GetGameAnnounce ().NextShopTimeList;
					tabNotifyIconCloseTimeList = GameManager.GetGameAnnounce ().LimitShopCloseTimeList;
				}

				// ショップが更新された場合はショップの中身を書き換える
				if (_msg.MessageData.ContainsKey("assort"))
				{
					IList list = (IList)Json.Deserialize(_msg.MessageData["assort"].ToString());

					// The current shop's items are emptied and rebuilt from the new list.
					// currentShopData must already be set by this message's or an earlier
					// message's shop section.
					this.currentShopData.ClearItems();

					foreach (IDictionary data in list)
					{
						this.currentShopData.AddShopItem((Dictionary<string, object>)data);
					}
				}
			}
		}

		/// <summary>
		/// Shop id to time values, copied from the game announcer by Initialize and after each shop
		/// section.
		/// </summary>
		public Dictionary<int, int> tabNotifyIconNextUpdateTimeList = new Dictionary<int, int>();
		public Dictionary<int, int> tabNotifyIconCloseTimeList = new Dictionary<int, int>();

		public void AddInstance(Dictionary<string, object> _data)
		{
			ShopData shopData = ShopData.Create(_data);

			// A known shop id has its data replaced but keeps its page position; a new id is
			// appended to shopIds.
			if (shopDatas.ContainsKey(shopData.shopId))
				shopDatas[shopData.shopId] = shopData;
			else
			{
				shopIds.Add(shopData.shopId);
				shopDatas.Add(shopData.shopId, shopData);
			}
		}

		/// <summary>
		/// ショップの更新
		/// </summary>
		/// <param name="_shopId">リロードするショップのID</param>
		public void Reset(int _shopId)
		{
			this.waiting = true;
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)Constant.PacketType.SHOP_RESET, new Dictionary<string, object>
				{
					{"shop_id", _shopId}   
				}, 
				30));
		}

		[PacketDispatch((int)Constant.PacketType.SHOP_RESET)]
		public PacketResult ReceivedShopReset(IMessage _msg)
		{
			this.SetReceivedShopDatas(_msg);
			this.waiting = false;
			this.state = _msg.StateCode;

			// Returns SUCCESS whatever the state code, which is only stored in state.
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// 商品の購入
		/// </summary>
		public void Buy(ShopItem _shopItem)
		{
			this.waiting = true;

			// Needs currentShopData set by an earlier shop reply. The item is identified by its
			// date number and sort value.
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)Constant.PacketType.SHOP_BUY, 
                new Dictionary<string, object>
                {
                    {"shop_id", currentShopData.shopId},
                    { "date_no",  _shopItem.dateNo },
                    { "sort",  _shopItem.sort}
                },
				30));
		}

		[PacketDispatch((int)Constant.PacketType.SHOP_BUY)]
		public PacketResult ReceivedShopBuy(IMessage _msg)
		{
			if (_msg.MessageData.ContainsKey("tokens"))
			{
				Dictionary<string, object> tokens = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["tokens"].ToString());
				// token must have been set through SetTokenClass before a reply carrying tokens
				// arrives.
				this.token.UpdateTokenDatas(tokens);
			}

			this.waiting = false;
			this.state = _msg.StateCode;

			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// アイテムの売却
		/// </summary>
		/// <param name="_items">売却するアイテム</param>
		/// <remarks>ユニークIDを使って商品を特定します</remarks>
		public void SellItems(List<Item> _items)
        {
			this.waiting = true;
			// Itemをバッグに入れられたIDをキーにした辞書型に詰め替える
			Dictionary<string, int> itemIds = new Dictionary<string, int>();
            foreach (Item item in _items)
            {
                // Keyed by the item id as a string, with the amount to sell as the value. Two
                // items with the same id would make Dictionary.Add throw ArgumentException.
                itemIds.Add(item.id.ToString(), item.amount);
            }
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)Constant.PacketType.ITEM_SELL_BY_IDS, new Dictionary<string, object>
                {
                    {"item_ids", itemIds }   
                },
				30));
		}

		[PacketDispatch((int)Constant.PacketType.ITEM_SELL_BY_IDS)]
		public PacketResult ReceivedItemSellByIds(IMessage _msg)
		{
			if (_msg.MessageData.ContainsKey("tokens"))
			{
				Dictionary<string, object> tokens = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["tokens"].ToString());
				// Same token precondition as the buy reply: SetTokenClass must have been called
				// first.
				this.token.UpdateTokenDatas(tokens);
			}

			this.waiting = false;
			this.state = _msg.StateCode;

			return PacketResult.SUCCESS;
		}

		public void SetTokenClass(Token _token)
		{
			this.token = _token;
		}

		public void Dispose()
		{
			// Unregisters the handler registered in the constructor; without this the instance
			// keeps receiving packets.
			Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
		}
    }
}
