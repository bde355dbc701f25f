/*
 * Flickers the colour of the first child SkinnedMeshRenderer's material. Each frame it writes the
 * base colour from SetColor to `_Color`. About every 0.33 seconds, one frame gets each channel
 * raised by a random amount up to 0.2, which produces a brief brightening.
 */
using UnityEngine;

public class ModelTwinkle : MonoBehaviour
{
    private SkinnedMeshRenderer m_kRenderer;
    private Color m_kColor;
    private float m_fTimeTick;
    public void SetColor(Color kColor)
    { 
        m_kColor = kColor;
    }

    // Use this for initialization
    void Start()
    {
        m_kRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_kRenderer != null)
        {
            m_fTimeTick += Time.deltaTime;
            Color kColor = m_kColor;
            // Only the frame on which the tick passes 0.33 gets the random offset; every other
            // frame resets the material to the base colour.
            if (m_fTimeTick > 0.33f)
            {
                kColor.r += Random.Range(0, 0.2f);
                kColor.g += Random.Range(0, 0.2f);
                kColor.b += Random.Range(0, 0.2f);
                m_fTimeTick = 0;
            }
            // `Renderer.material` gives this renderer its own material instance, so other objects
            // sharing the material are not affected.
            m_kRenderer.material.SetColor("_Color", kColor);
        }
        else
        {
            Debug.LogWarning("has no renderer!");
        }

    }
}
