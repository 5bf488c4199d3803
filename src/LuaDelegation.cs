using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Saga
{
	using SLua;

	/// <summary>
	/// Turns the Lua function a script passes to a binding into a C# delegate. The same Lua
	/// function always gives an equal delegate, so a handler added from Lua can be removed again.
	/// A script assigns with a function (op 0), or adds and removes with {"+=", f} (op 1) and
	/// {"-=", f} (op 2); nil gives a null delegate.
	/// </summary>
	public static class LuaDelegation
	{
		/// <summary>
		/// The object each delegate of a Lua function is bound to; one per function.
		/// </summary>
		private class Target
		{
			private LuaFunction function;

			public Target(LuaFunction _function)
			{
				this.function = _function;
			}

			public void OnMessage(IMessage _msg)
			{
				this.function.call(_msg);
			}

			public void OnAction()
			{
				this.function.call();
			}
		}

		private static readonly ConditionalWeakTable<LuaFunction, Target> targets = new ConditionalWeakTable<LuaFunction, Target>();

		public static int checkDelegate(IntPtr _l, int _p, out SessionBase.EventHandler _ua)
		{
			LuaFunction function;
			int op = ExtractFunction(_l, _p, out function);
			_ua = function == null ? null : new SessionBase.EventHandler(GetTarget(function).OnMessage);
			return op;
		}

		public static int checkDelegate(IntPtr _l, int _p, out Action _ua)
		{
			LuaFunction function;
			int op = ExtractFunction(_l, _p, out function);
			_ua = function == null ? null : new Action(GetTarget(function).OnAction);
			return op;
		}

		private static Target GetTarget(LuaFunction _function)
		{
			return targets.GetValue(_function, (_f) => new Target(_f));
		}

		/// <summary>
		/// The function at stack slot _p and how it is assigned: 0 set, 1 add, 2 remove.
		/// </summary>
		private static int ExtractFunction(IntPtr _l, int _p, out LuaFunction _function)
		{
			try
			{
				LuaObject.checkType(_l, _p, out _function);
				return 0;
			}
			catch (ArgumentException)
			{
				// Not a function: an {op, function} table.
			}

			Dictionary<string, object> table;
			LuaObject.checkType(_l, _p, out table);
			object op = null;
			object function = null;
			if (table != null)
			{
				table.TryGetValue("1", out op);
				table.TryGetValue("2", out function);
			}
			_function = function as LuaFunction;
			if (_function == null)
			{
				throw new ArgumentException("function or {\"+=\"|\"-=\", function} expected at argument " + _p);
			}
			switch (op as string)
			{
				case "+=":
					return 1;
				case "-=":
					return 2;
				default:
					throw new ArgumentException("\"+=\" or \"-=\" expected in the table at argument " + _p);
			}
		}
	}
}
