// Shared by every area's tests: each test (xunit makes one instance per test) gets the engine on
// the repository's Resources/ and a fresh data folder (Application's paths, PlayerPrefs), and
// leaves the engine reset. The engine is global, so tests run one at a time. StartServer gives the
// server stand-in that the game's start-up needs.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using LuaInterface;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestEnv : IDisposable
{
    public static readonly string RepoRoot = FindRoot();

    public string DataRoot { get; private set; }

    static EntranceServer s_kServer;

    // The server stand-in (on the port of Resources/C.txt), started once for the test run; the game's
    // start-up (GameInit) runs against it.
    public static EntranceServer StartServer()
    {
        if (s_kServer == null)
        {
            s_kServer = new EntranceServer(Path.Combine(RepoRoot, "Resources"), Path.Combine(RepoRoot, "stubs", "Server"));
        }
        s_kServer.Reset();
        return s_kServer;
    }

    public static void StopServer()
    {
        if (s_kServer != null)
        {
            s_kServer.Stop();
            s_kServer = null;
        }
    }

    // Runs frames (1 ms apart, for the game's threads and sockets) until done or the seconds pass.
    public static bool RunUntil(Func<bool> done, float seconds)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return true;
    }

    // A Game object through its start-up (GameInit against the server stand-in) up to IsInitialized.
    public static Game BootGame()
    {
        StartServer();
        Game game = new GameObject("Game").AddComponent<Game>();
        game.InitStartFlag = true;
        Assert.True(RunUntil(() => game.IsInitialized, 30f));
        return game;
    }

    // The first scene, as Player starts the game: the boot object holding GameCreate and UIGameInit.
    public static void StartGame()
    {
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scene/Start"));
    }

    public static UILoginViewNew LoginView()
    {
        return UnityEngine.Object.FindObjectOfType<UILoginViewNew>();
    }

    // The login view shown, with its login button, on the initialized game.
    public static bool LoginShown()
    {
        UILoginViewNew v = LoginView();
        return v != null && v.gameObject.activeInHierarchy && Game.Instance().IsInitialized && v.m_kBtnLogin.activeSelf;
    }

    // StartGame, then frames until LoginShown (30 s at most).
    public static UILoginViewNew StartToLogin()
    {
        StartGame();
        Assert.True(RunUntil(LoginShown, 30f));
        return LoginView();
    }

    public TestEnv()
    {
        DataRoot = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataRoot);
        EngineLoop.Reset();
        EngineLoop.Init(Path.Combine(RepoRoot, "Resources"), DataRoot);
        ResourceMgr.DoDispose();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try
        {
            Directory.Delete(DataRoot, true);
        }
        catch (Exception)
        {
        }
    }

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        }
        return dir;
    }
}

// Lua through ScriptMgr for every area's tests: Release drops ScriptMgr and its state, Boot runs
// ScriptMgr.Init on Resources/Lua with the entry script, Run executes a chunk in its state (args as
// ...), Get reads an expression back, WriteScript puts a script where ResourceMgr.LoadLua finds
// downloaded updates, Module loads test scripts of tests/Lua through a fresh Boot and Call calls a
// function of the table it returns.
public static class LuaEnv
{
    public const string Entry = "main";

    // No Lua state and no ScriptMgr, as in a fresh process.
    public static void Release()
    {
        Singleton<ScriptMgr>.Instance().ReleaseLuaState();
        Singleton<ScriptMgr>.Release();
    }

    public static ScriptMgr Boot()
    {
        Release();
        Singleton<ScriptMgr>.Instance().Init(Entry);
        return Singleton<ScriptMgr>.Instance();
    }

    public static object[] Run(string chunk, params object[] args)
    {
        LuaState state = (LuaState)typeof(ScriptMgr).GetField("m_scriptState", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Singleton<ScriptMgr>.Instance());
        object[] f = state.DoString(Encoding.UTF8.GetBytes("return function(...) " + chunk + "\nend"), "test", null);
        return ((LuaFunction)f[0]).Call(args);
    }

    public static object Get(string expr)
    {
        object[] r = Run("return " + expr);
        return r == null ? null : r[0];
    }

    public static void WriteScript(string name, string text)
    {
        string path = Path.Combine(Application.persistentDataPath, "Lua/" + name + ".lua");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    // Writes tests/Lua/<name>.lua for each name, boots and returns the table the first one returns.
    public static LuaTable Module(params string[] names)
    {
        foreach (string name in names)
        {
            WriteScript(name, File.ReadAllText(Path.Combine(TestEnv.RepoRoot, "tests", "Lua", name + ".lua")));
        }
        return (LuaTable)Boot().LoadLuaScript(names[0])[0];
    }

    public static object[] Call(LuaTable module, string fn, params object[] args)
    {
        LuaFunction f;
        module.Get<string, LuaFunction>(fn, out f);
        return f.Call(args);
    }
}
