/*
 * Fills one row of an infinite scroll with channel buttons, one per child transform, and asks
 * ChatWorldChannels which channel each slot holds. Each visible button shows its channel label and
 * state and marks the current world channel. A click sends a room change request to the game
 * server.
 */
using System.Collections.Generic;

using Saga.InfiniteScrolls;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
    using RoomDictionary = Dictionary<string, object>;

    public class ChatChannelRow : UIBehaviour, InfiniteScrolls.Item
    {
		[SerializeField]
		private ChatWorldChannels channels;

		/// <summary>
		/// Slot numbers continue from the row number. With four children, row 2 passes base 8 and
		/// child indexes 0 to 3, which gives slots 8 to 11. An empty answer hides that child.
		/// </summary>
		public void UpdateItem(int count)
		{
			var index = 0;
			foreach (Transform child in transform)
			{
				var channel = channels.CountToChannel(count * transform.childCount,index++);
				if (string.IsNullOrEmpty(channel))
				{
					child.gameObject.SetActive(false);
					continue;
				}

				child.gameObject.SetActive(true);
				string channelNum = channel.ToString();
				SetSelectedFrame(child, 	channelNum == channels.worldChannel);
				child.GetComponentInChildren<Text>().text = string.Format("CH{0}", channelNum);
				// The room state comes back as a string and is parsed into the Animator's integer
				// State parameter.
				child.GetComponentInChildren<Animator>().SetInteger("State", int.Parse(channels.GetRoomState(channelNum)));

				var button = child.GetComponentInChildren<Button>();
				// Rows are filled again on every update, so old listeners are removed to keep
				// exactly one channel per button.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(ChangeChannel(channelNum));
			}
		}

		private void SetSelectedFrame(Transform _child, bool _active)
		{
			// Passing true includes inactive images, so a frame that is currently hidden can still
			// be found and turned on.
			var frames = _child.GetComponentsInChildren<Image>(true);
			foreach (Image frame in frames)
			{
				if (frame.name == "SelectedFrame")
				{
					frame.gameObject.SetActive(_active);
				}
			}
		}

		/// <summary>
		/// The loading overlay shown here is hidden by ChatChannelSelector.ReceiveChatInto, which
		/// also handles the CLIENT_CHANGE_ROOM reply.
		/// </summary>
		static UnityAction ChangeChannel(string _channel)
		{
			return () =>
			{
				SoundPlayer.Instance.PlayButtonOK();
				LoadingManager.Instance.ShowLoading(1f);
				Network.Instance.GameServer.Send2(
					PacketMessage.Create(
						(int)PacketCode.CLIENT_CHANGE_ROOM,
						new RoomDictionary { { "channel_id", int.Parse(_channel) } },
						30));
			};
		}
    }
}
