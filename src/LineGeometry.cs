/*
 * Draws a flat two-point line through a LineRenderer on a new GameObject, working in world space,
 * with both ends moved to the same height. The material is the override when one is given, and
 * otherwise a resource chosen by the LineType value. DestroyLine removes the object.
 */
using UnityEngine;

public class LineGeometry
{
    public enum LineType
    {
        LT_NORMAL = 0, // 直线方向为直线前方 质量时 发射实体质量使用
        LT_NEUTRAL = 1, // 中立
        LT_DANGER = 2, // 危险
        LT_FRIEND = 3, // 友善
    }

    private LineRenderer m_kRenderer;
    Vector3[] m_lstPoints = new Vector3[2];
    Vector3 m_vStart;
    Vector3 m_vEnd;
    float m_lineWidth;
    float m_fHeight;
    GameObject m_lineObj = null;

    public LineGeometry(Vector3 start, Vector3 end, int nType, float lineWidth, float height = 0.1f, Material overrideMtl = null, GameObject parent = null)
    {
        m_lineObj = new GameObject("Geometries_Line");
        LineRenderer renderer = m_lineObj.AddComponent<LineRenderer>();

        if (overrideMtl != null)
        {
            renderer.sharedMaterial = overrideMtl;
        }
        else
        {
            // nType is compared against the LineType values, so LT_NORMAL and any value outside
            // the enum both get the default material.
            if (nType == (int)LineType.LT_NEUTRAL)
            {
                renderer.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_neutral");
            }
            else if (nType == (int)LineType.LT_DANGER)
            {
                renderer.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_danger");
            }
            else if (nType == (int)LineType.LT_FRIEND)
            {
                renderer.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_friend");
            }
            else
            {
                renderer.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl");
            }
            // The scale is set on the shared loaded material, so every renderer using that
            // material sees it; an override material is left as it is.
            renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1.5f, 1.0f));
        }

        m_kRenderer = renderer;

        // The y of start and end is replaced by height, so the line always lies in a horizontal
        // plane.
        m_fHeight = height;
        m_vStart = start;
        m_vStart.y = m_fHeight;
        m_vEnd = end;
        m_vEnd.y = m_fHeight;
        m_lineWidth = lineWidth;

        m_lstPoints[0] = m_vStart;
        m_lstPoints[1] = m_vEnd;

        float fDist = (m_vEnd - m_vStart).magnitude;
        renderer.useWorldSpace = true;
        renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        renderer.startWidth = m_lineWidth;
        renderer.endWidth = m_lineWidth;
        // Tile repeats the texture along the line instead of stretching one copy over its whole
        // length.
        renderer.textureMode = LineTextureMode.Tile;
        renderer.positionCount = m_lstPoints.Length;
        renderer.SetPositions(m_lstPoints);

        if (m_lineObj != null && parent != null)
        {
            // Because positions are in world space, parenting afterwards leaves the line where it
            // is.
            m_lineObj.transform.parent = parent.transform;
        }
    }

    public void DestroyLine()
    {
        // Object.Destroy removes the GameObject at the end of the frame; this instance still holds
        // its references afterwards.
        Object.Destroy(m_lineObj);
    }
}
