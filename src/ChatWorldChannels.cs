/*
 * Shows room information for one range of world channels at a time. Awake registers a packet
 * handler built for this object and starts Initialize, which builds the range list and, once
 * worldChannel is set, requests the range that holds it. LoadRoomInfo sends packet 1603, and
 * ReceiveRoomInfo stores the reply in currentState and sizes the scroll from it. Dispose
 * unregisters the handler and runs from OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace Saga
{
	public class ChatWorldChannels : MonoBehaviour, IDisposable
	{
		[SerializeField]
		private InfiniteScroll	infScroll;
		[SerializeField]
		private Text			channelCaption;

		public List<MyRange> selectOptions = new List<MyRange>();
		/// <summary>
		/// Number of channels per range.
		/// </summary>
		private int chunk = 50;
		/// <summary>
		/// Zero-based index into selectOptions of the range on screen.
		/// </summary>
		private int chunkNo;
		private int maxPage;
		public string worldChannel = "0";
		
		public static int maxChannel = 999;

		private SessionBase.EventHandler packetDispatchHandler;
		
		public JSONNode currentState
		{
			get; private set;
		}


		// Awake is called when the script instance is being loaded.
		private void Awake()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);

			StartCoroutine(Initialize());
		}


		private IEnumerator Initialize()
		{
			// With 999 channels in chunks of 50, ceil(19.98) gives 20 ranges.
			maxPage = Mathf.CeilToInt((float)maxChannel / (float)chunk);
			int i = 1;
			while (i <= maxPage)
			{
				var range = GetRange(i);
				selectOptions.Add(range);
				i++;
			}

			// The owner assigns worldChannel after instantiation, so this waits until the value
			// leaves "0".
			while (worldChannel == "0")
			{
				yield return null;
			}

			int zeroOrigin = worldChannel.ToInt() - 1;
			// If worldChannel parses to 120, then 119 / 50 = 2, which is the range 101-150.
			// Channel 1 or below maps to 0.
			chunkNo = (zeroOrigin > 0 ? zeroOrigin : 0) / chunk;
			LoadRoomInfo(chunkNo);
			yield return null;
		}


		public void OnClickChannelGroup()
		{
			SoundPlayer.Instance.PlayButtonOK();
			ChatChangeChannelGroupPopup.Show(transform, this);
		}


		public void OnOptionSelected(int _index)
		{
			SoundPlayer.Instance.PlayButtonOK();
			chunkNo = _index;
			LoadRoomInfo(_index);
		}


		public void LoadRoomInfo(int _index)
		{
			LoadingManager.Instance.ShowLoading(1f);
			// Cleared until ReceiveRoomInfo stores the new reply.
			this.currentState = null;

			var range = selectOptions[_index];
			Network.Instance.GameServer.Send2(PacketMessage.Create(1603,
				new Dictionary<string, object>
				{
					{ "channel_from", range.start },
					{ "channel_to", range.count }
				}, 30));
		}


		private MyRange GetRange(int _chunkNo)
		{
			// GetRange is one-based: page 2 gives start 51 and count 100, and page 20 gives 951
			// and 999. count holds the last channel of the range, which is the value channel_to
			// sends.
			var range = new MyRange()
			{
				start = 1 + (_chunkNo - 1) * chunk,
				count = Mathf.Min(chunk * _chunkNo, maxChannel)
			};
			return range;
		}


		public string CountToChannel(int _count, int _offset)
		{
			int range = this.chunkNo;
			// chunkNo 2, _count 3 and _offset 1 give 105; any result above 999 returns an empty
			// string.
			int ret = (range * chunk) + 1 + _count + _offset;
			if (maxChannel < ret)
			{
				return string.Empty;
			}

			return ret.ToString();
		}


		public string GetRoomState(string _channel)
		{
			return this.currentState[_channel];
		}



		public class MyRange
		{
			public int start;
			public int count;


			public override string ToString()
			{
				string ret = string.Format("{0}-{1}", start, count);
				return ret;
			}
		}


		[PacketDispatch(1603)]
		public PacketResult ReceiveRoomInfo(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();

			if (!_msg.IsStateOK)
			{
				return PacketResult.POPUP_FAILURE;
			}

			if (infScroll == null)
			{
				return PacketResult.SUCCESS;
			}

			currentState = JSONNode.Parse(_msg.MessageData["json_room_info"]
				.ToString());

			// Two room entries per row, rounded up, so 50 entries make 25 rows.
			int rows = Mathf.CeilToInt((float)this.currentState.Count / 2f);
			if (infScroll.isInitialized)
			{
				infScroll.ResetData();
			}
			infScroll.Initialize(rows, 0, false);

			channelCaption.text = selectOptions[chunkNo].ToString();
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(1602)]
		public PacketResult ReceiveChangeWorldChannel(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();

			// 失敗時はポップアップ表示
			if (!_msg.IsStateOK)
			{
				string msg = string.Empty;
				switch (_msg.StateCode)
				{
					// State 1601 appends a capacity note to the translated message.
					case 1601:
						msg = I18n.Instance.t("state_code_" + _msg.StateCode);
						msg += "\n Capacity";
						break;
					default:
						msg = I18n.Instance.t("state_code_" + _msg.StateCode);
						break;
				}
				var popup = MessagePopup.Show(I18n.Instance.t("error"), msg, null,
					800, 500,
					TextAnchor.UpperLeft,
					MessageBoxConst.MsgBoxButton.OK);
				popup.transform.SetParent(transform, false);
			}

			return PacketResult.SUCCESS;
		}


		public void OnDestroy()
		{
			Dispose();
		}


		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		}
	}
}
