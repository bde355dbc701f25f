/*
 * A screen fade on the camera it is added to (cs.AddFadeEffect): a black overlay whose alpha goes
 * from m_fFrom to m_fTo over m_fDuring seconds along easeType. One runs at a time (m_bInEffect).
 * A fade that ends clear removes itself; one that leaves the screen covered stays until the next
 * fade on the camera replaces it.
 */
using UnityEngine;

public class FadeEffectControl : MonoBehaviour
{
    public static bool m_bInEffect;

    public float m_fDuring = 1f;
    public float m_fFrom;
    public float m_fTo;
    public MathUtils.EaseType easeType = MathUtils.EaseType.linear;
    public float m_fAlpha;

    private float m_fTime;
    private bool m_bDone;
    private Texture2D m_kTex;

    void Awake()
    {
        m_bInEffect = true;
    }

    void Start()
    {
        foreach (FadeEffectControl other in GetComponents<FadeEffectControl>())
        {
            if (other != this)
            {
                Destroy(other);
            }
        }
        m_kTex = new Texture2D(1, 1);
        m_kTex.SetPixel(0, 0, Color.black);
        m_kTex.Apply();
        m_fAlpha = m_fFrom;
    }

    void Update()
    {
        if (m_bDone)
        {
            return;
        }
        m_fTime += Time.deltaTime;
        m_fAlpha = MathUtils.ease(m_fFrom, m_fTo, m_fDuring > 0 ? m_fTime / m_fDuring : 1, easeType);
        if (m_fTime >= m_fDuring)
        {
            m_bDone = true;
            m_bInEffect = false;
            if (m_fAlpha <= 0)
            {
                Destroy(this);
            }
        }
    }

    void OnGUI()
    {
        GUI.color = new Color(1, 1, 1, m_fAlpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_kTex);
        GUI.color = Color.white;
    }

    void OnDestroy()
    {
        if (!m_bDone)
        {
            m_bInEffect = false;
        }
        Destroy(m_kTex);
    }
}
