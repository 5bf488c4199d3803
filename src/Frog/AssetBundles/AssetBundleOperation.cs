/*
 * Loads one asset bundle and the asset named after it through a state machine that the caller
 * polls. Start begins a cached download. The caller's update loop then calls GetLoadingState,
 * which moves the operation from downloading to loading to loaded or error and reports this as
 * AssetBundleManager.LoadingState. ChangeState is the one place where a new state's work starts,
 * and the Check methods call it when their step ends. A failed or stalled download is restarted up
 * to the manager's retry limit before the error is recorded. GetAsset or GetAssetWithSubAssets
 * read the result back, and Close unloads the bundle and drops every held reference.
 */
using UnityEngine;

namespace Frog.AssetBundles {
    /// <summary>
    /// AssetBundleの操作
    /// </summary>
    public class AssetBundleOperation : AssetBundleOperationBase {
        /// <summary>
        /// AssetBundleの状態
        /// </summary>
        private enum AssetState {
            NONE,
            DOWNLOADING,
            LOADING,
            LOADED,
            ERROR
        }

        // AssetBundle情報
        private AssetBundleManager.BundleInfo ver;

        // アセットバンドル
        private AssetBundle assetBundle = null;

        // リクエスト
        private AssetBundleRequest request = null;
        // ロード済みアセット
        private Object loadedAsset = null;
        // ロード済みスプライト
        private Sprite loadedSprite = null;

		/// <summary>
		/// Filled only for SPRITESHEET bundles, which load all their sub-assets at once, and
		/// returned as-is by GetAssetWithSubAssets.
		/// </summary>
		private Object[] loadedAssets = null;

        // WWW（アセットダウンロード時のみ使用）
        private WWW www;
        // wwwのタイムアウトでリトライした回数
        private int wwwTimeoutCount;

        // AssetBundle状態
        private AssetState assetState = AssetState.NONE;

        // アセット種別
        private AssetType assetType;

        /// <summary>
        /// ダウンロードに使用しているWWW
        /// </summary>
        public WWW WWW {
            get { return this.www; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleOperation(AssetBundleManager.BundleInfo _ver, AssetType _assetType) {
            ver = _ver;
            // refCount, errorCode and errorMessage are fields of AssetBundleOperationBase. A new
            // operation starts with one reference and no error, and nothing is downloaded until
            // Start is called.
            refCount = 1;
            errorCode = WWWextention.WWWErrorCode.NONE;
            assetType = _assetType;

            assetState = AssetState.NONE;
        }

        /// <summary>
        /// 開始時に呼ばれる処理
        /// </summary>
        public override void Start() {
            // Entering DOWNLOADING disposes any earlier WWW and begins a new download, which is
            // why CheckDownloading also calls Start to retry.
            ChangeState(AssetState.DOWNLOADING);
        }
     
        /// <summary>
        /// AssetBundle内のアセットの種別をあとから変える
        /// </summary>
        public override void ChangeAssetType(AssetType _assetType) {
            // 依存関係として読み込まれていた場合のみ変更する
            if (assetType == AssetType.DEPENDECIES && _assetType != AssetType.DEPENDECIES) {
                // Only a bundle first requested as a dependency can be promoted to a real asset
                // type. If it is already LOADED, re-entering LOADING loads the asset under the new
                // type from the held assetBundle, without downloading again.
                assetType = _assetType;
                // ロード済みならロードし直す
                if (assetState == AssetState.LOADED) {
                    ChangeState(AssetState.LOADING);
                }
            }
        }

        public override T GetAsset<T>() {
            T result = null;
            // T chooses the field: Sprite reads loadedSprite, and any other type reads loadedAsset
            // and casts it, giving null when that object is not a T.
            if (typeof(T) == typeof(Sprite)) {
                if (loadedSprite != null) {
                    result = loadedSprite as T;
                }
            } else {
                if (loadedAsset != null) {
                    result = loadedAsset as T;
                }
            }
            // A missing asset or a failed cast is reported both by the null return and through the
            // error fields as NOT_FOUND.
            if (result == null) {
                errorMessage = 500.ToString();
                errorCode = WWWextention.WWWErrorCode.NOT_FOUND;
            }
            return result;
        }

        public override Object[] GetAssetWithSubAssets<T>(string _assetName) {
			// No lookup by name happens here; the sub-assets loaded for SPRITESHEET are returned
			// whatever _assetName and T are.
			if (loadedAssets == null) {
				errorMessage = 500.ToString();
				errorCode = WWWextention.WWWErrorCode.NOT_FOUND;
			}
            return loadedAssets;
        }

        /// <summary>
        /// 内部で持っているアセットを解放
        /// 同じアセットを参照しているものが残っている可能性があるので強制的な解放
        /// </summary>
        /// <param name="_unloadAllLoadedObjects">[省略可] ロード済みのすべてのオブジェクトをアンロードするかどうか:デフォルトはfalse</param>
        public override void Close(bool _unloadAllLoadedObjects = false) {
            // Tear-down runs in this order: the pending download and its timeout entry go first,
            // then the bundle is unloaded, then cached assets are released. With
            // _unloadAllLoadedObjects false, AssetBundle.Unload keeps already-loaded objects
            // alive, so references held elsewhere stay valid.
            DisposeMyWWW();
            if (request != null) {
                request = null;
            }

            if (assetBundle != null) {
                assetBundle.Unload(_unloadAllLoadedObjects);
                assetBundle = null;
            }

            if (loadedAsset != null) {
                loadedAsset = null;
            }
            if (loadedSprite != null) {
                loadedSprite = null;
            }
			if (loadedAssets != null) {
				loadedAssets = null;
			}

            // NONE makes later GetLoadingState calls report NO_ENTRY.
            ChangeState(AssetState.NONE);
            // 削除フラグオンのため参照カウンタを0にする
            refCount = 0;
        }

        /// <summary>
        /// WWWの後片付け破棄
        /// </summary>
        private void DisposeMyWWW() {
            if (www != null) {
                www.exDispose();
                www = null;
            }
        }

        /// <summary>
        /// 状態の変化
        /// した時に行う処理はここ
        /// </summary>
        /// <param name="_assetState"></param>
        private void ChangeState(AssetState _assetState) {
            // The state is stored before the switch. When a step started here calls ChangeState
            // again, as SPRITESHEET and DEPENDECIES loads do to jump to LOADED, the later state is
            // the one that remains.
            assetState = _assetState;
            switch (_assetState) {
                case AssetState.DOWNLOADING:
                    DisposeMyWWW();
                    StartDownloading();
                    break;
                case AssetState.LOADING:
                    DisposeMyWWW();
                    StartLoadingAsset();
                    break;
                case AssetState.LOADED:
                    break;
                case AssetState.ERROR:
                    DisposeMyWWW();
                    break;
                case AssetState.NONE:
                default:
                    break;
            }
        }

        /// <summary>
        /// 状態の取得
        /// コルーチンを実行させるのは本クラスではないので
        /// ダウンロードをリクエストした側の更新処理で呼ばれ
        /// 次の状態に遷移させたらただちに次の処理を行うように実装
        /// </summary>
        public override AssetBundleManager.LoadingState GetLoadingState() {
            AssetBundleManager.LoadingState loadingState = AssetBundleManager.LoadingState.NO_ENTRY;
            // 状態が進んだ場合は続けて次の状態を処理する（最大5回）
            int count = 1;
            int temp = 0;
            // count starts at 1 and grows by one each time a Check method reports that its step
            // finished, so the next state is handled in the same call. Example: a finished
            // download makes count 2. The second pass is then in LOADING and returns LOADING if
            // its request is pending. If that request is also done, count becomes 3 and the third
            // pass reports LOADED.
            for (; temp < count; temp++) {
                // Passes from index 5 onward do no work and cannot raise count, so one call
                // handles at most five passes.
                if (5 > temp) {
                    switch (assetState) {
                        case AssetState.LOADED:
                            loadingState = AssetBundleManager.LoadingState.LOADED;
                            break;
                        case AssetState.ERROR:
                            loadingState = AssetBundleManager.LoadingState.ERROR;
                            break;
                        case AssetState.DOWNLOADING:
                            loadingState = AssetBundleManager.LoadingState.LOADING;
                            if (CheckDownloading()) {
                                ++count;
                            }
                            break;
                        case AssetState.LOADING:
                            loadingState = AssetBundleManager.LoadingState.LOADING;
                            if (CheckLoadingAsset()) {
                                ++count;
                            }
                            break;
                        case AssetState.NONE:
                        default:
                            loadingState = AssetBundleManager.LoadingState.NO_ENTRY;
                            break;
                    }
                }
            }
            return loadingState;
        }

        /// <summary>
        /// アセットのダウンロード開始
        /// </summary>
        private void StartDownloading() {
            // The previous attempt's error is cleared so that a retry which succeeds reports no
            // error. Passing the bundle's hash lets LoadFromCacheOrDownload serve a matching
            // cached copy.
            errorCode = WWWextention.WWWErrorCode.NONE;
            errorMessage = string.Empty;
            www = WWW.LoadFromCacheOrDownload(ver.DownloadURL(), ver.hash);
            // タイムアウトセット
            www.setTimeout(AssetBundleManager.Instance.options.wwwTimeout);
        }

        /// <summary>
        /// アセットのダウンロード状況チェック
        /// </summary>
        private bool CheckDownloading() {
            bool result = false;
            // isWait turns false once the download is done, has an error, or has stalled past the
            // timeout, and any of these ends the wait.
            if (www.isWait()) {
                // wwwの更新待ち
                return result;
            }
            // true tells GetLoadingState to poll again at once, including after a retry restarts
            // the download.
            result = true;
            // エラーまたはタイムアウト時は自動でリトライする
            if (string.IsNullOrEmpty(www.error) == false || www.isTimeout()) {
                // リトライ処理
                bool isTimeout = www.isTimeout();
                // The check runs before the increment. With wwwTimeoutRetry 2, restarts happen at
                // counts 0, 1 and 2, three in all, and the fourth failure becomes an error.
                if (wwwTimeoutCount <= AssetBundleManager.Instance.options.wwwTimeoutRetry) {
                    ++this.wwwTimeoutCount;
                    Start();
                } else {
                    // A timeout stores the fixed timeout message so that ParseError maps it to
                    // TIMEOUT. Otherwise the WWW's own error text is parsed, so a message
                    // containing 404 becomes NOT_FOUND.
                    if (isTimeout) {
                        errorMessage = WWWextention.TIMEOUT_MESSAGE;
                        errorCode = WWWextention.ParseError(WWWextention.TIMEOUT_MESSAGE);
                    } else {
                        errorMessage = www.error;
                        errorCode = WWWextention.ParseError(www.error);
                    }
                    ChangeState(AssetState.ERROR);
                }
            }
            else {
                this.assetBundle = www.assetBundle;
                ChangeState(AssetState.LOADING);
            }
            return result;
        }

        /// <summary>
        /// アセットの読み込み開始
        /// </summary>
        private void StartLoadingAsset() {
            // COMMON, SPRITE and unlisted types start an asynchronous request that
            // CheckLoadingAsset polls. SPRITESHEET loads synchronously, DEPENDECIES loads nothing,
            // and both go straight to LOADED.
            switch (assetType) {
                case AssetType.COMMON:
                    request = assetBundle.LoadAssetAsync(ver.name);
                    break;
                case AssetType.SPRITE:
                    request = assetBundle.LoadAssetAsync(ver.name, typeof(Sprite));
                    break;
				case AssetType.SPRITESHEET:
					// abの作り方でこの方法を取らないといけないため別途メソッドを用意
					loadedAssets = assetBundle.LoadAssetWithSubAssets(ver.name, typeof(Sprite));
					ChangeState(AssetState.LOADED);
				break;
                case AssetType.DEPENDECIES:
                    // このアセットバンドルに含まれるアセットはすべて依存関係で使われるので単体でロードしない
                    ChangeState(AssetState.LOADED);
                    break;
                default:
                    request = assetBundle.LoadAssetAsync(ver.name);
                    break;
            }
        }

        /// <summary>
        /// アセットの読み込み状態チェック
        /// </summary>
        private bool CheckLoadingAsset() {
            bool result = false;
			if (request.isDone){
				result = true;
			} else {
				// リクエストの終了待ち
				return result;
			}
            // A null asset, including one that is not a Sprite for SPRITE loads, moves the
            // operation to ERROR without setting an error code.
            switch (assetType) {
                case AssetType.SPRITE:
                    loadedSprite = request.asset as Sprite;
                    if (loadedSprite == null) {
                        ChangeState(AssetState.ERROR);
                    }
                    else {
                        ChangeState(AssetState.LOADED);
                    }
                    break;
                case AssetType.COMMON:
                    loadedAsset = request.asset;
                    if (loadedAsset == null) {
                        ChangeState(AssetState.ERROR);
                    }
                    else {
                        ChangeState(AssetState.LOADED);
                    }
                    break;
                default:
                    break;
            }
            // ロードが完了したら参照を解放する(メモリをAssetBundleRequestが保持してしまうのでその対策)
            request = null;
            return result;
        }
    }
}
