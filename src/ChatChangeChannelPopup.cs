/*
 * Popup that hosts a ChatWorldChannels view for the given current channel. Awake starts a
 * coroutine that loads the view prefab, instantiates it into the popup contents and passes the
 * channel on. Hide disposes the view so that its packet handler is unregistered.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatChangeChannelPopup : Popup
	{
		private static Popup.AddComponentDelegate createComponent = (GameObject _go) => { return _go.AddComponent<ChatChangeChannelPopup>(); };

		/// <summary>
		/// Kept as a string and copied to the view, which waits for as long as the value is "0".
		/// </summary>
		private string worldChannel = "0";

		private ChatWorldChannels worldChannels;


		public static ChatChangeChannelPopup Show(Transform _parent, string _worldChannel)
		{
			var popup = Popup.Create(1000f, 600f, createComponent) as ChatChangeChannelPopup;
			popup.worldChannel = _worldChannel;
			popup.transform.SetParent(_parent, false);
			return popup;
		}

		// Awake is called when the script instance is being loaded.
		protected override void Awake()
		{
			base.Awake();
			transform.SetParent(transform.parent);

			// 各種リソースを読み込み待機
			StartCoroutine(Initialize());
		}


		private IEnumerator Initialize()
		{
			bool isLoading = true;
			GameObject channelsOp = null;

			ResourceManager.Instance.GetAssetBundle("Additional/UI/Chat/WorldChannels", AssetType.COMMON,
				true,
				(UnityEngine.Object asset) =>
				{
					// Prefab読み込み
					channelsOp = asset as GameObject;

					isLoading = false;
				});

			while (isLoading)
			{
				yield return null;
			}

			// 生成
			this.worldChannels = Instantiate(channelsOp).GetComponent<ChatWorldChannels>();
			// Setting this ends the view's wait loop and lets it request the range that holds this
			// channel.
			worldChannels.worldChannel = this.worldChannel;
			worldChannels.transform.SetParent(this.contents.transform, false);
		}


		protected override void Hide()
		{
			base.Hide();
			if (worldChannels != null)
			{
				worldChannels.Dispose();
			}
		}


		public void Close(bool _playSE = true)
		{
			// Passing false closes the popup without the cancel sound.
			if (_playSE)
			{
				SoundPlayer.Instance.PlayButtonCancel();
			}
			Hide();
		}
	}
}
