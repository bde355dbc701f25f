using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

// Effects, shadows, capture and quality (issue 10, E1-E25).
public class EffectTests : IDisposable
{
    public EffectTests()
    {
        FxEnv.Start();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    static GameObject Load(string path)
    {
        return ResourceMgr.SyncLoadResource("Effect/Test/" + path, true, false);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);
    }

    [Fact]
    public void E1_ParticleExports()
    {
        GameObject go = Load("Unit");
        GameObject fx = go.transform.Find("Fx").gameObject;
        FxEnv.Lua("fx", "particles", go, fx);
        ParticleSystem ps = fx.GetComponent<ParticleSystem>(), sub = fx.transform.Find("Sub").GetComponent<ParticleSystem>();
        Assert.True(ps.isPlaying && sub.isPlaying);
        Assert.False(ps.emission.enabled || sub.emission.enabled);
        Assert.Equal(2f, fx.GetComponent<ParticleScale>().Scale);
        Assert.Equal(0.5f, ps.startDelay);
        Assert.Equal(3f, ps.startLifetime);
    }

    [Fact]
    public void E5_MaterialExports()
    {
        GameObject go = Load("Unit");
        FxEnv.Lua("fx", "materials", go);
        Material[] mats = go.GetComponent<MeshRenderer>().sharedMaterials;
        Assert.Equal("tex", mats[0].mainTexture.name);
        Assert.Null(mats[0].GetTexture("_DetailTex"));
        Assert.Equal("tex", mats[1].GetTexture("_DetailTex").name);
        Assert.Null(mats[1].mainTexture);
    }

    [Fact]
    public void E6_E7_ShadowsFollowUnits()
    {
        FxEnv.Boot();
        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Medium);
        GameObject go = Load("Unit");
        go.transform.position = new Vector3(3, 1, 4);
        FxEnv.Lua("fx", "shadows", go, (int)QualityLevel.Medium);
        EngineLoop.Frame();
        Mesh mesh = Game.Instance().GetShadowPool().GetComponent<MeshFilter>().mesh;
        Near(new Vector3(3.5f, 1.02f, 4.5f), mesh.vertices[2]);
        go.transform.position = new Vector3(-2, 1, 0);
        EngineLoop.Frame();
        Near(new Vector3(-2.5f, 1.02f, -0.5f), mesh.vertices[0]);
        PlanarShadow planar = go.GetComponent<PlanarShadow>();
        Assert.False(planar.enabled);
        Assert.Equal(2, go.GetComponent<MeshRenderer>().sharedMaterials.Length);

        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.High);
        EngineLoop.Frame();
        Near(new Vector3(0, 0.02f, 0), mesh.vertices[0]);
        Material shadowMtl = go.GetComponent<MeshRenderer>().sharedMaterials[2];
        Assert.Equal(-1.1f, shadowMtl.GetVector("_ShadowPlane").w, 4);
        Near(new Vector3(1, -1, 0).normalized, shadowMtl.GetVector("_LightDir"));
        Assert.Equal(0.4f, shadowMtl.GetColor("_ShadowColor").a);
        FxEnv.Lua("fx", "remove_planar", go);
        EngineLoop.Frame();
        Assert.Null(go.GetComponent<PlanarShadow>());
        Assert.Equal(2, go.GetComponent<MeshRenderer>().sharedMaterials.Length);
    }

    [Fact]
    public void E8_ScreenEffectsRunOverFrames()
    {
        FxEnv.Boot();
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        ScreenOverlay overlay = cam.AddComponent<ScreenOverlay>();
        overlay.intensity = 0;
        overlay.enabled = false;
        FxEnv.Lua("fx", "screen", 1);
        Assert.True(CameraCtrl.S_CAMERA_FADE_IN);
        Assert.True(overlay.enabled);
        EngineLoop.Run(3);
        Assert.True(overlay.intensity > 0 && overlay.intensity < 0.8f && overlay.enabled);
        FadeEffectControl fade = cam.GetComponent<FadeEffectControl>();
        Assert.True(fade.m_fAlpha > 0 && fade.m_fAlpha < 1);
        Assert.True(EngineLoop.RunUntil(() => !overlay.enabled, 300));
        Assert.True(overlay.intensity >= 0.79f);
        Assert.Equal(1f, fade.m_fAlpha);
        Assert.False(FadeEffectControl.m_bInEffect);
        FxEnv.Lua("fx", "screen", 2);
        EngineLoop.Run(30);
        Assert.True(fade == null && cam.GetComponent<FadeEffectControl>() == null);
    }
}

// Engine, game and Lua start for the effect and audio tests.
static class FxEnv
{
    public static string Root;

    public static void Start()
    {
        EngineLoop.Reset();
        Root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(Root, "Resources")))
        {
            Root = Path.GetDirectoryName(Root.TrimEnd('/', '\\'));
        }
        string data = Path.Combine(Path.GetTempPath(), "fx-tests");
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
        EngineLoop.Init(Path.Combine(Root, "Resources"), data);
    }

    // The game object through its start, up to the shadow pool.
    public static void Boot()
    {
        Game game = new GameObject("Game").AddComponent<Game>();
        game.InitStartFlag = true;
        Assert.True(EngineLoop.RunUntil(() => game.IsInitialized, 300));
    }

    // Calls fn of the test script tests/Lua/<script>.lua, run through ScriptMgr.
    public static object[] Lua(string script, string fn, params object[] args)
    {
        ScriptMgr mgr = Singleton<ScriptMgr>.Instance();
        string dir = Path.Combine(Application.persistentDataPath, "Lua");
        if (!File.Exists(Path.Combine(dir, script + ".lua")))
        {
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(Root, "tests", "Lua", script + ".lua"), Path.Combine(dir, script + ".lua"));
            mgr.Init("main");
        }
        LuaTable t = (LuaTable)mgr.LoadLuaScript(script)[0];
        LuaFunction f;
        t.Get<string, LuaFunction>(fn, out f);
        return f.Call(args);
    }
}
