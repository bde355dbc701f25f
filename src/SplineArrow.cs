/*
 * Builds a bent 3D arrow between two points. A root GameObject carries a spline whose nodes arc
 * away from the straight line along one axis, a mesh swept along it with body and head meshes
 * loaded from resources, and an unlit textured renderer. The constructor creates everything at
 * once. Every Set method except SetVisible ends by rebuilding the mesh, after repositioning nodes
 * or changing the meshed range.
 */
using System.Collections.Generic;
using UnityEngine;

class SplineArrow
{
    public enum Axis
    {
        e_XAxis = 0,
        e_YAxis = 1,
        e_ZAxis = 2,
    };

    private Spline  m_kSpline = null;
    private SplineMesh m_kSplineMesh = null;
    private int m_nSegmentCount = 2; //节点数目为 m_nSegmentCount + 1
    private Vector3 m_vStart;
    private Vector3 m_vEnd;
    private Axis m_eBendingAxis = Axis.e_YAxis;
    /// <summary>
    /// Peak offset along the bending axis; _ResetNode decides how much of it each node receives.
    /// </summary>
    private float m_fMaxBendingOffset = 0;
    private Spline.InterpolationMode m_eInterpMode = Spline.InterpolationMode.BSpline;

    private int m_nMeshSegmentCount = 30;
    private float m_fWidth  = 1.0f;
    private float m_fThickness = 1.0f;
    /// <summary>
    /// Start and end ratios select the part of the spline that gets meshed, fed to the mesh's
    /// segmentStart and segmentEnd.
    /// </summary>
    private float m_fStartRatio = 0;
    private float m_fEndRatio = 1.0f;
    private float m_fConnectivity = 1.0f;

    private GameObject  m_kRoot = null;


    public SplineArrow(Vector3 start, Vector3 end, float maxBendingOffset, Axis bendingAxis = Axis.e_YAxis
        ,float width = 1f, float thickness = 1f, Spline.InterpolationMode
        interpMode = Spline.InterpolationMode.BSpline, int meshSegmentCount = 30, float connectivity = 1f)
    {
        m_fMaxBendingOffset = maxBendingOffset;
        m_vStart = start;
        m_vEnd = end;
        m_eBendingAxis = bendingAxis;
        m_eInterpMode = interpMode;
        m_nMeshSegmentCount = meshSegmentCount;
        m_fWidth = width;
        m_fThickness = thickness;
        m_fConnectivity = connectivity;

        // Bezier uses three segments, which is four nodes; every other mode uses two, which is
        // three nodes.
        if (m_eInterpMode == Spline.InterpolationMode.Bezier)
        {
            m_nSegmentCount = 3;
        }
        else
        {
            m_nSegmentCount = 2;
        }

        _CreateSpline();
    }

    public void DestroySpline()
    {
        if (null != m_kRoot)
        {
            GameObject.Destroy(m_kRoot);
            m_kRoot = null;
            m_kSpline = null;
            m_kSplineMesh = null;
        }
    }

    public void SetStartRatio(float fStart)
    {
        m_fStartRatio = fStart;   
        if (null != m_kSplineMesh)
        {
            // Ratios are always stored, but are pushed to the mesh only while it exists, that is,
            // before DestroySpline.
            m_kSplineMesh.segmentStart = fStart;
        }
        _UpdateMesh();
    }

    public void SetEndRatio(float fEnd)
    {
        m_fEndRatio = fEnd;
        if (null != m_kSplineMesh)
        {
            m_kSplineMesh.segmentEnd = fEnd;
        }
        _UpdateMesh();
    }

    public void SetConnectivity(float fConnectivity)
    {
        m_fConnectivity = fConnectivity;
        if(null != m_kSplineMesh)
        {
            m_kSplineMesh.connectivity = m_fConnectivity;
        }
        _UpdateMesh();
    }

    public void SetStart(Vector3 start)
    {
        // Moving an endpoint reshapes every node, since each is interpolated between start and
        // end.
        m_vStart = start;
        _ResetNode();
        _UpdateMesh();
    }

    public void SetEnd(Vector3 end)
    {
        m_vEnd = end;
        _ResetNode();
        _UpdateMesh();
    }

    public void SetBendingOffset(float fBending)
    {
        m_fMaxBendingOffset = fBending;
        _ResetNode();
        _UpdateMesh();
    }


    public void SetSplineParams(Vector3 start, Vector3 end, float fBending, float startRatio, float endRatio)
    {
        m_vStart = start;
        m_vEnd = end;
        m_fMaxBendingOffset = fBending;
        m_fStartRatio = startRatio;
        m_fEndRatio = endRatio;
        if (null != m_kSplineMesh)
        {
            m_kSplineMesh.segmentStart = startRatio;
            m_kSplineMesh.segmentEnd = endRatio;
        }
        _ResetNode();
        _UpdateMesh();
    }

    private void _ResetNode()
    {
        List<SplineNode> points = m_kSpline.splineNodesArray;


        // Existing nodes are moved in place when the count already matches; otherwise the list is
        // rebuilt with new node objects parented to the root.
        if (points.Count == (m_nSegmentCount + 1))
        {
            for (int i = 0; i < m_nSegmentCount + 1; i++)
            {
                float fRatio = (float)i / (float)m_nSegmentCount;
                // Each node first sits at its even fraction of the straight start-to-end line,
                // e.g. 0, 0.5 and 1 for two segments.
                Vector3 cur = Vector3.Lerp(m_vStart, m_vEnd, fRatio);
                // The bend weight rises toward the middle and falls back to 0 at both ends: with
                // two segments the weights are 0, 1, 0, so the middle node gets the full offset;
                // with three (Bezier) they are 0, 2/3, 2/3, 0.
                float fBending = i * 2.0f / m_nSegmentCount;
                if (fBending > 1.0f)
                {
                    fBending = (m_nSegmentCount - i) * 2.0f / m_nSegmentCount;
                }

                if (Axis.e_XAxis == m_eBendingAxis)
                {
                    // Mathf.Lerp from 0 gives the offset times the weight, e.g. weight 2/3 with
                    // offset 3 moves the node by 2 along the axis.
                    points[i].Position = cur + new Vector3(Mathf.Lerp(0, m_fMaxBendingOffset, fBending), 0, 0);
                }
                else if (Axis.e_YAxis == m_eBendingAxis)
                {
                    points[i].Position = cur + new Vector3(0, Mathf.Lerp(0, m_fMaxBendingOffset, fBending), 0);
                }
                else if (Axis.e_ZAxis == m_eBendingAxis)
                {
                    points[i].Position = cur + new Vector3(0, 0, Mathf.Lerp(0, m_fMaxBendingOffset, fBending));
                }
            }
        }
        else
        {
            m_kSpline.splineNodesArray.Clear();
            for (int i = 0; i < m_nSegmentCount + 1; i++)
            {
                float fRatio = (float)i / (float)m_nSegmentCount;
                GameObject obj = m_kSpline.AddSplineNode();
                obj.transform.parent = m_kRoot.transform;
                // Nodes are placed in world space, and the root is created at the origin.
                obj.transform.position = Vector3.Lerp(m_vStart, m_vEnd, fRatio);

                float fBending = i * 2.0f / m_nSegmentCount;
                if (fBending > 1.0f)
                {
                    fBending = (m_nSegmentCount - i) * 2.0f / m_nSegmentCount;
                }

                if (Axis.e_XAxis == m_eBendingAxis)
                {     
                    obj.transform.position += new Vector3(Mathf.Lerp(0, m_fMaxBendingOffset, fBending), 0, 0);
                }
                else if(Axis.e_YAxis == m_eBendingAxis)
                {
                    obj.transform.position += new Vector3(0, Mathf.Lerp(0, m_fMaxBendingOffset, fBending), 0);
                }
                else if(Axis.e_ZAxis == m_eBendingAxis)
                {
                    obj.transform.position += new Vector3(0, 0, Mathf.Lerp(0, m_fMaxBendingOffset, fBending));
                }
            }
        }
    }

    private void _UpdateMesh()
    {
        if (null != m_kSplineMesh)
        {
            m_kSplineMesh.UpdateMesh();
        }
    }

    private void _CreateSpline()
    {
        m_kRoot = new GameObject("SplineArrow");
        m_kSpline = m_kRoot.AddComponent<Spline>();
        m_kSpline.interpolationMode = m_eInterpMode;
        _ResetNode();
        m_kSplineMesh = m_kRoot.AddComponent<SplineMesh>();
        m_kSplineMesh.spline = m_kSpline;
        m_kSplineMesh.segmentCount = m_nMeshSegmentCount;
        m_kSplineMesh.uvMode = SplineMesh.UVMode.DontInterpolate;
        // Because updateMode is set to DontUpdate, each setter rebuilds explicitly through
        // _UpdateMesh after changing nodes or range.
        m_kSplineMesh.updateMode = SplineMesh.UpdateMode.DontUpdate;
        m_kSplineMesh.splitMode = SplineMesh.SplitMode.BySplineParameter;
        m_kSplineMesh.xyScale = new Vector2(m_fWidth, m_fThickness);
        m_kSplineMesh.segmentStart = m_fStartRatio;
        m_kSplineMesh.segmentEnd = m_fEndRatio;

        // A missing prefab, or one without a MeshFilter, leaves the base mesh unset instead of
        // failing; the head mesh is handled the same way.
        GameObject body = ResourceMgr.SyncLoadResource("Geometries/spline_arrow_body_prefab");
        if (null != body)
        {
            MeshFilter meshFilter  = body.GetComponentInChildren<MeshFilter>();
            if (null != meshFilter)
            {
                // sharedMesh references the prefab's mesh rather than making a copy.
                m_kSplineMesh.baseMesh = meshFilter.sharedMesh;
            }
        }

        GameObject head = ResourceMgr.SyncLoadResource("Geometries/spline_arrow_head_prefab");
        if (null != head)
        {
            MeshFilter meshFilter = head.GetComponentInChildren<MeshFilter>();
            if (null != meshFilter)
            {
                m_kSplineMesh.endBaseMesh = meshFilter.sharedMesh;
            }
        } 

        var renderer = m_kRoot.AddComponent<MeshRenderer>();
        // Each arrow gets its own new material, so setting its texture does not touch other
        // arrows.
        renderer.material = new Material(Shader.Find("Unlit/Texture"));
        renderer.material.mainTexture = ResourceMgr.SyncLoadTexture("Geometries/spline_arrow_diff");
    }

    public void SetVisible(bool isVisible)
    {
        if (null != m_kRoot)
        {
            // Hiding deactivates the root and its renderer with it; IsVisible reports activeSelf,
            // which ignores the state of any parents.
            m_kRoot.SetActive(isVisible);
        }
    }

    public bool IsVisible()
    {
        bool bRet = false;
        if (null != m_kRoot)
        {
            bRet = m_kRoot.activeSelf;
        }

        return bRet;
    }
}
