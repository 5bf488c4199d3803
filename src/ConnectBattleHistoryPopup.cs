/*
 * Fetches connect battle history from the game server and shows it in an infinite scroll.
 * SetContents loads the prefab and starts a coroutine that registers this popup's packet handlers,
 * waits 0.1 seconds and sends the history request. The reply arrives through
 * ReceiveConnectBattleHistories, matched by its PacketDispatch attribute. Hide unregisters the
 * handler and stops the coroutine before running the caller's callback and closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{

	public class ConnectBattleHistoryPopup : Popup
	{
		protected GameObject scrollContent;
		protected GameObject textHistoryNone;
		private SessionBase.EventHandler packetDispatchHandler;
		private Coroutine sendCoroutine;

		protected System.Action resultCallback;

		public static ConnectBattleHistoryPopup Show( Transform _parent, System.Action _resultCallback)
		{
			ConnectBattleHistoryPopup popup = Create(660, 640, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConnectBattleHistoryPopup>();
			}) as ConnectBattleHistoryPopup;

			popup.SetContents();

			popup.resultCallback = _resultCallback;

			popup.transform.SetParent(_parent, false);

			return popup;
		}

		protected void SetContents()
		{
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ConnectBattleHistory"));
			load.transform.SetParent(contents.transform, false);
			scrollContent = load.transform.Find("ScrollView/ScrollContent").gameObject;
			textHistoryNone = load.transform.Find("ScrollView/TextHistoryNone").gameObject;
			textHistoryNone.SetActive(false);
			// Kept so Hide can stop it; if the popup closes during the wait, the request is never
			// sent.
			sendCoroutine = StartCoroutine(UpdateConnectBattleHistories());
		}

		private IEnumerator UpdateConnectBattleHistories()
		{
			//コールバック登録
			packetDispatchHandler = Network.Instance.GetPacketHandler<ConnectBattleHistoryPopup>(this);
			// Registered before the send so the reply can be routed back to this instance.
			Network.Instance.RegisterPacketHandler( packetDispatchHandler );

			yield return new WaitForSeconds(0.1f);

			//通信を投げる
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)ServerEvent.CONNECT_BATTLE_HISTORIES, null, 30));
		}

		[PacketDispatch((int)ServerEvent.CONNECT_BATTLE_HISTORIES)]
		public PacketResult ReceiveConnectBattleHistories(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				// On a failed reply an error message box opens, and the popup closes when the box
				// is dismissed.
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), string.Empty, (object _sender, MessageBoxConst.MsgBoxResult _result) =>
					{
						Hide();
					}
				);

				return PacketResult.SUCCESS;
			}

			List<object> history = _msg.MessageData["history"] as List<object>;

			// A reply without a history list leaves the view unchanged.
			if (history == null)
			{
				return PacketResult.SUCCESS;
			}

			// An empty list shows the no-history text and still sets up the scroll with zero
			// items.
			if (history.Count <= 0)
			{
				textHistoryNone.SetActive(true);
			}

			InfiniteScroll scroll = scrollContent.GetComponent<InfiniteScroll>();
			if (scroll.isInitialized)
			{
				scroll.ResetData();
			}
			scroll.Initialize( history.Count, 0, false );
			// Each item gets the whole history list and this popup's object, and the scroll is
			// initialized again once the items are set.
			foreach ( RectTransform scrollTarget in scroll.GetItemList() ) {
				ItemConnectBattleHistory item = scrollTarget.GetComponent<ItemConnectBattleHistory>();
				if ( item != null )
				{
					item.SetConnectBattleHistories(history, this.gameObject);
				}
			}
			scroll.Initialize( history.Count, 0, false );

			return PacketResult.SUCCESS;
		}

		protected override void Hide()
		{
			if (packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
				packetDispatchHandler = null;
			}
			if (sendCoroutine != null)
			{
				StopCoroutine(sendCoroutine);
				sendCoroutine = null;
			}

			if ( resultCallback != null ) {
				resultCallback();
			}
			base.Hide();
		}
	}
}
