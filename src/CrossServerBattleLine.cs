/*
 * Builds one world-space LineRenderer on its own GameObject, using a material chosen by line type
 * unless one is passed in. Points are collected with Begin, AddPoint and End, in that order.
 * Nothing reaches the renderer until End copies the list and applies the width and texture
 * settings, and DestroyLine removes the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossServerBattleLine
{
    //必要的属性
    private GameObject m_lineObj;
    private LineRenderer m_kRenderer;
    private List<Vector3> m_lstPoints = new List<Vector3>();
    //这两个值看材质是否需要调节， 一般不需要调节
    private float m_lineWidth = 0.0f;
    private float m_fHeight = 0.0f;

    public enum LineType
    {
        LT_NORMAL = 0,
        LT_NEUTRAL = 1,    //友好
        LT_DANGER = 2,       //战斗
        LT_FRIEND = 3, //己方
    }

    /// <summary>
    /// 初始化激光线条
    /// </summary>
    /// <param name="lineWidth">线条宽度</param>
    /// <param name="height">线条高度</param>
    public CrossServerBattleLine(int nType, float lineWidth,float height = 0.1f,Material overrideMtl=null, GameObject parent = null)
    {
        // The object is created even when no parent is given, in which case it sits at the scene
        // root.
        m_lineObj = new GameObject("Geometries_Line");
        LineRenderer line = m_lineObj.AddComponent<LineRenderer>();
        if (overrideMtl != null)
        {
            line.sharedMaterial = overrideMtl;
        }
        else
        {
            // nType is compared against the LineType values; any number that matches none of them,
            // including LT_NORMAL, gets the default material.
            if (nType == (int)LineType.LT_NEUTRAL)
            {
                line.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_neutral", false, true);
            }
            else if (nType == (int)LineType.LT_DANGER)
            {
                line.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_danger", false, true);
            }
            else if (nType == (int)LineType.LT_FRIEND)
            {
                line.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl_friend", false, true);
            }
            else
            {
                line.sharedMaterial = ResourceMgr.SyncLoadResource<Material>("Scene/Material/default_line_mtl", false, true);
            }

            // sharedMaterial is the loaded asset itself, so this tiling change applies to every
            // line that shares it, not just this one. It is skipped when an override material is
            // passed.
            line.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1.5f, 1.0f)); //只调节u不调节v
        }

        m_kRenderer = line;
        m_fHeight = height;
        m_lineWidth = lineWidth;

        if (m_lineObj != null && parent != null)
        {
            m_lineObj.transform.parent = parent.transform;
        }
    }

    /// <summary>
    /// 开始赋值坐标
    /// </summary>
    public void Begin()
    {
        m_lstPoints.Clear();
    }

    /// <summary>
    /// 增加坐标
    /// </summary>
    /// <param name="pos"></param>
    public void AddPoint(Vector3 pos)
    {
        m_lstPoints.Add(pos);
    }

    /// <summary>
    /// 生成链模型
    /// </summary>
    public void End()
    {
        _BuildGeometry();
    }

    /// <summary>
    /// 销毁线条
    /// </summary>
    public void DestroyLine()
    {
        GameObject.Destroy(m_lineObj);
    }

    private void _BuildGeometry()
    {

        m_kRenderer.useWorldSpace = true;
        m_kRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        m_kRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        //赋值超始位置，这个值可能需要修改，根据不同的材质来进行微调
        m_kRenderer.startWidth = m_lineWidth;
        m_kRenderer.endWidth = m_lineWidth;
        //这个值，如果不想出来偏移之后的问题，就不要在3D的shader中去使用MainTex, 使用自己新建的属性_MainTex
        m_kRenderer.textureMode = LineTextureMode.Tile;

        // Setting the count before SetPositions sizes the renderer to the list; calling End with
        // no points leaves a line with zero positions, which draws nothing.
        m_kRenderer.positionCount = m_lstPoints.Count;
        m_kRenderer.SetPositions(m_lstPoints.ToArray());
    }
}
