/*
 * Drives effect, shadow, screen-effect, capture, quality and device behaviour. It loads prefabs
 * from Effect/Test or builds objects by hand, calls the fx Lua module through FxEnv, then steps
 * EngineLoop frames and asserts on components, materials and engine settings. The constructor runs
 * FxEnv.Start before every test, which clears the cached script, releases the QualityManager
 * singleton and drops the AudioPlayer instance, so no state leaks between tests. Tests that need
 * the shadow pool, the UI camera or a battlefield call BootGame first. As in the city tests, the
 * delay and curve numbers read one frame as 1/30 s.
 */
using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

// Effects, shadows, capture and quality (issue 10, E1-E25).
public class EffectTests : TestEnv
{
    /// <summary>
    /// xUnit constructs the class again for each test, so this reset runs before every test.
    /// </summary>
    public EffectTests()
    {
        FxEnv.Start();
    }

    static GameObject Load(string path)
    {
        // All paths are relative to Effect/Test/.
        return ResourceMgr.SyncLoadResource("Effect/Test/" + path, true, false);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Fixed tolerance of 1e-4 on the distance between the vectors.
        Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);
    }

    [Fact]
    public void E1_ParticleExports()
    {
        GameObject go = Load("Unit");
        GameObject fx = go.transform.Find("Fx").gameObject;
        // particles gets both the unit and its Fx child.
        FxEnv.Lua("fx", "particles", go, fx);
        ParticleSystem ps = fx.GetComponent<ParticleSystem>(), sub = fx.transform.Find("Sub").GetComponent<ParticleSystem>();
        Assert.True(ps.isPlaying && sub.isPlaying);
        // Both systems are playing, yet neither emits.
        Assert.False(ps.emission.enabled || sub.emission.enabled);
        Assert.Equal(2f, fx.GetComponent<ParticleScale>().Scale);
        Assert.Equal(0.5f, ps.startDelay);
        Assert.Equal(3f, ps.startLifetime);
    }

    [Fact]
    public void E5_MaterialExports()
    {
        GameObject go = Load("Unit");
        // Afterwards the first material has the texture as its main texture and no detail texture,
        // and the second the reverse.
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
        BootGame();
        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Medium);
        GameObject go = Load("Unit");
        go.transform.position = new Vector3(3, 1, 4);
        // The quality level crosses into Lua as an int.
        FxEnv.Lua("fx", "shadows", go, (int)QualityLevel.Medium);
        EngineLoop.Frame();
        Mesh mesh = Game.Instance().GetShadowPool().GetComponent<MeshFilter>().mesh;
        // Vertex 2 is the unit's position plus (0.5, 0.02, 0.5), a ground quad of half-width 0.5
        // lifted 0.02: (3,1,4) gives (3.5,1.02,4.5).
        Near(new Vector3(3.5f, 1.02f, 4.5f), mesh.vertices[2]);
        go.transform.position = new Vector3(-2, 1, 0);
        EngineLoop.Frame();
        // After the unit moves to (-2,1,0), vertex 0 is the opposite corner, offset (-0.5, 0.02,
        // -0.5).
        Near(new Vector3(-2.5f, 1.02f, -0.5f), mesh.vertices[0]);
        PlanarShadow planar = go.GetComponent<PlanarShadow>();
        // At Medium the planar shadow is disabled and the renderer keeps its two materials.
        Assert.False(planar.enabled);
        Assert.Equal(2, go.GetComponent<MeshRenderer>().sharedMaterials.Length);

        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.High);
        EngineLoop.Frame();
        // At High the fake-shadow vertex sits at (0,0.02,0), and the renderer gains a third
        // material for the planar shadow.
        Near(new Vector3(0, 0.02f, 0), mesh.vertices[0]);
        Material shadowMtl = go.GetComponent<MeshRenderer>().sharedMaterials[2];
        // The planar-shadow material carries plane w -1.1, light direction (1,-1,0) normalised and
        // shadow alpha 0.4.
        Assert.Equal(-1.1f, shadowMtl.GetVector("_ShadowPlane").w, 4);
        Near(new Vector3(1, -1, 0).normalized, shadowMtl.GetVector("_LightDir"));
        Assert.Equal(0.4f, shadowMtl.GetColor("_ShadowColor").a);
        FxEnv.Lua("fx", "remove_planar", go);
        EngineLoop.Frame();
        Assert.Null(go.GetComponent<PlanarShadow>());
        // Removing the component drops the renderer back to its two materials.
        Assert.Equal(2, go.GetComponent<MeshRenderer>().sharedMaterials.Length);
    }

    [Fact]
    public void E8_ScreenEffectsRunOverFrames()
    {
        BootGame();
        GameObject cam = Cam("Main Camera", "MainCamera").gameObject;
        FastMobilePostProcessing.FastMobileBloomDOF blur = cam.AddComponent<FastMobilePostProcessing.FastMobileBloomDOF>();
        Battlefield bf = Battlefield.Create(false);
        // Warrior 5 on the red side gives screen mode 2 a commander, whose viewport position sets
        // the blur centre.
        bf.GetFormationManager().AddFormation(2, 1, 1, 1, "xz|a-1|0|0", "2");
        BattleFormationManager.AddMilitypeInfo("1_s", "Battle/Soldier/Spear", "NPC", 1.5f, 20, 10, false, false, "", "", 0, false);
        bf.GetWarriors().AddWarrior(5, ESIDE.SIDE_RED, 3, 40, 100, 100, 2, EMILITYPE.MT_QIANG, 0, false, 0, false, "_s", 1);
        ScreenOverlay overlay = cam.AddComponent<ScreenOverlay>();
        // The overlay starts at intensity 0 and disabled, so any change comes from the screen
        // export.
        overlay.intensity = 0;
        overlay.enabled = false;
        // Screen mode 1 sets the camera fade-in flag and enables the overlay at once.
        FxEnv.Lua("fx", "screen", 1);
        Assert.True(CameraCtrl.S_CAMERA_FADE_IN);
        Assert.True(overlay.enabled);
        EngineLoop.Run(3);
        // After 3 frames the intensity and the fade alpha are both partway through their ramps.
        Assert.True(overlay.intensity > 0 && overlay.intensity < 0.8f && overlay.enabled);
        FadeEffectControl fade = cam.GetComponent<FadeEffectControl>();
        Assert.True(fade.m_fAlpha > 0 && fade.m_fAlpha < 1);
        // When the overlay turns itself off, intensity has reached 0.8 within float slack, alpha
        // is 1 and the effect flag is clear.
        Assert.True(EngineLoop.RunUntil(() => !overlay.enabled, 300));
        Assert.True(overlay.intensity >= 0.79f);
        Assert.Equal(1f, fade.m_fAlpha);
        Assert.False(FadeEffectControl.m_bInEffect);
        FxEnv.Lua("fx", "screen", 2);
        // The commander is right of the screen centre, so x lies in (0.5, 1), and the blur centre
        // equals this viewport point.
        Vector3 centre = Camera.main.WorldToViewportPoint(bf.GetWarriorCommander(5).transform.position);
        Assert.True(centre.x > 0.5f && centre.x < 1 && centre.x == blur.RadialBlurCenterX && centre.y == blur.RadialBlurCenterY);
        EngineLoop.Run(30);
        // fade == null relies on Unity's overloaded equality, which is true for a destroyed
        // component.
        Assert.True(fade == null && cam.GetComponent<FadeEffectControl>() == null);
    }

    [Fact]
    public void E9_E10_E11_UiSceneAndClickExports()
    {
        GameObject panel = Load("Respire");
        UITexture tex = panel.transform.Find("Tex").GetComponent<UITexture>();
        Material mat = ResourceMgr.SyncLoadResource<Material>("Effect/Test/mtl");
        FxEnv.Lua("fx", "respire", tex, mat);
        // respire sets depth 5 and the given material.
        Assert.Equal(5, tex.depth);
        Assert.Same(mat, tex.material);
        EngineLoop.Run(24);
        // NGUI writes the animated _Color to the draw call's dynamic material. After 24 frames
        // (0.8 s) alpha is near 0.5, and 30 more frames bring it to 1.
        float alpha = tex.drawCall.dynamicMaterial.GetColor("_Color").a;
        Assert.True(alpha > 0.4f && alpha < 0.6f, "alpha " + alpha);
        EngineLoop.Run(30);
        Assert.Equal(1f, tex.drawCall.dynamicMaterial.GetColor("_Color").a);

        FxEnv.Lua("fx", "click");
        GameObject marker = GameObject.Find("Fx_Basis_GroundTouch");
        // click places the ground-touch marker at (1,2,3) with scale 2.
        Assert.Equal(new Vector3(1, 2, 3), marker.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), marker.transform.localScale);

        GameObject init = Load("InitObject");
        // scene turns fog on with end 50, sets the ambient colour, and gives the Ground of
        // InitObject the low material.
        FxEnv.Lua("fx", "scene");
        Assert.True(RenderSettings.fog);
        Assert.Equal(50f, RenderSettings.fogEndDistance);
        Assert.Equal(new Color(1, 0.2f, 0), RenderSettings.ambientLight);
        Assert.Equal("low", init.transform.Find("Ground").GetComponent<Renderer>().sharedMaterial.name);
    }

    [Fact]
    public void E19_CapturesStoredByKeyAndSaved()
    {
        BootGame();
        Camera ui = Game.Instance().UiCamera;
        GameObject plane = new GameObject("Plane");
        // Plane coordinates are scaled by 2/Screen.height; the target sits 100 plane units up.
        plane.transform.localScale = Vector3.one * (2f / Screen.height);
        GameObject target = new GameObject("Target");
        target.transform.parent = plane.transform;
        target.transform.localPosition = new Vector3(0, 100, 0);
        // Each screen row shows its own number (red + 256 * green), counted from the bottom.
        Texture2D rows = new Texture2D(1, Screen.height);
        for (int y = 0; y < Screen.height; y++)
        {
            // Row y stores its low byte in red and y>>8 in green. The byte casts keep 8 bits each,
            // so rows decode as r + 256·g.
            rows.SetPixel(0, y, new Color32((byte)y, (byte)(y >> 8), 0, 255));
        }
        // Every camera render blits the rows into its target, so any captured pixel carries its
        // screen row number.
        Camera.onPostRender = c => Graphics.Blit(rows, c.targetTexture);
        FxEnv.Lua("fx", "capture", new GameObject("CaptureCamera"), target);
        EngineLoop.Frame();
        // Cleared so that later renders are left alone.
        Camera.onPostRender = null;
        // captured_texture returns the texture and the saved file path for each key.
        object[] region = FxEnv.Lua("fx", "captured_texture", "region"), full = FxEnv.Lua("fx", "captured_texture", "full");
        // The region spans plane points (-20,90) to (20,110), 40 by 20 around the target; bottom
        // and size are in screen pixels.
        Vector3 bottom = ui.WorldToScreenPoint(plane.transform.TransformPoint(-20, 90, 0));
        Vector3 size = ui.WorldToScreenPoint(plane.transform.TransformPoint(20, 110, 0)) - bottom;
        Texture2D tex = (Texture2D)region[0];
        Assert.Equal((int)size.x, tex.width);
        Assert.Equal((int)size.y, tex.height);
        Color32 row = tex.GetPixel(0, 0);
        // The captured bottom row decodes to bottom.y, so the capture starts on the region's own
        // screen row.
        Assert.Equal((int)bottom.y, row.r + 256 * row.g);
        Assert.Equal(Screen.width, ((Texture2D)full[0]).width);
        Assert.Equal(Application.persistentDataPath + "/region.png", region[1]);
        Texture2D png = new Texture2D(1, 1);
        Assert.True(png.LoadImage(File.ReadAllBytes((string)region[1])));
        Assert.Equal(tex.width, png.width);
        Assert.Equal(tex.height, png.height);
        Assert.True(png.LoadImage(File.ReadAllBytes((string)full[1])));
        Assert.Equal(Screen.height, png.height);

        string dir = Environment.CurrentDirectory;
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "c:/png")).Parent.Parent.FullName;
        try
        {
            Camera snap = Cam("Snap");
            // Depth 10 draws this camera after any lower-depth camera.
            snap.depth = 10;
            snap.backgroundColor = Color.blue;
            snap.gameObject.AddComponent<UT_SnapShot>();
            EngineLoop.Frame();
            // Holding P for one frame asks for a snapshot.
            Input.SetKey(KeyCode.P, true);
            EngineLoop.Frame();
            Input.SetKey(KeyCode.P, false);
            // What the camera sees from the first cell, drawn in this frame, is what is saved.
            snap.backgroundColor = Color.red;
            EngineLoop.Frame();
            // The first cell puts the camera at (6.25, 20, 6.25); the saved image is 1024 high.
            Assert.Equal(new Vector3(6.25f, 20, 6.25f), snap.transform.position);
            Assert.True(png.LoadImage(File.ReadAllBytes("c:/png/00_.png")));
            Assert.Equal(1024, png.height);
            Assert.Equal(Color.red, png.GetPixel(0, 0));
            // Past the 16th cell the camera stays on the last one.
            for (int i = 0; i < 16; i++)
            {
                Input.SetKey(KeyCode.P, true);
                EngineLoop.Frame();
                Input.SetKey(KeyCode.P, false);
                EngineLoop.Frame();
            }
            // 6.25 and 43.75 are the centres of the first and last of four 12.5-wide steps, so the
            // files run 00_ to 33_ over a 4 by 4 grid and no 40_ is written.
            Assert.Equal(new Vector3(43.75f, 20, 43.75f), snap.transform.position);
            Assert.True(File.Exists("c:/png/33_.png"));
            Assert.False(File.Exists("c:/png/40_.png"));
        }
        finally
        {
            // Restored in finally, so the working directory is reset even when an assert fails.
            Environment.CurrentDirectory = dir;
        }
    }

    [Fact]
    public void E21_E23_E24_QualityAndDeviceExports()
    {
        QualityManager q = Singleton<QualityManager>.Instance();
        q.SetQualityLevel(QualityLevel.Low);
        GameObject tiers = Load("Quality");
        EngineLoop.Frame();
        // At Low the Mid tier is inactive and the Low tier uses the low material.
        Assert.False(tiers.transform.Find("Mid").gameObject.activeSelf);
        Assert.Equal("low", tiers.transform.Find("Low").GetComponent<Renderer>().sharedMaterial.name);
        // quality raises the level to High. That enables HIGH_QUALITY and LOD 600, sets Unity
        // quality index 0, activates Mid, deactivates High and swaps Low to mtl.
        FxEnv.Lua("fx", "quality");
        Assert.Equal(QualityLevel.High, q.CurrentQualityLevel);
        Assert.True(Shader.IsKeywordEnabled("HIGH_QUALITY"));
        Assert.Equal(600, Shader.globalMaximumLOD);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.True(tiers.transform.Find("Mid").gameObject.activeSelf);
        Assert.False(tiers.transform.Find("High").gameObject.activeSelf);
        Assert.Equal("mtl", tiers.transform.Find("Low").GetComponent<Renderer>().sharedMaterial.name);

        object[] info = FxEnv.Lua("fx", "device");
        Assert.Equal(SystemInfo.graphicsDeviceName, info[0]);
        // Lua numbers come back as double, so the int memory size is cast before comparing.
        Assert.Equal((double)SystemInfo.systemMemorySize, info[4]);
        Assert.Equal("Window", info[5]);
        // device also sets the sleep timeout to 30 and the target frame rate to 45.
        Assert.Equal(30, Screen.sleepTimeout);
        Assert.Equal(45, Application.targetFrameRate);

        q.SetQualityLevel(QualityLevel.Medium);
        // A playing BGM makes sure the AudioPlayer object has sources whose volume can be checked.
        AudioPlayer.Instance().Play(AUDIO_TYPE.AT_SCENE_BGM, "Audio/bgm", true);
        GameObject saving = new GameObject("PowerSaving");
        saving.AddComponent<UIPowerSaving>();
        // At Medium, UIPowerSaving lowers the frame rate to 15 and every source's volume to 0.3;
        // destroying it brings back 45 and 1.
        EngineLoop.Frame();
        Assert.Equal(15, Application.targetFrameRate);
        AudioSource[] sources = GameObject.Find("AudioPlayer").GetComponents<AudioSource>();
        Assert.All(sources, s => Assert.Equal(0.3f, s.volume));
        // UnityEngine.Object is spelled out because using System makes a bare Object ambiguous.
        UnityEngine.Object.Destroy(saving);
        EngineLoop.Frame();
        Assert.Equal(45, Application.targetFrameRate);
        Assert.All(sources, s => Assert.Equal(1f, s.volume));
    }

    static ParticleSystem Emitter(string name, float lifetime)
    {
        // A new, playing particle system with the given start lifetime.
        ParticleSystem ps = new GameObject(name).AddComponent<ParticleSystem>();
        ps.startLifetime = lifetime;
        ps.Play();
        return ps;
    }

    [Fact]
    public void E2_ParticlesDieOutThenGo()
    {
        ParticleSystem a = Emitter("A", 0.5f), b = Emitter("B", 0.5f);
        EngineLoop.Run(10);
        // Destroy with a 0.5 delay and Hide both report that they took the object.
        Assert.True(ParticleControl.Destroy(a.gameObject, 0.5f));
        Assert.True(ParticleControl.Hide(b.gameObject));
        EngineLoop.Run(3);
        // Three frames in, a is still emitting, while b has stopped emitting but keeps live
        // particles and stays active.
        Assert.True(a.isEmitting && !b.isEmitting && b.particleCount > 0 && b.gameObject.activeSelf);
        // a is destroyed within 120 frames; b is left inactive instead, with its ParticleControl
        // removed.
        Assert.True(EngineLoop.RunUntil(() => a == null, 120));
        Assert.False(b.gameObject.activeSelf);
        Assert.Null(b.GetComponent<ParticleControl>());

        ParticleSystem ui = Emitter("UI", 1);
        ui.gameObject.AddComponent<ParticleUIAdapter>();
        // 2272 is twice 1136, so the size multiplier doubles to 2; back at 1136×640 it returns to
        // 1.
        Screen.SetSize(2272, 640);
        EngineLoop.Frame();
        Assert.Equal(2f, ui.main.startSizeMultiplier, 4);
        Assert.Equal(10f, ui.main.startSpeedMultiplier, 4);
        Screen.SetSize(1136, 640);
        EngineLoop.Frame();
        Assert.Equal(1f, ui.main.startSizeMultiplier, 4);
    }

    [Fact]
    public void E3_RandomCopiesEveryInterval()
    {
        GameObject root = new GameObject("Scatter");
        // The root is inactive so the fields are set before the component starts.
        root.SetActive(false);
        GameObject clone = new GameObject("Clone");
        clone.transform.parent = root.transform;
        FxRandomInScale fx = root.AddComponent<FxRandomInScale>();
        fx.fxClone = clone;
        fx.fxCnt = 3;
        fx.interval = 0.2f;
        fx.length = 4;
        fx.playOriginal = false;
        root.SetActive(true);
        EngineLoop.Frame();
        // Three copies plus the clone make four children, and the clone itself stays hidden.
        Assert.Equal(4, root.transform.childCount);
        Assert.False(clone.activeSelf);
        // Within 12 frames all three copies are shown, each within ±2 in x and ±0.5 in z of the
        // root.
        EngineLoop.Run(12);
        int shown = 0;
        foreach (Transform t in root.transform)
        {
            shown += t.gameObject.activeSelf ? 1 : 0;
            Assert.True(Mathf.Abs(t.localPosition.x) <= 2 && Mathf.Abs(t.localPosition.z) <= 0.5f);
        }
        Assert.Equal(3, shown);

        root.SetActive(false);
        // In infinite mode the root ends with five children after 30 frames.
        fx.infinite = true;
        root.SetActive(true);
        EngineLoop.Run(30);
        Assert.Equal(5, root.transform.childCount);
        // Disabled while a copy is shown: that copy still goes.
        root.SetActive(false);
        EngineLoop.Run(10);
        root.SetActive(true);
        EngineLoop.Run(30);
        Assert.Equal(5, root.transform.childCount);
    }

    [Fact]
    public void E4_FxHelperEventAndBinder()
    {
        FxEnv.Lua("fx", "watch_fx");
        CP_FxHelper helper = new GameObject("Helper").AddComponent<CP_FxHelper>();
        helper.delayTime = 0.3f;
        helper.SetIndex(7);
        // 5 frames ≈ 0.17 s is under the 0.3 s delay, so no event yet; at 15 frames (0.5 s) one
        // event with index 7 has been seen.
        EngineLoop.Run(5);
        Assert.Equal(0.0, FxEnv.Lua("fx", "fx_events_seen")[0]);
        EngineLoop.Run(10);
        Assert.Equal(new object[] { 1.0, 7.0 }, FxEnv.Lua("fx", "fx_events_seen"));

        GameObject parent = new GameObject("Parent"), target = new GameObject("Target");
        parent.transform.position = new Vector3(10, 0, 0);
        target.transform.parent = parent.transform;
        target.transform.localPosition = new Vector3(0, 0, 5);
        CP_FxBinder binder = new GameObject("Binder").AddComponent<CP_FxBinder>();
        // Back at distance 2 from the target at world (10,0,5) gives (10,0,3), and Backward sets
        // yaw 90.
        binder.SetTarget(target.transform, 2, false, EPosition.Back, EDirection.Backward);
        EngineLoop.Frame();
        Near(new Vector3(10, 0, 3), binder.transform.position);
        Near(new Vector3(0, 90, 0), binder.transform.rotation.eulerAngles);
        // Left and Right are a quarter turn from behind: on the target's sides, not in front or behind.
        binder.SetTarget(target.transform, 2, false, EPosition.Left, EDirection.None);
        EngineLoop.Frame();
        Near(target.transform.position - target.transform.right * 2, binder.transform.position);
        binder.SetTarget(target.transform, 2, false, EPosition.Right, EDirection.None);
        EngineLoop.Frame();
        Near(target.transform.position + target.transform.right * 2, binder.transform.position);
    }

    [Fact]
    public void E12_E14_MaterialFallbackAndAnimations()
    {
        GameObject go = new GameObject("Fx");
        go.SetActive(false);
        Material broken = new Material(Shader.Find("Hidden/InternalErrorShader")), fine = new Material(Shader.Find("Unlit/Color"));
        FxMaterialCollection collection = go.AddComponent<FxMaterialCollection>();
        // Materials and ShaderNames pair up by index: the broken material goes with
        // Mobile/Diffuse.
        collection.Materials.AddRange(new[] { broken, fine });
        collection.ShaderNames.AddRange(new[] { "Mobile/Diffuse", "Unlit/Texture" });
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = fine;
        MaterialAlphaAnim alpha = go.AddComponent<MaterialAlphaAnim>();
        alpha._curve = AnimationCurve.Linear(0, 0, 1, 1);
        alpha._shaderPropName = "_Color";
        UVAnim uv = go.AddComponent<UVAnim>();
        uv.colCount = uv.rowCount = 2;
        uv.fps = 10;
        uv.repeat = 1;
        // Activation gives the broken material its named shader, while the working one keeps
        // Unlit/Color.
        go.SetActive(true);
        Assert.Equal("Mobile/Diffuse", broken.shader.name);
        Assert.Equal("Unlit/Color", fine.shader.name);
        // 6 frames = 0.2 s on the linear 0-to-1 curve gives alpha 0.2.
        EngineLoop.Run(6);
        Material mat = renderer.material;
        Assert.Equal(0.2f, mat.GetColor("_Color").a, 1);
        // Two columns by two rows make each cell half the texture in both directions.
        Assert.Equal(new Vector2(0.5f, 0.5f), mat.GetTextureScale("_MainTex"));
        // With repeat 1, four cells at 10 fps end after 0.4 s; the UVAnim then removes itself and
        // leaves the texture scale at zero.
        Assert.True(EngineLoop.RunUntil(() => go.GetComponent<UVAnim>() == null, 30));
        Assert.Equal(Vector2.zero, mat.GetTextureScale("_MainTex"));

        GameObject model = new GameObject("Model");
        SkinnedMeshRenderer skin = new GameObject("Skin").AddComponent<SkinnedMeshRenderer>();
        skin.transform.parent = model.transform;
        skin.sharedMaterial = fine;
        // Over 30 frames the twinkle keeps green between 0.5 and 0.7 and touches 0.5.
        model.AddComponent<ModelTwinkle>().SetColor(new Color(0.5f, 0.5f, 0.5f));
        float low = 1, high = 0;
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Frame();
            low = Mathf.Min(low, skin.material.GetColor("_Color").g);
            high = Mathf.Max(high, skin.material.GetColor("_Color").g);
        }
        Assert.True(low == 0.5f && high > 0.5f && high <= 0.7f);
    }

    static Camera Cam(string name, string tag = "Untagged")
    {
        // A new, untagged camera unless a tag is given.
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go.AddComponent<Camera>();
    }

    [Fact]
    public void E13_ShakesClaimTheirFlagWhileRunning()
    {
        GameObject go = new GameObject("Shake");
        go.SetActive(false);
        FxShakeCamera shake = go.AddComponent<FxShakeCamera>();
        shake._animation = new AnimationClip();
        shake._delayTime = 0.2f;
        go.SetActive(true);
        // 3 frames (0.1 s) come before the 0.2 s delay; after 9 frames (0.3 s) the shake is
        // running.
        EngineLoop.Run(3);
        Assert.False(FxShakeCamera.IsShaking);
        EngineLoop.Run(6);
        Assert.True(FxShakeCamera.IsShaking);
        Assert.True(EngineLoop.RunUntil(() => !FxShakeCamera.IsShaking, 40));

        GameObject ui = new GameObject("UiShake");
        ui.transform.localPosition = new Vector3(0, 0.1f, 0);
        ui.AddComponent<FxShakeUiCamera>();
        // A UI shake reports its local position through the static ShakeLocalPosotion and sets
        // IsShaking.
        EngineLoop.Frame();
        Assert.True(FxShakeUiCamera.IsShaking);
        Assert.Equal(new Vector3(0, 0.1f, 0), FxShakeUiCamera.ShakeLocalPosotion);
        // Deactivating clears the flag at once, without waiting for a frame.
        ui.SetActive(false);
        Assert.False(FxShakeUiCamera.IsShaking);
    }

    [Fact]
    public void E15_E16_CameraInsideAndRenderQueue()
    {
        Camera cam = Cam("Main", "MainCamera");
        // A kinematic rigidbody on the camera lets its box raise trigger events with the house's
        // trigger collider.
        cam.gameObject.AddComponent<BoxCollider>();
        cam.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        cam.transform.position = new Vector3(0, 0, -10);
        GameObject house = new GameObject("House");
        house.AddComponent<BoxCollider>().isTrigger = true;
        CP_CameraColliderTransparent glass = house.AddComponent<CP_CameraColliderTransparent>();
        glass.hide = false;
        MeshRenderer wall = new GameObject("Wall").AddComponent<MeshRenderer>();
        wall.transform.parent = house.transform;
        wall.sharedMaterial = new Material(Shader.Find("Mobile/Diffuse"));
        wall.material.color = Color.red;
        EngineLoop.Frame();
        // Entering the house at the origin turns the wall transparent at alpha 0.3; leaving again
        // restores Mobile/Diffuse and red.
        cam.transform.position = Vector3.zero;
        EngineLoop.Frame();
        Assert.Equal("Legacy Shaders/Transparent/Diffuse", wall.material.shader.name);
        Assert.Equal(0.3f, wall.material.color.a);
        cam.transform.position = new Vector3(0, 0, -10);
        EngineLoop.Frame();
        Assert.Equal("Mobile/Diffuse", wall.material.shader.name);
        Assert.Equal(Color.red, wall.material.color);

        Material shared = wall.sharedMaterial;
        SetRenderQueue queue = house.AddComponent<SetRenderQueue>();
        queue.mRendererQueue = 5;
        EngineLoop.Frame();
        queue.SetRenderQueueBase(3000);
        // Base 3000 plus the offset 5 gives 3005, set on a new material instance.
        Assert.Equal(3005, wall.sharedMaterial.renderQueue);
        Assert.NotSame(shared, wall.sharedMaterial);
        // ResetData leaves the raised queue in place.
        queue.ResetData();
        Assert.Equal(3005, wall.sharedMaterial.renderQueue);
    }

    [Fact]
    public void E17_E18_CameraHelpers()
    {
        Camera cam = Cam("Scene"), other = Cam("Other");
        RenderTargetMgr target = cam.gameObject.AddComponent<RenderTargetMgr>();
        // A render gives the camera a screen-sized target, which is gone again after the frame.
        cam.Render();
        Assert.Equal(Screen.width, cam.targetTexture.width);
        EngineLoop.Frame();
        Assert.Null(cam.targetTexture);
        // At resolution 0.5 the target is half the screen height.
        target.SetResolution(0.5f);
        cam.Render();
        Assert.Equal(Screen.height / 2, cam.targetTexture.height);

        RenderSettings.fog = true;
        HideCameras hide = cam.gameObject.AddComponent<HideCameras>();
        // HideCameras turns other cameras and fog off; destroying it turns them back on and
        // disables its own camera.
        EngineLoop.Frame();
        Assert.False(other.enabled || RenderSettings.fog);
        Assert.True(cam.enabled);
        UnityEngine.Object.Destroy(hide);
        EngineLoop.Frame();
        Assert.True(other.enabled && RenderSettings.fog);
        Assert.False(cam.enabled);

        Screen.SetSize(1024, 768);
        other.gameObject.AddComponent<UT_FOVAdapter>();
        EngineLoop.Frame();
        // Height/width is 768/1024 = 0.75, so 60 · 0.75 · 1136/640 = 79.875 degrees.
        Assert.Equal(60f * 0.75f * 1136 / 640, other.fieldOfView, 3);
    }

    [Fact]
    public void E20_CombinedMeshAndQuad()
    {
        Material mat = new Material(Shader.Find("Mobile/Diffuse"));
        SkinnedMeshRenderer[] parts = new SkinnedMeshRenderer[2];
        for (int i = 0; i < 2; i++)
        {
            parts[i] = new GameObject("Part" + i).AddComponent<SkinnedMeshRenderer>();
            // The two parts sit at x 0 and x 10, each with one bone on itself.
            parts[i].transform.position = new Vector3(i * 10, 0, 0);
            parts[i].sharedMesh = Geometries.Quad.CreateQuadMesh();
            parts[i].sharedMesh.boneWeights = new BoneWeight[4];
            parts[i].bones = new[] { parts[i].transform };
            parts[i].sharedMaterial = mat;
        }
        GameObject combined = SkinnedMeshCombiner.Combine(parts, new Bounds(Vector3.zero, Vector3.one * 20), mat);
        SkinnedMeshRenderer smr = combined.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal("CombinedSkinnedMesh", combined.name);
        Assert.Equal(8, smr.sharedMesh.vertexCount);
        // Vertex 6 is the second part's vertex at (1,0,1) shifted by its x 10; the parts'
        // renderers are disabled.
        Assert.Equal(new Vector3(11, 0, 1), smr.sharedMesh.vertices[6]);
        // The second part's vertices point at bone 1.
        Assert.Equal(1, smr.sharedMesh.boneWeights[5].boneIndex0);
        Assert.False(parts[0].enabled || parts[1].enabled);
        GameObject quad = Geometries.Quad.CreateQuadObject(mat);
        // Six indices over 3 make two triangles.
        Assert.Equal(2, quad.GetComponent<MeshFilter>().sharedMesh.triangles.Length / 3);
        Assert.Same(mat, quad.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void E25_DistanceCulling()
    {
        Cam("Main", "MainCamera");
        GameObject unit = new GameObject("Unit");
        MeshRenderer body = unit.AddComponent<MeshRenderer>();
        unit.AddComponent<LODCtrl>();
        unit.transform.position = new Vector3(12, 0, 0);
        // LODCtrl hides the renderer at x 12 and shows it again at x 5.
        EngineLoop.Frame();
        Assert.False(body.enabled);
        unit.transform.position = new Vector3(5, 0, 0);
        EngineLoop.Frame();
        Assert.True(body.enabled);

        BootGame();
        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Low);
        GameObject npc = ResourceMgr.SyncLoadResource("Effect/Test/Unit", true, false);
        npc.transform.position = new Vector3(5, 0, 0);
        npc.AddComponent<FakeShadow>();
        npc.AddComponent<CharacterLODCtrl>();
        EngineLoop.Frame();
        Mesh mesh = Game.Instance().GetShadowPool().GetComponent<MeshFilter>().mesh;
        // At Low the shadow half-width is 0.7, so a unit at (5,0,0) has its corner at (5.7, 0.02,
        // 0.7).
        Near(new Vector3(5.7f, 0.02f, 0.7f), mesh.vertices[2]);
        npc.transform.position = new Vector3(12, 0, 0);
        EngineLoop.Run(2);
        Assert.False(npc.GetComponent<MeshRenderer>().enabled);
        // Moved out to x 12, the unit is hidden and its shadow collapses to (0, 0.02, 0).
        Near(new Vector3(0, 0.02f, 0), mesh.vertices[2]);
        npc.transform.position = new Vector3(0, 0, 5);
        EngineLoop.Run(2);
        Near(new Vector3(0.7f, 0.02f, 5.7f), mesh.vertices[2]);
        Game.Instance().GetShadowPool().m_eMtlType = ShadowPool.ShadowMaterial.SM_ATLAS;
        EngineLoop.Frame();
        npc.GetComponent<FakeShadow>().SetMiliType((EMILITYPE)5);
        EngineLoop.Frame();
        // With the atlas material, type 5 maps to the cell from (0,0.5) to (0.5,1).
        Assert.Equal(new Vector2(0, 0.5f), mesh.uv[0]);
        Assert.Equal(new Vector2(0.5f, 1), mesh.uv[2]);
        UnityEngine.Object.Destroy(npc);
        EngineLoop.Frame();
        // After the unit is destroyed, ApplyShadow(0) returns 0.
        Assert.Equal(0, Game.Instance().GetShadowPool().ApplyShadow(0));
    }
}

// Quality, audio and Lua state for the effect and audio tests (TestEnv starts the engine).
static class FxEnv
{
    /// <summary>
    /// Must run before each test: it clears the cached Lua module, releases the QualityManager
    /// singleton and drops the AudioPlayer instance.
    /// </summary>
    public static void Start()
    {
        s_kScript = null;
        Singleton<QualityManager>.Release();
        ForgetAudioPlayer();
    }

    // The next AudioPlayer.Instance() makes a new player, as a new start of the game does.
    public static void ForgetAudioPlayer()
    {
        // Uses reflection to set the private static ms_kAudioPlayer to null.
        typeof(AudioPlayer).GetField("ms_kAudioPlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Name of the module held in s_kScript.
    /// </summary>
    static string s_kName;
    static LuaTable s_kScript;

    // Calls fn of the test script tests/Lua/<script>.lua, loaded once per test (Start forgets it).
    public static object[] Lua(string script, string fn, params object[] args)
    {
        // Reloads when nothing is cached or when a different script is asked for, so switching
        // scripts within a test also works.
        if (s_kScript == null || s_kName != script)
        {
            s_kScript = LuaEnv.Module(script);
            s_kName = script;
        }
        return LuaEnv.Call(s_kScript, fn, args);
    }
}
