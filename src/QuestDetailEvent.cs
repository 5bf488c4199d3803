/*
 * Handles press-and-hold on the plus and minus buttons of the quest detail screen, changing the
 * raid count on the detail view. A touch-down starts a repeating coroutine: the first change comes
 * after 0.4 s, and after every 3 changes the interval drops by 0.1 s, down to a floor of 0.05 s.
 * So a hold steps at 0.4, 0.4, 0.4, 0.3, 0.3, 0.3, 0.2 s and so on. A release before the first
 * repeat counts as a tap and changes the value once. Dragging off the button cancels without a
 * change.
 */
using System.Collections;
using UnityEngine;

namespace Saga
{
    /// <summary>
    /// クエスト詳細画面のイベント
    /// </summary>
    public class QuestDetailEvent : MonoBehaviour
    {
        #region constants

        /// <summary>
        /// 値変更時間の初期値
        /// </summary>
        private const float DEFAULT_VALUE_CHANGE_TIME = 0.4f;
        
        /// <summary>
        /// 値変更時間の最低値
        /// </summary>
        private const float MINIMUM_VALUE_CHANGE_TIME = 0.05f;

        /// <summary>
        /// 値変更時間の変化量
        /// </summary>
        private const float VALUE_CHANGE_TIME_STEP = 0.1f;
        
        /// <summary>
        /// 値変更時間が速くなる元の値変更回数
        /// </summary>
        private const int VALUE_CHANGE_UP_COUNT = 3;

        #endregion

        #region members

        /// <summary>
        /// クエスト詳細画面の描画情報
        /// </summary>
        [SerializeField]
        private QuestDetailUIView detailUIView;
        
        /// <summary>
        /// プレスイベントの実行処理
        /// </summary>
        private Coroutine pressCoroutine;
        
        /// <summary>
        /// 値変更時間
        /// </summary>
        private float valueChangeWait;

        /// <summary>
        /// 値変更の回数
        /// </summary>
        private int valueChangeCount;

        /// <summary>
        /// 値が変更されたか
        /// </summary>
        private bool isValueChanged;

        #endregion
        
        /// <summary>
        /// Awake処理
        /// </summary>
        private void Awake()
        {
            // Starts with no repeat running and the timing reset.
            Initialize();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialize()
        {
            // Clearing isValueChanged first makes the next release count as a tap unless the
            // coroutine fires again.
            isValueChanged = false;
            Stop();
        }

        /// <summary>
        /// 実行の破棄
        /// </summary>
        public void Stop()
        {
            // 値変更の初期化
            valueChangeWait = DEFAULT_VALUE_CHANGE_TIME;
            // Restores the 0.4 s interval and the step counter, so each new hold starts slow
            // again.
            valueChangeCount = 0;
            
            // Stops every coroutine on this component, not only the press routine.
            if(pressCoroutine != null)
            {
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// プラス押下時の処理
        /// </summary>
        public void OnTouchDownPlus()
        {
            // Nothing changes at touch-down itself; the first change comes from the coroutine
            // after the wait.
            pressCoroutine = StartCoroutine(ValueChangeRoutine(() =>
            {
                detailUIView.PlusRaidNum();
            }));
        }

        /// <summary>
        /// プラス押上時のイベント
        /// </summary>
        public void OnTouchUpPlus()
        {
            // If the hold never reached a repeat, the release applies a single change. Otherwise
            // the repeats already changed the value, and the release only stops them.
            if(!isValueChanged)
            {
                detailUIView.PlusRaidNum();
            }
            Initialize();
        }

        /// <summary>
        /// プラス押し出し時のイベント
        /// </summary>
        public void OnTouchExitPlus()
        {
            // Leaving the button stops the repeat without the tap change.
            Initialize();
        }

        /// <summary>
        /// マイナス押下時の処理
        /// </summary>
        public void OnTouchDownMinus()
        {
            // Mirrors OnTouchDownPlus; only the action differs.
            pressCoroutine = StartCoroutine(ValueChangeRoutine(() =>
            {
                detailUIView.MinusRaidNum();
            }));
        }

        /// <summary>
        /// マイナス押上時のイベント
        /// </summary>
        public void OnTouchUpMinus()
        {
            // Same tap-or-hold decision as the plus button.
            if(!isValueChanged)
            {
                detailUIView.MinusRaidNum();
            }
            Initialize();
        }

        /// <summary>
        /// マイナス押し出し時のイベント
        /// </summary>
        public void OnTouchExitMinus()
        {
            Initialize();
        }

        /// <summary>
        /// 値変更時の処理
        /// </summary>
        /// <param name="_action">値変更時の処理</param>
        /// <returns></returns>
        private IEnumerator ValueChangeRoutine(System.Action _action)
        {
            while (true)
            {
                // The wait is read anew on each pass, so interval changes made below apply to the
                // next step.
                yield return new WaitForSeconds(valueChangeWait);

                // Marks that the hold has produced at least one change, which suppresses the extra
                // change on release.
                isValueChanged = true;

                // アクションの実行
                if(_action != null)
                {
                    _action();
                }
                
                // Every third change resets the counter and shortens the interval. Example: after
                // changes 3, 6 and 9 the wait becomes about 0.3, 0.2 and 0.1 s.
                valueChangeCount++;
                if(valueChangeCount < VALUE_CHANGE_UP_COUNT) continue;
                valueChangeCount = 0;

                // Once a step would go below 0.05 s, the wait is held at 0.05 s, so a long hold
                // changes about 20 values per second.
                valueChangeWait -= VALUE_CHANGE_TIME_STEP;
                if(valueChangeWait < MINIMUM_VALUE_CHANGE_TIME)
                {
                    valueChangeWait = MINIMUM_VALUE_CHANGE_TIME;
                }
            }
        }
    }
}
