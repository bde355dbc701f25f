// Tests of the tiled world map (issue 9, jobs T1-T16): Lua's cs.* tiled exports and the TiledMap
// classes on the small map in Resources/Tiled (4×4 chunks of one 40×40-tile TiledData; trees on
// tiles (2,3), (10,10), (30,20), (20,35) of every chunk, tile (20,20) unreplaceable).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TiledMap;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance, so the base constructor first gives a reset engine and a fresh
/// data folder; this constructor then adds the camera and a new Lua state, and Dispose undoes both
/// before the base resets the engine.
/// </summary>
public class TiledTests : TestEnv
{
    /// <summary>
    /// Prefix for most tests' chunks: it enables the tile manager and loads the scene from the
    /// Tiled resources, and tests append their cs.* calls, usually ending with UpdateTileScene so
    /// the loaded items follow the camera.
    /// </summary>
    const string StartMap = "cs.SetTileManager(true) cs.LoadTileScene('Tiled/scene', 'Tiled/tiled_data', 'Tiled/userprop', '') ";
    // AddUserProps(id, type, x, z, path, resid, size, hasview, kingdom, firing, bindName, level, isDamage, csvId)
    const string City7 = "cs.AddUserProps(7, 2, 12, 12, '', 1, 2, true, 1, 0, true, 1, false, 0) ";

    /// <summary>
    /// The only camera in the scene; the constructor tags it MainCamera so lookups of the main
    /// camera find it, and Look is the only thing that moves it.
    /// </summary>
    readonly GameObject m_kCam;

    /// <summary>
    /// The 800 × 600 screen sets the 4:3 aspect that gives Look's 30 × 23 view.
    /// </summary>
    public TiledTests()
    {
        Screen.SetSize(800, 600);
        m_kCam = new GameObject("Camera");
        m_kCam.tag = "MainCamera";
        m_kCam.AddComponent<Camera>();
        // A 90° turn about x points the camera's forward axis along -y, straight down at the
        // ground plane.
        m_kCam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        // Boot drops any earlier ScriptMgr and starts a new one, so a test never sees globals such
        // as clicked or loaded from an earlier test.
        LuaEnv.Boot();
    }

    /// <summary>
    /// The Lua calls must come before LuaEnv.Release because they need the state; turning off both
    /// managers and clearing the click function and callback keeps the next test from starting with
    /// them.
    /// </summary>
    public override void Dispose()
    {
        Lua("cs.SetTileManager(false) cs.SetPathManager(false) cs.ReleaseUserPropClickFunc() cs.SetTiledCallback(nil, nil)");
        LuaEnv.Release();
        base.Dispose();
    }

    /// <summary>
    /// The chunk runs as a function body, so it yields values only through an explicit return; code
    /// without one gives an empty or null result.
    /// </summary>
    static object[] Lua(string code)
    {
        return LuaEnv.Run(code);
    }

    // Puts the camera 20 above (x, z), looking down: it sees about 30 × 23 units of the ground.
    void Look(float x, float z)
    {
        // Only the height and the x, z position change; the downward rotation set in the
        // constructor is kept.
        m_kCam.transform.position = new Vector3(x, 20f, z);
    }

    static List<Vector3> Active(string name)
    {
        // Matching is by name prefix and active objects only, so pooled or unloaded objects are
        // left out; sorting by x gives a fixed order for list comparisons.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(name) && t.gameObject.activeInHierarchy)
            .Select(t => t.position).OrderBy(p => p.x).ToList();
    }

    static List<double> Numbers(object[] r)
    {
        // Lua numbers come back as doubles or other boxed numbers, so converting all of them lets
        // the tests compare against plain double lists.
        return r.Select(v => Convert.ToDouble(v)).ToList();
    }

    [Fact]
    public void T1_T6_T8_MapStreamsTheChunksTilesAsTheCameraMoves()
    {
        // The tree on tile (10,10) of chunk 0 is shown at (21, 0, 21), which is 10 × 2 + 1, the
        // middle of a 2-unit tile.
        Look(21f, 21f);
        Lua(StartMap + "cs.UpdateTileScene()");
        Assert.Equal(new[] { new Vector3(21f, 0f, 21f) }, Active("tree"));
        Assert.Equal(new[] { new Vector3(40f, 0f, 40f) }, Active("rock"));

        // Chunk (1,1) starts at (80, 80): its tree of tile (10,10) loads, chunk 0's unloads.
        Look(101f, 101f);
        // A chunk is 40 tiles × 2 units = 80 units wide, so 101 = 80 + 21 puts the camera over the
        // same tile (10,10) in chunk (1,1).
        Lua("cs.UpdateTileScene()");
        Assert.Equal(new[] { new Vector3(101f, 0f, 101f) }, Active("tree"));
        Assert.Contains(new Vector3(120f, 0f, 120f), Active("rock"));

        Lua("cs.SetTileManager(false)");
        // Turning the manager off deactivates the trees at once.
        Assert.Empty(Active("tree"));
        // Dynamic_Root is gone only after a frame has run, so Find is checked after Frame.
        EngineLoop.Frame();
        Assert.Null(GameObject.Find("Dynamic_Root"));
    }

    [Fact]
    public void T7_LoadTilePlacesTheTilesItemsAtItsIndexTimesTheTileSize()
    {
        (Resources.Load("Tiled/tiled_data") as TiledData).LoadTile(2, 3);
        Assert.Equal(new[] { new Vector3(4f, 0f, 6f) }, Active("tree"));
    }

    [Fact]
    public void T1_RefreshLeavesOutTheTilesUnderUserProps()
    {
        Look(21f, 21f);
        // Prop 8 covers tile (10,10), where the tree is, but UpdateTileScene alone leaves that
        // tree loaded.
        Lua(StartMap + "cs.UpdateTileScene() cs.AddUserProps(8, 1, 10, 10, '', 2, 1, true, 0, 0, false, 0, false, 0) cs.UpdateTileScene()");
        Assert.Single(Active("tree"));

        // Refreshing rebuilds the loaded tiles and leaves out those under props. Prop 8 then
        // stands at 10 × 2 + 1 = 21, and its object name is type_ID_id.
        Lua("cs.RefreshTiledMap()");
        Assert.Empty(Active("tree"));
        Assert.Equal(new[] { new Vector3(21f, 0f, 21f) }, Active("1_ID_8"));
    }

    [Fact]
    public void T2_T9_ClickOnAUserPropCallsTheLuaFunctionWithItsTypeAndId()
    {
        Look(21f, 21f);
        // The click function gets type and id, so City7 (type 2, id 7) stores 2 × 100 + 7 = 207.
        Lua(StartMap + City7 + "cs.UpdateTileScene() cs.SetUserPropClickFunc(function(t, id) clicked = t * 100 + id end)");
        GameObject city = Singleton<TiledManager>.Instance().GetUserPropObj(7);
        city.SendMessage("OnClick");
        Assert.Equal(207.0, Lua("return clicked")[0]);

        Lua("clicked = nil cs.ReleaseUserPropClickFunc()");
        city.SendMessage("OnClick");
        // With the function released, OnClick leaves clicked nil.
        Assert.Null(Lua("return clicked")[0]);
    }

    [Fact]
    public void T2_T9_LoadedUserPropsThatBindANameAreToldToTheLuaSystem()
    {
        Look(21f, 21f);
        Lua(StartMap + "loaded = {} systems.tiled = { onload = function(t, id) loaded[#loaded + 1] = t * 100 + id end } "
            + "cs.UpdateTileScene() cs.AddUserProps(8, 1, 10, 10, '', 2, 1, true, 0, 0, false, 0, false, 0) cs.UpdateTileScene()");
        // No callback has been set yet, so the update that loads prop 8 reports nothing.
        Assert.Equal(0.0, Lua("return #loaded")[0]);

        Lua("cs.SetTiledCallback('tiled', 'onload')" + City7 + "cs.UpdateTileScene()");
        // Only 207 is recorded: City7, with bindName true, is reported to systems.tiled.onload;
        // prop 8 passes false for bindName.
        Assert.Equal(new object[] { 207.0 }, Lua("return table.unpack(loaded)"));
    }

    [Fact]
    public void T3_T10_UserPropsArePlacedMovedAndRemovedAndOccupyTheirTiles()
    {
        Look(21f, 21f);
        Lua(StartMap + City7 + "cs.UpdateTileScene()");
        GameObject city = (GameObject)Lua("return cs.GetUserPropGameObject(7)")[0];
        Assert.Equal("2_ID_7", city.name);
        Assert.Equal(LayerMask.NameToLayer("NPC"), city.layer);
        Assert.NotNull(city.GetComponent<SphereCollider>());
        // The object stands at the middle of the 2 × 2 area: 12 × 2 + 2 = 26.
        Assert.Equal(new Vector3(26f, 0f, 26f), city.transform.position);
        // The reported position is the middle of the first tile, 12 × 2 + 1 = 25, unlike the
        // object's 26.
        Assert.Equal(new List<double> { 25, 25 }, Numbers(Lua("return cs.GetUserPropPosition(7)")));
        Assert.Equal(new object[] { true, false }, Lua("return cs.IsUserPropVisible(7), cs.IsUserPropVisible(99)"));

        // The 2×2 city covers tiles (12..13, 12..13); tile (20,20) is unreplaceable; off the map counts.
        Assert.Equal(new object[] { true, 26.0, 26.0 }, Lua("return cs.IsPositionOccupied(27, 27, 1)"));
        // World 29 falls in tile 14, outside the city's tiles 12..13, so it is free; 28 is 14 × 2,
        // the tile's corner.
        Assert.Equal(new object[] { false, 28.0, 28.0 }, Lua("return cs.IsPositionOccupied(29, 29, 1)"));
        // IsAreaOccupied takes tile indexes. (18,20) with size 2 covers x tiles 18..19, so it
        // misses the unreplaceable tile (20,20).
        Assert.Equal(new object[] { true, true, false }, Lua("return cs.IsAreaOccupied(20, 20, 1), cs.IsAreaOccupied(-1, 0, 1), cs.IsAreaOccupied(18, 20, 2)"));
        // Passing the prop's own id (7) leaves it out of the check; with id 0 the 2 × 2 area at
        // (11,11) overlaps tile (12,12).
        Assert.Equal(new object[] { false, true }, Lua("return cs.IsAreaOccupiedByUserProp(7, 12, 12, 2), cs.IsAreaOccupiedByUserProp(0, 11, 11, 2)"));
        // This takes world coordinates like IsPositionOccupied, and reports the city's tile
        // (13,13) as 26, 26.
        Assert.Equal(new object[] { true, 26.0, 26.0 }, Lua("return cs.IsPositionOccupiedByUserProp(0, 27, 27, 1)"));

        // Given again at another tile, the prop moves there.
        Lua("cs.AddUserProps(7, 2, 14, 2, '', 1, 2, true, 1, 0, true, 1, false, 0) cs.UpdateTileScene()");
        // After the move the first tile's middle is (14 × 2 + 1, 2 × 2 + 1) = (29, 5).
        Assert.Equal(new List<double> { 29, 5 }, Numbers(Lua("return cs.GetUserPropPosition(7)")));
        Assert.Equal(new object[] { false, true }, Lua("return cs.IsAreaOccupiedByUserProp(0, 12, 12, 2), cs.IsAreaOccupiedByUserProp(0, 14, 2, 1)"));

        Lua("cs.RemoveUserProps(7)");
        // A removed prop reports (10000, 10000) instead of a position.
        Assert.Equal(new List<double> { 10000, 10000 }, Numbers(Lua("return cs.GetUserPropPosition(7)")));
        // When the call returns no values the result array can be null, so it is replaced by an
        // empty one.
        Assert.Empty(Lua("return cs.GetUserPropGameObject(7)") ?? new object[0]);
        // The object is deactivated rather than destroyed; T4 shows it pooled for reuse.
        Assert.False(city.activeSelf);

        // A prop set to another tile overlaps there, and no longer where it was.
        TileUserProps prop = new TileUserProps(new TiledUserPropData { m_xIndex = 1, m_zIndex = 1, m_eTiledItemSize = eTiledItemSize.eSize_1X1 });
        // SetPos moves the overlap area from the constructor's tile (1,1) to (10,10).
        prop.SetPos(10, 10);
        Assert.True(prop.IsOverlap(10, 10, eTiledItemSize.eSize_1X1));
        Assert.False(prop.IsOverlap(1, 1, eTiledItemSize.eSize_1X1));
    }

    [Fact]
    public void T3_UserPropsOutOfViewHaveNoView()
    {
        Look(21f, 21f);
        Lua(StartMap + City7 + "cs.UpdateTileScene()");
        // 181 = 2 × 80 + 21 puts the camera over chunk (2,2), far from the city at 26.
        Look(181f, 181f);
        Lua("cs.UpdateTileScene()");
        Assert.Equal(new object[] { false }, Lua("return cs.IsUserPropVisible(7)"));
    }

    [Fact]
    public void T4_T5_UserPropViewsGetKingdomFireDamageLevelAndPictureBoard()
    {
        Look(21f, 21f);
        // Board 5: picture at height 3 scaled (1,2,3); its background at (2,2,2) scaled (1,1,1).
        Lua(StartMap + "cs.AddUserPropResMap(10, 'Tiled/UserProp/city') cs.AddPicBoardResMap(5, 'Tiled/pic', 3, 'Tiled/pic_bg', 1, 2, 3, 2, 2, 2, 1, 1, 1)"
            + "cs.AddUserProps(7, 2, 12, 12, '', 10, 2, true, 1, 3, true, 2, true, 5) cs.UpdateTileScene()");
        Transform city = Singleton<TiledManager>.Instance().GetUserPropObj(7).transform;
        Assert.NotNull(city.Find("fire"));
        Assert.True(city.Find("Damage").gameObject.activeSelf);
        Assert.Equal(new Vector2(0.061f, 0f), city.Find("Level").GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex"));
        Assert.Equal(new Vector3(0f, 3f, 0f), city.Find("PicBoard").localPosition);
        Assert.Equal(new Vector3(1f, 2f, 3f), city.Find("PicBoard").localScale);
        Assert.Equal(new Vector3(2f, 2f, 2f), city.Find("PicBoardBg").localPosition);
        Assert.True(city.Find("PicBoardBg").gameObject.activeSelf);

        // A removed prop's view goes back to the pool and serves the next prop of that resource.
        Lua("cs.RemoveUserProps(7) cs.AddUserProps(9, 3, 12, 12, '', 10, 2, true, 1, 0, true, 1, false, 0) cs.UpdateTileScene()");
        // The pooled view for resource 10 is reused as is, only renamed to 3_ID_9.
        Assert.Same(city.gameObject, Singleton<TiledManager>.Instance().GetUserPropObj(9));
        Assert.Equal("3_ID_9", city.name);
        // The fire child goes away only after a frame, so this check comes after Frame.
        EngineLoop.Frame();
        Assert.Null(city.Find("fire"));
        Assert.False(city.Find("Damage").gameObject.activeSelf);
        // Prop 9 passes csvId 0, so its reused view shows no board.
        Assert.False(city.Find("PicBoard").gameObject.activeSelf);

        // Clearing the resources clears the boards too, so both may be given again.
        Lua("cs.ClearUserPropResMap() cs.AddUserPropResMap(10, 'Tiled/UserProp/army') cs.AddPicBoardResMap(5, 'Tiled/pic', 3, '', 0, 0, 0, 0, 0, 0, 1, 1, 1)");
    }

    [Fact]
    public void T11_WaterOfTheSceneWavesOnItsMaterial()
    {
        Lua(StartMap);
        Material water = GameObject.Find("Water").GetComponent<Renderer>().sharedMaterial;
        water.SetVector("WaveSpeed", new Vector4(1f, 1f, 1f, 1f));
        water.SetFloat("_WaveScale", 2f);
        // Thirty frames give the water's update time to move _WaveOffset away from zero and to
        // fill _WaveScale4 from the values set above.
        EngineLoop.Run(30);
        Assert.Equal(new Vector4(2f, 2f, 0.8f, 0.9f), water.GetVector("_WaveScale4"));
        Assert.NotEqual(Vector4.zero, water.GetVector("_WaveOffset"));
    }

    [Fact]
    public void T12_PathsFollowTheCheapestOpenEdgesAndNoneReachesACutOffVertex()
    {
        // AddPathEdge(id, a, b): a new edge is blocked until SetPathEdgeCost(id, cost) opens it.
        Lua("cs.SetPathManager(true) v = {} for i = 1, 5 do v[i] = cs.AddPathVertex(i) end "
            + "cs.AddPathEdge(1, v[1], v[2]) cs.AddPathEdge(2, v[2], v[3]) cs.AddPathEdge(3, v[1], v[3]) cs.AddPathEdge(4, v[3], v[4])");
        // Every edge is still closed, so no path exists.
        Assert.Null(Lua("return cs.FindPath(1, 4)")[0]);
        Lua("cs.SetPathEdgeCost(1, 1) cs.SetPathEdgeCost(2, 1) cs.SetPathEdgeCost(3, 5) cs.SetPathEdgeCost(4, 1)");
        // Going through vertex 2 costs 1 + 1 + 1 = 3, and the direct edge 1–3 route costs 5 + 1 =
        // 6, so the cheaper route through 2 is taken.
        Assert.Equal(new object[] { 1.0, 2.0, 3.0, 4.0 }, Lua("return cs.GetPathVertList(cs.FindPath(1, 4))"));
        // The reverse query gives the reversed route, so open edges can be used both ways.
        Assert.Equal(new object[] { 4.0, 3.0, 2.0, 1.0 }, Lua("return cs.GetPathVertList(cs.FindPath(4, 1))"));
        // Vertex 5 has no edges, so no path reaches it.
        Assert.Null(Lua("return cs.FindPath(1, 5)")[0]);

        // A cost of 0 closes edge 2 alone: the path goes round it.
        Lua("cs.SetPathEdgeCost(2, 0)");
        // With edge 2 closed, 1–3–4 (cost 6) is the only route left.
        Assert.Equal(new object[] { 1.0, 3.0, 4.0 }, Lua("return cs.GetPathVertList(cs.FindPath(1, 4))"));
    }

    [Fact]
    public void T13_PathObjectsGivePositionsDirectionsAndLinesAlongTheProps()
    {
        // Both props are 1 × 1; their tile middles are (30 × 2 + 1, 12 × 2 + 1) = (61, 25) and
        // (61, 41).
        Lua(StartMap + "cs.AddUserProps(7, 1, 30, 12, '', 2, 1, false, 0, 0, false, 0, false, 0) cs.AddUserProps(9, 1, 30, 20, '', 2, 1, false, 0, 0, false, 0, false, 0) p = cs.CreatePath(7, 9)");
        Assert.Equal(new object[] { 7.0, 9.0 }, Lua("return cs.GetPathVertList(p)"));
        // The second argument is a fraction of the 16-unit path: 25 + 0.25 × 16 = 29, heading +z.
        Assert.Equal(new List<double> { 61, 0, 29, 0, 0, 1 }, Numbers(Lua("return cs.GePathCurrentPosDir(p, 0.25)")));
        // A fraction past 1 stops at the end point, 41.
        Assert.Equal(new List<double> { 61, 0, 41, 0, 0, 1 }, Numbers(Lua("return cs.GePathCurrentPosDir(p, 2)")));

        Lua("cs.CreatePathLine(p)");
        LineRenderer line = GameObject.Find("Geometries_Line").GetComponent<LineRenderer>();
        // The path line has the props' middles as its points, at height 0.7.
        Assert.Equal(new Vector3(61f, 0.7f, 25f), line.GetPosition(0));
        Assert.Equal(new Vector3(61f, 0.7f, 41f), line.GetPosition(1));
        Lua("cs.DestroyPathLine(p)");
        EngineLoop.Frame();
        Assert.Null(GameObject.Find("Geometries_Line"));
    }

    [Fact]
    public void T14_ArmyLinesAndLinesAreTwoPointsAtTheirHeight()
    {
        Assert.IsType<LineGeometry>(Lua("lg = cs.CreateArmyLine(0, 5, 0, 10, 5, 10, 3, 1, 0.3, nil) return lg")[0]);
        LineRenderer line = GameObject.Find("Geometries_Line").GetComponent<LineRenderer>();
        // The given y of 5 does not show in the points; the line lies at height 0.1, with the
        // width and friend material set by the other arguments.
        Assert.Equal(new[] { new Vector3(0f, 0.1f, 0f), new Vector3(10f, 0.1f, 10f) }, new[] { line.GetPosition(0), line.GetPosition(1) });
        Assert.Equal(0.3f, line.startWidth);
        Assert.Equal("default_line_mtl_friend", line.sharedMaterial.name);
        Lua("cs.DestroyArmyLine(lg)");
        EngineLoop.Frame();
        Assert.Null(GameObject.Find("Geometries_Line"));

        // CreateLine returns no values, so the result array itself is null.
        Assert.Null(Lua("return cs.CreateLine(1, 2, 3, 4, 9, 'Tiled/tiled_mtl')"));
        line = GameObject.Find("Geometries_Line").GetComponent<LineRenderer>();
        Assert.Equal(new Vector3(3f, 0.5f, 4f), line.GetPosition(1));
        Assert.Equal("tiled_mtl", line.sharedMaterial.name);
    }

    [Fact]
    public void T15_GridViewsAndBoundaryLinesByTheirIds()
    {
        Lua(StartMap + "cs.AddGridView(1, 3, 2, 1, 0.5, {r=1, g=0, b=0}, {r=0, g=1, b=0}) cs.SetGridViewPos(1, 4, 0, 6)");
        Assert.Equal(new List<double> { 4, 0, 6 }, Numbers(Lua("return cs.GetGridViewPos(1)")));
        GameObject grid = GameObject.Find("GridView_1");
        // Bounds are recalculated first so the size reflects the mesh's current vertices.
        grid.GetComponent<MeshFilter>().mesh.RecalculateBounds();
        Assert.Equal(new Vector3(6f, 0f, 4f), grid.GetComponent<MeshFilter>().mesh.bounds.size);
        Assert.Equal(Color.red, grid.GetComponent<MeshRenderer>().sharedMaterial.color);
        Lua("cs.RemoveGridView(1)");
        EngineLoop.Frame();
        Assert.Null(GameObject.Find("GridView_1"));
        // A removed grid view reports (0, 0, 0).
        Assert.Equal(new List<double> { 0, 0, 0 }, Numbers(Lua("return cs.GetGridViewPos(1)")));

        // Each CreateBoundary starts another line of that boundary; points go to the latest one.
        Lua("cs.CreateBoundary(2, 0.5, {r=255, g=255, b=0, a=255}) cs.AddBoundaryPoint(2, 0, 0, 0) cs.AddBoundaryPoint(2, 10, 0, 0) "
            + "cs.CreateBoundary(2, 0.5, {r=255, g=255, b=0, a=255}) cs.AddBoundaryPoint(2, 0, 0, 5)");
        LineRenderer[] lines = UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.name == "Boundary_2").OrderByDescending(l => l.positionCount).ToArray();
        Assert.Equal(new[] { 2, 1 }, lines.Select(l => l.positionCount));
        Assert.Equal(new Vector3(10f, 0f, 0f), lines[0].GetPosition(1));
        Assert.Equal("w_line_boundary", lines[0].sharedMaterial.name);
        // Colour channels given as 0–255 end up as 0–1: 255 / 255 = 1.
        Assert.Equal(new Color(1f, 1f, 0f, 1f), lines[0].startColor);
        Lua("cs.RemoveBoundary(2)");
        EngineLoop.Frame();
        Assert.Null(GameObject.Find("Boundary_2"));
    }

    [Fact]
    public void T16_DividTerrainWritesTheGroundAsFourObjFilesOnD()
    {
        string dir = Path.Combine(DataRoot, "tiled-obj");
        Directory.CreateDirectory(Path.Combine(dir, "c:/obj"));
        string cwd = Directory.GetCurrentDirectory();
        // The current directory and culture are process-wide, so both are changed here and
        // restored in finally to keep them from leaking into later tests.
        Directory.SetCurrentDirectory(dir);
        // OBJ numbers take a point whatever the machine's culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes a decimal comma, so the 2.5 in the expected lines shows the
        // numbers are written in invariant format.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            GameObject ground = new GameObject("Ground");
            ground.transform.position = new Vector3(25f, 2f, 25f);
            ground.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
            new GameObject("Divider").AddComponent<DividTerrain>();
            EngineLoop.Frame();
            // D is held for exactly one frame between frames: the frame before lets the component
            // start, and the frame after has the key released again.
            Input.SetKey(KeyCode.D, true);
            EngineLoop.Frame();
            Input.SetKey(KeyCode.D, false);
            EngineLoop.Frame();
            Assert.Equal("v 0 2.5 0", File.ReadAllLines("c:/obj/00.obj")[0]);
            Assert.Equal("v 0 2.5 25", File.ReadAllLines("c:/obj/10.obj")[0]);
            Assert.Equal("v 25 2.5 0", File.ReadAllLines("c:/obj/01.obj")[0]);
            Assert.Equal(31 * 31 * 2 + 30 * 30, File.ReadAllLines("c:/obj/11.obj").Count(l => l.Length > 0));
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            CultureInfo.CurrentCulture = culture;
        }
    }
}
