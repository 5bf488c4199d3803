/*
 * Base class for MonoBehaviours driven by a Lua script. SetUpLua asks LuaManager for a function
 * table built from scriptName, this component and the GameObjects assigned in the Inspector. It
 * keeps the lifecycle handlers it finds and registers any packet-to-handler map for network
 * notifications. The protected Lua* methods forward to those handlers, and LuaCall invokes any
 * named function through a per-name cache. Dispose unregisters the component and removes the
 * script from LuaManager. SetUpLua has to run before the Lua* methods or LuaCall can reach the
 * script.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// LuaMonoBehaiour の親クラス
/// </summary>
namespace Saga
{
    using SLua;

    public abstract class LuaBaseBehaviour : MonoBehaviour, IDisposable, NotifyHandler.INotifyListener, LuaManager.INetworkListener
    {
        /// <summary>
        /// クラスの初期化で設定された
        /// ScriptName、Fields を保持する
        /// </summary>
        [Serializable]
        protected class Field
        {
            /// <summary>
            /// Name the GameObject is exposed under to the script. SetUpLua leaves out a field with
            /// an empty or null key or a null value.
            /// </summary>
            public string key;
            public GameObject value;
        }

        /// <summary>
        /// 対応する lua スクリプトの名前
        /// Assets/Resources 以下のパスで指定する
        /// </summary>
        [SerializeField]
        protected string scriptName = LuaManager.LUA_BYTES_ROOT;
        
        /// <summary>
        /// Inspector で設定できる Lua から取れるパラメータ
        /// </summary>
        [SerializeField]
        protected List<Field> fields = new List<Field>();

        protected LuaBaseBehaviour()
        {
        }

        /// <summary>
        /// lua と MonoBehaviour の紐付け
        /// </summary>
        protected void SetUpLua()
        {
            // スクリプトテンプレートがないなら終了
            if (!Singleton<LuaManager>.Instance.IsTemplateCached(scriptName))
            {
                // Without a cached template nothing is bound: every handler stays null and the
                // Lua* methods do nothing.
                return;
            }

            Dictionary<string, GameObject> expFields = new Dictionary<string, GameObject>();

            foreach (Field f in fields)
            {
                if (f.key == string.Empty || f.key == null
                    || f.value == null)
                {
                    continue;
                }
                // Keys go into a Dictionary, so two fields with the same key make Add throw
                // ArgumentException and stop the setup.
                expFields.Add(f.key, f.value);
            }

            // The table is bound to this component and the collected fields; the handler lookups
            // below and LuaCall both read from it.
            functionTable = Singleton<LuaManager>.Instance.GetFunctionTable(scriptName, this, expFields);

            // 関数テーブルからイベントハンドラを取得する
            luaAwake = Singleton<LuaManager>.Instance.GetFunction(functionTable, "Awake");
            luaStart = Singleton<LuaManager>.Instance.GetFunction(functionTable, "Start");
            luaUpdate = Singleton<LuaManager>.Instance.GetFunction(functionTable, "Update");
            luaOnEnable = Singleton<LuaManager>.Instance.GetFunction(functionTable, "OnEnable");
            luaOnDisable = Singleton<LuaManager>.Instance.GetFunction(functionTable, "OnDisable");
            luaOnDestroy = Singleton<LuaManager>.Instance.GetFunction(functionTable, "OnDestroy");
            luaDispose = Singleton<LuaManager>.Instance.GetFunction(functionTable, "Dispose");

            // パケットディスパッチャ
            LuaTable packetDispatchDict = functionTable["PacketDispatch"] as LuaTable;
            // A PacketDispatch table in the script maps packet numbers to handler names. For
            // example, key 3 with value "OnData" becomes entry 3 mapped to "OnData", and the whole
            // map is registered with LuaManager for this listener.
            if (packetDispatchDict != null)
            {
                Dictionary<int, string> dispatchDict = new Dictionary<int, string>();
                foreach (LuaTable.TablePair pair in packetDispatchDict)
                {
                    dispatchDict.Add(pair.key.ToInt(), pair.value.ToString());
                }
                Singleton<LuaManager>.Instance.RegisterNetworkNotify(this, dispatchDict);
            }
        }

        #region LuaFunctions

        /// <summary>
        /// functionTableのAwakeを呼ぶ
        /// </summary>
        protected void LuaAwake()
        {
            // Each Lua* wrapper calls its handler with no arguments and does nothing while the
            // handle is null.
            if (luaAwake != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaAwake, null);
            }
        }

        /// <summary>
        /// functionTableのStartを呼ぶ
        /// </summary>
        protected void LuaStart()
        {
            if (luaStart != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaStart, null);
            }
        }

        /// <summary>
        /// functionTableのUpdateを呼ぶ
        /// </summary>
        protected void LuaUpdate()
        {
            if (luaUpdate != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaUpdate, null);
            }
        }

        /// <summary>
        /// functionTableのOnEnableを呼ぶ
        /// </summary>
        protected void LuaOnEnable()
        {
            if (luaOnEnable != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaOnEnable, null);
            }
        }

        /// <summary>
        /// functionTableのOnDisableを呼ぶ
        /// </summary>
        protected void LuaOnDisable()
        {
            if (luaOnDisable != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaOnDisable, null);
            }
        }

        /// <summary>
        /// functionTableのOnDestroyを呼ぶ
        /// </summary>
        protected void LuaOnDestroy()
        {
            if (luaOnDestroy != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaOnDestroy, null);
            }
        }

        /// <summary>
        /// functionTableのDisposeを呼ぶ
        /// </summary>
        protected void LuaDispose()
        {
            if (luaDispose != null)
            {
                Singleton<LuaManager>.Instance.CallFunction(luaDispose, null);
            }
        }
        #endregion

        /// <summary>
        /// Lua=>.NET 委譲用のメソッド
        /// </summary>
        /// <param name="_method">メソッド名</param>
        /// <param name="_args">引数</param>
        public object LuaCall(string _method, params object[] _args)
        {
            LuaFunction luaMethod;
            // TryGetValue leaves luaMethod null on a miss, which falls through to a lookup in the
            // function table.
            functionCache.TryGetValue(_method, out luaMethod);
            if (luaMethod == null)
            {
                luaMethod = Singleton<LuaManager>.Instance.GetFunction(functionTable, _method);
                // A name that is not found is not cached, so each later call looks it up again and
                // gets null.
                if (luaMethod == null)
                {
                    return null;
                }
                // Found functions are cached by name so that repeated calls skip the table lookup;
                // the arguments are passed through unchanged.
                functionCache.Add(_method, luaMethod);
            }

            return Singleton<LuaManager>.Instance.CallFunction(luaMethod, _args);
        }

        virtual public void Dispose()
        {
            // Undoes what SetUpLua registered: the packet listener and the script entry for
            // scriptName.
            Singleton<LuaManager>.Instance.UnRegisterNetworkNotify(this);
            Singleton<LuaManager>.Instance.RemoveScript(scriptName);
        }

        #region PRIVATE_MEMBER_VARIABLES

        private LuaTable functionTable = null;

        private Dictionary<string, LuaFunction> functionCache = new Dictionary<string, LuaFunction>();

        private LuaFunction luaAwake = null;
        private LuaFunction luaStart = null;
        private LuaFunction luaUpdate = null;
        private LuaFunction luaOnEnable = null;
        private LuaFunction luaOnDisable = null;
        private LuaFunction luaOnDestroy = null;
        private LuaFunction luaDispose = null;

        private LuaTable packetDispatch = null;
        #endregion
    }
}
