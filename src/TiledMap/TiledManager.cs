/*
 * The world map: a grid of chunks that all load one TiledData, the user props Lua places on it
 * (buildings and armies), grid views and boundary lines. Each Update culls the chunks and the user
 * props against the main camera: a load pass over the current view stamps what it touches with
 * the pass number, then an unload pass over the previous view drops what that stamp missed.
 * LoadTileScene's paths: the scene prefab, the props' TiledData, a text of "resID path" lines for
 * the user props' resources, and the boundary lines' material.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using ResourcePaths;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TiledMap
{
    /// <summary>
    /// m_kTiledPool and m_kUserProps exist only between Start and Finish. LoadTileScene, the
    /// user-prop calls and the resource-map calls all use them, so Start must come before these.
    /// </summary>
    public class TiledManager : Singleton<TiledManager>
    {
        // 地图大小(chunk数)
        public const int MAP_X_CHUNK_COUNT = 4;
        /// <summary>
        /// 4 × 4 gives 16 chunks. A chunk's id is z * MAP_X_CHUNK_COUNT + x, as in _ChunkOffset and
        /// IsAreaOccupied.
        /// </summary>
        public const int MAP_Z_CHUNK_COUNT = 4;

        public static string s_callbackSystem;
        public static string s_callbackFunction;
        /// <summary>
        /// Called by OnClickDelegate with a prop's type and id; when it is null, clicks are
        /// ignored.
        /// </summary>
        public static LuaFunction S_OnClickFunc;

        // Lua's CallSystem hears of loaded user props once both callback names are set.
        public static bool s_bHasLuaCallBack
        {
            get { return !string.IsNullOrEmpty(s_callbackSystem) && !string.IsNullOrEmpty(s_callbackFunction); }
        }

        /// <summary>
        /// While false, Update returns at once and nothing streams.
        /// </summary>
        private bool m_bCull = false;
        private TiledPool m_kTiledPool;
        private TiledUserPropsGroup m_kUserProps;
        private TiledChunk[] m_kChunks;
        private GameObject m_kSceneObj;
        private string m_strBoundaryMtl = MaterialPath.DEFAULT_BOUNDARY_MTL;
        /// <summary>
        /// The pass number used as a stamp. Update and Refresh each raise it by one, so every pass
        /// has its own value.
        /// </summary>
        private int m_nFrameCounter = 0;
        /// <summary>
        /// Null means there is no previous view to unload; Finish and Refresh set it so.
        /// </summary>
        private Plane[] m_kLastPlanes;
        private Bounds m_kLastView;
        private List<int> m_kLastChunks = new List<int>();
        private Dictionary<int, GameObject> m_kGridViews = new Dictionary<int, GameObject>();
        private Dictionary<int, List<LineRenderer>> m_kBoundaryLines = new Dictionary<int, List<LineRenderer>>();

        // bCull: whether Update streams the map
        public void Start(bool bCull)
        {
            m_bCull = bCull;
            // A second Start only changes the cull flag; the existing pool and props group are
            // kept.
            if (m_kTiledPool == null)
            {
                m_kTiledPool = new TiledPool();
                m_kUserProps = new TiledUserPropsGroup();
            }
        }

        public void Finish()
        {
            if (m_kChunks != null)
            {
                for (int i = 0; i < m_kChunks.Length; ++i)
                {
                    if (m_kChunks[i] != null)
                    {
                        // Chunks are unloaded first. The props are then cleared while the pool
                        // still exists, and the pool is dropped last, so the next Start makes
                        // fresh ones.
                        m_kChunks[i].UnLoadChunk();
                    }
                }
                m_kChunks = null;
            }
            if (m_kTiledPool != null)
            {
                m_kUserProps.ClearProps();
                m_kTiledPool.ClearPool();
                m_kTiledPool = null;
            }
            if (m_kSceneObj != null)
            {
                Object.Destroy(m_kSceneObj);
            }
            foreach (GameObject go in m_kGridViews.Values)
            {
                Object.Destroy(go);
            }
            m_kGridViews.Clear();
            // The keys are copied because RemoveBoundaryLines removes entries from the dictionary
            // being walked.
            foreach (int idx in new List<int>(m_kBoundaryLines.Keys))
            {
                RemoveBoundaryLines(idx);
            }
            // Forgetting the last view keeps the next Update from unloading against a view of the
            // old map.
            m_kLastPlanes = null;
        }

        public void LoadTileScene(string[] paths)
        {
            // paths needs at least four entries; empty entries 0, 2 and 3 are skipped.
            if (!string.IsNullOrEmpty(paths[0]))
            {
                m_kSceneObj = ResourceMgr.SyncLoadResource(paths[0], true, true);
            }
            m_kChunks = new TiledChunk[MAP_X_CHUNK_COUNT * MAP_Z_CHUNK_COUNT];
            for (int i = 0; i < m_kChunks.Length; ++i)
            {
                TiledChunk chunk = new TiledChunk();
                // A chunk whose load fails stays null: culling skips it, and IsAreaOccupied treats
                // its tiles as occupied.
                if (chunk.LoadChunk(i, paths[1], m_kTiledPool, m_kUserProps))
                {
                    m_kChunks[i] = chunk;
                }
            }
            TextAsset resMap = string.IsNullOrEmpty(paths[2]) ? null : ResourceMgr.SyncLoadResource<TextAsset>(paths[2]);
            if (resMap != null)
            {
                foreach (string line in resMap.text.Split('\n'))
                {
                    // Trim also removes a trailing carriage return. For example "12 props/tower"
                    // maps id 12 to that path; lines that do not split into exactly two parts are
                    // skipped, and a first part that is not a number makes int.Parse throw.
                    string[] item = line.Trim().Split(' ');
                    if (item.Length == 2)
                    {
                        AddUserPropResMap(int.Parse(item[0]), item[1]);
                    }
                }
            }
            if (!string.IsNullOrEmpty(paths[3]))
            {
                // With no material path, the previous or default boundary material stays.
                m_strBoundaryMtl = paths[3];
            }
        }

        public void Update()
        {
            Camera cam = Camera.main;
            if (!m_bCull || m_kChunks == null || cam == null)
            {
                return;
            }
            ++m_nFrameCounter;
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
            Bounds view = _ViewBox(cam);
            // The test box of chunk i runs from its offset over one chunk size and is 0.1 high in
            // y. For example, chunk 5 starts at (1 × TILE_X_CHUNK_SIZE, 0, 1 × TILE_Z_CHUNK_SIZE).
            Vector3 chunkSize = new Vector3(TiledData.TILE_X_CHUNK_SIZE, 0.1f, TiledData.TILE_Z_CHUNK_SIZE);
            List<int> inView = new List<int>();
            for (int i = 0; i < m_kChunks.Length; ++i)
            {
                if (m_kChunks[i] != null && GeometryUtility.TestPlanesAABB(planes, new Bounds(_ChunkOffset(i) + chunkSize / 2f, chunkSize)))
                {
                    // Only chunks that pass the frustum test are positioned and culled this frame.
                    m_kChunks[i].SetPosition(_ChunkOffset(i));
                    _CullChunk(i, planes, view, false);
                    inView.Add(i);
                }
            }
            // The current view is loaded before the last view is unloaded. That way the unload
            // pass can tell by the new stamp what the current view still uses.
            _CullUserProps(view, false);
            _UnloadLastView();
            m_kLastChunks = inView;
            m_kLastPlanes = planes;
            // What this pass saw becomes the view that the next pass unloads.
            m_kLastView = view;
        }

        // Drops all that is loaded, so that tiles now under user props stay away, and loads afresh.
        public void Refresh()
        {
            // The counter is raised before anything is stamped, so the unload pass finds nothing
            // stamped and drops all of the last view. Because m_kLastPlanes is then null, the
            // Update that follows loads only.
            ++m_nFrameCounter;
            _UnloadLastView();
            m_kLastPlanes = null;
            Update();
        }

        private void _UnloadLastView()
        {
            if (m_kLastPlanes == null)
            {
                return;
            }
            foreach (int i in m_kLastChunks)
            {
                _CullChunk(i, m_kLastPlanes, m_kLastView, true);
            }
            _CullUserProps(m_kLastView, true);
        }

        // The box around the points of the ground (y 0) that the corners of the view look at.
        private static Bounds _ViewBox(Camera cam)
        {
            Bounds box = new Bounds();
            for (int i = 0; i < 4; ++i)
            {
                // i / 2 and i % 2 are integer divisions, which give the viewport corners (0,0),
                // (0,1), (1,0) and (1,1).
                Ray ray = cam.ViewportPointToRay(new Vector3(i / 2, i % 2, 0f));
                // The ray meets y = 0 at distance origin.y / -direction.y. For example, origin y
                // 10 and direction y -0.5 give 20. This needs the camera above the ground and each
                // corner ray pointing down; otherwise the distance is negative or infinite.
                Vector3 point = ray.origin + ray.direction * (ray.origin.y / -ray.direction.y);
                if (i == 0)
                {
                    box = new Bounds(point, Vector3.zero);
                }
                box.Encapsulate(point);
            }
            return box;
        }

        private Vector3 _ChunkOffset(int id)
        {
            // For example, id 6 gives x = 6 % 4 = 2 chunk widths and z = 6 / 4 = 1 chunk depth.
            return new Vector3(id % MAP_X_CHUNK_COUNT * TiledData.TILE_X_CHUNK_SIZE, 0f, id / MAP_X_CHUNK_COUNT * TiledData.TILE_Z_CHUNK_SIZE);
        }

        // The scan starts at the view's centre brought into the chunk and reaches the view's far z edge.
        private void _CullChunk(int id, Plane[] planes, Bounds view, bool maskRemove)
        {
            Vector3 offset = _ChunkOffset(id);
            // The view's centre is clamped so that it lands on the start of a tile inside this
            // chunk.
            Vector3 pos = new Vector3(
                Mathf.Clamp(view.center.x, offset.x, offset.x + TiledData.TILE_X_CHUNK_SIZE - TiledData.TILE_X_SIZE), 0f,
                Mathf.Clamp(view.center.z, offset.z, offset.z + TiledData.TILE_Z_CHUNK_SIZE - TiledData.TILE_Z_SIZE));
            // This is the number of tiles from pos to the farther z edge of the view, plus one.
            // For example, a view z of 10..50, pos.z 20 and a tile depth of 5 give ceil(30 / 5) +
            // 1 = 7.
            int maxZOffset = Mathf.CeilToInt(Mathf.Max(view.max.z - pos.z, pos.z - view.min.z) / TiledData.TILE_Z_SIZE) + 1;
            m_kChunks[id].Cull(planes, pos, maskRemove, false, m_nFrameCounter, maxZOffset);
        }

        // User props are kept by their lowest tile, so the scan starts two tiles before the view.
        private void _CullUserProps(Bounds view, bool maskRemove)
        {
            int xMin, zMin, xMax, zMax;
            PostionToTileIndex(view.min.x, view.min.z, out xMin, out zMin);
            PostionToTileIndex(view.max.x, view.max.z, out xMax, out zMax);
            // The upper ends are clamped to the map's last tile; the lower ends are clamped to 0
            // in the loops below.
            xMax = Mathf.Min(xMax, MAP_X_CHUNK_COUNT * TiledData.TILE_X_COUNT - 1);
            zMax = Mathf.Min(zMax, MAP_Z_CHUNK_COUNT * TiledData.TILE_Z_COUNT - 1);
            for (int x = Mathf.Max(0, xMin - 2); x <= xMax; ++x)
            {
                for (int z = Mathf.Max(0, zMin - 2); z <= zMax; ++z)
                {
                    ulong tileIndex = TileUserProps.GetUserPropTileIndex(x, z);
                    if (maskRemove)
                    {
                        // The unload pass passes the current stamp, which matches the load pass
                        // when both run in the same Update.
                        m_kUserProps.UnLoadUserProps(tileIndex, m_kTiledPool, m_nFrameCounter);
                    }
                    else
                    {
                        m_kUserProps.LoadUserProps(tileIndex, m_kTiledPool, m_nFrameCounter);
                    }
                }
            }
        }

        public static void PostionToTileIndex(float x, float z, out int xIndex, out int zIndex)
        {
            // FloorToInt keeps negative positions on negative indices. For example, x = -0.5 with
            // a tile width of 1 gives -1, not 0.
            xIndex = Mathf.FloorToInt(x / TiledData.TILE_X_SIZE);
            zIndex = Mathf.FloorToInt(z / TiledData.TILE_Z_SIZE);
        }

        // A user prop's view is named "<type>_ID_<id>" (TiledPool); Lua gets the type and the id.
        public static void OnClickDelegate(GameObject go)
        {
            if (S_OnClickFunc == null)
            {
                return;
            }
            // For example "3_ID_1001" calls Lua with 3 and 1001. A name without "_ID_" yields one
            // part, so name[1] throws.
            string[] name = go.name.Split(new string[] { "_ID_" }, StringSplitOptions.None);
            S_OnClickFunc.Call(int.Parse(name[0]), ulong.Parse(name[1]));
        }

        // 区域是否被占据: by the map's unreplaceable tiles (outside the map counts) or by user props
        public bool IsAreaOccupied(int xIndex, int zIndex, eTiledItemSize size, ulong id)
        {
            // size, cast to int, is the side of the square area in tiles, counted from xIndex and
            // zIndex.
            for (int x = xIndex; x < xIndex + (int)size; ++x)
            {
                for (int z = zIndex; z < zIndex + (int)size; ++z)
                {
                    int cx = x / TiledData.TILE_X_COUNT;
                    int cz = z / TiledData.TILE_Z_COUNT;
                    // The short-circuit order matters: negative and out-of-map indices and a null
                    // chunk array are caught before any array access. A chunk that failed to load
                    // counts as occupied.
                    if (x < 0 || z < 0 || cx >= MAP_X_CHUNK_COUNT || cz >= MAP_Z_CHUNK_COUNT || m_kChunks == null
                        || m_kChunks[cz * MAP_X_CHUNK_COUNT + cx] == null
                        || m_kChunks[cz * MAP_X_CHUNK_COUNT + cx].IsOccupied(x - cx * TiledData.TILE_X_COUNT, z - cz * TiledData.TILE_Z_COUNT))
                    {
                        return true;
                    }
                }
            }
            // User props are checked only when no map tile blocks the area.
            return IsAreaOccupiedByUserProp(xIndex, zIndex, size, id);
        }

        public bool IsAreaOccupiedByUserProp(int xIndex, int zIndex, eTiledItemSize size, ulong id)
        {
            return m_kUserProps.HasOverlapProps(xIndex, zIndex, size, id);
        }

        // A prop given again at another tile moves there.
        public void AddUserProps(TiledUserPropData data)
        {
            TileUserProps old = m_kUserProps.GetUserProp(data.m_nID);
            // A prop moved to another tile is removed first. If the tile is the same, the data
            // goes straight to the group.
            if (old != null && old.GetTileIndex() != TileUserProps.GetUserPropTileIndex(data.m_xIndex, data.m_zIndex))
            {
                m_kUserProps.RemoveUserProps(data.m_nID, true);
            }
            m_kUserProps.AddUserProps(data);
        }

        public void RemoveUserProps(ulong id)
        {
            m_kUserProps.RemoveUserProps(id, true);
        }

        public GameObject GetUserPropObj(ulong id)
        {
            return m_kUserProps.GetUserPropObj(id);
        }

        public Vector3 GetUserPropObjPosition(ulong id)
        {
            return m_kUserProps.GetUserPropObjPosition(id);
        }

        public bool IsUserPropVisible(ulong id)
        {
            // A prop counts as visible only while the group can return a GameObject for it.
            return m_kUserProps.GetUserPropObj(id) != null;
        }

        public void AddUserPropResMap(int id, string resPath)
        {
            // Throws if called outside Start…Finish, since the pool is null then.
            m_kTiledPool.AddUserPropResMap(id, resPath);
        }

        public void AddPicBoardResMap(int id, string resPath, float fHight, string strBgBoardTex, Vector3 kBGPos, Vector3 kScale, Vector3 kBGScale)
        {
            m_kTiledPool.AddPicBoardResMap(id, resPath, fHight, strBgBoardTex, kBGPos, kScale, kBGScale);
        }

        public void ClearUserPropResource()
        {
            m_kTiledPool.ClearUserPropResMap();
        }

        // 网格视图: width × height tiles from its position; the material holds the mode and colours
        public void AddGridView(int id, int width, int height, int mode, float shininess, Color color0, Color color1)
        {
            // Removing the old view first keeps Dictionary.Add below from throwing on a repeated
            // id.
            RemoveGridView(id);
            GameObject go = new GameObject("GridView_" + id);
            float w = width * TiledData.TILE_X_SIZE;
            float h = height * TiledData.TILE_Z_SIZE;
            Mesh mesh = new Mesh();
            // The quad lies in the object's local space, from its origin over width × height
            // tiles. SetGridViewPos places it.
            mesh.vertices = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, h), new Vector3(w, 0f, h), new Vector3(w, 0f, 0f) };
            // The UVs run from 0 to width and from 0 to height, so one texture repeat spans one
            // tile.
            mesh.uv = new Vector2[] { Vector2.zero, new Vector2(0f, height), new Vector2(width, height), new Vector2(width, 0f) };
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            go.AddComponent<MeshFilter>().mesh = mesh;
            // Each view gets its own new material. Shader.Find works only if this shader is
            // included in the build.
            Material mat = new Material(Shader.Find("Legacy Shaders/Transparent/Specular"));
            mat.SetColor("_Color", color0);
            mat.SetColor("_SpecColor", color1);
            mat.SetFloat("_Shininess", shininess);
            mat.SetInt("_Mode", mode);
            go.AddComponent<MeshRenderer>().sharedMaterial = mat;
            m_kGridViews.Add(id, go);
        }

        public void RemoveGridView(int id)
        {
            GameObject go;
            if (m_kGridViews.TryGetValue(id, out go))
            {
                Object.Destroy(go);
                m_kGridViews.Remove(id);
            }
        }

        public void SetGridViewPos(int id, Vector3 pos)
        {
            GameObject go;
            if (m_kGridViews.TryGetValue(id, out go))
            {
                go.transform.position = pos;
            }
        }

        public Vector3 GetGridViewPos(int id)
        {
            GameObject go;
            // An unknown id gives Vector3.zero.
            return m_kGridViews.TryGetValue(id, out go) ? go.transform.position : Vector3.zero;
        }

        // 边界线: each call starts another line of the boundary idx; points go to its latest line
        public void CreateBoundaryLine(int idx, float width, Color32 color)
        {
            List<LineRenderer> lines;
            if (!m_kBoundaryLines.TryGetValue(idx, out lines))
            {
                lines = new List<LineRenderer>();
                m_kBoundaryLines.Add(idx, lines);
            }
            // Each line is its own root GameObject, placed in world space.
            LineRenderer line = new GameObject("Boundary_" + idx).AddComponent<LineRenderer>();
            // The material path in effect when the line is created is the one it keeps.
            line.sharedMaterial = ResourceMgr.SyncLoadResource<Material>(m_strBoundaryMtl);
            line.useWorldSpace = true;
            line.startWidth = width;
            line.endWidth = width;
            line.startColor = color;
            line.endColor = color;
            // A line starts with no points; AddBoundaryPoint appends them one by one.
            line.positionCount = 0;
            lines.Add(line);
        }

        public void AddBoundaryPoint(int idx, Vector3 pos)
        {
            List<LineRenderer> lines;
            if (m_kBoundaryLines.TryGetValue(idx, out lines))
            {
                // A list in the dictionary always holds at least one line, since only
                // CreateBoundaryLine adds keys. Points for an idx with no line are ignored.
                LineRenderer line = lines[lines.Count - 1];
                line.positionCount += 1;
                line.SetPosition(line.positionCount - 1, pos);
            }
        }

        public void RemoveBoundaryLines(int idx)
        {
            List<LineRenderer> lines;
            if (m_kBoundaryLines.TryGetValue(idx, out lines))
            {
                foreach (LineRenderer line in lines)
                {
                    // All lines of the boundary are destroyed, and the idx is removed so it can be
                    // created afresh.
                    Object.Destroy(line.gameObject);
                }
                m_kBoundaryLines.Remove(idx);
            }
        }
    }
}
