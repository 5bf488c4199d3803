// Stand-in for Unity's device-side members (the Android Java bridge of a plain Android device,
// movies, on-screen keyboard, clipboard): it plays no movie and types nothing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A Java object of the stand-in Android device. The device answers the few members the game
	/// reads: external storage (a folder in the data folder, always mounted), the activity's
	/// launch intent (its data string is the deep link the host started with, if any) and the
	/// clipboard; any other member answers a default value or a blank object.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		private const string MEDIA_MOUNTED = "mounted";

		/// <summary>The deep link the app was started with (an intent's data string).</summary>
		public static string LaunchDataString { get; set; }

		private readonly string path;

		public AndroidJavaObject(string _className, params object[] _args)
		{
		}

		private AndroidJavaObject(string _className, string _path) : this(_className)
		{
			this.path = _path;
		}

		private static object Answer(string _member, Type _type, object[] _args)
		{
			switch (_member)
			{
				case "MEDIA_MOUNTED":
				case "getExternalStorageState":
					return MEDIA_MOUNTED;
				case "getExternalStorageDirectory":
					string sdcard = System.IO.Path.Combine(StandIn.Engine.DataPath, "sdcard");
					System.IO.Directory.CreateDirectory(sdcard);
					return new AndroidJavaObject("java.io.File", sdcard);
				case "getDataString":
					return LaunchDataString;
				case "SetClipBoard":
					GUIUtility.systemCopyBuffer = _args.Length > 0 ? Convert.ToString(_args[0]) : string.Empty;
					return null;
			}
			return typeof(AndroidJavaObject).IsAssignableFrom(_type) ? new AndroidJavaObject(_member) : null;
		}

		private T Get<T>(string _member, object[] _args)
		{
			if (_member == "getCanonicalPath" && this.path != null)
			{
				return (T)(object)this.path;
			}
			object answer = Answer(_member, typeof(T), _args);
			return answer is T ? (T)answer : default(T);
		}

		public T Call<T>(string _methodName, params object[] _args)
		{
			return this.Get<T>(_methodName, _args);
		}

		public void Call(string _methodName, params object[] _args)
		{
			this.Get<object>(_methodName, _args);
		}

		public T CallStatic<T>(string _methodName, params object[] _args)
		{
			return this.Get<T>(_methodName, _args);
		}

		public void CallStatic(string _methodName, params object[] _args)
		{
			this.Get<object>(_methodName, _args);
		}

		public T Get<T>(string _fieldName)
		{
			return this.Get<T>(_fieldName, new object[0]);
		}

		public T GetStatic<T>(string _fieldName)
		{
			return this.Get<T>(_fieldName, new object[0]);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className)
		{
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}

	public static class Handheld
	{
		/// <summary>The movie ends at once (there is no screen to play it on).</summary>
		public static bool PlayFullScreenMovie(string _path, Color _bgColor, FullScreenMovieControlMode _controlMode, FullScreenMovieScalingMode _scalingMode)
		{
			return true;
		}

		public static bool PlayFullScreenMovie(string _path, Color _bgColor, FullScreenMovieControlMode _controlMode)
		{
			return true;
		}

		public static void Vibrate()
		{
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}

	public class TouchScreenKeyboard
	{
		public string text { get; set; } = string.Empty;
		public bool done { get; set; } = true;
		public bool wasCanceled { get; set; }
		public bool active { get; set; }
		public static bool hideInput { get; set; }
		public static bool isSupported { get { return false; } }

		public static TouchScreenKeyboard Open(string _text, TouchScreenKeyboardType _type = TouchScreenKeyboardType.Default, bool _autocorrection = true, bool _multiline = false, bool _secure = false)
		{
			return new TouchScreenKeyboard { text = _text ?? string.Empty };
		}
	}

	public class Event
	{
		public static Event current
		{
			get { return null; }
		}
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = string.Empty;
	}
}
