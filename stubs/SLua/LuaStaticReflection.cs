// Part of the SLua stand-in (LuaObject): the static side of the types SLua binds. SLua generates a
// wrapper for every [CustomLuaClass] type and binds them all when a state starts; the code holds
// wrappers for three of them (their reg() replaces what is bound here), so a new state binds each
// other [CustomLuaClass] type under its full name, with its public static properties, fields and
// methods found by reflection (Saga.PacketMessage.Create(...), Saga.LoadingManager.Instance).
// Members marked [DoNotToLua] stay hidden.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LuaInterface;
using KLua = KeraLua.Lua;

namespace SLua
{
	public partial class LuaObject
	{
		private const BindingFlags StaticMembers = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		private static readonly LuaCSFunction StaticIndexFunction = StaticIndex;
		private static readonly LuaCSFunction StaticNewIndexFunction = StaticNewIndex;
		private static readonly Dictionary<(Type, string), LuaCSFunction> staticInvokers = new Dictionary<(Type, string), LuaCSFunction>();

		// Sets name = a table whose reads and writes go to the C# type's static members, unless
		// something already has that name.
		private const string BindStaticChunk = @"
return function(name, index, newindex, typeobj)
	local t, path = _G, {}
	for p in string.gmatch(name, '[^%.]+') do path[#path + 1] = p end
	for i = 1, #path - 1 do
		local n = rawget(t, path[i])
		if n == nil then n = {}; rawset(t, path[i], n) end
		t = n
	end
	if rawget(t, path[#path]) ~= nil then return end
	rawset(t, path[#path], setmetatable({}, {
		__name = name,
		__index = function(_, k) return index(typeobj, k) end,
		__newindex = function(_, k, v) newindex(typeobj, k, v) end,
	}))
end";

		/// <summary>Binds the static side of every [CustomLuaClass] type of the loaded assemblies.</summary>
		internal static void BindCustomClasses(LuaState _state)
		{
			LuaFunction bind = _state.DoString(BindStaticChunk, "slua_bind") as LuaFunction;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
				{
					continue;
				}
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type type in types)
				{
					if (type.IsDefined(typeof(CustomLuaClassAttribute), false) && !type.ContainsGenericParameters)
					{
						bind.call(type.FullName.Replace('+', '.'), StaticIndexFunction, StaticNewIndexFunction, type);
					}
				}
			}
			bind.Dispose();
		}

		/// <summary>index(type, key): a static property or field value, or a function that calls the static method of that name.</summary>
		private static int StaticIndex(IntPtr _l)
		{
			try
			{
				KLua lua = KLua.FromIntPtr(_l);
				Type type = GetObject(lua, 1) as Type;
				string name = lua.Type(2) == KeraLua.LuaType.String ? ToText(lua, 2) : null;
				if (type == null || name == null)
				{
					lua.PushNil();
					return 1;
				}
				PropertyInfo property = type.GetProperty(name, StaticMembers);
				if (property != null && property.GetIndexParameters().Length == 0 && property.CanRead && Visible(property))
				{
					PushVar(lua, property.GetValue(null));
					return 1;
				}
				FieldInfo field = type.GetField(name, StaticMembers);
				if (field != null && Visible(field))
				{
					PushVar(lua, field.GetValue(null));
					return 1;
				}
				LuaCSFunction invoker = GetStaticInvoker(type, name);
				if (invoker != null)
				{
					PushFunction(lua, invoker);
					return 1;
				}
				lua.PushNil();
				return 1;
			}
			catch (Exception e)
			{
				return LuaDLL.luaL_error(_l, e.ToString());
			}
		}

		/// <summary>newindex(type, key, value) for a writable static property or field.</summary>
		private static int StaticNewIndex(IntPtr _l)
		{
			try
			{
				KLua lua = KLua.FromIntPtr(_l);
				Type type = GetObject(lua, 1) as Type;
				string name = ToText(lua, 2);
				object value = ToVar(lua, 3);
				PropertyInfo property = type.GetProperty(name, StaticMembers);
				if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0 && Visible(property))
				{
					property.SetValue(null, ConvertArg(value, property.PropertyType));
					return 0;
				}
				FieldInfo field = type.GetField(name, StaticMembers);
				if (field != null && !field.IsInitOnly && !field.IsLiteral && Visible(field))
				{
					field.SetValue(null, ConvertArg(value, field.FieldType));
					return 0;
				}
				throw new MissingMemberException(type.FullName + " has no writable static member " + name);
			}
			catch (Exception e)
			{
				return LuaDLL.luaL_error(_l, e.Message);
			}
		}

		private static LuaCSFunction GetStaticInvoker(Type _type, string _name)
		{
			lock (staticInvokers)
			{
				LuaCSFunction invoker;
				if (staticInvokers.TryGetValue((_type, _name), out invoker))
				{
					return invoker;
				}
				List<MethodInfo> methods = new List<MethodInfo>();
				foreach (MethodInfo method in _type.GetMethods(StaticMembers))
				{
					if (method.Name == _name && !method.IsGenericMethodDefinition && Visible(method))
					{
						methods.Add(method);
					}
				}
				if (methods.Count > 0)
				{
					invoker = (IntPtr _l) => InvokeStatic(_l, methods);
				}
				staticInvokers[(_type, _name)] = invoker;
				return invoker;
			}
		}

		/// <summary>Called as Type.Method(args): picks the first overload whose parameters take the arguments.</summary>
		private static int InvokeStatic(IntPtr _l, List<MethodInfo> _methods)
		{
			try
			{
				KLua lua = KLua.FromIntPtr(_l);
				return InvokeBest(lua, null, _methods, 1);
			}
			catch (TargetInvocationException e)
			{
				return LuaDLL.luaL_error(_l, e.InnerException.ToString());
			}
			catch (Exception e)
			{
				return LuaDLL.luaL_error(_l, e.Message);
			}
		}
	}
}
