using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// The game's scene switching: each SceneId has a Unity scene; LoadScene covers the screen
	/// with the loading screen, disposes what the old scene registered, passes through the DUMMY
	/// scene and loads the new one. It keeps the data handed to each scene, the history that
	/// BackScene returns through, and the back-key actions of the open popups.
	/// </summary>
	public class SceneManager : MonoBehaviour
	{
		public enum SceneId
		{
			NONE,
			UNKNOWN,
			DUMMY,
			BOOTSTRAP,
			START,
			HOME,
			QUEST_MAP,
			QUEST_BATTLE,
			SHOP,
			CONNECT_BATTLE,
			GACHA,
			BLACKSMITH,
			GUILD,
			OTHER_GUILD,
			ARENA,
			RANKING,
			EVENT,
			CHARACTER_LIST,
			PARTY,
			INVENTORY,
			FRIEND_LIST,
			OPTION,
			CRUSADE,
			ACHIEVEMENT,
			TEST_BATTLE,
			TEST_MOTION,
		}

		/// <summary>The Unity scene of each id (GUILD and OTHER_GUILD share one).</summary>
		private static readonly Dictionary<SceneId, string> sceneNames = new Dictionary<SceneId, string>
		{
			{ SceneId.DUMMY, "Dummy" },
			{ SceneId.BOOTSTRAP, "Bootstrap" },
			{ SceneId.START, "Start" },
			{ SceneId.HOME, "Home" },
			{ SceneId.QUEST_MAP, "QuestMap" },
			{ SceneId.QUEST_BATTLE, "QuestBattle" },
			{ SceneId.SHOP, "Shop" },
			{ SceneId.CONNECT_BATTLE, "ConnectBattle" },
			{ SceneId.GACHA, "Gacha" },
			{ SceneId.BLACKSMITH, "Blacksmith" },
			{ SceneId.GUILD, "Guild" },
			{ SceneId.OTHER_GUILD, "Guild" },
			{ SceneId.ARENA, "Arena" },
			{ SceneId.RANKING, "Ranking" },
			{ SceneId.EVENT, "Event" },
			{ SceneId.CHARACTER_LIST, "CharacterList" },
			{ SceneId.PARTY, "Party" },
			{ SceneId.INVENTORY, "Inventory" },
			{ SceneId.FRIEND_LIST, "FriendList" },
			{ SceneId.OPTION, "Option" },
			{ SceneId.CRUSADE, "Crusade" },
			{ SceneId.ACHIEVEMENT, "Achievement" },
			{ SceneId.TEST_BATTLE, "TestBattle" },
			{ SceneId.TEST_MOTION, "TestMotion" },
		};

		private static SceneManager instance;

		private readonly Dictionary<SceneId, object> sceneData = new Dictionary<SceneId, object>();
		private readonly List<SceneId> sceneList = new List<SceneId>();
		private readonly List<IDisposable> disposables = new List<IDisposable>();
		private readonly List<Action> backKeyActions = new List<Action>();
		private bool backKeyEnabled = true;

		public static SceneManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("SceneManager");
					instance = go.AddComponent<SceneManager>();
					DontDestroyOnLoad(go);
				}
				return instance;
			}
		}

		public SceneId CurrentScene { get; private set; }

		private void Awake()
		{
			this.CurrentScene = FromName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}

		public string GetSceneName(SceneId _id)
		{
			string name;
			return sceneNames.TryGetValue(_id, out name) ? name : _id.ToString();
		}

		/// <summary>The running scene's name; a scene with no id (a debug scene) by its own name.</summary>
		public string GetCurrentSceneName()
		{
			if (this.CurrentScene == SceneId.UNKNOWN)
			{
				return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			}
			return this.GetSceneName(this.CurrentScene);
		}

		/// <summary>An id from a scene name or an id name ("QuestMap" or "quest_map"); UNKNOWN if none fits.</summary>
		private static SceneId FromName(string _name)
		{
			if (string.IsNullOrEmpty(_name))
			{
				return SceneId.UNKNOWN;
			}
			foreach (KeyValuePair<SceneId, string> pair in sceneNames)
			{
				if (string.Equals(pair.Value, _name, StringComparison.OrdinalIgnoreCase))
				{
					return pair.Key;
				}
			}
			SceneId id;
			return Enum.TryParse(_name, true, out id) ? id : SceneId.UNKNOWN;
		}

		/// <summary>
		/// Loads the scene with the data it reads through LoadSceneData (null clears it). The
		/// current scene goes on the history for BackScene, but for a battle, which is over once
		/// left (a shop opened from its result goes back to where the battle began), and for the
		/// party that enters a co-op battle's room, which is over with the room. False for an id
		/// with no scene.
		/// </summary>
		public bool LoadScene(SceneId _id, object _data = null)
		{
			if (!sceneNames.ContainsKey(_id) || _id == SceneId.DUMMY)
			{
				return false;
			}
			this.sceneData[_id] = _data;
			bool over = this.CurrentScene == SceneId.QUEST_BATTLE || this.CurrentScene == SceneId.CONNECT_BATTLE || (_id == SceneId.CONNECT_BATTLE && this.CurrentScene == SceneId.PARTY);
			if (this.CurrentScene != SceneId.DUMMY && this.CurrentScene != SceneId.UNKNOWN && this.CurrentScene != SceneId.NONE && !over)
			{
				this.sceneList.Add(this.CurrentScene);
			}
			this.StartCoroutine(this.Transit(_id));
			return true;
		}

		/// <summary>Loads the scene before the current one (HOME when there is none), with its stored data.</summary>
		public void BackScene()
		{
			SceneId back = SceneId.HOME;
			while (this.sceneList.Count > 0)
			{
				back = this.sceneList[this.sceneList.Count - 1];
				this.sceneList.RemoveAt(this.sceneList.Count - 1);
				if (back != this.CurrentScene)
				{
					break;
				}
				back = SceneId.HOME;
			}
			this.StartCoroutine(this.Transit(back));
		}

		/// <summary>
		/// Loads a scene that has no SceneId (a debug scene) by its name, as the editor opens one;
		/// it runs as UNKNOWN and BackScene returns from it.
		/// </summary>
		public void LoadScene(string _sceneName)
		{
			if (this.CurrentScene != SceneId.DUMMY && this.CurrentScene != SceneId.UNKNOWN && this.CurrentScene != SceneId.NONE)
			{
				this.sceneList.Add(this.CurrentScene);
			}
			this.StartCoroutine(this.Transit(SceneId.UNKNOWN, _sceneName));
		}

		private IEnumerator Transit(SceneId _id, string _sceneName = null)
		{
			this.DisposeAll();
			this.backKeyActions.Clear();
			this.backKeyEnabled = true;
			PopupManager.Instance.DropQueued();

			LoadingManager.Instance.FadeOut();
			while (LoadingManager.Instance.isFadeing)
			{
				yield return null;
			}

			this.CurrentScene = SceneId.DUMMY;
			UnityEngine.SceneManagement.SceneManager.LoadScene(this.GetSceneName(SceneId.DUMMY));
			yield return null;

			this.CurrentScene = _id;
			UnityEngine.SceneManagement.SceneManager.LoadScene(_sceneName ?? this.GetSceneName(_id));
		}

		/// <summary>
		/// A deep link "scene/&lt;name&gt;?key=value&amp;...", with or without the app's scheme.
		/// </summary>
		public void LoadSceneByScheme(string _scheme)
		{
			string path = SchemeReceiver.Instance.RemoveScheme(_scheme ?? string.Empty);
			string query = string.Empty;
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				query = path.Substring(q + 1);
				path = path.Substring(0, q);
			}
			string prefix = SchemeReceiver.HOST_CHANGE_SCENE + "/";
			if (!path.StartsWith(prefix, StringComparison.Ordinal))
			{
				return;
			}
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
				parameters[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			parameters["scene"] = path.Substring(prefix.Length).Trim('/');
			// The link the app started with comes while HOME is still setting up the game data: it
			// opens once HOME is up, as its queued popups do.
			if (!GameManager.Instance.IsInitializedGameData)
			{
				PopupManager.Instance.AddWaitForHomeScene(() => { this.LoadSceneByParams(parameters); return null; });
				return;
			}
			this.LoadSceneByParams(parameters);
		}

		/// <summary>
		/// Loads the scene named by "scene"; the other parameters are its data (numbers as ints),
		/// and a lone "id" is the data itself.
		/// </summary>
		public bool LoadSceneByParams(Dictionary<string, string> _params)
		{
			string name;
			if (_params == null || !_params.TryGetValue("scene", out name))
			{
				return false;
			}
			SceneId id = FromName(name);
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (KeyValuePair<string, string> pair in _params)
			{
				if (pair.Key == "scene")
				{
					continue;
				}
				int number;
				data[pair.Key] = int.TryParse(pair.Value, out number) ? (object)number : pair.Value;
			}
			if (data.Count == 0)
			{
				return this.LoadScene(id, null);
			}
			if (data.Count == 1 && data.ContainsKey("id"))
			{
				return this.LoadScene(id, data["id"]);
			}
			return this.LoadScene(id, data);
		}

		/// <summary>Starts the Lua state (once) with the game's bindings.</summary>
		public IEnumerator InitializeLua()
		{
			yield return LuaManager.Instance.Initialize();
		}

		public void StoreSceneData(SceneId _id, object _data)
		{
			this.sceneData[_id] = _data;
		}

		public object LoadSceneData(SceneId _id)
		{
			object data;
			return this.sceneData.TryGetValue(_id, out data) ? data : null;
		}

		public bool IsStoredSceneData(SceneId _id)
		{
			return this.LoadSceneData(_id) != null;
		}

		public void ClearSceneList()
		{
			this.sceneList.Clear();
		}

		/// <summary>Disposed when the scene changes.</summary>
		public void SetDisposable(IDisposable _disposable)
		{
			if (!this.disposables.Contains(_disposable))
			{
				this.disposables.Add(_disposable);
			}
		}

		private void DisposeAll()
		{
			IDisposable[] list = this.disposables.ToArray();
			this.disposables.Clear();
			for (int i = list.Length - 1; i >= 0; i--)
			{
				try
				{
					list[i].Dispose();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		public void EnableBackKeyEvent(bool _enable)
		{
			this.backKeyEnabled = _enable;
		}

		public bool IsBackKeyEnabled()
		{
			return this.backKeyEnabled;
		}

		/// <summary>The back key runs the latest action first (the popup on top closes).</summary>
		public void AddBackKeyActionEvent(Action _action)
		{
			this.backKeyActions.Add(_action);
		}

		public void RemoveBackKeyActionEvent()
		{
			if (this.backKeyActions.Count > 0)
			{
				this.backKeyActions.RemoveAt(this.backKeyActions.Count - 1);
			}
		}

		public int GetBackKeyActionCount()
		{
			return this.backKeyActions.Count;
		}

		public void CallBackKeyActionEvent()
		{
			if (this.backKeyActions.Count > 0)
			{
				this.backKeyActions[this.backKeyActions.Count - 1]();
			}
		}
	}
}
