// Stand-in for uLua's LuaInterface.ObjectTranslator: moves values between C# and one Lua 5.4 state
// (the KeraLua package) and gives Lua the members of C# objects by reflection, as uLua did.
//   C# -> Lua: null -> nil, bool -> boolean, numbers and enums -> number (whole values as integers),
//   string -> string, byte[] -> string (raw bytes), LuaTable / LuaFunction -> the Lua value they
//   reference, LuaCSFunction -> function, anything else (Vector3, Color, Quaternion, GameObject, ...)
//   -> userdata whose fields, properties and methods Lua reaches: obj.field, obj.field = v,
//   obj:Method(...) (obj.Method(...) works too). One C# object keeps one userdata while Lua holds it.
//   Lua -> C#: nil -> null, boolean -> bool, number -> double, string -> string, table -> LuaTable,
//   function -> LuaFunction, userdata -> the C# object. GetByType<T> and method arguments convert to
//   the wanted type; Vector3, Color, Color32 (0-255) and Quaternion are also read from tables ({x=,y=,z=} or {1,2,3};
//   {r=,g=,b=,a=}; {x=,y=,z=,w=}).
// NLua's own translator is not used: its method calls only accept NLua's LuaFunction / LuaTable types,
// not these LuaInterface ones that the game's methods (WaitForLua, YieldAndCallback, ...) take.
// Errors raised by C# code never unwind native Lua frames: a C# callback hands an error marker back
// and a small Lua wrapper raises the Lua error.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using KLua = KeraLua.Lua;
using LuaType = KeraLua.LuaType;
using LuaRegistry = KeraLua.LuaRegistry;
using LuaStatus = KeraLua.LuaStatus;

namespace LuaInterface
{
    /// <summary>
    /// Each C# object pushed to Lua becomes a 4-byte userdata holding an int id: m_kObjects maps
    /// the id to the object and its count of uncollected userdata, m_kObjectIds maps a
    /// reference-type object back to its id, and the weak-valued cache table lets PushObject return
    /// the existing userdata, while Collect drops the entry once the count reaches zero. Member
    /// lookups are cached per type in static tables shared by all states; a method read through
    /// Index becomes a closure, and CallMethod picks the overload with the highest Score, a tie
    /// going to fewer parameters.
    /// </summary>
    public class ObjectTranslator
    {
        class ObjectEntry
        {
            public object m_kObject;
            public int m_nUserData;
        }

        class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return RuntimeHelpers.GetHashCode(o);
            }
        }

        const int LUA_REGISTRYINDEX = -1001000;
        const int LUA_MULTRET = -1;

        // Lua side of the translator: error raising, object metatable, traceback, protected get/set.
        const string HelperChunk = @"
local ERR, idx, newidx, gc, tostr, eq = ...
local error, tostring, traceback, setmetatable = error, tostring, debug.traceback, setmetatable
local function check(...)
    if ... == ERR then
        local _, msg = ...
        error(msg, 2)
    end
    return ...
end
local function wrap(f)
    return function(...) return check(f(...)) end
end
local mt = {}
mt.__index = function(o, k)
    local v, m = check(idx(o, k))
    if m then return wrap(v) end
    return v
end
mt.__newindex = function(o, k, v) check(newidx(o, k, v)) end
mt.__gc = gc
mt.__tostring = wrap(tostr)
mt.__eq = wrap(eq)
local function trace(msg) return traceback(tostring(msg), 2) end
local function get(t, k) return t[k] end
local function set(t, k, v) t[k] = v end
local cache = setmetatable({}, { __mode = 'v' })
return wrap, mt, trace, get, set, cache
";

        static readonly Dictionary<IntPtr, ObjectTranslator> s_kTranslators = new Dictionary<IntPtr, ObjectTranslator>();
        static readonly Dictionary<Type, Dictionary<string, object>> s_kMembers = new Dictionary<Type, Dictionary<string, object>>();
        static readonly List<MethodInfo[]> s_kMethodGroups = new List<MethodInfo[]>();

        internal readonly KLua m_kLua;
        readonly IntPtr m_kHandle;
        internal bool m_bClosed;
        readonly Dictionary<int, ObjectEntry> m_kObjects = new Dictionary<int, ObjectEntry>();
        readonly Dictionary<object, int> m_kObjectIds = new Dictionary<object, int>(new ReferenceComparer());
        int m_nNextId = 1;
        readonly List<Delegate> m_kNatives = new List<Delegate>();
        readonly Queue<int> m_kDeadRefs = new Queue<int>();
        string m_kPendingError;
        IntPtr m_kErrorTag;
        readonly KeraLua.LuaFunction m_kCallMethod;
        int m_nWrapRef;
        int m_nMetaRef;
        internal int m_nTraceRef;
        internal int m_nGetRef;
        internal int m_nSetRef;
        int m_nCacheRef;

        internal ObjectTranslator(KLua lua)
        {
            m_kLua = lua;
            m_kHandle = lua.Handle;
            m_kErrorTag = Marshal.AllocHGlobal(1);
            m_kCallMethod = Native(CallMethod);
            s_kTranslators[m_kHandle] = this;

            lua.LoadString(HelperChunk, "=LuaInterface");
            lua.PushLightUserData(m_kErrorTag);
            lua.PushCFunction(Native(Index));
            lua.PushCFunction(Native(NewIndex));
            lua.PushCFunction(Native(Collect));
            lua.PushCFunction(Native(ObjectToString));
            lua.PushCFunction(Native(ObjectEquals));
            lua.Call(6, 6);
            m_nCacheRef = lua.Ref(LuaRegistry.Index);
            m_nSetRef = lua.Ref(LuaRegistry.Index);
            m_nGetRef = lua.Ref(LuaRegistry.Index);
            m_nTraceRef = lua.Ref(LuaRegistry.Index);
            m_nMetaRef = lua.Ref(LuaRegistry.Index);
            m_nWrapRef = lua.Ref(LuaRegistry.Index);
        }

        public static ObjectTranslator FromState(IntPtr L)
        {
            ObjectTranslator translator;
            if (s_kTranslators.TryGetValue(L, out translator))
            {
                return translator;
            }
            s_kTranslators.TryGetValue(KLua.FromIntPtr(L).MainThread.Handle, out translator);
            return translator;
        }

        internal void Close()
        {
            m_bClosed = true;
            s_kTranslators.Remove(m_kHandle);
            m_kObjects.Clear();
            m_kObjectIds.Clear();
            m_kNatives.Clear();
            Marshal.FreeHGlobal(m_kErrorTag);
            m_kErrorTag = IntPtr.Zero;
        }

        // ---- the members the game calls ----

        public void GetByType<T>(IntPtr L, int index, out T value)
        {
            object o = ToType(KLua.FromIntPtr(L), index, typeof(T));
            value = o == null ? default(T) : (T)o;
        }

        public void PushByType<T>(IntPtr L, T value)
        {
            Push(KLua.FromIntPtr(L), value);
        }

        public void push(IntPtr L, object value)
        {
            Push(KLua.FromIntPtr(L), value);
        }

        public object getObject(IntPtr L, int index)
        {
            return GetObject(KLua.FromIntPtr(L), index);
        }

        // The values above oldTop, removed from the stack.
        public object[] popValues(IntPtr L, int oldTop)
        {
            KLua lua = KLua.FromIntPtr(L);
            object[] values = ReadValues(lua, oldTop);
            lua.SetTop(oldTop);
            return values ?? new object[0];
        }

        // Raised as a Lua error when the C# function returns to Lua: an exception, or a message.
        public void throwError(IntPtr L, object e)
        {
            if (m_kPendingError == null)
            {
                Exception exception = e as Exception;
                m_kPendingError = exception != null ? Describe(exception) : e == null ? "error" : e.ToString();
            }
        }

        // ---- C# functions seen by Lua ----

        // A native callback that never lets an error or exception unwind through Lua.
        internal KeraLua.LuaFunction Native(LuaCSFunction fn)
        {
            KeraLua.LuaFunction native = delegate (IntPtr L)
            {
                string saved = m_kPendingError;
                m_kPendingError = null;
                int count;
                try
                {
                    count = fn(L);
                }
                catch (Exception e)
                {
                    if (m_kPendingError == null)
                    {
                        m_kPendingError = Describe(e);
                    }
                    count = 0;
                }
                string error = m_kPendingError;
                m_kPendingError = saved;
                if (error == null || m_bClosed)
                {
                    return count;
                }
                KLua lua = KLua.FromIntPtr(L);
                lua.SetTop(0);
                lua.PushLightUserData(m_kErrorTag);
                PushString(lua, error);
                return 2;
            };
            m_kNatives.Add(native);
            return native;
        }

        // Pushes fn as a Lua function that raises the errors fn reports.
        internal void PushFunction(KLua lua, LuaCSFunction fn)
        {
            lua.RawGetInteger(LuaRegistry.Index, m_nWrapRef);
            lua.PushCFunction(Native(fn));
            lua.Call(1, 1);
        }

        static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e is LuaScriptException ? e.Message : e.ToString();
        }

        // ---- C# -> Lua ----

        internal static void PushNumber(KLua lua, double d)
        {
            if (d == Math.Floor(d) && d >= -9.2e18 && d <= 9.2e18)
            {
                lua.PushInteger((long)d);
            }
            else
            {
                lua.PushNumber(d);
            }
        }

        internal static void PushString(KLua lua, string s)
        {
            if (s == null)
            {
                lua.PushNil();
            }
            else
            {
                lua.PushBuffer(Encoding.UTF8.GetBytes(s));
            }
        }

        internal void Push(KLua lua, object o)
        {
            if (o == null)
            {
                lua.PushNil();
                return;
            }
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Boolean:
                    lua.PushBoolean((bool)o);
                    return;
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    lua.PushInteger(Convert.ToInt64(o));
                    return;
                case TypeCode.UInt64:
                    lua.PushInteger(unchecked((long)(ulong)o));
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    PushNumber(lua, Convert.ToDouble(o));
                    return;
                case TypeCode.String:
                    PushString(lua, (string)o);
                    return;
            }
            LuaBase luaValue = o as LuaBase;
            if (luaValue != null)
            {
                if (luaValue.m_kTranslator == this && luaValue.m_nRef != 0)
                {
                    lua.RawGetInteger(LuaRegistry.Index, luaValue.m_nRef);
                }
                else
                {
                    lua.PushNil();
                }
                return;
            }
            byte[] bytes = o as byte[];
            if (bytes != null)
            {
                lua.PushBuffer(bytes);
                return;
            }
            LuaCSFunction fn = o as LuaCSFunction;
            if (fn != null)
            {
                PushFunction(lua, fn);
                return;
            }
            PushObject(lua, o);
        }

        void PushObject(KLua lua, object o)
        {
            bool byReference = !o.GetType().IsValueType;
            int id;
            if (byReference && m_kObjectIds.TryGetValue(o, out id))
            {
                lua.RawGetInteger(LuaRegistry.Index, m_nCacheRef);
                if (lua.RawGetInteger(-1, id) == LuaType.UserData)
                {
                    lua.Remove(-2);
                    return;
                }
                lua.Pop(2);
            }
            else
            {
                id = m_nNextId++;
            }
            IntPtr block = lua.NewUserData(4);
            Marshal.WriteInt32(block, id);
            // Counted after the allocation: a collection step inside it may finalize an older userdata.
            ObjectEntry entry;
            if (!m_kObjects.TryGetValue(id, out entry))
            {
                entry = new ObjectEntry { m_kObject = o };
                m_kObjects[id] = entry;
            }
            entry.m_nUserData++;
            if (byReference)
            {
                m_kObjectIds[o] = id;
            }
            lua.RawGetInteger(LuaRegistry.Index, m_nMetaRef);
            lua.SetMetaTable(-2);
            if (byReference)
            {
                lua.RawGetInteger(LuaRegistry.Index, m_nCacheRef);
                lua.PushCopy(-2);
                lua.RawSetInteger(-2, id);
                lua.Pop(1);
            }
        }

        // ---- Lua -> C# ----

        internal static string ToStr(KLua lua, int index)
        {
            switch (lua.Type(index))
            {
                case LuaType.String:
                    return Encoding.UTF8.GetString(lua.ToBuffer(index, false));
                case LuaType.Number:
                    return lua.IsInteger(index) ? lua.ToInteger(index).ToString() : lua.ToNumber(index).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }

        int NewRef(KLua lua, int index)
        {
            lua.PushCopy(index);
            return lua.Ref(LuaRegistry.Index);
        }

        internal object GetObject(KLua lua, int index)
        {
            switch (lua.Type(index))
            {
                case LuaType.Boolean:
                    return lua.ToBoolean(index);
                case LuaType.Number:
                    return lua.ToNumber(index);
                case LuaType.String:
                    return ToStr(lua, index);
                case LuaType.Table:
                    return new LuaTable(NewRef(lua, index), this);
                case LuaType.Function:
                    return new LuaFunction(NewRef(lua, index), this);
                case LuaType.UserData:
                    return GetNetObject(lua, index);
                default:
                    return null;
            }
        }

        // The values from index first to the top, or null when there are none.
        internal object[] ReadValues(KLua lua, int oldTop)
        {
            int top = lua.GetTop();
            if (top <= oldTop)
            {
                return null;
            }
            object[] values = new object[top - oldTop];
            for (int i = oldTop + 1; i <= top; i++)
            {
                values[i - oldTop - 1] = GetObject(lua, i);
            }
            return values;
        }

        internal object GetNetObject(KLua lua, int index)
        {
            if (lua.Type(index) != LuaType.UserData || !lua.GetMetaTable(index))
            {
                return null;
            }
            lua.RawGetInteger(LuaRegistry.Index, m_nMetaRef);
            bool ours = lua.RawEqual(-1, -2);
            lua.Pop(2);
            if (!ours)
            {
                return null;
            }
            ObjectEntry entry;
            return m_kObjects.TryGetValue(Marshal.ReadInt32(lua.ToUserData(index)), out entry) ? entry.m_kObject : null;
        }

        static bool IsNumeric(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !t.IsEnum;
                default:
                    return false;
            }
        }

        static object FromLong(long l, Type t)
        {
            if (t.IsEnum)
            {
                return Enum.ToObject(t, l);
            }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Char: return unchecked((char)l);
                case TypeCode.SByte: return unchecked((sbyte)l);
                case TypeCode.Byte: return unchecked((byte)l);
                case TypeCode.Int16: return unchecked((short)l);
                case TypeCode.UInt16: return unchecked((ushort)l);
                case TypeCode.Int32: return unchecked((int)l);
                case TypeCode.UInt32: return unchecked((uint)l);
                case TypeCode.UInt64: return unchecked((ulong)l);
                case TypeCode.Single: return (float)l;
                case TypeCode.Double: return (double)l;
                case TypeCode.Decimal: return (decimal)l;
                default: return l;
            }
        }

        static object ReadNumber(KLua lua, int index, Type t)
        {
            if (lua.IsInteger(index))
            {
                return FromLong(lua.ToInteger(index), t);
            }
            double d = lua.ToNumberX(index) ?? 0;
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Single: return (float)d;
                case TypeCode.Double: return d;
                case TypeCode.Decimal: return (decimal)d;
                default: return FromLong(double.IsNaN(d) ? 0 : (long)Math.Max(Math.Min(d, 9.2e18), -9.2e18), t);
            }
        }

        static float Field(KLua lua, int table, string name, long position, float missing)
        {
            PushString(lua, name);
            if (lua.RawGet(table) != LuaType.Number)
            {
                lua.Pop(1);
                lua.RawGetInteger(table, position);
            }
            float value = lua.IsNumber(-1) ? (float)lua.ToNumber(-1) : missing;
            lua.Pop(1);
            return value;
        }

        internal object ToType(KLua lua, int index, Type t)
        {
            if (t.IsByRef)
            {
                t = t.GetElementType();
            }
            LuaType type = lua.Type(index);
            if (t == typeof(object))
            {
                return GetObject(lua, index);
            }
            Type underlying = Nullable.GetUnderlyingType(t);
            if (underlying != null)
            {
                if (type == LuaType.Nil || type == LuaType.None)
                {
                    return null;
                }
                t = underlying;
            }
            object o = null;
            if (type == LuaType.UserData)
            {
                o = GetNetObject(lua, index);
                if (o != null && t.IsInstanceOfType(o))
                {
                    return o;
                }
            }
            else if (t == typeof(string))
            {
                return ToStr(lua, index);
            }
            else if (t == typeof(bool))
            {
                return type == LuaType.Number ? lua.ToNumber(index) != 0 : lua.ToBoolean(index);
            }
            else if (IsNumeric(t) || t.IsEnum)
            {
                if (type == LuaType.Number || type == LuaType.String)
                {
                    return ReadNumber(lua, index, t);
                }
                if (type == LuaType.Boolean)
                {
                    return FromLong(lua.ToBoolean(index) ? 1 : 0, t);
                }
            }
            else if (t == typeof(byte[]))
            {
                if (type == LuaType.String)
                {
                    return lua.ToBuffer(index, false);
                }
            }
            else if (t == typeof(LuaFunction))
            {
                return type == LuaType.Function ? new LuaFunction(NewRef(lua, index), this) : null;
            }
            else if (t == typeof(LuaTable))
            {
                return type == LuaType.Table ? new LuaTable(NewRef(lua, index), this) : null;
            }
            else if (type == LuaType.Table)
            {
                int table = lua.AbsIndex(index);
                if (t == typeof(Vector3))
                {
                    return new Vector3(Field(lua, table, "x", 1, 0), Field(lua, table, "y", 2, 0), Field(lua, table, "z", 3, 0));
                }
                if (t == typeof(Color))
                {
                    return new Color(Field(lua, table, "r", 1, 0), Field(lua, table, "g", 2, 0), Field(lua, table, "b", 3, 0), Field(lua, table, "a", 4, 1));
                }
                if (t == typeof(Color32))
                {
                    return new Color32((byte)Field(lua, table, "r", 1, 0), (byte)Field(lua, table, "g", 2, 0), (byte)Field(lua, table, "b", 3, 0), (byte)Field(lua, table, "a", 4, 255));
                }
                if (t == typeof(Quaternion))
                {
                    return new Quaternion(Field(lua, table, "x", 1, 0), Field(lua, table, "y", 2, 0), Field(lua, table, "z", 3, 0), Field(lua, table, "w", 4, 1));
                }
            }
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        // How well the Lua value converts to t: 0 not at all, 1 loosely, 2 naturally.
        int Match(KLua lua, int index, Type t)
        {
            if (t.IsByRef)
            {
                t = t.GetElementType();
            }
            if (t == typeof(object))
            {
                return 1;
            }
            LuaType type = lua.Type(index);
            Type underlying = Nullable.GetUnderlyingType(t);
            if (underlying != null)
            {
                if (type == LuaType.Nil || type == LuaType.None)
                {
                    return 2;
                }
                t = underlying;
            }
            switch (type)
            {
                case LuaType.None:
                case LuaType.Nil:
                    return t.IsValueType ? 0 : 2;
                case LuaType.Boolean:
                    return t == typeof(bool) ? 2 : 0;
                case LuaType.Number:
                    return IsNumeric(t) || t.IsEnum ? 2 : t == typeof(string) ? 1 : 0;
                case LuaType.String:
                    return t == typeof(string) || t == typeof(byte[]) ? 2 : (IsNumeric(t) && lua.ToNumberX(index) != null) ? 1 : 0;
                case LuaType.Table:
                    return t == typeof(LuaTable) ? 2 : (t == typeof(Vector3) || t == typeof(Color) || t == typeof(Quaternion)) ? 1 : 0;
                case LuaType.Function:
                    return t == typeof(LuaFunction) ? 2 : 0;
                case LuaType.UserData:
                    object o = GetNetObject(lua, index);
                    return o != null && t.IsInstanceOfType(o) ? 2 : 0;
                default:
                    return 0;
            }
        }

        // ---- members of C# objects ----

        static object FindMember(Type type, string name)
        {
            Dictionary<string, object> members;
            if (!s_kMembers.TryGetValue(type, out members))
            {
                members = new Dictionary<string, object>();
                s_kMembers[type] = members;
            }
            object member;
            if (members.TryGetValue(name, out member))
            {
                return member;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (MemberInfo info in type.GetMember(name, flags))
            {
                MethodInfo method = info as MethodInfo;
                if (method != null && !method.IsGenericMethodDefinition)
                {
                    methods.Add(method);
                }
                else if (member == null && (info is FieldInfo || (info is PropertyInfo && ((PropertyInfo)info).GetIndexParameters().Length == 0)))
                {
                    member = info;
                }
            }
            if (methods.Count > 0)
            {
                methods.Sort((a, b) => a.GetParameters().Length - b.GetParameters().Length);
                s_kMethodGroups.Add(methods.ToArray());
                member = s_kMethodGroups.Count - 1;
            }
            else if (member is PropertyInfo)
            {
                // The most derived one where a property is hidden with "new".
                for (Type t = type; t != null; t = t.BaseType)
                {
                    PropertyInfo declared = Array.Find(t.GetProperties(flags | BindingFlags.DeclaredOnly), p => p.Name == name && p.GetIndexParameters().Length == 0);
                    if (declared != null)
                    {
                        member = declared;
                        break;
                    }
                }
            }
            members[name] = member;
            return member;
        }

        // __index(obj, key): a field or property value, or (method closure, true).
        int Index(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            object o = GetNetObject(lua, 1);
            if (o == null || lua.Type(2) != LuaType.String)
            {
                lua.PushNil();
                return 1;
            }
            object member = FindMember(o.GetType(), ToStr(lua, 2));
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;
            if (field != null)
            {
                Push(lua, field.GetValue(o));
            }
            else if (property != null && property.CanRead)
            {
                Push(lua, property.GetValue(o, null));
            }
            else if (member is int)
            {
                lua.PushInteger((int)member);
                lua.PushCopy(1);
                lua.PushCClosure(m_kCallMethod, 2);
                lua.PushBoolean(true);
                return 2;
            }
            else
            {
                lua.PushNil();
            }
            return 1;
        }

        // __newindex(obj, key, value)
        int NewIndex(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            object o = GetNetObject(lua, 1);
            string name = ToStr(lua, 2);
            object member = o == null || name == null ? null : FindMember(o.GetType(), name);
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;
            if (field != null && !field.IsInitOnly)
            {
                field.SetValue(o, ToType(lua, 3, field.FieldType));
            }
            else if (property != null && property.CanWrite)
            {
                property.SetValue(o, ToType(lua, 3, property.PropertyType), null);
            }
            else
            {
                throwError(L, "no writable member '" + name + "' in " + (o == null ? "nil" : o.GetType().Name));
            }
            return 0;
        }

        // The method closure: upvalue 1 the method group, upvalue 2 the object it was read from.
        int CallMethod(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            MethodInfo[] group = s_kMethodGroups[(int)lua.ToInteger(LUA_REGISTRYINDEX - 1)];
            int self = LUA_REGISTRYINDEX - 2;
            object target = GetNetObject(lua, self);
            int first = lua.GetTop() >= 1 && lua.RawEqual(1, self) ? 2 : 1;
            int count = lua.GetTop() - first + 1;
            MethodInfo best = null;
            ParameterInfo[] bestParams = null;
            int bestScore = -1;
            foreach (MethodInfo method in group)
            {
                if (!method.IsStatic && target == null)
                {
                    continue;
                }
                ParameterInfo[] ps = method.GetParameters();
                int score = Score(lua, first, count, ps);
                if (score > bestScore)
                {
                    best = method;
                    bestParams = ps;
                    bestScore = score;
                }
            }
            if (best == null)
            {
                throwError(L, "no overload of " + group[0].DeclaringType.Name + "." + group[0].Name + " takes these " + count + " arguments");
                return 0;
            }
            object[] args = new object[bestParams.Length];
            for (int i = 0; i < bestParams.Length; i++)
            {
                ParameterInfo p = bestParams[i];
                if (i == bestParams.Length - 1 && IsParams(p) && !(count == bestParams.Length && Match(lua, first + i, p.ParameterType) > 0))
                {
                    Type element = p.ParameterType.GetElementType();
                    Array rest = Array.CreateInstance(element, Math.Max(0, count - i));
                    for (int j = 0; j < rest.Length; j++)
                    {
                        rest.SetValue(ToType(lua, first + i + j, element), j);
                    }
                    args[i] = rest;
                }
                else if (i < count)
                {
                    args[i] = ToType(lua, first + i, p.ParameterType);
                }
                else
                {
                    args[i] = p.IsOptional ? p.DefaultValue : null;
                }
            }
            object result = best.Invoke(best.IsStatic ? null : target, args);
            if (best.ReturnType == typeof(void))
            {
                return 0;
            }
            Push(lua, result);
            return 1;
        }

        static bool IsParams(ParameterInfo p)
        {
            return p.ParameterType.IsArray && p.IsDefined(typeof(ParamArrayAttribute), false);
        }

        // Sum of argument matches, or -1 when the method can't take these arguments.
        int Score(KLua lua, int first, int count, ParameterInfo[] ps)
        {
            int score = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                bool last = i == ps.Length - 1;
                if (last && IsParams(ps[i]))
                {
                    if (count == ps.Length && Match(lua, first + i, ps[i].ParameterType) > 0)
                    {
                        return score + 2;
                    }
                    Type element = ps[i].ParameterType.GetElementType();
                    for (int j = i; j < count; j++)
                    {
                        int m = Match(lua, first + j, element);
                        if (m == 0)
                        {
                            return -1;
                        }
                        score += m;
                    }
                    return score;
                }
                if (i >= count)
                {
                    if (!ps[i].IsOptional)
                    {
                        return -1;
                    }
                    continue;
                }
                int match = Match(lua, first + i, ps[i].ParameterType);
                if (match == 0)
                {
                    return -1;
                }
                score += match;
            }
            return count > ps.Length ? -1 : score;
        }

        // __gc(obj): the C# object is dropped once no userdata of it is left.
        int Collect(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            IntPtr block = lua.ToUserData(1);
            ObjectEntry entry;
            if (block == IntPtr.Zero || !m_kObjects.TryGetValue(Marshal.ReadInt32(block), out entry))
            {
                return 0;
            }
            if (--entry.m_nUserData <= 0)
            {
                int id = Marshal.ReadInt32(block);
                m_kObjects.Remove(id);
                int known;
                if (!entry.m_kObject.GetType().IsValueType && m_kObjectIds.TryGetValue(entry.m_kObject, out known) && known == id)
                {
                    m_kObjectIds.Remove(entry.m_kObject);
                }
            }
            return 0;
        }

        int ObjectToString(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            object o = GetNetObject(lua, 1);
            PushString(lua, o == null ? "null" : o.ToString());
            return 1;
        }

        int ObjectEquals(IntPtr L)
        {
            KLua lua = KLua.FromIntPtr(L);
            object a = GetNetObject(lua, 1);
            object b = GetNetObject(lua, 2);
            lua.PushBoolean(a == null ? b == null : a.Equals(b));
            return 1;
        }

        // ---- references held by LuaBase ----

        internal void QueueDeadRef(int reference)
        {
            lock (m_kDeadRefs)
            {
                m_kDeadRefs.Enqueue(reference);
            }
        }

        internal void ReleaseDeadRefs()
        {
            lock (m_kDeadRefs)
            {
                while (m_kDeadRefs.Count > 0 && !m_bClosed)
                {
                    m_kLua.Unref(LuaRegistry.Index, m_kDeadRefs.Dequeue());
                }
            }
        }

        // Calls the function below the nArgs arguments on top of the main stack, protected; the
        // results as objects (null when none). On an error: LuaScriptException.
        internal object[] PCall(int nArgs, int oldTop)
        {
            KLua lua = m_kLua;
            lua.RawGetInteger(LuaRegistry.Index, m_nTraceRef);
            lua.Insert(oldTop + 1);
            LuaStatus status = lua.PCall(nArgs, LUA_MULTRET, oldTop + 1);
            if (status != LuaStatus.OK)
            {
                string message = ToStr(lua, -1) ?? "Lua error (" + status + ")";
                lua.SetTop(oldTop);
                throw new LuaScriptException(message);
            }
            object[] results = ReadValues(lua, oldTop + 1);
            lua.SetTop(oldTop);
            return results;
        }
    }
}
