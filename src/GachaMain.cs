/*
 * Runs the gacha scene: it requests the gacha list from the game server, turns the answer into
 * GachaModel objects and hands them to the IUIViewGacha handler on UIRoot through ExecuteEvents.
 * Initialize waits for readyForStart, sends the list request, then polls until ExpandGachaModels,
 * called from the list packet handler, has filled gachaModels. After a successful draw, the result
 * handler asks for the list again, and ExpandGachaModels then updates the existing models in place
 * instead of rebuilding them. Server states that stop a draw are answered with message boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Saga.Tutorials;
using SimpleJSON;

namespace Saga
{
    public class GachaMain : SceneMainBase
    {
        private GameObject UIRoot;
        private List<GachaModel> gachaModels;
        private bool ListUpdate = true;

        public override string GetTutorialName()
        {
            return "gacha";
        }

        protected override void Awake()
        {
            base.Awake();
            I18n.Instance.Load ("gacha");

            UIRoot = GameObject.Find ("UIRoot");

            StartCoroutine(Initialize());

            SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.GACHA01);
        }

        private IEnumerator Initialize()
        {
            // readyForStart comes from SceneMainBase, and the list request is sent only after it
            // turns true.
            while(!readyForStart)
            {
                yield return null;
            }

            RequestPacketInfoList();

            // gachaModels stays null until the first list response has passed through
            // ExpandGachaModels, so this loop ends only after such a response is handled.
            while (gachaModels == null)
            {
                yield return null;
            }

            // チュートリアルの有無に応じて、系統99を追加or除去
            if (!Tutorial.isAvailable)
            {
                gachaModels.RemoveAll(_ => _.layoutNumber == 99);
            }

            // ソート順を保証
            gachaModels.Sort((a, b) => a.sort - b.sort);

            // メニュー生成
            ExecuteEvents.Execute<IUIViewGacha>(
                target: UIRoot,
                eventData: null,
                functor: (_uiView, _evt) => {
                    // Scene data for GACHA may carry a numeric category_id. When a model with that
                    // category exists the menu opens on it; otherwise it falls back to the first
                    // model after sorting.
                    var Args = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.GACHA) as System.Collections.Generic.Dictionary<string, object>;
                    if ( Args != null && Args.ContainsKey("category_id") && Args ["category_id"].IsNumeric() ){
                        var categoryId = Args ["category_id"].ToInt();
                        for (int i = 0; i < gachaModels.Count; ++i) {
                            var model = gachaModels[i];
                            if (model.categoryId == categoryId) {
                                _uiView.CreateMenu(gachaModels, categoryId);
                                _uiView.ChangeGachaContents(model, true);
                                return;
                            }
                        }
                    }

                    _uiView.CreateMenu(gachaModels, null);
                    _uiView.ChangeGachaContents(gachaModels[0], true);
                }
            );

            LoadingManager.Instance.FadeIn(0.2f);
        }

        private void ExpandGachaModels(string _jsonGachaInfo)
        {
            // The first call builds the list. Every later call reuses the existing models and
            // updates each one from the node keyed by its category id, so no models are added
            // there.
            var jsonNode = JSON.Parse(_jsonGachaInfo);
            if (gachaModels == null)
            {
                gachaModels = new List<GachaModel>();

                foreach (var node in jsonNode.Childs)
                {
                    try
                    {
                        // Nodes that GachaModel.Create rejects with InvalidGachaParameterException
                        // are skipped, so the list may be shorter than the response.
                        gachaModels.Add(GachaModel.Create(node));
                    }
                    catch (GachaModel.InvalidGachaParameterException)
                    {
                        // 値が設定されていないモデルは無視
                    }
                }
            }
            else
            {
                foreach(var model in gachaModels)
                {

                    var categoryId = model.categoryId.ToString();
                    var node = jsonNode[categoryId];
                    // A model whose category id is missing from the new response keeps its
                    // previous data.
                    if(node == null)
                    {
                        continue;
                    }

                    try
                    {
                        // When the model invokes this callback, the view turns off retry, sets the
                        // finish button to reload the scene and rebuilds the detail contents for
                        // this model.
                        model.UpdateByParameters(node, (buttonId, gachaid) =>
                            {
                                ExecuteEvents.Execute<IUIViewGacha>(
                                    target: UIRoot,
                                    eventData: null,
                                    functor: (_uiView, _evt) => {
                                        _uiView.EnableRetry(false);
                                        _uiView.PressFinishButtonReloadScene(true);
                                        _uiView.CreateUpdateDetailContents(model);

                                    }
                                );
                            }
                        );
                        // エラー処理
                    }
                    catch (GachaModel.InvalidGachaParameterException)
                    {
                        // 値が設定されていないモデルは無視
                    }
                }
            }

            // チュートリアルの有無に応じて、系統99を追加or除去
            if (!Tutorial.isAvailable)
            {
                gachaModels.RemoveAll(_ => _.layoutNumber == 99);

                // The model count is compared with the number of valid, non-99 categories in the
                // response. Any difference, such as a category that appeared or vanished, makes
                // the finish button reload the scene and turns retry off.
                var categoryIds = new List<int>();

                foreach (var node in jsonNode.Childs)
                {
                    if (GachaModel.CheckData(node))
                    {
                        categoryIds.Add(node["gacha_category_id"].AsInt);
                    }
                }

                categoryIds.RemoveAll(_ => _ == 99);

                if (gachaModels.Count != categoryIds.Count)
                {
                    ExecuteEvents.Execute<IUIViewGacha>(
                        target: UIRoot,
                        eventData: null,
                        functor: (_uiView, _evt) => {

                            _uiView.PressFinishButtonReloadScene(true);
                        }
                    );
                    ExecuteEvents.Execute<IUIViewGacha>(
                        target: UIRoot,
                        eventData: null,
                        functor: (_uiView, _evt) => {

                            _uiView.EnableRetry(false);
                        }
                    );
                }
            }

            // ガチャリストの更新後に実行する
            GameGachaChecker.CheckEnableGacha(gachaModels);
        }

        /// <summary>
        /// Receives the gacha info list.
        /// </summary>
        /// <returns>The gacha info list.</returns>
        /// <param name="_msg">_message.</param>
        [PacketDispatch(702)]
        public PacketResult ReceiveGachaInfoList(IMessage _msg)
        {
            // On a failed state the handler returns POPUP_FAILURE and leaves the models and retry
            // setting untouched.
            if (!_msg.IsStateOK)
            {
                return PacketResult.POPUP_FAILURE;
            }

            ExecuteEvents.Execute<IUIViewGacha>(
                target: UIRoot,
                eventData: null,
                functor: (_uiView, _evt) => {
                    // Retry is enabled again once a list arrives; ReceiveGachaResult turns it off
                    // before it re-requests the list.
                    _uiView.EnableRetry(true);
                }
            );

            ExpandGachaModels(_msg.MessageData["gacha_info"].ToString());

            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// ガチャ実行結果が受信した時の処理
        /// </summary>
        [PacketDispatch(703)]
        public PacketResult ReceiveGachaResult(IMessage _msg)
        {
            // Three state codes are handled before the OK check. Two show a message and reload the
            // gacha scene. The one with message_limit_equipment switches to the blacksmith scene
            // on OK or plays the view's failure on cancel. Each of the three hides the loading
            // indicator first and returns SUCCESS.
            if (_msg.StateCode == 702)
            {
                LoadingManager.Instance.HideLoading();
                MessageBox.Show(
                    I18n.Instance.t("finished_gacha", "gacha"),
                    (object _sender, MessageBoxConst.MsgBoxResult _result) =>
                    {
                        SceneManager.Instance.LoadScene(SceneManager.SceneId.GACHA);
                    }
                );

                return PacketResult.SUCCESS;
            }
            else if (_msg.StateCode == 701)
            {
                LoadingManager.Instance.HideLoading();
                MessageBox.Show(
                    I18n.Instance.t("outofperiod_gacha", "gacha"),
                    (object _sender, MessageBoxConst.MsgBoxResult _result) =>
                    {
                        SceneManager.Instance.LoadScene(SceneManager.SceneId.GACHA);
                    }
                );

                return PacketResult.SUCCESS;
            }
            else if (_msg.StateCode == 710)
            {
                LoadingManager.Instance.HideLoading();
                MessageBox.Show(
                    I18n.Instance.t("message_limit_equipment"),
                    (object _sender, MessageBoxConst.MsgBoxResult _result) =>
                    {
                        if (_result == MessageBoxConst.MsgBoxResult.OK)
                        {
                            // 鍛冶屋へ遷移
                            SceneManager.Instance.LoadScene(SceneManager.SceneId.BLACKSMITH);
                        }
                        else
                        {
                            ExecuteEvents.Execute<IUIViewGacha>(
                                target: UIRoot,
                                eventData: null,
                                functor: (_uiView, _evt) => {
                                    _uiView.PlayFailure();
                                }
                            );
                        }
                    }, MessageBoxConst.MsgBoxButton.OK_CANCEL);

                return PacketResult.SUCCESS;
            }

            // Any other non-OK state falls through to the generic POPUP_FAILURE.
            if (!_msg.IsStateOK)
            {
                return PacketResult.POPUP_FAILURE;
            }

            ExecuteEvents.Execute<IUIViewGacha>(
                target: UIRoot,
                eventData: null,
                functor: (_uiView, _evt) => {
                    _uiView.EnableRetry(false);
                }
            );

            // The list is requested again so the models are refreshed after the draw; the response
            // comes back through ReceiveGachaInfoList.
            RequestPacketInfoList();

            ExecuteEvents.Execute<IUIViewGacha>(
                target: UIRoot,
                eventData: null,
                functor: (_uiView, _evt) => {
                    // The result node is passed to the view as its JSON string.
                    _uiView.OnGachaResult(_msg.MessageData["result"].ToString());
                }
            );

            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// ボタンを押すとここを呼び出す
        /// </summary>
        public void ShowTokushoho()
        {
            SoundPlayer.Instance.PlayButtonOK();
            MessageBox.Show(I18n.Instance.t("tokushoho", "gacha"), null, null, TextAnchor.UpperLeft, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.LARGE);
        }

        /// <summary>
        /// ガチャリスト取得リクエスト
        /// </summary>
        protected void RequestPacketInfoList()
        {
            // パケットの送信
            Network.Instance.GameServer.Send2(
                PacketMessage.Create(
                    702,
                    new Dictionary<string, object>(),
                    30
                ));
        }
    }
}
