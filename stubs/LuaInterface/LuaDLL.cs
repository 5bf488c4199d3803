// Stand-in for SLua's LuaInterface layer (LuaDLL, the LuaCSFunction delegate and the
// MonoPInvokeCallback attribute). The real LuaDLL is the P/Invoke table of the native slua
// library; here the Lua runtime is KeraLua (see stubs/SLua), and only luaL_error, the one entry
// the code calls, is provided.
using System;
using System.Collections.Generic;

namespace LuaInterface
{
	/// <summary>A C# function callable from Lua: reads its arguments from the stack of L and returns how many results it pushed.</summary>
	public delegate int LuaCSFunction(IntPtr L);

	/// <summary>Marks a static method handed to native code as a callback (needed by ahead-of-time compilers; no effect here).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type _type)
		{
		}
	}

	public static class LuaDLL
	{
		private static readonly Dictionary<IntPtr, string> pendingErrors = new Dictionary<IntPtr, string>();

		/// <summary>
		/// Raises a Lua error with the message. A Lua error cannot unwind through managed frames on
		/// .NET, so the message is kept here and raised by the Lua-side guard that every C# function
		/// is wrapped in (see SLua.LuaObject), as soon as the C# function returns.
		/// </summary>
		public static int luaL_error(IntPtr _l, string _message)
		{
			lock (pendingErrors)
			{
				pendingErrors[_l] = _message ?? "error";
			}
			return 0;
		}

		/// <summary>Takes the error raised for L by luaL_error, if any.</summary>
		internal static string TakeError(IntPtr _l)
		{
			lock (pendingErrors)
			{
				string message;
				if (pendingErrors.TryGetValue(_l, out message))
				{
					pendingErrors.Remove(_l);
					return message;
				}
				return null;
			}
		}
	}
}
