/*
 * Binds Saga.Network into Lua through SLua, so scripts can create or fetch the network object,
 * call its setup and packet-handler methods, and read or set its session and server flags. Each
 * callback pulls its arguments from the Lua stack and pushes any result back. Failures are turned
 * into Lua errors. reg builds the "Saga.Network" type table with Toad.ThreadHandlerBehaviour as
 * its base type, and it registers Instance as a static property while the other members are
 * instance members.
 */
using System;

using SLua;
using LuaInterface;
using Saga;
public class Lua_Saga_Network : LuaObject
{
    /// <summary>
    /// Called when Lua invokes Saga.Network(...) as a constructor. It pushes one newly built object
    /// without reading any arguments.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int constructor(IntPtr l)
    {
        try
        {
            var ret = new Saga.Network();
            pushValue(l,ret);
            return 1;
        }
        catch (Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int ParameterInitialization(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            // Takes no arguments beyond the receiver and pushes no result.
            self.ParameterInitialization();
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int RegisterPacketHandler(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            Saga.SessionBase.EventHandler a1;
            // LuaDelegation wraps the Lua function at slot 2 as a Saga.SessionBase.EventHandler,
            // so C# code can invoke it when packets arrive.
            LuaDelegation.checkDelegate(l,2,out a1);
            self.RegisterPacketHandler(a1);
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int UnregisterPacketHandler(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            Saga.SessionBase.EventHandler a1;
            // The Lua function is converted to a delegate again here. Whether it matches the
            // earlier registration is decided by Saga.Network's own removal logic.
            LuaDelegation.checkDelegate(l,2,out a1);
            self.UnregisterPacketHandler(a1);
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int ReplaceGameServerURI(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int SaveGameServerURI(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            System.String a1;
            checkType(l,2,out a1);
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int SaveAdminServerURI(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            System.String a1;
            checkType(l,2,out a1);
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_errorNotification(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            System.Action v;
            // checkDelegate returns an operation code along with the delegate, which lets one
            // setter handle plain assignment as well as adding and removing handlers.
            int op=LuaDelegation.checkDelegate(l,2,out v);
            // With op 0, the new delegate replaces every existing handler; op 1 appends it and op
            // 2 removes it. Any other code leaves errorNotification unchanged.
            if(op==0) self.errorNotification=v;
            else if(op==1) self.errorNotification+=v;
            else if(op==2) self.errorNotification-=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_GameServer(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            // Pushes whatever object GameServer returns. ConnectBattleServer and AuthServer below
            // follow the same read-only pattern.
            pushValue(l,self.GameServer);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_ConnectBattleServer(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            pushValue(l,self.ConnectBattleServer);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_AuthServer(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            pushValue(l,self.AuthServer);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_IsSessionFail(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            pushValue(l,self.IsSessionFail);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_IsSessionFail(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            System.Boolean v;
            checkType(l,2,out v);
            // Scripts can set this flag, and IsLinkSessionFail and IsServerMaintenance below work
            // the same way. The value is converted to bool from slot 2.
            self.IsSessionFail=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_IsLinkSessionFail(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            pushValue(l,self.IsLinkSessionFail);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_IsLinkSessionFail(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            System.Boolean v;
            checkType(l,2,out v);
            self.IsLinkSessionFail=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_IsServerMaintenance(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            pushValue(l,self.IsServerMaintenance);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_IsServerMaintenance(IntPtr l)
    {
        try
        {
            Saga.Network self=(Saga.Network)checkSelf(l);
            System.Boolean v;
            checkType(l,2,out v);
            self.IsServerMaintenance=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_Instance(IntPtr l)
    {
        try
        {
            // No checkSelf call, because Instance is read from the type itself and so needs no
            // receiver on the stack.
            pushValue(l,Saga.Network.Instance);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    /// <summary>
    /// Follows the same order as the message binding: open the type table, add the members, then
    /// create the metatable. Adding a member after createTypeMetatable would happen outside that
    /// setup.
    /// </summary>
    public static void reg(IntPtr l)
    {
        getTypeTable(l,"Saga.Network");
        addMember(l,ParameterInitialization);
        addMember(l,RegisterPacketHandler);
        addMember(l,UnregisterPacketHandler);
        addMember(l,ReplaceGameServerURI);
        addMember(l,SaveGameServerURI);
        addMember(l,SaveAdminServerURI);
        // Only a setter is registered, so Lua can assign or adjust errorNotification but cannot
        // read it back.
        addMember(l,"errorNotification",null,set_errorNotification,true);
        addMember(l,"GameServer",get_GameServer,null,true);
        addMember(l,"ConnectBattleServer",get_ConnectBattleServer,null,true);
        addMember(l,"AuthServer",get_AuthServer,null,true);
        addMember(l,"IsSessionFail",get_IsSessionFail,set_IsSessionFail,true);
        addMember(l,"IsLinkSessionFail",get_IsLinkSessionFail,set_IsLinkSessionFail,true);
        addMember(l,"IsServerMaintenance",get_IsServerMaintenance,set_IsServerMaintenance,true);
        // The false flag registers Instance as a static property, read from the type
        // (Saga.Network.Instance) rather than from an object.
        addMember(l,"Instance",get_Instance,null,false);
        // Passing the constructor lets Lua create instances. Passing
        // typeof(Toad.ThreadHandlerBehaviour) as the base type links this metatable to that type's
        // binding for member lookup.
        createTypeMetatable(l,constructor, typeof(Saga.Network),typeof(Toad.ThreadHandlerBehaviour));
    }
}
