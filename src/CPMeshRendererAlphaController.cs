using UnityEngine;

// Makes the materials of the renderers under this object follow a UIWidgetAlphaCtrl's alpha
// (their _Color alpha, set each LateUpdate). SetFollowCtrl(null) stops following.
public class CPMeshRendererAlphaController : MonoBehaviour
{
    UIWidgetAlphaCtrl m_kFollow;
    Renderer[] m_kRenderers;

    public void SetFollowCtrl(UIWidgetAlphaCtrl ctrl)
    {
        m_kFollow = ctrl;
        m_kRenderers = GetComponentsInChildren<Renderer>(true);
    }

    void LateUpdate()
    {
        if (m_kFollow == null)
        {
            return;
        }
        float alpha = m_kFollow.alpha;
        for (int i = 0; i < m_kRenderers.Length; i++)
        {
            Material mat = m_kRenderers[i].material;
            if (mat != null)
            {
                Color c = mat.color;
                c.a = alpha;
                mat.color = c;
            }
        }
    }
}
