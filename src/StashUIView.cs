/*
 * Drives the paged stash screen. Initialize stores the per-row receive callback and the
 * receive-all callback, takes the Stash model from HomeMain and draws the current page; every
 * other method reads stash, so Initialize must run first. Page changes go through ChangePage,
 * which checks bounds and then runs a coroutine that requests the page from Stash, yields while
 * stash.waiting is true behind the loading overlay, and redraws. UpdateDisplay either rebuilds the
 * infinite scroll or only updates its item count, then re-registers the receive callback on each
 * row and refreshes the empty state, page buttons and counters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    /// <summary>
    /// Stash UI class.
    /// </summary>
    public class StashUIView : MonoBehaviour
    {
        [SerializeField]
        private InfiniteScroll infiniteScroll;

        [SerializeField]
        private RectTransform rectSlider;


        [SerializeField]
        private GameObject labelNoItem;
        [SerializeField]
        private UnityEngine.UI.Image buttonImage;
        [SerializeField]
        private Sprite spriteEnableButton;
        [SerializeField]
        private Sprite spriteDisableButton;

        [SerializeField]
        private GameObject goFooter;
        [SerializeField]
        private GameObject goButtonPrev;
        [SerializeField]
        private GameObject goButtonNext;
        [SerializeField]
        private UnityEngine.UI.Text textMaxPage;
        [SerializeField]
        private UnityEngine.UI.Text textTotalNum;

        /// <summary>
        /// Callback taking a long, handed to every ItemStash row in UpdateDisplay.
        /// </summary>
        private UnityEngine.Events.UnityAction<long> action;
        private UnityEngine.Events.UnityAction allReceiveAction;

        private Stash stash;

        private StyledText.COLORS colorStyleC = StyledText.COLORS.STYLE_C;
        private StyledText.COLORS colorStyleE = StyledText.COLORS.STYLE_E;
        /// <summary>
        /// Initialize the specified _action and _allReceiveAction.
        /// </summary>
        /// <param name="_action">_action.</param>
        /// <param name="_allReceiveAction">_all receive action.</param>
        public void Initialize(UnityEngine.Events.UnityAction<long> _action, UnityEngine.Events.UnityAction _allReceiveAction) {

            action = _action;
            allReceiveAction = _allReceiveAction;

            stash = HomeMain.GetStash();

            UpdateDisplay();
        }

        // 再読み込みも兼ねたUpdateDisplay.
        private void UpdateDisplay(bool _updateInfinitScroll = false) {
            // When true, the scroll keeps its position and rows and only learns the new count;
            // UpdatePage uses this to reload the current page in place.
            if (_updateInfinitScroll) {
                infiniteScroll.UpdateItems(stash.GetStashIds().Count);
            } else {
                // スライダーを戻す.
                rectSlider.anchoredPosition = Vector2.zero;

                // ResetData runs only on a scroll that is already initialized, so the first draw
                // goes straight to Initialize, which starts at index 0.
                if (infiniteScroll.isInitialized) {
                    infiniteScroll.ResetData();
                }
                infiniteScroll.Initialize(stash.GetStashIds().Count, 0, false);
            }
            // The empty state is decided by stash.inboxCount, not by the number of ids given to
            // the scroll.
            if (stash.inboxCount == 0) {
                EnableNoItem(true);
            } else {
                EnableNoItem(false);
            }
            // 各アイテムのActionの登録(更新対象アイテムリストにもアクションを登録する).
            List<RectTransform> updateList = infiniteScroll.GetItemList();
            foreach (RectTransform item in updateList) {
                ItemStash _itemStetash = item.GetComponent<ItemStash>();
                // Rows without an ItemStash component are skipped.
                if (_itemStetash != null) {
                    _itemStetash.SetReceiveAction(action);
                }
            }
            // Pages are 1-based: with currentPageNum 1 and maxPageNum 3, only Next is shown and
            // the label reads 1/3.
            goButtonNext.SetActive(stash.currentPageNum < stash.maxPageNum);
            goButtonPrev.SetActive(stash.currentPageNum > 1);
            textMaxPage.text = stash.currentPageNum + "/" + stash.maxPageNum;
            // The localized total_with_num text is used as a format string, with inboxCount as
            // argument {0}.
            textTotalNum.text = string.Format(I18n.Instance.t("total_with_num", "stash"),stash.inboxCount);
        }

        public void OnReceiveAll(){
            // allReceiveAction is only set by Initialize, so calling this earlier throws a
            // NullReferenceException.
            allReceiveAction();
        }

        public void OnNextPage() {
            ChangePage(1);
        }

        public void OnPrevPage() {
            ChangePage(-1);
        }

        public void UpdatePage() {
            // An offset of 0 reloads the current page, and true keeps the scroll position.
            ChangePage(0, true);
        }

        private void ChangePage(int _addPageNum, bool _updateInfinitScroll = false) {
            int _pageNum =  stash.currentPageNum + _addPageNum;
            // Out-of-range targets are ignored, e.g. Prev on page 1 gives 0 and returns without a
            // request.
            if (_pageNum < 1 || _pageNum > stash.maxPageNum) {
                return;
            }

            StartCoroutine(ChangePageCoroutine(_pageNum, _updateInfinitScroll));
        }

        private IEnumerator ChangePageCoroutine(int _pageNum, bool _updateInfinitScroll ) {
            // ローディングを出す.
            LoadingManager.Instance.ShowLoading();
            // After the request is made, the loop yields one frame at a time while stash.waiting
            // is true, and only then redraws and hides the loading overlay.
            stash.GetServerDataWithNum(_pageNum);
            while (stash.waiting) {
                yield return null;
            }
            UpdateDisplay(_updateInfinitScroll);
            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// Gets the infinite scroll.
        /// </summary>
        /// <returns>The infinite scroll.</returns>
        public InfiniteScroll GetInfiniteScroll() {
            return infiniteScroll;
        }

        /// <summary>
        /// true shows the no-item label, hides the footer and gives the button the disabled sprite
        /// and STYLE_E text color; false reverses all three. The button must have a child named
        /// Text with an I18nText component.
        /// </summary>
        public void EnableNoItem(bool _bool) {
            labelNoItem.SetActive(_bool);
            goFooter.SetActive(!_bool);
            if (_bool) {
                buttonImage.sprite = spriteDisableButton;
                buttonImage.transform.Find("Text").GetComponent<I18nText>().SetColor(colorStyleE);
            } else {
                buttonImage.sprite = spriteEnableButton;
                buttonImage.transform.Find("Text").GetComponent<I18nText>().SetColor(colorStyleC);
            }
            
        }
    }
}
