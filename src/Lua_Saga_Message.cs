/*
 * Exposes Saga.Message to Lua scripts through SLua. The static Factory_s callback builds a message
 * from a byte array, and the paired get_/set_ callbacks read or write one property of the
 * instance. reg then binds all of these into the "Saga.Message" type table. Every callback returns
 * how many values it left on the Lua stack, and any .NET exception is raised as a Lua error
 * instead of crossing back into native code.
 */
using System;

using SLua;
using LuaInterface;
using System.Collections.Generic;
using Saga;
public class Lua_Saga_Message : LuaObject
{
    /// <summary>
    /// Static entry point with no receiver, so its only argument sits at stack slot 1 rather than
    /// slot 2. It pushes the one message that Saga.Message.Factory returns.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int Factory_s(IntPtr l)
    {
        try
        {
                byte[] a1;
                // Converts the Lua argument to byte[]; if the slot holds an incompatible type,
                // checkType throws and the catch block reports it.
                checkType(l, 1, out a1);
            var ret = Saga.Message.Factory(a1);
            pushValue(l,ret);
            return 1;
        }
        catch (Exception e)
        {
            // e.ToString() carries the exception type, message and stack trace into the Lua error
            // text. The following return 0 only satisfies the int return type, reporting no
            // results.
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_PacketData(IntPtr l)
    {
        try
        {
            // For instance members, checkSelf reads slot 1 (the Lua object the member was called
            // on) and the cast fails if it is not a Saga.Message.
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.PacketData);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_PacketType(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.PacketType);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_PacketType(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.Int32 v;
            // Setters receive the object at slot 1 and the assigned value at slot 2, as in Lua's
            // obj.PacketType = v.
            checkType(l,2,out v);
            self.PacketType=v;
            // A setter pushes nothing, so it reports zero results.
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_MessageData(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.MessageData);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_MessageData(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.Collections.Generic.Dictionary<System.String,System.Object> v;
            // A Lua value is converted to Dictionary<string, object> here, so the script must pass
            // something checkType can turn into that dictionary type.
            checkType(l,2,out v);
            self.MessageData=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_JsonMessage(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.JsonMessage);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_JsonMessage(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.String v;
            checkType(l,2,out v);
            self.JsonMessage=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_StateCode(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.StateCode);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_StateCode(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.Int32 v;
            checkType(l,2,out v);
            self.StateCode=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_IsStateOK(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.IsStateOK);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_IsStateOK(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.Boolean v;
            checkType(l,2,out v);
            self.IsStateOK=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_TimeOutSecond(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.TimeOutSecond);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_TimeOutSecond(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.Int32 v;
            checkType(l,2,out v);
            self.TimeOutSecond=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_TimeOutStartTime(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.TimeOutStartTime);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_TimeOutStartTime(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.DateTime v;
            // DateTime is a struct, so it is read with checkValueType rather than the checkType
            // overloads used for the other properties.
            checkValueType(l,2,out v);
            self.TimeOutStartTime=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_SequenceID(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.SequenceID);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_SendState(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.SendState);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int set_SendState(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            System.Int32 v;
            checkType(l,2,out v);
            self.SendState=v;
            return 0;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_JsonEncoded(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.JsonEncoded);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static public int get_Packet(IntPtr l)
    {
        try
        {
            Saga.Message self=(Saga.Message)checkSelf(l);
            pushValue(l,self.Packet);
            return 1;
        }
        catch(Exception e)
        {
            LuaDLL.luaL_error(l, e.ToString());
            return 0;
        }
    }
    /// <summary>
    /// Must run with the Lua state ready for getTypeTable, because each addMember call writes into
    /// the table it leaves open. createTypeMetatable then finishes the type, so every member has to
    /// be added between those two calls.
    /// </summary>
    public static void reg(IntPtr l)
    {
        getTypeTable(l,"Saga.Message");
        // Registered without a property name, so Lua calls it as a function on the type:
        // Saga.Message.Factory(bytes).
        addMember(l,Factory_s);
        // A null setter makes PacketData read-only from Lua; SequenceID, JsonEncoded and Packet
        // below are registered the same way. The final true marks each entry as an instance
        // member.
        addMember(l,"PacketData",get_PacketData,null,true);
        addMember(l,"PacketType",get_PacketType,set_PacketType,true);
        addMember(l,"MessageData",get_MessageData,set_MessageData,true);
        addMember(l,"JsonMessage",get_JsonMessage,set_JsonMessage,true);
        addMember(l,"StateCode",get_StateCode,set_StateCode,true);
        addMember(l,"IsStateOK",get_IsStateOK,set_IsStateOK,true);
        addMember(l,"TimeOutSecond",get_TimeOutSecond,set_TimeOutSecond,true);
        addMember(l,"TimeOutStartTime",get_TimeOutStartTime,set_TimeOutStartTime,true);
        addMember(l,"SequenceID",get_SequenceID,null,true);
        addMember(l,"SendState",get_SendState,set_SendState,true);
        addMember(l,"JsonEncoded",get_JsonEncoded,null,true);
        addMember(l,"Packet",get_Packet,null,true);
        // A null constructor means Lua scripts cannot call Saga.Message() directly, so they get
        // instances from Factory or from C# code that pushes them.
        createTypeMetatable(l,null, typeof(Saga.Message));
    }
}
