using UnityEngine;

// Hands the on-screen alpha of the widget on this object (panels and parents included) on to the
// 3-D renderers below it, which NGUI does not fade. Refresh makes every
// CPMeshRendererAlphaController under it follow this one (also those added since).
public class UIWidgetAlphaCtrl : MonoBehaviour
{
    UIWidget m_kWidget;

    public float alpha
    {
        get { return m_kWidget != null ? m_kWidget.finalAlpha : 1f; }
    }

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        m_kWidget = GetComponent<UIWidget>();
        CPMeshRendererAlphaController[] ctrls = GetComponentsInChildren<CPMeshRendererAlphaController>(true);
        for (int i = 0; i < ctrls.Length; i++)
        {
            ctrls[i].SetFollowCtrl(this);
        }
    }
}
