using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	using SLua;

	/// <summary>
	/// Holds the one Lua state of the game and the compiled scripts (templates) by name. A script
	/// is run once per behaviour that binds it: it gets the behaviour and its inspector fields as
	/// its arguments (local owner, fields = ...) and returns the behaviour's function table. It also
	/// routes the packets that reach Network to the Lua functions named in a script's PacketDispatch
	/// table.
	/// </summary>
	public class LuaManager : Singleton<LuaManager>
	{
		/// <summary>
		/// A behaviour whose script handles packets: LuaManager calls its Lua function by name with
		/// the received message.
		/// </summary>
		public interface INetworkListener
		{
			object LuaCall(string _method, params object[] _args);
		}

		/// <summary>
		/// Folder of the Lua scripts, under Resources or in the asset bundles (TutorialCore).
		/// </summary>
		public const string LUA_BYTES_ROOT = "Lua/";

		/// <summary>
		/// Script of a scene main behaviour; {0} is the scene name.
		/// </summary>
		public const string SCENE_MAIN_PATH = LUA_BYTES_ROOT + "Scenes/{0}";

		private LuaState luaState = null;

		/// <summary>
		/// Lua function that compiles a chunk without running it: load(bytes, "@" .. name).
		/// </summary>
		private LuaFunction compiler = null;

		private Dictionary<string, LuaFunction> templates = new Dictionary<string, LuaFunction>();

		private Dictionary<INetworkListener, Dictionary<int, string>> networkListeners = new Dictionary<INetworkListener, Dictionary<int, string>>();

		private SessionBase.EventHandler packetHandler = null;

		/// <summary>
		/// The Network the packet handler was registered with; a new Network needs it again.
		/// </summary>
		private Network registeredNetwork = null;

		public LuaManager()
		{
		}

		/// <summary>
		/// Starts the Lua state (once) and registers the bindings of Saga.Network, Saga.Message and
		/// Saga.PacketConst in it, and the global LuaBridge. SceneManager.InitializeLua waits on this.
		/// </summary>
		public IEnumerator Initialize()
		{
			this.SetUpState();
			yield break;
		}

		/// <summary>
		/// Whether the script is ready to bind. A script not added yet is looked up under Resources
		/// by its name and compiled when found.
		/// </summary>
		public bool IsTemplateCached(string _name)
		{
			if (string.IsNullOrEmpty(_name))
			{
				return false;
			}
			if (this.templates.ContainsKey(_name))
			{
				return true;
			}

			TextAsset asset = Resources.Load<TextAsset>(_name);
			if (asset == null || asset.bytes == null || asset.bytes.Length == 0)
			{
				return false;
			}
			this.AddScript(_name, asset.bytes);
			return true;
		}

		/// <summary>
		/// Compiles the script (Lua source, UTF-8, or compiled Lua) and keeps it under the name,
		/// replacing a script of the same name. A syntax error throws.
		/// </summary>
		public void AddScript(string _name, byte[] _bytes)
		{
			this.SetUpState();

			if (_bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF)
			{
				byte[] rest = new byte[_bytes.Length - 3];
				Array.Copy(_bytes, 3, rest, 0, rest.Length);
				_bytes = rest;
			}

			object result = this.compiler.call(_bytes, _name);
			LuaFunction template = result as LuaFunction;
			if (template == null)
			{
				object[] results = result as object[];
				string message = results != null && results.Length > 1 ? Convert.ToString(results[1]) : "no chunk";
				throw new InvalidOperationException("Lua script " + _name + ": " + message);
			}

			this.RemoveScript(_name);
			this.templates.Add(_name, template);
		}

		/// <summary>
		/// Forgets the script. Function tables made from it stay usable. An unknown name is ignored.
		/// </summary>
		public void RemoveScript(string _name)
		{
			LuaFunction template;
			if (_name == null || !this.templates.TryGetValue(_name, out template))
			{
				return;
			}
			this.templates.Remove(_name);
			template.Dispose();
		}

		/// <summary>
		/// Runs the script for the owner and returns the function table it gives back (an empty
		/// table when it returns none). Null when the script is not cached.
		/// </summary>
		public LuaTable GetFunctionTable(string _name, LuaBaseBehaviour _owner, Dictionary<string, GameObject> _fields)
		{
			LuaFunction template;
			if (_name == null || !this.templates.TryGetValue(_name, out template))
			{
				return null;
			}

			object result = template.call(_owner, _fields);
			object[] results = result as object[];
			LuaTable table = (results != null ? results[0] : result) as LuaTable;
			if (table == null)
			{
				table = this.luaState.DoString("return {}") as LuaTable;
			}
			return table;
		}

		/// <summary>
		/// The function of that name in the table, or null (also for a null table).
		/// </summary>
		public LuaFunction GetFunction(LuaTable _table, string _name)
		{
			if (_table == null)
			{
				return null;
			}
			return _table[_name] as LuaFunction;
		}

		/// <summary>
		/// Calls the Lua function. Returns null, its one result, or an object[] of its results.
		/// </summary>
		public object CallFunction(LuaFunction _function, object[] _args)
		{
			if (_function == null)
			{
				return null;
			}
			return _function.call(_args);
		}

		/// <summary>
		/// Runs Lua source text and returns what it returns.
		/// </summary>
		public object DoString(string _chunk)
		{
			this.SetUpState();
			return this.luaState.DoString(_chunk);
		}

		/// <summary>
		/// Hands each packet whose type is a key of _dispatch to the listener's Lua function named by
		/// the value. A second registration of the listener replaces the first.
		/// </summary>
		public void RegisterNetworkNotify(INetworkListener _listener, Dictionary<int, string> _dispatch)
		{
			this.networkListeners[_listener] = _dispatch;

			Network network = Network.Instance;
			if (this.registeredNetwork != network)
			{
				if (this.packetHandler == null)
				{
					this.packetHandler = this.DispatchPacket;
				}
				network.RegisterPacketHandler(this.packetHandler);
				this.registeredNetwork = network;
			}
		}

		/// <summary>
		/// Stops handing packets to the listener. An unknown listener is ignored.
		/// </summary>
		public void UnRegisterNetworkNotify(INetworkListener _listener)
		{
			if (_listener == null)
			{
				return;
			}
			this.networkListeners.Remove(_listener);
		}

		private void DispatchPacket(IMessage _msg)
		{
			if (this.networkListeners.Count == 0)
			{
				return;
			}

			List<KeyValuePair<INetworkListener, Dictionary<int, string>>> listeners = new List<KeyValuePair<INetworkListener, Dictionary<int, string>>>(this.networkListeners);
			foreach (var listener in listeners)
			{
				string method;
				if (!listener.Value.TryGetValue(_msg.PacketType, out method))
				{
					continue;
				}
				// An earlier handler of this packet may have unregistered it.
				if (!this.networkListeners.ContainsKey(listener.Key))
				{
					continue;
				}
				try
				{
					listener.Key.LuaCall(method, _msg);
				}
				catch (Exception e)
				{
					// One failing script does not keep the packet from the other handlers.
					Debug.LogException(e);
				}
			}
		}

		private void SetUpState()
		{
			if (this.luaState != null)
			{
				return;
			}

			this.luaState = new LuaState();
			Lua_Saga_Network.reg(this.luaState.L);
			Lua_Saga_Message.reg(this.luaState.L);
			Lua_Saga_PacketConst.reg(this.luaState.L);
			// The scripts' reflection helper (LuaBridge:CallStatic("Saga", "SceneManager", ...)).
			this.luaState["LuaBridge"] = Singleton<LuaBridge>.Instance;

			this.compiler = this.luaState.DoString("return function(_bytes, _name) return load(_bytes, '@' .. _name) end", "LuaManager") as LuaFunction;
		}
	}
}
