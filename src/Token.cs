/*
 * Holds the player's token amounts keyed by token id, filled from server responses. The
 * constructor registers a packet handler so that ReceivedTokens (902) and ReceivedToken (901) are
 * dispatched here, and Dispose unregisters it. Initialize resets the caches and requests every
 * token, setting waiting until the reply arrives; GetTokenDataRequest refreshes a single id. Each
 * reply is merged into datas by UpdateTokenDatas, which also rebuilds an ascending list of ids for
 * GetTokenIdList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    /// <summary>
    /// 各種トークンデータを取り扱うクラス
    /// </summary>
    public class Token : IDisposable
    {
		/// <summary>
		/// Id of the token that selling equipment pays.
		/// </summary>
		public const int ID = 5002;

		/// <summary>
		/// Maps token id to amount; only ids that arrived in a response with an amount are stored.
		/// </summary>
		private Dictionary<int, int> datas = new Dictionary<int, int>();
		private List<int> tokenDataList = new List<int>();
		private List<MedalData> shopDataList;
		private int playerId;

		private SessionBase.EventHandler packetDispatchHandler = null;

		public Token()
		{
			if (packetDispatchHandler == null)
			{
				packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			}
			SceneManager.Instance.SetDisposable(this);
		}

		/// <summary>
		/// 指定されたトークンを取得済みか
		/// </summary>
		/// <param name="_id"></param>
		/// <returns></returns>
		public bool IsInitializedWithId(int _id)
		{
			return datas.ContainsKey(_id);
		}

		/// <summary>
		/// レスポンスの待機
		/// </summary>
		public bool waiting { get; private set; }

		/// <summary>
		/// レスポンス結果
		/// </summary>
		public int state { get; private set; }

		public void Initialize()
		{
			datas = new Dictionary<int, int>();
			tokenDataList = new List<int>();

			waiting = false;
			state = 1;

			// shopDataList is read from master data here, so GetShopId needs Initialize to have
			// run first.
			shopDataList = GameManager.Instance.master.ShopMaster.Data.medalData;
			Network.Instance.GameServer.Send2(PacketMessage.Create(902, null, 30));
			waiting = true;
		}

		/// <summary>
		/// トークン情報取得レスポンス
		/// </summary>
		/// <param name="_msg"></param>
		/// <returns></returns>
		[PacketDispatch(902)]
		public PacketResult ReceivedTokens(IMessage _msg)
		{
			SetReceivedTokenDatas(_msg);
			state = _msg.StateCode;
			// Only the full-list reply clears waiting; the single-token 901 reply leaves it
			// unchanged.
			waiting = false;

			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// 指定したトークン情報取得リクエスト
		/// </summary>
		/// <param name="_tokenId"></param>
		public void GetTokenDataRequest(int _tokenId)
		{
			if (datas.ContainsKey(_tokenId))
			{
				// Dropping the cached entry makes IsInitializedWithId false for this id until the
				// 901 reply stores it again.
				datas.Remove(_tokenId);
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("player_id", playerId);
			data.Add("token_id", _tokenId);
			Network.Instance.GameServer.Send2(PacketMessage.Create(901, data, 30));
		}

		/// <summary>
		/// トークン情報取得レスポンス
		/// </summary>
		/// <param name="_msg"></param>
		/// <returns></returns>
		[PacketDispatch(901)]
		public PacketResult ReceivedToken(IMessage _msg)
		{
			SetReceivedTokenDatas(_msg);
			state = _msg.StateCode;

			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// トークンデータ返却
		/// </summary>
		/// <param name="_type"></param>
		/// <returns></returns>
		public int Get(int _type)
		{
			if (!datas.ContainsKey(_type))
			{
				// -1 signals an id with no received amount.
				return -1;
			}

			return datas[_type];
		}

		public int GetShopId(int _type)
		{
			foreach (MedalData data in shopDataList)
			{
				if (data.medalId == _type)
				{
					return data.shopId;
				}
			}
			// 0 is returned when no medal entry has this id.
			return 0;
		}

		/// <summary>
		/// トークンデータ返却
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, int> Gets()
		{
			return datas;
		}


		private void SetReceivedTokenDatas(IMessage _msg)
		{
			// トークン情報
			if (_msg.MessageData.ContainsKey("tokens"))
			{
				var tokens = (Dictionary<string, object>)MiniJSON.Json.Deserialize(_msg.MessageData["tokens"].ToString());
				UpdateTokenDatas(tokens);
			}
		}

		public void UpdateTokenDatas(Dictionary<string, object> _tokens)
		{
			foreach (Dictionary<string, object> currency in _tokens.Values)
			{
				if (currency.ContainsKey("amount"))
				{
					// Later responses overwrite an id's amount; entries without an amount are
					// skipped and keep any older value.
					datas[currency["token_id"].ToInt()] = currency["amount"].ToInt();
				}
			}

			// ソート
			tokenDataList.Clear();
			// Insertion sort of the keys: for keys 7, 3, 5 the list becomes [7], then 3 goes
			// before 7 giving [3, 7], then 5 goes before 7 giving [3, 5, 7].
			foreach (int i in datas.Keys)
			{
				if (tokenDataList.Count == 0)
				{
					tokenDataList.Add(i);
					continue;
				}

				int n = 0;
				for (n = 0; n < tokenDataList.Count; n++)
				{
					if (i < tokenDataList[n])
					{
						tokenDataList.Insert(n, i);
						break;
					}
				}

				// No larger id was found, so this id goes at the end.
				if (n == tokenDataList.Count)
				{
					tokenDataList.Add(i);
				}
			}
		}

		/// <summary>
		/// トークンデータを保持したリストを返却
		/// </summary>
		/// <returns></returns>
		public List<int> GetTokenIdList()
		{
			return tokenDataList;
		}

		public static string GetResoucePath(int _id)
		{
			// Ids outside 1 to 4 fall back to 1; D2 pads to two digits, so id 3 gives IconToken03.
			if (_id < 1 || _id > 4) _id = 1;
			return "UI/Common/IconToken" + string.Format("{0:D2}", _id);
		}

		public static string GetTokenName(int _id)
		{
			return I18n.Instance.t("token_" + _id, "item");
		}

		public static string GetTokenDetail(int _id)
		{
			return I18n.Instance.t("token_detail_" + _id, "item");
		}

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			packetDispatchHandler = null;
		}
	}
}
