using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

// The UI exports (UIExport2Lua, ComponentExport2Lua) driven by the scripts tests/Lua/ui_*.lua
// through the game's ScriptMgr, with frames and touches between their steps.
public class UiLuaTests : IDisposable
{
    LuaTable m_Script;

    public UiLuaTests()
    {
        UiTests.Start();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    void Script(string name)
    {
        string dir = Path.Combine(Application.persistentDataPath, "Lua");
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(UiTests.Root, "tests", "Lua", name + ".lua"), Path.Combine(dir, name + ".lua"), true);
        ScriptMgr mgr = Singleton<ScriptMgr>.Instance();
        mgr.Init("main");
        m_Script = (LuaTable)mgr.LoadLuaScript(name)[0];
    }

    void Step(string fn, params object[] args)
    {
        LuaFunction f;
        m_Script.Get<string, LuaFunction>(fn, out f);
        f.Call(args);
    }

    static void Touches(params Touch[] touches)
    {
        Input.SetTouches(touches);
        EngineLoop.Frame();
    }

    static Touch Finger(int id, float x, float y, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
    }

    static void Swipe(Vector2 from, Vector2 by, int steps)
    {
        Touches(Finger(0, from.x, from.y, TouchPhase.Began));
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = from + by * i / steps;
            Touches(Finger(0, p.x, p.y, TouchPhase.Moved));
        }
        Touches(Finger(0, from.x + by.x, from.y + by.y, TouchPhase.Ended));
    }

    [Fact]
    public void ListsFillRecycleAndReportClicks()
    {
        Script("ui_lists");
        Step("load");
        EngineLoop.Frame();
        Step("filled");
        EngineLoop.Run(20);
        Step("held");
        Step("scroll");
        Swipe(new Vector2(568, 320), new Vector2(-80, 0), 4);
        EngineLoop.Run(60);
        Step("scrolled");
    }

    [Fact]
    public void WidgetsTakeColoursSizesTexturesAndCallBack()
    {
        Script("ui_widgets");
        Step("load");
        EngineLoop.Frame();
        Transform label = GameObject.Find("Widgets").transform.Find("Label");
        UICamera.lastWorldPosition = label.position;
        Step("url", "home");
        UICamera.lastWorldPosition = label.TransformPoint(new Vector3(0, 100, 0));
        Step("url", new object[] { null });
        Step("inputs");
        Step("layout");
        Step("alpha");
        EngineLoop.Frame();
        Step("alphaFollowed");
        EngineLoop.Frame();
        Step("alphaStopped");
        Step("labels");
        Step("textures");
        Step("grids");
        EngineLoop.Run(2);
        Step("custom");
    }

    [Fact]
    public void WorldPositionsTweensGesturesAndComponents()
    {
        Script("ui_world");
        Game game = new GameObject("Game").AddComponent<Game>();
        Step("load");
        Input.SetMouse(new Vector3(10, 20, 0), false);
        UnityPlayerJava.KeyboardHeight = 200;
        EngineLoop.Frame();
        try
        {
            Step("mapped", game.UiCamera);
            EngineLoop.Frame();
            Step("components");
            EngineLoop.Run(20);
            Step("followed");
        }
        finally
        {
            UnityPlayerJava.KeyboardHeight = 0;
        }
        Swipe(new Vector2(100, 100), new Vector2(0, 180), 6);
        Swipe(new Vector2(100, 300), new Vector2(180, 0), 6);
        Touches(Finger(0, 300, 300, TouchPhase.Began), Finger(1, 700, 300, TouchPhase.Began));
        Touches(Finger(0, 400, 300, TouchPhase.Moved), Finger(1, 600, 300, TouchPhase.Moved));
        Touches(Finger(0, 400, 300, TouchPhase.Ended), Finger(1, 600, 300, TouchPhase.Ended));
        Step("gestures");
    }
}
