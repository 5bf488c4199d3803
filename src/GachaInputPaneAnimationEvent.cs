/*
 * Lets an animation clip signal the end of the result presentation. An animation event calls
 * CallResultEnd, which invokes the action stored in resultEnd, if one is set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
    public class GachaInputPaneAnimationEvent : MonoBehaviour
    {
        /// <summary>
        /// 結果演出終了待ち用の処理
        /// </summary>
        public Action resultEnd
        {
            get;
            set;
        }

        /// <summary>
        /// アニメーションイベント : ガチャ結果演出終了の通知
        /// </summary>
        public void CallResultEnd()
        {
            if (resultEnd != null)
            {
                resultEnd();
            }
        }
    }
}
