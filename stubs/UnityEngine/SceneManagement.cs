// Stand-in for Unity's SceneManagement: loading a scene removes what is not DontDestroyOnLoad and
// runs the builder the host registered for that scene name (a scene with none loads empty).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		private readonly string sceneName;

		internal Scene(string _name)
		{
			this.sceneName = _name;
		}

		public string name
		{
			get { return this.sceneName; }
		}

		public bool isLoaded
		{
			get { return this.sceneName != null; }
		}

		public bool IsValid()
		{
			return this.sceneName != null;
		}

		public int buildIndex
		{
			get { return -1; }
		}

		public GameObject[] GetRootGameObjects()
		{
			return Engine.RootGameObjects().ToArray();
		}
	}

	public static class SceneManager
	{
		private static readonly List<PendingLoad> pending = new List<PendingLoad>();
		private static readonly List<string> loaded = new List<string>();
		private static string active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		public static int sceneCount
		{
			get { return loaded.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(active);
		}

		public static Scene GetSceneByName(string _name)
		{
			return loaded.Contains(_name) ? new Scene(_name) : default(Scene);
		}

		public static Scene GetSceneAt(int _index)
		{
			return new Scene(loaded[_index]);
		}

		public static void LoadScene(string _name)
		{
			LoadScene(_name, LoadSceneMode.Single);
		}

		/// <summary>As in Unity, the load happens at the start of the next frame.</summary>
		public static void LoadScene(string _name, LoadSceneMode _mode)
		{
			pending.Add(new PendingLoad { Name = _name, Mode = _mode, Operation = new AsyncOperation() });
		}

		public static AsyncOperation LoadSceneAsync(string _name)
		{
			return LoadSceneAsync(_name, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string _name, LoadSceneMode _mode)
		{
			PendingLoad load = new PendingLoad { Name = _name, Mode = _mode, Operation = new AsyncOperation() };
			pending.Add(load);
			return load.Operation;
		}

		public static AsyncOperation UnloadSceneAsync(string _name)
		{
			loaded.Remove(_name);
			Action<Scene> handler = sceneUnloaded;
			if (handler != null)
			{
				handler(new Scene(_name));
			}
			return new AsyncOperation(true);
		}

		public static bool SetActiveScene(Scene _scene)
		{
			active = _scene.name;
			return true;
		}

		internal static void ProcessPendingLoads()
		{
			while (pending.Count > 0)
			{
				PendingLoad load = pending[0];
				pending.RemoveAt(0);
				Load(load.Name, load.Mode);
				load.Operation.Complete();
			}
		}

		private static void Load(string _name, LoadSceneMode _mode)
		{
			if (_mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in Engine.RootGameObjects())
				{
					if (!root.dontDestroyOnLoad)
					{
						Engine.DestroyNow(root);
					}
				}
				foreach (string old in loaded.ToArray())
				{
					Action<Scene> unloaded = sceneUnloaded;
					if (unloaded != null)
					{
						unloaded(new Scene(old));
					}
				}
				loaded.Clear();
				active = _name;
				Time.LevelLoaded();
			}
			loaded.Add(_name);
			Engine.BuildScene(_name);
			Action<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
			{
				handler(new Scene(_name), _mode);
			}
		}

		internal static void ResetScenes()
		{
			pending.Clear();
			loaded.Clear();
			active = null;
			sceneLoaded = null;
			sceneUnloaded = null;
		}

		private sealed class PendingLoad
		{
			public string Name;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
		}
	}
}
