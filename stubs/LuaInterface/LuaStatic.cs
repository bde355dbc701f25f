// Stand-in for uLua's LuaInterface.LuaStatic as this project had customised it: the Lua file loader
// that the game installs (customerfileLoader: name -> bytes) and its error callback
// (customerFailAction), the registration of C# functions into Lua tables, and the globals each
// state gets:
//   dofile(name)   runs the file the loader gives for name;
//   require(name)  after package.preload / package.loaded, only the loader is searched, with the
//                  dots of name turned into '/' ("ui.login" -> "ui/login");
//   print(...)     writes to UnityEngine.Debug.Log.
// A file the loader can't give, or that doesn't compile, is reported to customerFailAction as
// LuaLoaderError; an error inside LuaFunction.Call as FailedToAnalyzeLua.
using System;
using KLua = KeraLua.Lua;
using LuaStatus = KeraLua.LuaStatus;

namespace LuaInterface
{
    public delegate byte[] ReadLuaFile(string name);

    public delegate void LuaFailAction(CLIENT_INIT_ERROR_STATE type, string reason);

    public static class LuaStatic
    {
        const string LibsChunk = @"
local loader, log = ...
local searchers = package.searchers
for i = #searchers, 2, -1 do searchers[i] = nil end
searchers[2] = function(name)
    local f, err = loader((string.gsub(name, '%.', '/')))
    if f then return f, name end
    return '\n\t' .. err
end
function dofile(name)
    local f, err = loader(name)
    if not f then error(err, 2) end
    return f()
end
function print(...)
    local n = select('#', ...)
    local t = { ... }
    for i = 1, n do t[i] = tostring(t[i]) end
    log(table.concat(t, '\t', 1, n))
end
";

        public static ReadLuaFile customerfileLoader;
        public static LuaFailAction customerFailAction;

        // Creates the global table name and leaves it on the stack.
        public static void NewTable(IntPtr L, string name)
        {
            KLua lua = KLua.FromIntPtr(L);
            lua.NewTable();
            lua.PushCopy(-1);
            lua.SetGlobal(name);
        }

        // Adds fn to the table on top of the stack under its C# method name.
        public static void addMember(IntPtr L, LuaCSFunction fn)
        {
            KLua lua = KLua.FromIntPtr(L);
            ObjectTranslator.PushString(lua, fn.Method.Name);
            ObjectTranslator.FromState(L).PushFunction(lua, fn);
            lua.RawSet(-3);
        }

        public static byte[] LoadFile(string name)
        {
            ReadLuaFile loader = customerfileLoader;
            return loader == null ? null : loader(name);
        }

        internal static void Fail(CLIENT_INIT_ERROR_STATE type, string reason)
        {
            LuaFailAction action = customerFailAction;
            if (action != null)
            {
                action(type, reason);
            }
        }

        // Compiles a chunk (a UTF-8 byte order mark skipped) and leaves the function or the message.
        internal static LuaStatus Load(KLua lua, byte[] chunk, string name)
        {
            if (chunk.Length >= 3 && chunk[0] == 0xEF && chunk[1] == 0xBB && chunk[2] == 0xBF)
            {
                byte[] body = new byte[chunk.Length - 3];
                Array.Copy(chunk, 3, body, 0, body.Length);
                chunk = body;
            }
            return lua.LoadBuffer(chunk, "@" + name);
        }

        internal static void OpenLibs(ObjectTranslator translator)
        {
            KLua lua = translator.m_kLua;
            lua.LoadString(LibsChunk, "=LuaStatic");
            translator.PushFunction(lua, LoadChunk);
            translator.PushFunction(lua, Log);
            lua.Call(2, 0);
        }

        // loader(name): the compiled file, or nil and a message.
        static int LoadChunk(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            string name = ObjectTranslator.ToStr(lua, 1);
            byte[] chunk = name == null ? null : LoadFile(name);
            string error;
            if (chunk == null)
            {
                error = "cannot find Lua file '" + name + "'";
            }
            else if (Load(lua, chunk, name) == LuaStatus.OK)
            {
                return 1;
            }
            else
            {
                error = ObjectTranslator.ToStr(lua, -1);
                lua.Pop(1);
            }
            Fail(CLIENT_INIT_ERROR_STATE.LuaLoaderError, error);
            lua.PushNil();
            ObjectTranslator.PushString(lua, error);
            return 2;
        }

        static int Log(IntPtr L)
        {
            UnityEngine.Debug.Log(ObjectTranslator.ToStr(KLua.FromIntPtr(L), 1));
            return 0;
        }
    }
}
