/*
 * Shows server-provided banners as a horizontally snapping carousel with one toggle indicator per
 * page, and moves to the next page after five seconds without movement. checkBanner sends packet
 * 2401. The registered packet handler routes the reply to ReceivedGetBannerTop, and SetBannerData
 * filters and sorts the banners in it. For each banner that remains, CreateBunner loads the sprite
 * and passes it to AddContent. currentIndex is the shared page position: ChangeIndex and
 * OnClickToggle write it and push it into scrollRectSnap.hIndex, and LateUpdate reads hIndex back
 * after swipes. The object stays hidden from Awake until the first banner is added, and Dispose
 * unregisters the packet handler.
 */
namespace Saga
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.Events;
  using UnityEngine.EventSystems;

  public class BannerScrollView : MonoBehaviour, IDisposable
    {
        [SerializeField] private ScrollRectSnap scrollRectSnap;
        [SerializeField] private GameObject ContentContainer;
        [SerializeField] private ToggleGroup ToggleButtonContainer;

        [SerializeField] private GameObject bannerContentPrefab;
        [SerializeField] private Toggle toggleButtonPrefab;

        /// <summary>
        /// True from checkBanner until a reply carrying state_code is handled; a reply without
        /// state_code leaves it true.
        /// </summary>
        public bool waitinig { get; protected set; }

        private List<GameObject> bannerContents = new List<GameObject>();
        private List<Toggle> toggleContents = new List<Toggle>();

        private int currentIndex;
        /// <summary>
        /// isPressing holds the countdown at full while a finger is down; isDragging is set on
        /// BeginDrag and cleared on the next PointerDown, so the release that ends a swipe does not
        /// count as a banner click.
        /// </summary>
        private bool isPressing = false;
        private bool isDragging = false;

        /// <summary>
        /// Seconds left before auto-advance; it counts down from autoTansitionTime, which is 5.
        /// </summary>
        private float autoTransitionTimer = 5;
        private readonly float autoTansitionTime = 5;
        public bool autoRotateEnabled = true;

        /// <summary>
        /// One field shared by all banners; each banner's click listener writes its own callback
        /// here before calling OnClickAction.
        /// </summary>
        private UnityAction callBackAction;
        private SessionBase.EventHandler packetDispatchHandler;

        private void Awake()
        {
            // The null check keeps a repeated Awake from registering a second handler; Dispose
            // nulls the field after unregistering.
            if (packetDispatchHandler == null)
            {
                packetDispatchHandler = Network.Instance.GetPacketHandler(this);
                Network.Instance.RegisterPacketHandler(packetDispatchHandler);
            }

            waitinig = false;

            currentIndex = 0;
            // The page count starts at zero and AddContent adds one per banner, so it tracks
            // bannerContents.Count.
            scrollRectSnap.horizontalPages = 0;

            ResetTimer();

            // Stays hidden until AddContent adds the first banner and reactivates it.
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        private void Update()
        {
            // With no banners there is nothing to rotate, and ChangeIndex would index an empty
            // toggle list.
            if (ContentContainer.transform.childCount == 0)
            {
                return;
            }

            // Any touch, drag or inertial scroll restarts the five-second wait.
            if (scrollRectSnap.dragging
                || scrollRectSnap.inerting
                || isPressing)
            {
                ResetTimer();
            }

            if (autoRotateEnabled)
            {
                // The countdown only runs while the scroll is nearly still. Once it is below zero,
                // ChangeIndex advances and its TransitionPage resets the countdown to 5.
                if (scrollRectSnap.velocity.magnitude < 0.1f)
                {
                    if (autoTransitionTimer < 0)
                    {
                        ChangeIndex(true);
                    }

                    autoTransitionTimer -= Time.deltaTime;
                }
            }
        }

        void LateUpdate()
        {
            // Picks up page changes that scrollRectSnap makes on its own, such as a swipe from
            // page 1 to page 2, so the indicator follows and the countdown restarts.
            var preIndex = currentIndex;
            currentIndex = scrollRectSnap.hIndex;
            if (preIndex != currentIndex)
            {
                SetToggleOn(currentIndex);
                ResetTimer();
            }
        }

        public void AddContent(Sprite _image, UnityAction _callBack = null)
        {
            GameObject content = Instantiate(bannerContentPrefab);
            content.transform.SetParent(ContentContainer.transform, false);
            content.GetComponent<Image>().sprite = _image;

            // _callBackがnullじゃないだったらボタンが押されたときのコールバック追加
            if (_callBack != null)
            {
                callBackAction = _callBack;
                // Reassigning on click restores this banner's callback, because every later
                // AddContent with a callback overwrites the shared field.
                content.GetComponent<Button>().onClick.AddListener(() =>
                {
                    callBackAction = _callBack;
                    OnClickAction();
                });
            }

            bannerContents.Add(content);

            // Pointer and drag entries are only hooked when the prefab carries an EventTrigger;
            // without one, isPressing and isDragging never change.
            var eventTrigger = content.GetComponent<EventTrigger>();
            if (eventTrigger != null)
            {
                EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
                pointerDownEntry.eventID = EventTriggerType.PointerDown;
                pointerDownEntry.callback.AddListener(OnBannerPointerDown);
                eventTrigger.triggers.Add(pointerDownEntry);

                EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
                pointerUpEntry.eventID = EventTriggerType.PointerUp;
                pointerUpEntry.callback.AddListener(OnBannerPointerUp);
                eventTrigger.triggers.Add(pointerUpEntry);

                EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
                beginDragEntry.eventID = EventTriggerType.BeginDrag;
                beginDragEntry.callback.AddListener(OnBannerBeginDrag);
                eventTrigger.triggers.Add(beginDragEntry);
            }

            var flick = content.GetComponent<FlickEventManager>();
            if (flick != null)
            {
                // A flick to the left goes to the next page and a flick to the right goes to the
                // previous page, with wrap-around.
                flick.OnFlickLeftAction.AddListener(() => { ChangeIndex(true); });
                flick.OnFlickRightAction.AddListener(() => { ChangeIndex(false); });
            }

            Toggle toggle = Instantiate(toggleButtonPrefab);
            toggle.transform.SetParent(ToggleButtonContainer.transform, false);
            toggle.group = ToggleButtonContainer;
            // Toggles are created in banner order, so OnClickToggle uses a toggle's sibling index
            // as its page index.
            toggle.onValueChanged.AddListener(arg0 => { OnClickToggle(arg0); });
            ToggleButtonContainer.RegisterToggle(toggle);
            toggleContents.Add(toggle);

            scrollRectSnap.horizontalPages++;

            // Every add reselects the first indicator; currentIndex is left unchanged.
            SetToggleOn(0);

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void OnClickAction()
        {
            // Drops a click that ended a drag.
            if (isDragging || callBackAction == null)
            {
                return;
            }
            callBackAction();

            SoundPlayer.Instance.PlayButtonOK();
        }

        public void OnBannerPointerDown(BaseEventData eventData)
        {
            isPressing = true;
            isDragging = false;
        }

        public void OnBannerPointerUp(BaseEventData eventData)
        {
            isPressing = false;
        }

        public void OnBannerBeginDrag(BaseEventData eventData)
        {
            isDragging = true;
        }

        public void OnClickNextButton()
        {
            ChangeIndex(true);

            SoundPlayer.Instance.PlayButtonOK();
        }

        public void OnClickPrevButton()
        {
            ChangeIndex(false);

            SoundPlayer.Instance.PlayButtonOK();
        }

        public void OnClickToggle(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

            // The sibling index of the active toggle is the chosen page. When it already equals
            // currentIndex, as it does when SetToggleOn runs after currentIndex was updated, the
            // method returns so no second transition starts.
            int toggleIndex = ToggleButtonContainer.ActiveToggles().First().transform.GetSiblingIndex();
            if (currentIndex == toggleIndex)
            {
                return;
            }
            currentIndex = toggleIndex;

            TransitionPage(currentIndex);

            SoundPlayer.Instance.PlayButtonOK();
        }

        /// <summary>
        /// Wraps at both ends: with 3 banners, going next from index 2 gives 0 and going back from
        /// index 0 gives 2. currentIndex is set before SetToggleOn, so the toggle event returns
        /// early and only the explicit TransitionPage moves the view.
        /// </summary>
        private void ChangeIndex(bool _isNext)
        {
            if (_isNext)
            {
                currentIndex++;
                if (currentIndex > bannerContents.Count - 1)
                {
                    currentIndex = 0;
                }
            }
            else
            {
                currentIndex--;
                if (currentIndex < 0)
                {
                    currentIndex = bannerContents.Count - 1;
                }
            }

            SetToggleOn(currentIndex);
            TransitionPage(currentIndex);
        }

        /// <summary>
        /// Writes the page into scrollRectSnap, flags a position update and restarts the countdown.
        /// </summary>
        private void TransitionPage(int _index)
        {
            scrollRectSnap.hIndex = _index;
            scrollRectSnap.forcePositionUpdate = true;
            ResetTimer();
        }

        private void SetToggleOn(int _index)
        {
            // Clearing the group first leaves only the chosen indicator on; the resulting off
            // events return early in OnClickToggle.
            ToggleButtonContainer.SetAllTogglesOff();
            toggleContents[_index].isOn = true;
        }

        private void ResetTimer()
        {
            autoTransitionTimer = autoTansitionTime;
        }

        #region パケット

        public void checkBanner()
        {
            waitinig = true;
            // Requests the banner list with packet id 2401, the same id that ReceivedGetBannerTop
            // is dispatched for.
            Network.Instance.GameServer.Send2(PacketMessage.Create(2401, null, 30));
        }

        [PacketDispatch(2401)]
        public PacketResult ReceivedGetBannerTop(IMessage _msg)
        {
            // A reply without state_code counts as a failure and leaves waitinig true.
            if (!_msg.MessageData.ContainsKey("state_code"))
            {
                return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
            }

            SetBannerData(_msg);
            waitinig = false;
            return PacketResult.SUCCESS;
        }

        void SetBannerData(IMessage _msg)
        {
            // Any state_code other than 1 adds no banners, but the caller still clears waitinig.
            if (((object)_msg.MessageData["state_code"]).ToInt() != 1)
            {
                return;
            }

            if (_msg.MessageData.ContainsKey("banner"))
            {
                var bannerList = (List<object>)_msg.MessageData["banner"];

                if (1 < bannerList.Count)
                {
                    // Sorts ascending by sort: for sort values 3 and 1 the comparer returns 3-1=2,
                    // so the banner with 1 comes first.
                    bannerList.Sort((a, b) =>
                    {
                        var aaa = (Dictionary<string, object>)a;
                        var bbb = (Dictionary<string, object>)b;
                        return ((object)aaa["sort"]).ToInt() - ((object)bbb["sort"]).ToInt();
                    });
                }

                for (var i = 0; i < bannerList.Count; i++)
                {
                    var banner = (Dictionary<string, object>)bannerList[i];
                    ((object)banner["sort"]).ToInt();
                    var path = "Additional/Event/banner_home_" + banner["resources_id"].ToString();
                    // Skips banners whose resource path is unknown to ResourceManager.
                    if (!Singleton<ResourceManager>.Instance.IsExist(path))
                    {
                        // resources config に path のキーがない.
                        continue;
                    }

                    // 終了前までのバナー
                    var deltaTime = ((object)banner["end_at"]).ToLong() - TimeUtil.GetUnixTime(TimeUtil.UtcNow);
                    // end_at is compared with the current Unix time: a banner past its end_at is
                    // skipped, and one ending exactly now is kept.
                    if (deltaTime < 0)
                    {
                        continue;
                    }

                    CreateBunner(path, banner["url_scheme"].ToString());
                }
            }
        }

        void CreateBunner(string _path, string scheme)
        {
            // AddContent runs inside the load callback, so a banner appears only after its sprite
            // loads, and a null sprite adds nothing.
            Singleton<ResourceManager>.Instance.GetAssetBundle(_path, AssetType.SPRITE, false, _ab =>
            {
                Sprite sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(_path);
                if (sprite != null)
                {
                    AddContent(sprite, () =>
                    {
                        // On click, the scheme is removed from url_scheme and the remainder is
                        // passed to LoadSceneByScheme.
                        var schemeReplace = SchemeReceiver.Instance.RemoveScheme(scheme);
                        SceneManager.Instance.LoadSceneByScheme(schemeReplace);
                    });
                }
            });
        }
        #endregion

        public void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Nulling the handler makes a second call, such as OnDestroy after an explicit
            // Dispose, do nothing.
            if (packetDispatchHandler != null)
            {
                Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
                packetDispatchHandler = null;
            }
        }
    }
}
