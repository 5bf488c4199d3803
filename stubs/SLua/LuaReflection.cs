// Part of the SLua stand-in (LuaObject): the fallback for members that no generated wrapper
// registered. SLua generates a wrapper for every [CustomLuaClass] type; only three wrappers are in
// the code, so other objects that reach Lua (a behaviour handed to its script, the LuaBridge
// helper) have their public instance properties, fields and methods found by reflection.
// Members marked [DoNotToLua] stay hidden.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LuaInterface;
using KLua = KeraLua.Lua;
using KLuaFunction = KeraLua.LuaFunction;

namespace SLua
{
	public partial class LuaObject
	{
		internal static readonly KLuaFunction ReflectionIndexFunction = ReflectionIndex;
		internal static readonly KLuaFunction ReflectionNewIndexFunction = ReflectionNewIndex;
		private static readonly Dictionary<(Type, string), LuaCSFunction> invokers = new Dictionary<(Type, string), LuaCSFunction>();

		private const BindingFlags InstanceMembers = BindingFlags.Public | BindingFlags.Instance;

		/// <summary>obj[key]: a property or field value, or a function that calls the method of that name.</summary>
		private static int ReflectionIndex(IntPtr _l)
		{
			try
			{
				KLua lua = KLua.FromIntPtr(_l);
				object self = GetObject(lua, 1);
				string name = lua.Type(2) == KeraLua.LuaType.String ? ToText(lua, 2) : null;
				if (self == null || name == null)
				{
					lua.PushNil();
					return 1;
				}
				Type type = self.GetType();
				PropertyInfo property = type.GetProperty(name, InstanceMembers);
				if (property != null && property.GetIndexParameters().Length == 0 && property.CanRead && Visible(property))
				{
					PushVar(lua, property.GetValue(self));
					return 1;
				}
				FieldInfo field = type.GetField(name, InstanceMembers);
				if (field != null && Visible(field))
				{
					PushVar(lua, field.GetValue(self));
					return 1;
				}
				LuaCSFunction invoker = GetInvoker(type, name);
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

		/// <summary>obj[key] = value for a writable property or field.</summary>
		private static int ReflectionNewIndex(IntPtr _l)
		{
			try
			{
				KLua lua = KLua.FromIntPtr(_l);
				object self = GetObject(lua, 1);
				string name = ToText(lua, 2);
				object value = ToVar(lua, 3);
				Type type = self == null ? null : self.GetType();
				PropertyInfo property = type == null ? null : type.GetProperty(name, InstanceMembers);
				if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0 && Visible(property))
				{
					property.SetValue(self, ConvertArg(value, property.PropertyType));
					return 0;
				}
				FieldInfo field = type == null ? null : type.GetField(name, InstanceMembers);
				if (field != null && !field.IsInitOnly && Visible(field))
				{
					field.SetValue(self, ConvertArg(value, field.FieldType));
					return 0;
				}
				throw new MissingMemberException((type == null ? "object" : type.FullName) + " has no writable member " + name);
			}
			catch (Exception e)
			{
				return LuaDLL.luaL_error(_l, e.Message);
			}
		}

		private static LuaCSFunction GetInvoker(Type _type, string _name)
		{
			lock (invokers)
			{
				LuaCSFunction invoker;
				if (invokers.TryGetValue((_type, _name), out invoker))
				{
					return invoker;
				}
				List<MethodInfo> methods = new List<MethodInfo>();
				foreach (MethodInfo method in _type.GetMethods(InstanceMembers))
				{
					if (method.Name == _name && !method.IsGenericMethodDefinition && Visible(method))
					{
						methods.Add(method);
					}
				}
				if (methods.Count > 0)
				{
					invoker = (IntPtr _l) => Invoke(_l, methods);
				}
				invokers[(_type, _name)] = invoker;
				return invoker;
			}
		}

		/// <summary>Called as obj:Method(args): picks the first overload whose parameters take the arguments.</summary>
		private static int Invoke(IntPtr _l, List<MethodInfo> _methods)
		{
			try
			{
				KLua lua = KLua.FromIntPtr(_l);
				return InvokeBest(lua, checkSelf(_l), _methods, 2);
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

		/// <summary>
		/// Calls the first of the methods whose parameters take the arguments from stack slot
		/// _firstArg on (missing trailing arguments take their defaults) and pushes its result.
		/// </summary>
		private static int InvokeBest(KLua _lua, object _self, List<MethodInfo> _methods, int _firstArg)
		{
			int count = _lua.GetTop() - _firstArg + 1;
			object[] values = new object[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = ToVar(_lua, i + _firstArg);
			}
			foreach (MethodInfo method in _methods)
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (count > parameters.Length)
				{
					continue;
				}
				object[] args = new object[parameters.Length];
				bool fits = true;
				for (int i = 0; i < parameters.Length && fits; i++)
				{
					if (i < count)
					{
						fits = TryConvertArg(values[i], parameters[i].ParameterType, out args[i]);
					}
					else if (parameters[i].HasDefaultValue)
					{
						args[i] = parameters[i].DefaultValue;
					}
					else
					{
						fits = false;
					}
				}
				if (!fits)
				{
					continue;
				}
				object result = method.Invoke(_self, args);
				if (method.ReturnType == typeof(void))
				{
					return 0;
				}
				PushVar(_lua, result);
				return 1;
			}
			throw new MissingMethodException(_methods[0].DeclaringType.FullName + "." + _methods[0].Name + " takes no such arguments");
		}

		private static bool Visible(MemberInfo _member)
		{
			return !_member.IsDefined(typeof(DoNotToLuaAttribute), true);
		}

		private static object ConvertArg(object _value, Type _type)
		{
			object result;
			if (!TryConvertArg(_value, _type, out result))
			{
				throw new ArgumentException("cannot convert " + (_value == null ? "nil" : _value.GetType().Name) + " to " + _type.FullName);
			}
			return result;
		}

		/// <summary>Lua values to a parameter type: numbers to any numeric or enum type, tables to dictionaries, objects as they are.</summary>
		private static bool TryConvertArg(object _value, Type _type, out object _result)
		{
			_result = null;
			if (_value == null)
			{
				return !_type.IsValueType || Nullable.GetUnderlyingType(_type) != null;
			}
			if (_type.IsInstanceOfType(_value))
			{
				_result = _value;
				return true;
			}
			// A table where a generated wrapper would take a dictionary (checkType does the same).
			LuaTable table = _value as LuaTable;
			if (table != null && _type.IsAssignableFrom(typeof(Dictionary<string, object>)))
			{
				_result = table.ToDictionary();
				return true;
			}
			Type target = Nullable.GetUnderlyingType(_type) ?? _type;
			if (_value is int || _value is long || _value is double)
			{
				if (target.IsEnum)
				{
					_result = Enum.ToObject(target, Convert.ToInt64(_value, CultureInfo.InvariantCulture));
					return true;
				}
				if (target.IsPrimitive && target != typeof(bool) && target != typeof(IntPtr) && target != typeof(UIntPtr) || target == typeof(decimal))
				{
					_result = Convert.ChangeType(_value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			return false;
		}
	}
}
