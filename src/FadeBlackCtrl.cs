/*
 * Fades a model's renderers to black (FO_FADE_OUT) or back to their colour (FO_FADE_IN) over
 * m_fFadeTime seconds by tinting their materials.
 */
using UnityEngine;

/// <summary>
/// Fades every renderer under this object to black or back. SetFadeOP collects the active renderers
/// and restarts the clock. Update then writes a grey level into each material colour, keeping its
/// alpha: with a 0.5 s fade, a fade-out at 0.25 s gives 0.5. Finishing sets FO_NONE.
/// </summary>
public class FadeBlackCtrl : MonoBehaviour
{
    public enum FadeOP
    {
        FO_NONE,
        FO_FADE_OUT,
        FO_FADE_IN,
    }

    public float m_fFadeTime = 0.5f;

    private FadeOP m_eOP = FadeOP.FO_NONE;
    private float m_fTime;
    private Renderer[] m_akRenderers;

    public void SetFadeOP(FadeOP eOP)
    {
        m_eOP = eOP;
        m_fTime = 0;
        // Only active children are collected, and only at this call; renderers added later are not
        // tinted.
        m_akRenderers = GetComponentsInChildren<Renderer>();
    }

    void Update()
    {
        if (m_eOP == FadeOP.FO_NONE)
        {
            return;
        }
        m_fTime += Time.deltaTime;
        float t = Mathf.Clamp01(m_fTime / m_fFadeTime);
        float fLight = m_eOP == FadeOP.FO_FADE_OUT ? 1 - t : t;
        foreach (Renderer kRenderer in m_akRenderers)
        {
            Color kColor = kRenderer.material.color;
            kRenderer.material.color = new Color(fLight, fLight, fLight, kColor.a);
        }
        if (t >= 1)
        {
            // Stopping here leaves the last tint, black or full white, on the materials.
            m_eOP = FadeOP.FO_NONE;
        }
    }
}
