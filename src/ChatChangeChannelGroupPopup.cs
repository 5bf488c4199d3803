/*
 * Popup that lists the world channel ranges of a ChatWorldChannels as clickable panels. Awake
 * starts a coroutine that loads the group and panel prefabs, waits on a flag set by the load
 * callback, then builds one ChatWorldChannelGroupPanel per selectOptions entry. A click comes back
 * through OnClickPanel, which asks ChatWorldChannels to load that range and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatChangeChannelGroupPopup : Popup
	{
		/// <summary>
		/// Passed to Popup.Create so that the created popup carries this component.
		/// </summary>
		private static Popup.AddComponentDelegate createComponent = (GameObject _go) => { return _go.AddComponent<ChatChangeChannelGroupPopup>(); };

		private ChatWorldChannels worldChannels;

		private ChatChangeChannelGroup worldChannelGroup;


		public static ChatChangeChannelGroupPopup Show(Transform _parent, ChatWorldChannels _worldChannels)
		{
			var popup = Popup.Create(500f, 500f, createComponent) as ChatChangeChannelGroupPopup;
			popup.transform.SetParent(_parent, false);
			popup.worldChannels = _worldChannels;
			return popup;
		}


		protected override void Awake()
		{
			base.Awake();

			// 各種リソースを読み込み待機
			StartCoroutine(Initialize());
		}


		private IEnumerator Initialize()
		{
			bool isLoading = true;
			GameObject popupOp = null;
			GameObject panelOp = null;

			ResourceManager.Instance.GetAssetBundle(new Dictionary<string, AssetType>
			{
				{ "Additional/UI/Chat/WorldChannelGroup", AssetType.COMMON },
				{ "Additional/UI/Chat/WorldChannelGroupPanel", AssetType.COMMON },
			},
			true,
			(string[] name) =>
			{
				// Prefab読み込み
				popupOp = ResourceManager.Instance.Fetch<GameObject>("Additional/UI/Chat/WorldChannelGroup");
				panelOp = ResourceManager.Instance.Fetch<GameObject>("Additional/UI/Chat/WorldChannelGroupPanel");

				isLoading = false;
			});

			// Polled once per frame, because instantiating before the callback runs would use null
			// prefabs.
			while (isLoading)
			{
				yield return null;
			}

			// 生成
			worldChannelGroup = Instantiate(popupOp).GetComponent<ChatChangeChannelGroup>();
			worldChannelGroup.transform.SetParent(this.contents.transform, false);

			// channel一覧取得後にchannel一覧を生成
			var panelParent = worldChannelGroup.Content.transform;
			for (var i = 0; i < worldChannels.selectOptions.Count; i++)
			{
				var cwcg = Instantiate(panelOp).GetComponent<ChatWorldChannelGroupPanel>();
				cwcg.transform.SetParent(panelParent, false);
				// The panel keeps its index, which OnClickPanel hands to OnOptionSelected as an
				// index into selectOptions.
				cwcg.Initialize(this, i, worldChannels.selectOptions[i]);
			}
		}


		public void OnClickPanel(int _index)
		{
			worldChannels.OnOptionSelected(_index);
			Hide();
		}


		public void Close()
		{
			// Only Close plays the cancel sound; a panel pick relies on the panel's OK sound.
			SoundPlayer.Instance.PlayButtonCancel();
			Hide();
		}
	}
}
