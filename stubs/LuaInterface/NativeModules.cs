// Stand-ins for the game's native C Lua modules that LuaDLL.luaopen_* open. Each one pushes its
// table, puts it in package.loaded (so require finds it) and, for bit and cjson, in a global.
//   bit:        band, bor, bxor, bnot, lshift, rshift, arshift, tobit, tohex with LuaBitOp's 32-bit
//               semantics (signed 32-bit results, shift counts taken mod 32), over Lua 5.4's own
//               integer operators; a number with a fraction is rounded first.
//   cjson:      encode(value) / decode(string), the JSON work handed on to LitJson. As lua-cjson:
//               cjson.null (a light userdata) stands for JSON null; a table whose keys are 1..n is
//               an array (gaps become null unless too sparse), any other an object; {} is "{}".
//   protobuf.c: only an empty table, so that the boot can require "protobuf.c".
using System;
using System.Text;
using LitJson;
using KLua = KeraLua.Lua;
using LuaType = KeraLua.LuaType;

namespace LuaInterface
{
    /// <summary>
    /// Each opener leaves its module table on top of the stack as its one result; Register stores
    /// that table in package.loaded and, when asked, in a global, popping only what it pushed.
    /// Encode walks a value through Write, which hands tables to WriteTable, where one pass over
    /// the keys picks array or object before anything is written; Decode rebuilds LitJson tokens
    /// through Read.
    /// </summary>
    static class NativeModules
    {
        const string BitChunk = @"
local math_type, floor, tonumber, select, format = math.type, math.floor, tonumber, select, string.format
local function toint(x)
    if math_type(x) == 'integer' then return x end
    x = tonumber(x)
    if math_type(x) == 'integer' then return x end
    return floor(x % 4294967296 + 0.5)
end
local function norm(x)
    x = x & 0xFFFFFFFF
    if x >= 0x80000000 then return x - 0x100000000 end
    return x
end
local function fold(op)
    return function(x, ...)
        local r = toint(x)
        for i = 1, select('#', ...) do r = op(r, toint((select(i, ...)))) end
        return norm(r)
    end
end
local bit = {}
bit.band = fold(function(a, b) return a & b end)
bit.bor = fold(function(a, b) return a | b end)
bit.bxor = fold(function(a, b) return a ~ b end)
function bit.tobit(x) return norm(toint(x)) end
function bit.bnot(x) return norm(~toint(x)) end
function bit.lshift(x, n) return norm(toint(x) << (toint(n) & 31)) end
function bit.rshift(x, n) return norm((toint(x) & 0xFFFFFFFF) >> (toint(n) & 31)) end
function bit.arshift(x, n) return norm(norm(toint(x)) // (1 << (toint(n) & 31))) end
function bit.tohex(x, n)
    n = n and toint(n) or 8
    local digits = n < 0 and '%0' .. -n .. 'X' or '%0' .. n .. 'x'
    if n < 0 then n = -n end
    if n > 8 then n = 8 end
    return format(digits, toint(x) & ((1 << (4 * n)) - 1)):sub(-n)
end
return bit
";

        static void Register(KLua lua, string name, bool global)
        {
            lua.GetGlobal("package");
            lua.GetField(-1, "loaded");
            lua.PushCopy(-3);
            lua.SetField(-2, name);
            lua.Pop(2);
            if (global)
            {
                lua.PushCopy(-1);
                lua.SetGlobal(name);
            }
        }

        internal static int OpenBit(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            lua.LoadString(BitChunk, "=bit");
            lua.Call(0, 1);
            Register(lua, "bit", true);
            return 1;
        }

        internal static int OpenProtobuf(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            lua.NewTable();
            Register(lua, "protobuf.c", false);
            return 1;
        }

        internal static int OpenCJson(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            // Only encode, decode and null are set; lua-cjson's table also has configuration
            // functions such as encode_max_depth and encode_sparse_array.
            lua.NewTable();
            ObjectTranslator.PushString(lua, "encode");
            translator.PushFunction(lua, Encode);
            lua.RawSet(-3);
            ObjectTranslator.PushString(lua, "decode");
            translator.PushFunction(lua, Decode);
            lua.RawSet(-3);
            ObjectTranslator.PushString(lua, "null");
            lua.PushLightUserData(IntPtr.Zero);
            lua.RawSet(-3);
            Register(lua, "cjson", true);
            return 1;
        }

        static int Encode(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            StringBuilder text = new StringBuilder();
            // A missing argument encodes as null and extra ones are ignored, whereas lua-cjson
            // raises an error unless exactly one argument is given.
            Write(lua, 1, new JsonWriter(text), 0);
            ObjectTranslator.PushString(lua, text.ToString());
            return 1;
        }

        static void Write(KLua lua, int index, JsonWriter writer, int depth)
        {
            index = lua.AbsIndex(index);
            LuaType type = lua.Type(index);
            switch (type)
            {
                case LuaType.None:
                case LuaType.Nil:
                    writer.Write((string)null);
                    return;
                case LuaType.Boolean:
                    writer.Write(lua.ToBoolean(index));
                    return;
                case LuaType.Number:
                    if (lua.IsInteger(index))
                    {
                        writer.Write(lua.ToInteger(index));
                    }
                    else
                    {
                        writer.Write(lua.ToNumber(index));
                    }
                    return;
                case LuaType.String:
                    writer.Write(ObjectTranslator.ToStr(lua, index));
                    return;
                case LuaType.LightUserData:
                    if (lua.ToUserData(index) == IntPtr.Zero)
                    {
                        writer.Write((string)null);
                        return;
                    }
                    break;
                case LuaType.Table:
                    if (depth > 1000)
                    {
                        throw new LuaScriptException("Cannot serialise, excessive nesting (1001)");
                    }
                    lua.CheckStack(4);
                    WriteTable(lua, index, writer, depth);
                    return;
            }
            throw new LuaScriptException("Cannot serialise " + lua.TypeName(type) + ": type not supported");
        }

        static void WriteTable(KLua lua, int index, JsonWriter writer, int depth)
        {
            long count = 0;
            long max = 0;
            bool array = true;
            lua.PushNil();
            while (lua.Next(index))
            {
                lua.Pop(1);
                count++;
                if (array && lua.IsInteger(-1) && lua.ToInteger(-1) >= 1)
                {
                    max = Math.Max(max, lua.ToInteger(-1));
                }
                else
                {
                    array = false;
                }
            }
            if (array && count > 0)
            {
                if (max > count * 2 && max > 10)
                {
                    throw new LuaScriptException("Cannot serialise table: excessively sparse array");
                }
                writer.WriteArrayStart();
                for (long i = 1; i <= max; i++)
                {
                    lua.RawGetInteger(index, i);
                    Write(lua, -1, writer, depth + 1);
                    lua.Pop(1);
                }
                writer.WriteArrayEnd();
                return;
            }
            writer.WriteObjectStart();
            lua.PushNil();
            while (lua.Next(index))
            {
                LuaType keyType = lua.Type(-2);
                if (keyType != LuaType.String && keyType != LuaType.Number)
                {
                    throw new LuaScriptException("Cannot serialise " + lua.TypeName(keyType) + ": table key must be a number or string");
                }
                writer.WritePropertyName(ObjectTranslator.ToStr(lua, -2));
                Write(lua, -1, writer, depth + 1);
                lua.Pop(1);
            }
            writer.WriteObjectEnd();
        }

        static int Decode(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            string text = ObjectTranslator.ToStr(lua, 1);
            if (text == null)
            {
                throw new LuaScriptException("bad argument #1 to 'decode' (string expected)");
            }
            JsonReader reader = new JsonReader(text);
            if (!reader.Read())
            {
                throw new LuaScriptException("Expected value but found T_END at character 1");
            }
            // Text after the first value is not checked, whereas lua-cjson raises an error when
            // anything but whitespace follows it.
            Read(lua, reader);
            return 1;
        }

        static void Read(KLua lua, JsonReader reader)
        {
            // Nesting depth has no limit here, whereas lua-cjson stops decoding with an error past
            // 1000 nested levels by default.
            lua.CheckStack(3);
            switch (reader.Token)
            {
                case JsonToken.ObjectStart:
                    lua.NewTable();
                    while (reader.Read() && reader.Token == JsonToken.PropertyName)
                    {
                        ObjectTranslator.PushString(lua, (string)reader.Value);
                        reader.Read();
                        Read(lua, reader);
                        lua.RawSet(-3);
                    }
                    break;
                case JsonToken.ArrayStart:
                    lua.NewTable();
                    for (long i = 1; reader.Read() && reader.Token != JsonToken.ArrayEnd; i++)
                    {
                        Read(lua, reader);
                        lua.RawSetInteger(-2, i);
                    }
                    break;
                case JsonToken.Int:
                case JsonToken.Long:
                    lua.PushInteger(Convert.ToInt64(reader.Value));
                    break;
                case JsonToken.Double:
                    ObjectTranslator.PushNumber(lua, Convert.ToDouble(reader.Value));
                    break;
                case JsonToken.String:
                    ObjectTranslator.PushString(lua, (string)reader.Value);
                    break;
                case JsonToken.Boolean:
                    lua.PushBoolean((bool)reader.Value);
                    break;
                default:
                    lua.PushLightUserData(IntPtr.Zero);
                    break;
            }
        }
    }
}
