// The stand-in's own engine loop (no Unity type): the host registers scene builders, sets the data
// folder and drives frames; objects, life-cycle messages, coroutines, Invoke and Destroy run here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		private static readonly List<GameObject> sceneObjects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		private static readonly List<GameObject> blanks = new List<GameObject>();
		private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		private static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
		private static readonly List<ClickPhase> queuedClicks = new List<ClickPhase>();
		private static ClickPhase clickThisFrame;

		/// <summary>Where a mouse click (a tap on the screen, not on a button) is in the frames.</summary>
		private enum ClickPhase { None, Down, Up }
		private static string dataPath;

		/// <summary>URLs the program asked the device to open (Application.OpenURL).</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Every log line (Debug.Log*, exceptions in messages and coroutines).</summary>
		public static event Application.LogCallback LogReceived
		{
			add { Application.standInLog += value; }
			remove { Application.standInLog -= value; }
		}

		/// <summary>Set by Application.Quit: the host's loop ends.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Whether the player is a development build (Debug.isDebugBuild); Reset makes it a release build.</summary>
		public static bool DebugBuild { get; set; }

		/// <summary>The folder that stands for a Unity build's Resources folders.</summary>
		public static string ResourcesPath { get; set; }

		/// <summary>The device's data folder: PlayerPrefs, persistent data and the cache live under it.</summary>
		public static string DataPath
		{
			get
			{
				if (dataPath == null)
				{
					DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "saga-standin");
				}
				return dataPath;
			}
			set
			{
				dataPath = value;
				System.IO.Directory.CreateDirectory(value);
				PlayerPrefs.Load();
			}
		}

		/// <summary>Registers what loading a scene of that name puts in it.</summary>
		public static void RegisterScene(string _name, Action _builder)
		{
			sceneBuilders[_name] = _builder;
		}

		internal static bool HasScene(string _name)
		{
			return sceneBuilders.ContainsKey(_name);
		}

		internal static void BuildScene(string _name)
		{
			Action builder;
			if (sceneBuilders.TryGetValue(_name, out builder))
			{
				builder();
			}
		}

		/// <summary>Presses a key for the next frame (Input.GetKeyDown sees it once).</summary>
		public static void PressKey(KeyCode _key)
		{
			queuedKeys.Add(_key);
		}

		internal static bool IsKeyDown(KeyCode _key)
		{
			return pressedKeys.Contains(_key);
		}

		/// <summary>
		/// Clicks the left mouse button on the screen: Input.GetMouseButtonDown(0) sees it on the
		/// next frame, Input.GetMouseButtonUp(0) on the frame after.
		/// </summary>
		public static void ClickMouse()
		{
			queuedClicks.Add(ClickPhase.Down);
			queuedClicks.Add(ClickPhase.Up);
		}

		/// <summary>Where the pointer (mouse or first finger) is on the screen, in pixels: Input.mousePosition.</summary>
		public static Vector3 MousePosition { get; set; }

		internal static bool IsMouseDown(int _button)
		{
			return _button == 0 && clickThisFrame == ClickPhase.Down;
		}

		internal static bool IsMouseUp(int _button)
		{
			return _button == 0 && clickThisFrame == ClickPhase.Up;
		}

		/// <summary>
		/// Loads the scenes asked for now, without running a frame (the player runs its
		/// after-scene-load methods between a scene's Awake and its first Start).
		/// </summary>
		public static void LoadPendingScenes()
		{
			SceneManagement.SceneManager.ProcessPendingLoads();
		}

		/// <summary>Runs one frame that advances the clock by the given seconds.</summary>
		public static void Step(float _deltaTime)
		{
			Time.Advance(_deltaTime);
			SceneManagement.SceneManager.ProcessPendingLoads();
			pressedKeys.Clear();
			pressedKeys.UnionWith(queuedKeys);
			queuedKeys.Clear();
			clickThisFrame = ClickPhase.None;
			MousePosition = Vector3.zero;
			if (queuedClicks.Count > 0)
			{
				clickThisFrame = queuedClicks[0];
				queuedClicks.RemoveAt(0);
			}

			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (!mb.started && mb.isActiveAndEnabled && !Object.IsNull(mb))
				{
					mb.started = true;
					Lifecycle.CallStart(mb);
				}
			}
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started && mb.isActiveAndEnabled && !Object.IsNull(mb))
				{
					Messages.Call(mb, "Update");
				}
			}
			RunInvokes();
			RunCoroutines(false);
			RunAnimators();
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started && mb.isActiveAndEnabled && !Object.IsNull(mb))
				{
					Messages.Call(mb, "LateUpdate");
				}
			}
			RunCoroutines(true);
			DropReplacedBlanks();
			RunDestroys();
		}

		/// <summary>A blank in the scene that stands for what a field of a component was linked to.</summary>
		internal static void TrackBlank(GameObject _blank)
		{
			if (!_blank.isAsset && _blank.blankOwner != null)
			{
				blanks.Add(_blank);
			}
		}

		/// <summary>
		/// A blank stands for the object a scene or prefab linked to a field: once the code has set
		/// that field to another object, the blank goes, so that no second live object stays beside
		/// the one the code set.
		/// </summary>
		private static void DropReplacedBlanks()
		{
			blanks.RemoveAll(_blank =>
			{
				if (Object.IsNull(_blank) || Object.IsNull(_blank.blankOwner))
				{
					return true;
				}
				Object value = _blank.blankField.GetValue(_blank.blankOwner) as Object;
				GameObject set = Object.IsNull(value) ? null : (value is Component ? ((Component)value).gameObject : value as GameObject);
				if (set == null || ReferenceEquals(set, _blank))
				{
					return false;
				}
				Object.Destroy(_blank);
				return true;
			});
		}

		/// <summary>Sends OnApplicationPause to every behaviour (the app went to or came from the background).</summary>
		public static void Pause(bool _paused)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				Messages.Call(mb, "OnApplicationPause", _paused);
			}
		}

		/// <summary>Destroys everything, forgets scenes, resets the clock and reloads PlayerPrefs: a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (!Object.IsNull(go) && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			sceneObjects.Clear();
			coroutines.Clear();
			destroys.Clear();
			invokes.Clear();
			blanks.Clear();
			pressedKeys.Clear();
			queuedKeys.Clear();
			queuedClicks.Clear();
			clickThisFrame = ClickPhase.None;
			OpenedUrls.Clear();
			QuitRequested = false;
			DebugBuild = false;
			Application.ClearHandlers();
			Time.ResetClock();
			QualitySettings.ResetLevel();
			Resources.ClearCache();
			SceneManagement.SceneManager.ResetScenes();
			PlayerPrefs.Load();
		}

		internal static void Register(GameObject _go)
		{
			sceneObjects.Add(_go);
		}

		internal static void SetAsset(GameObject _go, bool _asset)
		{
			foreach (GameObject go in _go.Descendants(true).ToArray())
			{
				if (go.isAsset == _asset)
				{
					continue;
				}
				go.isAsset = _asset;
				if (_asset)
				{
					sceneObjects.Remove(go);
				}
				else
				{
					sceneObjects.Add(go);
				}
			}
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			return sceneObjects.Where(go => !Object.IsNull(go)).ToArray();
		}

		internal static IEnumerable<GameObject> RootGameObjects()
		{
			return sceneObjects.Where(go => !Object.IsNull(go) && go.transform.parent == null).ToArray();
		}

		/// <summary>The animation update (after Update and the coroutines, before LateUpdate): animators whose controller has states play them.</summary>
		private static void RunAnimators()
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (Object.IsNull(go) || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.ComponentList.ToArray())
				{
					Animator animator = c as Animator;
					if (animator != null && animator.enabled && !Object.IsNull(animator) && animator.Player != null)
					{
						animator.Update(animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
					}
				}
			}
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (Object.IsNull(go) || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.ComponentList.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		internal static void AddCoroutine(Coroutine _c)
		{
			coroutines.Add(_c);
		}

		private static void RunCoroutines(bool _endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.IsReady(_endOfFrame))
				{
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.Done);
		}

		internal static void ScheduleInvoke(MonoBehaviour _target, string _method, float _time, float _repeat)
		{
			invokes.Add(new PendingInvoke { Target = _target, Method = _method, Time = Time.time + _time, Repeat = _repeat });
		}

		internal static void CancelInvoke(MonoBehaviour _target, string _method)
		{
			invokes.RemoveAll(i => i.Target == (object)_target && (_method == null || i.Method == _method));
		}

		internal static bool IsInvoking(MonoBehaviour _target, string _method)
		{
			return invokes.Any(i => i.Target == (object)_target && i.Method == _method);
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (i.Time > Time.time || !invokes.Contains(i))
				{
					continue;
				}
				if (Object.IsNull(i.Target))
				{
					invokes.Remove(i);
					continue;
				}
				if (i.Repeat > 0f)
				{
					i.Time += i.Repeat;
				}
				else
				{
					invokes.Remove(i);
				}
				Messages.Call(i.Target, i.Method);
			}
		}

		internal static void ScheduleDestroy(Object _obj, float _delay)
		{
			destroys.Add(new PendingDestroy { Target = _obj, Time = Time.time + _delay });
		}

		private static void RunDestroys()
		{
			foreach (PendingDestroy d in destroys.ToArray())
			{
				if (d.Time <= Time.time)
				{
					destroys.Remove(d);
					DestroyNow(d.Target);
				}
			}
		}

		internal static void DestroyNow(Object _obj)
		{
			if (Object.IsNull(_obj))
			{
				return;
			}
			GameObject go = _obj as GameObject;
			if (go != null)
			{
				Lifecycle.DestroyGameObject(go);
				return;
			}
			Component component = _obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					return;
				}
				Lifecycle.DestroyComponent(component);
				return;
			}
			_obj.destroyed = true;
		}

		internal static void Forget(GameObject _go)
		{
			sceneObjects.Remove(_go);
			invokes.RemoveAll(i => Object.IsNull(i.Target));
		}

		private sealed class PendingDestroy
		{
			public Object Target;
			public float Time;
		}

		private sealed class PendingInvoke
		{
			public MonoBehaviour Target;
			public string Method;
			public float Time;
			public float Repeat;
		}
	}
}
