/*
 * Owns one Lua state and the calls between C# and its entry script. Init drops any previous state
 * and builds a new one with C modules and exports registered and loader hooks set. It then runs
 * "init" and the bootstrap script, whose first return value becomes the entry table. Functions
 * cached from that table serve per-frame updates, server messages, UI events and CallLua. Init
 * must run first, since most other members read the state or the cached functions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class ScriptMgr : Singleton<ScriptMgr>
{

    public bool initialized { get; set; }

    private LuaState m_scriptState = null;
    private string scriptBootstrap;
    private LuaTable m_scriptEntry = null;
    private LuaFunction m_updateFunc = null;
    private LuaFunction m_pollFunc = null;
    private LuaFunction m_requireFunc = null;
    private LuaFunction m_traceFunc = null;
    private LuaFunction m_processBattleServerFunc = null;

    private LuaFunction m_uiEventFunc = null;
    private LuaFunction m_uiUnregisterFunc = null;

    /// <summary>
    /// Cache for CallLua by function name; bootstrap empties it so functions from an earlier state
    /// are not reused.
    /// </summary>
    private Dictionary<string, LuaFunction> mapLuaFunction = new Dictionary<string, LuaFunction>();

    /// <summary>
    /// Starts at 1, so GetFreeKey returns 1, 2, 3 and so on.
    /// </summary>
    private int m_luaKey = 1;
    /// <summary>
    /// Filled by AddUnregisterItem; Update passes each key to Lua, then empties it.
    /// </summary>
    private List<int> m_unregisterKeys = new List<int>();

    public ScriptMgr()
    {

    }

    void initEnv()
    {
        m_scriptState = new LuaState();

        // Cached hooks belong to the state being replaced, so UIScript reloads them from the new
        // one.
        UIScript.m_hooks.Clear();

        //open all c module
        int luaTop = LuaDLL.lua_gettop(m_scriptState.L);

        LuaDLL.luaopen_protobuf_c(m_scriptState.L);
        LuaDLL.luaopen_cjson(m_scriptState.L);
        LuaDLL.luaopen_bit(m_scriptState.L);

        // Resets the stack to the top saved before the open calls, dropping anything they left on
        // it.
        LuaDLL.lua_settop(m_scriptState.L, luaTop);

        Script.LogicExport2Lua.Reg(m_scriptState.L);

        //force all dofile to use custom loader
        LuaStatic.customerfileLoader = ResourceMgr.LoadLua;
        LuaStatic.customerFailAction = LuaErrorHandler;

        m_requireFunc = m_scriptState.GetFunction("dofile");

        bootstrap();
    }

    void bootstrap()
    {
        //load init.lua first!
        SafeLoadLuaScript("init");

        object[] rets = SafeLoadLuaScript(scriptBootstrap);
        // A failed load is already handed to LuaErrorHandler.
        if (rets == null)
            return;
        // The bootstrap chunk must return a table first, or this cast throws.
        m_scriptEntry = (LuaTable)rets[0];

        LuaFunction initFunction;
        m_scriptEntry.Get<string, LuaFunction>("Init", out initFunction);
        initFunction.Call();

        // Update, ProcessMsg_BattleServer and LuaTraceback check their function for null;
        // PollSCMessage, OnUiEvent and the unregister flush call theirs directly.
        m_scriptEntry.Get<string, LuaFunction>("pollMessage", out m_pollFunc);
        m_scriptEntry.Get<string, LuaFunction>("Update", out m_updateFunc);
        m_scriptEntry.Get<string, LuaFunction>("stackTrace", out m_traceFunc);
        m_scriptEntry.Get<string, LuaFunction>("on_ui_event_listener", out m_uiEventFunc);
        m_scriptEntry.Get<string, LuaFunction>("unreg_event_listener", out m_uiUnregisterFunc);
        m_scriptEntry.Get<string, LuaFunction>("processMsg_BattleServer", out m_processBattleServerFunc);

        mapLuaFunction.Clear();
    }

    public bool Init(string script)
    {
        initialized = false;
        scriptBootstrap = script;

        ReleaseLuaState();

        initEnv();

        return true;
    }

    /// <summary>
    /// Per frame: Lua Update, a gc pass, then the queued unregister keys; with keys 4 and 7 queued,
    /// the listener gets 4 then 7 and the queue empties.
    /// </summary>
    public void Update(int frame, float time, float realTime, float delta)
    {
        if (m_updateFunc != null)
        {
            m_updateFunc.Call(frame, time, realTime, delta);
        }

        if (m_scriptState != null)
        {
            m_scriptState.gc();
        }

        if (m_unregisterKeys.Count > 0)
        {
            for (int i = 0, imax = m_unregisterKeys.Count; i < imax; i++)
            {
                m_uiUnregisterFunc.Call(m_unregisterKeys[i]);
            }

            m_unregisterKeys.Clear();
        }
    }

    /// <summary>
    /// Exceptions are logged, reported as LuaLoaderError and returned as null; bootstrap checks for
    /// null only on the entry script.
    /// </summary>
    public object[] SafeLoadLuaScript(string script)
    {
        try
        {
            return LoadLuaScript(script);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
            LuaErrorHandler(CLIENT_INIT_ERROR_STATE.LuaLoaderError, ex.ToString());
        }

        return null;
    }

    public object[] LoadLuaScript(string script)
    {
        byte[] contents = LuaStatic.LoadFile(script);

        return m_scriptState.DoString(contents, script, null);
    }

    /// <summary>
    /// A name missing from the entry table returns null and is not cached, so it is looked up again
    /// on the next call. Only the first Lua result is returned: (a, b) yields a, and no values
    /// yield null.
    /// </summary>
    public object CallLua(string functionName, params object[] pArgs)
    {
        LuaFunction luaFunc = null;

        if (!mapLuaFunction.TryGetValue(functionName, out luaFunc))
        {
            m_scriptEntry.Get<string, LuaFunction>(functionName, out luaFunc);
            if (luaFunc == null)
            {
                return null;
            }

            mapLuaFunction[functionName] = luaFunc;
        }

        object[] res = luaFunc.Call(pArgs);

        if (res == null || res.Length == 0)
        {
            return null;
        }

        return res[0];
    }

    public LuaTable FindCsvItem(params object[] pArgs)
    {
        return (LuaTable)CallLua("FindCsvItem", pArgs);
    }

    public void PollSCMessage(int msgType, byte[] msgData)
    {
        m_pollFunc.Call(msgType, msgData);
    }

    public void ProcessMsg_BattleServer(int msgType, byte[] data)
    {
        if (m_processBattleServerFunc != null)
        {
            m_processBattleServerFunc.Call(msgType, data);
        }
    }

    public void OnUiEvent(params object[] args)
    {
        m_uiEventFunc.Call(args);
    }

    public void AddUnregisterItem(int key)
    {
        m_unregisterKeys.Add(key);
    }

    public int GetFreeKey()
    {
        return m_luaKey++;
    }

    /// <summary>
    /// Returns null if stackTrace's first value is not a string, and an empty string when there is
    /// no such function.
    /// </summary>
    public string LuaTraceback()
    {
        if (m_traceFunc != null)
        {
            object[] rlt = m_traceFunc.Call();
            return rlt[0] as string;
        }
        return string.Empty;
    }

    /// <summary>
    /// Ignored after CIS_Init_Finish. Before that, the first error type and the first two messages
    /// are kept: reasons a, b and c leave LastErrorMsg1 as a and LastErrorMsg2 as b, and drop c.
    /// </summary>
    public void LuaErrorHandler(CLIENT_INIT_ERROR_STATE type, string reason)
    {
        GameInit gameInit = Singleton<GameInit>.Instance();
        if (gameInit.State == CLIENT_INIT_STATE.CIS_Init_Finish)
        {
            return;
        }

        gameInit.ErrorState = CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua;
        if (gameInit.AnalyzeError == 0)
            gameInit.AnalyzeError = (int)type;

        if (string.IsNullOrEmpty(gameInit.LastErrorMsg1))
            gameInit.LastErrorMsg1 = reason;
        else if (string.IsNullOrEmpty(gameInit.LastErrorMsg2))
            gameInit.LastErrorMsg2 = reason;
    }

    public void ClearErrorHandler()
    {
        LuaStatic.customerFailAction = null;
    }

    /// <summary>
    /// Clearing the cached functions stops Update from calling the Lua Update after release.
    /// </summary>
    public void ReleaseLuaState()
    {
        if (m_scriptState != null)
        {
            m_scriptState.gc();
            m_scriptState.Close();
            m_scriptState.Dispose();


            m_pollFunc = null;
            m_updateFunc = null;
            m_traceFunc = null;

            m_uiEventFunc = null;
            m_uiUnregisterFunc = null;
        }
    }

    public void GC()
    {
        System.GC.Collect();
        // The managed collection runs before the full Lua collection.
        LuaDLL.lua_gc(m_scriptState.L, LuaGCOptions.LUA_GCCOLLECT, 0);
    }

    public int LuaGCCount()
    {
        return LuaDLL.lua_gc(m_scriptState.L, LuaGCOptions.LUA_GCCOUNT, 0);
    }
}
