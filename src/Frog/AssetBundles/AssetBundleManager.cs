/*
 * Keeps one persistent manager that checks a remote bundle set for updates, downloads bundles
 * missing from the cache and reference-counts loaded bundles. CheckUpdate fetches the manifest
 * bundle and the file list, builds a BundleInfo per row and compares the configured version hash
 * with the one saved on disk. ExecuteUpdate then loads each uncached bundle, and Commit writes the
 * new hash once the state is UPDATED. Load queues a bundle and its manifest dependencies as shared
 * operations. Each frame, Update starts queued loads up to the connection limit, retires finished
 * ones and fires bulk-load callbacks, while Unload walks the dependency tree releasing references.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace Frog.AssetBundles
{
public class AssetBundleManager : MonoBehaviour
{
	/// <summary>
	/// Applied to Caching in Awake, capping the disk space the bundle cache may use.
	/// </summary>
	private const int MAX_DISK_SPACE = 1610612736; // 1.5GB


	/// <summary>
	/// Raised by OnError with an asset path or a status text such as "UPDATE ERROR", plus the
	/// matching operation's error code and message; nothing is raised when no handler is attached.
	/// </summary>
	public event Action<string, WWWextention.WWWErrorCode, string> onErrorEvent;

	#region SingleTon
	private static AssetBundleManager instance = null;
	/// <summary>
	/// AddComponent runs Awake before the assignment completes, so Awake is what stores and
	/// initializes the new instance here.
	/// </summary>
	public static AssetBundleManager Instance
	{
		get
		{
			if (instance == null)
			{
				var obj = new GameObject();
				obj.name = "AssetBundleManager";
				instance = obj.AddComponent<AssetBundleManager>();
				DontDestroyOnLoad(obj);
			}
			return instance;
		}
		private set
		{
			instance = value;
		}
	}
	#endregion
	void Awake(){
		Caching.maximumAvailableDiskSpace = MAX_DISK_SPACE;
        // A second manager destroys its own GameObject so only the first instance survives; the
        // cache disk limit is set either way.
        if (instance != null)
        {
        	Destroy(gameObject);
        }
        else
        {
        	instance = this;
			instance.Initialize();
    	    DontDestroyOnLoad(gameObject);
        }
    }

	public Options options { get; private set; }
	public UpdateInfomation updateInfo { get; private set; }
	/// <summary>
	/// Refreshed every frame by CheckDataDownloadProgress from the first entry of loadingBundles
	/// only.
	/// </summary>
	public WWWProgress WwwProgress = new WWWProgress();

	private AssetBundleManifest manifest;
	/// <summary>
	/// Filled by SetUpBundleInfo and keyed by each row's path column; every load, cache and state
	/// lookup goes through these keys.
	/// </summary>
	private Dictionary<string, BundleInfo> versions = new Dictionary<string, BundleInfo>(); // Dictionary<DownloadURL, BundleInfo>

	/// <summary>
	/// Lets LoadDependecies turn the bundle names returned by GetDirectDependencies back into path
	/// keys.
	/// </summary>
	private Dictionary<string, string> assetNameToPath = new Dictionary<string, string>(); // Dictionary<AssetName, Path>

	private string currentVersionHash = null;
	private List<string> currentFileList = null;
	
	/// <summary>
	/// Paths waiting for a free connection; a path is queued again when Load sees it in ERROR.
	/// </summary>
	private Queue<string> loadQueue = new Queue<string>();
	/// <summary>
	/// Paths released while still queued; each entry makes Update drop one matching dequeue instead
	/// of starting it.
	/// </summary>
	private List<string> loadCancels = new List<string>();
	/// <summary>
	/// Started paths not yet seen as LOADED or ERROR; its size is capped by
	/// options.maxConnectionCount.
	/// </summary>
	private List<string> loadingBundles = new List<string>();
	/// <summary>
	/// One operation per path, shared by all callers through refCount; having an entry here is what
	/// moves a path past NO_ENTRY.
	/// </summary>
	private Dictionary<string, AssetBundleOperationBase> operations = new Dictionary<string, AssetBundleOperationBase>();

	/// <summary>
	/// Direct dependencies cached the first time a path loads them, removed when the path's
	/// operation is released.
	/// </summary>
	private Dictionary<string, List<string>> dependecies = new Dictionary<string, List<string>>(); // Dictionary<AssetPath, Dependecies>

	private List<BulkLoader> bulkLoadings = new List<BulkLoader>();

	public void Initialize()
	{
		options = new Options();

		ResetState();
	}

	/// <summary>
	/// Stops running check and update coroutines, drops the pending hash and file list and starts a
	/// fresh UpdateInfomation; loaded operations and versions are kept.
	/// </summary>
	public void ResetState()
	{
		StopAllCoroutines();

		ClearUpdateFiles();

		updateInfo = new UpdateInfomation();
		ChangeState(UpdateState.UNCHECKED);
	}

	/// <summary>
	/// Side effects run before the new state is stored, so an error handler reading
	/// updateInfo.state still sees the previous state.
	/// </summary>
	private void ChangeState(UpdateState _state)
	{
		switch(_state)
		{
			case UpdateState.UPDATE:
				ChangeUpdateState();
				break;
			case UpdateState.ERROR:
				OnError ("UPDATE ERROR");
			break;
		}
		updateInfo.state = _state;
	}

	private void ChangeUpdateState()
	{
		if(currentFileList == null) return;
		if(versions.Count == 0) return;
	}

	private void ClearUpdateFiles()
	{
		currentVersionHash = null;
		currentFileList = null;
	}

	#region Check Update
	public void CheckUpdate()
	{
		StartCoroutine(CheckUpdateCroutine());
	}

	/// <summary>
	/// The saved hash only chooses between UPDATE and UPDATED at the end; the manifest and file
	/// list are fetched in both cases so versions is rebuilt.
	/// </summary>
	private IEnumerator CheckUpdateCroutine()
	{
		ChangeState(UpdateState.UPDATE_CHECKING);

		// The Caching calls below need the cache to be ready.
		while(!Caching.ready)
		{
			yield return null;
		}

		currentVersionHash = options.versionHash;

		var doUpdate = true;

		// An empty string comes back when no saved file exists, so a first run differs from any
		// non-empty versionHash.
		var oldVersion = LoadLocalFile(options.GetSavedVersionPath());

		if (currentVersionHash == oldVersion)
		{
			doUpdate = false;
		}

		var manifestWWW = new WWW(options.GetManifestFilePath());
		WWWextention.setTimeout(manifestWWW, options.wwwTimeout);
		while(WWWextention.isWait(manifestWWW))
		{
			yield return null;
		}
		// On failure the state becomes ERROR and the coroutine stops before versions is rebuilt.
		if( (!string.IsNullOrEmpty(manifestWWW.error)) || WWWextention.isTimeout(manifestWWW) )
		{
			ChangeState(UpdateState.ERROR);
			WWWextention.exDispose (manifestWWW);
			yield break;
		}

		var manifestRequest = manifestWWW.assetBundle.LoadAssetAsync(options.GetManifestAssetName());
		while(!manifestRequest.isDone)
		{
			yield return null;
		}
		manifest = manifestRequest.asset as AssetBundleManifest;
		// Unload(false) frees the bundle container but keeps the loaded manifest object alive.
		manifestWWW.assetBundle.Unload(false);
		WWWextention.exDispose (manifestWWW);

		// The file list bundle is cached under the hash the new manifest gives it, so it is
		// downloaded again only when that hash changes.
		var fileListWWW = WWW.LoadFromCacheOrDownload(options.GetRemoteFileListPath(),manifest.GetAssetBundleHash(options.fileListName));
		WWWextention.setTimeout(fileListWWW, options.wwwTimeout);
		while(WWWextention.isWait(fileListWWW))
		{
			yield return null;
		}
		if( (!string.IsNullOrEmpty(fileListWWW.error)) || WWWextention.isTimeout(fileListWWW) )
		{
			ChangeState(UpdateState.ERROR);
			WWWextention.exDispose (fileListWWW);
			yield break;
		}

		var fileListRequest = fileListWWW.assetBundle.LoadAssetAsync(options.GetFileListAssetName());
			while(!fileListRequest.isDone)
			{
				yield return null;
			}
		var fileListAsset = fileListRequest.asset as TextAsset;
		fileListWWW.assetBundle.Unload(false);
		WWWextention.exDispose (fileListWWW);

		// One bundle row per line; empty lines such as a trailing newline are dropped so
		// BundleInfo never parses an empty row.
		currentFileList = new List<string>(fileListAsset.text.Split('\n'));
		currentFileList.RemoveAll(x => x.Length == 0);

		// Must follow the manifest assignment, because each BundleInfo reads its hash from the
		// manifest.
		SetUpBundleInfo(currentFileList);

		if(doUpdate)
		{
			ChangeState(UpdateState.UPDATE);
		}
		else
		{
			ChangeState(UpdateState.UPDATED);
		}
	}
	#endregion
	#region Update
	public void ExecuteUpdate(bool _isDownload)
	{
		StartCoroutine(ExecuteUpdateCoroutine(_isDownload));
	}
	
	/// <summary>
	/// With isDownload false the state goes straight to UPDATED without loading anything.
	/// </summary>
	private IEnumerator ExecuteUpdateCoroutine(bool isDownload)
	{
		ChangeState(UpdateState.UPDATING);

		if(isDownload)
		{
			CheckVersionCached();

			var updateAssets = new List<string>();
			foreach (KeyValuePair<string, BundleInfo> pair in versions)
			{
				if(pair.Value.isUpdate != true) continue;
				updateAssets.Add(pair.Key);
			}

			// Counts bulk loads in flight; the loop waits while two are outstanding, and since
			// each loader holds one path its callback decrements once per bundle.
			var count = 0;
			var isBulkLoadError = false;
			foreach (var v in updateAssets.ToArray())
			{
				if (isBulkLoadError == true) break;
				if(versions[v].isUpdate != true) continue;

				while (2 <= count) yield return null;

				count++;
				var tmpPath = new Dictionary<string, AssetType> ();
				tmpPath.Add(v, AssetType.DEPENDECIES);
				// Dependencies are not loaded and the loader does not unload itself; the callback
				// unloads each path with force and unloadAllLoadedObjects, so every bundle is
				// released right after it finishes.
				BulkLoad (tmpPath, false, false, (_ps) =>
				{
					foreach (var _p in _ps)
					{
						var loadingState = this.GetLoadingState(_p);
						if(loadingState != LoadingState.LOADED)
						{
							// Any path not LOADED, such as ERROR, marks the whole update failed,
							// and the outer loop then starts no further loads.
							isBulkLoadError = true;
						}
						Unload (_p, true, true);
						count--;
					}
				});
			}

			while(0 != count) yield return null;

			if(isBulkLoadError)
			{
				ChangeState(UpdateState.ERROR);
				yield break;
			}
		}

		ChangeState(UpdateState.UPDATED);
	}
	#endregion

	/// <summary>
	/// Releases every operation by force first since old paths may vanish; a duplicate path or
	/// bundle name in the file list makes Add throw.
	/// </summary>
	private void SetUpBundleInfo(List<string> _currentFileList)
	{
		UnloadAll(true, false);

		versions.Clear();
		assetNameToPath.Clear();

		foreach(var row in _currentFileList)
		{
			var bundleInfo = new BundleInfo(row);
			versions.Add(bundleInfo.path, bundleInfo);
			assetNameToPath.Add(bundleInfo.assetBundleName, bundleInfo.path);
		}
	}

	/// <summary>
	/// Recounts updateCount from zero; uncached bundles outside the selected language stay unmarked
	/// and are not downloaded.
	/// </summary>
	private void CheckVersionCached()
	{
		updateInfo.updateCount = 0;

		var keys = new string[versions.Keys.Count];
		versions.Keys.CopyTo(keys, 0);

		for(var i = 0; i < keys.Length; i++)
		{
			var key = keys[i];
			var bundleInfo = versions[key];

			if (IsSupportedLangResource(bundleInfo.path) && !bundleInfo.IsVersionCached())
			{

				versions[bundleInfo.path].isUpdate = true;
				updateInfo.updateCount++;
			}
		}
	}

	public bool IsCached(string _path)
	{
		// Paths missing from versions count as not cached.
		return ( null == versions ) ? false : ( versions.ContainsKey( _path ) ? versions[_path].IsVersionCached() : false );
	}

	/// <summary>
	/// Prefix tests: with localizeDir "Loc" and localizeLang "ja", "Loc/ja/a" and "Common/a" pass
	/// while "Loc/en/a" fails; with either option null everything passes.
	/// </summary>
	private bool IsSupportedLangResource(string _path)
	{
		if(options.localizeDir == null || options.localizeLang == null) return true;

		if(0 != _path.IndexOf(options.localizeDir)) return true;
		if(0 == _path.IndexOf(options.localizeDir + "/" + options.localizeLang)) return true;
		return false;
	}

	/// <summary>
	/// Acts only after a check or update reached UPDATED with the hash still pending; the saved
	/// hash makes the next CheckUpdate with the same versionHash end in UPDATED, and clearing
	/// afterwards makes a second call do nothing.
	/// </summary>
	public void Commit()
	{
		if(updateInfo.state != UpdateState.UPDATED) return;
		if(currentVersionHash == null || currentFileList == null) return;

		// Make Directory
		if(!Directory.Exists(options.versionFileSaveDir))
		{
			Directory.CreateDirectory(options.versionFileSaveDir);
		}

		SaveLocalFile(options.GetSavedVersionPath(), currentVersionHash);
		ClearUpdateFiles();
	}

	#region Loading Asset
	public enum LoadingState
	{
		NO_ENTRY,
		IN_QUEUE,
		LOADING,
		LOADED,
		ERROR,
		UNKNOWN,
	}

	/// <summary>
	/// Calls to this method are compiled only in editor builds.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void NoizyLoadCountWatch()
	{
		if(180 <= operations.Count)
		{
			var loadingOperations = new List<string>();
			foreach(var key in operations.Keys)
			{
				if( (this.GetLoadingState(key) != LoadingState.LOADED) && (this.GetLoadingState(key) != LoadingState.LOADING) ) continue;
				loadingOperations.Add(key);
			}
		}
		if(0 == Time.frameCount % 300)
		{
			var loadedOpe = new List<string> ();
			foreach (var key in operations.Keys)
			{
				if( this.GetLoadingState(key) != LoadingState.LOADED ) continue;
				loadedOpe.Add (key);
			}
		}
	}
	
	/// <summary>
	/// Only the oldest started load is reported; operations that are not AssetBundleOperation or
	/// have no WWW leave isDownLoading false.
	/// </summary>
	private void CheckDataDownloadProgress()
	{
		WwwProgress.isDownLoading = false;
		
		if( (null == loadingBundles) || (0 == loadingBundles.Count) ) return;

		var loadingKey = loadingBundles[0];
		if(string.IsNullOrEmpty(loadingKey)) return;
		
		var operation = operations[loadingKey] as AssetBundleOperation;
		// Not Support AssetBundleManifest Operation
		if( ( null == operation ) || ( null == operation.WWW ) ) return;
		
		WwwProgress.isDownLoading = true;
		WwwProgress.progress = operation.WWW.progress;
	}

	/// <summary>
	/// Finished loads are retired before new ones start, so connection slots freed this frame are
	/// reused at once; bulk loaders are checked last.
	/// </summary>
	void Update()
	{
		CheckDataDownloadProgress();

		// Runs only while something is queued, loading or bulk-waiting; a frame whose delta
		// exceeds a non-zero timeSuspend is skipped, e.g. 0.05 skips a 0.06 s frame.
		if(!IsIdle() || IsSuspend()) return;

		if(0 < loadingBundles.Count)
		{
			foreach(var bundle in loadingBundles.ToArray())
			{
				CheckLoadingAsset(bundle);
			}
		}

		while(IsAddLoading())
		{
			var assetPath = loadQueue.Dequeue();
			var index = loadCancels.IndexOf(assetPath);
			if(index != -1)
			{
				loadCancels.RemoveAt(index);
				continue;
			}

			LoadStart(assetPath);
		}

		if(0 < bulkLoadings.Count)
		{
			var removeTarget = new List<BulkLoader>();
			for(var i = 0; i < bulkLoadings.Count; i++)
			{
				var loader = bulkLoadings[i];

				// A loader waiting on a NO_ENTRY path is dropped without its callback.
				if(!loader.IsLoaded())
				{
					if(loader.existNoEntry)
					{
						removeTarget.Add(loader);
					}
					continue;
				}

				loader.CallBack();
				removeTarget.Add(loader);
			}
			foreach(var target in removeTarget)
			{
				bulkLoadings.Remove(target);
			}
			if(0 == bulkLoadings.Count) bulkLoadings.Clear();
		}
	}

	/// <summary>
	/// cachedCount grows only for bundles marked by CheckVersionCached and only on LOADED, so
	/// errors never advance progress.
	/// </summary>
	private void CheckLoadingAsset(string assetPath)
	{
		var state = GetLoadingState(assetPath);
		if( (state == LoadingState.LOADED) || (state == LoadingState.ERROR) )
		{
			loadingBundles.Remove(assetPath);

			if (state == LoadingState.ERROR)
			{
				OnError(assetPath);
				return;
			}

			if(versions[assetPath].isUpdate)
			{
				updateInfo.cachedCount++;
				versions[assetPath].isUpdate = false;
			}
		}
	}

	private bool IsIdle()
	{
		return Caching.ready && ( (0 != GetLoadingCount()) || ( 0 != bulkLoadings.Count ) );
	}

	private bool IsSuspend()
	{
		return ( 0 != options.timeSuspend ) && options.timeSuspend < Time.deltaTime;
	}
	
	private bool IsAddLoading()
	{
		return ((0 < loadQueue.Count) && (loadingBundles.Count < options.maxConnectionCount));
	}

	public int GetLoadingCount()
	{
		return loadQueue.Count + loadingBundles.Count;
	}

	/// <summary>
	/// A path with an operation is LOADING until every cached dependency is LOADED and ERROR if any
	/// dependency is, checked recursively; only then does its own operation state count.
	/// </summary>
	public LoadingState GetLoadingState(string _assetPath)
	{
		if(loadQueue.Contains(_assetPath)) return LoadingState.IN_QUEUE;

		AssetBundleOperationBase operation;
		if(operations.TryGetValue(_assetPath, out operation))
		{
			if(!dependecies.ContainsKey(_assetPath)) return operation.GetLoadingState();

			foreach(var key in dependecies[_assetPath])
			{
				var loadingState = GetLoadingState(key);
				if(loadingState == LoadingState.ERROR)
				{
					return LoadingState.ERROR;
				}
				else if(loadingState != LoadingState.LOADED)
				{
					return LoadingState.LOADING;
				}
			}

			return operation.GetLoadingState();
		}

		return versions.ContainsKey(_assetPath) ? LoadingState.NO_ENTRY : LoadingState.UNKNOWN;
	}
	/// <summary>
	/// Unknown paths are ignored; a repeat Load increments refCount, so each Load needs a matching
	/// Unload, and the path is queued only from NO_ENTRY or ERROR, reusing the existing operation
	/// on retry.
	/// </summary>
	public void Load(string _assetPath, AssetType _assetType, bool _loadDependecies = true)
	{
		var state = GetLoadingState(_assetPath);
		if(state == LoadingState.UNKNOWN)
		{
			return;
		}

		if(_loadDependecies) LoadDependecies(_assetPath, AssetType.DEPENDECIES);

		AssetBundleOperationBase operation;
		if(operations.TryGetValue(_assetPath, out operation))
		{
			operation.refCount++;
			operation.ChangeAssetType(_assetType);
		}
		else
		{
			operation = new AssetBundleOperation(versions[_assetPath], _assetType);
			operations.Add(_assetPath, operation);
		}

		if( (state == LoadingState.NO_ENTRY) || (state == LoadingState.ERROR) )
		{
			loadQueue.Enqueue(_assetPath);
		}
	}

	/// <summary>
	/// The first call asks the manifest for direct dependencies and caches the path list; every
	/// call loads each dependency with its own dependencies, adding references down the whole tree.
	/// A dependency absent from the file list makes the lookup throw.
	/// </summary>
	void LoadDependecies(string _assetPath, AssetType _assetType )
	{
		if(dependecies.ContainsKey(_assetPath))
		{
			foreach(var key in dependecies[_assetPath])
			{
				Load(key, _assetType, true);
			}
		}
		else
		{
			var dps = manifest.GetDirectDependencies(versions[_assetPath].assetBundleName);
			var dependeciesAssetPaths = new List<string>();
			for (var i = 0; i < dps.Length; i++)
			{
				var path = assetNameToPath[(dps[i])];
				Load(path, _assetType, true);
				dependeciesAssetPaths.Add(path);
			}
			dependecies.Add(_assetPath, dependeciesAssetPaths);
		}
	}

	/// <summary>
	/// Selects every known bundle as COMMON except those whose path starts with _expressions; an
	/// empty expression selects all bundles.
	/// </summary>
	public void BulkLoad(string _expressions = "", bool _loadDependecies = true, bool _isUnload = false, Action<string[]> _callback = null)
	{
		var loadingAssetPathes = new Dictionary<string, AssetType>();
		foreach (var bundleInfo in versions.Values)
		{
			if((string)string.Empty != _expressions && 0 == bundleInfo.path.IndexOf(_expressions)) continue;
			loadingAssetPathes.Add(bundleInfo.path, AssetType.COMMON);
		}
		BulkLoad(loadingAssetPathes, _loadDependecies, _isUnload, _callback);
	}

	/// <summary>
	/// The loader is registered before the loads start; its callback runs once all its paths are
	/// LOADED, ERROR or UNKNOWN.
	/// </summary>
	public void BulkLoad(Dictionary<string, AssetType> _assetPaths, bool _loadDependecies = true, bool _isUnload = false, Action<string[]> _callback = null)
	{
		var loader = new BulkLoader(new List<string>(_assetPaths.Keys), _isUnload, _callback);
		bulkLoadings.Add(loader);

		foreach (var pair in _assetPaths)
		{
			Load(pair.Key, pair.Value, _loadDependecies);
		}
	}

	void LoadStart(string _assetPath)
	{
		var operation = operations[_assetPath];
		operation.Start();
		loadingBundles.Add(_assetPath);
	}
	
	public UnityEngine.Object Fetch(string _assetPath)
	{
		return Fetch<UnityEngine.Object>(_assetPath);
	}

	/// <summary>
	/// Returns null until the path and all its dependencies are LOADED.
	/// </summary>
	public T Fetch<T>(string _assetPath) where T : UnityEngine.Object
	{
		if (GetLoadingState(_assetPath) != LoadingState.LOADED) return null;

		var operation = operations[_assetPath];

		var asset = operation.GetAsset<T>();

		return asset;
	}

	public UnityEngine.Object[] FetchWithSubAssets<T>(string _assetPath, string _assetName) where T : UnityEngine.Object
	{
		if (GetLoadingState(_assetPath) != LoadingState.LOADED) return null;
		return operations[_assetPath].GetAssetWithSubAssets<T>(_assetName);
	}

	/// <summary>
	/// Every call decrements refCount even when forced; force only releases regardless of the
	/// count. Dependencies receive the same force flag but not unloadAllLoadedObjects, and
	/// releasing a queued path records a cancel so Update never starts it.
	/// </summary>
	public void Unload(string _assetPath, bool _force = false, bool _unloadAllLoadedObjects = false )
	{
		switch(GetLoadingState(_assetPath))
		{
			case LoadingState.UNKNOWN:
			case LoadingState.NO_ENTRY:
			return;

			case LoadingState.IN_QUEUE:
			break;
		}

		AssetBundleOperationBase operation;
		if(!operations.TryGetValue(_assetPath, out operation)) return;

		var isRelease = _force;
		if(--operation.refCount == 0) isRelease = true;

		if(dependecies.ContainsKey(_assetPath))
		{
			foreach(var key in dependecies[_assetPath])
			{
				Unload(key, _force);
			}
		}

		if(isRelease)
		{
			if(loadQueue.Contains(_assetPath)) loadCancels.Add(_assetPath);
			if(loadingBundles.Contains(_assetPath)) loadingBundles.Remove(_assetPath);
			dependecies.Remove(_assetPath);
			operation.Close(_unloadAllLoadedObjects);
			operations.Remove(_assetPath);
		}
	}
	
	/// <summary>
	/// Keys are copied because Unload removes entries; a dependency already released through its
	/// parent is then seen as NO_ENTRY or UNKNOWN and skipped.
	/// </summary>
	public void UnloadAll(bool _force = true, bool _unloadAllLoadedObjects = false)
	{
		var keys = new string[operations.Count];
		operations.Keys.CopyTo(keys, 0);

		for(var i = 0; i < keys.Length; i++)
		{
			var key = keys[i];
			Unload(key, _force, _unloadAllLoadedObjects);
		}
	}
	#endregion

	public bool IsExist(string _assetPath)
	{
		return versions.ContainsKey(_assetPath);
	}

	/// <summary>
	/// Clears the cache.
	/// </summary>
	public void ClearCache()
	{
		ChangeState(UpdateState.UNCHECKED);

		Caching.CleanCache();
		if(!Directory.Exists(options.versionFileSaveDir)) return;
		foreach(var file in Directory.GetFiles(options.versionFileSaveDir))
		{
			SaveLocalFile(file, string.Empty);
		}
	}

	void OnError(string _assetPath)
	{
		if (null == onErrorEvent)
		{
			return;
		}

		AssetBundleOperationBase operation;
		if(operations.TryGetValue(_assetPath, out operation))
		{
			onErrorEvent(_assetPath, operation.errorCode, operation.errorMessage);
		}
		else
		{
			onErrorEvent(_assetPath, WWWextention.WWWErrorCode.UNDEFINED, string.Empty);
		}
	}

	[Conditional("UNITY_EDITOR")]
	public void PrintReferenceList()
	{
		var content = "<color=lime>[AssetBundle]</color> PrintReferenceList \n";
		foreach(var bundleInfo in versions.Values)
		{
			if(!operations.ContainsKey(bundleInfo.path)) continue;
			var ope = operations[bundleInfo.path];
			content += string.Format("Path : {0} - Ref : {1} - State : {2}\n", bundleInfo.path, ope.refCount, ope.GetLoadingState());
		}
	}

#region Utils
	private static string LoadLocalFile(string _path)
	{
		var str = string.Empty;
		if(File.Exists(_path))
		{
			var sr = new StreamReader(_path);
			str = sr.ReadToEnd();
			sr.Close();
		}
		return str;
	}

	/// <summary>
	/// Overwrites the file as UTF-8 without a byte order mark, so the hash reads back exactly as
	/// written.
	/// </summary>
	private static void SaveLocalFile(string _path, string _content)
	{
		var sw = new StreamWriter(_path, false, new UTF8Encoding (false));
		sw.Write(_content);
		sw.Close();
	}
#endregion
#region inner class

	/// <summary>
	/// Paths and URLs are built by plain concatenation, so versionFileSaveDir and downloadURL must
	/// end with a separator.
	/// </summary>
	public class Options
	{
		public string downloadURL = string.Empty;
		
		public string versionFileSaveDir = Application.temporaryCachePath + "/VersionFiles/";
		public string versionFileName = "Versions.hash";	// non-null

		public string versionHash;
		public string fileListName = "filelist.unity3d";
		public int maxConnectionCount = 4;
		/// <summary>
		/// Zero disables frame suspension.
		/// </summary>
		public float timeSuspend;
		public string manifestAssetBundleName = "Manifest.unity3d";

		public string localizeDir;
		public string localizeLang;

		public float wwwTimeout = 60f;
		public int wwwTimeoutRetry = 3;

		public string GetSavedVersionPath()
		{
			return versionFileSaveDir + versionFileName;
		}

		public string GetRemoteFileListPath()
		{
			return downloadURL + fileListName;
		}
		public string GetFileListAssetName()
		{
			return "assets/bundles/filelist.txt";
		}
		public string GetManifestFilePath()
		{
			return downloadURL + manifestAssetBundleName;
		}
		public string GetManifestAssetName()
		{
			return "AssetBundleManifest";
		}
	}

	public enum UpdateState
	{
		UNCHECKED,
		UPDATE,
		UPDATE_CHECKING,
		UPDATING,
		UPDATED,
		ERROR,
	}

	/// <summary>
	/// pathes keeps the full set for the callback and unload, while loadingPathes shrinks as
	/// IsLoaded finds paths finished.
	/// </summary>
	private class BulkLoader
	{
		public string[] pathes;
		private bool isUnload;
		private Action<string[]> callback;
		private List<string> loadingPathes;

		public BulkLoader(List<string> _loadingPathes, bool _isUnload = false, Action<string[]> _callback = null)
		{ 
			pathes = _loadingPathes.ToArray();
			isUnload = _isUnload;
			if( (null != _callback) ) callback = _callback;
			loadingPathes = _loadingPathes;
			existNoEntry = false;
		}

		public bool existNoEntry {get; private set;}

		/// <summary>
		/// Walks backwards so RemoveAt keeps unvisited indexes valid, and stops at the first path
		/// still queued or loading; an empty set counts as loaded at once.
		/// </summary>
		public bool IsLoaded()
		{
			for( var j = loadingPathes.Count-1; 0 <= j; j-- )
			{
				switch(AssetBundleManager.Instance.GetLoadingState(loadingPathes[j]))
				{
					case LoadingState.LOADED:
					case LoadingState.ERROR:
					case LoadingState.UNKNOWN:
					loadingPathes.RemoveAt(j);
					continue;

					case LoadingState.NO_ENTRY:
					existNoEntry = true;
					return false;

					default:
					return false;
				}
			}
			return true;
		}

		public void CallBack()
		{
			if(null != callback) callback(pathes);
			// Releases one reference per path after the callback.
			if(isUnload)
			{
				foreach(var p in pathes)
				{
					AssetBundleManager.Instance.Unload(p);
				}
			}
		}
	}
#endregion
#region update
	public class UpdateInfomation
	{
		public UpdateState state;
		public int updateCount;
		public int cachedCount;

		/// <summary>
		/// cachedCount over updateCount, e.g. 3 of 12 gives 0.25; 0 before any marked bundle
		/// finishes.
		/// </summary>
		public float progress
		{
			get
			{
				if( 0 == cachedCount ) return 0.0f;
				return (float)cachedCount / (float)updateCount;
			}
		}

		public UpdateInfomation()
		{
			
		}
	}

	/// <summary>
	/// Only the path and bundle name columns of a row are read; the hash comes from the current
	/// manifest.
	/// </summary>
	public class BundleInfo
	{
		public const string FILE_LIST_FORMAT = "{path},{asset_name}";

		private const int PATH = 0;
		private const int ASSET_BUNDLE_NAME = 1;
		private const int HASH = 2;

		public readonly string path;
		public readonly string assetBundleName;
		public readonly Hash128 hash;

		public string param;
		public string name = string.Empty;
		public bool isUpdate;

		private string downloadUrl = string.Empty;

		public BundleInfo(string _row)
		{
			var cols = _row.Split(',');
			path = cols[PATH];
			assetBundleName = cols[ASSET_BUNDLE_NAME];
			hash = AssetBundleManager.Instance.manifest.GetAssetBundleHash(cols[ASSET_BUNDLE_NAME]);
		
			// name is the text after the last slash, e.g. "ui/icons/a" gives "a"; a path without a
			// slash gives the whole path.
			var nameIndex = path.LastIndexOf('/') + 1;
			if( -1 != nameIndex ) name =path.Substring(nameIndex, path.Length - nameIndex);
		}
		
		/// <summary>
		/// Built once and cached, so setting param after the first call changes nothing; without
		/// param the query carries the manifest hash, changing the URL with each bundle version.
		/// </summary>
		public string DownloadURL()
		{
			if(string.IsNullOrEmpty(downloadUrl))
			{
				var url = string.Empty;
				if (null == param)
				{
					url = string.Format("{0}{1}?ver={2}", AssetBundleManager.Instance.options.downloadURL, assetBundleName, hash);
				}
				else
				{
					url = string.Format("{0}{1}?{2}", AssetBundleManager.Instance.options.downloadURL, assetBundleName, param);
				}
				downloadUrl = url;
			}
			
			return downloadUrl;
		}

		public bool IsVersionCached()
		{
			return Caching.IsVersionCached(DownloadURL(), hash);
		}
	}
#endregion
	public class WWWProgress
	{
		public bool isDownLoading;
		public float progress;
	}
}
}
