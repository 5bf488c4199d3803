// Stand-in for Unity's device-side members (Android Java bridge, movies, on-screen keyboard,
// clipboard): a desktop device has no Java classes, plays no movie and types nothing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string _className, params object[] _args)
		{
		}

		public T Call<T>(string _methodName, params object[] _args)
		{
			return default(T);
		}

		public void Call(string _methodName, params object[] _args)
		{
		}

		public T CallStatic<T>(string _methodName, params object[] _args)
		{
			return default(T);
		}

		public void CallStatic(string _methodName, params object[] _args)
		{
		}

		public T Get<T>(string _fieldName)
		{
			return default(T);
		}

		public T GetStatic<T>(string _fieldName)
		{
			return default(T);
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
