/*
 * Drives the city, NPC, fief, pool and cross-server map behaviour in two ways: by calling Lua
 * exports of the city module, and by loading prefabs with their components. After each step the
 * test advances EngineLoop by frames and asserts on positions, visibility, layers, animations and
 * materials. Each test builds its own objects, usually a camera from MainCamera and a prefab from
 * Load. Tests whose components need the game running call BootGame, and some set the quality level
 * before creating anything. The frame-count timings (a 2 s lap half done after 30 frames, 90
 * degrees a second giving 45 after 15) read one frame as 1/30 s.
 */
using System.Globalization;
using LuaInterface;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// City, NPCs, fief, pools and the cross-server map (issue 12, C1-C17): the exports through
// tests/Lua/city.lua and ScriptMgr, the components on prefabs of Resources/City through frames.
public class CityTests : TestEnv
{
    /// <summary>
    /// Cached city module table. xUnit makes a new class instance for every test, so each test
    /// loads the module afresh on its first Lua call.
    /// </summary>
    LuaTable m_kScript;

    /// <summary>
    /// Loads the city module on first use, then calls the named function with args and returns all
    /// its results as an object array.
    /// </summary>
    object[] Lua(string fn, params object[] args)
    {
        if (m_kScript == null)
        {
            m_kScript = LuaEnv.Module("city", "city_name");
        }
        return LuaEnv.Call(m_kScript, fn, args);
    }

    static GameObject Load(string path)
    {
        // Synchronous load of a prefab by resource path; the tests then find children on the
        // result and step frames so its components run.
        return ResourceMgr.SyncLoadResource(path, true, false);
    }

    /// <summary>
    /// Camera.main finds a camera only by the MainCamera tag, so the tag is set here along with the
    /// starting position.
    /// </summary>
    static GameObject MainCamera(Vector3 pos)
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = pos;
        return cam;
    }

    /// <summary>
    /// Compares by distance rather than exact equality, so float drift from frame stepping under
    /// eps passes; the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < eps, expected + " != " + actual);
    }

    static Vector3 V(object o)
    {
        // Unboxes a Lua result already marshalled as a Vector3; any other type throws
        // InvalidCastException.
        return (Vector3)o;
    }

    [Fact]
    public void C1_C2_C3_NpcsShowByCameraDistanceAndPatrol()
    {
        BootGame();
        // Medium quality is set after BootGame and before the Lua export creates the NPCs.
        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Medium);
        // The camera starts at x 100, so the first asserts see the NPC hidden.
        GameObject cam = MainCamera(new Vector3(100, 0, 0)), parent = new GameObject("npcs");
        // The export returns four objects in a fixed order: a plain NPC, a patrolling one, a third
        // and a box one.
        object[] r = Lua("npcs", parent, cam);
        GameObject npc = (GameObject)r[0], patrol = (GameObject)r[1], high = (GameObject)r[2], box = (GameObject)r[3];
        Assert.Equal(9, parent.GetComponent<StorySystem.DungeonNPC>().id);
        // The box size "1 0.5 1" reads with a point whatever the machine's culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as decimal separator, so this frame would misread 0.5 if the size
        // string were parsed with the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        EngineLoop.Frame();
        // The original culture comes back right after the one frame that does the parsing.
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(new Vector3(1, 0.5f, 1), box.transform.Find("npc").GetComponent<BoxCollider>().size);
        Transform body = npc.transform.Find("npc"), board = npc.transform.Find("function_board_prefab");
        // The body child is put on layer 12 with the NPC tag.
        Assert.True(body.gameObject.layer == 12 && body.tag == "NPC");
        Assert.NotNull(body.GetComponent<FakeShadow>());
        Assert.NotNull(body.GetComponent<PlanarShadow>());
        Assert.Equal(0.2f, body.GetComponent<CapsuleCollider>().radius, 4);
        Assert.True(body.GetComponent<NavMeshObstacle>().carving);
        Assert.Equal("board", board.GetComponentInChildren<MeshRenderer>(true).material.mainTexture.name);
        // At x 100 both the body's mesh renderer and the function board are off.
        Assert.False(body.GetComponentInChildren<MeshRenderer>().enabled || board.gameObject.activeSelf);

        // Moving the camera to x 15 brings the NPC in range: one frame later its renderer and
        // board are on, with the board at local y 0.5.
        cam.transform.position = new Vector3(15, 0, 0);
        EngineLoop.Frame();
        Assert.True(body.GetComponentInChildren<MeshRenderer>().enabled && board.gameObject.activeSelf);
        Assert.Equal(0.5f, board.localPosition.y, 3);
        // The third NPC gets no children even at this camera distance.
        Assert.Equal(0, high.transform.childCount);
        // remove_board takes effect within a frame, after which the board child no longer exists.
        Lua("remove_board", npc);
        EngineLoop.Frame();
        Assert.Null(npc.transform.Find("function_board_prefab"));

        // The patrol NPC walks its 2 s lap from x 20 to 30 with walk playing, then rests 1 s hidden.
        Transform walker = patrol.transform.Find("npc");
        // While patrolling, the AnimationQueuer is disabled and the walk clip plays directly.
        Assert.False(walker.GetComponent<AnimationQueuer>().enabled);
        Assert.True(walker.GetComponent<Animation>().IsPlaying("walk"));
        // With a frame at 1/30 s, 30 frames are half of the 2 s lap from x 20 to 30, which puts
        // the walker near x 25.
        EngineLoop.Run(30);
        Near(new Vector3(25, 0, 0), walker.position, 0.5f);
        Renderer body2 = walker.GetComponentInChildren<MeshRenderer>();
        // Waits for the body to hide for its rest, then for it to show again, each within 40
        // frames (about 1.3 s).
        Assert.True(EngineLoop.RunUntil(() => !body2.enabled, 40));
        Assert.True(EngineLoop.RunUntil(() => body2.enabled, 40));
        // One frame after it reappears, the walker is back at the lap start, x 20.
        EngineLoop.Frame();
        Near(new Vector3(20, 0, 0), walker.position, 0.5f);

        // Out of range it hides and stops.
        EngineLoop.Run(10);
        cam.transform.position = new Vector3(100, 0, 0);
        EngineLoop.Frame();
        // The position is sampled after the first out-of-range frame; ten more frames must leave
        // it unchanged.
        Vector3 at = walker.position;
        EngineLoop.Run(10);
        Assert.False(body2.enabled);
        Assert.Equal(at, walker.position);
    }

    [Fact]
    public void C12_CityLabelsFollowTheirWorldPositions()
    {
        BootGame();
        // The camera sits 10 up and 10 back; pitched 45 degrees down, it looks at the origin.
        GameObject cam = MainCamera(new Vector3(0, 10, -10)), parent = new GameObject("labels");
        cam.transform.rotation = Quaternion.Euler(45, 0, 0);
        // The export takes a parent and a world point, and returns two values that city_delete
        // later takes, plus the label as the third result.
        object[] r = Lua("city", parent, new Vector3(2, 0, 0));
        GameObject label = (GameObject)r[2];
        // The label is renamed and moved to the NewUI layer by the export itself, before any frame
        // runs.
        Assert.Equal("refreshed", label.name);
        Assert.Equal(LayerMask.NameToLayer("NewUI"), label.layer);
        EngineLoop.Frame();
        // The label keeps the x and y of the point mapped to UI space by GetUIPosition, with z
        // fixed at 1.
        Vector3 ui = UnityTools.GetUIPosition(new Vector3(2, 0, 0));
        Near(new Vector3(ui.x, ui.y, 1), label.transform.position);
        // The scale is 9.3·√2 over the camera-to-point distance. Here (2,-10,10) has length √204 ≈
        // 14.28, so 13.15 / 14.28 ≈ 0.921.
        Assert.Equal(9.3f * Mathf.Sqrt(2) / new Vector3(2, -10, 10).magnitude, label.transform.localScale.x, 3);
        // With the camera moved to x 2, directly in line with the point, the label's x lands on 0
        // one frame later.
        cam.transform.position = new Vector3(2, 10, -10);
        EngineLoop.Frame();
        Assert.Equal(0f, label.transform.position.x, 3);

        // Deleted items go back hidden; after a clear new items still come.
        Assert.NotEqual(0.0, (double)Lua("city_delete", r[0], r[1])[0]);
        Assert.Equal(LayerMask.NameToLayer("Invisible"), label.layer);

        // A hidden attack flag goes back to the flags' pool, which hands it out again.
        CityUIManager manager = CityUIManager.Instance();
        // CreateAttackItem hands back an id, and GetItem maps that id to the flag object.
        long id = manager.CreateAttackItem(parent, Vector3.zero);
        GameObject flag = manager.GetItem(id);
        manager.SetItemVisible(id, false);
        Assert.False(flag.activeSelf);
        // The second create reuses the hidden flag, so GetItem returns the very same instance.
        Assert.Same(flag, manager.GetItem(manager.CreateAttackItem(parent, Vector3.zero)));
    }

    [Fact]
    public void C4_MoveControlWalksOrJumpsToItsTarget()
    {
        GameObject go = Load("City/NPC/npc");
        // An empty attack clip is added so that the attack started on arrival exists and IsPlaying
        // can report it.
        go.GetComponent<Animation>().AddClip(new AnimationClip(), "attack");
        // move in mode 0 turns the NPC to yaw 90, facing +x, before any frame runs.
        Lua("move", go, 0);
        Near(new Vector3(0, 90, 0), go.transform.eulerAngles);
        EngineLoop.Run(15);
        Near(new Vector3(5, 0, 0), go.transform.position, 0.1f);
        // stop with true holds the NPC at x 5 for the next ten frames; stop with false lets it
        // walk on.
        Lua("stop", go, true);
        EngineLoop.Run(10);
        Near(new Vector3(5, 0, 0), go.transform.position, 0.1f);
        Lua("stop", go, false);
        EngineLoop.Run(20);
        // The walk ends at x 9.5, where attack starts playing.
        Near(new Vector3(9.5f, 0, 0), go.transform.position);
        Assert.True(go.GetComponent<Animation>().IsPlaying("attack"));

        // Jump mode: steps of m_fMoveSpeed, then at half time a jump to 15 units from the target
        // (only if that is nearer), stopping within the stop distance.
        go.transform.position = Vector3.zero;
        Lua("move", go, 1);
        EngineLoop.Frame();
        // One frame of jump mode advances exactly one 0.2 step.
        Near(new Vector3(0.2f, 0, 0), go.transform.position);
        // From there the jump and the remaining steps reach x 9.5 within 60 frames.
        Assert.True(EngineLoop.RunUntil(() => go.transform.position.x >= 9.5f, 60));
    }

    [Fact]
    public void C5_WalkAlongPathPingPongsAndAngleIsSigned()
    {
        GameObject go = new GameObject("walker");
        go.transform.rotation = Quaternion.Euler(-45, 0, 0);
        // walk takes the object and its own transform, and returns two angles.
        object[] angles = Lua("walk", go, go.transform);
        Assert.Equal(90.0, (double)angles[0], 3);
        Assert.Equal(-90.0, (double)angles[1], 3);
        // The walker is near x 25 after 60 frames and again after 120 more; the ping-pong brings
        // it back to the same spot.
        EngineLoop.Run(60);
        Near(new Vector3(25, 0, 0), go.transform.position, 0.2f);
        EngineLoop.Run(120);
        Near(new Vector3(25, 0, 0), go.transform.position, 0.2f);
    }

    [Fact]
    public void C13_PoolsSpawnUpToTheirLimit()
    {
        GameObject template = new GameObject("template");
        // pools returns an object spawned from the template: active, at the origin and parented
        // under an object named npcs.
        object[] r = Lua("pools", template);
        GameObject a = (GameObject)r[0];
        Assert.True(a.activeSelf);
        Near(new Vector3(0, 0, 0), a.transform.position);
        Assert.Equal("npcs", a.transform.parent.name);
        EngineLoop.Frame();
        // One frame later there is no object named copies, and the template has no children.
        Assert.Null(GameObject.Find("copies"));
        Assert.Equal(0, template.transform.childCount);

        // A pool made without options spawns too.
        XEngine.SpawnPool plain = XEngine.PoolManager.Instance().Create("plain", template);
        Assert.NotNull(plain.Spawn());
        // Deleted so that the plain pool does not stay registered with the manager.
        XEngine.PoolManager.Instance().Delete(plain);

        // A pool object destroyed elsewhere (a scene change) leaves the manager.
        Object.Destroy(GameObject.Find("npcs"));
        EngineLoop.Frame();
        Assert.Null(XEngine.PoolManager.Instance().Spawn("npcs", Vector3.zero, Quaternion.identity, null));
    }

    [Fact]
    public void C14_RoutesFromThePrefabGivePositionsAndALine()
    {
        GameObject root = Load("City/Path/xgz_path");
        // routes returns eight values read from the path prefab: four positions, INVAILED_POINT at
        // indices 4, 6 and 7, and a number asserted as 10.
        object[] r = Lua("routes", root);
        Near(Vector3.zero, V(r[0]));
        Near(new Vector3(5, 0, 9), V(r[1]));
        Near(new Vector3(3, 0, 0), V(r[2]));
        Near(new Vector3(4, 0, 0), V(r[3]));
        Near(CrossServerBattle.PathManager.INVAILED_POINT, V(r[4]));
        Assert.Equal(10.0, (double)r[5], 3);
        Near(CrossServerBattle.PathManager.INVAILED_POINT, V(r[6]));
        Near(CrossServerBattle.PathManager.INVAILED_POINT, V(r[7]));
        // The route is drawn by a LineRenderer under the prefab: three points ending at (5,0,0),
        // width 0.5, and the danger material.
        LineRenderer line = root.GetComponentInChildren<LineRenderer>();
        Assert.Equal(3, line.positionCount);
        Near(new Vector3(5, 0, 0), line.GetPosition(2));
        Assert.Equal(0.5f, line.startWidth);
        Assert.Equal("default_line_mtl_danger", line.sharedMaterial.name);

        // The debug box is the main camera's view on the ground.
        GameObject cam = MainCamera(new Vector3(0, 10, 0));
        // Euler x 90 points the camera straight down from height 10. Its ground box is centred on
        // the origin, wider than a unit in x and z, and flat in y.
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        CrossServerBattleDebug dbg = cam.AddComponent<CrossServerBattleDebug>();
        EngineLoop.Frame();
        Near(Vector3.zero, dbg.bound.center);
        Assert.True(dbg.bound.size.x > 1 && dbg.bound.size.z > 1 && dbg.bound.size.y == 0);
    }

    static Touch Finger(int id, float x, float dx)
    {
        Touch t = new Touch();
        t.fingerId = id;
        t.position = new Vector2(x, 100);
        t.deltaPosition = new Vector2(dx, 0);
        t.phase = TouchPhase.Moved;
        return t;
    }

    static bool Playing(GameObject go, string state)
    {
        // Checks the current state on Animator layer 0 by name.
        return go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    [Fact]
    public void C6_FiefWalkersTurnAtTheirEnds()
    {
        GameObject fief = Load("City/Fief/fief");
        Transform walker = fief.transform.Find("Walker"), loop = fief.transform.Find("Loop");
        // At one unit a frame, nine frames bring the walker to local x 9, still facing yaw 90 and
        // at double scale.
        EngineLoop.Run(9);
        Near(new Vector3(9, 0, 0), walker.localPosition);
        Near(new Vector3(2, 2, 2), walker.localScale);
        Assert.Equal(90f, walker.localEulerAngles.y, 3);
        // On the next frame the walker has turned to yaw 180 at its end.
        EngineLoop.Frame();
        Assert.Equal(180f, walker.localEulerAngles.y, 3);

        // The loop walker (1 unit a frame) plays each waypoint's clip and flies back mirrored.
        Near(new Vector3(10, 0, 0), loop.localPosition);
        Assert.True(Playing(loop.gameObject, "land") && loop.localScale.x == 1);
        EngineLoop.Frame();
        Assert.True(Playing(loop.gameObject, "fly") && loop.localScale.x == -1);
        // Eight more frames bring the walker back to unit scale and yaw 0.
        EngineLoop.Run(8);
        Near(Vector3.one, walker.localScale);
        Assert.Equal(0f, walker.localEulerAngles.y, 3);
    }

    [Fact]
    public void C7_FiefBuildingStrikesAndCraneIdlesThenWorks()
    {
        GameObject fief = Load("City/Fief/fief");
        Transform building = fief.transform.Find("Building");
        GameObject hammer = building.Find("Hammer").gameObject, spark1 = building.Find("Spark1").gameObject, spark2 = building.Find("Spark2").gameObject;
        Animation crane = fief.transform.Find("Crane").GetComponent<Animation>();
        // After the first frame the hammer and both sparks are off, and the spark and dust effect
        // children are already in place.
        EngineLoop.Frame();
        Assert.False(hammer.activeSelf || spark1.activeSelf || spark2.activeSelf);
        Assert.Equal("spark", spark1.transform.GetChild(0).name);
        Assert.Equal("dust", building.Find("Dust").GetChild(0).name);
        // The hammer comes within 60 frames together with spark2; spark1 follows within 20 more.
        Assert.True(EngineLoop.RunUntil(() => hammer.activeSelf, 60));
        Assert.True(spark2.activeSelf && !spark1.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => spark1.activeSelf, 20));

        // The crane idled for two loops of 1 s; its 0.5 s active clip ends at 2.5 s.
        Assert.True(crane.IsPlaying("active"));
        Assert.True(EngineLoop.RunUntil(() => crane.IsPlaying("idle"), 16));
        // 2 × 1 s of idle plus the 0.5 s active clip gives 2.5 s; the upper bound leaves about a
        // frame of slack.
        Assert.InRange(Time.time, 2.49f, 2.55f);
    }

    [Fact]
    public void C9_FiefMapPansWithSpringAndPinchZooms()
    {
        GameObject fief = Load("City/Fief/fief");
        Transform pan = fief.transform.Find("Pan"), drag = fief.transform.Find("UIRoot/Drag"), scene = fief.transform.Find("Map/Scene");
        EngineLoop.Frame();
        pan.localPosition = new Vector3(100, -20, 0);
        // Drag moves opposite to pan, so pan (100,-20) gives drag (-100,20).
        EngineLoop.Frame();
        Near(new Vector3(-100, 20, 0), drag.localPosition);
        pan.localPosition = new Vector3(400, 0, 0);
        EngineLoop.Frame();
        // At pan x 400 the drag stops at -348.256 rather than -400, so large pans are not followed
        // one to one.
        Assert.Equal(-348.256f, drag.localPosition.x, 2);

        // Fingers 300 apart move to 400: pan zooms to its 1.25 limit, the scene by 1 + 100/500.
        Input.SetTouches(Finger(0, 100, -50), Finger(1, 500, 50));
        pan.localPosition = new Vector3(0, 0, 0);
        EngineLoop.Frame();
        Near(new Vector3(1.25f, 1.25f, 1.25f), drag.localScale);
        Assert.Equal(1.2f, scene.localScale.x, 3);
        Assert.Equal(2474, fief.transform.Find("UIRoot/Mask").GetComponent<UIWidget>().width);
        // Here the fingers were at 0 and 400 and move to 100 and 300, so 400 apart closes to 200;
        // the drag scale ends at 0.75.
        Input.SetTouches(Finger(0, 100, 100), Finger(1, 300, -100));
        pan.localPosition = new Vector3(1, 0, 0);
        EngineLoop.Frame();
        Assert.Equal(0.75f, drag.localScale.x, 3);
        // At that zoom the Hide child under Drag is inactive.
        Assert.False(drag.Find("Hide").gameObject.activeSelf);
    }

    [Fact]
    public void C10_FiefParallaxFollowsDragAndGyro()
    {
        GameObject cam = MainCamera(Vector3.zero);
        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Medium);
        GameObject fief = Load("City/Fief/fief");
        Transform map = fief.transform.Find("Map");
        map.localPosition = new Vector3(-100, 0, 0);
        EngineLoop.Frame();
        // The far layer lags the map: with Map at x -100 it sits at x -50, and at y 7.
        Near(new Vector3(-50, 7, 0), map.Find("Far").localPosition);

        UIFiefParallax tilt = new GameObject("tilt").AddComponent<UIFiefParallax>();
        // Two frames of rotation rate (0.2, 1, 0) move the default-mode object by 0.002 in x and
        // by nothing in y or z.
        Input.gyro.rotationRate = new Vector3(0.2f, 1, 0);
        EngineLoop.Run(2);
        Near(new Vector3(0.002f, 0, 0), tilt.transform.position, 1e-5f);
        // In OVERRIDE mode the main camera follows gravity: (0.5, -0.25, -1) gives pitch -0.5,
        // read back as 359.5, and yaw 1.
        tilt.mode = UIFiefParallax.ParallaxMode.OVERRIDE;
        Input.gyro.gravity = new Vector3(0.5f, -0.25f, -1);
        EngineLoop.Frame();
        Near(new Vector3(359.5f, 1, 0), cam.transform.localEulerAngles);

        // At Low quality the tilt is ignored.
        Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Low);
        // This object is created after the switch to Low, so its tilt never moves it.
        UIFiefParallax low = new GameObject("low").AddComponent<UIFiefParallax>();
        EngineLoop.Run(2);
        Near(Vector3.zero, low.transform.position);
    }

    [Fact]
    public void C8_C11_C16_FiefIconKingdomAndAnimationSync()
    {
        GameObject fief = Load("City/Fief/fief");
        GameObject icon = fief.transform.Find("Icon").gameObject, target = fief.transform.Find("Target").gameObject;
        GameObject source = new GameObject("source"), copy = new GameObject("copy");
        // Both objects get an empty run clip, so the source can play it and the copy can follow.
        foreach (GameObject go in new[] { source, copy })
        {
            go.AddComponent<Animation>().AddClip(new AnimationClip(), "run");
        }
        // The Loop wrap mode keeps the source playing past its first 1 s loop, which the later
        // check depends on.
        source.GetComponent<Animation>()["run"].wrapMode = WrapMode.Loop;
        // fief is handed the icon, the kingdom object, and the copy and source whose animation it
        // links.
        Lua("fief", icon, fief.transform.Find("Kingdom").gameObject, copy, source);

        // 300 units in 0.7 s along an arc through (150, 50).
        Assert.True(icon.activeSelf);
        // 11 frames ≈ 0.37 s is about half of the 0.7 s flight, which puts x between 130 and 170.
        EngineLoop.Run(11);
        Assert.InRange(icon.transform.localPosition.x, 130f, 170f);
        Assert.InRange(icon.transform.localPosition.y, 20f, 26f);
        // The icon destroys itself on arrival, which Unity's overloaded == null detects, and the
        // target then plays its portrait-open state.
        Assert.True(EngineLoop.RunUntil(() => icon == null, 20));
        Assert.True(Playing(target, "ui_fief_main_portrait_open01"));

        Material mat = fief.transform.Find("Kingdom/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        Assert.Equal("kingdom2", mat.mainTexture.name);

        source.GetComponent<Animation>().Play("run");
        // Three frames let the copy pick up the source's clip.
        EngineLoop.Run(3);
        Assert.True(copy.GetComponent<Animation>().IsPlaying("run"));
        // Past the first 1 s loop of the source, the copy still follows it.
        EngineLoop.Run(45);
        Assert.True(copy.GetComponent<Animation>().IsPlaying("run"));
        // Stopping the source stops the copy on the next frame.
        source.GetComponent<Animation>().Stop();
        EngineLoop.Frame();
        Assert.False(copy.GetComponent<Animation>().IsPlaying("run"));
    }

    [Fact]
    public void C15_C16_LoadersAndRotators()
    {
        GameObject root = Load("City/NPC/group");
        Transform group = root.transform.Find("Group"), loader = root.transform.Find("Loader");
        // After the first frame each holder has one child, and the loaded one sits at world
        // (0,5,0) with unit scale.
        EngineLoop.Frame();
        Assert.Equal(1, group.childCount);
        Assert.Equal(1, loader.childCount);
        Near(new Vector3(0, 5, 0), loader.GetChild(0).position);
        Near(Vector3.one, loader.GetChild(0).localScale);
        // The second frame adds a second child to each: the group's at local x 2 and the loader's
        // at local y 1.
        EngineLoop.Frame();
        Assert.Equal(2, group.childCount);
        Assert.Equal(90f, group.GetChild(0).localEulerAngles.y, 3);
        Near(new Vector3(2, 0, 0), group.GetChild(1).localPosition);
        Near(new Vector3(0, 1, 0), loader.GetChild(1).localPosition);
        Near(Vector3.one, loader.GetChild(1).localScale);

        CP_Rotate rotate = new GameObject("rotate").AddComponent<CP_Rotate>();
        // At 2 degrees a frame, 15 frames turn it 30 degrees.
        rotate.m_rotSpeed = 2;
        self_roate spin = new GameObject("spin").AddComponent<self_roate>();
        // At 90 degrees a second, 15 frames (0.5 s at 1/30 s a frame) give 45 degrees.
        spin.y = 90;
        EngineLoop.Run(15);
        Assert.Equal(30f, rotate.transform.eulerAngles.y, 2);
        Assert.Equal(45f, spin.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void C17_CharacterModelComesOnStageAndLeaves()
    {
        GameObject stage = Load("City/Model/stage");
        GameObject model = stage.transform.Find("Model").gameObject, camera = stage.transform.Find("Camera").gameObject;
        Animation anim = model.GetComponent<Animation>();
        // stage returns 2 and first parks the model at (5000,5000,5000).
        Assert.Equal(2.0, (double)Lua("stage", model, camera)[0], 3);
        Near(new Vector3(5000, 5000, 5000), model.transform.localPosition);
        // 16 frames later the model stands at (1,2,3), and pose plays on both the model and the
        // camera.
        EngineLoop.Run(16);
        Near(new Vector3(1, 2, 3), model.transform.localPosition);
        Assert.True(anim.IsPlaying("pose") && camera.GetComponent<Animation>().IsPlaying("pose"));
        Assert.True(EngineLoop.RunUntil(() => anim.IsPlaying("idle0"), 70));
        // exit returns 0.5; the model stays active at first and is deactivated within 20 frames.
        Assert.Equal(0.5, (double)Lua("exit", model)[0], 3);
        Assert.True(model.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => !model.activeSelf, 20));
    }
}
