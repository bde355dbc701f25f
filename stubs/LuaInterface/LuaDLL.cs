// Stand-in for uLua's LuaInterface.LuaDLL (the Lua C API as the game calls it), handed on to the
// real Lua 5.4 of the KeraLua package. Lua 5.1-era calls are mapped onto 5.4; numbers that hold a
// whole value are pushed as 5.4 integers so that Lua prints them as 5.1 did ("3", not "3.0").
// luaopen_bit / luaopen_cjson / luaopen_protobuf_c stand in for the game's native C modules
// (see NativeModules.cs).
using System;
using KLua = KeraLua.Lua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    public enum LuaGCOptions
    {
        LUA_GCCOLLECT = 2,
        LUA_GCCOUNT = 3,
    }

    // Marks the static methods that native code calls back (AOT hint in the game); nothing to do here.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t)
        {
        }
    }

    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L)
        {
            return KLua.FromIntPtr(L).GetTop();
        }

        public static void lua_settop(IntPtr L, int top)
        {
            KLua.FromIntPtr(L).SetTop(top);
        }

        public static void lua_pop(IntPtr L, int n)
        {
            KLua.FromIntPtr(L).Pop(n);
        }

        public static void lua_newtable(IntPtr L)
        {
            KLua.FromIntPtr(L).NewTable();
        }

        public static void lua_rawset(IntPtr L, int index)
        {
            KLua.FromIntPtr(L).RawSet(index);
        }

        public static void lua_setglobal(IntPtr L, string name)
        {
            KLua.FromIntPtr(L).SetGlobal(name);
        }

        public static void lua_pushnil(IntPtr L)
        {
            KLua.FromIntPtr(L).PushNil();
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            KLua.FromIntPtr(L).PushBoolean(value);
        }

        public static void lua_pushinteger(IntPtr L, long value)
        {
            KLua.FromIntPtr(L).PushInteger(value);
        }

        public static void lua_pushnumber(IntPtr L, double value)
        {
            ObjectTranslator.PushNumber(KLua.FromIntPtr(L), value);
        }

        public static void lua_pushstring(IntPtr L, string value)
        {
            ObjectTranslator.PushString(KLua.FromIntPtr(L), value);
        }

        public static int lua_gc(IntPtr L, LuaGCOptions what, int data)
        {
            return KLua.FromIntPtr(L).GarbageCollector((KeraLua.LuaGC)what, data);
        }

        public static int luaopen_bit(IntPtr L)
        {
            return NativeModules.OpenBit(L);
        }

        public static int luaopen_cjson(IntPtr L)
        {
            return NativeModules.OpenCJson(L);
        }

        public static int luaopen_protobuf_c(IntPtr L)
        {
            return NativeModules.OpenProtobuf(L);
        }
    }
}
