/*
 * Drives in-app gem purchases between the game server and the native billing plugin. Initilize
 * resets state, registers the packet handler and plugin events once each, and requests the product
 * catalog with 1001; the reply builds gemData and asks the store for the matching products. A
 * purchase sends 1002, whose reply starts the store purchase, and the plugin's transaction event
 * queues purchased or restored receipts. ValidateReceipts sends these receipts one at a time
 * through 1003, and each validated reply triggers the next. purchaced marks the end of any
 * purchase flow, and state holds its outcome code.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Toad;
using VoxelBusters.NativePlugins;
using UnityEngine;

namespace Saga
{
    public class GemShop : NativePluginWrapper, IDisposable
    {
        private SessionBase.EventHandler packetDispatchHandler; //パケットハンドラ 
        public bool initilized { get; private set; } // 初期化したかどうか
        public bool purchaced { get; private set; } // 購入が完了したかどうか
        public int state { get; private set; } // 課金時のレスポンスステータス
        public PURCHASE_RESULT initResult { get; private set; } // 初期化の結果
        public enum PURCHASE_RESULT
        {
            NONE,
            SUCCESS,
            UNAVAILABLE,
        }

        private Dictionary<string, GemShopItem> gemData = new Dictionary<string, GemShopItem>(); // 課金データ
        private Dictionary<string, BillingTransaction> transactionList = new Dictionary<string, BillingTransaction>(); // トランザクションのリスト
        private Dictionary<string, BillingProduct> productList = new Dictionary<string, BillingProduct>(); // プロダクトのリスト
        /// <summary>
        /// Guards transactionList and receiptCount while receipts are queued or taken off the
        /// queue.
        /// </summary>
        private UnityEngine.Object validateLock = new UnityEngine.Object(); // validate中の計算結果ブレ防止
        private bool isRegisterdEvent = false; // 課金のイベントを登録済みかどうか
        /// <summary>
        /// Number of receipts still waiting for validation; it rises as transactions are queued and
        /// falls as each one is sent.
        /// </summary>
        private int receiptCount; // 処理するレシートの数

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initilize()
        {
            initilized = false;
            initResult = PURCHASE_RESULT.NONE;

            // 初期化
            gemData.Clear();
            Reset();
            // The null check keeps repeated initialization from registering a second handler.
            if (packetDispatchHandler == null)
            {
                packetDispatchHandler = Network.Instance.GetPacketHandler(this);
                Network.Instance.RegisterPacketHandler(packetDispatchHandler);
            }

            // 課金イベントを登録
            if (!isRegisterdEvent) { NativePluginManager.Instance.RegisterFeaturesEvent(this); isRegisterdEvent = true; }

            // 課金前情報を取得
            GetPurchaseData();
        }

        public void Dispose()
        {
            // 課金イベントを登録解除
            if (isRegisterdEvent) { NativePluginManager.Instance.UnregisterFeaturesEvent(this); isRegisterdEvent = false; }

            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
        }

        /// <summary>
        /// Clears the outcome of any earlier purchase, including pending receipts, so state and
        /// purchaced describe only the next flow.
        /// </summary>
        public void Reset()
        {
            state = 0;
            purchaced = false;

            transactionList.Clear();

            receiptCount = 0;
        }

        public void GetPurchaseData()
        {
            // Set back to NONE so callers see the catalog as pending until the reply and the store
            // request complete.
            initResult = PURCHASE_RESULT.NONE;
            Network.Instance.GameServer.Send2(PacketMessage.Create(1001, new Dictionary<string, object>()
            {
                { "store_type", 1 }
            }, 30));
        }

        [PacketDispatch(1001)]
        public PacketResult ReceivedPurchasesData(IMessage _msg)
        {
            if (_msg.MessageData.ContainsKey("purchases"))
            {
                // サーバーから購入アイテム群のデータを受け取る
                Dictionary<string, object> dic = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["purchases"].ToString());
                var dict = new Dictionary<string, string>();
                // The loop reads this raw dictionary, and each of its values must itself be a
                // dictionary of product fields.
                var data = _msg.MessageData["purchases"] as Dictionary<string, object>;

                // ジェムデータの初期化
                gemData.Clear();
                foreach (var d in data)   // リストから１つのデータを取り出す
                {
                    var singleShopData = d.Value as Dictionary<string, object>;   // アイテムの各データを保持しておくDictionaryとしてキャスト

                    // 無効な商品はスキップ
                    if (singleShopData.ContainsKey("is_enable"))
                    {
                        // Only an explicit is_enable of 0 skips a product; a missing key keeps it.
                        int isEnable = singleShopData["is_enable"].ToInt();
                        if (isEnable == 0)
                        {
                            continue;
                        }
                    }

                    GemShopItem item = new GemShopItem       // 課金商品のデータをObj化して登録
                    {
                        ProductId = singleShopData["product_id"].ToString(),
                        SortNo = singleShopData["sort_no"].ToInt(),
                        Gem = singleShopData["gem"].ToInt(),
                        Bonus = singleShopData["bonus"].ToInt(),
                        MonthlyCardPeriodDay = singleShopData["monthly_card_period_day"].ToInt(),
                        BuyState = singleShopData["buy_state"].ToInt(),
                        FirstBonus = singleShopData["first_bonus"].ToInt()
                    };

                    // 月額カードの場合（月額カード期間は0の場合、月額カードじゃない。）
                    if (0 < item.MonthlyCardPeriodDay)
                    {
                        // Monthly-card fields are read only when monthly_card_period_day is
                        // positive, and each falls back to 0 when its key is absent.
                        item.DailyRewardGem = singleShopData.GetKeyValue<int>("daily_reward_gem", 0);
                        item.PurchasableMonthlyCardSecond = singleShopData.GetKeyValueToUint("purchaseable_montly_card_second", 0);
                        item.MonthlyCardRemainSecond = singleShopData.GetKeyValueToLong("monthly_card_remain_second", 0);
                    }

                    // gemData.Add throws if two entries share a product_id. The dict passed to the
                    // store maps each product id to its gem count as text.
                    gemData.Add(item.ProductId, item);
                    dict.Add(item.ProductId, item.Gem.ToString());
                }

                // An empty catalog marks initialization as done with UNAVAILABLE.
                if (dict.Count <= 0)
                {
                    initilized = true;
                    initResult = PURCHASE_RESULT.UNAVAILABLE;
                }

                NativePluginManager.Instance.RequestBillingProducts(dict);    // ストアへ登録した課金アイテムのリストをリクエスト
            }
            else
            {
                initilized = true;
                initResult = PURCHASE_RESULT.UNAVAILABLE;
            }

            return PacketResult.SUCCESS;
        }

        public void Purchase(string _productId)
        {
            RequestPurchaseStart(_productId);
        }

        /// <summary>
        /// Sends 1004 with the player and product ids instead of going through the store. An
        /// unknown product id ends the flow at once with purchaced true and state unchanged.
        /// </summary>
        public void DebugPurchase(string _productId)
        {
            purchaced = false;

            GemShopItem data = null;

            if (gemData.TryGetValue(_productId, out data) == true)
            {
                Network.Instance.GameServer.Send2(PacketMessage.Create(1004, new Dictionary<string, object>()
                {
                    { "player_id", GameManager.GetPlayer().playerId },
                    { "product_id", data.ProductId }
                }, 30));
            }
            else
            {
                purchaced = true;
            }
        }

        /// <summary>
        /// Sends the next queued receipt or, once none are left, ends the flow with state 1. Each
        /// call takes only one receipt: it is sent, removed and counted down, and then the loop
        /// breaks, so the next receipt waits for ResponsePurchaseValidate to call back in. With two
        /// receipts queued, the first call sends one (count 1), the first OK reply sends the second
        /// (count 0), and the second OK reply ends the flow with state 1.
        /// </summary>
        private void ValidateReceipts()
        {
            lock (validateLock)
            {
                // レシートがない場合
                if (receiptCount <= 0)
                {
                    state = 1;
                    purchaced = true;
                    return;
                }

                // レシートがある場合、1つづつサーバーに送信して処理する。
                foreach (var t in transactionList)
                {
                    var transactionValue = t.Value;
                    // A null queued entry ends the flow as if every receipt had been handled.
                    if (transactionValue == null)
                    {
                        state = 1;
                        purchaced = true;
                        break;
                    }
                    RequestPurchaseValidate(transactionValue.RawPurchaseData, transactionValue.TransactionReceipt);
                    transactionList.Remove(transactionValue.TransactionIdentifier);
                    --receiptCount;
                    break;
                }
            }
        }

        [PacketDispatch(1004)]
        public PacketResult ReceivedPurchaseResult(IMessage _msg)
        {
            if (_msg.IsStateOK)
            {
                Dictionary<string, object> player = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["player"].ToString());
            }

            // state takes the server's status code whether or not the request succeeded.
            state = _msg.StateCode;
            purchaced = true;
            return PacketResult.SUCCESS;
        }

        public void RequestPurchaseStart(string _productId)
        {
            GemShopItem data = null;

            // An unknown product id ends the flow immediately without contacting the server.
            if (gemData.TryGetValue(_productId, out data) == true)
            {
                Network.Instance.GameServer.Send2(PacketMessage.Create(1002, new Dictionary<string, object>()
                {
                    { "store_type", 1 },
                    { "product_id", data.ProductId }
                }, 30));
            }
            else
            {
                purchaced = true;
            }
        }

        [PacketDispatch(1002)]
        public PacketResult ResponsePurchaseStart(IMessage _msg)
        {
            // A refused start ends the flow and asks for a failure popup. The store purchase
            // begins only on success, using the product id the server sends back.
            if (_msg.IsStateOK == false)
            {
                purchaced = true;
                return PacketResult.POPUP_FAILURE;
            }

            string id = _msg.MessageData["product_id"].ToString();
            NativePluginManager.Instance.BuyBillingProduct(id);

            return PacketResult.SUCCESS;
        }

        public void RequestPurchaseValidate(string _receipt, string _signature)
        {
            Network.Instance.GameServer.Send2(PacketMessage.Create(1003, new Dictionary<string, object>()
            {
                { "store_type", 1 },
                { "receipt", _receipt},
                { "signature", _signature},
            }, 30));
        }

        [PacketDispatch(1003)]
        public PacketResult ResponsePurchaseValidate(IMessage _msg)
        {
            // A rejected receipt ends the chain, and any receipts still queued are not sent in
            // this flow.
            if (_msg.IsStateOK == false)
            {
                purchaced = true;
                return PacketResult.POPUP_FAILURE;
            }

            ValidateReceipts();
            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Stores each returned product by identifier for later price lookups and marks
        /// initialization as successful; the error string is not checked here.
        /// </summary>
        protected override void DidFinishProductsRequestEvent(BillingProduct[] _registryProductsList, string _error)
        {
            if (_registryProductsList != null)
            {
                for (int i = 0; i < _registryProductsList.Length; i++)
                {
                    var p = _registryProductsList[i];
                    productList[p.ProductIdentifier] = p;
                }
            }

            initResult = PURCHASE_RESULT.SUCCESS;
            initilized = true;
        }

        protected override void DidReceiveTransactionInfoEvent(BillingTransaction[] _transactionList, string _error)
        {
            // A null list or any error text ends the flow with state 2; the error is shown in a
            // message box only in debug builds.
            if (_transactionList == null || string.IsNullOrEmpty(_error) == false)
            {
                if (Debug.isDebugBuild)
                {
                    MessageBox.Show(_error);
                }
                state = 2;
                purchaced = true;
                return;
            }

            // Purchase analytics are reported for each transaction whose product came back from
            // the store, using that product's price and currency code. This happens before the
            // state filter below.
            for (int i = 0; i < _transactionList.Length; i++)
            {
                BillingTransaction t = _transactionList[i];

                if (productList.ContainsKey(t.ProductIdentifier))
                {
                    BillingProduct p = productList[t.ProductIdentifier];

                    MetapsAnalyticsScript.TrackPurchase(p.ProductIdentifier, Convert.ToDouble(p.Price), p.CurrencyCode);
                }
            }

            lock (validateLock)
            {
                for (int i = 0; i < _transactionList.Length; i++)
                {
                    BillingTransaction t = _transactionList[i];
                    // Only purchased or restored transactions are queued; Dictionary.Add throws if
                    // the same transaction id is already queued.
                    if (t.TransactionState == eBillingTransactionState.PURCHASED ||
                        t.TransactionState == eBillingTransactionState.RESTORED)
                    {
                        transactionList.Add(t.TransactionIdentifier, t);
                        ++receiptCount;
                    }
                }
            }

            // State 1002 marks a callback that produced no receipt to validate.
            if (receiptCount <= 0)
            {
                state = 1002;
                purchaced = true;
                return;
            }

            ValidateReceipts();
        }

        public Dictionary<string, GemShopItem> GetGemData() { return gemData; }
        public Dictionary<string, VoxelBusters.NativePlugins.BillingProduct> GetProductList() { return productList; }
    }
}  // namespace Saga
