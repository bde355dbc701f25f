// Stand-in for uLua's LuaInterface.LuaBase / LuaFunction / LuaTable: C# handles on Lua values, each a
// reference in the registry of the Lua 5.4 state it came from (KeraLua package). GetHashCode is
// the reference while it lives (above 0) and 0 once disposed or once its state is closed; a
// handle of a closed state does nothing. Handles dropped without Dispose are released on the
// state's next gc().
using System;
using System.Collections;
using System.Collections.Generic;
using KLua = KeraLua.Lua;
using LuaRegistry = KeraLua.LuaRegistry;

namespace LuaInterface
{
    public class LuaScriptException : Exception
    {
        public LuaScriptException(string message) : base(message)
        {
        }
    }

    public abstract class LuaBase : IDisposable
    {
        internal int m_nRef;
        internal readonly ObjectTranslator m_kTranslator;

        internal LuaBase(int reference, ObjectTranslator translator)
        {
            m_nRef = reference;
            m_kTranslator = translator;
        }

        ~LuaBase()
        {
            if (m_nRef != 0 && !m_kTranslator.m_bClosed)
            {
                m_kTranslator.QueueDeadRef(m_nRef);
            }
        }

        internal bool Alive
        {
            get { return m_nRef != 0 && !m_kTranslator.m_bClosed; }
        }

        public void Dispose()
        {
            if (Alive)
            {
                m_kTranslator.m_kLua.Unref(LuaRegistry.Index, m_nRef);
            }
            m_nRef = 0;
            GC.SuppressFinalize(this);
        }

        public override int GetHashCode()
        {
            return Alive ? m_nRef : 0;
        }

        // Pushes the referenced value on the main stack; returns the top before it.
        internal int PushSelf()
        {
            KLua lua = m_kTranslator.m_kLua;
            m_kTranslator.ReleaseDeadRefs();
            int oldTop = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, m_nRef);
            return oldTop;
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference, ObjectTranslator translator) : base(reference, translator)
        {
        }

        // The function's results, or null when it returns none (or its state is closed). A Lua
        // error is reported to LuaStatic.customerFailAction and thrown as LuaScriptException.
        public object[] Call(params object[] args)
        {
            if (!Alive)
            {
                return null;
            }
            KLua lua = m_kTranslator.m_kLua;
            int oldTop = PushSelf();
            int count = args == null ? 0 : args.Length;
            lua.CheckStack(count + 2);
            for (int i = 0; i < count; i++)
            {
                m_kTranslator.Push(lua, args[i]);
            }
            try
            {
                return m_kTranslator.PCall(count, oldTop);
            }
            catch (LuaScriptException e)
            {
                LuaStatic.Fail(CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua, e.Message);
                throw;
            }
        }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(int reference, ObjectTranslator translator) : base(reference, translator)
        {
        }

        public object this[string key]
        {
            get { return GetValue(key, typeof(object)); }
            set { SetValue(key, value); }
        }

        public void Get<K, V>(K key, out V value)
        {
            object o = GetValue(key, typeof(V));
            value = o == null ? default(V) : (V)o;
        }

        public void Set<K, V>(K key, V value)
        {
            SetValue(key, value);
        }

        // The number under key; a key written as a number ("1") also finds the array slot 1.
        public float GetFloatValue(string key)
        {
            object o = GetValue(key, typeof(object));
            long position;
            if (o == null && long.TryParse(key, out position))
            {
                o = GetValue(position, typeof(object));
            }
            return o is double ? (float)(double)o : 0f;
        }

        public ICollection Values
        {
            get
            {
                List<object> values = new List<object>();
                if (!Alive)
                {
                    return values;
                }
                KLua lua = m_kTranslator.m_kLua;
                int oldTop = PushSelf();
                lua.PushNil();
                while (lua.Next(oldTop + 1))
                {
                    values.Add(m_kTranslator.GetObject(lua, -1));
                    lua.Pop(1);
                }
                lua.SetTop(oldTop);
                return values;
            }
        }

        // t[key] with metamethods, protected.
        object GetValue(object key, Type type)
        {
            if (!Alive)
            {
                return null;
            }
            KLua lua = m_kTranslator.m_kLua;
            m_kTranslator.ReleaseDeadRefs();
            int oldTop = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, m_kTranslator.m_nGetRef);
            lua.RawGetInteger(LuaRegistry.Index, m_nRef);
            m_kTranslator.Push(lua, key);
            lua.RawGetInteger(LuaRegistry.Index, m_kTranslator.m_nTraceRef);
            lua.Insert(oldTop + 1);
            if (lua.PCall(2, 1, oldTop + 1) != KeraLua.LuaStatus.OK)
            {
                string message = ObjectTranslator.ToStr(lua, -1);
                lua.SetTop(oldTop);
                throw new LuaScriptException(message);
            }
            object value = m_kTranslator.ToType(lua, -1, type);
            lua.SetTop(oldTop);
            return value;
        }

        // t[key] = value with metamethods, protected.
        void SetValue(object key, object value)
        {
            if (!Alive)
            {
                return;
            }
            KLua lua = m_kTranslator.m_kLua;
            m_kTranslator.ReleaseDeadRefs();
            int oldTop = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, m_kTranslator.m_nSetRef);
            lua.RawGetInteger(LuaRegistry.Index, m_nRef);
            m_kTranslator.Push(lua, key);
            m_kTranslator.Push(lua, value);
            m_kTranslator.PCall(3, oldTop);
        }
    }
}
