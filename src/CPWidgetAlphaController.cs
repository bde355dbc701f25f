using UnityEngine;

// An animatable alpha for the widget on this object: Update writes m_fAlpha into it when the
// value changes (SetAlpha from Lua sets both).
public class CPWidgetAlphaController : MonoBehaviour
{
    public float m_fAlpha = 1f;

    UIWidget m_kWidget;
    float m_fApplied = -1f;

    void Update()
    {
        if (m_fAlpha == m_fApplied)
        {
            return;
        }
        if (m_kWidget == null)
        {
            m_kWidget = GetComponent<UIWidget>();
        }
        if (m_kWidget != null)
        {
            m_kWidget.alpha = m_fAlpha;
        }
        m_fApplied = m_fAlpha;
    }
}
