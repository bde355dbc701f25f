/*
 * The blob shadows of all units drawn as one mesh (Game loads it from Scene/ShadowPoolPrefab):
 * each FakeShadow takes a slot, a quad of four vertices, with ApplyShadow and moves it every frame.
 * SM_ATLAS cuts each military type's shadow from a 2x2 atlas; SM_PRISSILE gives every slot the
 * whole texture. Slots lie in world space (the pool stays at the origin).
 */
using UnityEngine;

public class ShadowPool : MonoBehaviour
{
    public enum SHADOWTYPE
    {
        ST_ATTACH_GROUND_ZERO,  // on the ground plane y = 0
        ST_ATTACH_FEET,         // at the height of the unit's feet
    }

    public enum ShadowMaterial
    {
        SM_ATLAS,
        SM_PRISSILE,
    }

    public ShadowMaterial m_eMtlType = ShadowMaterial.SM_PRISSILE;
    public int m_nMaxShadow = 128;
    public float m_fHeight = 0.02f;

    private Mesh m_kMesh;
    private Vector3[] m_akVertices;
    private Vector2[] m_akUV;
    private bool[] m_abUsed;
    private bool m_bDirty;

    void Awake()
    {
        m_akVertices = new Vector3[m_nMaxShadow * 4];
        m_akUV = new Vector2[m_nMaxShadow * 4];
        m_abUsed = new bool[m_nMaxShadow];
        int[] triangles = new int[m_nMaxShadow * 6];
        for (int i = 0; i < m_nMaxShadow; i++)
        {
            int v = i * 4, t = i * 6;
            triangles[t] = v; triangles[t + 1] = v + 3; triangles[t + 2] = v + 2;
            triangles[t + 3] = v; triangles[t + 4] = v + 2; triangles[t + 5] = v + 1;
        }
        m_kMesh = GetComponent<MeshFilter>().mesh;
        m_kMesh.vertices = m_akVertices;
        m_kMesh.uv = m_akUV;
        m_kMesh.triangles = triangles;
    }

    // A free slot id for a unit of the given military type, or -1 when all are taken.
    public int ApplyShadow(int miliType)
    {
        for (int i = 0; i < m_nMaxShadow; i++)
        {
            if (!m_abUsed[i])
            {
                m_abUsed[i] = true;
                ResetUV(miliType, i);
                return i;
            }
        }
        return -1;
    }

    public void ResetUV(int miliType, int id)
    {
        if (!_IsUsed(id))
        {
            return;
        }
        Rect r = new Rect(0, 0, 1, 1);
        if (m_eMtlType == ShadowMaterial.SM_ATLAS)
        {
            r = new Rect((miliType % 2) * 0.5f, (miliType / 2 % 2) * 0.5f, 0.5f, 0.5f);
        }
        m_akUV[id * 4] = new Vector2(r.xMin, r.yMin);
        m_akUV[id * 4 + 1] = new Vector2(r.xMax, r.yMin);
        m_akUV[id * 4 + 2] = new Vector2(r.xMax, r.yMax);
        m_akUV[id * 4 + 3] = new Vector2(r.xMin, r.yMax);
        m_bDirty = true;
    }

    public void ReleaseShadow(int id)
    {
        if (!_IsUsed(id))
        {
            return;
        }
        m_abUsed[id] = false;
        _SetQuad(id, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, SHADOWTYPE.ST_ATTACH_FEET);
    }

    // The four corners: left-down, right-down, right-up, left-up.
    public void UpdateShadowPosition(int id, Vector3 ld, Vector3 rd, Vector3 ru, Vector3 lu, SHADOWTYPE eType)
    {
        if (_IsUsed(id))
        {
            _SetQuad(id, ld, rd, ru, lu, eType);
        }
    }

    // A square of half-size radius around pos.
    public void UpdateShadowPosition(int id, Vector3 pos, SHADOWTYPE eType, float radius)
    {
        if (_IsUsed(id))
        {
            _SetQuad(id, pos + new Vector3(-radius, 0, -radius), pos + new Vector3(radius, 0, -radius),
                pos + new Vector3(radius, 0, radius), pos + new Vector3(-radius, 0, radius), eType);
        }
    }

    bool _IsUsed(int id)
    {
        return id >= 0 && id < m_nMaxShadow && m_abUsed[id];
    }

    void _SetQuad(int id, Vector3 ld, Vector3 rd, Vector3 ru, Vector3 lu, SHADOWTYPE eType)
    {
        Vector3[] corners = { ld, rd, ru, lu };
        for (int i = 0; i < 4; i++)
        {
            Vector3 p = corners[i];
            p.y = (eType == SHADOWTYPE.ST_ATTACH_GROUND_ZERO ? 0 : p.y) + m_fHeight;
            m_akVertices[id * 4 + i] = p;
        }
        m_bDirty = true;
    }

    void LateUpdate()
    {
        if (m_bDirty)
        {
            m_kMesh.vertices = m_akVertices;
            m_kMesh.uv = m_akUV;
            m_kMesh.RecalculateBounds();
            m_bDirty = false;
        }
    }

    // The FakeShadows drop their pointer to the pool.
    void OnDestroy()
    {
        foreach (FakeShadow shadow in FindObjectsOfType<FakeShadow>())
        {
            shadow.SendMessage("OnShadowPoolDestroy");
        }
    }
}
