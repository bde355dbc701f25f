// The Lua host (L1-L11, X4, X8, X9, X12, X16): ScriptMgr booting Resources/Lua, the cs exports
// called from Lua, UIScript, its timers, UIEventListenerLua, Coroutine_Runner and LabelLocalizeMgr.
using System;
using System.Collections;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the Lua host from C#: each test boots the Lua environment with LuaEnv.Boot, runs Lua
/// snippets through LuaEnv.Run and reads results back with LuaEnv.Get. Engine time advances only
/// through EngineLoop.Frame and EngineLoop.Run, so timer, event and coroutine checks are counted in
/// frames. Lua globals such as calls, fired, got and keys carry state from the snippets to the
/// assertions within one test. Helpers add components to an inactive object, set their fields and
/// then activate it, so Awake and OnEnable see the configured values.
/// </summary>
public class LuaTests : TestEnv
{
    /// <summary>
    /// Converts whatever numeric CLR type comes back from Lua to double, so assertions can compare
    /// against literals such as 5.0.
    /// </summary>
    static double Num(object o) { return Convert.ToDouble(o); }

    [Fact]
    public void BootOpensModulesAndRunsEntryInit()
    {
        ScriptMgr mgr = LuaEnv.Boot();
        Assert.True(mgr.initialized);
        Assert.Null(LuaStatic.customerFailAction);
        // The four type names are joined into one string, so one assertion covers the cs exports,
        // the bit and cjson libraries and the preloaded protobuf.c module.
        Assert.Equal("function function function table", LuaEnv.Get(
            "type(cs.AddUIEvent) .. ' ' .. type(bit.band) .. ' ' .. type(cjson.encode) .. ' ' .. type(package.loaded['protobuf.c'])"));
    }

    [Fact]
    public void CsTableHoldsEveryExportFile()
    {
        LuaEnv.Boot();
        // The Lua function returns the first export name that is not a function instead of true,
        // so a failure names the missing export.
        Assert.Equal(true, LuaEnv.Get("(function() for _, n in ipairs({ 'SetItemToolTipData', 'CreateBattlefield', 'CreateLine', 'SetTileManager', "
            + "'GetAppPath', 'StartRecord', 'GetCurrentQualityLevel', 'InitWrapContent', 'PlaySound', 'StartParticleEmitters', 'IsSDKLogined', 'CreatePool' }) do "
            + "if type(cs[n]) ~= 'function' then return n end end return true end)()"));
        Assert.Equal("string boolean", LuaEnv.Get("type(cs.GetSystemInfoStr()) .. ' ' .. type(cs.IsSDKLogined())"));
    }

    [Fact]
    public void UpdateCallsLuaAndFlushesUnregisteredKeys()
    {
        ScriptMgr mgr = LuaEnv.Boot();
        // The fake system's update records its four arguments in order, and listener key 5 is
        // filled in first so its removal can be observed.
        LuaEnv.Run("systems.t = { update = function(f, t, r, d) last = f .. ',' .. t .. ',' .. r .. ',' .. d end }; ui_listeners[5] = {}");
        mgr.AddUnregisterItem(5);
        mgr.Update(7, 1.5f, 2f, 0.25f);
        // Lua prints 7, 1.5, 2 and 0.25 in call order, showing the floats reach Lua unchanged.
        Assert.Equal("7,1.5,2,0.25", LuaEnv.Get("last"));
        Assert.Equal(true, LuaEnv.Get("ui_listeners[5] == nil"));
    }

    [Fact]
    public void CallLuaAndScriptLoading()
    {
        ScriptMgr mgr = LuaEnv.Boot();
        LuaEnv.Run("systems.system_misc.echo = function(a, b) return a + b, 'second' end");
        // CallSystem dispatches to systems.system_misc.echo; 2 + 3 gives 5, and only echo's first
        // return comes back as the result.
        Assert.Equal(5.0, Num(mgr.CallLua("CallSystem", "system_misc", "echo", 2, 3)));
        // An unknown function name gives null rather than an exception.
        Assert.Null(mgr.CallLua("no_such_function"));
        // LoadLuaScript returns an array whose first element is the table the module returns.
        Assert.IsType<LuaTable>(mgr.LoadLuaScript("ui_base")[0]);
        // A missing script gives null; the last test shows the failure is also recorded in
        // GameInit.LastErrorMsg2.
        Assert.Null(mgr.SafeLoadLuaScript("no_such_script"));
    }

    [Fact]
    public void ServerMessagesReachLuaHandlers()
    {
        ScriptMgr mgr = LuaEnv.Boot();
        LuaEnv.Run("net_handlers[3] = function(b) got = 'net' .. b end; battle_handlers[4] = function(b) got2 = 'battle' .. b end");
        // Bytes 65 and 66 arrive in the handler as the Lua string 'AB', so payloads reach Lua as
        // strings.
        mgr.PollSCMessage(3, new byte[] { 65, 66 });
        mgr.ProcessMsg_BattleServer(4, new byte[] { 67 });
        Assert.Equal("netAB", LuaEnv.Get("got"));
        Assert.Equal("battleC", LuaEnv.Get("got2"));
    }

    [Fact]
    public void ReflectionHelpersForLua()
    {
        LuaEnv.Boot();
        // Each call publishes enum members as a Lua global; the nested ConfigSystem.ConfigType
        // appears under its short name ConfigType.
        LuaEnv.Run("cs.Enumeration('UIEventType'); cs.EnumerationAsInt('ConfigSystem.ConfigType')");
        Assert.Equal(9.0, Num(LuaEnv.Get("UIEventType.LongPress")));
        Assert.Equal(3.0, Num(LuaEnv.Get("ConfigType.Account_PID")));
        // CreateInstance builds a C# object from its type name and hands it to Lua.
        Assert.Equal(true, LuaEnv.Get("cs.CreateInstance('ScriptMgr').initialized"));
    }

    [Fact]
    public void TextChecks()
    {
        LuaEnv.Boot();
        // 'ab中文' counts as 4 characters. IsNameValid accepts CJK letters, an underscore and
        // digits, but rejects a space and returns false for nil.
        Assert.Equal("4 true false false", LuaEnv.Get(
            "cs.GetStringLen('ab中文') .. ' ' .. tostring(cs.IsNameValid('张三_a1')) .. ' ' .. tostring(cs.IsNameValid('a b')) .. ' ' .. tostring(cs.IsNameValid(nil))"));
    }

    [Fact]
    public void PlayerPrefsFromLua()
    {
        LuaEnv.Boot();
        LuaEnv.Run("cs.SetLocalInfoInt('n', 42); cs.SetLocalInfoBool('b', false); cs.SetLocalInfoString('s', 'x')");
        // The value is written to PlayerPrefs itself, where C# can read it back.
        Assert.Equal(42, PlayerPrefs.GetInt("n"));
        // The last field shows that reading a missing bool key returns true.
        Assert.Equal("42 false x true", LuaEnv.Get(
            "cs.GetLocalInfoInt('n') .. ' ' .. tostring(cs.GetLocalInfoBool('b')) .. ' ' .. cs.GetLocalInfoString('s') .. ' ' .. tostring(cs.GetLocalInfoBool('none'))"));
        // select('#', ...) gives 0 because DeleteLocalInfo returns no values to Lua; HasLocalInfo
        // then reports the key gone.
        Assert.Equal("0 false", LuaEnv.Get("select('#', cs.DeleteLocalInfo('n')) .. ' ' .. tostring(cs.HasLocalInfo('n'))"));
    }

    [Fact]
    public void LocalFilesFromLua()
    {
        LuaEnv.Boot();
        LuaEnv.Run("cs.SaveLocalFile('a.txt', 'hello'); cs.SaveLocalFile('b.txt', '')");
        Assert.Equal("hello", File.ReadAllText(Path.Combine(Application.persistentDataPath, "a.txt")));
        // Saving an empty string creates no file.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "b.txt")));
        // Loading the missing b.txt gives nil; the extra parentheses pass only its first return
        // value to tostring.
        Assert.Equal("hello nil", LuaEnv.Get("cs.LoadLocalFile('a.txt') .. ' ' .. tostring((cs.LoadLocalFile('b.txt')))"));
        Assert.Equal(Application.dataPath, LuaEnv.Get("cs.GetAppPath()"));
    }

    [Fact]
    public void SplinePointsFromLua()
    {
        LuaEnv.Boot();
        // Two control points from 0,0 to 3,0 come back as five evenly spaced points 0.75 apart,
        // read from the first element of the result.
        Assert.Equal("0,0 0.75,0 1.5,0 2.25,0 3,0", LuaEnv.Get(
            "(function() local s = {} for _, p in ipairs(cs.GetSplinePoints({{0,0},{3,0}}, 0.04, 1)[1]) do s[#s+1] = p[1] .. ',' .. p[2] end return table.concat(s, ' ') end)()"));
    }

    /// <summary>
    /// Each lifecycle hook appends its name to the global calls table; Start also records its first
    /// two parameters and OnRefresh its single one, so both call order and passed values can be
    /// checked.
    /// </summary>
    const string UiScript = @"local t = {}
for _, n in ipairs({ 'Awake', 'OnEnable', 'Update', 'OnReturn', 'OnDisable', 'OnDestroy' }) do
    t[n] = function() calls[#calls + 1] = n end
end
function t.Start(go, p1, p2, p3) calls[#calls + 1] = 'Start(' .. p1 .. p2 .. ')' end
function t.OnRefresh(p1) calls[#calls + 1] = 'Refresh' .. p1 end
return t";

    /// <summary>
    /// The object is inactive while the script file and the empty injection list are set, so
    /// activation runs Awake with both in place.
    /// </summary>
    static UIScript AddUIScript(GameObject go, string file)
    {
        go.SetActive(false);
        UIScript s = go.AddComponent<UIScript>();
        s.m_kUiScriptFile = file;
        s.injections = new UIScript.UIInjection[0];
        go.SetActive(true);
        return s;
    }

    [Fact]
    public void UIScriptForwardsLifecycleToLua()
    {
        LuaEnv.Boot();
        LuaEnv.WriteScript("test_ui", UiScript);
        LuaEnv.Run("calls = {}");
        GameObject go = new GameObject("ui");
        go.SetActive(false);
        UIScript s = go.AddComponent<UIScript>();
        s.m_kUiScriptFile = "test_ui";
        // Injects the object's own UILabel under the name label; the label component is added
        // before activation, not before this line.
        s.injections = new UIScript.UIInjection[] { new UIScript.UIInjection { name = "label", go = go, com = "UILabel" } };
        go.AddComponent<UILabel>();
        go.SetActive(true);
        // Sets the Start parameters before the first frame; Start records '1a' from the first two.
        LuaEnv.Run("cs.SetUIScriptParam(...)", go, 1, "a", true);
        // One frame runs Start and then Update, matching their order in the expected list.
        EngineLoop.Frame();
        go.SendMessage("OnReturn");
        s.Refresh();
        // Deactivating before Destroy gives OnDisable ahead of OnDestroy; the destroy finishes on
        // the next frame.
        go.SetActive(false);
        UnityEngine.Object.Destroy(go);
        EngineLoop.Frame();
        Assert.Equal("Awake OnEnable Start(1a) Update OnReturn Refresh1 OnDisable OnDestroy", LuaEnv.Get("table.concat(calls, ' ')"));
    }

    [Fact]
    public void LuaTimersThroughUIScript()
    {
        LuaEnv.Boot();
        // The snippets below call ui:Wait, ui:Step and ui:StopWait on this module table once
        // UIScript has loaded it.
        LuaEnv.WriteScript("test_timer", "ui = {} return ui");
        AddUIScript(new GameObject("ui"), "test_timer");
        // Step(3) fires within three frames. Wait(1) fires only after 29 to 31 frames. The 0.1
        // wait never fires, because StopWait cancels it through the handle Wait returns.
        LuaEnv.Run("fired = {} ui:Wait(1, function() fired[#fired + 1] = 'wait' end); ui:Step(3, function() fired[#fired + 1] = 'step' end); "
            + "ui:StopWait(ui:Wait(0.1, function() fired[#fired + 1] = 'stopped' end))");
        EngineLoop.Run(3);
        Assert.Equal("step", LuaEnv.Get("table.concat(fired, ' ')"));
        EngineLoop.Run(26);
        Assert.Equal("step", LuaEnv.Get("table.concat(fired, ' ')"));
        EngineLoop.Run(2);
        Assert.Equal("step wait", LuaEnv.Get("table.concat(fired, ' ')"));
    }

    // Objects with a Lua click listener each (keys in Lua's keys), destroyed.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static void ListenAndDestroy(int n)
    {
        // NoInlining keeps the GameObject locals in this method's own frame, so after it returns
        // no local reference in the caller keeps them reachable for GC.Collect.
        LuaEnv.Run("keys = {}");
        for (int i = 0; i < n; i++)
        {
            GameObject go = new GameObject("gone" + i);
            // add_ui_event returns the listener key; keys keeps them so the caller can check each
            // one is unregistered later.
            LuaEnv.Run("keys[#keys + 1] = add_ui_event(..., 0, function() end)", go);
            UnityEngine.Object.Destroy(go);
        }
    }

    [Fact]
    public void UIEventsReachLuaOnlyForListenedIndexes()
    {
        ScriptMgr mgr = LuaEnv.Boot();
        GameObject go = new GameObject("btn");
        // Listens only on index 0 and index 9; each callback records its index, the object name
        // and its second argument, which is nil for these events.
        LuaEnv.Run("local go = ... got = {} local f = function(idx) return function(g, v) got[#got + 1] = idx .. g.name .. tostring(v) end end "
            + "add_ui_event(go, 0, f(0)); add_ui_event(go, 9, f(9))", go);
        go.SendMessage("OnClick");
        go.SendMessage("OnDoubleClick");
        go.SendMessage("OnPress", true);
        EngineLoop.Run(10);
        // After ten frames only the click on index 0 has reached Lua; the double click has no
        // listener.
        Assert.Equal("0btnnil", LuaEnv.Get("table.concat(got, ' ')"));
        EngineLoop.Run(10);
        // Index 9 is LongPress, as the enum test shows; it fires only once the press has been held
        // past the first ten frames.
        Assert.Equal("0btnnil 9btnnil", LuaEnv.Get("table.concat(got, ' ')"));
        go.SendMessage("OnPress", false);
        go.SendMessage("OnPress", true);
        go.SendMessage("OnDrag", Vector2.one);
        EngineLoop.Run(20);
        // A release, a new press and a drag add no callbacks within twenty frames, so the count
        // stays at 2.
        Assert.Equal(2.0, Num(LuaEnv.Get("#got")));

        // L10: once destroyed objects are collected, the next update unregisters their keys.
        ListenAndDestroy(3);
        EngineLoop.Frame();
        // The Lua collector runs, then the .NET collector with its pending finalizers, so both
        // runtimes have released the destroyed objects before Update.
        LuaEnv.Run("collectgarbage()");
        GC.Collect();
        GC.WaitForPendingFinalizers();
        mgr.Update(1, 0f, 0f, 0f);
        // Counts the keys still present in ui_listeners; 0 means the Update removed all three.
        Assert.Equal(0.0, Num(LuaEnv.Get("(function() local n = 0 for _, k in ipairs(keys) do if ui_listeners[k] then n = n + 1 end end return n end)()")));
    }

    [Fact]
    public void CoroutineRunnerCallsBackAfterNestedYield()
    {
        LuaEnv.Boot();
        GameObject game = ResourceMgr.LoadUIResources("Misc/Prefab/g_GameSingleton");
        // The passed enumerator yields three times, so the callback must wait for all three
        // frames.
        LuaEnv.Run("local go, y = ...; go:GetComponent('Coroutine_Runner'):YieldAndCallback(y, function() done = true end)", game, Frames(3));
        EngineLoop.Run(2);
        // After two frames the enumerator has not finished and done is still nil.
        Assert.Null(LuaEnv.Get("done"));
        EngineLoop.Run(1);
        Assert.Equal(true, LuaEnv.Get("done"));
    }

    /// <summary>
    /// Yields null n times, so the enumerator finishes on its n-th resumption.
    /// </summary>
    static IEnumerator Frames(int n)
    {
        for (int i = 0; i < n; i++) yield return null;
    }

    [Fact]
    public void LabelsLocalisedThroughLuaLan()
    {
        LuaEnv.Boot();
        LuaEnv.Run("strings.title = 'Hello'; strings.ext = '!'");
        // a uses key title with extension '!'; b has an empty key and a null extension.
        UILabel a = Localised("title", "ext"), b = Localised("", null);
        Assert.Equal("Hello!", a.text);
        // An empty key shows the text missing.
        Assert.Equal("missing", b.text);
        // m_kChatType is indexed from zero, so element 1 reads ChatType2.
        Assert.Equal("ChatType2", UTF8String.m_kChatType[1]);
    }

    static UILabel Localised(string key, string ext)
    {
        GameObject go = new GameObject("label");
        go.SetActive(false);
        UILabel label = go.AddComponent<UILabel>();
        // The UILabel is added first and the key is set while the object is inactive, so the text
        // is already filled in when the object is activated.
        LabelLocalizeMgr m = go.AddComponent<LabelLocalizeMgr>();
        m.nameInCSV = key;
        m.extension = ext;
        go.SetActive(true);
        return label;
    }

    [Fact]
    public void LuaErrorsReachGameInit()
    {
        // Releasing the singleton means the error state read below comes only from this boot.
        Singleton<GameInit>.Release();
        LuaEnv.WriteScript("main", "return { Init = function() error('boom') end }");
        // An error raised in main's Init leaves Boot as LuaScriptException, and GameInit has
        // already recorded FailedToAnalyzeLua.
        Assert.Throws<LuaScriptException>(() => LuaEnv.Boot());
        GameInit gi = Singleton<GameInit>.Instance();
        Assert.Equal(CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua, gi.ErrorState);
        Assert.Equal((int)CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua, gi.AnalyzeError);
        Assert.Contains("boom", gi.LastErrorMsg1);
        // Lua can read the same state through cs.GetClientInitErrorState.
        Assert.Equal((double)CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua, Num(LuaEnv.Get("cs.GetClientInitErrorState()")));
        Singleton<ScriptMgr>.Instance().SafeLoadLuaScript("no_such_script");
        Assert.Contains("no_such_script", gi.LastErrorMsg2);

        // An entry script that fails as it loads: the boot returns with the loader error.
        Singleton<GameInit>.Release();
        LuaEnv.WriteScript("main", "error('top')");
        // An error raised while main itself loads does not throw out of Boot; it is recorded as
        // LuaLoaderError instead.
        LuaEnv.Boot();
        gi = Singleton<GameInit>.Instance();
        Assert.Equal((int)CLIENT_INIT_ERROR_STATE.LuaLoaderError, gi.AnalyzeError);
        Assert.Contains("top", gi.LastErrorMsg1);
    }
}
