// Stand-in for uLua's LuaInterface.LuaState: one real Lua 5.4 state (KeraLua package) with the
// standard libraries, the object translator, and LuaStatic's print, dofile and require loader.
// Several states may live one after another; Close releases everything kept for one.
using System;
using System.Text;
using KLua = KeraLua.Lua;
using LuaRegistry = KeraLua.LuaRegistry;
using LuaStatus = KeraLua.LuaStatus;
using LuaType = KeraLua.LuaType;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        KLua m_kLua;
        ObjectTranslator m_kTranslator;

        public IntPtr L { get; private set; }

        public LuaState()
        {
            m_kLua = new KLua(true);
            // Closed by Close only: a finalizer closing it at exit runs Lua __gc into unloaded C# callbacks.
            GC.SuppressFinalize(m_kLua);
            m_kLua.Encoding = Encoding.UTF8;
            L = m_kLua.Handle;
            m_kTranslator = new ObjectTranslator(m_kLua);
            LuaStatic.OpenLibs(m_kTranslator);
        }

        // Runs a chunk (with env as its _ENV when given); its results, or null when it returns none.
        public object[] DoString(byte[] chunk, string chunkName, LuaTable env)
        {
            if (chunk == null)
            {
                throw new LuaScriptException("cannot load Lua chunk '" + chunkName + "'");
            }
            m_kTranslator.ReleaseDeadRefs();
            int oldTop = m_kLua.GetTop();
            if (LuaStatic.Load(m_kLua, chunk, chunkName) != LuaStatus.OK)
            {
                string message = ObjectTranslator.ToStr(m_kLua, -1);
                m_kLua.SetTop(oldTop);
                throw new LuaScriptException(message);
            }
            if (env != null)
            {
                m_kTranslator.Push(m_kLua, env);
                m_kLua.SetUpValue(-2, 1);
            }
            return m_kTranslator.PCall(0, oldTop);
        }

        public LuaFunction GetFunction(string name)
        {
            if (m_kLua.GetGlobal(name) != LuaType.Function)
            {
                m_kLua.Pop(1);
                return null;
            }
            return new LuaFunction(m_kLua.Ref(LuaRegistry.Index), m_kTranslator);
        }

        // Releases the references of LuaFunction / LuaTable handles that were dropped without Dispose.
        public void gc()
        {
            if (m_kTranslator != null)
            {
                m_kTranslator.ReleaseDeadRefs();
            }
        }

        public void Close()
        {
            if (m_kTranslator == null)
            {
                return;
            }
            m_kLua.Close();
            m_kTranslator.Close();
            m_kTranslator = null;
            m_kLua = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
