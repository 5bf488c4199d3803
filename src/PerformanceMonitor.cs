/*
 * Runs garbage collection and asset unloading at graded strengths, through a lazily created
 * singleton that lives on its own persistent GameObject. A memory warning goes to the middle
 * level, and other callers pass a level to GC. GC always starts with one collection and adds steps
 * as the level rises.
 */
using UnityEngine;

namespace Saga
{
    public class PerformanceMonitor : MonoBehaviour
    {
        /** 最小限のガベージコレクト */
        public static int GC_LEVEL_LOW = 1;

        /** 標準的なガベージコレクト */
        public static int GC_LEVEL_MIDDLE = 2;

        /** 大幅なガベージコレクト */
        public static int GC_LEVEL_HIGH = 3;

        /** 大幅なガベージコレクトかつ画面遷移時に確保するメモリを開放 */
        public static int GC_LEVEL_CHANGE_SCENE = 10;

        private static PerformanceMonitor instance;

        public static PerformanceMonitor Instance
        {
            get
            {
                // instance is assigned only here, so the first access creates the object and every
                // later access returns that same one.
                if (instance == null)
                {
                    var gameObject = new GameObject();
                    gameObject.name = "PerformanceMonitor";
                    instance = gameObject.AddComponent<PerformanceMonitor>();

                    // Keeps the monitor alive across scene loads.
                    DontDestroyOnLoad(gameObject);
                }
                return instance;
            }
        }

        public void Initialize()
        {

        }

        private void Awake()
        {

        }

        private void Update()
        {
        }

        /**
         * ApplicationDelegateから呼び出して
         * メモリ警告発生時の処理を行うためのメソッド
         */
        public void DidReceiveMemoryWarning(string message)
        {
            // The message text is not used; a warning always runs the middle level.
            GC(PerformanceMonitor.GC_LEVEL_MIDDLE);
        }

        /**
         * ガベージコレクト処理を実行する
         * @param _gcLevel ガベージコレクトレベル
         */
        public void GC(int _gcLevel)
        {
            // 最低限のガベージコレクト
            System.GC.Collect();

            // Trace: LOW does one collection only. MIDDLE adds UnloadUnusedAssets and a second
            // collection. HIGH, and any value that matches none of the constants, waits for
            // finalizers before the last collection. CHANGE_SCENE also unloads everything held by
            // the resource loader first.
            if (_gcLevel == GC_LEVEL_LOW)
            {
                return;
            }
            else if (_gcLevel == GC_LEVEL_CHANGE_SCENE)
            {
                // テクスチャ解放のためにリソースローダも解放する
                ResourceManager.Instance.UnloadAll();
            }

            // 未使用アセット解放
            Resources.UnloadUnusedAssets();

            // より強力なガベージコレクト
            if (_gcLevel == GC_LEVEL_MIDDLE)
            {
                System.GC.Collect();
            }
            else
            {
                // Waiting for finalizers lets objects released by them be reclaimed by the
                // collection that follows.
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }
    }
}
