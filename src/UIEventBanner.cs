/*
 * Rotates event banners. CheckBanner asks the server for the event list, and the reply handler
 * loads one sprite for each listed event resource that exists. Once loading ends, the first banner
 * is shown. Update then counts down, and every four seconds NextBanner fades the image out, swaps
 * in the next sprite and fades it back in. waitinig is true from the request until the sprites
 * finish loading, and pressing the banner loads the event scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using uTools;

namespace Saga
{
	public class UIEventBanner : MonoBehaviour, IDisposable {
		[SerializeField] private UnityEngine.UI.Button bannerButton = null;
		[SerializeField] private uTweenAlpha tweenAlpha = null;
		private SessionBase.EventHandler packetDispatchHandler = null;

		public bool waitinig { get; protected set; }
		private List<Sprite> spriteArray = new List<Sprite>();
		/// <summary>
		/// Holds the event id and category for each loaded sprite, in the same order as
		/// spriteArray.
		/// </summary>
		private List<Dictionary<string, object>> eventStoreData = new List<Dictionary<string, object> >();

		private const float NEXT_BANNER_TIMER = 4.0f;	//バナーが切り替わるまでの時間
		private float timerCount = 0;

		private int currentBannerIndex = 0;

		void Awake() {
			if(packetDispatchHandler == null) {
				packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			}
			
			waitinig = false;
			// Listeners are cleared first so the button holds only onPressButton. The button stays
			// hidden until a sprite is ready.
			bannerButton.onClick.RemoveAllListeners();
			bannerButton.onClick.AddListener(onPressButton);
			bannerButton.gameObject.SetActive(false);
		}

		private void EventBannerNone() {
			bannerButton.gameObject.SetActive(false);
		}

		void Start () {
			timerCount = NEXT_BANNER_TIMER;
		}

		void Update() {
			//バナーが0なら何もしない
			if(spriteArray.Count == 0) { return; }

			//指定時間がたったので次のバナーへ
			if(timerCount <= 0) {
				timerCount = NEXT_BANNER_TIMER;
				NextBanner();
			}

			// The check runs before the decrement, so a switch comes on the frame after four
			// seconds of deltaTime have been subtracted.
			timerCount -= Time.deltaTime;
		}

		private void NextBanner() {
			currentBannerIndex++;
			
			// Wraps the index back to the start; with three sprites it goes 1, 2, 0, 1.
			if(spriteArray.Count <= currentBannerIndex) {
				currentBannerIndex = 0;
			}

			// The image fades out first. When the reverse play finishes, the callback swaps the
			// sprite and fades back in. The callback removes itself, so the finish of the forward
			// tween does not swap the sprite a second time.
			tweenAlpha.onFinished.RemoveAllListeners();
			tweenAlpha.onFinished.AddListener( () =>{
				//画像を切り替える
				bannerButton.GetComponent<UnityEngine.UI.Image>().sprite = spriteArray[currentBannerIndex];

				tweenAlpha.onFinished.RemoveAllListeners();

				tweenAlpha.PlayForward();
				tweenAlpha.ResetToBeginning();
			});
			tweenAlpha.PlayReverse();
			tweenAlpha.ResetToBeginning();
		}

		private void StartBanner() {
			currentBannerIndex = 0;
			bannerButton.GetComponent<UnityEngine.UI.Image>().sprite = spriteArray[currentBannerIndex];
			bannerButton.gameObject.SetActive(true);
		}

		public void CheckBanner() {
			waitinig = true;
			Network.Instance.GameServer.Send2 (PacketMessage.Create (2201, null, 30));
		}

		[PacketDispatch(2201)]
		public PacketResult ReceiveEventList(IMessage _msg) {
			// A failed reply, or one without an event key, hides the banner and reports a popup
			// failure. An event value that is not a list hides the banner but counts as success.
			if(!_msg.IsStateOK) {
				EventBannerNone();
				return PacketResult.POPUP_FAILURE;
			}
			if(!_msg.MessageData.ContainsKey("event")) {
				EventBannerNone();
				return PacketResult.POPUP_FAILURE;
			}

			var eventList = _msg.MessageData["event"] as List<object>;
			if(eventList == null) {
				EventBannerNone();
				return PacketResult.SUCCESS;
			}

			Dictionary<string, AssetType> path = new Dictionary<string, AssetType>();
			Dictionary<string, Dictionary<string, object>> pathEvent = new Dictionary<string, Dictionary<string, object>>();

			for(int i = 0;i < eventList.Count;i++) {
				var data = eventList[i] as Dictionary<string, object>;
				if(data == null) { continue; }
				// Entries are skipped if they are not dictionaries, lack event_id or resources_id,
				// or point to a file that does not exist.
				if(!data.ContainsKey("event_id") || !data.ContainsKey("resources_id")) { continue; }

				// Example: resources_id 12 gives Additional/Event/event_top_12_s.
				var filePath = string.Format("Additional/Event/event_top_{0}_s", data["resources_id"].ToInt());
				if(!ResourceManager.Instance.IsExist(filePath)) { continue; }

				// Events that share a resource are loaded once, and the first such event keeps the
				// path.
				if(!path.ContainsKey(filePath)) {
					path.Add(filePath, AssetType.SPRITE);
					pathEvent.Add(filePath, data);
				}
			}

			ResourceManager.Instance.GetAssetBundle(path, true, (_paths) => {
				for(int i = 0;i < _paths.Length;i++) {
					var sprite = ResourceManager.Instance.Fetch<Sprite>(_paths[i]);
					if(sprite != null) {
						spriteArray.Add(sprite);
						var ed=new Dictionary<string, object>();
						// The event data is looked up by the loaded path, so each sprite keeps
						// the id and category of the event it was loaded for.
						var evt = pathEvent[_paths[i]];
						ed.Add("event_id",evt["event_id"].ToInt());
						ed.Add("category",evt["category"].ToInt());
						eventStoreData.Add(ed);
					}
				}

				// The banner appears only if at least one sprite was fetched.
				if(spriteArray.Count > 0) {
					StartBanner();
				} else {
					EventBannerNone();
				}

				waitinig = false;
			});
			return PacketResult.SUCCESS;
		}

		public void OnDestroy() {
			Dispose ();
		}
		
		public void Dispose() {
			// Setting the handler to null lets Dispose run twice, once from an explicit call and
			// once from OnDestroy, while unregistering only once.
			if(packetDispatchHandler != null) {
				Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
				packetDispatchHandler = null;
			}
		}

		public void onPressButton() {
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.EVENT,null);
		}
	}
}
