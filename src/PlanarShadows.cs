/*
 * Planar shadows: the "PlanarShadowManager" object holds the light direction; every model with a
 * PlanarShadow draws its meshes a second time with the shadow material, flattened along ShadowDir
 * onto the plane SHADOW_ATTITUDE_OFFSET above its feet (the shader reads _ShadowColor, _LightDir
 * and _ShadowPlane). Shown from its quality level up.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlanarShadows : MonoBehaviour
{
    public Vector3 ShadowDir = new Vector3(-1, -2, -1);

    private static PlanarShadows s_kInstance;

    void Awake()
    {
        s_kInstance = this;
    }

    public static Vector3 LightDir
    {
        get { return s_kInstance != null ? s_kInstance.ShadowDir.normalized : Vector3.down; }
    }

    // Adds (or finds) the PlanarShadow of go, or removes it; returns it, or null once removed.
    public static PlanarShadow EnableShadowOnGameObject(GameObject go, bool enable, QualityLevel qualityLevel)
    {
        PlanarShadow shadow = go.GetComponent<PlanarShadow>();
        if (!enable)
        {
            if (shadow != null)
            {
                Destroy(shadow);
            }
            return null;
        }
        if (shadow == null)
        {
            shadow = go.AddComponent<PlanarShadow>();
        }
        shadow.qualityLevel = qualityLevel;
        return shadow;
    }
}

public class PlanarShadow : QualitySetterBehavior
{
    public Color ShadowColor = new Color(0, 0, 0, 0.5f);
    public float SHADOW_ATTITUDE_OFFSET = 0.01f;
    public QualityLevel qualityLevel = QualityLevel.High;

    private Material m_kShadowMtl;
    private readonly List<Renderer> m_kRenderers = new List<Renderer>();

    void Awake()
    {
        m_kShadowMtl = new Material(Shader.Find("Custom/PlanarShadow"));
    }

    public override void UseQualityLevel(QualityLevel currentQuality)
    {
        enabled = currentQuality >= qualityLevel;
    }

    void OnEnable()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            List<Material> mats = new List<Material>(r.sharedMaterials);
            mats.Add(m_kShadowMtl);
            r.sharedMaterials = mats.ToArray();
            m_kRenderers.Add(r);
        }
    }

    void OnDisable()
    {
        foreach (Renderer r in m_kRenderers)
        {
            if (r != null)
            {
                List<Material> mats = new List<Material>(r.sharedMaterials);
                mats.Remove(m_kShadowMtl);
                r.sharedMaterials = mats.ToArray();
            }
        }
        m_kRenderers.Clear();
    }

    void LateUpdate()
    {
        m_kShadowMtl.SetColor("_ShadowColor", ShadowColor);
        m_kShadowMtl.SetVector("_LightDir", PlanarShadows.LightDir);
        m_kShadowMtl.SetVector("_ShadowPlane", new Vector4(0, 1, 0, -(transform.position.y + SHADOW_ATTITUDE_OFFSET)));
    }

    void OnDestroy()
    {
        Destroy(m_kShadowMtl);
    }
}
