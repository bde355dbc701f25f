/*
 * Keeps one tile path as a list of vertex ids and draws it as a line, while TilePathManager owns
 * the tile graph and produces the paths. FindPath runs a full Dijkstra search from the start and
 * returns null if the end is missing or unreachable. Otherwise it follows previous-vertex ids back
 * from the end, so the list runs from end to start. CreateLine reverses that order and places each
 * point at the tile's prop position.
 */
using Dijkstra;
using System.Collections.Generic;
using UnityEngine;

public class TilePath
{
    GameObject m_lineObj = null;
    List<int> m_lstPath = new List<int>();

    public void Push(int pathVertIndex)
    {
        m_lstPath.Add(pathVertIndex);
    }

    public List<int> GetPathVerts()
    {
        return m_lstPath;
    }

    public void SetPathVerts(List<int> verts)
    {
        // Keeps the given list itself, so later changes to that list show up in this path.
        m_lstPath = verts;
    }

    public void CreateLine()
    {
        // m_lineObj holds the object from the latest call, and DestroyLine destroys that object.
        m_lineObj = new GameObject("Geometries_Line");
        LineRenderer lineRenderer = m_lineObj.AddComponent<LineRenderer>();
        lineRenderer.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_danger", false, false);
        lineRenderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1.0f, 1.0f));
        List<Vector3> positions = new List<Vector3>();
        // The list runs from end to start, so reading it backwards draws the line from the start
        // tile.
        for (int i = m_lstPath.Count - 1; i >= 0; --i)
        {
            // Each point is the tile's prop position raised by 0.7 units.
            positions.Add(TiledMap.TiledManager.Instance().GetUserPropObjPosition((ulong)m_lstPath[i]) + new Vector3(0.0f, 0.7f, 0.0f));
        }
        lineRenderer.useWorldSpace = true;
        lineRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        lineRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        lineRenderer.startWidth = 0.5f;
        lineRenderer.endWidth = 0.5f;
        lineRenderer.textureMode = LineTextureMode.Tile;
        lineRenderer.positionCount = positions.Count;
        lineRenderer.SetPositions(positions.ToArray());
    }

    public void DestroyLine()
    {
        GameObject.Destroy(m_lineObj);
    }

    // Position and direction at fPercent (0 to 1) of the way along the props from the start to the end.
    public void GetCurrentPosDir(ref Vector3 pos, ref Vector3 dir, float fPercent)
    {
        List<Vector3> points = new List<Vector3>();
        float length = 0f;
        for (int i = m_lstPath.Count - 1; i >= 0; --i)
        {
            points.Add(TiledMap.TiledManager.Instance().GetUserPropObjPosition((ulong)m_lstPath[i]));
            length += points.Count > 1 ? (points[points.Count - 1] - points[points.Count - 2]).magnitude : 0f;
        }
        if (points.Count > 0)
        {
            pos = points[0];
        }
        float left = Mathf.Clamp01(fPercent) * length;
        for (int i = 0; i + 1 < points.Count; ++i)
        {
            Vector3 seg = points[i + 1] - points[i];
            dir = seg.normalized;
            pos = points[i] + dir * Mathf.Min(left, seg.magnitude);
            if (left <= seg.magnitude)
            {
                return;
            }
            left -= seg.magnitude;
        }
    }
}

public class TilePathManager : Singleton<TilePathManager>
{
    Graph m_kTileGraph = new Graph();

    public Vertex AddVertex(int index)
    {
        return m_kTileGraph.AddVertex(index);
    }

    public void AddEdge(int index, Vertex src, Vertex dst, int cost)
    {
        m_kTileGraph.AddEdge(index, src, dst, cost);
    }

    public void SetEdgeCost(int index, int cost)
    {
        m_kTileGraph.SetEdgeCost(index, cost);
    }

    public TilePath FindPath(int startIndex, int endIndex)
    {
        // Every call runs a complete search from startIndex and overwrites the distances stored on
        // the shared vertices.
        Dijkstra.Dijkstra searchPath = new Dijkstra.Dijkstra(m_kTileGraph, startIndex);

        // 如果Find返回失败
        bool bFindPath = false;
        foreach (var vertex in m_kTileGraph.vertex.Values)
        {
            if (vertex.index == endIndex)
            {
                // Returns null if the end id is missing or its distance is still int.MaxValue.
                if (vertex.distance < int.MaxValue)
                {
                    bFindPath = true;
                }
                break;
            }
        }
        if (!bFindPath)
        {
            return null;
        }

        TilePath ret = new TilePath();

        var vertCount = m_kTileGraph.vertex.Count;
        var index = endIndex;
        int iterationCount = 0;
        while (index != startIndex)
        {
            iterationCount++;
            ret.Push(index);
            index = m_kTileGraph.vertex[index].prevVertIndex;
            // If the walk takes as many steps as there are vertices, for example 5 steps in a
            // 5-vertex graph without reaching the start, the chain is treated as broken and null
            // is returned.
            if (iterationCount >= vertCount)
            {
                Debug.LogWarning(string.Format("TilePath FindPath iteration More than {0} times. This could be an error. While Find Path From  startIndex {1} to {2}", vertCount, startIndex, endIndex));
                return null;
            }
        }
        // Example: the path 1→4→7 is stored as [7, 4, 1].
        ret.Push(startIndex);
        return ret;
    }
}
