/*
 * Pools effect GameObjects per prefab key. Each key maps to an EffectContainer, which keeps its
 * instances beside a matching list of released flags. Get reuses a released instance or creates
 * one, and Release deactivates and flags it. Prefabs arrive through Resources.Load, direct prefab
 * objects keyed by name, or asset bundles from ResourceManager. Resources paths can be loaded at
 * once or one per Run step. totalCount tracks instances handed out, except damage_text. Reaching
 * TOTAL_EFFECT_MAX forces out the soonest-ending instance of the exclusion-list containers, and
 * those containers also cap themselves at CONTAINER_EFFECT_MAX.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Saga {
	public class EffectManager : Singleton<EffectManager>, IScheduler
	{
		// エフェクトを指定個数で維持する
		private const int CONTAINER_EFFECT_MAX = 5;
		// エフェクトの総個数を維持する
		private const int TOTAL_EFFECT_MAX = 20;
		// エフェクトの総個数
		private int totalCount = 0;

		// 除外エフェクトを正規表現ではないので開発時以外はチェックを行わないようにする
		public static List<string> exclusionEffect = new List<string>(){
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0000",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0001",
			"Additional/Effects/Battle/Common/Prefab/EF_Battle_0002",
		};

		/// <summary>
		/// Keys are load paths, or the prefab name for prefabs added as objects.
		/// </summary>
		private Dictionary<string, EffectContainer> effectContainers = new Dictionary<string, EffectContainer>();
		/// <summary>
		/// Paths waiting to be loaded; Run moves them into loadPathesQue, which LateLoad drains one
		/// per step.
		/// </summary>
		private List<string> lateLoadPathes = new List<string>();
		private Queue<string> loadPathesQue = new Queue<string>();

		private delegate bool GetValidate(GameObject eft);
		private delegate GameObject GetCallback(GameObject eft);

		/// <summary>
		/// Loads every pending path in one go and clears the list, so Run has none of them left to
		/// queue.
		/// </summary>
		public void Initialize() {
			PreLoad();
			foreach(string path in this.lateLoadPathes) {
				this.LoadPrefabByPath(path);
			}
			this.lateLoadPathes.Clear();
		}

		/// <summary>
		/// Destroys all pooled instances and drops the containers. After that, Release on any
		/// surviving effect fails its container lookup and returns false.
		/// </summary>
		public void Dispose() {
			foreach(KeyValuePair<string, EffectContainer> container in this.effectContainers) {
				container.Value.Dispose();
			}
			this.effectContainers.Clear();
		}

		/// <summary>
		/// Each call queues the pending paths and advances LateLoad one step, loading at most one
		/// prefab. When LateLoad finishes, enumerator is cleared so the next AddEffect starts a new
		/// one.
		/// </summary>
		public void Run()
		{
			if (enumerator == null)
			{
				return;
			}

			foreach (string val in lateLoadPathes)
			{
				loadPathesQue.Enqueue(val);
			}
			lateLoadPathes.Clear();
			bool isContinue = enumerator.MoveNext();
			if (isContinue)
			{ return; }

			enumerator = null;
		}

		// プレハブのパスを後読みで追加
		public void AddEffect(string _path) {
			this.lateLoadPathes.Add(_path);
			if(this.enumerator == null) {
				this.enumerator = LateLoad();
			}
		}

		public void AddEffect(string[] _pathes) {
			foreach(string path in _pathes) {
				this.AddEffect (path);
			}
			if(this.enumerator == null) {
				this.enumerator = LateLoad();
			}
		}
		
		/// <summary>
		/// Loads at once, keyed by the prefab's name.
		/// </summary>
		public void AddEffect(UnityEngine.Object _prefab) {
			this.LoadPrefab (_prefab);
		}

		public void AddEffect(List<string> _pathes) {
			foreach(string path in _pathes) {
				this.AddEffect (path);
			}
		}

		public bool IsLoaded(string _path) {
			if(_path == null) {
				return false;
			}
			return effectContainers.ContainsKey (_path);
		}

		/// <summary>
		/// オブジェクトを取得するときプールされたオブジェクトを利用するので、再度取得しないように
		/// プールされたオブジェクトはnested化されているため破棄不要
		/// </summary>
		/// <param name="_path"></param>
		/// <returns></returns>
		public GameObject Get(string _path) {
			return GetEffect(_path, delegate(GameObject eft) {
				// nested化
				return true;
			}, delegate(GameObject eft) {
				return eft;
			});
		}

		public GameObject Get(UnityEngine.Object _prefab) {
			return this.Get(this.PrefabToPath(_prefab));
		}

		/// <summary>
		/// Parenting and the local position are applied after the container has reset the position
		/// to zero.
		/// </summary>
		public GameObject GetNested(string _path, Transform _parent, Vector3 _localPosition) {
			return GetEffect(_path, delegate(GameObject eft) {
				// nested化
				return true;
			}, delegate(GameObject eft) {
				eft.transform.SetParent(_parent);
				eft.transform.localPosition = _localPosition;
				return eft;
			});
		}

		public GameObject GetNested(UnityEngine.Object _prefab, Transform _parent, Vector3 _localPosition) {
			return GetNested(this.PrefabToPath(_prefab), _parent, _localPosition);
		}


		/// <summary>
		/// The validate delegate's result is not used. Example: the 20th counted Get makes
		/// totalCount 20, so ExclusionOldEffect runs before the instance is returned. A successful
		/// forced release brings totalCount back to 19.
		/// </summary>
		private GameObject GetEffect(string _path, GetValidate _validateFunc, GetCallback _cb) {
			if(!IsLoaded(_path)) {
				// 見つからなくても良い場合もあるのでWarningも吐かず通過する
				return null;
			}

			GameObject result = effectContainers[_path].Get();
			if (result != null)
			{
				_validateFunc(result);
				// damage_textで破棄するのはまずいのでとりあえずハードコード
				if (_path.CompareTo("Additional/Effects/Battle/Common/Prefab/damage_text") != 0)
				{
					totalCount++;
					if (totalCount >= TOTAL_EFFECT_MAX)
					{
						ExclusionOldEffect();
					}
				}
				return _cb(result);
			}
			return null;
		}

		/// <summary>
		/// Gathers containers whose path contains any exclusion entry, takes the soonest-ending
		/// active instance of each and releases the one with the least time left. Example:
		/// remaining 0.4 and 1.2 seconds, so the 0.4 one goes. If none is active, nothing is
		/// released and totalCount stays at the limit, so every later counted Get tries again.
		/// </summary>
		private void ExclusionOldEffect()
		{
			var containers = new List<EffectContainer>(this.effectContainers.Values);
			var conatainerOfexclusion = new List<EffectContainer>();
			var effectCores = new List<EffectCore>();

			for (int i = 0; i < exclusionEffect.Count; ++i)
			{
				conatainerOfexclusion.AddRange(containers.FindAll((EffectContainer x) => {
					return x.prefabPath.Contains(exclusionEffect[i]);
				}));
			}

			foreach (EffectContainer container in conatainerOfexclusion)
			{
				GameObject nextReleaseInstance = container.GetNextReleaseInstance();
				if (nextReleaseInstance != null)
				{
					effectCores.Add(nextReleaseInstance.GetComponent<EffectCore>());
				}
			}

			if (effectCores.Count > 0)
			{
				effectCores.Sort(delegate(EffectCore a, EffectCore b) {
					if (a.ReleaseTime > b.ReleaseTime) { return 1; }
					if (a.ReleaseTime < b.ReleaseTime) { return -1; }
					return 0;
				});
				this.Release(effectCores[0].gameObject);
			}
		}

		public void LoadAssetBundle(string _path) {
			if(effectContainers.ContainsKey(_path)) {
				return;
			}

			// The key is checked again inside the callback, because another load may have created
			// the container before this bundle arrived.
			Singleton<ResourceManager>.Instance.GetAssetBundle(
				_path,
				AssetType.COMMON,
				true,
				delegate(UnityEngine.Object _asset) {
					if(effectContainers.ContainsKey(_path)) {
						return;
					}

					effectContainers[_path] = new EffectContainer(_asset, _path);
				}
			);
		}

		/// <summary>
		/// 複数のアセットバンドルをロードする。ロード完了コールバックは読み込み時間削減のため、あえて持たない。
		/// </summary>
		/// <param name="_paths"></param>
		public void LoadAssetBundles(string[] _paths) {
			// Duplicate paths and paths already loaded are dropped, so a request with nothing new
			// sends no load at all.
			Dictionary<string, AssetType> loadList = new Dictionary<string, AssetType>();
			foreach(string path in _paths) {
				if(!effectContainers.ContainsKey (path) && !loadList.ContainsKey(path)) {
					loadList.Add (path, AssetType.COMMON);
				}
			}

			if(0 < loadList.Count) {
				Singleton<ResourceManager>.Instance.GetAssetBundle (
					loadList,
					true,
					delegate(string[] _loadedPaths) {
						foreach(string path in _loadedPaths) {
							if(!effectContainers.ContainsKey(path)) {
								GameObject eft = (GameObject)Singleton<ResourceManager>.Instance.Fetch(path);
								effectContainers[path] = new EffectContainer(eft, path);
							}
						}
					}
				);
			}
			return;
		}

		/// <summary>
		/// 複数のアセットバンドルをプリロードする。ロードは並列で，すべて終了してから次の処理に遷移する
		/// </summary>
		/// <param name="_paths">Paths.</param>
		public IEnumerator PreloadAssetBundles(string[] _paths)
		{
			// With nothing new to load, the coroutine ends at once. Otherwise it yields one frame
			// at a time until the bundle callback has built the containers.
			Dictionary<string, AssetType> loadList = new Dictionary<string, AssetType>();
			foreach(string path in _paths)
			{
				if(!effectContainers.ContainsKey (path) && !loadList.ContainsKey(path))
				{
					loadList.Add (path, AssetType.COMMON);
				}
			}

			if(0 < loadList.Count) 
			{
				bool loadFinished = false;
				Singleton<ResourceManager>.Instance.GetAssetBundle (
					loadList,
					true,
					delegate(string[] _loadedPaths) {
						foreach(string path in _loadedPaths) {
							if(!effectContainers.ContainsKey(path)) {
								GameObject eft = (GameObject)Singleton<ResourceManager>.Instance.Fetch(path);
								effectContainers[path] = new EffectContainer(eft, path);
							}
						}

						// ロード終了フラグを立てる
						loadFinished = true;
					}
				);

				// ロード終了フラグが立つまで間，コルーチンを待機する
				while (!loadFinished)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Destroy処理はせずにReleaseProxyのActiveをOffに変更する
		/// 元のパーティクルが非表示になって、EffectContainerに戻る
		/// 位置を戻す処理は、Get時に行われる
		/// </summary>
		/// <param name="_instance">リリース対象のインスタンス.</param>
		public bool Release(GameObject _instance) {
			// Returns false for an object without an EffectCore or PrefabPath, or whose container
			// is gone or which is already released. Only a successful release lowers totalCount,
			// which keeps it matched with GetEffect.
			EffectCore core = _instance.GetComponent<EffectCore>();
			if(core == null || core.PrefabPath == null) {
				return false;
			}
			// An effect still playing when the battle disposed its containers has none to go back to.
			EffectContainer container;
			if(!effectContainers.TryGetValue(core.PrefabPath, out container) || !container.Release(_instance)) {
				return false;
			}

			// damage_textで破棄するのはまずいのでとりあえずハードコード
			if (core.PrefabPath.CompareTo("Additional/Effects/Battle/Common/Prefab/damage_text") != 0)
			{
				totalCount--;
			}
			return true;
		}

		/// <summary>
		/// Forwards to the containers, which pause only instances currently in use.
		/// </summary>
		public void OnPause() {
			foreach(KeyValuePair<string, EffectContainer> container in this.effectContainers) {
				container.Value.OnPause();
			}
		}

		public void OnResume() {
			foreach(KeyValuePair<string, EffectContainer> container in this.effectContainers) {
				container.Value.OnResume();
			}
		}

		private void PreLoad() {
		}

		/// <summary>
		/// Non-null while LateLoad has queued paths left to drain.
		/// </summary>
		public System.Collections.IEnumerator enumerator;
		private IEnumerator LateLoad() {
			while(0 < this.loadPathesQue.Count) {
				this.LoadPrefabByPath (this.loadPathesQue.Dequeue());
				yield return null;
			}
		}

		private bool LoadPrefabByPath(string _path) {
			if(this.IsLoaded (_path)) {
				return true;
			}

			UnityEngine.Object prefab = Resources.Load(_path);
			// When nothing loads, no container is made, so IsLoaded stays false and Get on that
			// path returns null.
			if(prefab == null) {
				return false;
			}

			this.effectContainers[_path] = new EffectContainer(prefab, _path);
			return true;
		}

		private bool LoadPrefab(UnityEngine.Object _prefab) {
			if(_prefab == null) {
				return false;
			}

			string path = this.PrefabToPath(_prefab);
			if(this.IsLoaded (path)) {
				return true;
			}

			this.effectContainers[path] = new EffectContainer(_prefab, path);
			return true;
		}

		private string PrefabToPath(UnityEngine.Object _prefab) {
			// Keys by name, so two prefab objects with the same name share one container.
			return _prefab.name;
		}

		/// <summary>
		/// instances and isReleased are kept in step: a true flag at index i means instance i is
		/// idle and can be reused. isExclusion is set when the path contains any exclusion entry as
		/// a plain substring.
		/// </summary>
		private class EffectContainer {
			public UnityEngine.Object prefab;
			public string prefabPath;
			public bool isExclusion;

			private List<GameObject> instances = new List<GameObject>();
			private List<bool> isReleased = new List<bool>();

			public EffectContainer(UnityEngine.Object _prefab, string _path) {
				this.prefab = _prefab;
				this.prefabPath = _path;

				for(int i = 0; i < EffectManager.exclusionEffect.Count; i ++) {
					if(this.prefabPath.Contains(EffectManager.exclusionEffect[i])) {
						this.isExclusion = true;
						break;
					}
				}
			}

			/// <summary>
			/// 実体を二つのリストから破棄する。コンテナ破棄するときに使用する想定。
			/// </summary>
			public void Dispose() {
				// The lists keep the destroyed entries. Get later sees them as null, flags them in
				// use and skips them, so those slots are never used again.
				for(int i = this.instances.Count - 1; 0 <= i; i --) {
					GameObject instance = this.instances[i];
					this.isReleased[this.instances.IndexOf(instance)] = true;
					UnityEngine.Object.Destroy(instance);
				}
			}

			/// <summary>
			/// Counts the false flags, which includes destroyed slots that Get has skipped.
			/// </summary>
			public int activeCount {
				get {
					List<bool> list = this.isReleased.FindAll(delegate(bool a) {
						return !a;
					});
					return list.Count;
				}
			}

			/// <summary>
			/// Loops until it has a live instance. A released slot whose object was destroyed is
			/// flagged in use and skipped. When an exclusion container holds CONTAINER_EFFECT_MAX
			/// instances, the soonest-ending one is released and the loop takes that freed slot.
			/// Example: with 5 active instances, the one with 0.3 seconds left is reused. If none
			/// is active, a new instance is created beyond the cap.
			/// </summary>
			public GameObject Get()
			{
				GameObject instance = null;
				EffectCore core = null;

				while (instance == null)
				{
					// 未使用のインスタンスがあればそちらを採用
					if (this.isReleased.Contains(true))
					{
						int index = this.isReleased.FindIndex(delegate(bool a) {
							bool searchValue = true;
							return a == searchValue;
						});
						this.isReleased[index] = false;
						instance = this.instances[index];
						if (instance == null)
						{
							continue;
						}
						core = instance.GetComponent<EffectCore>();
					}
					else
					{
						if (this.isExclusion && this.instances.Count >= CONTAINER_EFFECT_MAX)
						{
							var nextReleaseInstance = this.GetNextReleaseInstance();
							if (nextReleaseInstance != null)
							{
								// 実行中の削除になるためないインスタンスが生成される可能性もある
								Singleton<EffectManager>.Instance.Release(nextReleaseInstance);
								continue;
							}
						}

						instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
						this.isReleased.Add(false);
						this.instances.Add(instance);
						core = instance.GetComponent<EffectCore>();
						core.PrefabPath = this.prefabPath;
					}
				}

				// The position is reset before activation, and init runs after it, so each reuse
				// starts at the origin with a fresh timer.
				instance.transform.position = Vector3.zero;
				instance.transform.localPosition = Vector3.zero;
				instance.SetActive(true);
				core.init();

				return instance;
			}

			/// <summary>
			/// Skips idle slots and destroyed objects.
			/// </summary>
			public void OnPause() {
				for(int i = 0; i < this.instances.Count; i ++) {
					if(this.isReleased[i] == true) {
						continue;
					}

					GameObject obj = this.instances[i];
					if(obj != null) {
						EffectCore effect = obj.GetComponent<EffectCore>();
						effect.OnPause();
					}
				}
			}

			public void OnResume() {
				for(int i = 0; i < this.instances.Count; i ++) {
					if(this.isReleased[i] == true) {
						continue;
					}

					GameObject obj = this.instances[i];
					if(obj != null) {
						EffectCore effect = obj.GetComponent<EffectCore>();
						effect.OnResume();
					}
				}
			}

			/// <summary>
			/// 除外対象の削除順を決めるポジションを取得する。
			/// 最も早く削除される予定のポジションをGameObjectで返す
			/// </summary>
			/// <returns></returns>
			public GameObject GetNextReleaseInstance()
			{
				GameObject result = null;
				// The starting bound of 99 means an instance with 99 or more seconds left is never
				// chosen. When no active instance qualifies, the result is null. On a tie the
				// first one found wins.
				float dispalyLimitTime = 99f;
				for (int i = 0; i < this.instances.Count; i++)
				{
					GameObject obj = this.instances[i];
					if (this.isReleased[i] == true)
					{
						continue;
					}

					if (obj != null)
					{
						EffectCore effect = obj.GetComponent<EffectCore>();
						if (dispalyLimitTime > effect.ReleaseTime)
						{
							dispalyLimitTime = effect.ReleaseTime;
							result = obj;
						}
					}
				}
				return result;
			}

			/// <summary>
			/// 非表示化
			/// OnDisableでReleaseされている可能性も考慮し、ifチェックを行う
			/// </summary>
			/// <param name="_instance">_instance.</param>
			public bool Release(GameObject _instance) {
				// Returns false for an instance that is already released, so a second release from
				// EffectCore.OnDisable does nothing.
				if(this.isReleased[this.instances.IndexOf(_instance)]) {
					return false;
				}
				if (!this.instances.Contains(_instance))
				{
					return false;
				}

				// Flagged before deactivation: SetActive(false) runs EffectCore.OnDisable, which
				// calls EffectManager.Release again. That call now finds the slot released and
				// returns false, so totalCount is lowered only once.
				this.isReleased[this.instances.IndexOf(_instance)] = true;
				_instance.SetActive(false);
				return true;
			}
		}
	}
}
