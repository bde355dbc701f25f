// Shared by every area's tests: each test (xunit makes one instance per test) gets the engine on
// the repository's Resources/ and a fresh data folder (Application's paths, PlayerPrefs), and
// leaves the engine reset. The engine is global, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestEnv : IDisposable
{
    public static readonly string RepoRoot = FindRoot();

    public string DataRoot { get; private set; }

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
