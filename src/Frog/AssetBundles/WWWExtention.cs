using UnityEngine;
using System.Collections.Generic;

namespace Frog.AssetBundles {
    /// <summary>
    /// WWWのエラー情報を取得する拡張メソッド
    /// </summary>
    public static class WWWextention {
        /// <summary>
        /// WWW.LoadFromCacheOrDownloadなどにはタイムアウトがなく
        /// キャンセルできず、通信エラー情報しか取得できない為、
        /// 拡張にてタイムアウトを実装する
        /// </summary>
        private static Dictionary<WWW, Timeout> timeouts = new Dictionary<WWW, Timeout>();

        /// <summary>
        /// タイムアウト時のエラーメッセージ
        /// </summary>
        public const string TIMEOUT_MESSAGE = "timeout";

        /// <summary>
        /// エラーコード
        /// </summary>
        public enum WWWErrorCode {
            NONE,
            UNDEFINED,
            TIMEOUT,
            NOT_FOUND,
            INTERRUPT
        }

        /// <summary>
        /// タイムアウト時間を保持するクラス
        /// </summary>
        public class Timeout {
            /// <summary>set the time to be time-out</summary>
            public float time;
            
            /// <summary>actual time</summary>
            public float unscaledTime;
            
            /// <summary>progress of downloading</summary>
            public float progress;
        }


        /// <summary>
        /// 拡張メソッド タイムアウト時間を設定する
        /// </summary>
        public static void setTimeout(this WWW www, float _time) {
            // Calling again on the same WWW resets its existing timer instead of adding a second
            // entry.
            if (timeouts.ContainsKey(www)) {
                var timeout = timeouts[www];
                timeout.time = _time;
                timeout.unscaledTime = Time.unscaledTime;
                timeout.progress = 0f;
            } else {
                var timeout = new Timeout();
                timeout.time    = _time;
                timeout.unscaledTime  = Time.unscaledTime;
                timeout.progress = 0f;

                timeouts.Add(www, timeout);
            }
        }

        /// <summary>
        /// 拡張メソッド タイムアウト確認
        /// </summary>
        public static bool isTimeout(this WWW www) {
            // A WWW without a setTimeout call never times out.
            if (timeouts.ContainsKey(www) == false) {
                return false;            
            }

            var timeout = timeouts[www];

            // Any change in progress restarts the timer, so only a stall counts. Example: with
            // time 30 and progress stuck since unscaled second 100, the result is false at 129.9
            // and true from 130. Unscaled time keeps Time.timeScale from stretching the limit.
            if (timeout.progress == www.progress) {
                if (Time.unscaledTime - timeout.unscaledTime < timeout.time) {
                    return false;
                }
            } else {
                timeout.progress = www.progress;
                timeout.unscaledTime   = Time.unscaledTime;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 拡張メソッド WWW専用リソース解放
        /// </summary>
        public static void exDispose(this WWW www) {
            www.Dispose();
            if (timeouts.ContainsKey(www)) {
                timeouts.Remove(www);
            }
        }

        /// <summary>
        /// 拡張メソッド 現在待ち状態
        /// </summary>
        public static bool isWait(this WWW www) {
            return (www.isDone == false)
                && ( string.IsNullOrEmpty(www.error) )
                && (www.isTimeout() == false);
        }

        /// <summary>
        /// エラーメッセージからエラーコードを取得
        /// </summary>
        public static WWWErrorCode ParseError(string _error) {
            // The timeout text must match exactly, while 404 only needs to appear somewhere in the
            // message; anything else is UNDEFINED.
            if (_error == TIMEOUT_MESSAGE) {
                return WWWErrorCode.TIMEOUT;
            }
            if (_error.IndexOf("404") != -1) {
                return WWWErrorCode.NOT_FOUND;
            }
            return WWWErrorCode.UNDEFINED;
        }
    }
}
