/*
 * Reflection gateway that lets Lua scripts create .NET objects, call instance and static methods,
 * read properties and fields, and parse enums by passing type and member names as strings. GetType
 * resolves type names by trying Type.GetType on "namespace.type", with a fallback to the
 * UnityEngine assembly for that namespace only. Overloads without a namespace default to Saga.
 * Arguments arrive as Lua tables and are flattened by ToObjectArray, which can also convert
 * suffixed strings to numbers. The remaining helpers walk JSON nodes, deserialize JSON, hand out
 * empty typed collections and wrap Lua functions as Action.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using SimpleJSON;

namespace Saga
{
    using SLua;

    public class LuaBridge : Singleton<LuaBridge>
    {
        public LuaBridge()
        {
        }
        #region for lua

        /// <summary>
        /// new を実行し、Accessorへ登録します。
        /// </summary>
        /// <param name="_namespace">名前空間</param>
        /// <param name="_type">クラス名(省略時はSagaを検索します)</param>
        /// <param name="_args">引数テーブル(省略可能)</param>
        /// <returns>生成されたクラスのインスタンス(マネージエリアに保持)</returns>
        public object New(string _namespace, string _type, LuaTable _args)
        {
            // An unknown name gives a null type, which makes CreateInstance throw
            // ArgumentNullException. Otherwise Activator picks the constructor that matches the
            // runtime types of the flattened arguments.
            Type type = GetType(_namespace, _type);
            if (_args == null)
            {
                return Activator.CreateInstance(type);
            }
            else
            {
                // Table values become constructor arguments in table order; a string such as
                // "5to_i" arrives as the int 5.
                var args = (_args as LuaTable).ToObjectArray();
                return Activator.CreateInstance(type, args);
            }
        }

        /// <summary>
        /// The shorter overloads pass a null argument table and, where the namespace is omitted,
        /// use Saga.
        /// </summary>
        public object New(string _namespace, string _type)
        {
            return New(_namespace, _type, null);
        }

        public object New(string _type, LuaTable _args)
        {
            return New("Saga", _type, _args);
        }

        public object New(string _type)
        {
            return New("Saga", _type, null);
        }

        /// <summary>
        /// 指定したオブジェクトに対し、指定したメソッドを実行します。
        /// </summary>
        /// <param name="_object">インスタンス</param>
        /// <param name="_method">メソッド名(アクセッサに登録されている必要があります)</param>
        /// <param name="_args">引数テーブル(省略可能)</param>
        /// <returns>返却値(ない場合はnull、int等)</returns>
        public object Call(object _object, string _method, LuaTable _args)
        {
            Type type = _object.GetType();
            // The lookup is by name among public instance methods, inherited ones included. An
            // overloaded name makes GetMethod throw AmbiguousMatchException and needs the overload
            // that takes _types. An unknown name gives null.
            MethodInfo methodInfo = type.GetMethod(_method, (BindingFlags.InvokeMethod | BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance));
            if (_args == null)
            {
                // Without a table the method is invoked with zero arguments.
                object result = methodInfo.Invoke(_object, new object[] { });
                return result;
            }
            else
            {
                object[] args = (_args as LuaTable).ToObjectArray();
                object result = methodInfo.Invoke(_object, args);
                return result;
            }
        }

        /// <summary>
        /// 指定したオブジェクトに対し、指定したメソッドを実行します。
        /// </summary>
        /// <param name="_object">インスタンス</param>
        /// <param name="_method">メソッド名(アクセッサに登録されている必要があります)</param>
        /// <param name="_args">引数テーブル(省略可能)</param>
        /// <param name="_types">引数タイプテーブル(省略可能)</param>
        /// <returns>返却値(ない場合はnull、int等)</returns>
        public object Call(object _object, string _method, LuaTable _args, LuaTable _types)
        {
            Type type = _object.GetType();
            // _types lists one type name per argument, in the same order, and selects the overload
            // by exact signature.
            object[] typeArr = (_types as LuaTable).ToObjectArray();
            object[] args = _args == null ? new object[] { } : (_args as LuaTable).ToObjectArray();

            Type[] types = new Type[typeArr.Length];
            for (int i = 0; i < typeArr.Length; ++i)
            {
                string ts = typeArr[i].ToString();
                Type t = Type.GetType(ts);
                // Names that Type.GetType cannot resolve are read as Namespace.Class.NestedType,
                // three dot-separated parts, and resolved through GetNestedType.
                if (t == null)
                {
                    // 文字列引数がenumの場合
                    string[] ss = ts.Split('.');
                    t = GetNestedType(ss[0], ss[1], ss[2]);
                    // For an enum, the Lua number is replaced by the matching member: if a nested
                    // enum's member with value 2 is named B, argument 2 becomes B of that enum
                    // type. A non-enum nested type leaves the argument untouched.
                    if (t.IsEnum)
                    {
                        string nm = Enum.GetName(t, args[i].ToInt());
                        args[i] = Enum.Parse(t, nm, false);
                    }
                }
                types[i] = t;
            }

            // GetMethod with a type array matches public methods only.
            MethodInfo methodInfo = type.GetMethod(_method, types);
            object result = methodInfo.Invoke(_object, args);
            return result;
        }

        public object Call(object _object, string _method)
        {
            return Call(_object, _method, null);
        }

        /// <summary>
        /// 指定したクラスのインスタンスに対し、指定したメソッドを実行します。
        /// </summary>
        /// <param name="_namespace">名前空間</param>
        /// <param name="_type">クラス名</param>
        /// <param name="_method">メソッド名(アクセッサに登録されている必要があります)</param>
        /// <param name="_args">引数テーブル(省略可能)</param>
        /// <returns>返却値(ない場合はnull、int等)</returns>
        public object CallStatic(string _namespace, string _type, string _method, LuaTable _args)
        {
            // InvokeMember binds among public static members, including inherited ones through
            // FlattenHierarchy, and the default binder picks an overload from the argument types.
            BindingFlags bf = BindingFlags.InvokeMethod | BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static;

            Type type = GetType(_namespace, _type);
            
            if (_args == null)
            {
                object result = type.InvokeMember(_method, bf, null, null, new object[] { });
                return result;
            }
            else
            {
                object[] args = (_args as LuaTable).ToObjectArray();
                object result = type.InvokeMember(_method, bf, null, null, args);
                return result;
            }
        }

        public object CallStatic(string _type, string _method, LuaTable _args)
        {
            return CallStatic("Saga", _type, _method, _args);
        }

        public object CallStatic(string _type, string _method)
        {
            return CallStatic(_type, _method, null);
        }

        /// <summary>指定したオブジェクトのプロパティ値を取得します。</summary>
        /// <param name="_object">インスタンス</param>
        /// <param name="_propName">プロパティ名</param>
        /// <returns>値</returns>
        public object GetProperty(object _object, string _propName)
        {
            Type type = _object.GetType();
            // Public instance properties are tried first. When none has the name, a public field
            // of that name is read instead.
            PropertyInfo propInfo = type.GetProperty(_propName, (BindingFlags.GetProperty | BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance));
            if (propInfo != null)
            {
                return propInfo.GetGetMethod().Invoke(_object, null);
            }
            FieldInfo fieldInfo = type.GetField(_propName, (BindingFlags.GetField | BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance));
            return fieldInfo.GetValue(_object);
        }


        /// <summary>指定したクラスのプロパティ値を取得します。</summary>
        /// <param name="_namespace">名前空間</param>
        /// <param name="_type">クラス名</param>
        /// <param name="_propName">プロパティ名</param>
        /// <returns>値</returns>
        public object GetStaticProperty(string _namespace, string _type, string _propName)
        {
            Type type = GetType(_namespace, _type);
            // Only static properties are searched here; static fields are not read.
            PropertyInfo propInfo = type.GetProperty(_propName, (BindingFlags.GetProperty | BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static));
            return propInfo.GetGetMethod().Invoke(null, null);
        }

        public object GetStaticProperty(string _type, string _propName)
        {
            return GetStaticProperty("Saga", _type, _propName);
        }

        /// <summary>
        /// Enumの値を判定します。
        /// </summary>
        public object ParseEnum(string _nameSpace, string _classType, string _enumType, string _name)
        {
            // Parsing is case-sensitive and by member name, so "Idle" resolves only if the enum
            // has a member spelled exactly that way.
            Type type = GetNestedType(_nameSpace, _classType, _enumType);
            return Enum.Parse(type, _name, false);
        }

        private Type GetType(string _namespace, string _type)
        {
            string typeName = string.Format("{0}.{1}", _namespace, _type);
            // Type.GetType with a namespace-qualified name alone searches the calling assembly and
            // mscorlib. The fallback below covers the UnityEngine namespace only; any other
            // unresolved namespace yields null.
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            string AssemblyName = string.Empty;

            switch (_namespace)
            {
                case "UnityEngine":
                    AssemblyName = "UnityEngine";
                    break;
                default:
                    return null;
            }

            // Looks the same qualified name up in the UnityEngine assembly.
            type = UnityEngine.Types.GetType(typeName, AssemblyName);
            
            return type;
        }

        private Type GetNestedType(string _nameSpace, string _type, string _nestType)
        {
            Type type = GetType(_nameSpace, _type);
            // GetNestedType with a name alone finds public nested types only.
            Type nestedType = type.GetNestedType(_nestType);
            return nestedType;
        }

        #region DataMiner

        public JSONNode AccessNode(JSONNode _node, string _path)
        {
            JSONNode node = _node;
            // The path is split on '/' and indexed one segment at a time, so "player/items/0"
            // reads node["player"]["items"]["0"]. An empty path becomes a single empty segment.
            string[] paths = _path.Split('/');
            foreach (string path in paths)
            {
                node = node[path];
            }

            return node;
        }
        #endregion

        #region Json

        public object JsonDeserialize(string _json)
        {
            // Uses MiniJSON's Json.Deserialize, separate from the SimpleJSON nodes that AccessNode
            // walks.
            return Json.Deserialize(_json);
        }

        /// <summary>
        /// Empty typed collections for Lua code that has to pass concrete generic types into .NET
        /// members.
        /// </summary>
        public Dictionary<object, object> NewDictOO()
        {
            return new Dictionary<object, object>();
        }

        public Dictionary<string, object> NewDictSO()
        {
            return new Dictionary<string, object>();
        }

        public Dictionary<string, int> NewDictSI()
        {
            return new Dictionary<string, int>();
        }

        public Dictionary<string, string> NewDictSS()
        {
            return new Dictionary<string, string>();
        }

        public void AddDictInt(IDictionary _dict, object _key, object _val)
        {
            // The value goes through ToInt before Add, so a Lua number is stored as an int; the
            // dictionary's own key and value types still apply.
            _dict.Add(_key, _val.ToInt());
        }

        public List<object> NewListO()
        {
            return new List<object>();
        }

        public List<string> NewListS()
        {
            return new List<string>();
        }

        public List<int> NewLlstI()
        {
            return new List<int>();
        }

        public void AddListInt(IList _list, object _val)
        {
            // Same ToInt conversion as AddDictInt, for lists.
            _list.Add(_val.ToInt());
        }

        #endregion

        #region Action

        public Action GetAction(LuaFunction _fnc)
        {
            // The returned Action calls the Lua function with no arguments each time it runs and
            // discards the result.
            return () =>
            {
                Singleton<LuaManager>.instance.CallFunction(_fnc, null);
            };
        }

        #endregion

        #region Alm

        private static Dictionary<string, int> alm;

        #endregion
        #endregion
    }
}
