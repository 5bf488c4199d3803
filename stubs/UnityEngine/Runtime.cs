// Stand-in for Unity's Time, Debug, Application, Input, Screen, SystemInfo and QualitySettings:
// the clock is the stand-in's frame clock; logging goes to Application.logMessageReceived.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		private static float clock;
		private static float unscaledClock;
		private static float delta;
		private static float unscaledDelta;
		private static float levelLoadTime;
		private static int frames;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.333f;

		public static float time { get { return clock; } }
		public static float deltaTime { get { return delta; } }
		/// <summary>
		/// Unity smooths this over recent frames; here it equals deltaTime.
		/// </summary>
		public static float smoothDeltaTime { get { return delta; } }
		public static float unscaledTime { get { return unscaledClock; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float realtimeSinceStartup { get { return unscaledClock; } }
		public static float timeSinceLevelLoad { get { return clock - levelLoadTime; } }
		public static int frameCount { get { return frames; } }

		internal static void Advance(float _seconds)
		{
			frames++;
			unscaledDelta = _seconds;
			unscaledClock += _seconds;
			// maximumDeltaTime is not applied here. Advance(1) at timeScale 1 gives deltaTime 1,
			// where Unity would cap it at 0.333.
			delta = _seconds * timeScale;
			clock += delta;
		}

		internal static void LevelLoaded()
		{
			levelLoadTime = clock;
		}

		internal static void ResetClock()
		{
			clock = 0f;
			unscaledClock = 0f;
			delta = 0f;
			unscaledDelta = 0f;
			levelLoadTime = 0f;
			frames = 0;
			timeScale = 1f;
		}
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		/// <summary>A release build unless the host or a test runs a development build (Engine.DebugBuild).</summary>
		public static bool isDebugBuild
		{
			get { return StandIn.Engine.DebugBuild; }
		}

		public static void Log(object _message)
		{
			Application.RaiseLog(Convert.ToString(_message), string.Empty, LogType.Log);
		}

		public static void Log(object _message, Object _context)
		{
			Log(_message);
		}

		public static void LogFormat(string _format, params object[] _args)
		{
			Log(string.Format(_format, _args));
		}

		public static void LogWarning(object _message)
		{
			Application.RaiseLog(Convert.ToString(_message), string.Empty, LogType.Warning);
		}

		public static void LogWarning(object _message, Object _context)
		{
			LogWarning(_message);
		}

		public static void LogWarningFormat(string _format, params object[] _args)
		{
			LogWarning(string.Format(_format, _args));
		}

		public static void LogError(object _message)
		{
			Application.RaiseLog(Convert.ToString(_message), string.Empty, LogType.Error);
		}

		public static void LogError(object _message, Object _context)
		{
			LogError(_message);
		}

		public static void LogErrorFormat(string _format, params object[] _args)
		{
			LogError(string.Format(_format, _args));
		}

		public static void LogException(Exception _exception)
		{
			// As Unity's console does, an exception that wraps another shows the inner one too.
			string inner = _exception.InnerException != null ? _exception.InnerException + "\nRethrow as " + _exception.GetType().Name + "\n" : string.Empty;
			Application.RaiseLog(_exception.GetType().Name + ": " + _exception.Message, inner + (_exception.StackTrace ?? string.Empty), LogType.Exception);
		}

		public static void LogException(Exception _exception, Object _context)
		{
			LogException(_exception);
		}

		public static void Assert(bool _condition)
		{
			if (!_condition)
			{
				Application.RaiseLog("Assertion failed", string.Empty, LogType.Assert);
			}
		}

		public static void Assert(bool _condition, object _message)
		{
			if (!_condition)
			{
				Application.RaiseLog(Convert.ToString(_message), string.Empty, LogType.Assert);
			}
		}

		public static void DrawLine(Vector3 _start, Vector3 _end)
		{
		}

		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color)
		{
		}

		public static void DrawRay(Vector3 _start, Vector3 _direction)
		{
		}

		public static void DrawRay(Vector3 _start, Vector3 _direction, Color _color)
		{
		}

		public static void Break()
		{
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
		Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string _condition, string _stackTrace, LogType _type);

		public static event LogCallback logMessageReceived;

		/// <summary>Every log line also goes here (the host and tests read it); not a Unity member.</summary>
		internal static event LogCallback standInLog;

		public static int targetFrameRate = -1;
		public static bool runInBackground;

		/// <summary>
		/// These values are fixed whatever the host is, as is systemLanguage, unlike Unity, which
		/// reports the running system.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string version { get { return "1.0.2"; } }
		public static string identifier { get { return "com.example.game"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return "Saga"; } }
		public static string unityVersion { get { return "2017.4.0f1"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("data"); } }
		public static string streamingAssetsPath { get { return Folder("streaming"); } }

		private static string Folder(string _name)
		{
			string path = System.IO.Path.Combine(Engine.DataPath, _name);
			System.IO.Directory.CreateDirectory(path);
			return path;
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string _url)
		{
			Engine.OpenedUrls.Add(_url);
		}

		internal static void RaiseLog(string _condition, string _stackTrace, LogType _type)
		{
			LogCallback all = standInLog;
			if (all != null)
			{
				all(_condition, _stackTrace, _type);
			}
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(_condition, _stackTrace, _type);
			}
		}

		internal static void ClearHandlers()
		{
			logMessageReceived = null;
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		public static bool multiTouchEnabled = true;

		public static Vector3 mousePosition { get { return Engine.MousePosition; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int _index)
		{
			throw new ArgumentOutOfRangeException("_index", "Index out of bounds.");
		}

		public static bool GetKeyDown(KeyCode _key)
		{
			return Engine.IsKeyDown(_key);
		}

		public static bool GetKeyUp(KeyCode _key)
		{
			// Always false here; Unity is true in the frame the key is released.
			return false;
		}

		public static bool GetKey(KeyCode _key)
		{
			return Engine.IsKeyDown(_key);
		}

		public static bool GetMouseButtonDown(int _button)
		{
			return Engine.IsMouseDown(_button);
		}

		public static bool GetMouseButtonUp(int _button)
		{
			return Engine.IsMouseUp(_button);
		}

		public static bool GetMouseButton(int _button)
		{
			return Engine.IsMouseHeld(_button);
		}

		public static float GetAxis(string _axisName)
		{
			// Always 0 here, unlike Unity's configured input axes.
			return 0f;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		Mouse0 = 323
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = -2;
		public static bool fullScreen;
		public static float dpi { get { return 326f; } }

		public static void SetResolution(int _width, int _height, bool _fullscreen, int _preferredRefreshRate)
		{
			SetResolution(_width, _height, _fullscreen);
		}

		public static void SetResolution(int _width, int _height, bool _fullscreen)
		{
			// The new size applies at once here, while Unity applies it when the current frame
			// ends.
			width = _width;
			height = _height;
			fullScreen = _fullscreen;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName; } }
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static bool supportsImageEffects { get { return true; } }
	}

	public static class QualitySettings
	{
		private static int level = 2;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int _index)
		{
			level = _index;
		}

		public static void SetQualityLevel(int _index, bool _applyExpensiveChanges)
		{
			level = _index;
		}

		public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }

		/// <summary>A new process starts at the project's default level.</summary>
		internal static void ResetLevel()
		{
			level = 2;
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string _message) : base(_message)
		{
		}
	}
}
