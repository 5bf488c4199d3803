/*
 * Concrete Lua-driven component that forwards each Unity lifecycle event to the matching Lua
 * handler.
 */
using System;

using Saga;

/// <summary>
/// .NET 拡張用のクラス
/// </summary>
namespace Saga
{
    public class LuaMonoBehaviour : LuaBaseBehaviour, IDisposable
    {
        public LuaMonoBehaviour()
        {

        }

        private void Awake()
        {
            // Binding must come first so that the Lua Awake handler exists when LuaAwake runs; the
            // component is then registered with SceneManager for disposal.
            SetUpLua();
            LuaAwake();

            SceneManager.Instance.SetDisposable(this);
        }

        private void Start()
        {
            LuaStart();
        }

        private void Update()
        {
            LuaUpdate();
        }

        private void OnEnable()
        {
            LuaOnEnable();
        }

        private void OnDisable()
        {
            LuaOnDisable();
        }

        private void OnDestroy()
        {
            LuaOnDestroy();
        }

        override public void Dispose()
        {
            // The script's own Dispose runs before the base class removes the script.
            LuaDispose();
            base.Dispose();
        }
    }
}
