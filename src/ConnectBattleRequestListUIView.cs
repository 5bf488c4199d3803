/*
 * Builds and drives the connect-battle request list. CreateList instantiates the list prefab under
 * a parent and wires it up, registering the view as a network packet handler. The update button
 * sends a list request, and the reply arrives in ReceiveConnectBattleRequestList, which refills
 * the infinite scroll and toggles the empty-list text. Dispose unregisters the handler that
 * Initialize registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ConnectBattleRequestListUIView : MonoBehaviour, System.IDisposable
	{
		[SerializeField] private GameObject scrollContent = null;
		[SerializeField] private Button battleLogButton = null;
		[SerializeField] private Button updateButton = null;
		[SerializeField] private Text noItemText = null;

		private Transform parent = null;

		private ConnectBattleHistoryPopup historyPopup = null;

		private SessionBase.EventHandler packetDispatchHandler;
		private System.DateTime timeInputtableNext;

		public static ConnectBattleRequestListUIView CreateList(Transform _parent, GameObject _listPrefab)
		{
			if (_parent == null || _listPrefab == null)
			{
				return null;
			}

			GameObject newList = Instantiate(_listPrefab) as GameObject;
			newList.transform.SetParent(_parent, false);
			ConnectBattleRequestListUIView view = newList.GetComponent<ConnectBattleRequestListUIView>();
			if (view == null)
			{
				// Adds the component when the prefab lacks it, so a view is returned whenever both
				// arguments are given.
				view = newList.AddComponent<ConnectBattleRequestListUIView>();
			}
			view.Initialize(_parent);

			return view;
		}

		private void Initialize(Transform _parent)
		{
			this.parent = _parent;
			this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);

			battleLogButton.onClick.AddListener(() =>
			{
				ChatRoot.Instance.ChatWindow.CloseChatWindow();

				// historyPopup blocks a second history popup from opening; the popup's close
				// callback clears it so the button works again.
				if (historyPopup == null)
				{
					SoundPlayer.Instance.PlayButtonOK();
					GameObject parent  = GameObject.Find("UIRoot/UIPopupRoot");
					if (parent == null)
					{
						parent = GameObject.Find("UIRoot");
					}
					if (parent != null)
					{
						historyPopup = ConnectBattleHistoryPopup.Show(parent.transform, () =>
						{
							this.historyPopup = null;
						});
					}
				}
			});

			updateButton.onClick.AddListener(() =>
			{
				// Ignores presses within five seconds of the last accepted one.
				if (!IsMultipleInputConfirmation(5))
				{
					return;
				}

				SoundPlayer.Instance.PlayButtonOK();
				UpdateConnectBattleRequestList();
			});
		}

		public void Dispose()
		{
			if (this.packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				this.packetDispatchHandler = null;
			}
		}

		/// <summary>
		/// 連打などを防止するためのインターバル
		/// </summary>
		private bool IsMultipleInputConfirmation(int _wait)
		{
			System.DateTime now = TimeUtil.UtcNow;
			// timeInputtableNext starts at the default DateTime, so the first call passes. It
			// holds the last accepted time, and rejected calls leave it alone: with a wait of 5,
			// presses at 0, 3 and 6 seconds give true, false, true.
			if ((now - timeInputtableNext).TotalSeconds < _wait)
			{
				return false;
			}

			timeInputtableNext = now;
			return true;
		}
		
		public void UpdateConnectBattleRequestList()
		{
			// Uses the same packet id as the PacketDispatch attribute on
			// ReceiveConnectBattleRequestList, which handles the reply.
			Network.Instance.GameServer.Send2(PacketMessage.Create(5505, null, 30));
		}

		[PacketDispatch(5505)]
		public PacketResult ReceiveConnectBattleRequestList(IMessage _msg)
		{
			// Failed replies, and replies arriving while the list or its scroll is inactive, are
			// dropped; a missing rooms entry counts as an empty list.
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}

			List<object> dataList = _msg.MessageData["rooms"] as List<object>;
			if (dataList == null)
			{
				dataList = new List<object>();
			}

			if (!this.gameObject.activeSelf)
			{
				return PacketResult.SUCCESS;
			}

			InfiniteScroll scroll = scrollContent.GetComponent<InfiniteScroll>();
			if (!scroll.gameObject.activeSelf)
			{
				return PacketResult.SUCCESS;
			}

			// An already initialised scroll is reset before it is sized to the new room count, and
			// each item receives the whole room list.
			if (scroll.isInitialized)
			{
				scroll.ResetData();
			}

			scroll.Initialize(dataList.Count);
			foreach (RectTransform rect in scroll.GetItemList())
			{
				ItemConnectBattleRequest itemRequest = rect.GetComponent<ItemConnectBattleRequest>();
				if (itemRequest != null)
				{
					itemRequest.SetRequestList(dataList);
				}
			}

			scroll.Initialize(dataList.Count);

			// Hides the no-item text when rooms exist and shows it otherwise.
			if (dataList.Count > 0 && noItemText != null)
			{
				noItemText.gameObject.SetActive(false);
			}
			else
			{
				noItemText.gameObject.SetActive(true);
			}

			return PacketResult.SUCCESS;
		}
	}
}
